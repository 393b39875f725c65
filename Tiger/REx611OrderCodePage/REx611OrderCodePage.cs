/*
 * Builds a wizard page on which an order code is put together digit by digit, each digit having a
 * text box, a combo box of allowed values and a description label. The constructor localizes the
 * labels and fixes the tab order. It then reads the digit options from an XML file named after the
 * product type, found next to the IED object type's assembly, and stores them in the per-digit
 * entries. Combo selections, text changes and the scan/generate button are not acted on here; they
 * are re-raised as public events for the owner. The node must be set before the XML is read, and
 * OnlineFlag switches the button caption.
 */
using System;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using System.Text;
using System.Reflection;
using System.Xml;
using System.Resources;
using System.Collections;
using System.IO;

using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.FI.REx611OrderCodePage
{
    /// <summary>
    /// Sets the items of the Wizard.
    /// </summary>
    public partial class REx611OrderCodePage : global::Crownwood.DotNetMagic.Forms.WizardDialog
    {
        /// <summary>
        /// Reads the page's embedded string table; InitializeTabSettings uses it, so the
        /// constructor creates it before that call.
        /// </summary>
        private ResourceManager _resourceManager;
        #region Business Logic

        /// <summary>
        /// Re-raised from the combo boxes' SelectedIndexChanged. The names follow the digit, not
        /// the control: comboBoxCase raises cmbMounting, comboBoxConfiguration raises
        /// cmbFunctionalApp, comboBoxAIMIo raises cmbAIO and comboBoxCommModule raises
        /// cmbCommEthernet. comboBoxProduct raises none of them.
        /// </summary>
        public event ComboBoxDelegate cmbMounting_SelectedIndexChanged;
        public event ComboBoxDelegate cmbStandard_SelectedIndexChanged;
        public event ComboBoxDelegate cmbFunctionalApp_SelectedIndexChanged;
        public event ComboBoxDelegate cmbAIO_SelectedIndexChanged;
        public event ComboBoxDelegate cmbCommEthernet_SelectedIndexChanged;
        public event ComboBoxDelegate cmbCommProtocol_SelectedIndexChanged;
        public event ComboBoxDelegate cmbLanguage_SelectedIndexChanged;
        public event ComboBoxDelegate cmbOption_1_SelectedIndexChanged;
        public event ComboBoxDelegate cmbOption_2_SelectedIndexChanged;
        public event ComboBoxDelegate cmbPowerSupply_SelectedIndexChanged;
        public event ComboBoxDelegate cmbReserved_SelectedIndexChanged;
        public event ComboBoxDelegate cmbVersion_SelectedIndexChanged;
        /// <summary>
        /// Re-raised from the text boxes' TextChanged; txtProduct has no such event.
        /// </summary>
        public event TextBoxDelegate txtMounting_TextChanged;
        public event TextBoxDelegate txtStandard_TextChanged;
        public event TextBoxDelegate txtFunctionalApp_TextChanged;
        public event TextBoxDelegate txtAIO_TextChanged;
        public event TextBoxDelegate txtCommEthernet_TextChanged;
        public event TextBoxDelegate txtCommProtocol_TextChanged;
        public event TextBoxDelegate txtLanguage_TextChanged;
        public event TextBoxDelegate txtOption_1_TextChanged;
        public event TextBoxDelegate txtOption_2_TextChanged;
        public event TextBoxDelegate txtPowerSupply_TextChanged;
        public event TextBoxDelegate txtReserved_TextChanged;
        public event TextBoxDelegate txtVersion_TextChanged;
        public event SetSCLTechnicalKeyDelegate SetTechnicalKey;
        public event ReadOrderCodeDelegate ReadOrderCode;
        /// <summary>
        /// Raised when the scan/generate button is clicked.
        /// </summary>
        public event OrderCodeGenerateDelegate GenerateOrderCodeFor611;

        /// <summary>
        /// Node the page works on; DigitialInitialize and XMLDocumentParse read it, so it must be
        /// assigned before they run.
        /// </summary>
        private IPCMNavigatorStructureObject nso;
        private IPCMConfigurationWizardControl parentWizard;
        public delegate void ComboBoxDelegate(object sender, EventArgs e);
        public delegate void TextBoxDelegate(object sender, EventArgs e);
        public delegate void OrderCodeGenerateDelegate(object sender, EventArgs e);
        public delegate bool SetSCLTechnicalKeyDelegate(IPCMNavigatorStructureObject nso);
        /// <summary>
        /// Handler signature returning a success flag and handing back an order code, a product
        /// type code and two version strings through out parameters.
        /// </summary>
        public delegate bool ReadOrderCodeDelegate(
            IPCMNavigatorStructureObject nso, out string t_OrderCode, out string t_ProductTypeCode
            , out string t_IED_version, out string t_ProductVersion);
        /// <summary>
        /// Last value given to OnlineFlag; it only drives the button caption.
        /// </summary>
        private bool onlineFlag = false;
        /// <summary>
        /// One entry per order-code digit, in the order DigitialInitialize adds them.
        /// XMLDocumentParse fills entries by position, so this order must match the order of the
        /// Digit nodes in the XML after the three product digits.
        /// </summary>
        private List<OrderCodeDigital> orderCodeDigitals = new List<OrderCodeDigital>();

        #endregion

        /// <summary>
        /// First product type of the node's descriptor; it names both the XML file and the
        /// .resources file read in XMLDocumentParse.
        /// </summary>
        private string _strProductType = string.Empty;
        /// <summary>
        /// Designer constructor
        /// </summary>
        /// <param name="nso">Navigation structure object or PCM IED object instance.</param>
        /// <param name="m_helpProvider"></param>
        public REx611OrderCodePage(IPCMNavigatorStructureObject nso, HelpProvider m_helpProvider)
        {
            // The steps must run in this order: the resource manager before InitializeTabSettings,
            // which reads it, and NSO before DigitialInitialize, which reads the node. Failures
            // inside those two steps are caught there, so construction goes on, possibly with no
            // digit options stored.
            _resourceManager = new ResourceManager("DRAVEVIO.FI.REx611OrderCodePage.OrderCodePageResources", Assembly.GetExecutingAssembly());
            InitializeComponent();
            NSO = nso;

            InitializeTabSettings();
            DigitialInitialize();
            // show the wizard content (in Page 1)
            ((Control)(WizardControl.WizardPages[0])).Show();
            // Pressing help on the page opens the topic with this keyword through the caller's
            // HelpProvider.
            m_helpProvider.SetHelpKeyword(wizardPageOrderCodeSelection, "DRAVEVIO.FI.ConfigurationWizard.SpecifyingHardwareConfiguration.html");
            m_helpProvider.SetHelpNavigator(wizardPageOrderCodeSelection, HelpNavigator.Topic);
            m_helpProvider.SetShowHelp(wizardPageOrderCodeSelection, true);
        }

        #region Business Logic

        /// <summary>
        /// NSO
        /// </summary>
        public IPCMNavigatorStructureObject NSO
        {
            get { return this.nso; }
            set { this.nso = value; }
        }

        public IPCMConfigurationWizardControl ParentWizard
        {
            get { return parentWizard; }
            set { parentWizard = value; }
        }

        /// <summary>
        /// Write-only; each assignment also updates the button caption, so the caption keeps its
        /// designer text until the owner first sets this.
        /// </summary>
        public bool OnlineFlag
        {
            set 
            { 
                this.onlineFlag = value;

                OnlineStatusUpdate(this.onlineFlag);
            }
        }

        /// <summary>
        /// Attached to the KeyDown of every text box and combo box; marking Delete as handled keeps
        /// the control from acting on that key, while other keys pass through unchanged.
        /// </summary>
        private void FilterDELkey(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete) e.Handled = true;
        }

        /// <summary>
        /// true gives the scan caption and false the generate caption; both strings come from the
        /// page's strongly typed resource class.
        /// </summary>
        private void OnlineStatusUpdate(bool isOnline)
        {
            if (isOnline)
            {
                this.buttonScanGenerate.Text = OrderCodePageResources.scan_generate_button_scan;
            }
            else
            {
                this.buttonScanGenerate.Text = OrderCodePageResources.scan_generate_button_generate;
            }
        }

        private void DigitialInitialize()
        {
            try
            {
                // Index 0 is the product digit; indices 1 to 12 follow in the order of the
                // remaining Digit nodes in the XML.
                orderCodeDigitals.Clear();
                // Initial all digital info
                orderCodeDigitals.Add(new OrderCodeDigital(this.txtProduct, this.comboBoxProduct, this.labelProductDescription));
                // The mounting text box is paired with the case combo box and its label.
                orderCodeDigitals.Add(new OrderCodeDigital(this.txtMounting, this.comboBoxCase, this.labelCaseDescription));
                orderCodeDigitals.Add(new OrderCodeDigital(this.txtStandard, this.comboBoxStandard, this.labelStandardDescription));
                orderCodeDigitals.Add(new OrderCodeDigital(this.txtFunctionalApp, this.comboBoxConfiguration, this.labelConfigurationDescription));
                orderCodeDigitals.Add(new OrderCodeDigital(this.txtAIO, this.comboBoxAIMIo, this.labelAIMIoDescription));
                orderCodeDigitals.Add(new OrderCodeDigital(this.txtCommEthernet, this.comboBoxCommModule, this.labelCommModuleDescription));
                orderCodeDigitals.Add(new OrderCodeDigital(this.txtCommProtocol, this.comboBoxComProtocol, this.labelComProtocolDescription));
                orderCodeDigitals.Add(new OrderCodeDigital(this.txtLanguage, this.comboBoxLanguage, this.labelLanguageDescription));
                orderCodeDigitals.Add(new OrderCodeDigital(this.txtOption_1, this.comboBoxOption1, this.labelOption1Description));
                orderCodeDigitals.Add(new OrderCodeDigital(this.txtOption_2, this.comboBoxOption2, this.labelOption2Description));
                orderCodeDigitals.Add(new OrderCodeDigital(this.txtPowerSupply, this.comboBoxPowerSupply, this.labelPowerSupplyDescription));
                orderCodeDigitals.Add(new OrderCodeDigital(this.txtReserved, this.comboBoxReserved, this.labelReservedDescription));
                orderCodeDigitals.Add(new OrderCodeDigital(this.txtVersion, this.comboBoxVersion, this.labelVersionDescription));

                // Read order code digital from xml file.
                //get product type
                IPropertyDescriptorBroker descriptorBroker = (IPropertyDescriptorBroker)this.NSO.PCMObjectType;
                IPropertyDescriptor descriptor = descriptorBroker.GetDescriptor();
                string[] products = descriptor.ProductTypes;
                // Only the first product type is used; an empty array throws here, and like every
                // failure in this method it ends in the catch with no options loaded.
                this._strProductType = products[0];

                string strOrderCodeFileName;
                // The connectivity package root is the folder holding the IED object type
                // assembly, or two folders above it when it sits in PCMFrame\<bin>, e.g. an
                // assembly in P\PCMFrame\b\x.dll gives P. If no parent IED node exists,
                // GetParentIEDNso returns null and this line throws into the catch.
                string strAssemblyLocation = this.NSO.Kernel.GetObjectTypeDescriptorInstance(this.GetParentIEDNso(this.NSO).PCMObjectType.Name).GetType().Assembly.Location;
                string connectivity_package_path = Directory.GetParent(strAssemblyLocation).FullName;
                if (string.Compare(Directory.GetParent(connectivity_package_path).Name, "PCMFrame", StringComparison.InvariantCultureIgnoreCase) == 0)
                    connectivity_package_path = Directory.GetParent(connectivity_package_path).Parent.FullName;
                // For a product type X this reads <root>\X.xml, and XMLDocumentParse looks for the
                // localized descriptions in <root>\X_<language>.resources.
                strOrderCodeFileName = Path.Combine(connectivity_package_path, _strProductType + ".xml");
                XMLDocumentParse(strOrderCodeFileName, connectivity_package_path);
            }
            catch (Exception ex)
            {
                // The exception object is only constructed, not thrown, so the constructor returns
                // normally.
                new PCMToolException(ex.Message, Category.ErrorMessagePCMTool);
            }
        }

        /// <summary>
        /// Joins the first six characters of strObjectName, split by a space, with the node's
        /// ConPackRevision property, e.g. "ABCDEF" with revision 2 gives "ABC DEF_2". Characters
        /// after the sixth are dropped, and a name shorter than six characters makes Substring
        /// throw.
        /// </summary>
        private string ProductFile(string strObjectName)
        {
            strObjectName = strObjectName.Substring(0, 3) + " "
                            + strObjectName.Substring(3, 3) + "_"
                            + this.nso.Dso.GetPropertyValue("ConPackRevision").ToString();
            return strObjectName;
        }

        /// <summary>
        /// Get the IED node that the selected node belongs to
        /// </summary>
        /// <param name="selectedNso">the selected node.</param>
        /// <returns>the IED node, or null if there is none</returns>
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            // Starts at the selected node itself, so an IED node is returned as it is.
            IPCMNavigatorStructureObject iedNso = selectedNso;
            try
            {
                while (iedNso.Dso.DataStructureObjectType != DataStructureObjectType.IED)
                {
                    iedNso = iedNso.GetParent();
                    // Reaching the top of the chain or a Project node before any IED ends the walk
                    // with null; an exception during the walk, such as a node without Dso, also
                    // gives null.
                    if (iedNso == null || iedNso.Dso.DataStructureObjectType == DataStructureObjectType.Project)
                    {
                        iedNso = null;
                        break;
                    }
                }
            }
            catch
            {
                iedNso = null;
            }
            return iedNso;
        }

        /// <summary>
        /// The first three Digit nodes are merged into one product option: their child Ids are
        /// concatenated and the description comes from the second Digit. Each later Digit becomes
        /// the option list of the next entry. E.g. three Digits with single children A, B, C and a
        /// fourth with children D and E give entry 0 the options [ABC] and entry 1 [D, E].
        /// </summary>
        private void XMLDocumentParse(string xmlDocumentPath, string ConnectivityPackagePath)
        {
            string strDigital = string.Empty;
            string strDigitalDescription = string.Empty;
            // Set after the third Digit; from then on every Digit is written to orderCodeDigitals.
            bool bProductDigitDone = false;
            // Position in orderCodeDigitals where the next Digit's options go.
            int digitalIndex = 0;
            try
            {
                //Load ordercode xml file
                XmlDocument xmlDocument = new XmlDocument();
                // A load failure, such as a missing file, goes to the catch and leaves every entry
                // without options. A missing resource file only gives an empty table, so
                // descriptions fall back to the Description text as written.
                xmlDocument.Load(xmlDocumentPath);

                //Load resource file
                Hashtable resource = this.GetResourceHashTable(Path.Combine(ConnectivityPackagePath,
                    _strProductType + "_" + DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetLanguage(nso) + ".resources"));
                //Get each Digit value from xml
                string xmlPath = "//ProductTypeCode/OrderCodes/Digit";
                XmlNodeList xmlNodeList = xmlDocument.SelectNodes(xmlPath);
                for (int i = 0; i < xmlNodeList.Count; i++)
                {
                    List<string> lisDigitalOptions = new List<string>();
                    List<string> lisDigitalDescriptionOptions = new List<string>();

                    foreach (XmlNode xmlChildNode in xmlNodeList[i].ChildNodes)
                    {
                        #region Update order code digital

                        // XML comments show up as child nodes named #comment and are skipped; any
                        // other child without Id or Description attributes throws, ending the
                        // parse with the digits stored so far.
                        if (xmlChildNode.Name != "#comment")
                        {
                            // The first three digits together form the product digit
                            if (i <= 2 && !bProductDigitDone)
                            {
                                // A Digit among the first three with several children adds all
                                // their Ids, in document order.
                                strDigital += xmlChildNode.Attributes["Id"].Value;
                                if (i == 1)
                                {
                                    // Only the second Digit supplies the product description; with
                                    // several children the last one wins. A key found in the
                                    // resource table is replaced by its localized text.
                                    string strProductDescription = xmlChildNode.Attributes["Description"].Value;
                                    strDigitalDescription = resource.Contains(strProductDescription) ? resource[strProductDescription].ToString() : strProductDescription;
                                }
                            }
                            else
                            {
                                // Each child is one selectable value; its description list stays
                                // index-aligned with the Id list.
                                lisDigitalOptions.Add(xmlChildNode.Attributes["Id"].Value);
                                string strOptionDescription = xmlChildNode.Attributes["Description"].Value;
                                if (resource.Contains(strOptionDescription))
                                {
                                    lisDigitalDescriptionOptions.Add(resource[strOptionDescription].ToString());
                                }
                                else
                                {
                                    lisDigitalDescriptionOptions.Add(strOptionDescription);
                                }
                            }
                        }
                        #endregion
                    }
                    // After the third Digit the combined Id and its description become the single
                    // option of entry 0; the lists built for these three Digits are empty before
                    // this, since their children went into strDigital.
                    if (i == 2 && !bProductDigitDone)
                    {
                        digitalIndex = 0;
                        bProductDigitDone = true;
                        lisDigitalOptions.Add(strDigital);
                        lisDigitalDescriptionOptions.Add(strDigitalDescription);
                    }
                    // There are thirteen entries: a sixteenth Digit makes the indexer throw, and
                    // the catch keeps what the first fifteen stored. With fewer than three Digits
                    // nothing is stored at all.
                    if (bProductDigitDone)
                    {
                        orderCodeDigitals[digitalIndex].DigitalOptions = lisDigitalOptions;
                        orderCodeDigitals[digitalIndex].DigitalDescriptionOptions = lisDigitalDescriptionOptions;
                        digitalIndex++;
                    }
                } 
            }
            catch (Exception ex)
            {
                new PCMToolException(ex.Message, Category.ErrorMessagePCMTool);
            }
            return;
        }

        /// <summary>
        /// Get the resource hashtable for localization
        /// </summary>
        /// <param name="resourceFilePath">the target resource path.</param>
        /// <returns>return the parsed result</returns>
        private Hashtable GetResourceHashTable(string resourceFilePath)
        {
            IResourceReader reader = null; ;
            Hashtable ht = new Hashtable();
            // Any read failure is swallowed. If the reader could not be created, an empty table is returned;
            // if enumeration fails midway, a partial table is returned. Duplicate keys make Add
            // throw, which also ends with a partial table.
            try
            {
                reader = new ResourceReader(resourceFilePath);
                IDictionaryEnumerator idicEnum = reader.GetEnumerator();
                ht = new Hashtable();
                while (idicEnum.MoveNext())
                {
                    // Keys are resource names, matched in XMLDocumentParse against Description
                    // attributes; values are the localized texts.
                    ht.Add(idicEnum.Key, idicEnum.Value);
                }
            }
            catch
            { }
            finally
            {
                // Closing in finally releases the file whether or not enumeration succeeded.
                if (reader != null)
                    reader.Close();
            }
            return ht;
        }

        /// <summary>
        /// Initial TabSettings
        /// </summary>
        private void InitializeTabSettings()
        {
            // All text boxes come first in the tab order (0 to 12, product to version), then the
            // combo boxes in the same digit order (13 to 25), then the button at 26. Some Leave
            // handlers below send focus elsewhere.
            try
            {
                this.txtProduct.TabIndex = 0;
                this.txtMounting.TabIndex = 1;
                this.txtStandard.TabIndex = 2;
                this.txtFunctionalApp.TabIndex = 3;
                this.txtAIO.TabIndex = 4;
                this.txtCommEthernet.TabIndex = 5;
                this.txtCommProtocol.TabIndex = 6;
                this.txtLanguage.TabIndex = 7;
                this.txtOption_1.TabIndex = 8;
                this.txtOption_2.TabIndex = 9;
                this.txtPowerSupply.TabIndex = 10;
                this.txtReserved.TabIndex = 11;
                this.txtVersion.TabIndex = 12;
                this.comboBoxProduct.TabIndex = 13;
                this.comboBoxCase.TabIndex = 14;
                this.comboBoxStandard.TabIndex = 15;
                this.comboBoxConfiguration.TabIndex = 16;
                this.comboBoxAIMIo.TabIndex = 17;
                this.comboBoxCommModule.TabIndex = 18;
                this.comboBoxComProtocol.TabIndex = 19;
                this.comboBoxLanguage.TabIndex = 20;
                this.comboBoxOption1.TabIndex = 21;
                this.comboBoxOption2.TabIndex = 22;
                this.comboBoxPowerSupply.TabIndex = 23;
                this.comboBoxReserved.TabIndex = 24;
                this.comboBoxVersion.TabIndex = 25;
                this.buttonScanGenerate.TabIndex = 26;
                // Captions come from the page's embedded resources; an exception here skips the
                // remaining captions, which keep their designer text.
                labelOrdeCode.Text = _resourceManager.GetString("labelOrdeCode");
                groupBoxOrderCodeSelection.Text = _resourceManager.GetString("groupBoxOrderCodeSelection");
                labelProduct.Text = _resourceManager.GetString("labelProduct");
                labelCase.Text = _resourceManager.GetString("labelCase");
                labelStandard.Text = _resourceManager.GetString("labelStandard");
                labelConfiguration.Text = _resourceManager.GetString("labelConfiguration");
                labelAIMIo.Text = _resourceManager.GetString("labelAIMIo");
                labelCommModule.Text = _resourceManager.GetString("labelCommModule");
                labelComProtocol.Text = _resourceManager.GetString("labelComProtocol");
                labelLanguage.Text = _resourceManager.GetString("labelLanguage");
                labelOption1.Text = _resourceManager.GetString("labelOption1");
                labelOption2.Text = _resourceManager.GetString("labelOption2");
                labelPowerSupply.Text = _resourceManager.GetString("labelPowerSupply");
                labelReserved.Text = _resourceManager.GetString("labelReserved");
                lblVersion.Text = _resourceManager.GetString("lblVersion");
            }
            catch (Exception ex)
            {
                new PCMToolException(ex.Message, Category.ErrorMessagePCMTool);
            }
        }

        private void buttonScanGenerate_Click(object sender, EventArgs e)
        {
            try
            {
                // The owner's handler does the scan or generate; any exception from it is caught
                // and wrapped in a PCMToolException that is not thrown, so the click handler
                // returns normally.
                if (GenerateOrderCodeFor611 != null) GenerateOrderCodeFor611(sender, e);
            }
            catch(Exception ex)
            {
                new PCMToolException(ex.Message, Category.ErrorMessagePCMTool);
            }
        }

        private void comboBoxCase_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each forwarder re-raises its public event only when a handler is attached, so no
            // delegate is invoked when there is none; unlike the button, exceptions from handlers
            // are not caught here.
            if (cmbMounting_SelectedIndexChanged != null) cmbMounting_SelectedIndexChanged(sender, e);
        }

        private void comboBoxStandard_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbStandard_SelectedIndexChanged != null) cmbStandard_SelectedIndexChanged(sender, e);
        }

        private void comboBoxConfiguration_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbFunctionalApp_SelectedIndexChanged != null) cmbFunctionalApp_SelectedIndexChanged(sender, e);
        }

        private void comboBoxAIMIo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbAIO_SelectedIndexChanged != null) cmbAIO_SelectedIndexChanged(sender, e);
        }

        private void comboBoxCommModule_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbCommEthernet_SelectedIndexChanged != null) cmbCommEthernet_SelectedIndexChanged(sender, e);
        }

        private void comboBoxComProtocol_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbCommProtocol_SelectedIndexChanged != null) cmbCommProtocol_SelectedIndexChanged(sender, e);
        }

        private void comboBoxLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbLanguage_SelectedIndexChanged != null) cmbLanguage_SelectedIndexChanged(sender, e);
        }

        private void comboBoxOption1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbOption_1_SelectedIndexChanged != null) cmbOption_1_SelectedIndexChanged(sender, e);
        }

        private void comboBoxOption2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbOption_2_SelectedIndexChanged != null) cmbOption_2_SelectedIndexChanged(sender, e);
        }

        private void comboBoxPowerSupply_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbPowerSupply_SelectedIndexChanged != null) cmbPowerSupply_SelectedIndexChanged(sender, e);
        }

        private void comboBoxReserved_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbReserved_SelectedIndexChanged != null) cmbReserved_SelectedIndexChanged(sender, e);
        }

        private void comboBoxVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbVersion_SelectedIndexChanged != null) cmbVersion_SelectedIndexChanged(sender, e);
        }
        #endregion
        private void txtFunctionalApp_Leave(object sender, EventArgs e)
        {
            // Leaving the function app box sends focus straight to the AIO text box, and leaving
            // the AIO box sends it to the Ethernet module text box.
            this.txtAIO.Focus();
        }

        private void txtAIO_Leave(object sender, EventArgs e)
        {
            this.txtCommEthernet.Focus();
        }

        private void txtPowerSupply_Leave(object sender, EventArgs e)
        {
            // Focus jumps from the power supply text box to the case combo box, passing over the
            // reserved and version text boxes and the product combo box that come between them in
            // tab order.
            this.comboBoxCase.Focus();
        }

        private void comboBoxVersion_Leave(object sender, EventArgs e)
        {
            // Leaving the version or the power supply combo box sends focus to the scan/generate
            // button; for power supply this skips the reserved and version combo boxes.
            this.buttonScanGenerate.Focus();
        }

        private void comboBoxPowerSupply_Leave(object sender, EventArgs e)
        {
            this.buttonScanGenerate.Focus();
        }

        private void txtMounting_TextChanged1(object sender, EventArgs e)
        {
            // Text-change forwarders follow the same pattern as the combo ones: the public event
            // is raised only when a handler is attached.
            if (txtMounting_TextChanged != null) txtMounting_TextChanged(sender, e);
        }

        private void txtStandard_TextChanged1(object sender, EventArgs e)
        {
            if (txtStandard_TextChanged != null) txtStandard_TextChanged(sender, e);
        }

        private void txtFunctionalApp_TextChanged1(object sender, EventArgs e)
        {
            if (txtFunctionalApp_TextChanged != null) txtFunctionalApp_TextChanged(sender, e);
        }

        private void txtAIO_TextChanged1(object sender, EventArgs e)
        {
            if (txtAIO_TextChanged != null) txtAIO_TextChanged(sender, e);
        }

        private void txtCommEthernet_TextChanged1(object sender, EventArgs e)
        {
            if (txtCommEthernet_TextChanged != null) txtCommEthernet_TextChanged(sender, e);
        }

        private void txtLanguage_TextChanged1(object sender, EventArgs e)
        {
            if (txtLanguage_TextChanged != null) txtLanguage_TextChanged(sender, e);
        }

        private void txtOption_1_TextChanged1(object sender, EventArgs e)
        {
            if (txtOption_1_TextChanged != null) txtOption_1_TextChanged(sender, e);
        }

        private void txtOption_2_TextChanged1(object sender, EventArgs e)
        {
            if (txtOption_2_TextChanged != null) txtOption_2_TextChanged(sender, e);
        }

        private void txtPowerSupply_TextChanged1(object sender, EventArgs e)
        {
            if (txtPowerSupply_TextChanged != null) txtPowerSupply_TextChanged(sender, e);
        }

        private void txtReserved_TextChanged1(object sender, EventArgs e)
        {
            if (txtReserved_TextChanged != null) txtReserved_TextChanged(sender, e);
        }

        private void txtVersion_TextChanged1(object sender, EventArgs e)
        {
            if (txtVersion_TextChanged != null) txtVersion_TextChanged(sender, e);
        }

        private void txtCommProtocol_TextChanged1(object sender, EventArgs e)
        {
            if (txtCommProtocol_TextChanged != null) txtCommProtocol_TextChanged(sender, e);
        }
    }
}
