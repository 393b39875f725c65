/*
 * Reads the device's SCL configuration file into a local temporary copy and shows the IED name
 * found there beside the SCLTechnicalKey held by the PCM object. The dialog then lets the user
 * keep the device name, push the PCM name, or type a custom one. Initialize must run first,
 * because it fills _tempFileLocation, _iedTechnicalKey, _pcmTechnicalKey and oldConfFile, which
 * the OK handler and WriteTechnicalKeyToIED use later. When the device needs a new name, the
 * temporary file is rewritten with the new key and network values read from the device, written
 * back, and the device is rebooted; on failure the PCM property is restored to its starting value.
 * During each transfer a small progress form is shown: file transfer events write two volatile
 * fields, and a background thread copies them into the controls every 50 ms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Xml;

using DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity.FTP;
using System.Text.RegularExpressions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using System.Diagnostics;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// The dialog reports its outcome through DialogResult: OK comes from the button's designer
    /// setting, Retry from a rejected name, an offline device or a key that is not unique, and
    /// Abort from a failed write, a failed reboot or an exception in the OK handler.
    /// </summary>
    public class IEDNameSetter : Form
    {
        /// <summary>
        /// Each progress form replaces these two controls with new ones, so the progress handler
        /// and UpdateCurrentProgress always work on the controls of the form currently shown.
        /// </summary>
        private ProgressBar pBar = new ProgressBar();
        private Label lab = new Label();

        /// <summary>
        /// Local copy of the device configuration, set in Initialize and reused when the rewritten
        /// file is sent back, so a write depends on an earlier successful Initialize.
        /// </summary>
        private string _tempFileLocation = string.Empty;
        /// <summary>
        /// Factory names. A device that still carries either one is treated as not yet named, and
        /// neither may be chosen as a new key; comparisons ignore case.
        /// </summary>
        private const string DEFAULT_IED_NAME = "TIGER";
        private const string DEFAULT_IED_NAME2 = "BAY1";
        /// <summary>
        /// _pcmTechnicalKey is the PCM's SCLTechnicalKey at dialog start and is used to restore the
        /// property after a failed attempt; _iedTechnicalKey is the iedName read from the device
        /// file.
        /// </summary>
        private string _pcmTechnicalKey = string.Empty;
        private string _iedTechnicalKey = string.Empty;

        private IPCMNavigatorStructureObject iedNso;

        /// <summary>
        /// Written by commHelper_OnUpdateEvent on the transfer's thread and read by
        /// UpdateCurrentProgress on the UI thread; progress stays between 0 and pBar.Maximum.
        /// </summary>
        private volatile int currentProgress;
        private volatile string currentProgressLabelText = string.Empty;
        /// <summary>
        /// Runs GUIUpdaterThreadStart for the length of one transfer and is recreated for each one.
        /// </summary>
        private Thread updaterThread;
        /// <summary>
        /// Loop condition of the updater thread: true means no transfer is running and ends the
        /// loop.
        /// </summary>
        private bool operationReady = true;

        /// <summary>
        /// Filled by ReadFileFromIED and later used to pick which WriteFileToIED overload sends the
        /// file back.
        /// </summary>
        private bool oldConfFile;

        private System.ComponentModel.IContainer components = null;

        public IEDNameSetter()
        {
            StartPosition = FormStartPosition.CenterParent;
            InitializeComponent();
        }

        /// <summary>
        /// Returns true only when the file read reported no exception and the iedName attribute
        /// could be read; in every other case it logs the failure and returns false.
        /// </summary>
        public Boolean Initialize(IPCMNavigatorStructureObject nso, Boolean silentMode)
        {
            Boolean successFlag = false;
            // The dispatcher is disposed when this block ends, so the progress handler has to be
            // detached inside it.
            using (ICommunicationDispatcher commDispatcher = nso.GetCommunicationDispatcher())
            {
                iedNso = nso;

                // The method stops only when both the ICMP check and the file transfer client
                // report offline; if either is online, the read is attempted.
                if (!commDispatcher.ICMPClient.IsOnline() && !commDispatcher.FileTransferClient.IsOnline())
                {
                    MessageBox.Show(AdditionalResources.deviceOffline, AdditionalResources.dlgSetIEDName_caption, MessageBoxButtons.OK);
                    return false;
                }

                IFileTransferClient ftc = commDispatcher.FileTransferClient;
                // The handler is attached before the read starts so that the first progress events
                // already reach the shared fields.
                ftc.FileReadProgressChanged += new EventHandler<FileTransferProgressEventArgs>(commHelper_OnUpdateEvent);

                // Builds the same progress layout as PrepareProgressBarForm, but with the read
                // title.
                using (Form formis = new Form())
                {                    
                    formis.SuspendLayout();
                    formis.Height = 80;
                    formis.Width = 400;
                    formis.ShowIcon = false;
                    formis.ShowInTaskbar = false;
                    formis.MaximizeBox = false;
                    formis.MinimizeBox = false;
                    formis.ControlBox = false;
                    formis.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                    formis.Text = AdditionalResources.readConf;
                    formis.TopMost = true;
                    formis.StartPosition = FormStartPosition.CenterScreen;
                    // Assigning the fields, rather than locals, is what lets
                    // commHelper_OnUpdateEvent and UpdateCurrentProgress reach this form's
                    // controls.
                    pBar = new ProgressBar()
                    {
                        Visible = true,
                        Minimum = 0,
                        Maximum = 100,
                        Value = 0,
                        Step = 1,
                        Dock = DockStyle.Top,
                    };
                    lab = new Label()
                    {
                        Size = new System.Drawing.Size(formis.Width, 23),
                        Dock = DockStyle.Bottom,
                        TextAlign = ContentAlignment.MiddleCenter,
                        AutoSize = false,
                    };
                    formis.Controls.Add(pBar);
                    formis.Controls.Add(lab);
                    formis.ResumeLayout();
                    formis.Show();
                   
                    // The temporary file gets a fixed name in the folder of the path from
                    // GetADFilePath; if that path has no directory part, the path itself is used
                    // unchanged.
                    _tempFileLocation = ConPackUtilities.GetADFilePath(nso);
                    string _dir = Path.GetDirectoryName(_tempFileLocation);
                    if (!string.IsNullOrEmpty(_dir))
                    {
                        _tempFileLocation = Path.Combine(_dir, "tempRE_615.xml");
                    }

                    // Must be false before Start, otherwise the updater loop would end at once.
                    operationReady = false;
                    updaterThread = new Thread(GUIUpdaterThreadStart);
                    updaterThread.IsBackground = true;
                    updaterThread.Start();

                    try
                    {
                        formis.TopMost = false;
                        IFileTransferDescription fileDescription = commDispatcher.ReadFileFromIED(iedNso, _tempFileLocation, out oldConfFile);
                        // Success is judged from the returned description's Exception, not only
                        // from whether the call throws.
                        successFlag = (fileDescription.Exception == null);
                        formis.TopMost = true;
                    }
                    catch (Exception e)
                    {
                        formis.TopMost = true;
                        Log.Debug(nso, e, "FTP read failed. ");
                    }

                    if (!successFlag)
                    {
                        Log.Error(nso, AdditionalResources.setIEDNameFailure);                       
                        Log.Information(nso, AdditionalResources.establishCommunication);
                    }

                    if (successFlag)
                    {
                        try
                        {
                            //Get configuration file _iedTechnicalKey value
                            XmlNodeList nodeSclTh = XMLHandler.GetXPathNodes(_tempFileLocation, "/SCL/Communication/SubNetwork/ConnectedAP");
                            // Only the first ConnectedAP is used. A missing node or a missing
                            // iedName attribute throws inside this try, which turns the whole
                            // Initialize into a failure.
                            XmlAttributeCollection attributesSclTh = nodeSclTh[0].Attributes;
                            if (attributesSclTh != null)
                            {
                                _iedTechnicalKey = attributesSclTh["iedName"].Value;
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Debug(nso, e, "Could not get iedName from REF615.xml. ");
                            successFlag = false;
                        }

                        // The radio text is used as a format string with the device name inserted.
                        // This also runs when the name lookup failed, in which case an empty name
                        // is shown.
                        currentNameRadio.Text = string.Format(currentNameRadio.Text, _iedTechnicalKey);

                         // Get pcm _pcmTechnicalKey value
                        if (nso.Dso.HasProperty("SCLTechnicalKey"))
                            _pcmTechnicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                        // Same formatting for the PCM option; the PCM key stays empty when the
                        // object has no SCLTechnicalKey property.
                        pcmNameRadio.Text = string.Format(pcmNameRadio.Text, _pcmTechnicalKey);

                        // Example: a device reporting "tiger" matches DEFAULT_IED_NAME ignoring
                        // case, so the PCM option is preselected and the current-name option
                        // cannot be chosen.
                        if (String.Compare(_iedTechnicalKey, DEFAULT_IED_NAME, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                            String.Compare(_iedTechnicalKey, DEFAULT_IED_NAME2, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            pcmNameRadio.Checked = true;
                            // Disable current IED name option
                            currentNameRadio.Enabled = false;
                            currentNameRadio.Checked = false;
                        }
                        else
                        {
                            currentNameRadio.Checked = true;
                        }

                        // The text box is enabled only through customNameRadio_CheckedChanged.
                        customNameBox.Enabled = false;

                        try
                        {
                            // An SCL version attribute of "2007" marks the configuration tool
                            // edition as Edition 2, which raises the allowed key length in
                            // okButton_Click to 60. Any other value leaves the edition as it was.
                            XmlNodeList nodeScl = XMLHandler.GetXPathNodes(_tempFileLocation, "/SCL");
                            XmlAttributeCollection attributesScl = nodeScl[0].Attributes;
                            if (attributesScl != null && (attributesScl["version"] != null))
                            {
                                string verString = attributesScl["version"].Value;
                                if (verString == "2007")
                                {
                                    nso.SetSclEdition(SclEdition.Scl61850Editions.Edition2, SclEdition.Of.IedConfigurationTool);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Debug(nso, e, "Could not set scl edition: ");
                        }
                    }

                    // Removal works with a new delegate instance because delegates with the same
                    // target and method compare equal.
                    ftc.FileReadProgressChanged -= new System.EventHandler<FileTransferProgressEventArgs>(commHelper_OnUpdateEvent);

                    // Setting the flag ends the loop; Abort then stops the thread if it is
                    // sleeping between updates.
                    operationReady = true;
                    updaterThread.Abort();

                    formis.Close();
                    formis.Dispose();
                }
                updaterThread = null;              
            }
            return successFlag;
        }

        /// <summary>
        /// Builds a progress form with the write title and sets the pBar and lab fields, but does
        /// not show it; the caller shows it.
        /// </summary>
        private void PrepareProgressBarForm(ref Form formis)
        {
            formis.SuspendLayout();
            formis.Height = 80;
            formis.Width = 400;
            formis.ShowIcon = false;
            formis.ShowInTaskbar = false;
            formis.MaximizeBox = false;
            formis.MinimizeBox = false;
            formis.ControlBox = false;
            formis.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            formis.Text = AdditionalResources.writeConf;
            formis.TopMost = true;
            formis.StartPosition = FormStartPosition.CenterScreen;
            pBar = new ProgressBar()
            {
                Visible = true,
                Minimum = 0,
                Maximum = 100,
                Value = 0,
                Step = 1,
                Dock = DockStyle.Top,
            };
            lab = new Label()
            {
                Size = new System.Drawing.Size(formis.Width, 23),
                Dock = DockStyle.Bottom,
                TextAlign = ContentAlignment.MiddleCenter,
                AutoSize = false,
            };
            formis.Controls.Add(pBar);
            formis.Controls.Add(lab);
            formis.ResumeLayout();
        }

        /// <summary>
        /// Each Progressing event adds its percentage as an increment. Example: events of 30, 40
        /// and 40 give 30, then 70, and the third is ignored because 110 exceeds 100. Any other
        /// status jumps to Maximum and shows only the remote file name.
        /// </summary>
        private void commHelper_OnUpdateEvent(object sender, FileTransferProgressEventArgs e)
        {
            if (e.Status == FileTransferStatus.Progressing)
            {
                if ((currentProgress + e.ProgressPercentage) <= pBar.Maximum)
                {
                    currentProgress += e.ProgressPercentage;
                    currentProgressLabelText = e.RemoteFile + " " + currentProgress + "/" + "100";
                }
            }
            else
            {
                currentProgress = pBar.Maximum;
                currentProgressLabelText = e.RemoteFile;
            }
            // Pumps pending messages on the thread that raised the event.
            Application.DoEvents();
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke; the guard keeps the bar's Value from going
        /// above Maximum.
        /// </summary>
        private void UpdateCurrentProgress()
        {
            if (currentProgress <= pBar.Maximum)
            {
                pBar.Value = currentProgress;
            }
            lab.Text = currentProgressLabelText;
            this.Refresh();
        }

        /// <summary>
        /// BeginInvoke only queues the update, so the loop keeps its 50 ms pace and does not wait
        /// for the UI to repaint.
        /// </summary>
        private void GUIUpdaterThreadStart()
        {
            while (operationReady != true)
            {
                pBar.BeginInvoke(new MethodInvoker(UpdateCurrentProgress));
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The custom name text box is usable only while its radio button is selected; selecting it
        /// also moves focus there.
        /// </summary>
        private void customNameRadio_CheckedChanged(object sender, EventArgs e)
        {
            if (customNameRadio.Checked)
            {
                customNameBox.Enabled = true;
                customNameBox.Focus();
            }
            else
            {
                customNameBox.Enabled = false;
            }
        }

        /// <summary>
        /// Toggles rather than sets. The handler disables both buttons on entry, and every path
        /// that hands control back after a failure calls this a second time to enable them again.
        /// </summary>
        private void EnableOrDisableButtons()
        {
            okButton.Enabled = !okButton.Enabled;
            cancelButton.Enabled = !cancelButton.Enabled;
        }

        /// <summary>
        /// Runs one of three branches depending on the checked radio button. Each branch changes
        /// the PCM's SCLTechnicalKey and writes to the device only when the chosen name differs
        /// from the device's name.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            EnableOrDisableButtons();

            // iedName is the device's current name, technicalKey the candidate key, and
            // pcmTechnicalKey the value to restore after a failure.
            string iedName =_iedTechnicalKey;
            string technicalKey = _pcmTechnicalKey;
            string pcmTechnicalKey = technicalKey;
            SclEdition.Scl61850Editions ed = iedNso.GetSclEdition(SclEdition.Of.IedConfigurationTool);
            // Maximum key length: 60 for Edition 2; otherwise 28 when the IED version is 6.1 or
            // later, and 20 below that.
            int technicalKeyMaxLength = 20;
            if (ed == SclEdition.Scl61850Editions.Edition2)
            {
                technicalKeyMaxLength = 60;
            }
            else
            {
                OrderCodeVersionInfo ocvi = ConPackUtilities.GetOrderCodeVersionInfo(iedNso);
                if (ocvi.IEDVersion >= new Version(6, 1))
                {
                    technicalKeyMaxLength = 28;
                }
            }

            try
            {
                // Keeping the device name means copying it into the PCM. If the read-back differs,
                // the key is taken as not unique. With equal names, or an empty device name,
                // nothing changes and the dialog closes with OK.
                if (currentNameRadio.Checked)
                {
                    if (string.Compare(iedName, technicalKey, StringComparison.InvariantCultureIgnoreCase) == 0) return;
                    if (!string.IsNullOrEmpty(iedName))
                    {
                       if (iedNso.Dso.HasProperty("SCLTechnicalKey")) iedNso.Dso.SetPropertyValue("SCLTechnicalKey", iedName);
                       if (iedNso.Dso.GetPropertyValue("SCLTechnicalKey").ToString() == iedName) return;

                        MessageBox.Show(AdditionalResources.technicalKeyNotUnique, AdditionalResources.dlgSetIEDName_caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        DialogResult = DialogResult.Retry;
                        EnableOrDisableButtons();
                    }
                }
                else if (pcmNameRadio.Checked)
                {
                    // Using the PCM name: the key must not be a factory name and must pass
                    // IsValidTechnicalKey before anything changes.
                    if (IsDefaultTechnicalKey(technicalKey))
                    {
                        MessageBox.Show(String.Format(AdditionalResources.defautTechnicalKey, technicalKey), AdditionalResources.dlgSetIEDName_caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        DialogResult = DialogResult.Retry;
                        EnableOrDisableButtons();
                        return;
                    }

                    if (!IsValidTechnicalKey(technicalKey, technicalKeyMaxLength))
                    {
                        string errorString = AdditionalResources.illegalChars;
                        // A warning is shown only when the resource text is present; its
                        // placeholder receives the maximum length.
                        if (!String.IsNullOrEmpty(errorString))
                        {
                            MessageBox.Show(string.Format(errorString, technicalKeyMaxLength), AdditionalResources.dlgSetIEDName_caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        DialogResult = DialogResult.Retry;
                        EnableOrDisableButtons();
                        return;
                    }

                    // return this if techical key is for IED check
                    if (!SetandCheckUniqueTechnicalKey(iedNso, iedName))
                    {
                        MessageBox.Show(AdditionalResources.iedtechnicalKeyNotUnique, AdditionalResources.dlgSetIEDName_caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        DialogResult = DialogResult.Retry;
                        EnableOrDisableButtons();
                        return;
                    }

                    // The device is written to only when the names differ ignoring case; otherwise
                    // the PCM property is left holding the device name.
                    if (string.Compare(technicalKey, iedName, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        WriteTechnicalKeyToIED(technicalKey, iedName, pcmTechnicalKey);
                    }
                }
                else
                {
                    // Custom name: it goes through the same default-name and format checks as the
                    // PCM name, then through two uniqueness checks.
                    technicalKey = customNameBox.Text;
                    if (IsDefaultTechnicalKey(technicalKey))
                    {
                        MessageBox.Show(String.Format(AdditionalResources.defautTechnicalKey, technicalKey), AdditionalResources.dlgSetIEDName_caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        DialogResult = DialogResult.Retry;
                        EnableOrDisableButtons();
                        return;
                    }

                    if (!IsValidTechnicalKey(technicalKey, technicalKeyMaxLength))
                    {
                        string errorString = AdditionalResources.illegalChars;
                        if (!String.IsNullOrEmpty(errorString))
                        {
                            MessageBox.Show(string.Format(errorString, technicalKeyMaxLength), AdditionalResources.dlgSetIEDName_caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        DialogResult = DialogResult.Retry;
                        EnableOrDisableButtons();
                        return;
                    }

                     // return this if techical key is for IED check
                    if (!SetandCheckUniqueTechnicalKey(iedNso, iedName))
                    {
                        MessageBox.Show(AdditionalResources.iedtechnicalKeyNotUnique, AdditionalResources.dlgSetIEDName_caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        DialogResult = DialogResult.Retry;
                        EnableOrDisableButtons();
                        return;
                    }

                    // return this if techical key is for CUSTOM check
                    if (!SetandCheckUniqueTechnicalKey(iedNso, technicalKey))
                    {
                        if (!string.IsNullOrEmpty(pcmTechnicalKey) && iedNso.Dso.HasProperty("SCLTechnicalKey")) iedNso.Dso.SetPropertyValue("SCLTechnicalKey", pcmTechnicalKey);
                        MessageBox.Show(AdditionalResources.technicalKeyNotUnique, AdditionalResources.dlgSetIEDName_caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        DialogResult = DialogResult.Retry;
                        EnableOrDisableButtons();
                        return;
                    }

                    // When the custom key already equals the device name, nothing is written to
                    // the device; only the PCM property is set to the key, and only if it differs
                    // from the starting PCM key.
                    if (string.Compare(technicalKey, iedName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (string.Compare(technicalKey, _pcmTechnicalKey, StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            if (!string.IsNullOrEmpty(technicalKey))
                            {
                               if (iedNso.Dso.HasProperty("SCLTechnicalKey")) iedNso.Dso.SetPropertyValue("SCLTechnicalKey", technicalKey);
                            }
                        }
                    }
                    else
                    {
                        WriteTechnicalKeyToIED(technicalKey, iedName, pcmTechnicalKey);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the branches above closes the dialog with Abort.
                DialogResult = DialogResult.Abort;
            }
        }

        /// <summary>
        /// True when the key equals either factory name, ignoring case.
        /// </summary>
        private static Boolean IsDefaultTechnicalKey(String technicalKey)
        {
            return (String.Compare(technicalKey, DEFAULT_IED_NAME, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                String.Compare(technicalKey, DEFAULT_IED_NAME2, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        /// <summary>
        /// Checks uniqueness by writing the key into SCLTechnicalKey and reading it back; a
        /// different read-back means it was not accepted. A null or empty key returns true without
        /// changes, and an exception is logged and also leaves true. On success the property keeps
        /// the new value, and callers rely on that.
        /// </summary>
        private static Boolean SetandCheckUniqueTechnicalKey(IPCMNavigatorStructureObject iedNso, String technicalKey)
        {
            Boolean isUnique = true;
            try
            {
                if (!string.IsNullOrEmpty(technicalKey))
                {
                   if (iedNso.Dso.HasProperty("SCLTechnicalKey")) iedNso.Dso.SetPropertyValue("SCLTechnicalKey", technicalKey);
                   if (iedNso.Dso.GetPropertyValue("SCLTechnicalKey").ToString() != technicalKey) 
                   {
                        isUnique = false;
                   }
                }
            }
            catch (Exception e)
            {
                Log.Debug(iedNso, e, "Failing to check whether technical unique or not ");
            }
            
            return isUnique;
        }

        /// <summary>
        /// Rewrites the temporary file with the new key and the device's network settings, sends it
        /// to the device and reboots it. Every failure path restores the PCM key to
        /// pcmTechnicalKey.
        /// </summary>
        private void WriteTechnicalKeyToIED(string technicalKey, string iedName, string pcmTechnicalKey)
        {
            ConPackUtilities cpUtilities = new ConPackUtilities();
            bool successFlag = false;
            using (ICommunicationDispatcher dispatcher = iedNso.GetCommunicationDispatcher())
            {
                IedSclEditionInPcm sclEditionInPcm = new IedSclEditionInPcm(iedNso);
                try
                {
                    // Only the ICMP client is checked here, unlike Initialize, which also accepts
                    // an online file transfer client.
                    if (!dispatcher.ICMPClient.IsOnline())
                    {
                        if (!string.IsNullOrEmpty(pcmTechnicalKey) && iedNso.Dso.HasProperty("SCLTechnicalKey")) iedNso.Dso.SetPropertyValue("SCLTechnicalKey", pcmTechnicalKey);
                        MessageBox.Show(AdditionalResources.deviceOffline, AdditionalResources.dlgSetIEDName_caption, MessageBoxButtons.OK);
                        DialogResult = DialogResult.Retry;
                        return;
                    }

                    try
                    {
                        // Set the new IED name in the parameters xml file 
                        if (iedNso.Dso.HasProperty("SCLTechnicalKey")) iedNso.Dso.SetPropertyValue("SCLTechnicalKey", iedName);

                        string iedIpAddress = dispatcher.ParameterClient.IPAddress.ToString();
                        string sntpSecondaryAddress = String.Empty;
                        string sntpPrimaryAddress = String.Empty;
                        string ipGateway = String.Empty;
                        // Kept only when the parameter read below returns nothing.
                        string ipAddress = "192.168.2.10";
                        string ipSubnetMask = string.Empty;

                        List<PCMParameterDescription> paramValues = new List<PCMParameterDescription>();
                        List<String> paramNames = new List<string>();

                        // Names are added in a fixed order, and the indices 0 to 4 below assume
                        // ReadParameters returns values in that same order.
                        IParameterNames iParameterNames = ParameterNamesFactory.GetParameterNamesInstance(iedNso, SclEdition.Of.IedConfigurationTool);
                        paramNames.Add(iParameterNames.SNTPPrimaryIPAddress);
                        paramNames.Add(iParameterNames.SNTPSecondaryIPAddress);
                        paramNames.Add(iParameterNames.IPGateway);
                        paramNames.Add(iParameterNames.IPAddress);
                        paramNames.Add(iParameterNames.IPSubnet);

                        // The parameter session is opened only for this read and closed right
                        // after.
                        using (var existingSession = dispatcher.ParameterClient.StartNewSession(String.Empty))
                        {
                            IParameterClient paramClient = dispatcher.ParameterClient;
                            paramValues.AddRange(paramClient.ReadParameters(iedNso, paramNames));
                        }
                        // Any result at all is assumed to hold all five values. Fewer would throw
                        // an index error, which the catch below turns into a failed write.
                        if (paramValues.Count > 0)
                        {
                            sntpPrimaryAddress = paramValues[0].Value.ToString();
                            sntpSecondaryAddress = paramValues[1].Value.ToString();
                            ipGateway = paramValues[2].Value.ToString();
                            ipAddress = paramValues[3].Value.ToString();
                            ipSubnetMask = paramValues[4].Value.ToString();
                        }

                        // Receives the old name, the new key, the dispatcher's IP address and the
                        // five values read above; a false result skips the transfer and restores
                        // the PCM key.
                        successFlag = cpUtilities.ChangeSCLTechnicalKey(_tempFileLocation, iedName, technicalKey, iedIpAddress,
                                        sntpPrimaryAddress, sntpSecondaryAddress,
                                        ipGateway, ipAddress, ipSubnetMask);

                        if (successFlag)
                        {
                            // Substation technical keys are updated from the same rewritten file,
                            // and only after it was changed successfully.
                            GDEDispatcher.GDEUtils.UpdateSubstationTechnKeys(iedNso, _tempFileLocation, technicalKey);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Debug(iedNso, e, "Could not read SNTP parameter values. ");
                        successFlag = false;
                    }

                    if (successFlag)
                    {
                        IFileTransferClient ftc = dispatcher.FileTransferClient;
                        ftc.FileWriteProgressChanged += new EventHandler<FileTransferProgressEventArgs>(commHelper_OnUpdateEvent);

                        // Reset because the earlier read left the fields at Maximum and the file
                        // name.
                        currentProgress = 0;
                        currentProgressLabelText = String.Empty;
                        Form formis = new Form();
                        PrepareProgressBarForm(ref formis);
                        // The dialog itself drops TopMost so that the progress form can appear
                        // above it.
                        this.TopMost = false;
                        formis.Show();
                        updaterThread = new Thread(GUIUpdaterThreadStart);
                        updaterThread.IsBackground = true;
                        // Cleared before Start so the updater loop actually runs.
                        operationReady = false;
                        updaterThread.Start();

                        try
                        {
                            formis.TopMost = false;
                            successFlag = WriteTechnicalKeyUpdatedFileToIED(iedNso, dispatcher);
                            formis.TopMost = true;
                            Application.DoEvents();
                        }
                        catch
                        {
                            Log.Debug(iedNso, AdditionalResources.ftpReadFailed);
                            successFlag = false;
                            formis.TopMost = true;
                        }
                        finally
                        {
                            // Runs on success and failure alike: it stops the updater, removes the
                            // form and detaches the write progress handler.
                            if (updaterThread != null)
                            {
                                updaterThread.Abort();
                                updaterThread = null;
                            }
                            formis.Close();
                            formis.Dispose();

                            ftc.FileWriteProgressChanged -= new EventHandler<FileTransferProgressEventArgs>(commHelper_OnUpdateEvent);
                        }

                        if (successFlag)
                        {
                            try
                            {
                                try
                                {
                                    // A false result or an exception from the reboot hides the
                                    // dialog and closes it with Abort.
                                    if (!dispatcher.RebootIED(iedNso, AdditionalResources.dlgSetIEDName_caption, true))
                                    {
                                        this.Visible = false;
                                        DialogResult = DialogResult.Abort;
                                    }
                                }
                                catch
                                {
                                    this.Visible = false;
                                    DialogResult = DialogResult.Abort;
                                }
                            }
                            finally
                            {
                                // After a successful write, the PCM is set to the new key whether
                                // or not the reboot succeeded.
                                if (iedNso.Dso.HasProperty("SCLTechnicalKey")) iedNso.Dso.SetPropertyValue("SCLTechnicalKey", technicalKey);
                            }
                        }
                        else
                        {
                            // The file write failed: the failure is logged, the PCM key restored
                            // and the dialog closed with Abort.
                            LogMessageAndRevertTechnicalKey(pcmTechnicalKey);
                            DialogResult = DialogResult.Abort;
                        }
                    }
                    else
                    {
                        // Reached when the parameter read or the file rewrite failed, with the
                        // same logging, restore and Abort.
                        LogMessageAndRevertTechnicalKey(pcmTechnicalKey);
                        DialogResult = DialogResult.Abort;
                    }
                }
                finally
                {
                    // Runs on every path, including the early return for an offline device.
                    if (sclEditionInPcm != null) ((IDisposable)sclEditionInPcm).Dispose();
                }
            }
        }

        /// <summary>
        /// The oldConfFile value from Initialize chooses between writing to an explicit remote file
        /// path and the overload taking a false flag.
        /// </summary>
        private Boolean WriteTechnicalKeyUpdatedFileToIED(IPCMNavigatorStructureObject nso, ICommunicationDispatcher dispatcher)
        {
            if (this.oldConfFile)
            {
                return dispatcher.WriteFileToIED(nso, _tempFileLocation, "C:\\REF615.xml");
            }
            else
            {
                return dispatcher.WriteFileToIED(nso, _tempFileLocation, false);
            }
        }

        /// <summary>
        /// A valid key is non-empty, uses only ASCII letters, digits and underscore, does not start
        /// with a digit or underscore, and is no longer than the limit. Examples: "Bay_2" passes,
        /// "2Bay" and "_Bay" fail on the first character, "Bay-2" fails on the hyphen.
        /// </summary>
        private static Boolean IsValidTechnicalKey(String technicalKey, int technicalKeyMaxLength)
        {
            bool isValid = true;
            Regex r = new Regex("[^a-zA-Z_0-9]");
            Regex firstC = new Regex("^[0-9]");
            if (technicalKey.Length > 0 && technicalKey.Substring(0, 1) == "_")
            {
                isValid = false;
            }
            else if (r.IsMatch(technicalKey) || firstC.IsMatch(technicalKey) || technicalKey.Equals(""))
            {
                isValid = false;
            }
            else if (technicalKey.Length > technicalKeyMaxLength)
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Logs without an object reference, unlike Initialize, and restores the PCM key only when
        /// there is one to restore.
        /// </summary>
        private void LogMessageAndRevertTechnicalKey(string pcmTechnicalKey)
        {
            Log.Error(AdditionalResources.setIEDNameFailure);
            Log.Information(AdditionalResources.establishCommunication);

            if (!string.IsNullOrEmpty(pcmTechnicalKey))
            {
               if (iedNso.Dso.HasProperty("SCLTechnicalKey")) iedNso.Dso.SetPropertyValue("SCLTechnicalKey", pcmTechnicalKey);
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Disposes the designer container together with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and texts come from the resource file, including the radio texts that Initialize
        /// later uses as format strings. OK and Cancel are the form's Enter and Esc buttons, and
        /// each carries its own DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IEDNameSetter));
            this.headerLabel = new System.Windows.Forms.Label();
            this.currentNameRadio = new System.Windows.Forms.RadioButton();
            this.pcmNameRadio = new System.Windows.Forms.RadioButton();
            this.customNameRadio = new System.Windows.Forms.RadioButton();
            this.customNameBox = new System.Windows.Forms.TextBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.customLabel = new System.Windows.Forms.Label();
            this.selectionLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // headerLabel
            // 
            resources.ApplyResources(this.headerLabel, "headerLabel");
            this.headerLabel.Name = "headerLabel";
            // 
            // currentNameRadio
            // 
            resources.ApplyResources(this.currentNameRadio, "currentNameRadio");
            this.currentNameRadio.Name = "currentNameRadio";
            this.currentNameRadio.TabStop = true;
            this.currentNameRadio.UseVisualStyleBackColor = true;
            // 
            // pcmNameRadio
            // 
            resources.ApplyResources(this.pcmNameRadio, "pcmNameRadio");
            this.pcmNameRadio.Name = "pcmNameRadio";
            this.pcmNameRadio.TabStop = true;
            this.pcmNameRadio.UseVisualStyleBackColor = true;
            // 
            // customNameRadio
            // 
            resources.ApplyResources(this.customNameRadio, "customNameRadio");
            this.customNameRadio.Name = "customNameRadio";
            this.customNameRadio.TabStop = true;
            this.customNameRadio.UseVisualStyleBackColor = true;
            this.customNameRadio.CheckedChanged += new System.EventHandler(this.customNameRadio_CheckedChanged);
            // 
            // customNameBox
            // 
            resources.ApplyResources(this.customNameBox, "customNameBox");
            this.customNameBox.Name = "customNameBox";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // splitter1
            // 
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // customLabel
            // 
            resources.ApplyResources(this.customLabel, "customLabel");
            this.customLabel.Name = "customLabel";
            // 
            // selectionLabel
            // 
            resources.ApplyResources(this.selectionLabel, "selectionLabel");
            this.selectionLabel.Name = "selectionLabel";
            // 
            // IEDNameSetter
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.pcmNameRadio);
            this.Controls.Add(this.customLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.customNameBox);
            this.Controls.Add(this.customNameRadio);
            this.Controls.Add(this.currentNameRadio);
            this.Controls.Add(this.selectionLabel);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.headerLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IEDNameSetter";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Controls created in InitializeComponent; their layout and text come from the form's
        /// resources.
        /// </summary>
        private Label headerLabel;
        private RadioButton currentNameRadio;
        private RadioButton pcmNameRadio;
        private RadioButton customNameRadio;
        private TextBox customNameBox;
        private Button cancelButton;
        private Button okButton;
        private Splitter splitter1;
        private Label customLabel;
        private Label selectionLabel;
    }
}
