/*
 * Hosts one order-code wizard page where the user picks a relay by catalog number, then writes
 * that choice into the navigator structure object and its tools. The constructor loads localized
 * strings, hands the page's input controls to a CatalogNumberSelectionManager, and wires page,
 * validation and timer events. The host must then assign ParentWizardControl and may call
 * SetOnlineMode. Offline, a Next click with unsaved selections runs
 * UpdateWizardAndNsoWithConfiguration, which populates tools from an application design file and
 * writes OrderCode, ProductTypeCode and Caption back through reflection. Online, a Next click that
 * leaves the page selected shows a notice and, through a one-shot timer, reads the device's
 * configuration file and catalog number, temporarily changing the SCLTechnicalKey property and
 * restoring it afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Utils;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// Catalog Number Wizard
    /// </summary>
    public class ANSICatalogNumberWizard : WizardDialog
    {
        /// <summary>
        /// Catalog number updated delegate
        /// </summary>
        public delegate void CatalogNumberUpdated();
        
        /// <summary>
        /// Catalog number updated event
        /// </summary>
        public event CatalogNumberUpdated CatalogNumberUpdatedEvent;    

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p_navigatorStructureObject"></param>
        /// <param name="p_helpProvider"></param>
        /// <param name="p_setupCompleteLabel"></param>
        public ANSICatalogNumberWizard(IPCMNavigatorStructureObject p_navigatorStructureObject, HelpProvider p_helpProvider, 
            Label p_setupCompleteLabel)
        {
            // Designer setup must come first, because every control field used in the rest of the
            // constructor is created there.
            InitializeComponent();
                                            
            // The page's designer size is captured before anything resizes it, so ResizeDialog can
            // later grow the host form by however much the page has shrunk.
            this.m_nOriginalWizardPageHeight = this.m_ANSICatalogNumberWizardPage.Height;
            this.m_nOriginalWizardPageWidth = this.m_ANSICatalogNumberWizardPage.Width;

            // The dictionary is null when no resource file could be read. LocalizeResources then
            // keeps the built-in English texts, and the same null or filled dictionary is passed
            // on to the selection manager.
            Dictionary<string, object> resourceDictionary = LoadResourceDictionary();
            LocalizeResources(resourceDictionary);

            //Setting the AssemblyPath to avoid the GhostImage that it would use in designtime
            CatalogNumberSelectionManager.AssemblyPath = ANSICatalogNumberWizardPageManager.ConnPackPath;
            
            // From here on the selection manager drives the order-code box, the product combo and
            // the option grid. This class only reads its results (SelectedRelay,
            // SelectedConfigurationFile, Dirty, DisplayPlusCode, LoadAllLogicalNodes), sets its
            // CatalogNumber after a device read, and reacts to its validation event.
            m_selectionManager = new CatalogNumberSelectionManager(m_orderCodeRichTextBox, m_basicUnitComboBox,
                m_optionDataGridView, null, resourceDictionary);

            // Each validation result turns the host's Next button on or off and refreshes the
            // plus-code display; see SelectionManagerCatalogNumberValidatedEventHandler.
            m_selectionManager.CatalogNumberValidatedEvent += new CatalogNumberSelectionManager.CatalogNumberValidatedHandler(
                SelectionManagerCatalogNumberValidatedEventHandler);

            // Enter and Leave are forwarded to the selection manager. In hosts where the page does
            // not raise them, the Next and Back handlers track the page's selection through
            // m_bANSIWizardPageSelected instead.
            m_ANSICatalogNumberWizardPage.Enter += new EventHandler(this.EnterANSICatalogNumberWizardPageEventHandler);
            m_ANSICatalogNumberWizardPage.Leave += new EventHandler(this.LeaveANSICatalogNumberWizardPageEventHandler);

            m_conPackUtilities = new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities();
            m_navigatorStructureObject = p_navigatorStructureObject;

            m_helpProvider = p_helpProvider;
            // Help for this page opens a single topic by keyword. SetWizardControlHelp later
            // copies these three settings to the host control each time the page is entered.
            m_helpProvider.SetHelpKeyword(this.m_ANSICatalogNumberWizardPage, "DRAVEVIO.US.ConfigurationWizard.SpecifyingHardwareConfiguration.html");
            m_helpProvider.SetHelpNavigator(this.m_ANSICatalogNumberWizardPage, HelpNavigator.Topic);
            m_helpProvider.SetShowHelp(this.m_ANSICatalogNumberWizardPage, true);

            // The 'Setup Almost Complete' label when connected to the NSO
            m_setupCompleteLabel = p_setupCompleteLabel;

            // The timer serves as a one-shot delay: the Tick handler stops it before scanning, so
            // each Start gives exactly one scan, run 100 ms after the scanning notice is shown.
            m_scanTimer.Tick += new EventHandler(m_scanTimer_Tick);
            m_scanTimer.Interval = 100;
        }

        /// <summary>
        /// Apply the localized strings of the resource dictionary to the controls and messages
        /// </summary>
        /// <param name="p_resourceDictionary"></param>
        private void LocalizeResources(Dictionary<string, object> p_resourceDictionary)
        {
            // Each known key, when present, replaces one control text or one message field.
            // Missing keys keep the designer text or the field's default string, except Scanning,
            // which falls back to its own literal in the else branch.
            string p_sKey = null;

            // A null dictionary means loading failed, so nothing is replaced, not even the
            // Scanning message; the notice form then keeps whatever text it already holds.
            if (p_resourceDictionary != null)
            {
                p_sKey = "BasicUnitLabel";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_basicUnitLabel.Text = p_resourceDictionary[p_sKey].ToString();
                }
                p_sKey = "FormTitle";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    this.Text = p_resourceDictionary[p_sKey].ToString();
                }
                p_sKey = "WizardPage.CaptionTitle";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_ANSICatalogNumberWizardPage.CaptionTitle = p_resourceDictionary[p_sKey].ToString();
                }
                p_sKey = "WizardPage.SubTitle";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_ANSICatalogNumberWizardPage.SubTitle = p_resourceDictionary[p_sKey].ToString();
                }
                p_sKey = "OptionsLabel";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_optionLabel.Text = p_resourceDictionary[p_sKey].ToString();
                }
                p_sKey = "CatalogNumberLabel";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_orderingCodeLabel.Text = p_resourceDictionary[p_sKey].ToString();
                }
                p_sKey = "PlusCodeTitle";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_plusCodelabel.Text = p_resourceDictionary[p_sKey].ToString();
                }
                p_sKey = "ErrorTitle";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_sErrorTitle = p_resourceDictionary[p_sKey].ToString();
                }
                p_sKey = "ErrorDuringConfiguration";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_sErrorDuringConfigurationMessage = p_resourceDictionary[p_sKey].ToString();
                }
                p_sKey = "ErrorLoadApplicationDesign";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_sErrorLoadApplicationDesign = p_resourceDictionary[p_sKey].ToString();
                }
                p_sKey = "ProductTypeCode";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_sProductTypeCodeMessage = p_resourceDictionary[p_sKey].ToString();
                }
                p_sKey = "IEDNameNotSet";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_sIedNameNotSetMessage = p_resourceDictionary[p_sKey].ToString();
                }
                p_sKey = "Warning";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_sWarningMessage = p_resourceDictionary[p_sKey].ToString();
                }
                p_sKey = "SetupAlmostDone";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_sSetupFinishingMessage = p_resourceDictionary[p_sKey].ToString();
                }
                p_sKey = "Scanning";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_scanningNoticeForm.Message = p_resourceDictionary[p_sKey].ToString();
                }
                else
                {
                    m_scanningNoticeForm.Message = "Scanning IED for configuration.\nThis may take a few minutes.";
                }
                p_sKey = "ConfigurationFileNotFound";
                if (p_resourceDictionary.ContainsKey(p_sKey))
                {
                    m_sFileNotFoundException = p_resourceDictionary[p_sKey].ToString();
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_bOnlineMode"></param>
        public void SetOnlineMode(bool p_bOnlineMode)
        {
            // Online mode locks the editing controls in the same way as ReadOnly does, and the two
            // flags are combined in UpdateReadOnlyStatus.
            m_bOnlineMode = p_bOnlineMode;

            UpdateReadOnlyStatus();
        }

        /// <summary>
        /// 
        /// </summary>
        private void UpdateReadOnlyStatus()
        {
            // Either flag locks editing. So when UpdateWizardAndNsoWithConfiguration sets ReadOnly
            // back to false, the inputs stay locked while online mode is on. The plus-code text
            // box is not touched here because the designer already makes it read-only.
            bool bIsReadOnly = m_bReadOnly || m_bOnlineMode;
            if (bIsReadOnly)
            {
                m_orderCodeRichTextBox.ReadOnly = true;
                m_basicUnitComboBox.Enabled = false;
                m_optionDataGridView.ReadOnly = true;
            }
            else
            {
                m_orderCodeRichTextBox.ReadOnly = false;
                m_basicUnitComboBox.Enabled = true;
                m_optionDataGridView.ReadOnly = false;
            }
        }
        
        /// <summary>
        /// 
        /// </summary>
        public IPCMConfigurationWizardControl ParentWizardControl
        {
            get
            {
                return m_parentConfigurationWizardControl;
            }
            set
            {
                // Assigning the host subscribes to its Next and Back clicks; each assignment adds
                // another subscription to the given control.
                this.m_parentConfigurationWizardControl = value;
                this.m_parentConfigurationWizardControl.NextClick += new CancelEventHandler(
                    this.ParentWizardNextClickEventHandler);
                this.m_parentConfigurationWizardControl.BackClick += new CancelEventHandler(
                    this.ParentWizardBackClickEventHandler);
                
                // The page must already be placed in a form at this point, since the scanning
                // notice is registered as a form owned by that form.
                m_ANSICatalogNumberWizardPage.FindForm().AddOwnedForm(m_scanningNoticeForm);
            }
        }

        /// <summary>
        /// Enter ANSI catalog number wizard page event handler
        /// </summary>
        /// <param name="p_sender"></param>
        /// <param name="p_Args"></param>
        private void EnterANSICatalogNumberWizardPageEventHandler(object p_sender, System.EventArgs p_Args)
        {
            WizardPage page = (WizardPage) p_sender;

            // The host form is resized so that the page regains the size it had in the designer;
            // see ResizeDialog for the arithmetic.
            ResizeDialog(page.FindForm());

            m_plusCodeTextBox.Visible = m_selectionManager.DisplayPlusCode;
            m_plusCodePanel.Visible = m_selectionManager.DisplayPlusCode;
            m_plusCodelabel.Visible = m_selectionManager.DisplayPlusCode;

            // With no plus code shown, the order-code box is widened to the client width less a
            // 32-pixel margin and anchored on the right as well, so it keeps stretching when the
            // form is resized later.
            if (!m_selectionManager.DisplayPlusCode)
            {
                m_orderCodeRichTextBox.Size = new Size(base.ClientSize.Width - 32, m_orderCodeRichTextBox.Height);
                
                // Use another anchor stale when using it in the ECParameter scenario
                m_orderCodeRichTextBox.Anchor |= AnchorStyles.Right;
            }

            // The plus-code text is refreshed from the currently selected relay, and this page's
            // help settings are pushed to the host control before the selection manager is told
            // that the page was entered.
            this.UpdatePlusCode();
            this.SetWizardControlHelp();

            m_selectionManager.WizardPageEntered();
        }

        /// <summary>
        /// Leave ANSI catalog number wizard page event handler
        /// </summary>
        /// <param name="p_sender"></param>
        /// <param name="p_Args"></param>
        private void LeaveANSICatalogNumberWizardPageEventHandler(object p_sender, System.EventArgs p_Args)
        {
            m_selectionManager.WizardPageExited();
        }
       
        /// <summary>
        /// 
        /// </summary>
        private void ParentWizardNextClickEventHandler(object p_senderObject, CancelEventArgs p_cancelEventArgs)
        {
            // In the CMP ECParameter context, the wizard page does not fire its Enter/Leave events.
            // Use the tab page's selected flag as a replacement. This is ok since the wizard must be
            // the last page in the control.
            if (m_bANSIWizardPageSelected)
            {
                // The sender is used as the concrete WizardControl because page selection and the
                // Finish button are reached through it below.
                WizardControl parentWizardControl = (WizardControl) p_senderObject;

                // Offline, only unsaved selections are written out. Online mode skips this branch
                // and instead saves unconditionally in the branch below.
                if (m_selectionManager.Dirty && !m_bOnlineMode)
                {
                    UpdateWizardAndNsoWithConfiguration(parentWizardControl);
                }

                // This is for the ECParameter wizard to save data to the NSO
                if (m_bOnlineMode)
                {
                    // Save away the original setup almost done string to restore at the end of the Next click.
                    string p_sSetupCompleteLabel = m_setupCompleteLabel.Text;

                    // Inform the user that setup is almost complete 
                    m_setupCompleteLabel.Text = m_sSetupFinishingMessage;

                    // Disable Finish button
                    parentWizardControl.FinishButton.Enabled = false;

                    // Writes the current selection to the navigator structure object; on this path
                    // its boolean result is not checked.
                    UpdateNsoWithConfiguration();
                    
                    // Stays false when the IED name setter fails to initialize or when the user
                    // closes it with anything other than OK; both cases show the warning below.
                    bool bIedNameSet = false;
                    DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.IEDNameSetter p_iedNameSetter 
                        = new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.IEDNameSetter();
                    // !!! Display dialog even if the IED name IS set.  During the Commissioning Portal
                    // !!! setup we want the IED name edit box to be seeded with the IED name of the CMP
                    // !!! server and allow the user to change it if they desire.
                    if (p_iedNameSetter.Initialize(m_navigatorStructureObject, false))
                    {
                        p_iedNameSetter.StartPosition = FormStartPosition.CenterParent;
                        DialogResult result = p_iedNameSetter.ShowDialog();
                        if (result == DialogResult.OK)
                        {
                            bIedNameSet = true;
                        }
                    }
                    if (bIedNameSet == false)
                    {
                        MessageBox.Show(m_sIedNameNotSetMessage, m_sWarningMessage);
                    }

                    // The label text saved above is put back and Finish re-enabled only after the
                    // IED name step has finished, so the user cannot finish during it.
                    m_setupCompleteLabel.Text = p_sSetupCompleteLabel;

                    // Enable Finish button
                    parentWizardControl.FinishButton.Enabled = true;
                }
            }
            // The flag is refreshed only after the block above, so that block acts on the page's
            // selected state as recorded at the previous Next or Back click, not on the state
            // after this one.
            m_bANSIWizardPageSelected = m_ANSICatalogNumberWizardPage.Selected;

            // This is for the ECParameter wizard to save data to the NSO
            if (m_ANSICatalogNumberWizardPage.Selected && m_bOnlineMode)
            {
                // Online, whenever the page is selected after this click, the notice is shown and
                // the timer started. The device scan then runs on the timer's tick, after the
                // message loop has had a chance to display the notice.
                m_scanningNoticeForm.StartPosition = FormStartPosition.CenterScreen;
                m_scanningNoticeForm.Show();
                m_scanTimer.Start();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void m_scanTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once, so further ticks cannot start a second
            // scan while a slow one is still running.
            m_scanTimer.Stop();
            GetCatalogNumberFromIed();
            // GetCatalogNumberFromIed catches its exceptions, so the notice is hidden after both a
            // successful and a failed scan.
            m_scanningNoticeForm.Hide();
        }

        /// <summary>
        /// 
        /// </summary>
        private void GetCatalogNumberFromIed()
        {
            // Null records that the property did not exist before, which tells
            // RestoreSclTechnicalKey to delete the one added during configuration instead of
            // writing a value back.
            string p_sSclTechnicalKey = null;

            try
            {
                // Next stays disabled unless configuring communications and reading the catalog
                // number both succeed; a false result or an exception leaves it off.
                m_parentConfigurationWizardControl.EnableNextButton = Status.No;

                // Store away the original value of the SCLTechnicalKey, if it exists, so that it can be restored
                // later.
                if (m_navigatorStructureObject.Dso.HasProperty("SCLTechnicalKey"))
                {
                    p_sSclTechnicalKey = (string)m_navigatorStructureObject.Dso.GetPropertyValue("SCLTechnicalKey");
                }

                // ConfigureCommunicationsWithIed reports its own errors and returns false. The
                // catalog number is read only after SCLTechnicalKey has been set to the IED name
                // found in the device's configuration file.
                if (ConfigureCommunicationsWithIed(p_sSclTechnicalKey))
                {
                    ReadCatalogNumberFromIed();

                    m_parentConfigurationWizardControl.EnableNextButton = Status.Yes;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
            }
            finally
            {
                // Runs after success, failure and exceptions alike, so the key always goes back to
                // its saved value or is removed.
                RestoreSclTechnicalKey(p_sSclTechnicalKey);
            }
        }

        /// <summary>
        /// Restores the SCLTechnicalKey property of the specified navigator structure object.  The restore
        /// operation is a successful restoration of the original property value via the method SetPropertyValue
        /// or via DeletePropertySpec (compensation for the addition the SCLTechnicalKey in the
        /// method ConfigureCommunicationsWithIed.
        /// </summary>
        /// <param name="p_sSclTechicalKeyToRestore">Original SCLTechnicalKey property value saved by
        /// caller to this method.  If value is null then this indicates that the SCLTechnicalKey
        /// property should be deleted by call to the DeletePropertySpec method.</param>
        private void RestoreSclTechnicalKey(string p_sSclTechicalKeyToRestore)
        {
            // A non-null value is written back as is. Null means the property was absent before
            // the scan, so a copy added meanwhile is deleted, and an absent property is left
            // alone.
            if (p_sSclTechicalKeyToRestore != null)
            {
                m_navigatorStructureObject.Dso.SetPropertyValue("SCLTechnicalKey", p_sSclTechicalKeyToRestore);
            }
            else
            {
                if (m_navigatorStructureObject.Dso.HasProperty("SCLTechnicalKey"))
                {
                    m_navigatorStructureObject.Dso.DeletePropertySpec("SCLTechnicalKey");
                }
            }
        }
        
        /// <summary>
        /// Configure communications with Ied so that tools can be communicated with and the actual
        /// catalog number can be obtained from the IED.
        /// </summary>
        /// <param name="p_sOriginalSclTechnicalKey">The SCLTechnicalKey as originally recorded in the
        /// navigator structure object.</param>
        /// <returns>True on success.</returns>
        private bool ConfigureCommunicationsWithIed(string p_sOriginalSclTechnicalKey)
        {
            // Returns true only when the file was read, the IED name parsed and the key written.
            // Every exception is caught, logged and shown to the user, and the method then returns
            // false.
            bool bConfigured = false;
            string p_sConfigurationFile = null;

            try
            {
                // GetConfigurationFile deletes its own temp file when it throws, leaving this
                // variable null, so the finally block deletes only a file that was read
                // successfully.
                p_sConfigurationFile = GetConfigurationFile();
                string sCurrentIedName = GetCurrentIedName(p_sConfigurationFile);
                // With an existing key, the value is overwritten only when it differs from the IED
                // name in the device's file. Without one, a string property is created first and
                // then given that name.
                if (p_sOriginalSclTechnicalKey != null)
                {
                    if (sCurrentIedName != p_sOriginalSclTechnicalKey)
                    {
                        m_navigatorStructureObject.Dso.SetPropertyValue("SCLTechnicalKey", sCurrentIedName);
                    }
                }
                else
                {
                    m_navigatorStructureObject.Dso.CreatePropertySpec(
                        new DRAVEVIO.PCM.Data.PropertySpec("SCLTechnicalKey", typeof(string)));
                    m_navigatorStructureObject.Dso.SetPropertyValue("SCLTechnicalKey", sCurrentIedName);
                }
                bConfigured = true;
            }
            catch (Exception p_exception)
            {
                string p_sMessage = "An error occured when establishing communications with relay.\n" +
                    p_exception.Message;
                // Newlines become spaces for the single-line log entry, while the message box
                // keeps the line break.
                string p_sLogMessage = p_sMessage.Replace('\n', ' ');
                DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Log.Error(m_navigatorStructureObject,
                    p_exception, p_sLogMessage);
                MessageBox.Show(p_sMessage, this.Text);
            }
            finally
            {
                if (p_sConfigurationFile != null)
                {
                    // The downloaded file is needed only to find the IED name, so it is removed
                    // after both success and failure.
                    File.Delete(p_sConfigurationFile);
                }
            }
            return bConfigured;
        }

        /// <summary>
        /// Gets current IED name from file with ICD or CID extension
        /// </summary>
        /// <param name="p_sConfigurationFileName"></param>
        /// <returns></returns>
        private string GetCurrentIedName(string p_sConfigurationFileName)
        {
            // Returns the iedName of the first ConnectedAP under Communication/SubNetwork, null
            // when no such element exists, and an empty string when that element lacks the
            // attribute. Load and parse errors are thrown to the caller.
            string p_sIedName = null;
            XmlDocument configurationFile = new XmlDocument();
            // A null resolver stops the parser from fetching external DTDs or entities referenced
            // by the file.
            configurationFile.XmlResolver = null;
            XmlElement commDescription = null;

            configurationFile.Load(p_sConfigurationFileName);

            // The plain path is passed through SclNamespaceManager, which supplies both the query
            // string and the namespace manager used for the lookup.
            SclNamespaceManager p_sclNamespaceManager = new SclNamespaceManager(configurationFile);

            string sXpath = p_sclNamespaceManager.GetXPathQuery("/SCL/Communication/SubNetwork/ConnectedAP");

            commDescription = configurationFile.SelectSingleNode(sXpath, p_sclNamespaceManager.NamespaceManager) as XmlElement;

            if (commDescription != null)
            {
                p_sIedName = commDescription.GetAttribute("iedName");
            }
            return p_sIedName;
        }

        /// <summary>
        /// Read configuration file from IED into a temporary file and return the path of that file
        /// </summary>
        /// <returns></returns>
        private String GetConfigurationFile()
        {
            // GetTempFileName creates an empty file right away, so the path exists before the
            // device read and must be deleted if that read fails.
            string p_sConfigurationFile = Path.GetTempFileName();

            try
            {
                // The dispatcher is disposed when the block exits. A result whose Exception is
                // null counts as success; any other result raises the ApplicationException.
                using (var p_iCommunicationDispatcher = m_navigatorStructureObject.GetCommunicationDispatcher())
                {
                    bool p_bStatus = p_iCommunicationDispatcher.ReadFileFromIED(m_navigatorStructureObject,
                        p_sConfigurationFile).Exception == null;

                    if (!p_bStatus)
                    {
                        throw new ApplicationException(AdditionalResources.FailedToReadConfiguration);
                    }
                }
            }
            catch
            {
                // Any failure, including the ApplicationException just thrown, deletes the temp
                // file before rethrowing, so callers never receive a path on error.
                File.Delete(p_sConfigurationFile);

                throw;
            }
            return p_sConfigurationFile;
        }

        /// <summary>
        /// Reads the 'LD0.LPHD1.PhyNam.eOrdNum' logical node of the IED and sets the catalog
        /// number using the value read from the IED.
        /// </summary>
        private void ReadCatalogNumberFromIed()
        {
            // An offline device is rejected before any read, with an exception that the catch in
            // GetCatalogNumberFromIed turns into a message box.
            using (var p_iCommunicationDispatcher = m_navigatorStructureObject.GetCommunicationDispatcher())
            {
                if (!p_iCommunicationDispatcher.ICMPClient.IsOnline())
                {
                    throw DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.ExceptionUtils.Make<Exception>(
                                                                AdditionalResources.deviceOffline);
                }

                List<string> parameterNames = new List<string>();
                // Logical node and attributes to read from the IED in order to get the catalogue number of the device
                parameterNames.Add("LD0.LPHD1.PhyNam.eOrdNum");

                // Wait a very tiny amount of time.  It is required right now when performing a
                // read of parameter from the recently selected and active config.
                Thread.Sleep(500);

                PCMParameterDescription[] parameterDescription;

                // The read runs inside a parameter session that is closed when the using block
                // ends.
                using (var session = p_iCommunicationDispatcher.ParameterClient.StartNewSession(""))
                {
                    parameterDescription = p_iCommunicationDispatcher.ParameterClient.ReadParameters(m_navigatorStructureObject, parameterNames);

                    // Only the first returned description is used, since exactly one parameter was
                    // requested. Its value, converted to text, is handed to the selection manager
                    // as the catalog number.
                    if (parameterDescription != null)
                    {
                        m_selectionManager.CatalogNumber = parameterDescription[0].Value.ToString();
                    }
                }
            }
        }
        
        /// <summary>
        /// 
        /// </summary>
        private bool ReadOnly
        {
            get
            {
                return m_bReadOnly;
            }
            set
            {
                // Setting the flag reapplies the combined lock with online mode at once.
                m_bReadOnly = value;
                this.UpdateReadOnlyStatus();
            }
        }

        /// <summary>
        /// Saves the current selection while the wizard is locked. It remembers the selected page,
        /// switches to this page, disables Next, Back and Cancel, and makes the inputs read-only.
        /// After UpdateNsoWithConfiguration it returns to the remembered page and raises
        /// CatalogNumberUpdatedEvent on success, or shows the configuration error box and stays on
        /// this page on failure. Finally it unlocks the inputs and buttons.
        /// </summary>
        private void UpdateWizardAndNsoWithConfiguration(WizardControl p_wizardControl)
        {
            Thread.Sleep(100);

            // The index is read before switching pages, so the user's page can be restored after a
            // successful update.
            int p_nIndex = p_wizardControl.SelectedIndex;

            SelectWizardPage(this.GetIndexOfANSICatalogNumberWizardPage(p_wizardControl), p_wizardControl);
            EnableButtons(p_wizardControl, Status.No);
            this.ReadOnly = true;

            if (UpdateNsoWithConfiguration())
            {
                SelectWizardPage(p_nIndex, p_wizardControl);

                if (CatalogNumberUpdatedEvent != null)
                {
                    // Raised only after a successful update, and after the remembered page has
                    // been selected again.
                    CatalogNumberUpdatedEvent();
                }
            }
            else
            {
                MessageBox.Show(m_sErrorDuringConfigurationMessage, m_sErrorTitle, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }

            this.ReadOnly = false;
            EnableButtons(p_wizardControl, Status.Yes);
        }


        /// <summary>
        /// Returns false and changes nothing when no relay is selected. Otherwise the configuration
        /// file name must be non-empty and the file must exist under the Application Designs folder
        /// of ConnPackPath, or an ANSICatalogNumberException is thrown. It then populates the tools
        /// and copies the relay's codes and a caption to the object.
        /// </summary>
        private bool UpdateNsoWithConfiguration()
        {
            RelayType relayType = m_selectionManager.SelectedRelay;
            bool success = false;

            if (relayType != null)
            {
                string selectedConfigFile = m_selectionManager.SelectedConfigurationFile;
                string applicationDesignFullPath = null;
                string p_sApplicationDesignFolderPath;
                if (!String.IsNullOrEmpty(selectedConfigFile))
                {
                    p_sApplicationDesignFolderPath = Path.Combine(ANSICatalogNumberWizardPageManager.ConnPackPath, APPLICATIONDESIGNFOLDER);
                    applicationDesignFullPath = Path.Combine(p_sApplicationDesignFolderPath, m_selectionManager.SelectedConfigurationFile);
                    // Existence is checked before SetADFilePath, so a missing file stops the
                    // update before the design file path is recorded on the object.
                    if (!File.Exists(applicationDesignFullPath))
                    {
                        throw new ANSICatalogNumberException(m_sFileNotFoundException, ANSICatalogNumberExceptionCategory.ConfigurationFileNotFound);
                    }
                    // Adding the Application design Logical node to Ced model
                    DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.SetADFilePath(m_navigatorStructureObject, applicationDesignFullPath);
                }
                else
                {
                    throw new ANSICatalogNumberException(m_sFileNotFoundException, ANSICatalogNumberExceptionCategory.ConfigurationFileNotFound);
                }

                // The returned flag becomes the method's result, but the codes, caption and Dirty
                // flag below are written whether or not population succeeded.
                success = m_conPackUtilities.PopulateToolsWithPreConfiguration(m_navigatorStructureObject, GetLogicalNodeNameList(),
                    relayType.HousingType, applicationDesignFullPath, String.Empty, null, SynchronizationContext.Current, false);

                OrderingCode = relayType.CatalogNumber;
                ProductTypeCode = relayType.PlusCode;

                 // Text without '(' gets " ANSI" appended, e.g. "ABC" becomes "ABC ANSI". With a
                 // bracket, everything before '(' is kept, including the space before it, and
                 // "ANSI" is appended, e.g. "ABC (x)" becomes "ABC ANSI".
                 int p_indexOfBracket = this.m_basicUnitComboBox.Text.IndexOf('(');

                 if (p_indexOfBracket == -1)
                     Caption = this.m_basicUnitComboBox.Text + " ANSI";
                 else // This is the scenario of REX and RET devices. They have a date in the brackets
                     Caption = this.m_basicUnitComboBox.Text.Substring(0, this.m_basicUnitComboBox.Text.IndexOf('(')) + "ANSI";


                // Clearing Dirty stops the next offline Next click from saving the same selection
                // again.
                m_selectionManager.Dirty = false;
            }

            return success;
        }

        /// <summary>
        /// Get the logical nodes instantiated in the IED.
        /// </summary>
        /// <returns>List of logical node names in an instantiated IED. (Format: LD/LN instance)</returns>
        private List<string> GetLogicalNodeNameList()
        {
            // With LoadAllLogicalNodes set, names come from the selected application design file,
            // or from ad.xml in the same folder when no file is selected. Otherwise the selected
            // relay's complete list is returned as is.
            List<string> listOfLogicalNodes = new List<string>();

            if (m_selectionManager.LoadAllLogicalNodes)
            {
                string p_sApplicationDesignFolderPath = Path.Combine(ANSICatalogNumberWizardPageManager.ConnPackPath, APPLICATIONDESIGNFOLDER);
                string p_sApplicationDesignFileName = m_selectionManager.SelectedConfigurationFile;
                if (String.IsNullOrEmpty(p_sApplicationDesignFileName))
                {
                    // The default file is not checked for existence here; if it is missing, the
                    // load failure comes back wrapped from GetAllLogicalNodesInFile.
                    p_sApplicationDesignFileName = Path.Combine(p_sApplicationDesignFolderPath, DEFAULTAPPLICATIONDESIGNFILENAME);
                } 
                else
                {
                    // check for file existence
                    p_sApplicationDesignFileName = Path.Combine(p_sApplicationDesignFolderPath, p_sApplicationDesignFileName);
                    if (!File.Exists(p_sApplicationDesignFileName))
                    {
                        throw new ANSICatalogNumberException(m_sFileNotFoundException, ANSICatalogNumberExceptionCategory.ConfigurationFileNotFound);
                    }
                }
                listOfLogicalNodes = GetAllLogicalNodesInFile(p_sApplicationDesignFileName);
            }
            else
            {
                listOfLogicalNodes = m_selectionManager.SelectedRelay.CompleteLogicalNodeNameList;
            }
            return listOfLogicalNodes;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_sFileName"></param>
        /// <returns></returns>
        private List<string> GetAllLogicalNodesInFile(string p_sFileName)
        {
            // Returns names in the form "LDevice inst.LN name" for every LN0 and LN inside
            // IED/AccessPoint/Server/LDevice. A file without a usable default namespace gives an
            // empty list, and load or parse errors are wrapped in ANSICatalogNumberException.
            List<string> p_listOfLogicalNodes = new List<string>();
            XmlDocument p_configDocument = new XmlDocument();
            p_configDocument.XmlResolver = null;

            try
            {
                p_configDocument.Load(p_sFileName);
                string p_sXmlns = "xmlns=";
                // The default namespace is cut from the serialized XML. The text after xmlns=
                // skips the opening quote and runs to the next double quote. An index of 0 or -1
                // means no usable declaration, and the empty list is returned.
                int p_iIndexOfXmlns = p_configDocument.OuterXml.IndexOf(p_sXmlns);
                if (p_iIndexOfXmlns > 0)
                {
                    XmlNamespaceManager p_namespaceManager = new XmlNamespaceManager(p_configDocument.NameTable);
                    string p_sNameSpaceUrl = p_configDocument.OuterXml.Substring(p_iIndexOfXmlns + p_sXmlns.Length + 1);
                    p_sNameSpaceUrl = p_sNameSpaceUrl.Substring(0, p_sNameSpaceUrl.IndexOf('"'));
                    p_namespaceManager.AddNamespace("ns", p_sNameSpaceUrl);

                    XmlNodeList p_xmlNodeList;

                    // LN0 entries give LDevice inst + "." + lnClass + inst; e.g. LDevice LD0
                    // holding lnClass LLN0 with an empty inst gives "LD0.LLN0".
                    p_xmlNodeList = p_configDocument.SelectNodes("/ns:SCL/ns:IED/ns:AccessPoint/ns:Server/ns:LDevice/ns:LN0", p_namespaceManager);
                    foreach (XmlElement p_xmlLogicalNode in p_xmlNodeList)
                    {
                        p_listOfLogicalNodes.Add(p_xmlLogicalNode.ParentNode.Attributes["inst"].Value + "." + p_xmlLogicalNode.GetAttribute("lnClass") + p_xmlLogicalNode.GetAttribute("inst"));
                    }

                    // LN entries add the prefix before lnClass; e.g. LD0 with an empty prefix,
                    // lnClass PTOC and inst 1 gives "LD0.PTOC1". All LN0 names come before all LN
                    // names in the list.
                    p_xmlNodeList = p_configDocument.SelectNodes("/ns:SCL/ns:IED/ns:AccessPoint/ns:Server/ns:LDevice/ns:LN", p_namespaceManager);
                    foreach (XmlElement p_xmlLogicalNode in p_xmlNodeList)
                    {
                        p_listOfLogicalNodes.Add(p_xmlLogicalNode.ParentNode.Attributes["inst"].Value + "." + p_xmlLogicalNode.GetAttribute("prefix") + p_xmlLogicalNode.GetAttribute("lnClass") + p_xmlLogicalNode.GetAttribute("inst"));
                    }
                }
            }
            catch (ANSICatalogNumberException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Already-typed errors pass through unchanged above; anything else, including load
                // and parse failures, is wrapped here with a fixed message and the original as
                // inner exception.
                throw new ANSICatalogNumberException("An internal error occured when loading the logical nodes from the configuration file", ex);
            }

            return p_listOfLogicalNodes;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_wizardControl"></param>
        /// <param name="p_eStatus"></param>
        private void EnableButtons(WizardControl p_wizardControl, Status p_eStatus)
        {
            // The same status is applied to Next, Cancel and Back together, so the update either
            // locks or frees all three.
            p_wizardControl.EnableNextButton = p_eStatus;
            p_wizardControl.EnableCancelButton = p_eStatus;
            p_wizardControl.EnableBackButton = p_eStatus;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_nIndex"></param>
        /// <param name="p_wizardControl"></param>
        private void SelectWizardPage(int p_nIndex, WizardControl p_wizardControl)
        {
            // Sets the tab selected for all the pages to false
            for (int p_nItemIndex = 0; p_nItemIndex < p_wizardControl.WizardPages.Count; p_nItemIndex++)
            {
                // Exactly one page is marked selected, so every page's Selected flag agrees with
                // the SelectedIndex set next.
                p_wizardControl.WizardPages[p_nItemIndex].Selected = (p_nItemIndex == p_nIndex);
            }

            p_wizardControl.SelectedIndex = p_nIndex;

            p_wizardControl.WizardPages[p_nIndex].Select();

            // Finish replaces Next only on the last page; e.g. with three pages, index 2 shows
            // Finish and indexes 0 and 1 show Next.
            if (p_nIndex == p_wizardControl.WizardPages.Count - 1)
            {
                p_wizardControl.ShowFinishButton = Status.Yes;
                p_wizardControl.ShowNextButton = Status.No;
            }
            else
            {
                p_wizardControl.ShowFinishButton = Status.No;
                p_wizardControl.ShowNextButton = Status.Yes;
            }
        }

        /// <summary>
        /// Return the index of the ANSI catalog number wizard page.
        /// </summary>
        /// <param name="p_wizardControl"></param>
        /// <returns></returns>
        private int GetIndexOfANSICatalogNumberWizardPage(WizardControl p_wizardControl)
        {
            int index;

            // Returns the page's position, or the page count when the page is not in the list,
            // because the loop then runs to its end.
            for (index = 0; index < p_wizardControl.WizardPages.Count; index++)
            {
                if (p_wizardControl.WizardPages[index] == m_ANSICatalogNumberWizardPage)
                {
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Parent wizard back click event handler
        /// </summary>
        /// <param name="p_senderObject"></param>
        /// <param name="p_cancelEventArgs"></param>
        private void ParentWizardBackClickEventHandler(object p_senderObject, CancelEventArgs p_cancelEventArgs)
        {
            m_bANSIWizardPageSelected = m_ANSICatalogNumberWizardPage.Selected;
        }

        /// <summary>
        /// Catalog number validated event handler
        /// Called when the ordering code is validated so the wizard page can
        /// enable or disable the Next button and update the plus code.
        /// </summary>
        /// <param name="p_bValid"></param>
        private void SelectionManagerCatalogNumberValidatedEventHandler(bool p_bValid)
        {
            // Until the host control is assigned, validation results are ignored and the plus code
            // is not refreshed.
            if (m_parentConfigurationWizardControl != null)
            {
                Status status = (p_bValid) ? Status.Yes : Status.No;
                m_parentConfigurationWizardControl.EnableNextButton = status;

                this.UpdatePlusCode();
            }
        }

        private void SetWizardControlHelp()
        {
            // The host is probed by reflection: help is moved only when its type declares both
            // public methods, and the old help is cleared before the new settings are applied.
            Type parentWizardControlType = m_parentConfigurationWizardControl.GetType();

            if (null != parentWizardControlType.GetMethod("UnsetWizardControlHelp") &&
                    null != parentWizardControlType.GetMethod("SetWizardControlHelp"))
            {
                BindingFlags flags = BindingFlags.Instance | BindingFlags.InvokeMethod |
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                // Arguments are passed in the order namespace, navigator, keyword, all read from
                // this page's HelpProvider settings made in the constructor.
                object[] args = new object[3];
                args[0] = m_helpProvider.HelpNamespace;
                args[1] = m_helpProvider.GetHelpNavigator(this.m_ANSICatalogNumberWizardPage);
                args[2] = m_helpProvider.GetHelpKeyword(this.m_ANSICatalogNumberWizardPage);

                parentWizardControlType.InvokeMember("UnsetWizardControlHelp", flags, null,
                    m_parentConfigurationWizardControl, null);
                parentWizardControlType.InvokeMember("SetWizardControlHelp", flags, null,
                    m_parentConfigurationWizardControl, args);

            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void UpdatePlusCode()
        {
            // Spaces are put around each plus sign for display, e.g. "A+B+C" becomes "A + B + C".
            // With no relay selected the box is cleared.
            if (m_selectionManager.SelectedRelay != null)
            {
                StringBuilder plusCode = new StringBuilder(m_selectionManager.SelectedRelay.PlusCode);
                plusCode.Replace("+", " + ");
                m_plusCodeTextBox.Text = plusCode.ToString();
            }
            else
            {
                m_plusCodeTextBox.Text = String.Empty;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_parentForm"></param>
        private void ResizeDialog(Form p_parentForm)
        {
            // Designer page height 425: if the page is now 400 high and the form 509, the form
            // becomes 425 - 400 + 509 = 534, giving the page back its 25 pixels. Width is worked
            // out the same way.
            int height = m_nOriginalWizardPageHeight - m_ANSICatalogNumberWizardPage.Height + p_parentForm.Height;
            int width = m_nOriginalWizardPageWidth - m_ANSICatalogNumberWizardPage.Width + p_parentForm.Width;
            p_parentForm.Size = new Size(width, height);
        }

        // ------------------------------------------------------------
        // CATALOG NUMBER UTILITY METHODS
        // ------------------------------------------------------------

        /// <summary>
        /// Load the resource string for this wizard from the resource file
        /// First look for language culture name in the resource file name 
        /// if not found then try using just the language culture name, finally use
        /// the default resource file in English
        /// </summary>
        private Dictionary<string, object> LoadResourceDictionary()
        {
            // Builds a string dictionary from a .resources file found under ConnPackPath, or
            // returns null on any failure.
            ResourceReader p_catalogNumberWizardResourceStrings = null;
            Dictionary<string, object> resourceDictionary = new Dictionary<string, object>();
            try
            {
                // For culture en-US the lookup is ANSIOrderNumberConfiguration.en-US.resources,
                // then ANSIOrderNumberConfiguration.en.resources, then the file without a culture;
                // if none exists an exception is thrown and caught below.
                string p_sLanguageName = Thread.CurrentThread.CurrentUICulture.Name;
                string p_sResourceFileName = Path.Combine(ANSICatalogNumberWizardPageManager.ConnPackPath,
                    (Path.GetFileNameWithoutExtension(ANSICATALOGNUMBERRESOURCEFILENAME) + "." + p_sLanguageName +
                    Path.GetExtension(ANSICATALOGNUMBERRESOURCEFILENAME)));
                if (File.Exists(p_sResourceFileName))
                {
                    // using culture name, ok to continue
                }
                else
                {
                    p_sLanguageName = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                    p_sResourceFileName = Path.Combine(ANSICatalogNumberWizardPageManager.ConnPackPath,
                        (Path.GetFileNameWithoutExtension(ANSICATALOGNUMBERRESOURCEFILENAME) + "." + p_sLanguageName +
                        Path.GetExtension(ANSICATALOGNUMBERRESOURCEFILENAME)));
                    if (File.Exists(p_sResourceFileName))
                    {
                        // Using Language ISO name, ok to continue
                    }
                    else
                    {
                        p_sResourceFileName = Path.Combine(ANSICatalogNumberWizardPageManager.ConnPackPath, ANSICATALOGNUMBERRESOURCEFILENAME);
                        if (File.Exists(p_sResourceFileName))
                        {
                            // Found default file
                        }
                        else
                        {
                            throw new ApplicationException("ANSI Catalog number wizard: File not found");
                        }
                    }
                }
                p_catalogNumberWizardResourceStrings = new ResourceReader(p_sResourceFileName);
                StringBuilder p_sString = new StringBuilder();
                // Let's create our resource dictionary
                System.Collections.IDictionaryEnumerator enumerator = p_catalogNumberWizardResourceStrings.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    // The builder is reused for each entry. Literal backslash-n, backslash-r and
                    // backslash-t sequences in the stored text become real newline, carriage
                    // return and tab characters.
                    p_sString.Remove(0, p_sString.Length);
                    p_sString.AppendFormat("{0}", enumerator.Value);
                    p_sString.Replace("\\n", "\n");
                    p_sString.Replace("\\r", "\r");
                    p_sString.Replace("\\t", "\t");
                    // Values are stored as strings even though the dictionary allows objects, and
                    // a repeated key keeps the last value.
                    resourceDictionary[enumerator.Key.ToString()] = p_sString.ToString();
                }
            }
            catch (Exception ex)
            {
                // Any failure gives null instead of a partial dictionary, and only a warning is
                // logged.
                resourceDictionary = null;
                DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Log.Warning(m_navigatorStructureObject, ex,
                    "Unable to load resources (" + ex.Message + ")");
            }
            finally
            {
                if (p_catalogNumberWizardResourceStrings != null)
                {
                    // The reader is closed after both success and failure.
                    p_catalogNumberWizardResourceStrings.Close();
                }
            }

            return resourceDictionary;
        }

        /// <summary>
        /// get the value of the tiger based object property
        /// </summary>
        /// <param name="p_sPropertyName">The property name</param>
        /// <returns>The value of the property or string.Empty</returns>
        private string GetTigerObjectPropertyValue(string p_sPropertyName)
        {
            // Reads the named public property of the object type by reflection. A null or empty
            // value falls back to the same-named Dso property converted with ToString; if the Dso
            // lacks it too, the null or empty value is returned.
            Type typeOfTigerRelay = m_navigatorStructureObject.PCMObjectType.GetType();
            string p_sValue = typeOfTigerRelay.GetProperty(p_sPropertyName).GetValue(
                m_navigatorStructureObject.PCMObjectType, null) as string;
            if (String.IsNullOrEmpty(p_sValue))
            {
                if (m_navigatorStructureObject.Dso.HasProperty(p_sPropertyName))
                {
                    p_sValue = m_navigatorStructureObject.Dso.GetPropertyValue(p_sPropertyName).ToString();
                }
            }
            return p_sValue;
        }

        /// <summary>
        /// set the value of the tiger based object property
        /// </summary>
        /// <param name="p_sPropertyName">The property name</param>
        /// <param name="p_sPropertyValue">The value to set</param>
        private void SetTigerObjectPropertyValue(string p_sPropertyName, string p_sPropertyValue)
        {
            Type typeOfTigerRelay = m_navigatorStructureObject.PCMObjectType.GetType();
            PropertyInfo propertyInfo = typeOfTigerRelay.GetProperty(p_sPropertyName);
            // Unknown property names are ignored. Known ones are written to both the object type
            // and the Dso, so both places hold the same value.
            if (propertyInfo != null)
            {
                propertyInfo.SetValue(m_navigatorStructureObject.PCMObjectType, p_sPropertyValue, null);
                m_navigatorStructureObject.Dso.SetPropertyValue(p_sPropertyName, p_sPropertyValue);
            }
        }

        /// <summary>
        /// Get or set the ordering code
        /// </summary>
        private string OrderingCode
        {
            get
            {
                // The ordering code, product type code and caption share these two reflection
                // helpers and differ only in the property name passed.
                return GetTigerObjectPropertyValue("OrderCode");
            }
            set
            {
                SetTigerObjectPropertyValue("OrderCode", value);
            }
        }

        /// <summary>
        /// get or set the product type code
        /// </summary>
        private string ProductTypeCode
        {
            get
            {
                return GetTigerObjectPropertyValue("ProductTypeCode");
            }
            set
            {
                SetTigerObjectPropertyValue("ProductTypeCode", value);
            }
        }

        /// <summary>
        /// Get or set the caption
        /// </summary>
        private string Caption
        {
            get
            {
                return GetTigerObjectPropertyValue("Caption");
            }
            set
            {
                SetTigerObjectPropertyValue("Caption", value);
            }
        }

        #region Designer Generated Code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The component container is disposed only on explicit disposal, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.m_ANSICatalogNumberWizardPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.m_plusCodePanel = new System.Windows.Forms.Panel();
            this.m_plusCodeTextBox = new System.Windows.Forms.TextBox();
            this.m_plusCodelabel = new System.Windows.Forms.Label();
            this.m_optionLabel = new System.Windows.Forms.Label();
            this.m_optionDataGridView = new System.Windows.Forms.DataGridView();
            this.Option = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CoptionCode = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_basicUnitComboBox = new System.Windows.Forms.ComboBox();
            this.m_basicUnitLabel = new System.Windows.Forms.Label();
            this.m_orderCodeRichTextBox = new System.Windows.Forms.RichTextBox();
            this.m_orderingCodeLabel = new System.Windows.Forms.Label();
            this.m_ANSICatalogNumberWizardPage.SuspendLayout();
            this.m_plusCodePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_optionDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // wizardControl (This link to the DotNetMagic control.  Keep in this file for "Designer" support.)
            // 
            this.wizardControl.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
            this.wizardControl.HeaderPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.wizardControl.HeaderPanel.Location = new System.Drawing.Point(0, 0);
            this.wizardControl.HeaderPanel.Name = "_panelTop";
            this.wizardControl.HeaderPanel.Size = new System.Drawing.Size(674, 36);
            this.wizardControl.HeaderPanel.TabIndex = 1;
            this.wizardControl.SelectedIndex = 0;
            this.wizardControl.Size = new System.Drawing.Size(674, 509);
            this.wizardControl.TrailerPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.wizardControl.TrailerPanel.Location = new System.Drawing.Point(0, 461);
            this.wizardControl.TrailerPanel.Name = "_panelBottom";
            this.wizardControl.TrailerPanel.Size = new System.Drawing.Size(674, 48);
            this.wizardControl.TrailerPanel.TabIndex = 2;
            this.wizardControl.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
            this.m_ANSICatalogNumberWizardPage});
            // 
            // m_ANSICatalogNumberWizardPage
            // 
            this.m_ANSICatalogNumberWizardPage.CaptionTitle = "Order Code";
            this.m_ANSICatalogNumberWizardPage.Controls.Add(this.m_plusCodePanel);
            this.m_ANSICatalogNumberWizardPage.Controls.Add(this.m_plusCodelabel);
            this.m_ANSICatalogNumberWizardPage.Controls.Add(this.m_optionLabel);
            this.m_ANSICatalogNumberWizardPage.Controls.Add(this.m_optionDataGridView);
            this.m_ANSICatalogNumberWizardPage.Controls.Add(this.m_basicUnitComboBox);
            this.m_ANSICatalogNumberWizardPage.Controls.Add(this.m_basicUnitLabel);
            this.m_ANSICatalogNumberWizardPage.Controls.Add(this.m_orderCodeRichTextBox);
            this.m_ANSICatalogNumberWizardPage.Controls.Add(this.m_orderingCodeLabel);
            this.m_ANSICatalogNumberWizardPage.FullPage = false;
            this.m_ANSICatalogNumberWizardPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.m_ANSICatalogNumberWizardPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.m_ANSICatalogNumberWizardPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.m_ANSICatalogNumberWizardPage.Location = new System.Drawing.Point(0, 0);
            this.m_ANSICatalogNumberWizardPage.Name = "m_ANSICatalogNumberWizardPage";
            this.m_ANSICatalogNumberWizardPage.SelectBackColor = System.Drawing.Color.Empty;
            this.m_ANSICatalogNumberWizardPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.m_ANSICatalogNumberWizardPage.SelectTextColor = System.Drawing.Color.Empty;
            this.m_ANSICatalogNumberWizardPage.Size = new System.Drawing.Size(674, 425);
            this.m_ANSICatalogNumberWizardPage.SubTitle = "Order Code Selection";
            this.m_ANSICatalogNumberWizardPage.TabIndex = 0;
            this.m_ANSICatalogNumberWizardPage.Title = "Order Code";
            this.m_ANSICatalogNumberWizardPage.ToolTip = "Select Order Code for Relay";
            this.m_ANSICatalogNumberWizardPage.Visible = false;
            // 
            // m_plusCodePanel
            // 
            this.m_plusCodePanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_plusCodePanel.Controls.Add(this.m_plusCodeTextBox);
            this.m_plusCodePanel.Location = new System.Drawing.Point(261, 29);
            this.m_plusCodePanel.Name = "m_plusCodePanel";
            this.m_plusCodePanel.Size = new System.Drawing.Size(401, 100);
            this.m_plusCodePanel.TabIndex = 8;
            // 
            // m_plusCodeTextBox
            // 
            this.m_plusCodeTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.m_plusCodeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_plusCodeTextBox.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_plusCodeTextBox.Location = new System.Drawing.Point(-2, -2);
            this.m_plusCodeTextBox.Multiline = true;
            this.m_plusCodeTextBox.Name = "m_plusCodeTextBox";
            this.m_plusCodeTextBox.ReadOnly = true;
            this.m_plusCodeTextBox.Size = new System.Drawing.Size(405, 95);
            this.m_plusCodeTextBox.TabIndex = 0;
            // 
            // m_plusCodelabel
            // 
            this.m_plusCodelabel.AutoSize = true;
            this.m_plusCodelabel.Location = new System.Drawing.Point(258, 10);
            this.m_plusCodelabel.Name = "m_plusCodelabel";
            this.m_plusCodelabel.Size = new System.Drawing.Size(96, 13);
            this.m_plusCodelabel.TabIndex = 6;
            this.m_plusCodelabel.Text = "Hardware modules";
            // 
            // m_optionLabel
            // 
            this.m_optionLabel.AutoSize = true;
            this.m_optionLabel.Location = new System.Drawing.Point(18, 116);
            this.m_optionLabel.Name = "m_optionLabel";
            this.m_optionLabel.Size = new System.Drawing.Size(44, 13);
            this.m_optionLabel.TabIndex = 4;
            this.m_optionLabel.Text = "Options";
            // 
            // m_optionDataGridView
            // 
            this.m_optionDataGridView.AllowUserToAddRows = false;
            this.m_optionDataGridView.AllowUserToDeleteRows = false;
            this.m_optionDataGridView.AllowUserToResizeRows = false;
            this.m_optionDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.m_optionDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.m_optionDataGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.m_optionDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_optionDataGridView.ColumnHeadersVisible = false;
            this.m_optionDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Option,
            this.CoptionCode,
            this.Description});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.m_optionDataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.m_optionDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.m_optionDataGridView.Location = new System.Drawing.Point(18, 135);
            this.m_optionDataGridView.MultiSelect = false;
            this.m_optionDataGridView.Name = "m_optionDataGridView";
            this.m_optionDataGridView.RowHeadersVisible = false;
            this.m_optionDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.m_optionDataGridView.Size = new System.Drawing.Size(644, 265);
            this.m_optionDataGridView.TabIndex = 5;
            // 
            // Option
            // 
            this.Option.FillWeight = 65F;
            this.Option.HeaderText = "Option";
            this.Option.Name = "Option";
            this.Option.ReadOnly = true;
            // 
            // CoptionCode
            // 
            this.CoptionCode.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.CoptionCode.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.CoptionCode.FillWeight = 32.48731F;
            this.CoptionCode.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.CoptionCode.HeaderText = "Option Code";
            this.CoptionCode.MinimumWidth = 48;
            this.CoptionCode.Name = "CoptionCode";
            this.CoptionCode.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.CoptionCode.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.CoptionCode.Width = 48;
            // 
            // Description
            // 
            this.Description.HeaderText = "Description";
            this.Description.Name = "Description";
            this.Description.ReadOnly = true;
            // 
            // m_basicUnitComboBox
            // 
            this.m_basicUnitComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_basicUnitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_basicUnitComboBox.FormattingEnabled = true;
            this.m_basicUnitComboBox.Location = new System.Drawing.Point(18, 89);
            this.m_basicUnitComboBox.Name = "m_basicUnitComboBox";
            this.m_basicUnitComboBox.Size = new System.Drawing.Size(233, 22);
            this.m_basicUnitComboBox.TabIndex = 3;
            // 
            // m_basicUnitLabel
            // 
            this.m_basicUnitLabel.AutoSize = true;
            this.m_basicUnitLabel.Location = new System.Drawing.Point(15, 73);
            this.m_basicUnitLabel.Name = "m_basicUnitLabel";
            this.m_basicUnitLabel.Size = new System.Drawing.Size(44, 13);
            this.m_basicUnitLabel.TabIndex = 2;
            this.m_basicUnitLabel.Text = "Product";
            // 
            // m_orderCodeRichTextBox
            // 
            this.m_orderCodeRichTextBox.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_orderCodeRichTextBox.Location = new System.Drawing.Point(15, 29);
            this.m_orderCodeRichTextBox.Name = "m_orderCodeRichTextBox";
            this.m_orderCodeRichTextBox.Size = new System.Drawing.Size(236, 41);
            this.m_orderCodeRichTextBox.TabIndex = 1;
            this.m_orderCodeRichTextBox.Text = "";
            // 
            // m_orderingCodeLabel
            // 
            this.m_orderingCodeLabel.AutoSize = true;
            this.m_orderingCodeLabel.Location = new System.Drawing.Point(12, 12);
            this.m_orderingCodeLabel.Name = "m_orderingCodeLabel";
            this.m_orderingCodeLabel.Size = new System.Drawing.Size(63, 13);
            this.m_orderingCodeLabel.TabIndex = 0;
            this.m_orderingCodeLabel.Text = "Order Code";
            // 
            // ANSICatalogNumberWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(674, 509);
            this.Name = "ANSICatalogNumberWizard";
            this.Text = "Order Code";
            this.m_ANSICatalogNumberWizardPage.ResumeLayout(false);
            this.m_ANSICatalogNumberWizardPage.PerformLayout();
            this.m_plusCodePanel.ResumeLayout(false);
            this.m_plusCodePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_optionDataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// 
        /// </summary>
        private const string ANSICATALOGNUMBERRESOURCEFILENAME = "ANSIOrderNumberConfiguration.resources";
        /// <summary>
        /// Used by GetLogicalNodeNameList when LoadAllLogicalNodes is set but no configuration file
        /// is selected.
        /// </summary>
        private const string DEFAULTAPPLICATIONDESIGNFILENAME = "ad.xml";
        /// <summary>
        /// Subfolder of ConnPackPath that holds the application design files, including the default
        /// one.
        /// </summary>
        private const string APPLICATIONDESIGNFOLDER = "Application Designs";
        private System.ComponentModel.IContainer components = null;
		private Crownwood.DotNetMagic.Controls.WizardPage m_ANSICatalogNumberWizardPage;
		private System.Windows.Forms.Label m_basicUnitLabel;
		private System.Windows.Forms.RichTextBox m_orderCodeRichTextBox;
		private System.Windows.Forms.Label m_orderingCodeLabel;
		private System.Windows.Forms.Label m_optionLabel;
		private System.Windows.Forms.DataGridView m_optionDataGridView;
		private System.Windows.Forms.ComboBox m_basicUnitComboBox;
        private System.Windows.Forms.Label m_plusCodelabel;
        private System.Windows.Forms.TextBox m_plusCodeTextBox;
        private System.Windows.Forms.DataGridViewTextBoxColumn Option;
        private System.Windows.Forms.DataGridViewComboBoxColumn CoptionCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn Description;
        private System.Windows.Forms.Panel m_plusCodePanel;

        #endregion Designer Generated Code

        #region Member Data
        // ------------------------------------------------------------
        // MEMBER DATA
        // ------------------------------------------------------------
        private CatalogNumberSelectionManager m_selectionManager = null;
        /// <summary>
        /// Set through ParentWizardControl; until then validation events are ignored, while the
        /// Enter handler and the device scan use it directly.
        /// </summary>
        private IPCMConfigurationWizardControl m_parentConfigurationWizardControl = null;
        private DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities m_conPackUtilities = null;
        private IPCMNavigatorStructureObject m_navigatorStructureObject = null;
        /// <summary>
        /// Holds the page's Selected state at the last Next or Back click, standing in for Enter
        /// and Leave in hosts that do not raise them.
        /// </summary>
        private bool m_bANSIWizardPageSelected = false;
        /// <summary>
        /// Designer height and width of the page, captured in the constructor and used by
        /// ResizeDialog on each entry.
        /// </summary>
        private int m_nOriginalWizardPageHeight;
        private int m_nOriginalWizardPageWidth;
        /// <summary>
        /// Default English texts; LocalizeResources replaces each one whose key is found in the
        /// resource file.
        /// </summary>
        private string m_sErrorDuringConfigurationMessage = "An error occurred during configuration";
        private string m_sErrorTitle = "Order Code Error";
        private string m_sErrorLoadApplicationDesign = "An internal error occured when loading the logical nodes from the configuration file";
        private string m_sProductTypeCodeMessage = "[003] Product Type Code";
        private string m_sIedNameNotSetMessage = "IED Name has not been set!  Run \"Set IED Name\" to establish communications.";
        private string m_sWarningMessage = "Warning";
        private string m_sSetupFinishingMessage = "Setup is almost complete.  Please be patient.";
        private string m_sFileNotFoundException = "Configuration file not found!";

        // This is for the ECParameter wizard to save data to the NSO
        private NoticeForm m_scanningNoticeForm = new NoticeForm();
        private HelpProvider m_helpProvider = null;
        /// <summary>
        /// Set by SetOnlineMode; chooses the device-reading path on Next and keeps the inputs
        /// locked.
        /// </summary>
        bool m_bOnlineMode = false;
        bool m_bReadOnly = false;
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and may touch controls and show
        /// dialogs directly.
        /// </summary>
        System.Windows.Forms.Timer m_scanTimer = new System.Windows.Forms.Timer();

        // The 'Setup Almost Complete' label when connected to the Navigator Structure Object
        private Label m_setupCompleteLabel;
        #endregion Member Data
    }
}
