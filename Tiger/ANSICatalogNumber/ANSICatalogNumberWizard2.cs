/*
 * Implements a two-page wizard dialog: the first page lets the user pick or scan a relay catalog
 * number (ordering code) and turns it into an application-design configuration, and the second
 * page shows a summary of the result. Offline, the Generate button builds the configuration from
 * the options chosen in the selection manager. Online, the Scan button first reads the ordering
 * code and software revision from the device, then runs the same generation path.
 * UpdateNsoWithConfiguration is the shared core: it resolves the configuration file, stores the
 * ordering and product type codes on the navigator object, picks the logical node list and
 * populates tools with it. While either path runs, a notice form lives on its own thread
 * (BeginNoticeForm to EndNoticeForm) and the parent wizard's buttons are disabled. Before any page
 * is entered, ParentWizardControl must be set, and SetOnlineMode must have been called because
 * only it attaches a click handler to the button.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Crownwood.DotNetMagic.Controls;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Threading;
using System.Resources;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using Utils = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber {
    /// <summary>
    /// Keeps the configuration state across page changes: m_bConfigured locks the selection after a
    /// successful run, and m_softwareRevision carries a scanned revision to the summary page.
    /// </summary>
    public class ANSICatalogNumberWizard2 : Crownwood.DotNetMagic.Forms.WizardDialog {

        // The public delegate to respond to updated ordering code notifications.
        public delegate void CatalogNumberUpdated();

        /// <summary>
        /// Signature of the IedNameSet handler: it receives the navigator object and returns
        /// whether communication with the device was set up; false stops the scan before anything
        /// is read.
        /// </summary>
        public delegate bool SetIedNameDelegate(IPCMNavigatorStructureObject nso);


        // Declare events that are raised when the ordering code is updated
        public event CatalogNumberUpdated CatalogNumberUpdatedEvent;

        // event that is raised when the previously set the ied name is requested.
        public event SetIedNameDelegate IedNameSet;


        /// <summary>
        /// Base resource name; LoadResourceDictionary inserts a culture before the extension, e.g.
        /// ANSIOrderNumberConfiguration.fr-FR.resources, then .fr.resources, then this name
        /// unchanged.
        /// </summary>
        private const string ANSICATALOGNUMBERRESOURCEFILENAME = "ANSIOrderNumberConfiguration.resources";
        private const string DEFAULTAPPLICATIONDESIGNFILENAME = "ad.xml";
        /// <summary>
        /// Folder under the connectivity package path that holds the base configuration files; it
        /// is also a path segment of the per-object copies written in GetConfigurationInfo and
        /// CreateLogicalNodeFile.
        /// </summary>
        private const string APPLICATIONDESIGNFOLDER = "Application Designs";

        /// <summary>
        /// Reads every entry of the best-matching resource file into a string dictionary for the
        /// selection manager, or returns null when no file is found or reading fails.
        /// </summary>
        private Dictionary<string, object> LoadResourceDictionary() {

            System.Resources.ResourceReader resourceReader = null;
            Dictionary<string, object> resourceDictionary = new Dictionary<string, object>();
            try {
                //Load the designated resource file (Ordering Number Configuration Agent Resources)
                string culture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                // First candidate uses the full UI culture name, e.g. "de-DE" gives
                // ANSIOrderNumberConfiguration.de-DE.resources in the connectivity package folder.
                string resourceFileName = Path.Combine(ANSICatalogNumberWizardPageManager.ConnPackPath, Path.GetFileNameWithoutExtension(ANSICATALOGNUMBERRESOURCEFILENAME) + "." + culture + Path.GetExtension(ANSICATALOGNUMBERRESOURCEFILENAME)); 
                if (!File.Exists(resourceFileName)) {
                    // Second candidate uses the two-letter language, e.g. "de-DE" falls back to
                    // ANSIOrderNumberConfiguration.de.resources.
                    culture = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                    resourceFileName = Path.Combine(ANSICatalogNumberWizardPageManager.ConnPackPath, Path.GetFileNameWithoutExtension(ANSICATALOGNUMBERRESOURCEFILENAME) + "." + culture + Path.GetExtension(ANSICATALOGNUMBERRESOURCEFILENAME));
                    if (!File.Exists(resourceFileName)) {
                        resourceFileName = Path.Combine(ANSICatalogNumberWizardPageManager.ConnPackPath, ANSICATALOGNUMBERRESOURCEFILENAME);
                        if (!File.Exists(resourceFileName)) {
                            // Thrown inside the try, so it lands in the catch below; the caller
                            // gets null, not an exception.
                            throw new System.ApplicationException("ANSI Catalog number wizard: File not found");
                        }
                    }

                }
                resourceReader = new System.Resources.ResourceReader(resourceFileName);
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                System.Collections.IDictionaryEnumerator resourceEnumerator = resourceReader.GetEnumerator();
                while (resourceEnumerator.MoveNext()) {
                    // The builder is reused for each entry, so it is cleared first to keep values
                    // from running together.
                    stringBuilder.Remove(0, stringBuilder.Length);
                    // Formatting with {0} turns each value into its string form, so non-string
                    // resources are stored as text and a null value becomes an empty string.
                    stringBuilder.AppendFormat("{0}", resourceEnumerator.Value);
                    // Turns two-character escape text such as backslash-n, stored literally in the
                    // resource, into real newline, carriage return and tab characters.
                    stringBuilder.Replace("\\n", "\n");
                    stringBuilder.Replace("\\r", "\r");
                    stringBuilder.Replace("\\t", "\t");
                    // Indexer assignment, so a repeated key keeps its last value instead of
                    // throwing.
                    resourceDictionary[resourceEnumerator.Key.ToString()] = stringBuilder.ToString();
                }
            } catch (Exception e) {
                // A partial dictionary is discarded: callers get either every entry or null.
                resourceDictionary = null;
                Utils.Log.Warning(this.m_navigatorStructureObject, e, "Unable to load resources (" + e.Message + ")");
            } finally {
                if (resourceReader != null) {
                    // Closes the resource file on both success and failure paths.
                    resourceReader.Close();
                }
            }
            return resourceDictionary;
        }

        /// <summary>
        /// Builds the designer controls, wires page events and help, and creates the selection
        /// manager; the button gets no click handler until SetOnlineMode is called.
        /// </summary>
        public ANSICatalogNumberWizard2(IPCMNavigatorStructureObject p_navigatorStructureObject, HelpProvider p_helpProvider, Label p_setupCompleteLabel) {
            InitializeComponent();

            // Must be set before the selection manager is constructed further down.
            OrderingCodeSelectionManager.AssemblyPath = ANSICatalogNumberWizardPageManager.ConnPackPath;
            // Assigned before LoadResourceDictionary runs, because its warning log uses this
            // object.
            m_navigatorStructureObject = p_navigatorStructureObject;
            m_nOriginalWizardPageHeight = this.m_ANSICatalogNumberWizardPage.Height;
            m_nOriginalWizardPageWidth = this.m_ANSICatalogNumberWizardPage.Width;

            // Enter rebuilds layout, help and Next state each time the selection page is shown;
            // Leave notifies the selection manager.
            this.m_ANSICatalogNumberWizardPage.Enter += new EventHandler(this.EnterANSICatalogNumberWizardPageEventHandler);
            this.m_ANSICatalogNumberWizardPage.Leave += new EventHandler(this.LeaveANSICatalogNumberWizardPageEventHandler);

            m_helpProvider = p_helpProvider;
            // Default help topics for both pages; SetOnlineMode later replaces the selection page
            // keyword to match the mode.
            m_helpProvider.SetHelpKeyword(this.m_ANSICatalogNumberWizardPage, "DRAVEVIO.FI.ConfigurationWizard.SpecifyingHardwareConfiguration.html");
            m_helpProvider.SetHelpNavigator(this.m_ANSICatalogNumberWizardPage, System.Windows.Forms.HelpNavigator.Topic);
            m_helpProvider.SetShowHelp(this.m_ANSICatalogNumberWizardPage, true);
            m_helpProvider.SetHelpKeyword(this.m_setupCompletePage, "DRAVEVIO.FI.ConfigurationWizard.CompletingTheSetup.html");
            m_helpProvider.SetHelpNavigator(this.m_setupCompletePage, System.Windows.Forms.HelpNavigator.Topic);
            m_helpProvider.SetShowHelp(this.m_setupCompletePage, true);

            m_setupCompleteLabel = p_setupCompleteLabel;

            // The selection manager owns the ordering-code text boxes in the panel and the option
            // combo boxes in the group box; a null resource dictionary from a failed load is
            // passed on as is.
            m_selectionManager = new OrderingCodeSelectionManager(p_navigatorStructureObject.PCMObjectType.Name, new TextBoxOrderingCodeManager(this.m_orderingCodePanel), new ComboBoxOptionManager(this.m_optionSelectionGroupBox), LoadResourceDictionary());

            m_conPackUtilities = new ConPackUtilities();

            // Handlers are kept in fields so SetOnlineMode can detach the same instances before
            // attaching one.
            m_generateClickHandler = new EventHandler(this.GenerateClickEventHandler);
            m_scanClickHandler = new EventHandler(this.ScanClickEventHandler);

            // One-shot timer that defers the scan out of the click handler; its tick stops it
            // again.
            m_scanTimer.Tick += new EventHandler(m_scanTimer_Tick);
            m_scanTimer.Interval = 100;

            this.AllowDrop = false;

            // Runs after InitializeComponent, because it measures and moves designer-created
            // controls.
            AdjustControlSizes();
        }

        /// <summary>
        /// Rescales the Generate/Scan button and the ordering-code panel for the screen DPI, and
        /// shrinks oversized label and group box fonts toward 8.25 pt.
        /// </summary>
        private void AdjustControlSizes() {
            // Move the orderingCodePanel to align horizontally with the group box
            Graphics g = m_generateOrScanButton.CreateGraphics();
            float screenResX = g.DpiX;
            float screenResY = g.DpiY;
            SizeF textSize = g.MeasureString(m_generateOrScanButton.Text, m_generateOrScanButton.Font);
            g.Dispose();
            // Ratio to the 96 DPI baseline, e.g. 120 DPI gives 1.25.
            float scale = screenResX / 96.0F;


            // Button size follows the measured caption: 120 x 20 px text gives a 144 x 28 button.
            Size buttonSize = new Size((int)(textSize.Width * 1.2), (int)(textSize.Height * 1.4));
            m_generateOrScanButton.Size = buttonSize;

            // Reposition 
            float buttonLeft = m_generateOrScanButton.Left;
            // At 120 DPI this adds 50 * 24 / 96 = 12.5, plus 0.5 for rounding, so the button moves
            // right by 13 px after truncation; at 96 DPI it does not move.
            buttonLeft += 50 * (screenResX - 96.0F) / 96.0F;
            buttonLeft += 0.5F; // for rounding
            m_generateOrScanButton.Left = (int)buttonLeft;

            float buttonTop = m_generateOrScanButton.Top;
            // DpiY is divided by the DpiX scale, so when both axes have the same DPI the term is
            // 96 - 96 = 0 and the button stays put vertically.
            buttonTop += 16 * (screenResY / scale - 96.0F) / 96.0F;
            buttonTop += 0.5F; // for rounding
            m_generateOrScanButton.Top = (int)buttonTop;

            // Undoes the width growth from DPI, e.g. 144 px at 120 DPI becomes 144 * 96 / 120 =
            // 115 px.
            m_generateOrScanButton.Width = (int)(m_generateOrScanButton.Width * 96.0F / screenResX);

            // Shifts the panel left by DpiY * 4 / 96 rounded down after adding 0.5, e.g. 120 DPI
            // gives (int)5.5 = 5 px.
            m_orderingCodePanel.Left -= (int)(screenResY * 4 / 96.0F + 0.5F);



            // Only a label font larger than 11 * scale is adjusted; at 96 DPI that means above 11
            // pt.
            if (m_orderCodeLabel.Font.Size > (11 * scale)) {
                float originalX = 16.0F;
                float ratio = m_orderCodeLabel.Font.Size / (11 * scale);
                // Moves the panel right in proportion, e.g. a 13.2 font gives ratio 1.2 and a
                // shift of (int)(16 * 1.2) = 19 px.
                m_orderingCodePanel.Left += (int)(originalX * ratio);

                // New size is the average of 8.25 and 8.25 * ratio, e.g. ratio 1.2 gives 8.25 *
                // 2.2 * 0.5 = 9.075.
                m_orderCodeLabel.Font = new Font(m_orderCodeLabel.Font.FontFamily, 8.25F * (ratio + 1) * 0.5F);
            }



            if (m_optionSelectionGroupBox.Font.Size > (11 * scale)) {
                // These three steps give size * (8.25 / size + 1) / 2 = (8.25 + size) / 2, e.g.
                // 16.5 pt becomes 12.375 pt, halfway back to 8.25.
                float ratio = 8.25F / m_optionSelectionGroupBox.Font.SizeInPoints;
                ratio++;
                ratio *= 0.5F;
                m_optionSelectionGroupBox.Font = new Font(m_optionSelectionGroupBox.Font.FontFamily,
                    m_optionSelectionGroupBox.Font.SizeInPoints * ratio);
            }
        }


        // Disable the Scan button in offline mode
        // Enable it in online mode
        public void SetOnlineMode(bool p_bOnlineMode){
            // Switches the button, labels, subtitle and help topic between Scan (true) and
            // Generate (false); every call detaches both handlers and attaches exactly one.
            m_bOnlineMode = p_bOnlineMode;
            m_selectionManager.OfflineMode = p_bOnlineMode;
            // Removing a handler that is not attached does nothing, so repeated calls never stack
            // click handlers.
            m_generateOrScanButton.Click -= this.m_generateClickHandler;
            m_generateOrScanButton.Click -= this.m_scanClickHandler;
            
            if (p_bOnlineMode) {
                m_generateOrScanButton.Text = AdditionalResources.ScanButtonText;
                m_directionsLabel.Text = AdditionalResources.OnlineOrderCodePageLabelText;
                m_ANSICatalogNumberWizardPage.SubTitle = AdditionalResources.OrderCodeDetectionText;
                m_generateOrScanButton.Click += this.m_scanClickHandler;
                // Online mode points the selection page at a different help topic; the offline
                // branch restores the one set in the constructor.
                m_helpProvider.SetHelpKeyword(this.m_ANSICatalogNumberWizardPage, "DRAVEVIO.FI.ConfigurationWizard.ScanningHardwareConfiguration.html");
            } else {
                m_generateOrScanButton.Text = AdditionalResources.GenerateButtonText;
                m_directionsLabel.Text = AdditionalResources.OfflineOrderCodePageLabelText;
                m_ANSICatalogNumberWizardPage.SubTitle = AdditionalResources.OrderCodeSelectionText;
                m_generateOrScanButton.Click += this.m_generateClickHandler;
                m_helpProvider.SetHelpKeyword(this.m_ANSICatalogNumberWizardPage, "DRAVEVIO.FI.ConfigurationWizard.SpecifyingHardwareConfiguration.html");
            }
        }



        // The dialog that receives the names of the sub wizard pages is passed to this Wizard
        // This makes it easier manage the sub wizard pages for the Configuration Agent
        public IPCMConfigurationWizardControl ParentWizardControl {
            get {
                return m_parentConfigurationWizardControl;
            }
            set {
                m_parentConfigurationWizardControl = value;
            }
        }


        public string SelectedOrderCode {
            get {
                // Returns null only when no selection manager exists; otherwise the manager's
                // current code, which may still be incomplete.
                return (m_selectionManager != null) ? m_selectionManager.OrderingCode : null;
            }
        }


        /// <summary>
        /// Clears any previously scanned revision, disables navigation and starts the timer, so the
        /// click returns and the disabled buttons can repaint before the blocking scan begins about
        /// 100 ms later.
        /// </summary>
        private void ScanClickEventHandler(object p_sender, System.EventArgs p_Args) {
            m_softwareRevision = null;
            EnableButtons(false);
            m_scanTimer.Start();
        }


        private void m_scanTimer_Tick(object sender, EventArgs e) {
            // Stopped first so the scan runs once per click.
            m_scanTimer.Stop();
            m_generateOrScanButton.Enabled = false;
            BeginNoticeForm();
            try {

                // Returns false when communication setup or reading failed; the user has already
                // been shown the error in that case.
                bool bContinue = ReadOrderingCodeFromIed();
                if (bContinue) {
                    // Generate with the ordering code detected from the IED
                    if (UpdateNsoWithConfiguration()) {

                        // Signal the wizard panel that the ordering code has been updated

                        if (CatalogNumberUpdatedEvent != null) {
                            CatalogNumberUpdatedEvent();
                        }
                        

                        // Success path: summary label text, lock the selection, then close the
                        // notice form normally and enable navigation including Next.
                        m_setupCompleteLabel.Text = AdditionalResources.SetupComplete;
                        SetConfigured();
                        EndNoticeForm(false);
                        EnableButtons(true);
                    }                    
                }
                // Restart the scanButton
                EndNoticeForm(true);
                // The button stays disabled once configured, so a second scan cannot run over a
                // finished configuration.
                m_generateOrScanButton.Enabled = !m_bConfigured;
                // Null leaves Next as it is: Yes after success, or No as set by
                // ReadOrderingCodeFromIed after a failure.
                EnableButtons(true, null);
            } catch {
                EndNoticeForm(true);
                EnableButtons(true, false);
                m_generateOrScanButton.Enabled = true;
                throw;
            }
        }

        /// <summary>
        /// Locks the page after a successful generate or scan: the button is disabled, Next is
        /// allowed on later entry, and the selection manager becomes read-only.
        /// </summary>
        private void SetConfigured() {
            m_generateOrScanButton.Enabled = false;
            m_bConfigured = true;
            m_selectionManager.ReadOnly = true;
        }


        /// <summary>
        /// Raises IedNameSet and returns its result, or false when no handler is attached.
        /// </summary>
        private bool SetIedName() {
            bool bStatus = false;

            if (IedNameSet != null) {
                if (m_scanningNoticeForm != null) {
                    // Pauses the notice form and drops its top-most state so any window the
                    // handler opens is not hidden behind it.
                    m_scanningNoticeForm.Paused = true;
                    m_scanningNoticeForm.SetTopMost(false);
                }
                // Lets pending UI messages run before the handler is called; the same is done
                // after restoring the form.
                Application.DoEvents();
                Thread.Sleep(50);
                bStatus = IedNameSet(m_navigatorStructureObject);

                if (m_scanningNoticeForm != null) {
                    // The form is brought back on top only after the handler returns.
                    m_scanningNoticeForm.SetTopMost(true);
                    m_scanningNoticeForm.Paused = false;
                }
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return bStatus;
        }



        /// <summary>
        /// Disables Next, sets up communication and reads the code from the device; any exception
        /// is shown in a message box and reported as false instead of being rethrown.
        /// </summary>
        private bool ReadOrderingCodeFromIed() {
            bool bStatus = false;
            try {

                m_parentConfigurationWizardControl.EnableNextButton = Status.No;
                Application.DoEvents();

                // False means no IedNameSet handler, a handler returning false, or an error that
                // was already reported.
                if (ConfigureCommunicationsWithIed()) {

                    ReadOrderingCodeFromConfiguredIed();
                    bStatus = true;
                }

            } catch (Exception e) {
                EndNoticeForm(true); // notice form has to be closed because the message box cannot be answered
                MessageBox.Show(e.Message, AdditionalResources.ConfigurationWizard);
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// Reads the ordering code and software revision from an online device and, if the code is
        /// valid, puts it into the selection manager.
        /// </summary>
        private void ReadOrderingCodeFromConfiguredIed() {
            
            Application.DoEvents();
            using (ICommunicationDispatcher communicationDispatcher = ((IPCMNavigatorStructureObject)m_navigatorStructureObject).GetCommunicationDispatcher()) {

                // Check if online
                if (!communicationDispatcher.ICMPClient.IsOnline()) {
                    // An offline device ends the read here; ReadOrderingCodeFromIed shows this
                    // message.
                    throw ExceptionUtils.Make<Exception>(AdditionalResources.deviceOffline);
                }
                // The order of names matters: the results are read by position, index 0 as the
                // ordering code and index 1 as the software revision.
                List<string> parameterNamesList = new List<string>() { "LD0.LPHD1.PhyNam.eOrdNum",
                                                                       "LD0.LPHD1.PhyNam.swRev"
                                                                     };
                // Ensure that we are not in the middle of a session (Resetting the configuration in the server)
                Thread.Sleep(500);
                PCMParameterDescription[] pCMParameterDescription;

                // Setup a pars session first
                using (IParameterSession parameterSession = communicationDispatcher.ParameterClient.StartNewSession("")) {
                    pCMParameterDescription = communicationDispatcher.ParameterClient.ReadParameters(m_navigatorStructureObject, parameterNamesList);
                    // When ReadParameters returns null, nothing is changed.
                    if (pCMParameterDescription != null) {
                        string OrderCodePiece = (pCMParameterDescription[0].Value).ToString();

                        // The revision is kept only together with a valid code, so an invalid code
                        // leaves m_softwareRevision null as set by the scan handler.
                        if (m_selectionManager.IsOrderingCodeValid(OrderCodePiece)) {
                            m_softwareRevision = (pCMParameterDescription[1].Value).ToString();
                            m_selectionManager.OrderingCode = OrderCodePiece;
                        } else {
                            // Caught in ReadOrderingCodeFromIed, which closes the notice form and
                            // shows this text.
                            throw new ApplicationException(AdditionalResources.InvalidOrderCode);
                        }

                    }
                }
            }
        }


        /// <summary>
        /// Wraps SetIedName so that a failure is logged, shown and ends the notice form, and the
        /// method returns false instead of throwing.
        /// </summary>
        private bool ConfigureCommunicationsWithIed() {
            bool bStatus = false;
            try {
                Application.DoEvents();
                bStatus = this.SetIedName();
                Application.DoEvents();
            } catch (Exception e) {
                Application.DoEvents();
                string sError = AdditionalResources.CommunicationsError + "\n" + e.Message;
                // The log entry gets a single-line copy, with newlines replaced by spaces; the
                // user sees the multi-line text.
                string sErrorForLog = sError.Replace('\n', ' ');
                Utils.Log.Error(m_navigatorStructureObject, e, sErrorForLog);
                // The message is shown while the notice form still exists, because ShowMessage
                // pauses and then re-fronts it; only afterwards is the form closed.
                ShowMessage(sError);
                EndNoticeForm(true);
            }
            return bStatus;
        }

        /// <summary>
        /// Returns the iedName attribute of the first SubNetwork ConnectedAP in an SCL file, or
        /// null when there is no such element; load and XPath errors propagate.
        /// </summary>
        private string GetCurrentIedName(string p_sConfigurationFileName) {
            string sIedName = null;
            XmlDocument optionFileXmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            optionFileXmlDoc.XmlResolver = null;
            XmlElement element = null;
            optionFileXmlDoc.Load(p_sConfigurationFileName);
            SclNamespaceManager sclNamespaceManager = new SclNamespaceManager(optionFileXmlDoc);
            element = optionFileXmlDoc.SelectSingleNode(
                sclNamespaceManager.GetXPathQuery("/SCL/Communication/SubNetwork/ConnectedAP"),
                sclNamespaceManager.NamespaceManager) as XmlElement;
            if (element != null) {
                sIedName = element.GetAttribute("iedName");
            }
            return sIedName;
        }

        /// <summary>
        /// Copies a file from the device into a new temporary file and returns its path; the caller
        /// owns that file and must delete it.
        /// </summary>
        private string GetConfigurationFile() {
            string sConfiguredIedName = "ENGINEER";
            string sIedName = "remote0003";
            // GetTempFileName creates an empty file and returns its path; the download writes into
            // this file.
            string sTempDirectory = Path.GetTempFileName();
            try {
                using (ICommunicationDispatcher communicationDispatcher = ((IPCMNavigatorStructureObject)m_navigatorStructureObject).GetCommunicationDispatcher()) {
                    // The dispatcher reports failure through an Exception property rather than by
                    // throwing, so it is checked here.
                    if (communicationDispatcher.ReadFileFromIED(m_navigatorStructureObject, sTempDirectory).Exception != null) {
                        throw new ApplicationException(AdditionalResources.FailedToReadConfiguration);
                    }
                }
            } catch {
                // Any failure deletes the temporary file before rethrowing, so no empty file is
                // left behind.
                File.Delete(sTempDirectory);
                throw;
            }
            return sTempDirectory;
        }

        // Event handler for when the Generate button is pressed
        private void GenerateClickEventHandler(object p_sender, System.EventArgs p_Args) {
            // Generate runs on the UI thread inside the click; navigation and the button stay
            // disabled until the run ends.
            EnableButtons(false);
            m_generateOrScanButton.Enabled = false;
            BeginNoticeForm();
            try {
                // Clears any scanned revision so the summary page takes the version from the
                // order-code version info instead.
                m_softwareRevision = null;
                // False (no selected relay or population failed) leaves the page unconfigured and
                // the button enabled again below.
                if (UpdateNsoWithConfiguration()) {

                    if (CatalogNumberUpdatedEvent != null) {
                        CatalogNumberUpdatedEvent();
                    }
                    EndNoticeForm(false);
                    EnableButtons(true);
                    this.SetConfigured();
                }
                // Once configured the button stays disabled; EndNoticeForm does nothing here after
                // a success because the form was already cleared.
                m_generateOrScanButton.Enabled = !m_bConfigured;
                EndNoticeForm(false);
                EnableButtons(true, null);
            } catch {
                // On an exception the notice form is aborted, navigation comes back with Next off,
                // and the exception propagates to the caller of the click handler.
                EndNoticeForm(true);
                EnableButtons(true, false);
                m_generateOrScanButton.Enabled = true;
                throw;
            }
        }


        // Event handler for when the ANSICatalogNumber Wizard page is entered
        // if there is an order code already set then it is loaded back and the screen is built
        // otherwise the screen is left blank for the user to select a code.
        private Size? m_basicWizardSize = null;

        /// <summary>
        /// Runs on each entry to the selection page; the first entry also records the wizard size
        /// and pins the option group box, later entries only resize, refresh help and set Next.
        /// </summary>
        private void EnterANSICatalogNumberWizardPageEventHandler(object p_sender, System.EventArgs p_Args) {

            WizardPage wizardPage = (WizardPage)p_sender;
            Form parentForm = wizardPage.FindForm();
            // Recorded once, so ResizeSetupCompleteDialog always restores the size from before the
            // first resize to 680 x 662.
            if (m_basicWizardSize == null) {
                m_basicWizardSize = new Size(parentForm.Width, parentForm.Height);
                this.m_optionSelectionGroupBox.Parent.Padding = new Padding(0);
                this.m_optionSelectionGroupBox.Parent.Margin = new Padding(0);
                // The group box fills the parent form less 8 px in width and 68 px in height, and
                // sits at (4, 80).
                this.m_optionSelectionGroupBox.Size = new Size(wizardControl.ParentForm.Width - 8, wizardControl.ParentForm.Height - 68);
                this.m_optionSelectionGroupBox.Location = new Point(4, 80);

                // Use m_location change event to preserve group box location
                this.m_optionSelectionGroupBox.LocationChanged += delegate {
                    int holdX = 4;
                    int holdY = 80;

                    Point actualLocation = new Point(holdX, holdY);
                    if (m_optionSelectionGroupBox.Location != actualLocation) {
                        m_optionSelectionGroupBox.Location = actualLocation;
                    }

                };

            }

            // Called on every entry, so the form returns to 680 x 662 even after the summary page
            // restored the basic size.
            ResizeOrderCodeDialog(parentForm);
            SetWizardControlHelp();
            // Next is enabled only after a successful generate or scan.
            m_selectionManager.WizardPageEntered();

            // Enable the next button?
            m_parentConfigurationWizardControl.EnableNextButton = (m_bConfigured) ? Status.Yes : Status.No;
        }

        // Event handler for when the ANSICatalogNumber Wizard page is left
        private void LeaveANSICatalogNumberWizardPageEventHandler(object p_sender, System.EventArgs p_Args) {
            // Lets the selection manager react to leaving the page, mirroring WizardPageEntered.
            m_selectionManager.WizardPageExited();
        }



        /// <summary>
        /// After the base close, resources are released and the selection manager is disposed.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
            AdditionalResources.ResourceManager.ReleaseAllResources();
            m_selectionManager.Dispose();
        }


        /// <summary>
        /// Value type passed by copy between the helpers; fields not set stay null or false, e.g.
        /// sFullSubTypeName when the existing configuration documents are unloaded.
        /// </summary>
        private struct ConfigurationInformation {
            public string sFullBaseName;
            public string sFullSubTypeName;
            public bool bUsingSubTypeFile;
            public bool bUseAct;
            public bool bUseProducts;
            public List<Dictionary<string, string>> doList;
            public List<Dictionary<string, string>> daList;
            public List<Dictionary<string, string>> servicesList;
            public List<string> lnNegativeList;
            public List<string> productTypeCodeFunctions;
            public List<string> mandatoryFunctions;
            public Dictionary<string, string> lnToFdMap;
        }

        /// <summary>
        /// Pushes this dialog's help settings into the parent wizard by reflection, for both pages
        /// in turn, when the parent's type has public UnsetWizardControlHelp and
        /// SetWizardControlHelp methods; otherwise it does nothing.
        /// </summary>
        private void SetWizardControlHelp() {

            Type wizardControlType = m_parentConfigurationWizardControl.GetType();
            if (wizardControlType.GetMethod("UnsetWizardControlHelp") != null && wizardControlType.GetMethod("SetWizardControlHelp") != null) {
                System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.InvokeMethod |
                                                       System.Reflection.BindingFlags.Instance |
                                                       System.Reflection.BindingFlags.NonPublic |
                                                       System.Reflection.BindingFlags.Public |
                                                       System.Reflection.BindingFlags.DeclaredOnly;
                object[] args;

                // Arguments are the help file, navigator and keyword of the selection page, in
                // that order.
                args = new object[] {
                    m_helpProvider.HelpNamespace,
                    m_helpProvider.GetHelpNavigator(m_ANSICatalogNumberWizardPage),
                    m_helpProvider.GetHelpKeyword(m_ANSICatalogNumberWizardPage) };
                // Each page's help is cleared before it is set; the summary page is handled
                // second, so its settings are the last ones passed.
                wizardControlType.InvokeMember("UnsetWizardControlHelp",
                    flags, null, m_parentConfigurationWizardControl, null);
                wizardControlType.InvokeMember("SetWizardControlHelp",
                    flags, null, m_parentConfigurationWizardControl, args);

                args = new object[] {
                    m_helpProvider.HelpNamespace,
                    m_helpProvider.GetHelpNavigator(m_setupCompletePage),
                    m_helpProvider.GetHelpKeyword(m_setupCompletePage) };
                wizardControlType.InvokeMember("UnsetWizardControlHelp",
                    flags, null, m_parentConfigurationWizardControl, null);
                wizardControlType.InvokeMember("SetWizardControlHelp",
                    flags, null, m_parentConfigurationWizardControl, args);
            }
        }

        /// <summary>
        /// Sets the parent form to 680 x 662 and lays the button and group box out against that
        /// width.
        /// </summary>
        private void ResizeOrderCodeDialog(Form parentForm) {
            const int DEFAULTWIDTH = 680;
            const int DEFAULTHEIGHT = 662;

            // Internationalization support
            Graphics g = parentForm.CreateGraphics();
            // Extra offset for the DPI, e.g. 120 DPI gives 12.5, so the button left becomes 680 -
            // width - 24 + 12.
            float dpiFromSystem = 50 * (g.DpiX - 96.0F) / 96.0F;
            g.Dispose();

            parentForm.Size = new Size(DEFAULTWIDTH, DEFAULTHEIGHT);
            m_generateOrScanButton.Left = DEFAULTWIDTH - m_generateOrScanButton.Width - 24 + (int)dpiFromSystem;
            // The group box is 656 px wide, matching the fixed form width.
            m_optionSelectionGroupBox.Width = DEFAULTWIDTH - 24;
        }

        private void ResizeSetupCompleteDialog(Form parentForm) {
            // Before the selection page was ever entered no size is recorded and the form is left
            // as it is.
            if (m_basicWizardSize != null) {
                parentForm.Size = m_basicWizardSize.Value;
            }
        }



        /// <summary>
        /// Stores the per-object copy path, not the base file, as the configuration file path of
        /// the navigator object.
        /// </summary>
        private void SetConfigurationFileNameInNso(ConfigurationInformation info) {
            ConPackUtilities.SetADFilePath(m_navigatorStructureObject, info.sFullSubTypeName);
        }


        /// <summary>
        /// Checks that the selected base configuration file exists and decides from the catalog
        /// number whether ACT data and products are used and whether a per-object copy of the file
        /// is needed.
        /// </summary>
        private ConfigurationInformation GetConfigurationInfo(string sSelectedBaseConfigurationFile) {
            // Assumes a selected relay; the catalog number must have at least three characters, as
            // character index 2 is read.
            RelayType relay = m_selectionManager.SelectedRelay;

            string sConfigurationFileFullPath = null;
            string sConfigurationDatafilesFolder;

            sConfigurationDatafilesFolder = Path.Combine(ANSICatalogNumberWizardPageManager.ConnPackPath, APPLICATIONDESIGNFOLDER);
                        
            sConfigurationFileFullPath = Path.Combine(sConfigurationDatafilesFolder, sSelectedBaseConfigurationFile);
            if (!File.Exists(sConfigurationFileFullPath)) {
                // A missing base file stops the run with a configuration-category exception.
                throw new ANSICatalogNumberException(AdditionalResources.FileNotFound, ANSICatalogNumberExceptionCategory.Configuration);
            }

            ConfigurationInformation info = new ConfigurationInformation();

            info.sFullBaseName = sConfigurationFileFullPath;
            info.bUseAct = true;
            info.bUseProducts = true;
            // Model letter F: a code ending in A or B turns both products and ACT off; a code
            // ending in C keeps products but turns ACT off, e.g. "xxF...C" gives bUseProducts true
            // and bUseAct false.
            if (relay.CatalogNumber[2] == 'F') {
                info.bUseProducts = !relay.CatalogNumber.EndsWith("A") && !relay.CatalogNumber.EndsWith("B");
                if (relay.CatalogNumber.EndsWith("C") || (!info.bUseProducts)) {
                    info.bUseAct = false;
                }
            }

            // Model letters M and T only lose ACT, and only for codes ending in C.
            if (relay.CatalogNumber[2] == 'M' || relay.CatalogNumber[2] == 'T') {
                if (relay.CatalogNumber.EndsWith("C")) {
                    info.bUseAct = false;
                }
            }


            // With products in use and not all logical nodes requested, the existing configuration
            // documents are unloaded and no copy is made, so sFullSubTypeName and
            // productTypeCodeFunctions stay null.
            if (info.bUseProducts && !m_selectionManager.LoadAllLogicalNodes) {
                m_conPackUtilities.Unload_ad_docs(m_navigatorStructureObject);
            } else {
                info.productTypeCodeFunctions = new List<string>();

                string sSubFile_AD_out_ConConfig;

                // The copy is named from the base file name, the last folder of its directory, the
                // object's GUID and the caption of its parent imported-CID folder.
                string s1 = Path.GetFileNameWithoutExtension(sConfigurationFileFullPath);
                // Splitting on the backslash and on the platform separator gives the same folder
                // name either way.
                string[] s2 = Path.GetDirectoryName(sConfigurationFileFullPath).Split(new char[] { '\\', Path.DirectorySeparatorChar });
                string s3 = s2[s2.Length - 1];

                sSubFile_AD_out_ConConfig = Path.Combine(m_navigatorStructureObject.Kernel.PCMDataLocation, "FIConPackImportedCID",
                    m_navigatorStructureObject.PCMObjectType.Name, APPLICATIONDESIGNFOLDER, s3,
                     m_navigatorStructureObject.GuidValue.ToString() + "_" +
                        ConPackUtilities.GetParentNso(m_navigatorStructureObject, DataStructureObjectType.FIConPackImportedCIDFolder).Caption + "_" 
                        + s1 + ".xml");

                // An existing copy is reused as it is; the base file is copied only when no copy
                // exists yet, creating the folder if needed.
                if(!File.Exists(sSubFile_AD_out_ConConfig)) {
                    if(!Directory.Exists(Path.GetDirectoryName(sSubFile_AD_out_ConConfig))) Directory.CreateDirectory(Path.GetDirectoryName(sSubFile_AD_out_ConConfig));
                    File.Copy(sConfigurationFileFullPath, sSubFile_AD_out_ConConfig);
                }
                info.sFullSubTypeName = sSubFile_AD_out_ConConfig;
                info.bUsingSubTypeFile = false;
            }
            return info;
        }

        /// <summary>
        /// Reads the selected configuration file from the selection manager; null or empty throws,
        /// otherwise GetConfigurationInfo runs and the choice is logged.
        /// </summary>
        private ConfigurationInformation GetConfigurationInfoFromSelectedFile() {
            string configFile = m_selectionManager.SelectedConfigurationFile;
            ConfigurationInformation info = new ConfigurationInformation();
            if (!string.IsNullOrEmpty(configFile)) {
                info = GetConfigurationInfo(configFile);
                Utils.Log.Debug(m_navigatorStructureObject, "Configuration file selected is : {0}", configFile);
            } else {
                throw new ANSICatalogNumberException(AdditionalResources.FileNotFound, ANSICatalogNumberExceptionCategory.Configuration);
            }
            return info;
        }


        /// <summary>
        /// Chooses the logical node names to populate, starting from productTypeCodeFunctions.
        /// </summary>
        private List<string> GetLogicalNodeNameList(ConfigurationInformation configInfo) {
            List<string> lnList = configInfo.productTypeCodeFunctions;

            if (configInfo.bUsingSubTypeFile) {
                bool logicalNodesFound = false;

                // When the ACT private section lists device blocks, product-type functions missing
                // from it are appended, so the result holds the union with ACT blocks first.
                if (configInfo.bUseAct) {
                    List<string> actLogicalNodes = m_conPackUtilities.GetDeviceBlockNamesFromtACTPrivate(configInfo.sFullSubTypeName);
                    if (actLogicalNodes.Count > 0) {
                        // Merge any logical nodes that are missing from the function template (non a/b logical nodes)
                        // there may be complete logical nodes that were not part of the productTypeCodeFunctions list
                        foreach (string ln in lnList) {
                            // The contains check keeps each name once.
                            if (!actLogicalNodes.Contains(ln)) {
                                actLogicalNodes.Add(ln);
                            }
                        }
                        lnList = actLogicalNodes;
                        logicalNodesFound = true;
                    }
                }
                // Without usable ACT data and without products, every logical node in the file is
                // taken.
                if (!logicalNodesFound && !configInfo.bUseProducts) {
                    // This is a "Complete"" function template file (containing minus codes i.e. RxxF-xxxB)
                    // and no _ACT file available
                    // fill in the logical nodes with the Complete Logical Node List
                    lnList = GetAllLogicalNodesInFile(configInfo.sFullSubTypeName);
                }

            } else {
                // Without a subtype file: all nodes in the file when the manager asks for them,
                // otherwise the relay's complete logical node list.
                if (m_selectionManager.LoadAllLogicalNodes) {
                    lnList = GetAllLogicalNodesInFile(configInfo.sFullSubTypeName);
                } else {
                    lnList = m_selectionManager.SelectedRelay.CompleteLogicalNodeNameList;
                }
            }
            return lnList;
        }

        private void CreateActLayoutFile(ConfigurationInformation configInfo, RelayType relay) {
                if (configInfo.productTypeCodeFunctions.Count > 0) {

                    string sFunctionDepthCode = relay.CatalogNumber.Substring(Math.Max(0, relay.CatalogNumber.Length - 1), 1);
                    char sModelCode = relay.CatalogNumber[2];
                    if (sFunctionDepthCode != "A" && sFunctionDepthCode != "B" && sFunctionDepthCode != "C" || sModelCode == 'R') {
                        //full functions
                    }
                }
        }



        /// <summary>
        /// Applies the selected relay to the navigator object: stores the codes, picks the logical
        /// nodes, populates tools, writes the node list file and, for full-function codes, reads
        /// the display configuration; returns the population result.
        /// </summary>
        private bool UpdateNsoWithConfiguration() {
            RelayType relay = m_selectionManager.SelectedRelay;
            bool bContinue = false;
            
            // No selected relay returns false without touching the navigator object.
            if (relay != null ) {

                // Throws when no configuration file is selected or it is missing; the click and
                // scan handlers catch this, restore the UI and rethrow.
                ConfigurationInformation configInfo = GetConfigurationInfoFromSelectedFile();

                SetConfigurationFileNameInNso(configInfo);

                // Makes a visible notice form a top-level window.
                if(m_scanningNoticeForm!=null && m_scanningNoticeForm.Visible) {
                    m_scanningNoticeForm.TopLevel = true;
                }

                // Stores the codes through reflection and the data object; the OrderingCode setter
                // also updates the shared OrderNumber.
                OrderingCode = relay.CatalogNumber;
                ProductTypeCode = relay.PlusCode;
                List<string> lnList=null;
                // The last character selects the node source: A, B and C use
                // GetLogicalNodeNameList; any other uses the ACT device blocks of the copy,
                // falling back to the product-type functions when none are found.
                switch (relay.CatalogNumber[relay.CatalogNumber.Length - 1]) {
                    case 'A':
                    case 'B':
                    case 'C':
                        lnList = GetLogicalNodeNameList(configInfo);
                        break;
                    default:
                        lnList = m_conPackUtilities.GetDeviceBlockNamesFromtACTPrivate(configInfo.sFullSubTypeName);
                        if (lnList.Count == 0) {
                            lnList = configInfo.productTypeCodeFunctions;
                        }
                        break;
                }


                bool bOffline = !ConPackUtilities.IsACTAvailable(m_navigatorStructureObject);

                // Create the functions and preconfiguration
                ConPackUtilities.DataTypeTemplates.Load(configInfo.sFullBaseName, m_navigatorStructureObject, true);
                // Populates from the chosen node list and the copy file, with the current
                // synchronization context (the GUI thread); its result is what the method returns.
                bContinue = m_conPackUtilities.PopulateToolsWithPreConfiguration(m_navigatorStructureObject,
                    lnList, // Logical node list
                    m_navigatorStructureObject.PCMObjectType.Name,
                    configInfo.sFullSubTypeName,                   
                    string.Empty, // No previous configuration files for now
                    null,
                    System.Threading.SynchronizationContext.Current,  //GUI thread
                    false);

                // Runs unless the kernel's ProductID equals the compared identifier, ignoring
                // case.
                if (string.Compare(m_navigatorStructureObject.Kernel.ProductID, 
                        "COM600", StringComparison.InvariantCultureIgnoreCase) != 0) {

                    if(bContinue) {
                        switch (relay.CatalogNumber[relay.CatalogNumber.Length - 1]) {
                            case 'A':
                            case 'B':
                            case 'C':
                                break;
                            default:
                                // layout file should always be there for complete or products
                                CreateActLayoutFile(configInfo, relay);
                                break;
                        }
                    }
                }

                // Writes the node list that was actually used next to the per-object configuration
                // copies.
                if (!configInfo.bUsingSubTypeFile) {

                    CreateLogicalNodeFile(configInfo.sFullSubTypeName, relay, lnList);
                }                

                // For codes not ending in A, B or C, reads the display configuration into the root
                // IED object and stores it through the configuration data server.
                try {
                    switch (relay.CatalogNumber[relay.CatalogNumber.Length - 1]) {
                        case 'A':
                        case 'B':
                        case 'C':
                            break;
                        default:
                            // Cast through IPCMTool because GetServiceTool is typed to that
                            // interface.
                            DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.IPCMConfigurationDataServer cds = (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.IPCMConfigurationDataServer)(IPCMTool)m_navigatorStructureObject.Kernel.GetServiceTool("ConfigurationDataServer");
                            DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IIED ied = cds.GetRootIEDObject(m_navigatorStructureObject) as DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IIED;

                            List<string> sModifiedList = new List<string>(); 
                            GDEDispatcher gdeDispatcher = new GDEDispatcher();
                            using (ICommunicationDispatcher communicationDispatcher = ((IPCMNavigatorStructureObject)m_navigatorStructureObject).GetCommunicationDispatcher()) {
                                gdeDispatcher.ReadDisplayConfigurationFromFile(m_navigatorStructureObject,
                                    communicationDispatcher, ied.LHMIDisplay, ied, ConPackUtilities.GetDeviceFilePath(m_navigatorStructureObject), m_bOnlineMode, sModifiedList);
                            }

                            cds.Store(m_navigatorStructureObject, null);
                            break;
                    }
                }catch(Exception ex) {
                    // Display configuration errors are only logged at debug level; they do not
                    // change the returned result.
                    Utils.Log.Debug(m_navigatorStructureObject, ex, "GDE: ");
                }

            }


            return bContinue;
        }


        /// <summary>
        /// Writes one logical node name per line to &lt;catalog number&gt;_NodeList.txt in a folder
        /// named from the object's GUID and parent caption.
        /// </summary>
        private void CreateLogicalNodeFile(String sConfigurationFileFullPath, RelayType relay, List<string> logicalNodeNameList) {
            string sTextFilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(m_navigatorStructureObject.Kernel.PCMDataLocation, "FIConPackImportedCID"),
                m_navigatorStructureObject.PCMObjectType.Name), APPLICATIONDESIGNFOLDER), 
                m_navigatorStructureObject.GuidValue.ToString() + "_" +
                        ConPackUtilities.GetParentNso(m_navigatorStructureObject, DataStructureObjectType.FIConPackImportedCIDFolder).Caption),
                        relay.CatalogNumber + "_NodeList.txt");
            StreamWriter outputFile = null;
            try {
                // Creates the folder when missing; an existing file is overwritten.
                Directory.CreateDirectory(Path.GetDirectoryName(sTextFilePath));
                outputFile = new StreamWriter(sTextFilePath);
                foreach (String name in logicalNodeNameList) {
                    outputFile.WriteLine(name);
                }
            } catch {
            } finally {
                if (outputFile != null) {
                    // Every write error is ignored; the writer is still closed here.
                    outputFile.Close();
                }
            }
        }

        /// <summary>
        /// Shows an OK message while the notice form is paused, then brings the form back to the
        /// front; the notice form must exist, as SetNoticeFormPause uses it without a check.
        /// </summary>
        private void ShowMessage(string p_sMessage) {
            SetNoticeFormPause(true);
            MessageBox.Show(p_sMessage, "Configuration Wizard");
            SetNoticeFormPause(false);
            BringNoticeFormFront();
        }

        /// <summary>
        /// Yes/No variant of ShowMessage that returns the user's choice, with the same pause and
        /// re-front around the box.
        /// </summary>
        internal DialogResult ShowQuestionMessage(string p_sMessage) {
            SetNoticeFormPause(true);
            DialogResult dlgResult = MessageBox.Show(p_sMessage, 
                "Configuration Wizard",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            SetNoticeFormPause(false);
            BringNoticeFormFront();
            return dlgResult;
        }

        internal void BringNoticeFormFront() {
            // A missing or hidden form is left alone.
            if (m_scanningNoticeForm != null && m_scanningNoticeForm.Visible) {
                m_scanningNoticeForm.BringToFront();
            }
        }

        /// <summary>
        /// Drops top-most and sets the pause state; unlike the other helpers it needs a non-null
        /// notice form.
        /// </summary>
        internal void SetNoticeFormPause(bool p_bPause) {
            m_bNoticeFormPaused = p_bPause;
            m_scanningNoticeForm.SetTopMost(false);
            m_scanningNoticeForm.Paused = p_bPause;
        }

        /// <summary>
        /// Starts the notice form on its own thread; only one may run, so a second call before
        /// EndNoticeForm throws.
        /// </summary>
        private void BeginNoticeForm() {
            if (m_noticeFormThread != null) {
                throw new ApplicationException("Thread already started");
            }
            // The form is created and pumped on this thread, so it keeps repainting while the UI
            // thread is blocked by generation.
            m_noticeFormThread = new Thread(new ThreadStart(delegate() {
                m_scanningNoticeForm = new NoticeForm(AdditionalResources.ConfigurationWizard, AdditionalResources.GeneratingFunctions);
                m_scanningNoticeForm.StartPosition = FormStartPosition.CenterScreen;
                bool done = false;
                // Closing the form, from EndNoticeForm or the user, ends the pump loop and with it
                // the thread.
                m_scanningNoticeForm.FormClosed += delegate(object s, FormClosedEventArgs a) {
                        done = true;
                    };
                m_scanningNoticeForm.Show();
                while (done == false) {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(0);
                }
            }));
            m_noticeFormThread.Start();
            // Gives the thread time to create and show the form, because m_scanningNoticeForm is
            // assigned on that thread.
            Thread.Sleep(1500);

        }

        /// <summary>
        /// Closes the notice form and waits for its thread; abort closes at once, otherwise the
        /// form shows the completion message and this call waits until it is hidden. A null form
        /// makes it a no-op.
        /// </summary>
        internal void EndNoticeForm(bool p_bAbort) {
            // Pause the form
            m_bNoticeFormPaused = false;
            if (m_scanningNoticeForm != null) {
                if (p_bAbort) {
                    m_scanningNoticeForm.SetTopMost(true);
                    m_scanningNoticeForm.Paused = false;
                    m_scanningNoticeForm.ShowDone();
                    m_scanningNoticeForm.Close();
                    Application.DoEvents();
                } else {
                    m_scanningNoticeForm.Message = AdditionalResources.FunctionGenerationComplete;
                    m_scanningNoticeForm.ShowDone();
                    // Blocks, pumping UI messages, until the form is no longer visible.
                    while (m_scanningNoticeForm.Visible) {
                        Application.DoEvents();
                    }
                }
                // Both fields are cleared only after the thread ends, so BeginNoticeForm can start
                // a new one.
                m_noticeFormThread.Join();
                m_scanningNoticeForm = null;
                m_noticeFormThread = null;
            }
        }

        /// <summary>
        /// A catalog number refers to a configuration file
        /// this file then has to be investigated to find all
        /// supported functions for that particular configuration
        /// </summary>
        private List<string> GetAllLogicalNodesInFile(string p_sFileName) {
            // Collects every LN0 and LN of every LDevice as "<LDevice
            // inst>.<prefix><lnClass><inst>", e.g. LDevice "LD0" with prefix "P", class "XCBR",
            // inst "1" gives "LD0.PXCBR1".
            List<string> logicalNodes = new List<string>();

            XmlDocument optionFileXmlDoc = new XmlDocument();
            optionFileXmlDoc.XmlResolver = null;
            try {
                optionFileXmlDoc.Load(p_sFileName);
                String strXMLNamespacePrefix = "xmlns=";
                // Looks for the first default namespace declaration in the whole document text;
                // without one the list stays empty.
                int iDefaultNamespaceIndex = optionFileXmlDoc.OuterXml.IndexOf(strXMLNamespacePrefix);
                if (iDefaultNamespaceIndex > 0) {

                    XmlNamespaceManager namespaces = new XmlNamespaceManager(optionFileXmlDoc.NameTable);

                    // Skips past xmlns= and the opening quote, then cuts at the next quote, e.g.
                    // xmlns="urn:a" gives urn:a.
                    string DefaultNamespace = optionFileXmlDoc.OuterXml.Substring(iDefaultNamespaceIndex +
                        strXMLNamespacePrefix.Length + 1);
                    DefaultNamespace = DefaultNamespace.Substring(0, DefaultNamespace.IndexOf("\""));
                    namespaces.AddNamespace("ns", DefaultNamespace);
                    XmlNodeList ld0nodes = optionFileXmlDoc.SelectNodes(
                    @"/ns:SCL/ns:IED/ns:AccessPoint/ns:Server/ns:LDevice/ns:LN0", namespaces);
                    foreach (XmlElement node in ld0nodes) {
                        // LN0 entries have no prefix part; an LN0 with class "LLN0" and empty inst
                        // in "LD0" gives "LD0.LLN0".
                        logicalNodes.Add(node.ParentNode.Attributes["inst"].Value + "." + node.GetAttribute("lnClass") + node.GetAttribute("inst"));
                    }
                    ld0nodes = optionFileXmlDoc.SelectNodes(
                    @"/ns:SCL/ns:IED/ns:AccessPoint/ns:Server/ns:LDevice/ns:LN", namespaces);
                    foreach (XmlElement node in ld0nodes) {
                        logicalNodes.Add(node.ParentNode.Attributes["inst"].Value + "." + node.GetAttribute("prefix") + node.GetAttribute("lnClass") + node.GetAttribute("inst"));
                    }
                }
            } catch (ANSICatalogNumberException) {
                throw;
            } catch (Exception ex) {
                // Load or parse errors are wrapped in the catalog number exception, while an
                // exception of that type passes through unchanged.
                throw new ANSICatalogNumberException("An internal error occured when loading the logical nodes from the configuration file", ex);
            }
            return logicalNodes;
        }

        /// <summary>
        /// Sets Back and Cancel; Next is untouched for null, follows the navigation state for true,
        /// and is always No for false.
        /// </summary>
        private void EnableButtons(bool p_bNavigationEnabled, bool? p_bNextEnabled) {
            // Enable the back and cancel buttons
            Status navigationEnabled = (p_bNavigationEnabled) ? Status.Yes : Status.No;
            m_parentConfigurationWizardControl.EnableCancelButton = navigationEnabled;
            m_parentConfigurationWizardControl.EnableBackButton = navigationEnabled;
            if (p_bNextEnabled != null) {
                Status nextEnabled = p_bNextEnabled.Value ? navigationEnabled : Status.No;
                m_parentConfigurationWizardControl.EnableNextButton = nextEnabled;
            }
        }


        /// <summary>
        /// Enables or disables all three buttons together, Next included.
        /// </summary>
        private void EnableButtons(bool p_bNavigationEnabled) {
            EnableButtons(p_bNavigationEnabled, true);
        }


        /// <summary>
        /// Marks only the given page selected, makes it current and shows Finish on the last page
        /// or Next on the others.
        /// </summary>
        private void SelectWizardPage(int p_nIndex, WizardControl p_wizardControl) {

            // Update the active control index 
            // Select the page in the pages collection
            for (int i = 0; i < p_wizardControl.WizardPages.Count; i++) {
                p_wizardControl.WizardPages[i].Selected = (i == p_nIndex);
            }
            // Idex changed will load the selected page and unload the previous one
            p_wizardControl.SelectedIndex = p_nIndex;
            // Assumes a valid index; the page is given focus after the index change.
            p_wizardControl.WizardPages[p_nIndex].Select();

            if (p_nIndex == (p_wizardControl.WizardPages.Count - 1)) {
                // Final page enables Finish but not Next...
                p_wizardControl.ShowFinishButton = Status.Yes;
                p_wizardControl.ShowNextButton = Status.No;
            } else {
                // All other pages enable Next but not Finish
                p_wizardControl.ShowFinishButton = Status.No;
                p_wizardControl.ShowNextButton = Status.Yes;
            }

        }

        private string GetTigerObjectPropertyValue(string p_sPropertyName)
        {
            // Reads the property by reflection on the runtime type of the object type; the
            // property must exist there, as GetValue is called on the lookup result directly.
            System.Type typeFITigerObject = m_navigatorStructureObject.PCMObjectType.GetType();

            // Attempt to retrieve the property from the ObjectTypes.FI.Tiger object
            string sPropertyValue = typeFITigerObject.GetProperty(
                p_sPropertyName).GetValue(
                m_navigatorStructureObject.PCMObjectType, null) as string;

            // If no such property exists, look for it in the Tiger DSO and retrieve it
            if (string.IsNullOrEmpty(sPropertyValue))
            {
                // The data object is asked when the reflected value is null, empty or not a
                // string.
                if (m_navigatorStructureObject.Dso.HasProperty(p_sPropertyName))
                {
                    sPropertyValue = m_navigatorStructureObject.Dso.GetPropertyValue(
                        p_sPropertyName).ToString();
                }
            }

            return sPropertyValue;
        } // GetTigerObjectPropertyValue()


        private void SetTigerObjectPropertyValue(string p_sPropertyName, string p_sPropertyValue)
        {
            System.Type typeFITigerObject = m_navigatorStructureObject.PCMObjectType.GetType();
            System.Reflection.PropertyInfo oPI = typeFITigerObject.GetProperty(p_sPropertyName);

            // Writes the object type property and the data object property together, so both hold
            // the same text; an unknown name changes neither.
            if (oPI != null)
            {
                oPI.SetValue(
                    m_navigatorStructureObject.PCMObjectType,
                    p_sPropertyValue, null);

                m_navigatorStructureObject.Dso.SetPropertyValue(p_sPropertyName, p_sPropertyValue);
            }

        } // SetTigerObjectPropertyValue()



        /// <summary>
        /// Setting the code also sends it to the shared OrderNumber, creating and initializing it
        /// from this navigator object on first use.
        /// </summary>
        private string OrderingCode {
            get {
                return GetTigerObjectPropertyValue("OrderCode"); 
            }
            set {
                SetTigerObjectPropertyValue("OrderCode", value);

                if (ConPackUtilities.OrderNumber != null) {
                    ConPackUtilities.OrderNumber.Set(value);
                } else {
                    ConPackUtilities.OrderNumber = new OrderNumber();
                    ConPackUtilities.OrderNumber.Init_OrderCodeData(m_navigatorStructureObject);
                    ConPackUtilities.OrderNumber.Set(value);
                }
            }
        }

        /// <summary>
        /// Stored and read through the same reflection and data object helpers as OrderingCode.
        /// </summary>
        private string ProductTypeCode {
            get {
                return GetTigerObjectPropertyValue("ProductTypeCode"); 
            }
            set {
                SetTigerObjectPropertyValue("ProductTypeCode", value); 
            }
        }


        private string Caption {
            get {
                return GetTigerObjectPropertyValue("Caption"); 
            }
            set {
                SetTigerObjectPropertyValue("Caption", value); 
            }
        }




        #region Event Handlers

        /// <summary>
        /// Called when the setup complete page is first shown
        /// </summary>
        private void SetupCompleteEnterEventHandler(object sender, EventArgs e) {

            // Fills the summary page from the navigator object and shows Finish instead of Next.
            WizardPage wizardPage = (WizardPage)sender;

            // Internationalization support
            ResizeSetupCompleteDialog(wizardPage.FindForm());
            Graphics g = m_iedTypeLabel.CreateGraphics();
            // Above 96 DPI the page gets both scroll bars so enlarged content stays reachable.
            if (g.DpiX > 96) {
                // Must place the pages in a scrollable control
                wizardPage.AutoScroll = true;
                wizardPage.HorizontalScroll.Enabled = true;
                wizardPage.VerticalScroll.Enabled = true;
                wizardPage.VerticalScroll.Visible = true;
                wizardPage.HorizontalScroll.Visible = true;
            }
            g.Dispose();

            if (m_navigatorStructureObject != null) {
                object oOrderCode = m_navigatorStructureObject.Dso.GetPropertyValue("OrderCode");
                if (oOrderCode != null) {
                    m_orderCodeTextBox.Text = oOrderCode.ToString();
                    // Determine length of order code and resize order code for expand order code (i.e., AA$AAMZA1AAA...). 
                    g = m_orderCodeTextBox.CreateGraphics();
                    // Box width is the measured text plus 40 px, e.g. 150 px text gives 190 px;
                    // the other boxes copy this width.
                    m_orderCodeTextBox.Width = (int)g.MeasureString(oOrderCode.ToString(), m_orderCodeTextBox.Font).Width + 40;
                    g.Dispose();
                }

                m_iedTypeTextBox.Text = m_navigatorStructureObject.PCMObjectType.Name;
                m_iedTypeTextBox.Width = m_orderCodeTextBox.Width;
                OrderCodeVersionInfo orderCodeVersionInfo =
                    ConPackUtilities.GetOrderCodeVersionInfo(m_navigatorStructureObject);
                if (orderCodeVersionInfo != null) {
                    // A revision read during a scan wins over the version from the order-code
                    // info.
                    m_iedVersionTextBox.Text = m_softwareRevision ?? orderCodeVersionInfo.IED_Version;
                    // The IEDVersion property is created when missing and then set to the shown
                    // text, so it is only written when version info exists.
                    if (!m_navigatorStructureObject.Dso.HasProperty("IEDVersion")) {
                        m_navigatorStructureObject.Dso.CreatePropertySpec(new PropertySpec("IEDVersion", typeof(System.String)));
                    }
                    m_navigatorStructureObject.Dso.SetPropertyValue("IEDVersion", m_iedVersionTextBox.Text);

                    m_iedVersionTextBox.Width = m_orderCodeTextBox.Width;
                }

                object o1 = m_navigatorStructureObject.Dso.GetPropertyValue("IP");
                if (o1 != null) {
                    m_ipAddressTextBox.Text = o1.ToString();
                    m_ipAddressTextBox.Width = m_orderCodeTextBox.Width;
                }

                // Reached only with a navigator object; otherwise the buttons keep their state.
                m_parentConfigurationWizardControl.ShowNextButton = Status.No;
                m_parentConfigurationWizardControl.ShowFinishButton = Status.Yes;
            }
        }

        #endregion



        #region Disposing code
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Detaches and disposes the wizard pages, the selection page handlers and the scan timer;
        /// the wizard control field is null afterwards.
        /// </summary>
        internal void DisposeAllObjects() {
            this.wizardControl.WizardPages.Clear();
            this.wizardControl.Dispose();
            wizardControl = null;

            m_parentConfigurationWizardControl = null;

            // Removal with new delegate instances works because delegates compare equal by target
            // and method.
            m_ANSICatalogNumberWizardPage.Enter -= new System.EventHandler(this.EnterANSICatalogNumberWizardPageEventHandler);
            m_ANSICatalogNumberWizardPage.Leave -= new System.EventHandler(this.LeaveANSICatalogNumberWizardPageEventHandler);
            this.m_ANSICatalogNumberWizardPage.Dispose();

            m_scanTimer.Tick -= new EventHandler(m_scanTimer_Tick);
            m_scanTimer.Dispose();
        }

        /// <summary>
        /// Standard dispose pattern; managed components are disposed only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Object Fields

        private OrderingCodeSelectionManager m_selectionManager = null;
        /// <summary>
        /// Set by SetOnlineMode and passed to the display configuration read in
        /// UpdateNsoWithConfiguration.
        /// </summary>
        private bool m_bOnlineMode = false;
        private HelpProvider m_helpProvider = null;
        private IPCMConfigurationWizardControl m_parentConfigurationWizardControl = null;
        private Label m_setupCompleteLabel = null;
        private IPCMNavigatorStructureObject m_navigatorStructureObject = null;


        private int m_nOriginalWizardPageHeight;
        private int m_nOriginalWizardPageWidth;
        private EventHandler m_generateClickHandler;
        private EventHandler m_scanClickHandler;
        /// <summary>
        /// Written on the notice form thread in BeginNoticeForm and cleared by EndNoticeForm on the
        /// UI thread; null means no notice form.
        /// </summary>
        private NoticeForm m_scanningNoticeForm = null;
        private System.Windows.Forms.Timer m_scanTimer = new System.Windows.Forms.Timer();
        private ConPackUtilities m_conPackUtilities = null;
        /// <summary>
        /// Non-null from BeginNoticeForm until EndNoticeForm joins it; guards against a second
        /// notice form.
        /// </summary>
        private Thread m_noticeFormThread = null;
        /// <summary>
        /// Becomes true after a successful run and is never reset here, so the button stays
        /// disabled and Next is allowed on later entries.
        /// </summary>
        private bool m_bConfigured = false;
        private bool m_bNoticeFormPaused = false;
        /// <summary>
        /// Set only by a successful scan; the scan and generate handlers clear it first.
        /// </summary>
        private string m_softwareRevision = null;

        #endregion


        #region Component Designer generated code
        private Crownwood.DotNetMagic.Controls.WizardPage m_ANSICatalogNumberWizardPage;
        private System.Windows.Forms.GroupBox m_optionSelectionGroupBox;
        private System.Windows.Forms.Button m_generateOrScanButton;
        private System.Windows.Forms.Panel m_orderingCodePanel;
        private System.Windows.Forms.Label m_orderingCodeLabel;
        private System.Windows.Forms.Label m_directionsLabel;
        private Crownwood.DotNetMagic.Controls.WizardPage m_setupCompletePage;
        private System.Windows.Forms.TextBox m_orderCodeTextBox;
        private System.Windows.Forms.TextBox m_ipAddressTextBox;
        private System.Windows.Forms.TextBox m_iedVersionTextBox;
        private System.Windows.Forms.TextBox m_iedTypeTextBox;
        private System.Windows.Forms.Label m_orderCodeLabel;
        private System.Windows.Forms.Label m_ipAddressLabel;
        private System.Windows.Forms.Label m_iedVersionLabel;
        private System.Windows.Forms.Label m_iedTypeLabel;
        private System.Windows.Forms.Label m_title;


        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ANSICatalogNumberWizard2));
            this.m_ANSICatalogNumberWizardPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.m_generateOrScanButton = new System.Windows.Forms.Button();
            this.m_optionSelectionGroupBox = new System.Windows.Forms.GroupBox();
            this.m_orderingCodePanel = new System.Windows.Forms.Panel();
            this.m_orderingCodeLabel = new System.Windows.Forms.Label();
            this.m_directionsLabel = new System.Windows.Forms.Label();
            this.m_setupCompletePage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.m_orderCodeTextBox = new System.Windows.Forms.TextBox();
            this.m_ipAddressTextBox = new System.Windows.Forms.TextBox();
            this.m_iedVersionTextBox = new System.Windows.Forms.TextBox();
            this.m_iedTypeTextBox = new System.Windows.Forms.TextBox();
            this.m_orderCodeLabel = new System.Windows.Forms.Label();
            this.m_ipAddressLabel = new System.Windows.Forms.Label();
            this.m_iedVersionLabel = new System.Windows.Forms.Label();
            this.m_iedTypeLabel = new System.Windows.Forms.Label();
            this.m_title = new System.Windows.Forms.Label();
            this.m_ANSICatalogNumberWizardPage.SuspendLayout();
            this.m_setupCompletePage.SuspendLayout();
            this.SuspendLayout();
            //
            // _panelTop
            //
            this.wizardControl.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
            this.wizardControl.HeaderPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl.HeaderPanel.Dock")));
            this.wizardControl.HeaderPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl.HeaderPanel.Location")));
            this.wizardControl.HeaderPanel.Margin = ((System.Windows.Forms.Padding)(resources.GetObject("wizardControl.HeaderPanel.Margin")));
            this.wizardControl.HeaderPanel.Name = "_panelTop";
            this.wizardControl.HeaderPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl.HeaderPanel.Size")));
            this.wizardControl.HeaderPanel.TabIndex = ((int)(resources.GetObject("wizardControl.HeaderPanel.TabIndex")));
            this.wizardControl.SelectedIndex = 0;
            resources.ApplyResources(this.wizardControl, "wizardControl");
            //
            // _panelBottom
            //
            this.wizardControl.TrailerPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl.TrailerPanel.Dock")));
            this.wizardControl.TrailerPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl.TrailerPanel.Location")));
            this.wizardControl.TrailerPanel.Margin = ((System.Windows.Forms.Padding)(resources.GetObject("wizardControl.TrailerPanel.Margin")));
            this.wizardControl.TrailerPanel.Name = "_panelBottom";
            this.wizardControl.TrailerPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl.TrailerPanel.Size")));
            this.wizardControl.TrailerPanel.TabIndex = ((int)(resources.GetObject("wizardControl.TrailerPanel.TabIndex")));
            this.wizardControl.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
                                                                                                                                         this.m_ANSICatalogNumberWizardPage,
                                                                                                                                         this.m_setupCompletePage});
            //
            // m_ANSICatalogNumberWizardPage
            //
            resources.ApplyResources(this.m_ANSICatalogNumberWizardPage, "m_ANSICatalogNumberWizardPage");
            this.m_ANSICatalogNumberWizardPage.Controls.Add(this.m_generateOrScanButton);
            this.m_ANSICatalogNumberWizardPage.Controls.Add(this.m_optionSelectionGroupBox);
            this.m_ANSICatalogNumberWizardPage.Controls.Add(this.m_orderingCodePanel);
            this.m_ANSICatalogNumberWizardPage.Controls.Add(this.m_orderingCodeLabel);
            this.m_ANSICatalogNumberWizardPage.Controls.Add(this.m_directionsLabel);
            this.m_ANSICatalogNumberWizardPage.FullPage = false;
            this.m_ANSICatalogNumberWizardPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.m_ANSICatalogNumberWizardPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.m_ANSICatalogNumberWizardPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.m_ANSICatalogNumberWizardPage.Name = "m_ANSICatalogNumberWizardPage";
            this.m_ANSICatalogNumberWizardPage.SelectBackColor = System.Drawing.Color.Empty;
            this.m_ANSICatalogNumberWizardPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.m_ANSICatalogNumberWizardPage.SelectTextColor = System.Drawing.Color.Empty;
            //
            // m_generateOrScanButton
            //
            resources.ApplyResources(this.m_generateOrScanButton, "m_generateOrScanButton");
            this.m_generateOrScanButton.Name = "m_generateOrScanButton";
            this.m_generateOrScanButton.UseVisualStyleBackColor = true;
            //
            // m_optionSelectionGroupBox
            //
            resources.ApplyResources(this.m_optionSelectionGroupBox, "m_optionSelectionGroupBox");
            this.m_optionSelectionGroupBox.Name = "m_optionSelectionGroupBox";
            this.m_optionSelectionGroupBox.TabStop = false;
            //
            // m_orderingCodePanel
            //
            resources.ApplyResources(this.m_orderingCodePanel, "m_orderingCodePanel");
            this.m_orderingCodePanel.Name = "m_orderingCodePanel";
            //
            // m_orderingCodeLabel
            //
            resources.ApplyResources(this.m_orderingCodeLabel, "m_orderingCodeLabel");
            this.m_orderingCodeLabel.Name = "m_orderingCodeLabel";
            //
            // m_directionsLabel
            //
            resources.ApplyResources(this.m_directionsLabel, "m_directionsLabel");
            this.m_directionsLabel.Name = "m_directionsLabel";
            //
            // m_setupCompletePage
            //
            resources.ApplyResources(this.m_setupCompletePage, "m_setupCompletePage");
            this.m_setupCompletePage.Controls.Add(this.m_orderCodeTextBox);
            this.m_setupCompletePage.Controls.Add(this.m_ipAddressTextBox);
            this.m_setupCompletePage.Controls.Add(this.m_iedVersionTextBox);
            this.m_setupCompletePage.Controls.Add(this.m_iedTypeTextBox);
            this.m_setupCompletePage.Controls.Add(this.m_orderCodeLabel);
            this.m_setupCompletePage.Controls.Add(this.m_ipAddressLabel);
            this.m_setupCompletePage.Controls.Add(this.m_iedVersionLabel);
            this.m_setupCompletePage.Controls.Add(this.m_iedTypeLabel);
            this.m_setupCompletePage.Controls.Add(this.m_title);
            this.m_setupCompletePage.FullPage = false;
            this.m_setupCompletePage.InactiveBackColor = System.Drawing.Color.Empty;
            this.m_setupCompletePage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.m_setupCompletePage.InactiveTextColor = System.Drawing.Color.Empty;
            this.m_setupCompletePage.Name = "m_setupCompletePage";
            this.m_setupCompletePage.SelectBackColor = System.Drawing.Color.Empty;
            this.m_setupCompletePage.Selected = false;
            this.m_setupCompletePage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.m_setupCompletePage.SelectTextColor = System.Drawing.Color.Empty;
            this.m_setupCompletePage.Enter += new System.EventHandler(this.SetupCompleteEnterEventHandler);
            //
            // m_orderCodeTextBox
            //
            resources.ApplyResources(this.m_orderCodeTextBox, "m_orderCodeTextBox");
            this.m_orderCodeTextBox.Name = "m_orderCodeTextBox";
            this.m_orderCodeTextBox.ReadOnly = true;
            //
            // m_ipAddressTextBox
            //
            resources.ApplyResources(this.m_ipAddressTextBox, "m_ipAddressTextBox");
            this.m_ipAddressTextBox.Name = "m_ipAddressTextBox";
            this.m_ipAddressTextBox.ReadOnly = true;
            //
            // m_iedVersionTextBox
            //
            resources.ApplyResources(this.m_iedVersionTextBox, "m_iedVersionTextBox");
            this.m_iedVersionTextBox.Name = "m_iedVersionTextBox";
            this.m_iedVersionTextBox.ReadOnly = true;
            //
            // m_iedTypeTextBox
            //
            resources.ApplyResources(this.m_iedTypeTextBox, "m_iedTypeTextBox");
            this.m_iedTypeTextBox.Name = "m_iedTypeTextBox";
            this.m_iedTypeTextBox.ReadOnly = true;
            //
            // m_orderCodeLabel
            //
            resources.ApplyResources(this.m_orderCodeLabel, "m_orderCodeLabel");
            this.m_orderCodeLabel.Name = "m_orderCodeLabel";
            //
            // m_ipAddressLabel
            //
            resources.ApplyResources(this.m_ipAddressLabel, "m_ipAddressLabel");
            this.m_ipAddressLabel.Name = "m_ipAddressLabel";
            //
            // m_iedVersionLabel
            //
            resources.ApplyResources(this.m_iedVersionLabel, "m_iedVersionLabel");
            this.m_iedVersionLabel.Name = "m_iedVersionLabel";
            //
            // m_iedTypeLabel
            //
            resources.ApplyResources(this.m_iedTypeLabel, "m_iedTypeLabel");
            this.m_iedTypeLabel.Name = "m_iedTypeLabel";
            //
            // m_title
            //
            resources.ApplyResources(this.m_title, "m_title");
            this.m_title.Name = "m_title";
            //
            // ANSICatalogNumberWizard2
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.Name = "ANSICatalogNumberWizard2";
            this.m_ANSICatalogNumberWizardPage.ResumeLayout(false);
            this.m_ANSICatalogNumberWizardPage.PerformLayout();
            this.m_setupCompletePage.ResumeLayout(false);
            this.m_setupCompletePage.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion


    }
}
