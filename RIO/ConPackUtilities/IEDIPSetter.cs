/*
 * Shows a dialog that reads an IED's address, subnet mask and default gateway from its
 * configuration file on the device, lets the user edit them, and writes the changed files back to
 * the device. initialize must run first: it stores the navigator object, downloads the
 * configuration and IO parameter files into the AD file's folder, parses the three values and
 * fills the text boxes. okButton_Click then validates the input, stores the new values as
 * properties on the object's Dso, rewrites the local configuration file, uploads both files, waits
 * for the reboot and swaps the IP property, putting the old value back if the device does not come
 * back with the configuration accepted. During both transfers a separately built progress window
 * is refreshed by a background thread that polls fields filled by the transfer's progress event,
 * until operationReady becomes true.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.ComponentModel;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;
using System.Resources;
using System.Reflection;
using System.IO.Ports;
using DRAVEVIO.PCM.Communication;
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// Callers learn the outcome from DialogResult: Retry for rejected input, Abort for any
    /// failure, and OK when the upload and reboot succeed or when nothing was changed.
    /// </summary>
    public class IEDIPSetter : Form
    {
        #region fields

        /// <summary>
        /// Supplies every localized message and caption text used by the dialogs, looked up by key
        /// in the named resource of the executing assembly.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Dyn_ConPackUtilities", Assembly.GetExecutingAssembly());

        /// <summary>
        /// An address equal to this value is rejected by okButton_Click and is written to the IP
        /// property when reading the configuration file fails.
        /// </summary>
        private const string DEFAULT_IP_ADDRESS = "192.168.2.10";
        /// <summary>
        /// Any of the three text boxes holding this value counts as an unfilled field in
        /// okButton_Click.
        /// </summary>
        private const string EMPTY_ADDRESS = "0.0.0.0";

        /// <summary>
        /// Local file name of the IO parameter copy, and the remote name used when uploading it for
        /// an old-format configuration.
        /// </summary>
        private const string IOPARAM_FILETOWRITE = "IOParams.xml";

        /// <summary>
        /// Local name of the downloaded configuration file, and its remote name for uploads of an
        /// old-format configuration.
        /// </summary>
        private const string CONFIG_REMOTEFILE = "RioConf.xml";
        /// <summary>
        /// Remote path from which initialize reads the IO parameter file.
        /// </summary>
        private const string IOPARAM_REMOTEFILE = "C:\\IOParams_Backup.xml";

        /// <summary>
        /// Public and static, so the flag is shared by every instance of the dialog and can be read
        /// without a reference to it.
        /// </summary>
        public static bool subNetTextBox = false;
        /// <summary>
        /// Set by initialize; okButton_Click dereferences it, so initialize has to run before the
        /// OK button can be used.
        /// </summary>
        private DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject iedNso;

        /// <summary>
        /// Replaced with a fresh bar each time a progress window is built; UpdateCurrentProgress
        /// writes to whichever bar is current.
        /// </summary>
        private System.Windows.Forms.ProgressBar pBar = new System.Windows.Forms.ProgressBar(); // Dynamically inited
        private System.Windows.Forms.Label lab = new System.Windows.Forms.Label(); // Dynamically inited

        /// <summary>
        /// Path of the AD file, used only to find the folder that receives the two downloaded
        /// files.
        /// </summary>
        private string tempFileLocation = "";
        /// <summary>
        /// Both paths are computed in initialize and reused by okButton_Click as the source files
        /// for the upload.
        /// </summary>
        private string tempIOparamFileLocation = "";
        private string tempConfFileLocation = "";
        // For this properties are updated by communicator thread and read by GUI updater
        // thread. Hence the need for volatile
        private volatile int currentProgress;
        private volatile string currentProgressLabelText = "";
        private Thread updaterThread = null;
        /// <summary>
        /// The updater thread loops while this is false; it is cleared just before the thread
        /// starts and set again before the thread is aborted.
        /// </summary>
        private bool operationReady = true;
        /// <summary>
        /// Stays empty when initialize could not read and parse the configuration file, and
        /// okButton_Click then writes nothing.
        /// </summary>
        private string iedIPAddress = "";
        private string iedSubNet = "";
        private string iedDefaultGateway = "";
        /// <summary>
        /// Copied from the helper after the read; selects which WriteFileToIED overload
        /// okButton_Click uses.
        /// </summary>
        private bool oldConfFile = false;
        private ConPackUtilitiesRIO conpackUtilities = null;

        #endregion

        #region controls

        private System.Windows.Forms.Label headerlabel;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Label SubnetMasklabel;
        private System.Windows.Forms.Label IPAddresslabel;
        private System.Windows.Forms.Label DefaultGatewaylabel;
        public IPTextBox ipTextBox;
        private IPTextBox dgTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label lblErrMsg;
        private IPTextBox smTextBox;
        

        #endregion
        /// <summary>
        /// Builds the designer controls and clears the error label; the text boxes are filled later
        /// by initialize.
        /// </summary>
        public IEDIPSetter()
        {
            InitializeComponent();
            this.lblErrMsg.Text = "";
        }        
        /// <summary>
        /// Runs after WinForms has already set DialogResult to OK from the button's DialogResult
        /// property, so every path that assigns nothing, such as unchanged values, ends with OK.
        /// Early returns happen before the progress window exists, so they need no cleanup.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            string username = ConPackUtilitiesRIO.FTP_USER_NAME;
            string password = ConPackUtilitiesRIO.FTP_PASSWORD;
            string ActiveIP = "";
            string newIP = "";
            string projectKeyIDName = "";
            string altTechnicalKey = string.Empty;
            bool ret = false;
            bool downloaded = false;
            bool dialogClosed = false;
            string communicationBackedUp = "";
            string xPath = string.Empty;
            string projectKeyAttribute = string.Empty;
            string projectKeyName = string.Empty;
            string projectKeyID = string.Empty;

            // Rejects the default address or any empty field before anything is sent to the
            // device.
            if (
                (string.Compare(ipTextBox.Text, DEFAULT_IP_ADDRESS, StringComparison.InvariantCultureIgnoreCase) == 0) ||
                (string.Compare(ipTextBox.Text, EMPTY_ADDRESS, StringComparison.InvariantCultureIgnoreCase) == 0) ||
                (string.Compare(smTextBox.Text, EMPTY_ADDRESS, StringComparison.InvariantCultureIgnoreCase) == 0) ||
                (string.Compare(dgTextBox.Text, EMPTY_ADDRESS, StringComparison.InvariantCultureIgnoreCase) == 0))
            {
                lblErrMsg.Text = string.Empty;

                // Only empty fields produce a message; the default address alone clears the label
                // and still returns Retry.
                if ((string.Compare(ipTextBox.Text, EMPTY_ADDRESS, StringComparison.InvariantCultureIgnoreCase) == 0) || (string.Compare(smTextBox.Text, EMPTY_ADDRESS, StringComparison.InvariantCultureIgnoreCase) == 0) || (string.Compare(dgTextBox.Text, EMPTY_ADDRESS, StringComparison.InvariantCultureIgnoreCase) == 0))
                {                    
                    lblErrMsg.Text = "*Please fill all the fields*";
                }
                // Retry tells the caller the input was not accepted and nothing was written.
                base.DialogResult = DialogResult.Retry;
                return;
            }

            //short circuiting - This is to avoid FTP_Bug
            // The files are written when the address, the subnet mask or the gateway changed.
            if ((string.Compare(iedIPAddress, string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0) && ((string.Compare(iedIPAddress, ipTextBox.Text, StringComparison.InvariantCultureIgnoreCase) != 0) ||
                (string.Compare(iedSubNet, smTextBox.Text, StringComparison.InvariantCultureIgnoreCase) != 0) || (string.Compare(iedDefaultGateway, dgTextBox.Text, StringComparison.InvariantCultureIgnoreCase) != 0)))
            {
                // The three values are stored as Dso properties, creating each property spec on
                // first use, so the reboot step below can read NewIPaddress back after the upload.
                newIP = this.ipTextBox.Text;

                if (!iedNso.Dso.HasProperty("NewIPaddress")) iedNso.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("NewIPaddress", typeof(string)));
                iedNso.Dso.SetPropertyValue("NewIPaddress", newIP);

                if (!iedNso.Dso.HasProperty("NewSubNet")) iedNso.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("NewSubNet", typeof(string)));
                iedNso.Dso.SetPropertyValue("NewSubNet", smTextBox.Text);

                if (!iedNso.Dso.HasProperty("NewGateWay")) iedNso.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("NewGateWay", typeof(string)));
                iedNso.Dso.SetPropertyValue("NewGateWay", dgTextBox.Text);
                //Get Active IP address
                ConPackUtilitiesRIO conpackUtilities = new ConPackUtilitiesRIO();

                CommunicationHelper commHelper = new CommunicationHelper(iedNso);
                // A device that is offline ends the dialog with Abort before any file is touched.
                if (commHelper.IsDeviceOnline(iedNso) == false)
                {
                    MessageBox.Show(resourceManager.GetString("deviceOffline"), resourceManager.GetString("dlgSetIPName_caption"), MessageBoxButtons.OK);
                    base.DialogResult = DialogResult.Abort;
                    return;
                }
                else
                {
                    try
                    {
                        // The active address is the one currently used to reach the device;
                        // failing to get it logs an error and aborts.
                        PCMCommunicationWrapper commWrap = null;
                        try
                        {
                            if (commWrap == null)
                                commWrap = new PCMCommunicationWrapper();
                        }
                        catch { }

                        try
                        {
                            ActiveIP = commWrap.GetSelectedIPAddress(this.iedNso);
                        }
                        catch { PCMToolMessage pcmErr = new PCMToolMessage("Getting active IP address from communication wrapper failed.", Category.ERROR); base.DialogResult = DialogResult.Abort; return; }
                    }
                    catch { }
                }

                try
                {
                    // Files are only written when the project's technical key matches the device;
                    // a mismatch shows a stop message and aborts, as does any exception from the
                    // check.
                    if (conpackUtilities.IsTechnicalKeyMismatch(iedNso, out altTechnicalKey) == false)
                    {
                        try
                        {
                            // The property was created just above, so the else branch is reached
                            // only if the Dso does not keep it.
                            if (iedNso.Dso.HasProperty("NewIPaddress"))
                            {
                                projectKeyIDName = iedNso.Dso.GetPropertyValue("NewIPaddress").ToString();
                                // The local configuration file is rewritten only when the
                                // requested address differs from the active one, or the subnet
                                // mask or gateway changed. This is the same file uploaded below.
                                if (string.Compare(ActiveIP, projectKeyIDName, StringComparison.InvariantCultureIgnoreCase) != 0 ||
                                    (string.Compare(iedSubNet, smTextBox.Text, StringComparison.InvariantCultureIgnoreCase) != 0) || (string.Compare(iedDefaultGateway, dgTextBox.Text, StringComparison.InvariantCultureIgnoreCase) != 0))
                                {
                                    // Edits the downloaded configuration file in place; this is
                                    // the same local file that is uploaded below.
                                    conpackUtilities.ChangeIPAddressInSCL(iedNso, tempConfFileLocation, projectKeyIDName);
                                }
                            }
                            else
                            {
                                base.DialogResult = DialogResult.Abort;
                                return;
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        MessageBox.Show(resourceManager.GetString("technicalKeyMismatch"), resourceManager.GetString("TKMismatch"), MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
                        base.DialogResult = DialogResult.Abort;
                        return;
                    }
                }
                catch
                {
                    base.DialogResult = DialogResult.Abort;
                    return;
                }

                // Create a progress bar that shows the progress of FTP operations
                // Create a thread with which this can be updated
                // Hook up the FTP progress event with this to provide update status
                //event handlers for updating progress bar
                commHelper.OnUpdateEvent += new CommunicationHelper.UpdateEventHandler(commHelper_OnUpdateEvent);

                // The progress window is modeless and topmost, so it stays visible while this
                // method blocks in the transfers.
                Form pw = new Form();
                pw.SuspendLayout();
                pw.Height = 80;
                pw.Width = 400;
                pw.ShowIcon = false;
                pw.ShowInTaskbar = false;
                pw.MaximizeBox = false;
                pw.MinimizeBox = false;
                pw.Text = resourceManager.GetString("writeConf");
                pw.TopMost = true;
                pw.StartPosition = FormStartPosition.CenterScreen;

                // Fresh bar and label are built for this window and kept in fields so the updater
                // thread can reach them.
                this.pBar = new System.Windows.Forms.ProgressBar();
                this.pBar.Visible = true;
                this.pBar.Minimum = 0;
                this.pBar.Maximum = 100;
                this.pBar.Value = 0;
                this.pBar.Step = 1;
                this.pBar.Dock = DockStyle.Top;

                this.lab = new System.Windows.Forms.Label();
                this.lab.Size = new System.Drawing.Size(pw.Width, 23);
                this.lab.Dock = DockStyle.Bottom;
                this.lab.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                this.lab.AutoSize = false;
                pw.Controls.Add(this.pBar);
                pw.Controls.Add(this.lab);
                pw.ResumeLayout();
                pw.Show();
                // Run the file update from a separate thread so that form updates
                // done from the current thread show up.
                updaterThread = new Thread(new ThreadStart(GUIUpdaterThreadStart));
                // As a background thread it cannot keep the process alive if it is never stopped.
                updaterThread.IsBackground = true;
                // Must be cleared before Start, otherwise the updater loop could exit at once.
                operationReady = false;
                updaterThread.Start();
                // Inside this we have "while (!operationReady) { do stuff }"
                // and when we arrive out of this while loop we know that
                // the file update is done.

                try
                {
                    // Old-format configurations need explicit remote file names; the newer
                    // overload is given only the local paths.
                    if (oldConfFile)
                    {
                        // Example: if the first write returns false and the second true, ret ends
                        // false.
                        ret = commHelper.WriteFileToIED(iedNso, CONFIG_REMOTEFILE, tempConfFileLocation, username, password, false);
                        // The write call is the left operand of &&, so the second file is always
                        // sent even when the first failed; ret is true only when both writes
                        // succeed.
                        ret = commHelper.WriteFileToIED(iedNso, IOPARAM_FILETOWRITE, tempIOparamFileLocation, username, password, false) && ret;
                    }
                    else
                    {
                        ret = commHelper.WriteFileToIED(iedNso, tempConfFileLocation, username, password, false);
                        // Same ordering as above: both files are always attempted and ret requires
                        // both.
                        ret = commHelper.WriteFileToIED(iedNso, tempIOparamFileLocation, username, password, false) && ret;  
                    }
                    // Reached only when neither write threw; the catch below leaves it false.
                    downloaded = true;
                }
                catch (Exception e2)
                {
                    PCMToolMessage pcmErr = new PCMToolMessage(resourceManager.GetString("ftpReadFailed") + e2.Message, Category.ERROR);
                    ret = false;
                }

                // Any failed or throwing write logs a warning with a follow-up hint and aborts;
                // the progress window is closed in the final block.
                if (!ret)
                {
                    PCMToolMessage conPackMessage = new PCMToolMessage(resourceManager.GetString("setIEDIPFailure"), Category.WARNING);
                    conPackMessage = new PCMToolMessage(resourceManager.GetString("establishCommunication"), Category.INFORMATION);
                    base.DialogResult = DialogResult.Abort;
                }
                else
                {
                    try
                    {
                        if (downloaded == true)
                        {
                            PCMToolMessage conPackMessage = new PCMToolMessage(resourceManager.GetString("wait") + resourceManager.GetString("iedReboot"), Category.INFORMATION);
                            // Blocks this thread for 40 seconds while the device restarts; the
                            // updater thread keeps posting refreshes during the wait.
                            TimeSpan sleepSpan = new TimeSpan(0, 0, 40);
                            Thread.Sleep(sleepSpan);// this is primarily put in the code to give sufficient time to the PAA to read the updated file from RECP

                            //when the IP changes in the IED when re-booted, to generate comserv file we need the new 
                            //IP address which was already generated by ftpin the RIOConfig.xml file...need to 
                            // replace the old IP card with NewIPaddress in the Property of IED ND0
                            if (iedNso.Dso.HasProperty("NewIPaddress") && iedNso.Dso.HasProperty("IP"))
                            {
                                // Keeps the old IP so it can be put back on every failure path
                                // below.
                                communicationBackedUp = iedNso.Dso.GetPropertyValue("IP").ToString();
                                // From here on the object is reached at the new address, which the
                                // next download depends on.
                                iedNso.Dso.SetPropertyValue("IP", iedNso.Dso.GetPropertyValue("NewIPaddress").ToString());
                            }

                            // This code is reached if the FTP write of file is a success.
                            // The device needs to be back up and running before we can proceed.
                            if (conpackUtilities.DownloadHWComposFile(iedNso, out projectKeyAttribute) == true)
                            {
                                // Success needs both the hardware file download at the new address
                                // and the device accepting the configuration.
                                if (conpackUtilities.IsConfigurationAcceptedByDevice(iedNso)) // Config accepted means device is back up and running
                                {
                                    try
                                    {
                                        base.DialogResult = DialogResult.OK;
                                        PCMToolMessage pcmMsg = new PCMToolMessage("IED reboot successfull.", Category.INFORMATION);
                                    }
                                    catch { }
                                }
                                else
                                {
                                    // Puts back the old address; the check matches the one
                                    // guarding the swap, so it restores only when a swap could
                                    // have taken place.
                                    if (iedNso.Dso.HasProperty("IP") && iedNso.Dso.HasProperty("NewIPaddress"))
                                    {
                                        iedNso.Dso.SetPropertyValue("IP", communicationBackedUp);
                                    }

                                    PCMToolMessage pcmErr = new PCMToolMessage(resourceManager.GetString("IEDRebootUnsuccess"), Category.WARNING);
                                    // Stops the updater loop, closes the progress window and hides
                                    // this dialog; dialogClosed keeps the final block from
                                    // repeating the cleanup.
                                    operationReady = true;
                                    updaterThread.Abort();
                                    pw.Close();
                                    pw.Dispose();
                                    this.Visible = false;
                                    updaterThread = null;
                                    dialogClosed = true;
                                    conPackMessage = new PCMToolMessage(resourceManager.GetString("setIEDIPFailure"), Category.WARNING);
                                    base.DialogResult = DialogResult.Abort;
                                }
                            }
                            else
                            {
                                if (iedNso.Dso.HasProperty("IP") && iedNso.Dso.HasProperty("NewIPaddress"))
                                {
                                    iedNso.Dso.SetPropertyValue("IP", communicationBackedUp);
                                }

                                PCMToolMessage pcmErr = new PCMToolMessage(resourceManager.GetString("IEDRebootUnsuccess"), Category.WARNING);
                                operationReady = true;
                                updaterThread.Abort();

                                pw.Close();
                                pw.Dispose();

                                this.Visible = false;

                                updaterThread = null;
                                dialogClosed = true;
                                conPackMessage = new PCMToolMessage(resourceManager.GetString("setIEDIPFailure"), Category.WARNING);
                                base.DialogResult = DialogResult.Abort;
                            }
                        }
                    }
                    catch 
                    {
                        // Any exception during the reboot phase restores the IP, cleans up and
                        // tells the user to restart the device by hand.
                        if (iedNso.Dso.HasProperty("IP") && iedNso.Dso.HasProperty("NewIPaddress"))
                        {
                            iedNso.Dso.SetPropertyValue("IP", communicationBackedUp);
                        }

                        PCMToolMessage pcmErr = new PCMToolMessage(resourceManager.GetString("IEDRebootUnsuccess"), Category.WARNING);
                        operationReady = true;
                        updaterThread.Abort();

                        pw.Close();
                        pw.Dispose();

                        this.Visible = false;

                        updaterThread = null;
                        dialogClosed = true;

                        MessageBox.Show(resourceManager.GetString("rebootingFailedPleaseRebootDevice"), resourceManager.GetString("dlgSetIEDIP_caption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        // Abort leaves the device's IP in the tool at its previous value because
                        // it was restored just above.
                        base.DialogResult = DialogResult.Abort; // abort will ensure that this program will exit and the device-ip address will not change in PCM-600.                        
                    }
                }

                // Common cleanup for the paths that did not already close the progress window:
                // write failure and success.
                if (dialogClosed == false)
                {
                    operationReady = true;
                    updaterThread.Abort();

                    pw.Close();
                    pw.Dispose();
                    updaterThread = null;
                }
            }
        }
        /// <summary>
        /// Empty; the Cancel result comes from the button's DialogResult property set in
        /// InitializeComponent.
        /// </summary>
        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            
        }
        /// <summary>
        /// Returns true only when both files were read and the three values parsed into the text
        /// boxes; it returns false when the user declines the first message box, when the device is
        /// offline, or on any read or parse failure. silentMode is passed on to each file read.
        /// </summary>
        public bool initialize(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, bool silentMode)
        {
            string comIPName = "";
            string username = ConPackUtilitiesRIO.FTP_USER_NAME;
            string password = ConPackUtilitiesRIO.FTP_PASSWORD;
            CommunicationHelper commHelper = new CommunicationHelper(nso);
            this.iedNso = nso;
            // ret starts false, so declining the confirmation returns false without touching the
            // device.
            DialogResult isSetIP = DialogResult.Cancel;
            bool ret = false;
            //Show warning message box
            isSetIP = MessageBox.Show(resourceManager.GetString("dlgSetIEDIP_text"), resourceManager.GetString("dlgSetIEDIP_info"), MessageBoxButtons.OKCancel);
            if (isSetIP == DialogResult.OK)
            {
                if (commHelper.IsDeviceOnline(nso) == false)
                {
                    MessageBox.Show(resourceManager.GetString("deviceOffline"), resourceManager.GetString("dlgSetIPName_caption"), MessageBoxButtons.OK);
                    return false;
                }
                else
                {
                    // Create a progress bar that shows the progress of FTP operations
                    // Create a thread with which this can be updated
                    // Hook up the FTP progress event with this to provide update status
                    //event handlers for updating progress bar
                    commHelper.OnUpdateEvent += new CommunicationHelper.UpdateEventHandler(commHelper_OnUpdateEvent);

                    // ControlBox is off and the border fixed, so the user cannot close the window
                    // while the read runs.
                    Form pw = new Form();
                    pw.SuspendLayout();
                    pw.Height = 80;
                    pw.Width = 400;
                    pw.ShowIcon = false;
                    pw.ShowInTaskbar = false;
                    pw.MaximizeBox = false;
                    pw.MinimizeBox = false;
                    pw.ControlBox = false;
                    pw.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                    pw.Text = resourceManager.GetString("readConf");
                    pw.TopMost = true;
                    pw.StartPosition = FormStartPosition.CenterScreen;

                    this.pBar = new System.Windows.Forms.ProgressBar();
                    this.pBar.Visible = true;
                    this.pBar.Minimum = 0;
                    this.pBar.Maximum = 100;
                    this.pBar.Value = 0;
                    this.pBar.Step = 1;
                    this.pBar.Dock = DockStyle.Top;

                    this.lab = new System.Windows.Forms.Label();
                    this.lab.Size = new System.Drawing.Size(pw.Width, 23);
                    this.lab.Dock = DockStyle.Bottom;
                    this.lab.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    this.lab.AutoSize = false;
                    pw.Controls.Add(this.pBar);
                    pw.Controls.Add(this.lab);
                    pw.ResumeLayout();
                    pw.Show();

                    // Both downloaded files are placed in the folder of the AD file, under the
                    // local names from the constants.
                    tempFileLocation = ConPackUtilitiesRIO.GetADFilePath(nso); // Store the AD file's location
                    tempConfFileLocation = Path.Combine(Path.GetDirectoryName(tempFileLocation), CONFIG_REMOTEFILE);
                    tempIOparamFileLocation = Path.Combine(Path.GetDirectoryName(tempFileLocation), IOPARAM_FILETOWRITE);

                    // Run the file update from a separate thread so that form updates
                    // done from the current thread show up.
                    updaterThread = new Thread(new ThreadStart(GUIUpdaterThreadStart));
                    updaterThread.IsBackground = true;
                    operationReady = false;
                    updaterThread.Start(); 
                    // Inside this we have "while (!operationReady) { do stuff }"
                    // and when we arrive out of this while loop we know that
                    // the file update is done.

                    try
                    {
                        // Reads the configuration file first; the IO parameter file is only
                        // fetched when this succeeds, so ret reflects both reads.
                        ret = commHelper.ReadFileFromIED(nso, tempConfFileLocation, username, password, silentMode);
                       
                        if (ret == false)
                        {
                            ret = false;
                            // On a failed read the IP property is set back to the default so it
                            // does not show a value that could not be confirmed.
                            if ((object)nso != null && nso.Dso.HasProperty("IP"))
                            {
                                //Resetting the UI to the default IP as there is some problem with reading the file.
                                nso.Dso.SetPropertyValue("IP", DEFAULT_IP_ADDRESS);
                            }
                            PCMToolMessage pcmErr = new PCMToolMessage(resourceManager.GetString("configFileNotFound") + "\r\nPlease try after writing to IED through CRW.", Category.WARNING);
                        }
                        else
                        {
                            ret = commHelper.ReadFileFromIED(nso, IOPARAM_REMOTEFILE, tempIOparamFileLocation, username, password, silentMode);
                        }

                        // Taken from the helper after the reads even when they failed, and used
                        // later by okButton_Click to choose the upload overload.
                        if (commHelper.TempOldConfFileVersion)
                        {
                            oldConfFile = true;
                        }
                        else
                        {
                            oldConfFile = false;
                        }
                    }
                    catch (Exception e)
                    {
                        PCMToolMessage pcmErr = new PCMToolMessage("FTP read failed. " + e.Message, Category.ERROR);
                        ret = false;
                    }

                    //Display root message
                    
                    if (ret == false)
                    {
                        PCMToolMessage conPackMessage = new PCMToolMessage(resourceManager.GetString("setIEDIPFailure"), Category.WARNING);
                        //Display child message
                        conPackMessage = new PCMToolMessage(resourceManager.GetString("establishCommunication"), Category.INFORMATION);
                    }

                    if (ret == true)
                    {
                        try
                        {
                            // Uses the iedName of the first ConnectedAP, then reads the first
                            // three P elements of its Address in document order as IP, subnet mask
                            // and gateway; fewer than three elements throws and sets ret to false.
                            comIPName = XMLHandler.GetXPathNodes(tempConfFileLocation, "/SCL/Communication/SubNetwork/ConnectedAP")[0].Attributes["iedName"].Value;
                            iedIPAddress = XMLHandler.GetXPathNodes(tempConfFileLocation, "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = '" + comIPName + "']/Address/P")[0].InnerText;
                            iedSubNet = XMLHandler.GetXPathNodes(tempConfFileLocation, "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = '" + comIPName + "']/Address/P")[1].InnerText;
                            iedDefaultGateway = XMLHandler.GetXPathNodes(tempConfFileLocation, "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = '" + comIPName + "']/Address/P")[2].InnerText;
                            ret = true;
                        }
                        catch (Exception comFile)
                        {
                            PCMToolMessage pcmErr = new PCMToolMessage("Could not get Communication details from " + tempConfFileLocation + ". " + comFile.Message, Category.ERROR);
                            ret = false;
                        }
                    }
                    // The text boxes keep their designer contents when parsing fails, and
                    // iedIPAddress may stay empty, which makes okButton_Click skip writing.
                    if (ret == true)
                    {
                        this.ipTextBox.Text = iedIPAddress;
                        this.smTextBox.Text = iedSubNet;
                        this.dgTextBox.Text = iedDefaultGateway;
                    }

                    // Ends the updater loop before aborting it, then closes the progress window on
                    // the calling thread.
                    operationReady = true;
                    updaterThread.Abort(); ;
                    pw.Close();
                    pw.Dispose();
                    updaterThread = null;
                }
            }
            return ret;
        }
        /// <summary>
        /// Runs during file transfers. Example: an OK event with Message "Reading" and Percentage
        /// 42 sets the bar to 42 and the label to "Reading 42/100"; any other status fills the bar
        /// and shows only the message.
        /// </summary>
        private void commHelper_OnUpdateEvent(UpdateEventEventArgs e)
        { 
            if (e.Status == UpdateEventEventArgs.UpdateStatus.OK)
            {
                currentProgress = e.Percentage;
                currentProgressLabelText = e.Message + " " + e.Percentage + "/100";
            }
            else
            {
                currentProgress = pBar.Maximum;
                currentProgressLabelText = e.Message;
            }

            // Processes pending window messages, including the refreshes queued by
            // GUIUpdaterThreadStart, when the event is raised on the thread that owns the progress
            // window while it is busy in a transfer.
            Application.DoEvents();
        }
        /// <summary>
        /// Runs on the thread that owns the bar, queued through BeginInvoke; the value must lie
        /// within the bar's Minimum 0 and Maximum 100 set when it was built.
        /// </summary>
        private void UpdateCurrentProgress()
        {
            pBar.Value = currentProgress;
            this.lab.Text = currentProgressLabelText;
            this.Refresh();
        }
        /// <summary>
        /// Posts a refresh about every 50 milliseconds until operationReady is set or the thread is
        /// aborted; BeginInvoke does not wait, so a blocked UI thread lets refreshes pile up until
        /// messages are processed.
        /// </summary>
        private void GUIUpdaterThreadStart()
        {
            while (!operationReady)
            {
                pBar.BeginInvoke(new MethodInvoker(UpdateCurrentProgress));
                Thread.Sleep(50);
            }
        }
        private void IEDIPSetter_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The flag is true only while the subnet mask box has focus and is cleared when focus
        /// leaves it.
        /// </summary>
        private void smTextBox_Enter(object sender, EventArgs e)
        {
            subNetTextBox = true;
        }

        private void smTextBox_Leave(object sender, EventArgs e)
        {
            subNetTextBox = false;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// AcceptButton makes Enter run okButton_Click, and the two buttons' DialogResult values
        /// give OK and Cancel by default.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IEDIPSetter));
            this.headerlabel = new System.Windows.Forms.Label();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.SubnetMasklabel = new System.Windows.Forms.Label();
            this.IPAddresslabel = new System.Windows.Forms.Label();
            this.DefaultGatewaylabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.lblErrMsg = new System.Windows.Forms.Label();
            this.dgTextBox = new DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.IPTextBox();
            this.smTextBox = new DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.IPTextBox();
            this.ipTextBox = new DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.IPTextBox();
            this.SuspendLayout();
            // 
            // headerlabel
            // 
            resources.ApplyResources(this.headerlabel, "headerlabel");
            this.headerlabel.Name = "headerlabel";
            // 
            // splitter1
            // 
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // SubnetMasklabel
            // 
            resources.ApplyResources(this.SubnetMasklabel, "SubnetMasklabel");
            this.SubnetMasklabel.Name = "SubnetMasklabel";
            // 
            // IPAddresslabel
            // 
            resources.ApplyResources(this.IPAddresslabel, "IPAddresslabel");
            this.IPAddresslabel.Name = "IPAddresslabel";
            // 
            // DefaultGatewaylabel
            // 
            resources.ApplyResources(this.DefaultGatewaylabel, "DefaultGatewaylabel");
            this.DefaultGatewaylabel.Name = "DefaultGatewaylabel";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // lblErrMsg
            // 
            resources.ApplyResources(this.lblErrMsg, "lblErrMsg");
            this.lblErrMsg.ForeColor = System.Drawing.Color.Red;
            this.lblErrMsg.Name = "lblErrMsg";
            // 
            // dgTextBox
            // 
            resources.ApplyResources(this.dgTextBox, "dgTextBox");
            this.dgTextBox.Name = "dgTextBox";
            // 
            // smTextBox
            // 
            resources.ApplyResources(this.smTextBox, "smTextBox");
            this.smTextBox.Name = "smTextBox";
            this.smTextBox.Leave += new System.EventHandler(this.smTextBox_Leave);
            this.smTextBox.Enter += new System.EventHandler(this.smTextBox_Enter);
            // 
            // ipTextBox
            // 
            resources.ApplyResources(this.ipTextBox, "ipTextBox");
            this.ipTextBox.Name = "ipTextBox";
            // 
            // IEDIPSetter
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblErrMsg);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.dgTextBox);
            this.Controls.Add(this.smTextBox);
            this.Controls.Add(this.ipTextBox);
            this.Controls.Add(this.DefaultGatewaylabel);
            this.Controls.Add(this.IPAddresslabel);
            this.Controls.Add(this.SubnetMasklabel);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.headerlabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "IEDIPSetter";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.IEDIPSetter_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #endregion
    }
}
