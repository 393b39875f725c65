/*
 * Validates, generates and reads the order code shown on the configuration wizard's order code
 * page, and clears that page's fields. Validation works on the page's controls: the field combos
 * are checked against OrderNumber rule groups, yellow-painted text boxes mark invalid fields, and
 * a full code string is checked position by position. Generation disables the wizard buttons and
 * starts a worker thread that runs generation, then button re-enabling, back on the UI thread
 * through the captured SynchronizationContext. Reading connects to the online device and settles
 * the SCL edition used for the device and for the PCM. It then reads the order code and related
 * parameters in a fixed order and parses them by position into the out values. On mismatched
 * editions it drops cached AD file paths and type templates, then restores them afterwards.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using Crownwood.DotNetMagic.Forms;

//ConPack specific references
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Progress;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;


using PCMInterfaces = DRAVEVIO.PCM.PCMInterfaces;
using SclEdition = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.SclEdition;

using DRAVEVIO.FI.ANSICatalogNumberPage;
using DRAVEVIO.FI.REx611OrderCodePage;
using DRAVEVIO.FI.CustomizedOrderCodePages;

namespace DRAVEVIO.FI.ConfigurationWizardTiger 
{
    public partial class ConfigurationWizardTiger : WizardDialog, DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizard, IProgressReportingDispatcher
    {
        /// <summary>
        /// Created once per wizard instance. OrderCodeGenerate calls its GetOrderCodeForNso inside
        /// the worker's first Send, so it is only used on the UI thread.
        /// </summary>
        CatalogNumberKeyValuesGeneration CatalogNoDataGenerator = new CatalogNumberKeyValuesGeneration();

        #region PCMInterface : Methods
        /// <summary>
        /// Checks whether the selected order code fields form a valid combination.
        /// </summary>
        /// <returns></returns>
        private bool IsValidRules_RED615()
        {
            // Returns false as soon as any of twelve text boxes is empty or whitespace.
            // txtStandard, txtMainApp and txtFrontPanel are not part of this check, although
            // cmbStandard takes part in the language rule below.
            string s_tmp = "";
            if ((string.IsNullOrWhiteSpace(txtAIO.Text)) || (string.IsNullOrWhiteSpace(txtBIO.Text)) ||
                (string.IsNullOrWhiteSpace(txtCommEthernet.Text)) || (string.IsNullOrWhiteSpace(txtCommProtocol.Text)) ||
                (string.IsNullOrWhiteSpace(txtCommSerial.Text)) || (string.IsNullOrWhiteSpace(txtFunctionalApp.Text)) ||
                (string.IsNullOrWhiteSpace(txtLanguage.Text)) || (string.IsNullOrWhiteSpace(txtOption_1.Text)) ||
                (string.IsNullOrWhiteSpace(txtOption_2.Text)) || (string.IsNullOrWhiteSpace(txtPowerSupply.Text)) ||
                (string.IsNullOrWhiteSpace(txtVersion.Text)) || (string.IsNullOrWhiteSpace(txtMounting.Text)))
                return false;

            // Each rule group joins the Text of several combos in a fixed order and hands the
            // single joined string to one OrderNumber validator. The groups run in sequence and
            // the first rejection ends the method, so later groups are never evaluated. Changing
            // the combo order inside a group changes the string the validator sees.
            s_tmp = cmbFunctionalApp.Text + cmbAIO.Text + cmbBIO.Text + cmbOption_1.Text + cmbOption_2.Text;
            if (!ConPackUtilities.OrderNumber.IsValidFunctionalApp(s_tmp))
                return false;
            s_tmp = cmbMounting.Text + cmbCommSerial.Text + cmbCommEthernet.Text + cmbCommProtocol.Text;
            if (!ConPackUtilities.OrderNumber.IsValidCommunication(s_tmp))
                return false;
            s_tmp = cmbFunctionalApp.Text + cmbCommSerial.Text + cmbCommEthernet.Text + cmbOption_1.Text;
            if (!ConPackUtilities.OrderNumber.IsValidSoftware(s_tmp))
                return false;
            s_tmp = cmbStandard.Text + cmbLanguage.Text;
            if (!ConPackUtilities.OrderNumber.IsValidLanguage(s_tmp))
                return false;
            return true;
        }

        /// <summary>
        /// Compares a pattern with a string value; each '#' in the pattern
        /// matches any single optional character.
        /// </summary>
        /// <param name="s1">pattern</param>
        /// <param name="s2">string value</param>
        /// <returns></returns>
        private bool IsMatch(string s1, string s2)
        {
            // Regex.Escape turns each '#' into "\#", which the Replace rewrites to ".?", and the ^
            // and $ anchors force a whole-string match. Example: pattern "AB#D" becomes ^AB.?D$,
            // which matches "ABD" and "ABXD" but not "ABXYD". Every other regex metacharacter in
            // the pattern stays literal because it was escaped.
            string pattern = "^" + System.Text.RegularExpressions.Regex.Escape(s1).Replace(@"\#", ".?") + "$";
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(pattern);
            return regex.IsMatch(s2);
        }

        /// <summary>
        /// Returns value for a given combobox
        /// </summary>
        /// <returns></returns>
        private string GetComboBoxTextValue(ComboBox comboBox)
        {
            // The local is assigned inside the delegate passed to ControlUtils.SafeInvoke and
            // returned afterwards. The caller therefore gets the combo text only if that delegate
            // has run by the time SafeInvoke returns; otherwise it gets the initial string.Empty.
            string s = string.Empty;
            ControlUtils.SafeInvoke(comboBox,
                delegate
                {
                    s = comboBox.Text;
                }, true);
            return s;
        }

        /// <summary>
        /// Check all necessary fields to validate the order code
        /// </summary>
        /// <returns></returns>
        private bool IsValidOrderNumberFields()
        {
            // Yellow is the colour IndicateInvalid paints on a field. The fields count as valid
            // only when none of the fifteen text boxes carries it, so the Control or Window
            // colours set by IndicateValid, or any other colour, pass.
            Color invalidColor = Color.Yellow;

            if (txtMounting.BackColor != invalidColor &&
                txtStandard.BackColor != invalidColor &&
                txtMainApp.BackColor != invalidColor &&
                txtFunctionalApp.BackColor != invalidColor &&
                txtAIO.BackColor != invalidColor &&
                txtBIO.BackColor != invalidColor &&
                txtCommSerial.BackColor != invalidColor &&
                txtCommEthernet.BackColor != invalidColor &&
                txtCommProtocol.BackColor != invalidColor &&
                txtLanguage.BackColor != invalidColor &&
                txtFrontPanel.BackColor != invalidColor &&
                txtOption_1.BackColor != invalidColor &&
                txtOption_2.BackColor != invalidColor &&
                txtPowerSupply.BackColor != invalidColor &&
                txtVersion.BackColor != invalidColor)
                return true;
            else
                return false;
          
        }

        private bool IsValidOrderNumber(string t_OrderCode)
        {
            bool retval;
            // The object type name decides the layout. Names ending in IED_611_SERIES use the
            // shorter 611 field set; every other type uses the full layout below. In both layouts
            // a code whose length differs from ORDER_CODE_LENGTH falls through to false without
            // any field being checked.
            if (this.nso.PCMObjectType.Name.EndsWith(IED_611_SERIES))
            {
                if (t_OrderCode.Length == ConPackUtilities.ORDER_CODE_LENGTH)
                {
                    // In the 611 layout, characters 6 to 15 each hold one field, from mounting to
                    // power supply. Characters 0 to 5 are not checked here. The version is the two
                    // characters at VER_INFO_LOC. The && chain stops at the first field
                    // CheckFieldValidity rejects.
                    retval =
                    CheckFieldValidity(OrderNumber.FieldType.inputMounting, t_OrderCode[6].ToString()) &&
                    CheckFieldValidity(OrderNumber.FieldType.inputStandard, t_OrderCode[7].ToString()) &&
                    CheckFieldValidity(OrderNumber.FieldType.inputFunctionalApp, t_OrderCode[8].ToString()) &&
                    CheckFieldValidity(OrderNumber.FieldType.inputAIO, t_OrderCode[9].ToString()) &&
                    CheckFieldValidity(OrderNumber.FieldType.inputCommEthernet, t_OrderCode[10].ToString()) &&
                    CheckFieldValidity(OrderNumber.FieldType.inputCommProtocol, t_OrderCode[11].ToString()) &&
                    CheckFieldValidity(OrderNumber.FieldType.inputLanguage, t_OrderCode[12].ToString()) &&
                    CheckFieldValidity(OrderNumber.FieldType.inputOption_1, t_OrderCode[13].ToString()) &&
                    CheckFieldValidity(OrderNumber.FieldType.inputOption_2, t_OrderCode[14].ToString()) &&
                    CheckFieldValidity(OrderNumber.FieldType.inputPowerSupply, t_OrderCode[15].ToString()) &&
                    CheckFieldValidity(OrderNumber.FieldType.inputVersion, t_OrderCode.Substring(ConPackUtilities.VER_INFO_LOC, 2));
                    if (retval == true)
                        return true;
                }
            }
            else
            {
                if (t_OrderCode.Length == ConPackUtilities.ORDER_CODE_LENGTH)
                {
                    // Full layout: characters 0 to 3 are mounting, standard, main application and
                    // functional application. AIO takes the pair at 4-5 and BIO the pair at 6-7.
                    // Characters 8 to 15 are one field each, from serial communication to power
                    // supply. The version is again the two characters at VER_INFO_LOC.
                    if (CheckFieldValidity(OrderNumber.FieldType.inputMounting, t_OrderCode[0].ToString()) &&
                        CheckFieldValidity(OrderNumber.FieldType.inputStandard, t_OrderCode[1].ToString()) &&
                        CheckFieldValidity(OrderNumber.FieldType.inputMainApp, t_OrderCode[2].ToString()) &&
                        CheckFieldValidity(OrderNumber.FieldType.inputFunctionalApp, t_OrderCode[3].ToString()) &&
                        CheckFieldValidity(OrderNumber.FieldType.inputAIO, t_OrderCode.Substring(4, 2)) &&
                        CheckFieldValidity(OrderNumber.FieldType.inputBIO, t_OrderCode.Substring(6, 2)) &&
                        CheckFieldValidity(OrderNumber.FieldType.inputCommSerial, t_OrderCode[8].ToString()) &&
                        CheckFieldValidity(OrderNumber.FieldType.inputCommEthernet, t_OrderCode[9].ToString()) &&
                        CheckFieldValidity(OrderNumber.FieldType.inputCommProtocol, t_OrderCode[10].ToString()) &&
                        CheckFieldValidity(OrderNumber.FieldType.inputLanguage, t_OrderCode[11].ToString()) &&
                        CheckFieldValidity(OrderNumber.FieldType.inputFrontPanel, t_OrderCode[12].ToString()) &&
                        CheckFieldValidity(OrderNumber.FieldType.inputOption_1, t_OrderCode[13].ToString()) &&
                        CheckFieldValidity(OrderNumber.FieldType.inputOption_2, t_OrderCode[14].ToString()) &&
                        CheckFieldValidity(OrderNumber.FieldType.inputPowerSupply, t_OrderCode[15].ToString()) &&
                        CheckFieldValidity(OrderNumber.FieldType.inputVersion, t_OrderCode.Substring(ConPackUtilities.VER_INFO_LOC, 2)))
                    {
                        return true;
                    }
                }
            }
            // Reached for a wrong length or for the first field that fails validation.
            return false;
        }

        /// <summary>
        /// Marks the given field controls as invalid
        /// </summary>
        /// <param name="cmbCtrl"></param>
        /// <param name="txtCtrl"></param>
        private void IndicateInvalid(ref ComboBox cmbCtrl, ref WTextBox txtCtrl)
        {
            // Nothing is painted while the order number from OrderNumber.Get() has 17 characters
            // or fewer. At 18 or more, the combo and its text box both turn yellow, which
            // IsValidOrderNumberFields then reads as invalid.
            if (ConPackUtilities.OrderNumber.Get().Length > 17)
                cmbCtrl.BackColor = txtCtrl.BackColor = Color.Yellow;
        }

        /// <summary>
        /// Restores the normal colors of the given field controls
        /// </summary>
        /// <param name="cmbCtrl"></param>
        /// <param name="txtCtrl"></param>
        private void IndicateValid(ref ComboBox cmbCtrl, ref WTextBox txtCtrl)
        {
            if (ConPackUtilities.OrderNumber.Get().Length > 17)
            {
                // Uses the same 17-character threshold as IndicateInvalid. A combo with fewer than
                // two items offers no choice and gets the Control colour; one with two or more
                // gets the Window colour. The combo and its text box always get the same colour.
                if (cmbCtrl.Items.Count < 2)
                    cmbCtrl.BackColor = txtCtrl.BackColor = SystemColors.Control;
                else
                    cmbCtrl.BackColor = txtCtrl.BackColor = SystemColors.Window;
            }
        }

        private bool IsConfigSelectionPage(PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            bool is_config_selection_page = false;
            // Walks up the parent chain from the given object until it reaches the CT_IED object.
            // The parameter shadows the nso field, so only the local reference moves and the
            // wizard's own nso is untouched. Reaching a null parent before any CT_IED object
            // throws ApplicationException.
            while (nso.PCMObjectType.Type != DRAVEVIO.PCM.PCMInterfaces.PCMObjectTypeEnum.CT_IED)
            {
                nso = nso.GetParent();
                if (nso == null)
                {
                    throw new ApplicationException("Invalid nso");
                }
            }
            // The IED object's type is cast to IPropertyDescriptorBroker, and its descriptor
            // decides whether this is a configuration selection page.
            DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IPropertyDescriptorBroker brokerObj = (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IPropertyDescriptorBroker)nso.PCMObjectType;
            if (brokerObj == null)
            {
                throw new ApplicationException("PCMObjectType needs to implement IPropertyDescriptorBroker");
            }
            is_config_selection_page = brokerObj.GetDescriptor().IsConfigselecPage();
            return is_config_selection_page;
        }

        private void btnOrderCodeGenerate_Click(object sender, EventArgs e)
        {
            // Clearing the controller makes OrderCodeGenerate build a new ProgressBarController
            // with the progress bar shown, instead of reusing one from an earlier run.
            this.progressBarController = null;
            OrderCodeGenerate(true);
        }

        private void OrderCodeGenerate(bool showConnpackProgressBar)
        {
            bool result = false;
            // The step counters are reset before the controller subscribes to this dialog, so a
            // new run starts counting from zero.
            totalStepsInOperation = 0;
            currentStepInOperation = 0;
            List<string> l_ProductTypeCodeFunctions = new List<string>();

            if (this.parentWizard != null)
            {
                // Next, Cancel and Generate are disabled for the duration of the run. The worker
                // thread has them enabled again, on the UI thread, at the end.
                parentWizard.EnableNextButton = Crownwood.DotNetMagic.Controls.Status.No;
                parentWizard.EnableCancelButton = Crownwood.DotNetMagic.Controls.Status.No;
                EnableOrDisableGenerateButton611(false);
            }
            // A controller that was set beforehand is reused as it is, and showConnpackProgressBar
            // is then only used for the ShowProgressBar decision at the end.
            if (this.progressBarController == null)
                this.progressBarController = new ProgressBarController(showConnpackProgressBar);
            this.progressBarController.SubscribeReporter(this);

            // Read here, on the calling thread, because the worker needs the UI context for both
            // of its Send calls. The method must therefore be entered on the UI thread; on a
            // thread without a context this is null and the worker's first Send throws.
            var uiThreadContext = SynchronizationContext.Current;
            Thread thread = new Thread(delegate()
            {
                // The worker takes the current user's culture from the user management service, so
                // culture-dependent formatting on this thread follows the user's setting.
                var ums = nso.Kernel.GetServiceTool(PCMInterfaces.PCMInterfaceConstants.UMSID) as PCMInterfaces.IPCMUserManagement;
                Thread.CurrentThread.CurrentCulture = ums.GetCurrentCulture();
                Thread.CurrentThread.CurrentUICulture = ums.GetCurrentCulture();
                Thread.CurrentThread.IsBackground = true;
                // Send runs the delegate on the UI thread and waits for it, so result is set
                // when it is read below. The generation itself runs on the UI thread, not on the worker.
                uiThreadContext.Send(state =>
                {
                    // Generation needs catalogue data that is non-null and has a Length greater
                    // than 2. Otherwise result is false, and the second Send then passes false
                    // into the Generate button call.
                    var catNoData = CatalogNoDataGenerator.GetOrderCodeForNso(nso);
                    if (catNoData != null && catNoData.Length > 2)
                    {
                        result = GenerateOrderCode(catNoData);
                        return;
                    }
                    result = false;
                }, null);
                // When generation and progress bar is finished, enable next/cancel buttons (on the UI thread, as the
                // generation ran)
                uiThreadContext.Send(state =>
                {
                    if (this.parentWizard != null)
                    {
                        // RED615 and 611-series types use EnableOrDisableGenerateButton611 with
                        // isPageCompleted; every other type uses the RED615-named variant with
                        // isRED615PageCompleted. In both cases the Generate button state requires
                        // the page to be complete and generation to have succeeded.
                        if (this.iedType == "RED615" || iedType.Contains(IED_611_SERIES))
                            EnableOrDisableGenerateButton611(isPageCompleted() && result);
                        else
                            EnableOrDisableGenerateButtonRED615(isRED615PageCompleted() && result);
                        // Next and Cancel are re-enabled whatever the result, but only when a
                        // parent wizard exists, matching the disable step at the start.
                        this.parentWizard.EnableNextButton = Crownwood.DotNetMagic.Controls.Status.Yes;
                        this.parentWizard.EnableCancelButton = Crownwood.DotNetMagic.Controls.Status.Yes;
                    }
                }, null);
            });
            // The thread is named, marked as background and given the user's UI culture before
            // Start. As a background thread it does not keep the process alive if the wizard
            // closes mid-run.
            var userManagement = nso.Kernel.GetServiceTool("UMS") as PCMInterfaces.IPCMUserManagement;
            thread.Name = "Configuration Wizard Worker";
            thread.IsBackground = true;
            thread.CurrentUICulture = userManagement.GetCurrentCulture();
            thread.Start();

            // The progress bar is shown only when requested, after the worker has been started.
            if (showConnpackProgressBar)
                this.progressBarController.ShowProgressBar();

        }

        public bool ReadOrderCode(PCMInterfaces.IPCMNavigatorStructureObject nso,
                     out string t_OrderCode,
                     out string t_ProductTypeCode,
                     out string t_IED_version,
                     out string t_ProductVersion)
        {
            // All four out values start empty, so each early return leaves them as empty strings.
            t_OrderCode = string.Empty;
            t_ProductTypeCode = string.Empty;
            t_IED_version = string.Empty;
            t_ProductVersion = string.Empty;
            bool? is_online = false;

            CommunicationHelper commHelper = new CommunicationHelper(nso);

            try
            {
                // Only a true result counts as online below; false or null from IsOnline both take
                // the communication error path.
                is_online = IsOnline(commHelper);
            }
            catch
            {
                // Any exception from the online check returns false at once. The communication
                // error message and the final OnReportProgressEvent call are both skipped.
                commHelper = null;
                return false;
            }

            bool readSucc = true;

            if (is_online == true)
            {
                List<PCMInterfaces.Communication.PCMParameterDescription> parameters;
                List<string> parameterNames;

                parameters = new List<PCMInterfaces.Communication.PCMParameterDescription>();
                parameterNames = new List<string>();

                // Both editions are captured before anything changes them. The original iedEdition
                // is later passed to ResetTypeDataAndSclEdition so the IED edition can be
                // restored.
                SclEdition.Scl61850Editions iedEdition = nso.GetSclEdition(SclEdition.Of.IED);
                SclEdition.Scl61850Editions pcmEdition = nso.GetSclEdition(SclEdition.Of.PCM);

                // read the edition from the IED if it is not known yet
                if (pcmEdition == SclEdition.Scl61850Editions.Unknown)
                {
                    // When the device's edition cannot be read, Edition1 is assumed. The result is
                    // stored as the PCM edition, so the next read finds it known.
                    if (!SclEdition.ReadIedSclEdition(nso, out pcmEdition))
                    {
                        pcmEdition = SclEdition.Scl61850Editions.Edition1;
                    }

                    nso.SetSclEdition(pcmEdition, SclEdition.Of.PCM);

                }

                // When the stored IED edition differs from the PCM edition, the AD file paths and
                // the cached type templates belong to the other edition. They are dropped, and the
                // IED edition is set to the PCM edition for the duration of the read.
                if (iedEdition != pcmEdition)
                {
                    ConPackUtilities.SetADFilePath(nso, "");
                    ConPackUtilities.SetADModulesFilePath(nso, "");
                    ConPackUtilities.DataTypeTemplates.UnloadCache(nso);
                    nso.SetSclEdition(pcmEdition, SclEdition.Of.IED);
                }

                // read order code
                IParameterNames iParNames = ParameterNamesFactory.GetParameterNamesInstance(nso, SclEdition.Of.PCM); // init parameterNames and IParameterNames
                // The parameter names instance is built for the PCM edition, and the order code is
                // always the first requested name. This keeps it at index 0 of the result.
                parameterNames.Add(iParNames.OrderCode);

                // Edition 2 requests order code, software revision and product version together in
                // one final read. Every other edition first reads the order code alone, to find
                // the version it encodes.
                if (pcmEdition == SclEdition.Scl61850Editions.Edition2)
                {
                    parameterNames.Add(iParNames.IEDSoftwareRevision);
                    parameterNames.Add(iParNames.ProductVersion);
                }
                else
                {
                    // ReadOrderCodeParameters appends to the list, so a first attempt that failed
                    // or returned nothing leaves it empty. The retry with the Edition 1 name
                    // starts from index 0.
                    if (!this.ReadOrderCodeParameters(nso, commHelper, parameterNames, parameters) || parameters.Count < 1)
                    {
                        parameterNames = new List<string>();
                        parameterNames.Add("LD0.LPHD1.PhyNam.eOrdNum"); //Edition 1 parameter
                        if (!this.ReadOrderCodeParameters(nso, commHelper, parameterNames, parameters) || parameters.Count < 1)
                        {
                            // The arguments restore the edition captured at the start. Example:
                            // iedEdition Edition2 and pcmEdition Edition1 set the IED edition to
                            // Edition1 above. This call sees two different editions, clears the AD
                            // paths and cache again, and sets the IED edition back to Edition2.
                            ResetTypeDataAndSclEdition(pcmEdition, iedEdition);

                            MessageBox.Show(Dyn_WizardUITexts.readingOrderCodeFailed, String.Format(Dyn_WizardUITexts.readingOrderCodeCaption, iedType),
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }

                    // Version characters are taken only when the code has exactly
                    // ORDER_CODE_LENGTH characters. Otherwise t_version1 stays empty and is still
                    // passed on to the version lookup and the Edition 2 check.
                    t_OrderCode = parameters[0].Value.ToString().Trim();
                    string t_version1 = string.Empty;
                    if(t_OrderCode.Length == ConPackUtilities.ORDER_CODE_LENGTH)
                    {
                        t_version1 = t_OrderCode.Substring(ConPackUtilities.VER_INFO_LOC, 2);
                    }

                    //Set the OrderCode property value for particular IED
                    if (nso.Dso.HasProperty("OrderCode"))
                    {
                        nso.Dso.SetPropertyValue("OrderCode", t_OrderCode);
                    }

                    // The parameter names instance is created again after the order code has been
                    // stored on the object, before further names are added.
                    iParNames = ParameterNamesFactory.GetParameterNamesInstance(nso, SclEdition.Of.PCM);

                    OrderCodeVersionInfo version = ConPackUtilities.GetOrderCodeVersionInfo(nso, t_version1);

                    // An order code version without Edition 2 support forces Edition1. It is
                    // forced both in the local iedEdition, which the later reset restores, and on
                    // iedNso.
                    if (!IsEdition2_Supported(t_version1))
                    {
                        iedEdition = SclEdition.Scl61850Editions.Edition1;
                        iedNso.SetSclEdition(SclEdition.Scl61850Editions.Edition1, SclEdition.Of.IED);
                    }

                    // Added to the list that still holds the order code name that succeeded, so
                    // the final read returns the order code first, then the software revision.
                    parameterNames.Add(iParNames.IEDSoftwareRevision);

                    if (version != null)
                    {
                        // OrderCategory is requested only for IED versions below 2.0, so for those
                        // it lands at index 2. Otherwise the product version, when requested,
                        // takes index 2. ParseOrderCodeParameters relies on exactly this order.
                        if (version.IEDVersion < new Version(2, 0))
                        {
                            parameterNames.Add(iParNames.OrderCategory);

                        }

                        if (!string.IsNullOrEmpty(iParNames.ProductVersion))
                        {
                            parameterNames.Add(iParNames.ProductVersion);
                        }
                    }

                    // A fresh list drops the order code already read, so the final read fills
                    // indices from zero in the order of parameterNames.
                    parameters = new List<PCMInterfaces.Communication.PCMParameterDescription>();
                }

                // Success needs both a clean read and at least one value. The original IED edition
                // is restored before parsing in both outcomes.
                if (ReadOrderCodeParameters(nso, commHelper, parameterNames, parameters) && parameters.Count > 0)
                {
                    ResetTypeDataAndSclEdition(pcmEdition, iedEdition);
                    // The parsed values overwrite the out strings; a parse failure makes the whole
                    // read return false.
                    readSucc = ParseOrderCodeParameters(nso, parameters, ref t_OrderCode, ref t_IED_version, ref t_ProductTypeCode, ref t_ProductVersion);
                }
                else
                {
                    readSucc = false;
                    MessageBox.Show(Dyn_WizardUITexts.readingOrderCodeFailed, String.Format(Dyn_WizardUITexts.readingOrderCodeCaption, iedType),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ResetTypeDataAndSclEdition(pcmEdition, iedEdition);
                }

                // Reset the progress reporting
                progress = null;

            }
            else
            {
                // An offline or unknown device state shows the communication error and returns
                // false with empty out values.
                readSucc = false;
                MessageBox.Show(Dyn_WizardUITexts.CommunicationError, Dyn_WizardUITexts.commError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            commHelper = null;

            // Reached on every path except the two early returns. Progress listeners are notified
            // once the read has finished, whatever its result.
            OnReportProgressEvent();
            return readSucc;
        }

        private bool ReadOrderCodeParameters(
            PCMInterfaces.IPCMNavigatorStructureObject nso,
            CommunicationHelper commHelper,
            System.Collections.Generic.List<string> parameterNames,
            System.Collections.Generic.List<PCMInterfaces.Communication.PCMParameterDescription> parameters)
        {
            // Opens a session, appends the values returned for parameterNames to the caller's
            // list, and always closes the session in finally. The list is appended to and never
            // cleared, so callers must pass an empty list when they read values by index.
            bool result = true;
            try
            {
                commHelper.BeginSession(nso);
                parameters.AddRange(commHelper.ReadParameter(nso, parameterNames, 5));
            }
            catch (Exception ex)
            {
                // An exception is logged through PCMToolMessage and reported as false. A call that
                // succeeds but returns no values still returns true, so callers also check the
                // count.
                result = false;
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("ReadOrderCode: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
            finally
            {
                commHelper.EndSession();
            }

            return result;
        }

        private bool ParseOrderCodeParameters(
            PCMInterfaces.IPCMNavigatorStructureObject nso,
            List<PCMInterfaces.Communication.PCMParameterDescription> parameters,
            ref string t_OrderCode,
            ref string t_IED_version,
            ref string t_ProductTypeCode,
            ref string t_ProductVersion)
        {
            // Values are read by position: 0 is the order code and 1 is the IED software revision.
            // Index 2 becomes the product version for IED versions from 6.1 upwards, or the
            // product type code below 2.0; versions from 2.0 to below 6.1 ignore it.
            bool result = true;
            try
            {
                string IEDName = "";
                if (iedNso.Dso.HasProperty("IEDType"))
                    IEDName = iedNso.Dso.GetPropertyValue("IEDType").ToString();

                t_ProductTypeCode = string.Empty;
                // The two branches differ only in which value gets the "&R" check: the order code
                // for RED615 and 611-series types, the product type code for all others.
                if (IEDName == "RED615" || IEDName.Contains(IED_611_SERIES))
                {
                    t_OrderCode = parameters[0].Value.ToString().Trim();
                    t_IED_version = parameters[1].Value.ToString().Trim();
                    string t_version = t_OrderCode.Substring(ConPackUtilities.VER_INFO_LOC, 2);
                    OrderCodeVersionInfo version = ConPackUtilities.GetOrderCodeVersionInfo(nso, t_version);
                    if (parameters.Count > 2)
                    {
                        if (version.IEDVersion >= new Version(6, 1))
                        {
                            t_ProductVersion = parameters[2].Value.ToString().Trim();
                        }
                        else if (version.IEDVersion < new Version(2, 0))
                        {
                            t_ProductTypeCode = parameters[2].Value.ToString().Trim();
                        }
                    }

                    // A 20-character value ending in "&R" is cut to its first 18 characters, and a
                    // warning is shown. Example: "ABCDEFGHIJKLMNOPQR&R" becomes
                    // "ABCDEFGHIJKLMNOPQR".
                    if (t_OrderCode.Length == 20 && t_OrderCode.Substring(18, 2) == "&R")
                    {
                        t_OrderCode = t_OrderCode.Substring(0, 18);
                        MessageBox.Show(Dyn_WizardUITexts.rdTool_generatedOrderCode, String.Format(Dyn_WizardUITexts.readingOrderCodeCaption, IEDName),
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    t_OrderCode = parameters[0].Value.ToString().Trim();
                    t_IED_version = parameters[1].Value.ToString().Trim();
                    string t_version = t_OrderCode.Substring(ConPackUtilities.VER_INFO_LOC, 2);
                    OrderCodeVersionInfo version = ConPackUtilities.GetOrderCodeVersionInfo(nso, t_version);
                    if (parameters.Count > 2)
                    {
                        if (version.IEDVersion >= new Version(6, 1))
                        {
                            t_ProductVersion = parameters[2].Value.ToString().Trim();
                        }
                        else if (version.IEDVersion < new Version(2, 0))
                        {
                            t_ProductTypeCode = parameters[2].Value.ToString().Trim();
                        }
                    }
                    if (t_ProductTypeCode.Length == 20 && t_ProductTypeCode.Substring(18, 2) == "&R")
                    {
                        t_ProductTypeCode = t_ProductTypeCode.Substring(0, 18);
                        MessageBox.Show(Dyn_WizardUITexts.rdTool_generatedOrderCode, String.Format(Dyn_WizardUITexts.readingOrderCodeCaption, IEDName),
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                // remove the AD cache
                string currentAd = ConPackUtilities.GetADFilePath(nso);
                // The AD path is taken before PopulateOrderCodeControls runs, so the file deleted
                // is the one set before the controls were refreshed. Its ADFileLocation entry in
                // TIGER_CONF is cleared only when that file existed.
                this.PopulateOrderCodeControls();
                if (File.Exists(currentAd))
                {
                    File.Delete(currentAd);
                    if (nso.Dso.HasPropertyTable("TIGER_CONF"))
                        nso.Dso.SetPropertyValue("ADFileLocation", "TIGER_CONF", null);
                }
            }
            catch
            {
                // Any exception makes the result false, for example fewer than two values, an
                // order code too short for Substring, or no version info when a third value
                // exists. Ref values assigned before the exception stay changed.
                result = false;
            }
            return result;
        }

        private bool? IsOnline(CommunicationHelper commHelper)
        {
            // The nullable result of IsDeviceOnline is returned unchanged. An exception is shown
            // to the user in a message box and turned into false, so callers do not see it.
            bool? is_online = false;
            try
            {
                is_online = commHelper.IsDeviceOnline(nso, CommunicationHelper.CommunicationProtocol.TCPIP_OR_SPA_OR_OPC);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Dyn_WizardUITexts.CommunicationError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return is_online;
        }

        private void ResetTypeDataAndSclEdition(
            SclEdition.Scl61850Editions iedSclEdition,
            SclEdition.Scl61850Editions pcmSclEdition)
        {
            // reset type data and sclEdition
            if (iedSclEdition != pcmSclEdition)
            {
                // Runs only when the two editions differ. It drops the AD file paths and cached
                // type templates, then sets the IED edition to the second argument, the
                // pcmSclEdition parameter.
                ConPackUtilities.SetADFilePath(nso, string.Empty);
                ConPackUtilities.SetADModulesFilePath(nso, string.Empty);
                ConPackUtilities.DataTypeTemplates.UnloadCache(nso);
                nso.SetSclEdition(pcmSclEdition, SclEdition.Of.IED);
            }
        }
        #endregion

        #region private functions
        private static string remove_tabs(string t_text)
        {
            // Removes every tab character, for example "A\tB\t" becomes "AB"; other whitespace is
            // kept.
            return t_text.Replace("\t", "");
        }

        /// <summary>
        /// This function will clear all the textbox content of the ordercode form
        /// </summary>
        private void ClearOrderNumberTextFields()
        {
            // The fifteen main-page text boxes are always cleared.
            txtMounting.Clear();
            txtStandard.Clear();
            txtMainApp.Clear();
            txtFunctionalApp.Clear();
            txtAIO.Clear();
            txtBIO.Clear();
            txtCommSerial.Clear();
            txtCommEthernet.Clear();
            txtCommProtocol.Clear();
            txtLanguage.Clear();
            txtFrontPanel.Clear();
            txtOption_1.Clear();
            txtOption_2.Clear();
            txtPowerSupply.Clear();
            txtVersion.Clear();
            // The REx611 page text boxes are cleared only for 611-series object types, whose page
            // holds eleven fields.
            if (this.nso.PCMObjectType.Name.EndsWith(IED_611_SERIES))
            {
                rex611OrderCodePage.txtMounting.Clear();
                rex611OrderCodePage.txtStandard.Clear();
                rex611OrderCodePage.txtFunctionalApp.Clear();
                rex611OrderCodePage.txtAIO.Clear();
                rex611OrderCodePage.txtCommEthernet.Clear();
                rex611OrderCodePage.txtCommProtocol.Clear();
                rex611OrderCodePage.txtLanguage.Clear();
                rex611OrderCodePage.txtOption_1.Clear();
                rex611OrderCodePage.txtOption_2.Clear();
                rex611OrderCodePage.txtPowerSupply.Clear();
                rex611OrderCodePage.txtVersion.Clear();
            }
        }

        /// <summary>
        /// This function will clear all the combo boxes of the order code form
        /// </summary>
        private void ClearOrderNumberCombos()
        {
            // ClearComboBox clears both the items and the text of each of the fifteen main-page
            // combos.
            ClearComboBox(this.cmbMounting);
            ClearComboBox(this.cmbStandard);
            ClearComboBox(this.cmbMainApp);
            ClearComboBox(this.cmbFunctionalApp);
            ClearComboBox(this.cmbAIO);
            ClearComboBox(this.cmbBIO);
            ClearComboBox(this.cmbCommSerial);
            ClearComboBox(this.cmbCommEthernet);
            ClearComboBox(this.cmbCommProtocol);
            ClearComboBox(this.cmbLanguage);
            ClearComboBox(this.cmbFrontPanel);
            ClearComboBox(this.cmbOption_1);
            ClearComboBox(this.cmbOption_2);
            ClearComboBox(this.cmbPowerSupply);
            ClearComboBox(this.cmbVersion);
            // Clear OrderCodePage611 combo boxes
            if (this.nso.PCMObjectType.Name.EndsWith(IED_611_SERIES))
            {
                // The REx611 page combos are cleared directly, not through ClearComboBox. Items
                // are cleared first, then the texts are set to empty, in the same order
                // ClearComboBox uses.
                rex611OrderCodePage.comboBoxCase.Items.Clear();
                rex611OrderCodePage.comboBoxStandard.Items.Clear();
                rex611OrderCodePage.comboBoxConfiguration.Items.Clear();
                rex611OrderCodePage.comboBoxAIMIo.Items.Clear();
                rex611OrderCodePage.comboBoxCommModule.Items.Clear();
                rex611OrderCodePage.comboBoxComProtocol.Items.Clear();
                rex611OrderCodePage.comboBoxLanguage.Items.Clear();
                rex611OrderCodePage.comboBoxOption1.Items.Clear();
                rex611OrderCodePage.comboBoxOption2.Items.Clear();
                rex611OrderCodePage.comboBoxPowerSupply.Items.Clear();
                rex611OrderCodePage.comboBoxVersion.Items.Clear();
                rex611OrderCodePage.comboBoxCase.Text = "";
                rex611OrderCodePage.comboBoxStandard.Text = "";
                rex611OrderCodePage.comboBoxConfiguration.Text = "";
                rex611OrderCodePage.comboBoxAIMIo.Text = "";
                rex611OrderCodePage.comboBoxCommModule.Text = "";
                rex611OrderCodePage.comboBoxComProtocol.Text = "";
                rex611OrderCodePage.comboBoxLanguage.Text = "";
                rex611OrderCodePage.comboBoxOption1.Text = "";
                rex611OrderCodePage.comboBoxOption2.Text = "";
                rex611OrderCodePage.comboBoxPowerSupply.Text = "";
                rex611OrderCodePage.comboBoxVersion.Text = "";
            }
        }

        private void ClearComboBox(ComboBox cmb)
        {
            ControlUtils.SafeInvoke(cmb,
                delegate
                {
                    // BeginUpdate and EndUpdate bracket the changes, so the combo is not redrawn
                    // between clearing the items and resetting the text.
                    cmb.BeginUpdate();
                    cmb.Items.Clear();
                    cmb.Text = "";
                    cmb.EndUpdate();
                }, false);
        }
        #endregion
    }
}
