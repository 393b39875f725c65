/*
 * Sets up the RIO configuration wizard. It binds the wizard to a navigator object and a host
 * wizard control, localizes page texts, builds the ordered page list, finds the help file and
 * prepares the order code page. The host is expected to call SetWizardControl, then
 * SetTargetObject, then GetWizardPages. SetTargetObject writes the host's title, and page building
 * reads parentWizard, nso, resourceManager and applicationTypePage, which those earlier calls set.
 * OrderCodePageInit resets the shared ConPackUtilitiesRIO.OrderNumber and OrderCodeVersion, then
 * calls ProcessXML to load the XML data and fill the combo boxes while their change handlers are
 * detached. State is shared through instance fields and static members of ConPackUtilitiesRIO.
 */
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.RIO.CustomizedOrderCodePages;
using DRAVEVIO.PCM.Utility.Exceptions;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{

    #region Class : ConfigurationWizardRIO

    /// <summary>
    /// Configuration wizard for the RIO600 device.
    /// </summary>
    public partial class ConfigurationWizardRIO : WizardDialog, DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizard, IProgressReportingDispatcher
    {
        /// <summary>
        /// Marks Delete key presses as handled so the control this handler is attached to does not
        /// act on them; every other key passes through unchanged.
        /// </summary>
        private void FilterDELkey(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
            }
        }

        #region IPCMConfigurationWizard Members

        /// <summary>
        /// Binds the wizard to a navigator object. sIED is cleared and then read from IEDType only
        /// when a parent IED object exists and has that property, so otherwise GetDefaultOrderCode
        /// receives an empty string. parentWizard is dereferenced for the title, so
        /// SetWizardControl must have run first.
        /// </summary>
        public void SetTargetObject(IPCMNavigatorStructureObject nso)
        {
            sIED = "";
            this.nso = nso;
            iedNso = GetParentIEDNso(nso);
            pcmDataLocation = nso.Kernel.PCMDataLocation;
            // The communication wizard gets the same target object so its imported pages describe
            // the same device.
            this.communicationWizard.SetTargetObject(nso);

            if ((iedNso != null) && (iedNso.Dso.HasProperty("IEDType")))
                sIED = iedNso.Dso.GetPropertyValue("IEDType").ToString();

            // The resource manager is created here, before Init, because Init's error path and
            // every later localization call read it.
            resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard.Dyn_WizardUITexts", Assembly.GetExecutingAssembly());
            if (IsFromCompositionUpdateTool())
            {
                this.parentWizard.Title = resourceManager.GetString("CompositionUpdateWizard");
            }
            else
            {
                this.parentWizard.Title = resourceManager.GetString("configurationWizard");
            }

            // DefaultOrderCode is the fallback that ProcessXML and OrderCodePageInit use when no
            // order code is supplied and the XML has no default.
            DefaultOrderCode = GetDefaultOrderCode(sIED);

            Init();

            // Created after Init and before GetWizardPages, which takes the first page of its
            // wizard control for the page list.
            applicationTypePage = new ApplicationTypeSelectionPage(nso, helpProvider1);

            // Routes the online order code read to the same handler as the generate button.
            OnlineOrderCodeRead += new ReadOrderCodeOnline(btnOrderCodeGenerate_Click);
        }

        /// <summary>
        /// Returns the page list to the host. Texts are localized first, then the page array is
        /// built and loaded into the embedded wizard control. This needs SetTargetObject to have
        /// run because it reads nso, resourceManager and applicationTypePage.
        /// </summary>
        public WizardPage[] GetWizardPages()
        {
            InitializeComponent_resources();

            InitializeWizardPageArray();
            AddWizardPagesToWizardControl();

            return wizardPages;
        }

        /// <summary>
        /// Stores the host wizard and routes its Next, Back, Finish and Cancel clicks to this
        /// class's handlers.
        /// </summary>
        public void SetWizardControl(IPCMConfigurationWizardControl wizardControl)
        {
            this.parentWizard = wizardControl;

            this.parentWizard.NextClick += new CancelEventHandler(this.wizardControl_NextClick);
            this.parentWizard.BackClick += new CancelEventHandler(this.wizardControl_BackClick);
            this.parentWizard.FinishClick += new EventHandler(this.wizardControl_FinishClick);
            this.parentWizard.CancelClick += new EventHandler(this.wizardControl_CancelClick);

            // Passing the host on lets the communication wizard's pages react to the same buttons;
            // the Finish button then starts hidden.
            communicationWizard.SetWizardControl(parentWizard);
            this.parentWizard.ShowFinishButton = Status.No;
        }

        #endregion

        #region Init,Load

        /// <summary>
        /// Derives the connectivity package root, creates the reset event in the unsignaled state
        /// and resolves the help file path for the help provider.
        /// </summary>
        private void Init()
        {
            // Bug-604473 - splitting connectivitypackagepath
            string splitstr = Path.DirectorySeparatorChar.ToString();
            char[] splitparams = splitstr.ToCharArray();

            string[] splitString = null;
            // Splitting and then rejoining all segments but the last two strips two path levels.
            // On Windows, "C:\Pkg\RIO\Bin" gives four segments, and joining the first two yields
            // "C:\Pkg". A trailing separator adds an empty final segment, so "C:\Pkg\RIO\" also
            // yields "C:\Pkg".
            splitString = connectivityPackagePath.Split(splitparams);

            if (splitString.Length > 0)
            {
                conPackRootPath = string.Join(splitstr, splitString, 0, splitString.Length - 2);
            }

            this.mre = new ManualResetEvent(false);


            string CHMFilePath = "";
            try
            {
                // When nso is null no lookup runs, and the help namespace is set to the empty path
                // it was initialized with.
                if (nso != null)
                {
                    // The help file lookup falls back in order: language with standard, language
                    // with IEC, EN with standard, then EN with IEC. Each step runs only if the
                    // previous file is missing, and the last candidate is kept even when that file
                    // does not exist either.
                    CHMFilePath = Path.Combine(
                                           Path.Combine(
                                                      Path.Combine(
                                                                 Path.Combine(connectivityPackagePath, HelpFilePath), ConPackUtilitiesRIO.GetLanguage(nso)), ConPackUtilitiesRIO.GetStandard(nso)), HelpFileName);

                    // Bug : Check for En
                    if (!File.Exists(CHMFilePath))
                    {
                        CHMFilePath = Path.Combine(
                                          Path.Combine(
                                                     Path.Combine(
                                                                Path.Combine(connectivityPackagePath, HelpFilePath), ConPackUtilitiesRIO.GetLanguage(nso)), "IEC"), HelpFileName);

                        if (!File.Exists(CHMFilePath))
                        {
                            CHMFilePath = Path.Combine(
                                         Path.Combine(
                                                    Path.Combine(
                                                               Path.Combine(connectivityPackagePath, HelpFilePath), "EN"), ConPackUtilitiesRIO.GetStandard(nso)), HelpFileName);
                        }

                        if (!File.Exists(CHMFilePath))
                        {
                            CHMFilePath = Path.Combine(
                                        Path.Combine(
                                                   Path.Combine(
                                                              Path.Combine(connectivityPackagePath, HelpFilePath), "EN"), "IEC"), HelpFileName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the path, including one from the language or standard
                // lookups, shows the localized noLocalization message. It then rethrows that text
                // wrapped around the original exception, so SetTargetObject fails too. The caption
                // casts parentWizard to the concrete PCMConfigurationWizard.
                System.Windows.Forms.MessageBox.Show(resourceManager.GetString("noLocalization"),
                     string.Format(resourceManager.GetString("wizardControl.Title"), ((DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard)this.parentWizard).Text),
                     System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                throw new Exception(resourceManager.GetString("noLocalization"), ex);
            }

            this.helpProvider1.HelpNamespace = CHMFilePath;

        }

        /// <summary>
        /// Builds wizardPages and the two offset arrays, which are indexed in step with it, one
        /// entry per page.
        /// </summary>
        private void InitializeWizardPageArray()
        {
            //if not COM600
            if (String.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                importedWizardPages = communicationWizard.GetWizardPages();
                numOfCommunicationWizardPages = importedWizardPages.Length;
            }

            // Without communication pages the list has five entries: online/offline, order code,
            // the first application type page, edition selection and finish. This layout has no
            // test communication page.
            if (numOfCommunicationWizardPages == 0)
            {
                wizardPages = new WizardPage[5];

                wizardPages[0] = onlineOfflinePage;
                wizardPages[1] = orderCodePage;

                wizardPages[2] = this.applicationTypePage.wizardControl.WizardPages[0];
                wizardPages[3] = EditionSelectionPage;
                wizardPages[4] = finishPage;

                wizardPageOfflineOffsetValues = new int[wizardPages.Length];
                wizardPageOnlineOffsetValues = new int[wizardPages.Length];

                // Only indices 2 and 3, the application type and edition pages, get an online
                // offset of 1; the offline array stays all zero.
                wizardPageOnlineOffsetValues[2] = 1;
                wizardPageOnlineOffsetValues[3] = 1;

                applicationTypePage.NSO = this.nso;
                applicationTypePage.ParentWizard = this.parentWizard;

            }
            else
            {
                // Both branches give the application type page the current object and host wizard
                // before it is shown.
                applicationTypePage.NSO = this.nso;
                applicationTypePage.ParentWizard = this.parentWizard;

                // With n communication pages the list holds 6 + n entries. For n = 2: index 0 is
                // online/offline, 1 and 2 are communication pages, 3 is order code, 4 is test
                // communication, 5 is application type, 6 is edition and 7 is finish.
                wizardPages = new Crownwood.DotNetMagic.Controls.WizardPage[6 + importedWizardPages.GetLength(0)];

                wizardPages[0] = onlineOfflinePage;

                string helpKeyword = resourceManager.GetString("RIO_DefineCommSettings_Help");

                #region : ER 8920 : Context sensitive help for iec61850_8
                // Pages whose caption begins with IEC61850 get the localized communication
                // settings keyword and open as a topic in the help file.
                for (int i = 0; i < importedWizardPages.Length; i++)
                {
                    if (importedWizardPages[i].CaptionTitle.StartsWith("IEC61850"))
                    {
                        helpProvider1.SetHelpKeyword(importedWizardPages[i], helpKeyword);
                        helpProvider1.SetHelpNavigator(importedWizardPages[i], System.Windows.Forms.HelpNavigator.Topic);
                    }
                }
                #endregion

                // Imported pages keep their own order, starting right after the online/offline
                // page.
                for (int index = 0; index < importedWizardPages.GetLength(0); index++)
                    wizardPages[index + 1] = importedWizardPages[index];

                wizardPages[importedWizardPages.GetLength(0) + 1] = orderCodePage;
                wizardPages[importedWizardPages.GetLength(0) + 2] = testCommunicationPage;

                wizardPages[importedWizardPages.GetLength(0) + 3] = this.applicationTypePage.wizardControl.WizardPages[0];
                wizardPages[importedWizardPages.GetLength(0) + 4] = EditionSelectionPage;
                wizardPages[importedWizardPages.GetLength(0) + 5] = finishPage;

                wizardPageOnlineOffsetValues = new int[this.wizardPages.Length];
                for (int index = 0; index < this.wizardPageOnlineOffsetValues.Length; index++)
                    this.wizardPageOnlineOffsetValues[index] = 0;

                wizardPageOfflineOffsetValues = new int[this.wizardPages.Length];
                for (int index = 0; index < this.wizardPageOfflineOffsetValues.Length; index++)
                    this.wizardPageOfflineOffsetValues[index] = 0;

                // Index n + 1, the order code page, is the only entry with offset 1 in both
                // arrays; for n = 2 that is index 3.
                wizardPageOfflineOffsetValues[numOfCommunicationWizardPages + 1] = 1;
                wizardPageOnlineOffsetValues[numOfCommunicationWizardPages + 1] = 1;
            }
        }

        private void AddWizardPagesToWizardControl()
        {
            // Clearing first means repeated calls replace the pages instead of appending
            // duplicates; the selection then returns to the first page.
            wizardControl.WizardPages.Clear();
            wizardControl.WizardPages.AddRange(wizardPages);

            wizardControl.SelectedIndex = 0;
        }

        private void InitializeComponent_resources()
        {
            // The title format takes the host form's text, which requires parentWizard to be the
            // concrete PCMConfigurationWizard.
            wizardControl.Title = string.Format(resourceManager.GetString("wizardControl.Title"), ((DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard)this.parentWizard).Text);

            // When the wizard runs from the composition update tool, CUT-prefixed keys replace the
            // online/offline page texts, label1 and the mode radio buttons.
            if (IsFromCompositionUpdateTool())
            {
                onlineOfflinePage.CaptionTitle = resourceManager.GetString("CUTOnlineOfflinePage.CaptionTitle");
                onlineOfflinePage.SubTitle = resourceManager.GetString("CUTOnlineOfflinePage.SubTitle");
                onlineOfflinePage.Title = resourceManager.GetString("CUTOnlineOfflinePage.Title");
            }
            else
            {
                onlineOfflinePage.CaptionTitle = resourceManager.GetString("OnlineOfflinePage.CaptionTitle");
                onlineOfflinePage.SubTitle = resourceManager.GetString("OnlineOfflinePage.SubTitle");
                onlineOfflinePage.Title = resourceManager.GetString("OnlineOfflinePage.Title");
            }
            helpProvider1.SetHelpKeyword(onlineOfflinePage, resourceManager.GetString("OnlineOfflinePage.help"));
            // label1 has three variants: COM600 always gets its own text, and other products
            // choose between the composition update text and the normal text.
            if (String.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                if (IsFromCompositionUpdateTool())
                {
                    this.label1.Text = resourceManager.GetString("CUTlabel1.Text");
                }
                else
                {
                    this.label1.Text = resourceManager.GetString("label1.Text");
                }
            }
            else
            {
                this.label1.Text = resourceManager.GetString("label1_COM600.Text");
            }
            if (IsFromCompositionUpdateTool())
            {
                configurationModeGroupBox.Text = resourceManager.GetString("CUTConfigurationModeGroupBox.Text");
                offlineRadioButton.Text = resourceManager.GetString("CUTOfflineRadioButton.Text");
                onlineRadioButton.Text = resourceManager.GetString("CUTOnlineRadioButton.Text");
            }
            else
            {
                configurationModeGroupBox.Text = resourceManager.GetString("ConfigurationModeGroupBox.Text");
                offlineRadioButton.Text = resourceManager.GetString("OfflineRadioButton.Text");
                onlineRadioButton.Text = resourceManager.GetString("OnlineRadioButton.Text");
            }
            btnGenerate.Text = resourceManager.GetString("btn_Generate.Text");

            //-----------------GENERATE
            generateConfPage.CaptionTitle = resourceManager.GetString("GenerateConfPage.CaptionTitle");
            generateConfPage.SubTitle = resourceManager.GetString("GenerateConfPage.SubTitle");

            groupBox1.Text = resourceManager.GetString("groupBox1.Text");
            radioButton2.Text = resourceManager.GetString("radioButton2.Text");
            radioButton1.Text = resourceManager.GetString("radioButton1.Text");

            generateButton.Text = resourceManager.GetString("GenerateButton.Text");
            generateLabel.Text = resourceManager.GetString("GenerateLabel.Text");

            //----------------FINISH
            finishPage.CaptionTitle = resourceManager.GetString("FinishPage.CaptionTitle");
            finishPage.SubTitle = resourceManager.GetString("FinishPage.SubTitle");
            helpProvider1.SetHelpKeyword(finishPage, resourceManager.GetString("FinishPage.help"));

            label2.Text = resourceManager.GetString("label2.Text");

            testCommunicationPage.CaptionTitle = resourceManager.GetString("TestCommunicationPage.CaptionTitle");
            testCommunicationPage.SubTitle = resourceManager.GetString("TestCommunicationPage.SubTitle");
            testCommLabel.Text = resourceManager.GetString("testCommLabel.Text");
            testCommButton.Text = resourceManager.GetString("testCommButton.Text");

            grpOrdNumFields.Text = resourceManager.GetString("grpOrdNumFields.Text");
            lblPowerSupply1.Text = resourceManager.GetString("lblPowerSupply1.Text");
            lblPowerSupply2.Text = resourceManager.GetString("lblPowerSupply2.Text");
            lblPosition1.Text = resourceManager.GetString("lblPosition1.Text");
            lblPosition2.Text = resourceManager.GetString("lblPosition2.Text");
            lblPosition3.Text = resourceManager.GetString("lblPosition3.Text");
            lblPosition4.Text = resourceManager.GetString("lblPosition4.Text");
            lblPosition5.Text = resourceManager.GetString("lblPosition5.Text");
            lblPosition6.Text = resourceManager.GetString("lblPosition6.Text");
            lblPosition7.Text = resourceManager.GetString("lblPosition7.Text");
            lblPosition8.Text = resourceManager.GetString("lblPosition8.Text");
            lblPosition9.Text = resourceManager.GetString("lblPosition9.Text");
            lblPosition10.Text = resourceManager.GetString("lblPosition10.Text");
            // The communication module label reads the lblLECMVersion key, not a key that matches
            // its own name.
            lblComMod.Text = resourceManager.GetString("lblLECMVersion.Text");

            lblIedType.Text = resourceManager.GetString("lbl_IED_Type.Text");
            lblIedVersion.Text = resourceManager.GetString("lbl_IED_Version.Text");
            lblIpAddress.Text = resourceManager.GetString("lbl_IP_Address.Text");
            lblOrderNumber.Text = resourceManager.GetString("lbl_OrderNumber.Text");
            lblModuleType.Text = resourceManager.GetString("lbl_ModuleType.Text");
            lblHWVersion.Text = resourceManager.GetString("lbl_HWType.Text");
            lblSWVersion.Text = resourceManager.GetString("lbl_SWVersion.Text");
            // The configured channel label gets a literal "0" appended to its localized text.
            lblConfiguredChannel.Text = resourceManager.GetString("lblConfiguredChannel.Text") + "0";
        }

        private void InitializeOrderCodeCtrlLocations()
        {

        }
        /// <summary>
        /// Read and process order code xmls
        /// </summary>
        /// <param name="t_default_order_code"></param>
        /// <param name="uiThreadContext"></param>
        private void ProcessXML (string t_default_order_code,SynchronizationContext uiThreadContext)
        {
            // Loads the order code XML for the current object and fills the order code controls.
            // Product types, the product type code document and the versions must be loaded before
            // defaults are read. The option initializers must run before the controls are
            // populated.
            string iedName = ConPackUtilitiesRIO.OrderNumber.Init_ProductTypes(this.nso);
            ConPackUtilitiesRIO.OrderNumber.Xml_LoadProductTypeCodesDoc(nso);
            ConPackUtilitiesRIO.OrderNumber.Xml_ReadOrderCode_Versions();

            // An empty code falls back first to the XML default, which also becomes the new
            // DefaultOrderCode, and then to the existing DefaultOrderCode. Reassigning the
            // parameter does not change the caller's variable.
            if (t_default_order_code == "")
            {
                t_default_order_code = ConPackUtilitiesRIO.OrderNumber.Xml_ReadDefault_OrderCode();
                if (t_default_order_code != "")
                {
                    DefaultOrderCode = t_default_order_code;
                }
                else
                    t_default_order_code = DefaultOrderCode;

            }

            // The version is the ninth character, at index 8. A code at least ORDER_CODE_LENGTH
            // long supplies it directly; for a shorter non-empty code the XML default supplies the
            // version instead.
            if (t_default_order_code.Length >= ConPackUtilitiesRIO.ORDER_CODE_LENGTH)
            {
                OrderCodeVersion = t_default_order_code[8].ToString();
            }
            else
            {
                string t_tDefaultOrderCode = ConPackUtilitiesRIO.OrderNumber.Xml_ReadDefault_OrderCode();
                OrderCodeVersion = t_tDefaultOrderCode[8].ToString();
            }
            // Writing the version to the static ConPackUtilitiesRIO.OrderCodeVersion makes it
            // visible to the order code routines that run next.
            ConPackUtilitiesRIO.OrderCodeVersion = OrderCodeVersion;

            // Product type codes are read only when the name returned by Init_ProductTypes equals
            // DefaultIedName.
            if (iedName == DefaultIedName)
            {
                ConPackUtilitiesRIO.OrderNumber.Xml_ReadProductTypeCodes(nso);
            }

            ConPackUtilitiesRIO.OrderNumber.InitOptions();
            // The code is passed by reference, so the hardware and software option step can change
            // the code that PopulateOrderCodeControls then uses.
            ConPackUtilitiesRIO.OrderNumber.InitHardwareSoftwareOption(ref t_default_order_code);
            ConPackUtilitiesRIO.OrderNumber.InitPlusCodes();
            UpdateIEDBasicInformation();
            // Handlers are detached while the combos are filled, so programmatic selection changes
            // do not fire them, and attached again right after.
            RemoveModuleTypeSICEvents();
            PopulateOrderCodeControls(ref t_default_order_code, uiThreadContext);
            AddModuleTypeSICEvents();
            AddHwSwComboBoxSICEvents(uiThreadContext);
        }

        /// <summary>
        /// Adding Module Type Stereotype Instance Change event handlers back after the order code controls are populated
        /// </summary>
        private void AddModuleTypeSICEvents()
        {
            // Each call adds one more copy of every handler, so it should follow
            // RemoveModuleTypeSICEvents to keep one subscription per combo.
            try
            {
                //Power Supply
                cmbPowerSupply2.SelectedIndexChanged += new System.EventHandler(cmbPowerSupply2_SelectedIndexChanged);
                cmbPowerSupply1.SelectedIndexChanged += new System.EventHandler(cmbPowerSupply1_SelectedIndexChanged);

                //10 extension pos
                cmbComMod.SelectedIndexChanged += new System.EventHandler(cmbComMod_SelectedIndexChanged);
                cmbPosition1.SelectedIndexChanged += new System.EventHandler(cmbPosition1_SelectedIndexChanged);
                cmbPosition2.SelectedIndexChanged += new System.EventHandler(cmbPosition2_SelectedIndexChanged);
                cmbPosition3.SelectedIndexChanged += new System.EventHandler(cmbPosition3_SelectedIndexChanged);
                cmbPosition4.SelectedIndexChanged += new System.EventHandler(cmbPosition4_SelectedIndexChanged);
                cmbPosition5.SelectedIndexChanged += new System.EventHandler(cmbPosition5_SelectedIndexChanged);
                cmbPosition6.SelectedIndexChanged += new System.EventHandler(cmbPosition6_SelectedIndexChanged);
                cmbPosition7.SelectedIndexChanged += new System.EventHandler(cmbPosition7_SelectedIndexChanged);
                cmbPosition8.SelectedIndexChanged += new System.EventHandler(cmbPosition8_SelectedIndexChanged);
                cmbPosition9.SelectedIndexChanged += new System.EventHandler(cmbPosition9_SelectedIndexChanged);
                cmbPosition10.SelectedIndexChanged += new System.EventHandler(cmbPosition10_SelectedIndexChanged);

            }
            catch (Exception ex)
            {
                // Failures are reported as two error messages, the exception text and a localized
                // notice, and do not propagate, so page setup continues with whatever handlers
                // were attached.
                new PCMToolMessage("AddModuleTypeSICEvents:" + ex.Message.ToString(), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                new PCMToolMessage(resourceManager.GetString("UnableToSubscribePositionSelectedIndexEvents"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }

        }
        /// <summary>
        /// Removing Module Type Stereotype Instance Change event handlers, so that order code can be generated without name type version 
        /// </summary>
        private void RemoveModuleTypeSICEvents()
        {
            // A new delegate for the same method on this instance compares equal to the attached
            // one, so -= detaches it. Removing a handler that is not attached does nothing.
            try
            {
                //Power Supply
                cmbPowerSupply2.SelectedIndexChanged -= new System.EventHandler(cmbPowerSupply2_SelectedIndexChanged);
                cmbPowerSupply1.SelectedIndexChanged -= new System.EventHandler(cmbPowerSupply1_SelectedIndexChanged);

                //10 extension pos
                cmbComMod.SelectedIndexChanged -= new System.EventHandler(cmbComMod_SelectedIndexChanged);
                cmbPosition1.SelectedIndexChanged -= new System.EventHandler(cmbPosition1_SelectedIndexChanged);
                cmbPosition2.SelectedIndexChanged -= new System.EventHandler(cmbPosition2_SelectedIndexChanged);
                cmbPosition3.SelectedIndexChanged -= new System.EventHandler(cmbPosition3_SelectedIndexChanged);
                cmbPosition4.SelectedIndexChanged -= new System.EventHandler(cmbPosition4_SelectedIndexChanged);
                cmbPosition5.SelectedIndexChanged -= new System.EventHandler(cmbPosition5_SelectedIndexChanged);
                cmbPosition6.SelectedIndexChanged -= new System.EventHandler(cmbPosition6_SelectedIndexChanged);
                cmbPosition7.SelectedIndexChanged -= new System.EventHandler(cmbPosition7_SelectedIndexChanged);
                cmbPosition8.SelectedIndexChanged -= new System.EventHandler(cmbPosition8_SelectedIndexChanged);
                cmbPosition9.SelectedIndexChanged -= new System.EventHandler(cmbPosition9_SelectedIndexChanged);
                cmbPosition10.SelectedIndexChanged -= new System.EventHandler(cmbPosition10_SelectedIndexChanged);

            }
            catch (Exception ex)
            {
                // Uses the same localized notice as the attach path.
                new PCMToolMessage("RemoveModuleTypeSICEvents:" + ex.Message.ToString(), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                new PCMToolMessage(resourceManager.GetString("UnableToSubscribePositionSelectedIndexEvents"), DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }

        }

        /// <summary>
        /// Resets and refills the order code page for the given code, which may be empty or full
        /// length. clearControls matters only on the online path. uiThreadContext must belong to
        /// the UI thread, because Send runs the callback there and blocks until it finishes.
        /// </summary>
        private void OrderCodePageInit(string tDefaultOrderCode,bool clearControls, SynchronizationContext uiThreadContext)
        {
            // The software module handler is detached both on the calling thread and, through
            // Send, on the UI thread. It is reattached at the end.
            cmbSWComMod.SelectedIndexChanged -= new System.EventHandler(cmbSWComMod_SelectedIndexChanged);
            uiThreadContext.Send(new SendOrPostCallback(state =>
            {
                cmbSWComMod.SelectedIndexChanged -= new System.EventHandler(cmbSWComMod_SelectedIndexChanged);

            }), null);
            // Replaces the shared OrderNumber so state from a previous object or a reset does not
            // carry over.
            ConPackUtilitiesRIO.OrderNumber = new OrderNumber();// need to create new object because not able to use same object after reset
            // Only a code of exactly ORDER_CODE_LENGTH sets the version before the XML is read.
            if (tDefaultOrderCode.Length == ConPackUtilitiesRIO.ORDER_CODE_LENGTH)
            {
                OrderCodeVersion = tDefaultOrderCode[8].ToString();
                ConPackUtilitiesRIO.OrderCodeVersion = OrderCodeVersion; //overriding obsolete orderCodeVersion if it belong to different node.
            }

            ProcessXML(tDefaultOrderCode, uiThreadContext);
            // ProcessXML reassigned only its own copy, so an empty code is still empty here. It is
            // replaced by DefaultOrderCode, which ProcessXML may have just refreshed from the XML,
            // and that code's index 8 becomes the version.
            if (tDefaultOrderCode == "")
            {
                tDefaultOrderCode = DefaultOrderCode;
                OrderCodeVersion = tDefaultOrderCode[8].ToString();
                ConPackUtilitiesRIO.OrderCodeVersion = OrderCodeVersion; //overriding obsolete orderCodeVersion if it belong to different node.
            }
            // Offline with a full code, the fields are disabled while the number is parsed and
            // pushed into the combos, then enabled for editing.
            if (tDefaultOrderCode.Length == ConPackUtilitiesRIO.ORDER_CODE_LENGTH && onlinePathSelected==false)
            {
                DisableOrderNumberFields();
                ConPackUtilitiesRIO.OrderNumber.Set(tDefaultOrderCode);
                SetOrderNumberToComboBoxes();
                EnableOrderNumberFields();
            }
            
            // Online, a full code is shown but the fields stay disabled. With clearControls set,
            // or a code of any other length, the combos are emptied instead.
            if (onlinePathSelected == true)
            {
                base.SuspendLayout();
                if (tDefaultOrderCode.Length == ConPackUtilitiesRIO.ORDER_CODE_LENGTH && clearControls==false)
                {
                    ConPackUtilitiesRIO.OrderNumber.Set(tDefaultOrderCode);
                    SetOrderNumberToComboBoxes();
                    DisableOrderNumberFields();
                }
                else
                {
                    DisableOrderNumberFields();                   
                    ClearOrderNumberCombos(uiThreadContext);
                    base.ResumeLayout();
                }
            }

            // Codes with version D need the extra sensor module compatibility handling.
            if (this.OrderCodeVersion.Equals("D"))
            {
                HandleSensorModlsVerCompatibility();
            }
            // Reattached last so that none of the refilling above triggers it.
            cmbSWComMod.SelectedIndexChanged += new System.EventHandler(cmbSWComMod_SelectedIndexChanged);

        }


        #endregion
    }
    #endregion
}
