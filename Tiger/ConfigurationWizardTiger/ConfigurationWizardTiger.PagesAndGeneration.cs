/*
 * Handles what each wizard page does when it is shown, and generates the IED configuration. Each
 * page's Enter handler sizes the hosting form from its key controls, grows the parent wizard if
 * needed, sets the Back/Next/Finish buttons and help, and fills in the page. The order code page
 * and the _isFuncGenDone flag tie into GenerateIedConfiguration, which builds or copies an SCL
 * file, derives the function list, and passes everything to PopulateToolsWithPreConfiguration. The
 * two parameter-job callbacks share jobStatus, jobDesc and mre with whichever thread waits on mre.
 * RemoveFunctions empties the logic blocks of a file for empty configurations.
 */
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PCMInterfaces = DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.IO;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using System.Xml;
using System.Threading;




namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    public partial class ConfigurationWizardTiger : WizardDialog, DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizard, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.IProgressReportingDispatcher
    {
        #region Control generated Methods

        /// <summary>
        /// Runs when the online/offline choice page is shown. Everything is skipped while
        /// WizardControl is null, so no resizing or button changes happen then.
        /// </summary>
        private void OnlineOfflinePage_Enter(object sender, EventArgs e)
        {
            if (this.WizardControl != null)
            {
                // Width allowance of two frame borders, one on each side.
                int borderWidth = 2 * SystemInformation.FrameBorderSize.Width;
                // Height allowance for the window chrome: the caption, the top and bottom frame,
                // the taller of the header picture and header panel plus its margins, and the
                // trailer panel with its margins.
                int titleHeight = SystemInformation.CaptionHeight + 2 * SystemInformation.FrameBorderSize.Height +
                    Math.Max(parentWizard.Picture.Height, this.WizardControl.HeaderPanel.Height) + this.WizardControl.HeaderPanel.Margin.Vertical +
                    parentWizard.TrailerPanel.Height + parentWizard.TrailerPanel.Margin.Vertical;
                // The width has a floor of 440, and the group box's right edge plus borders wins
                // when it is larger. For example, X 12 + width 400 + border 8 = 420 gives 440,
                // while X 12 + width 500 + 8 = 520 gives 520.
                int w = Math.Max(440, ConfigurationModeGroupBox.Location.X + ConfigurationModeGroupBox.Size.Width + borderWidth);
                // The same rule applies vertically with a floor of 450, using the group box's
                // bottom edge plus the chrome height.
                int h = Math.Max(450, ConfigurationModeGroupBox.Location.Y + ConfigurationModeGroupBox.Size.Height + titleHeight);
                ((WizardPage)sender).FindForm().SuspendLayout();
                ((WizardPage)sender).FindForm().Size = new Size(w, h);
                ((WizardPage)sender).FindForm().ClientSize = new Size(w - 2 * SystemInformation.FrameBorderSize.Width, h - SystemInformation.CaptionHeight - 2 * SystemInformation.FrameBorderSize.Height);
                // The parent wizard only grows and never shrinks: each dimension keeps the larger
                // of its current value and the computed one.
                Size s = ((Form)parentWizard).Size;
                ((Form)parentWizard).Size = new Size(Math.Max(w, s.Width), Math.Max(h, s.Height));
                // ClientSize is read again here because setting Size changes it.
                s = ((Form)parentWizard).ClientSize;
                ((Form)parentWizard).ClientSize = new Size(Math.Max(w - 2 * SystemInformation.FrameBorderSize.Width, s.Width),
                    Math.Max(h - SystemInformation.CaptionHeight - 2 * SystemInformation.FrameBorderSize.Height, s.Height));
                ((WizardPage)sender).FindForm().ResumeLayout();
                SetWizardRelayImage();

                //Fix COM600 OrderCode bugs
                try
                {
                    // For the product ID matched here (case-insensitive), only the offline path is
                    // allowed. Offline is forced and both radio buttons are disabled so the user
                    // cannot switch. Any exception in this block is swallowed, and the radio state
                    // stays as it was.
                    if (string.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        OfflineRadioButton.Checked = true;
                        ChangeOnlineOffline(false);
                        OnlineRadioButton.Enabled = false;
                        OfflineRadioButton.Enabled = false;
                    }
                    else
                    {
                        // Other products re-apply whichever radio button is checked, so returning
                        // to this page keeps the earlier choice.
                        ChangeOnlineOffline(OnlineRadioButton.Checked);
                    }
                }
                catch (Exception) { }
                //End of fix

                parentWizard.EnableBackButton   = Status.No;
                // First page, so Back is disabled and Next is always enabled.
                parentWizard.EnableNextButton   = Status.Yes;
                this.SetWizardControlHelp(helpProvider1.HelpNamespace, helpProvider1.GetHelpNavigator(OnlineOfflinePage), helpProvider1.GetHelpKeyword(OnlineOfflinePage));
            }
        }

        /// <summary>
        /// The order code page resizes the form twice, before and after OrderCodePageInit. The
        /// second size depends on the labels and _widestInfoLabel that the init call changes.
        /// </summary>
        private void OrderCodePage_Enter(object sender, EventArgs e)
        {
            SetWizardRelayImage();
            parentWizard.EnableBackButton = Status.Yes;
            // Next starts disabled and is enabled below only when the object already has a
            // non-empty OrderCode.
            parentWizard.EnableNextButton = Status.No;
            this.SetWizardControlHelp(helpProvider1.HelpNamespace, helpProvider1.GetHelpNavigator(OrderCodePage), helpProvider1.GetHelpKeyword(OrderCodePage));
            // Clears the config selection page's "entered" flag.
            configSelectionPage.IsConfigSelecPageEnter = false;

            int borderWidth = 2 * SystemInformation.FrameBorderSize.Width;
            int titleHeight = SystemInformation.CaptionHeight + 2 * SystemInformation.FrameBorderSize.Height +
                             Math.Max(parentWizard.Picture.Height, this.WizardControl.HeaderPanel.Height) + this.WizardControl.HeaderPanel.Margin.Vertical +
                             parentWizard.TrailerPanel.Height + parentWizard.TrailerPanel.Margin.Vertical;
            // The first sizing pass uses floors of 703 x 419 and the order group's extents.
            int w = Math.Max(703, grpOrdNumFields.Location.X + grpOrdNumFields.Size.Width + borderWidth);
            int h = Math.Max(419, grpOrdNumFields.Location.Y + grpOrdNumFields.Size.Height + titleHeight);
            // Object types whose name contains IED_611_SERIES get 30 extra pixels of width in both
            // passes.
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                w += 30;
            }
            ((WizardPage)sender).FindForm().SuspendLayout();
            // Stretches the group box down to end at cmbVersion's bottom margin, but never shrinks
            // it below its current height.
            grpOrdNumFields.Size = new Size(grpOrdNumFields.Size.Width, Math.Max(cmbVersion.Location.Y + cmbVersion.Size.Height + cmbVersion.Margin.Bottom - grpOrdNumFields.Location.Y,
                    grpOrdNumFields.Size.Height));
            ((WizardPage)sender).FindForm().Size = new Size(w, h);
            ((WizardPage)sender).FindForm().ClientSize = new Size(w - 2 * SystemInformation.FrameBorderSize.Width, h - SystemInformation.CaptionHeight - 2 * SystemInformation.FrameBorderSize.Height);
            ((WizardPage)sender).FindForm().ResumeLayout();



            // Service Tool validation
            string _tempToolPath = "";
            // _isOrderCodeAvailable ends up true only on the online path with no stored order
            // code. It is passed to OrderCodePageInit together with _tempToolPath.
            bool _isOrderCodeAvailable = true;
            // An existing non-empty OrderCode is passed to init as _tempToolPath and lets the user
            // press Next right away.
            if (nso.Dso.HasProperty("OrderCode") && nso.Dso.GetPropertyValue("OrderCode").ToString() != "")
            {
                _tempToolPath = nso.Dso.GetPropertyValue("OrderCode").ToString();
                _isOrderCodeAvailable = false;
                parentWizard.EnableNextButton = Status.Yes;
            }


            // Text for online
            if (onlinePathSelected)
            {
                // Online path: sets the generation texts and help keyword, and enables the 611
                // generate button.
                lblNote.Text = Dyn_WizardUITexts.lblNote_Text_Gen;
                OrderCodePage.CaptionTitle = Dyn_WizardUITexts.OrderCodePage_CaptionTitle_Gen;
                OrderCodePage.SubTitle = Dyn_WizardUITexts.OrderCodePage_SubTitle_Gen;
                helpProvider1.SetHelpKeyword(OrderCodePage, Dyn_WizardUITexts.OrderCodePage_Online_help);
                EnableOrDisableGenerateButton611(true);
            }
            else // Text for offline
            {
                // Offline path: sets the selection texts and help keyword, and forces order code
                // availability to false whatever the stored code is.
                lblNote.Text = Dyn_WizardUITexts.lblNote_Text_Sel;
                OrderCodePage.CaptionTitle = Dyn_WizardUITexts.OrderCodePage_CaptionTitle_Sel;
                OrderCodePage.SubTitle = Dyn_WizardUITexts.OrderCodePage_SubTitle_Sel;
                helpProvider1.SetHelpKeyword(OrderCodePage, Dyn_WizardUITexts.OrderCodePage_Offline_help);
                _isOrderCodeAvailable = false;
            }
            // Once function generation has run, going back from this page is blocked. This
            // overrides the Back enable set above.
            if (_isFuncGenDone)
            {
                this.parentWizard.EnableBackButton = Status.No;
            }

            OrderCodePageInit(_tempToolPath, _isOrderCodeAvailable);

            // Widens the group to fit the widest info label measured during init, keeping at least
            // its current width.
            grpOrdNumFields.Size = new Size(Math.Max(grpOrdNumFields.Size.Width, (lblMainAppInfo.Location.X + _widestInfoLabel + borderWidth)),
                                            Math.Max(cmbVersion.Location.Y + cmbVersion.Size.Height + cmbVersion.Margin.Bottom - grpOrdNumFields.Location.Y,
                                                     grpOrdNumFields.Size.Height));


            // The final width is the largest of 646, the note label's right edge and the group's
            // right edge, each plus borders.
            int w1, w2;
            w1 = lblNote.Location.X + lblNote.Size.Width + borderWidth;
            w2 = grpOrdNumFields.Location.X + grpOrdNumFields.Size.Width + borderWidth;
            w = Math.Max(646, Math.Max(w1, w2));

            // The second pass uses a height floor of 511.
            h = Math.Max(511, grpOrdNumFields.Location.Y + grpOrdNumFields.Size.Height + titleHeight);
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                w += 30;
            }
            ((WizardPage)sender).FindForm().SuspendLayout();
            // The group box is then set to span the whole form width minus the borders.
            grpOrdNumFields.Size = new Size(w - borderWidth, Math.Max(cmbVersion.Location.Y + cmbVersion.Size.Height + cmbVersion.Margin.Bottom - grpOrdNumFields.Location.Y,
                   grpOrdNumFields.Size.Height));
            ((WizardPage)sender).FindForm().Size = new Size(w, h);
            ((WizardPage)sender).FindForm().ClientSize = new Size(w - 2 * SystemInformation.FrameBorderSize.Width, h - SystemInformation.CaptionHeight - 2 * SystemInformation.FrameBorderSize.Height);
            ((WizardPage)sender).FindForm().ResumeLayout();

            if (onlinePathSelected)
            {
                // The local w hides the field, so this.w refers to the field. It is invoked with
                // the page's sender and args only on the online path, after sizing is done.
                this.w.Invoke(sender, e);
            }
        }

        /// <summary>
        /// The edition page uses its own border allowance (6 plus one frame width) and fixed client
        /// insets of 5 and 3 pixels, not the frame-border formula of the other pages.
        /// </summary>
        private void EditionSelectionPage_Enter(object sender, EventArgs e)
        {
            int borderWidth = 6 + SystemInformation.FrameBorderSize.Width;
            int titleHeight = SystemInformation.CaptionHeight + 2 * SystemInformation.FrameBorderSize.Height +
                                Math.Max(parentWizard.Picture.Height, this.WizardControl.HeaderPanel.Height) + this.WizardControl.HeaderPanel.Margin.Vertical +
                                parentWizard.TrailerPanel.Height + parentWizard.TrailerPanel.Margin.Vertical;
            // Sizing combines cmbEdition2's location with txt_IP_Address's size, with floors of
            // 440 x 450.
            int w = Math.Max(440, cmbEdition2.Location.X + txt_IP_Address.Size.Width + borderWidth);
            int h = Math.Max(450, cmbEdition2.Location.Y + txt_IP_Address.Size.Height + titleHeight);
            ((WizardPage)sender).FindForm().SuspendLayout();
            ((WizardPage)sender).FindForm().Size = new Size(w, h);
            ((WizardPage)sender).FindForm().ClientSize = new Size(w - 5, h - SystemInformation.CaptionHeight - 3);
            // As on the first page, the parent wizard only ever grows.
            Size s = ((Form)parentWizard).Size;
            ((Form)parentWizard).Size = new Size(Math.Max(w, s.Width), Math.Max(h, s.Height));
            s = ((Form)parentWizard).ClientSize;
            ((Form)parentWizard).ClientSize = new Size(Math.Max(w - 5, s.Width), Math.Max(h - SystemInformation.CaptionHeight - 3, s.Height));
            ((WizardPage)sender).FindForm().ResumeLayout();
            // Middle page: Finish is hidden, Back is enabled and Next is shown.
            parentWizard.ShowFinishButton = Status.No;
            parentWizard.EnableBackButton = Status.Yes;
            parentWizard.ShowNextButton = Status.Yes;
            SetWizardRelayImage();
            this.SetWizardControlHelp(helpProvider1.HelpNamespace, helpProvider1.GetHelpNavigator(EditionSelectionPage), helpProvider1.GetHelpKeyword(EditionSelectionPage));
            lblEdition2Note.Text = Dyn_WizardUITexts.lblEdition2Note_Text;
            lblEdition2.Text = Dyn_WizardUITexts.lblEdition2_Text;

            //639995 REQ-116-2: Configure "SCL/IED Edition" property
            InitEdition2Control();
            // The mismatch callback is optional. When set, it receives nso after the edition
            // control has been initialized.
            if (showSclEditionMissmatchDialog != null)
            {
                showSclEditionMissmatchDialog(nso);
            }
        }

        /// <summary>
        /// Final summary page. It sizes itself like the edition page, shows Finish instead of Next,
        /// and fills the summary fields from iedNso.
        /// </summary>
        private void FinishPage_Enter(object sender, EventArgs e)
        {
            int borderWidth = 6 + SystemInformation.FrameBorderSize.Width;
            int titleHeight = SystemInformation.CaptionHeight + 2 * SystemInformation.FrameBorderSize.Height +
                              Math.Max(parentWizard.Picture.Height, this.WizardControl.HeaderPanel.Height) + this.WizardControl.HeaderPanel.Margin.Vertical +
                              parentWizard.TrailerPanel.Height + parentWizard.TrailerPanel.Margin.Vertical;
            int w = Math.Max(440, txt_IP_Address.Location.X + txt_IP_Address.Size.Width + borderWidth);
            int h = Math.Max(450, txt_IP_Address.Location.Y + txt_IP_Address.Size.Height + titleHeight);
            ((WizardPage)sender).FindForm().SuspendLayout();
            ((WizardPage)sender).FindForm().Size = new Size(w, h);
            ((WizardPage)sender).FindForm().ClientSize = new Size(w - 5, h - SystemInformation.CaptionHeight - 3);
            Size s = ((Form)parentWizard).Size;
            ((Form)parentWizard).Size = new Size(Math.Max(w, s.Width), Math.Max(h, s.Height));
            s = ((Form)parentWizard).ClientSize;
            ((Form)parentWizard).ClientSize = new Size(Math.Max(w - 5, s.Width), Math.Max(h - SystemInformation.CaptionHeight - 3, s.Height));
            ((WizardPage)sender).FindForm().ResumeLayout();
            parentWizard.ShowFinishButton   = Status.Yes;
            parentWizard.EnableBackButton   = Status.Yes;
            parentWizard.ShowNextButton     = Status.No;
            SetWizardRelayImage();
            this.SetWizardControlHelp(helpProvider1.HelpNamespace, helpProvider1.GetHelpNavigator(FinishPage), helpProvider1.GetHelpKeyword(FinishPage));

            // IED Type
            if (iedNso.Dso.GetPropertyValue("IEDType").ToString() != string.Empty)
            {  
                // Each summary value gets a leading space. An empty property leaves the field's
                // existing text unchanged.
                txt_IED_Type.Text = " " + iedNso.Dso.GetPropertyValue("IEDType").ToString();
            }

            // Product Version
            if (iedNso.Dso.HasProperty("ProductVersion") && iedNso.Dso.GetPropertyValue("ProductVersion").ToString() != string.Empty)
            {
                // ProductVersion takes precedence and also changes the field's label. IEDVersion
                // is the fallback and keeps the default label.
                lbl_IED_Version.Text = Dyn_WizardUITexts.lbl_ProductVersion_Text;
                txt_IED_Version.Text = " " + iedNso.Dso.GetPropertyValue("ProductVersion").ToString();
            }
            else if (iedNso.Dso.HasProperty("IEDVersion") && iedNso.Dso.GetPropertyValue("IEDVersion").ToString() != string.Empty)
            {
                txt_IED_Version.Text = " " + iedNso.Dso.GetPropertyValue("IEDVersion").ToString();
            }

            // IP Address
            if (string.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                // The IP address is looked up for every product except the one matched here. The
                // helper is used once and its reference is then dropped.
                CommunicationHelper helper = new CommunicationHelper(iedNso);
                if (helper != null)
                    txt_IP_Address.Text = " " + helper.GetIPAddress(nso);
                helper = null;
            }

            // Order Number
            if (iedNso.Dso.GetPropertyValue("OrderCode").ToString() != string.Empty)
            {
                txt_OrderNumber.Text = " " + iedNso.Dso.GetPropertyValue("OrderCode").ToString();
            }

            // When IsConfigSelectionPage holds for nso, Back is disabled and _FromFinishPage
            // records that the finish page was reached.
            if (IsConfigSelectionPage(nso))
            {
                parentWizard.EnableBackButton = Status.No;
                this._FromFinishPage = true;
            }
        }
        #endregion

        /// <summary>
        /// Completion callback of a parameter job. It ignores uploading statuses, records any other
        /// status with its descriptions, and signals mre. The fields are written before Set, so a
        /// thread released by mre reads the new values.
        /// </summary>
        private void ParameterJobReadyEvent(DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus status, DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description)
        {
            if (status != DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus.uploading)
            {
                jobStatus = status;
                jobDesc = description;
                mre.Set();
            }
        }

        /// <summary>
        /// Progress counterpart of ParameterJobReadyEvent. It records only uploading statuses, so
        /// the two handlers never write for the same status. count and totalCount are not used.
        /// </summary>
        private void ParameterStatusEvent(DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus status, DRAVEVIO.PCM.PCMInterfaces.Communication.PCMParameterDescription[] description, int count, int totalCount)
        {
            if (status == DRAVEVIO.PCM.PCMInterfaces.Communication.ParameterJobStatus.uploading)
            {
                jobStatus = status;
                jobDesc = description;
                mre.Set();
            }
        }

        /// <summary>
        /// Builds the IED configuration and returns whether the final population step succeeded.
        /// The list is passed by ref because several branches replace it, and the caller sees the
        /// replacement. Any exception makes the result false, and the cleanup at the end runs
        /// either way.
        /// </summary>
        private bool GenerateIedConfiguration(ref List<string> l_ProductTypeCodeFunctions, OptionSetConfiguration osc, string t_HousingName, SynchronizationContext uiThreadContext)
        {
            bool result = false;
            try
            {
                string sclFileName;
                string fileName;
                List<Dictionary<string, string>> l_ModulesIED;
                List<Dictionary<string, string>> l_ProductsIED;
                List<Dictionary<string, string>> l_ModulesIED_Offline;
                List<string> slIEDFuncTypes;
                List<string> slMandatoryFuncs;
                Dictionary<string, string> lnFdMappings;

                sclFileName = "";
                l_ModulesIED = null;
                l_ProductsIED = null;
                l_ModulesIED_Offline = null;
                slIEDFuncTypes = null;
                slMandatoryFuncs = null;
                lnFdMappings = null;

                // An SCL file is derived only when the caller supplied no functions. With a
                // non-empty list, sclFileName stays empty and the file checks below are skipped.
                if (l_ProductTypeCodeFunctions.Count == 0)
                {
                    // Starts from the product type code configuration file. osc is passed by ref
                    // to this call.
                    sclFileName = ConPackUtilities.OrderNumber.GetProdTypeCodeConfigurationFileName(nso, ref osc);

                    string deviceName = "";
                    // The device name stays empty when the IED has no IEDType property.
                    if (iedNso.Dso.HasProperty("IEDType")) deviceName = iedNso.Dso.GetPropertyValue("IEDType").ToString();

                    // This device name builds its function list from a modules file and generates
                    // a sub-type file.
                    if (deviceName == "RED615")
                    {
                        fileName = "";
                        string productTypeCode = OrderNumber.FormProductTypeCode();
                        string modulesName = OrderNumber.GetProdTypeCodeConfigurationModulesFileName(nso, ref osc);

                        // Takes the last character of OrderCodeVersion as the version letter, e.g.
                        // "2.0A" gives "A".
                        string tmpOrderCodeVersion = OrderCodeVersion.Substring(Math.Max(0, OrderCodeVersion.Length - 1), 1);
                        // With a product type code and version letter A or B, the type-code
                        // overload is used. Otherwise the full overload also returns offline
                        // modules, mandatory functions and LN/FD mappings, and these are saved to
                        // the PDS.
                        if (!String.IsNullOrEmpty(productTypeCode) && (tmpOrderCodeVersion.Equals("A") || tmpOrderCodeVersion.Equals("B")))
                        {
                            l_ProductTypeCodeFunctions = OrderNumber.GetFunctionListFromModulesFile(modulesName, productTypeCode, out l_ModulesIED, out l_ProductsIED, out slIEDFuncTypes);
                        }
                        else
                        {
                            l_ProductTypeCodeFunctions = OrderNumber.GetFunctionListFromModulesFile(modulesName, out l_ModulesIED, out l_ProductsIED, out l_ModulesIED_Offline, out slIEDFuncTypes, out slMandatoryFuncs, out lnFdMappings);
                            //Save REF615 E/F/ND mandatory and LNFD mappings
                            ConPackUtilities.SaveMandatoryFunctionsToPDS(nso, slMandatoryFuncs);
                            ConPackUtilities.SaveLNFDMappingsToPDS(nso, lnFdMappings);
                        }

                        // Loaded AD documents are unloaded before the sub-type file is created,
                        // and again at the end of the method.
                        conpackUtilities.Unload_ad_docs(nso);
                        // On success, the generated file replaces the base file for all later
                        // steps, its SCL version is changed, and it is recorded as the object's AD
                        // file path.
                        result = OrderNumber.CreateSubTypeConfFile(nso, ref l_ModulesIED, ref l_ProductsIED, ref l_ModulesIED_Offline, ref slIEDFuncTypes, sclFileName, ref fileName);
                        if (result)
                        {
                            sclFileName = fileName;
                            ChangeSCLVersion(fileName);
                            ConPackUtilities.SetADFilePath(nso, fileName);
                        }
                    }
                    else
                    {
                        string tmpOrderCodeVersion = OrderCodeVersion.Substring(Math.Max(0, OrderCodeVersion.Length - 1), 1);
                        // For this device with version letter A, no file is generated. Instead,
                        // the base file is copied to a per-object path under PCMDataLocation,
                        // sorted by ConPack version and named from the object GUID, the parent
                        // wing caption and the option set name. result stays false on this branch
                        // until the population step.
                        if (deviceName == "REF615" && tmpOrderCodeVersion == "A")
                        {
                            string adPath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), "REF615"),
                                            "Application Designs"), ConPackUtilities.GetOrderCodeVersionInfo(nso).ConPack_Version),
                                            nso.GuidValue.ToString() + "_" + ConPackUtilities.GetParentNso(nso, DataStructureObjectType.Wing).Caption + "_" + osc.Name + ".xml");
                            // An existing copy is kept, so its contents survive a rerun. The
                            // directory is created when missing.
                            if (!File.Exists(adPath))
                            {
                                if (!Directory.Exists(Path.GetDirectoryName(adPath)))
                                    Directory.CreateDirectory(Path.GetDirectoryName(adPath));
                                File.Copy(sclFileName, adPath);
                            }
                            ConPackUtilities.SetADFilePath(nso, adPath);
                            sclFileName = adPath;
                            // Functions are read from the copied AD file.
                            l_ProductTypeCodeFunctions = ConPackUtilities.OrderNumber.GetFunctionListFromAd(sclFileName);
                        }
                        else if (tmpOrderCodeVersion != "")
                        {
                            // Any other non-empty version letter follows the full modules path,
                            // the same as the first device's non-A/B case.
                            fileName = "";
                            string modulesName = OrderNumber.GetProdTypeCodeConfigurationModulesFileName(nso, ref osc);
                            
                            l_ProductTypeCodeFunctions = OrderNumber.GetFunctionListFromModulesFile(modulesName, out l_ModulesIED, out l_ProductsIED, out l_ModulesIED_Offline, out slIEDFuncTypes, out slMandatoryFuncs, out lnFdMappings);
                            //Save REF615 E/F/ND mandatory and LNFD mappings
                            ConPackUtilities.SaveMandatoryFunctionsToPDS(nso, slMandatoryFuncs);
                            ConPackUtilities.SaveLNFDMappingsToPDS(nso, lnFdMappings);

                            conpackUtilities.Unload_ad_docs(nso);
                            result = OrderNumber.CreateSubTypeConfFile(nso, ref l_ModulesIED, ref l_ProductsIED, ref l_ModulesIED_Offline, ref slIEDFuncTypes, sclFileName, ref fileName);
                            if (result)
                            {
                                sclFileName = fileName;
                                ChangeSCLVersion(fileName);
                                ConPackUtilities.SetADFilePath(nso, fileName);
                            }
                        }
                    }
                }

                // Runs whenever an SCL file is known, whether it is the base file, the generated
                // file or the copy.
                if (sclFileName != "")
                {
                    // Empty configurations strip the logic from the file first.
                    if (_IsEmptyConfig)
                    {
                        RemoveFunctions(sclFileName);
                    }

                    // Device block names in the tACT private section, when present, replace the
                    // function list.
                    List<string> privateTypeDeviceNames = conpackUtilities.GetDeviceBlockNamesFromtACTPrivate(sclFileName);
                    if (privateTypeDeviceNames.Count > 0)
                    {
                        l_ProductTypeCodeFunctions = privateTypeDeviceNames;
                    }
                }

                bool showWarning = !ConPackUtilities.IsACTAvailable(nso);

                // Progress is reported before and after loading the data type templates. They are
                // loaded from the description directory, the ConPack version and the option set's
                // config file.
                OnReportProgressEvent();

                OrderCodeVersionInfo ocVersionInfo = ConPackUtilities.GetOrderCodeVersionInfo(nso);
                ConPackUtilities.DataTypeTemplates.Load(Path.Combine(Path.Combine(ConPackUtilities.GetDescriptionFileDirectory(nso), ocVersionInfo.ConPack_Version), osc.ConfigFile), nso, true);
                OnReportProgressEvent();
                // From here on, the utility and its importer report progress through the shared
                // controller.
                progressBarController.SubscribeReporter(conpackUtilities);
                progressBarController.SubscribeReporter(conpackUtilities.Importer);

                string actFileName = "";
                List<string> additionalSLDFiles = new List<string>();
                // An empty configuration passes an empty function list to the population step.
                if (_IsEmptyConfig)
                {
                    l_ProductTypeCodeFunctions.Clear();
                }//isEmptyConfig
                else
                {
                    if (string.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        if (l_ProductTypeCodeFunctions.Count > 0)
                        {
                            // Layout and extra SLD files are created only for non-matching
                            // products that have functions, a version letter other than A, B or C,
                            // and a frame version of at least 2.4. Versions 2.4 and 3.0 qualify;
                            // 2.3 and 1.9 do not.
                            string tmpOrderCodeVersion = OrderCodeVersion.Substring(Math.Max(0, OrderCodeVersion.Length - 1), 1);
                            if (tmpOrderCodeVersion != "A" && tmpOrderCodeVersion != "B" && tmpOrderCodeVersion != "C")
                            {
                                if (nso.Kernel.PCMFrameVersion.Major > 2 || (nso.Kernel.PCMFrameVersion.Major >= 2 && nso.Kernel.PCMFrameVersion.Minor >= 4))
                                {
                                    // Both results are overwritten by the population step, so only
                                    // actFileName and additionalSLDFiles carry forward.
                                    result = OrderNumber.CreateActLayoutFile(nso, ref slIEDFuncTypes, out actFileName);
                                    result = OrderNumber.CreateAdditionalSldFiles(nso, out additionalSLDFiles, slIEDFuncTypes);
                                }
                            }
                        }
                    }
                }
                // The return value comes from this call unless an exception occurs.
                result = conpackUtilities.PopulateToolsWithPreConfiguration(nso, l_ProductTypeCodeFunctions, t_HousingName, sclFileName, actFileName, additionalSLDFiles, uiThreadContext, _IsEmptyConfig);
            }
            catch (Exception)
            {
                result = false;
            }

            // The failure message is raised only when generation was not cancelled; a cancelled
            // run returns its result without it.
            if (!ConfGenerationCancelOperation)
            {
                if (result == false)
                {
                    string resultMessage = Dyn_WizardUITexts.generatingFailed + " " + Dyn_WizardUITexts.generatingOrderCodeFunctionsFailed;
                    // Builds a fatal-category tool message from the two failure texts.
                    DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage notifyBox = new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resultMessage, Category.CFatal);
                }
            }

            // Cleanup after success, failure or exception. AD documents are unloaded, generation
            // is marked done (which later blocks Back on the order code page), and the arrow
            // cursor is restored.
            conpackUtilities.Unload_ad_docs(nso);
            _isFuncGenDone = true;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            System.Windows.Forms.Cursor.Show();
            return result;
        }

        /// <summary>
        /// Empties every LOGIC element (name compared case-insensitively) directly under a Private
        /// element of type tACT, then overwrites the same file.
        /// </summary>
        private void RemoveFunctions(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the document are not fetched
            // while loading.
            doc.XmlResolver = null;
            doc.Load(fileName);
            XmlNodeList tActChildren = XMLHandler.GetXPathNodes(doc,
                                       String.Format("//Private[@type = 'tACT']/*"));
            foreach (XmlNode child in tActChildren)
            {
                if (string.Compare(child.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // RemoveAll drops the element's children and attributes but keeps the element
                    // itself in the document.
                    child.RemoveAll();
                }
            }
            doc.Save(fileName);
        }
    }
}
