/*
 * Builds the order-code page of the wizard: each hardware slot combo narrows the software-version
 * options offered in its paired combo, and each change is checked against limits on I/O channels,
 * points and sensor modules. The slot composition is a dash-separated string.
 * GetNumberofIOChannels, GetTotalPoints and GetNumberOfSensorModules turn it into counts that
 * CheckRuleValidity and CheckPowerSupply compare with version-dependent limits. A yellow back
 * color is the shared flag for an invalid combo: rule checks set it, IsValidOrderNumberFields
 * reads it, and the button logic uses it to enable or disable Next and Generate. The
 * asSwCollection field carries each filtered software list from FilterisedOptions back to the
 * position handlers.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
    using DRAVEVIO.PCM.PCMConfigurationWizard;
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.RIO.CustomizedOrderCodePages;
    using DRAVEVIO.PCM.SCLHandlerCommon;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;
    using Crownwood.DotNetMagic.Controls;
    using Crownwood.DotNetMagic.Forms;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Resources;
    using System.Windows.Forms;

    public partial class ConfigurationWizardRIO : WizardDialog, IPCMConfigurationWizard, IProgressReportingDispatcher
    {
        /// <summary>
        /// This method will filter the value of software version which needs to show in cmbSWComMod of
        /// based on the selection in cmbHWComMod. 
        /// </summary>
        private void FilterisedOptions(ComboBox HwComboBox, ComboBox SwComboBox, string SoftwareVersion, ArrayList RulesList, bool removeSwCmbBoxEventHandler = false)
        {
            // Any exception is reported through PCMToolMessage and swallowed, so SwComboBox can be
            // left partly rebound if ProcessSWVersionOptions or the binding throws.
            try
            {
                // Assigning DataSource below can raise SwComboBox's SelectedIndexChanged, so a
                // caller can detach cmbSWComMod_SelectedIndexChanged first. The handler is not
                // reattached in this method, so that caller must add it back itself.
                if (removeSwCmbBoxEventHandler)
                {
                    SwComboBox.SelectedIndexChanged -= cmbSWComMod_SelectedIndexChanged;
                }
                // A filtered list is built only for a real selection whose Name is not
                // NotConfigStr, compared case-insensitively. A null selection or the
                // not-configured entry goes to the else branch and clears the software combo.
                if ((( HwComboBox.SelectedItem!= null) && !((OrderDisplayValuePair)HwComboBox.SelectedItem).Name.Equals(NotConfigStr,StringComparison.InvariantCultureIgnoreCase)))
                {
                    // The selected hardware Value, the software-version key and the rule list are
                    // handed to ProcessSWVersionOptions. The result is kept in the asSwCollection
                    // field so the calling handler can read it back once this method returns.
                    asSwCollection = ConPackUtilitiesRIO.OrderNumber.ProcessSWVersionOptions(((OrderDisplayValuePair)(HwComboBox.SelectedItem)).Value, SoftwareVersion, ref RulesList);
                    // Binding happens after asSwCollection is set, so the combo and the field
                    // refer to the same collection.
                    SwComboBox.DataSource = asSwCollection;
                    // The "name" and "value" members must match properties on the items
                    // ProcessSWVersionOptions returns, or the combo cannot resolve what to display
                    // and return.
                    SwComboBox.DisplayMember = "name";
                    SwComboBox.ValueMember = "value";
                }
                else
                {
                    // DataSource is cleared before Text is set, because a bound combo shows its
                    // list items rather than free text. This branch leaves asSwCollection
                    // untouched, so a caller that reads it afterwards gets whatever the last
                    // filtered call stored.
                    SwComboBox.DataSource = null;
                    SwComboBox.Text = NotConfigStr;
                }
            }
            catch (Exception ex)
            {
                // The message is prefixed with the method name. The exception is not rethrown.
                new PCMToolMessage("FilterisedOptions:" + ex.Message);
            }
        }

        /// <summary>
        /// Hadling the SelectedIndexChanged event of the HWComboboxes
        /// </summary>
        private void HwComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A hardware change routed here only re-evaluates the button states. It does not
            // filter any software list.
            SetGenerateAndNextButtonEnabledProperty();
        }
        /// <summary>
        /// This meethod indiactes to enable and disable buttons(Generate , Next)
        /// </summary>
        private void SetGenerateAndNextButtonEnabledProperty()
        {
            // Two codes are compared below: the one already stored on nso and the one assembled
            // from the current combo selections. When they are equal, the user has changed nothing
            // since the last generation.
            string strOrderCode = string.Empty;
            string strOrderCodeToTest = string.Empty;
        
            try
            {
                strOrderCode = ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso);
                strOrderCodeToTest = GetOrderCodeFromFields();
                // Defaults are Next disabled and Generate enabled. Every branch below overrides
                // one or both, and the catch keeps whatever was set before the exception.
                parentWizard.EnableNextButton = Status.No;
                btnOrderCodeGenerate.Enabled = true;

                if (!onlinePathSelected)
                {
                    // A '-' at index 9 of the assembled code means that position is still
                    // unfilled, so both buttons are disabled. A non-empty code shorter than ten
                    // characters throws here and lands in the catch, which leaves the defaults set
                    // above.
                    if (!strOrderCodeToTest.Equals(string.Empty, StringComparison.InvariantCultureIgnoreCase) && strOrderCodeToTest[9].ToString().Equals("-", StringComparison.InvariantCultureIgnoreCase))
                    {
                        parentWizard.EnableNextButton = Status.No;
                        btnOrderCodeGenerate.Enabled = false;
                    }
                    else if (strOrderCodeToTest.Equals(strOrderCode, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The fields match the stored code, so there is nothing new to generate
                        // and Generate is disabled. Inside the composition-update tool, Next also
                        // requires IsSCMModuleAvailable to be true. Elsewhere Next is always
                        // allowed.
                        if (this.IsFromCompositionUpdateTool())
                        {
                            if (IsSCMModuleAvailable())
                            {
                                parentWizard.EnableNextButton = Status.Yes;
                            }
                            else
                            {
                                parentWizard.EnableNextButton = Status.No;
                            }
                            
                            btnOrderCodeGenerate.Enabled = false;
                        }
                        else
                        {
                            parentWizard.EnableNextButton = Status.Yes;
                            btnOrderCodeGenerate.Enabled = false;
                        }
                    }
                    else
                    {
                        // The fields differ from the stored code, so Generate keeps its enabled
                        // default. Next is allowed only when InvalidCmbBoxExist reports no invalid
                        // combo.
                        if (!this.InvalidCmbBoxExist())
                        {
                            parentWizard.EnableNextButton = Status.Yes;
                        }
                    }
                }
                else
                {

                    // On the online path the index-9 check and the code comparison are skipped.
                    // Only the composition-update tool enables Next; otherwise Generate must be
                    // used first.
                    if (this.IsFromCompositionUpdateTool())
                    {
                        parentWizard.EnableNextButton = Status.Yes;
                    }
                    else
                    {
                        parentWizard.EnableNextButton = Status.No;
                        btnOrderCodeGenerate.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {

                // Two messages are shown: the technical one carrying the exception text, then the
                // localized resource text.
                new PCMToolMessage("SetGenerateAndNextButtonEnabledProperty: " + ex.Message);
                new PCMToolMessage(resourceManager.GetString("UnableToSetEnabledProperty"));
            }
        }
        /// <summary>
        /// This method checks whether OrderCode is valid or not
        /// </summary>
        public bool IsValidOrderCode(string orderCode)
        {

            // Null or empty input is rejected before any indexing.
            if (string.IsNullOrEmpty(orderCode))
            {
                return false;
            }

            // The && short-circuits, so index 9 is read only after the length matches
            // ORDER_CODE_LENGTH. A code of the right length with '-' at index 9 still returns
            // false, because that character marks an unfilled position.
            if ((orderCode.Length == ConPackUtilitiesRIO.ORDER_CODE_LENGTH) && (!orderCode[9].ToString().Equals("-", StringComparison.InvariantCultureIgnoreCase)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Hadling the SelectedIndexChanged event of the HWPosition1 Combobox
        /// </summary>
        private void cmbHWPosition1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The order matters. FilterisedOptions fills asSwCollection, the next line copies
                // it into the shared OrderNumber slot list, and only then are the buttons
                // re-evaluated. Every position handler shares asPositionRule and differs only in
                // its controls, key string and target list.
                FilterisedOptions(cmbHWPosition1, cmbSWPosition1, "Postion1SW", ConPackUtilitiesRIO.OrderNumber.asPositionRule);
                // The copy must follow the filter call. If the hardware selection was cleared,
                // asSwCollection still holds the previous list, and that list is what gets stored
                // here.
                ConPackUtilitiesRIO.OrderNumber.asSWPosition1 = this.asSwCollection;
                SetGenerateAndNextButtonEnabledProperty();
            }
            catch (Exception ex)
            {
                new PCMToolMessage("cmbHWPosition1_SelectedIndexChanged:" + ex.Message);
            }
        }
        /// <summary>
        /// Hadling the SelectedIndexChanged event of the HWPosition2 Combobox
        /// </summary>
        private void cmbHWPosition2_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Same sequence as position 1, using the position 2 hardware and software combos,
                // the "Postion2SW" key and asSWPosition2.
                FilterisedOptions(cmbHWPosition2, cmbSWPosition2, "Postion2SW", ConPackUtilitiesRIO.OrderNumber.asPositionRule);
                ConPackUtilitiesRIO.OrderNumber.asSWPosition2 = this.asSwCollection;
                SetGenerateAndNextButtonEnabledProperty();
            }
            catch (Exception ex)
            {
                new PCMToolMessage("cmbHWPosition1_SelectedIndexChanged:" + ex.Message);
            }
        }

        /// <summary>
        /// Hadling the SelectedIndexChanged event of the HWPosition3 Combobox
        /// </summary>
        private void cmbHWPosition3_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Same sequence for position 3. The catch text is the same literal used by every
                // position handler.
                FilterisedOptions(cmbHWPosition3, cmbSWPosition3, "Postion3SW", ConPackUtilitiesRIO.OrderNumber.asPositionRule);
                ConPackUtilitiesRIO.OrderNumber.asSWPosition3 = this.asSwCollection;
                SetGenerateAndNextButtonEnabledProperty();
            }
            catch (Exception ex)
            {
                new PCMToolMessage("cmbHWPosition1_SelectedIndexChanged:" + ex.Message);
            }
        }
        /// <summary>
        /// Hadling the SelectedIndexChanged event of the HWPosition4 Combobox
        /// </summary>
        private void cmbHWPosition4_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Same sequence for position 4, storing into asSWPosition4.
                FilterisedOptions(cmbHWPosition4, cmbSWPosition4, "Postion4SW", ConPackUtilitiesRIO.OrderNumber.asPositionRule);
                ConPackUtilitiesRIO.OrderNumber.asSWPosition4 = this.asSwCollection;
                SetGenerateAndNextButtonEnabledProperty();
            }
            catch (Exception ex)
            {
                new PCMToolMessage("cmbHWPosition1_SelectedIndexChanged:" + ex.Message);
            }
        }
        /// <summary>
        /// Hadling the SelectedIndexChanged event of the HWPosition5 Combobox
        /// </summary>
        private void cmbHWPosition5_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Same sequence for position 5, storing into asSWPosition5.
                FilterisedOptions(cmbHWPosition5, cmbSWPosition5, "Postion5SW", ConPackUtilitiesRIO.OrderNumber.asPositionRule);
                ConPackUtilitiesRIO.OrderNumber.asSWPosition5 = this.asSwCollection;
                SetGenerateAndNextButtonEnabledProperty();
            }
            catch (Exception ex)
            {
                new PCMToolMessage("cmbHWPosition1_SelectedIndexChanged:" + ex.Message);
            }
        }
        /// <summary>
        /// Hadling the SelectedIndexChanged event of the HWPosition6 Combobox
        /// </summary>
        private void cmbHWPosition6_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Same sequence for position 6, storing into asSWPosition6.
                FilterisedOptions(cmbHWPosition6, cmbSWPosition6, "Postion6SW", ConPackUtilitiesRIO.OrderNumber.asPositionRule);
                ConPackUtilitiesRIO.OrderNumber.asSWPosition6 = this.asSwCollection;
                SetGenerateAndNextButtonEnabledProperty();
            }
            catch (Exception ex)
            {
                new PCMToolMessage("cmbHWPosition1_SelectedIndexChanged:" + ex.Message);
            }
        }
        /// <summary>
        /// Hadling the SelectedIndexChanged event of the HWPosition7 Combobox
        /// </summary>
        private void cmbHWPosition7_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Same sequence for position 7, storing into asSWPosition7.
                FilterisedOptions(cmbHWPosition7, cmbSWPosition7, "Postion7SW", ConPackUtilitiesRIO.OrderNumber.asPositionRule);
                ConPackUtilitiesRIO.OrderNumber.asSWPosition7 = this.asSwCollection;
                SetGenerateAndNextButtonEnabledProperty();
            }
            catch (Exception ex)
            {
                new PCMToolMessage("cmbHWPosition1_SelectedIndexChanged:" + ex.Message);
            }
        }
        /// <summary>
        /// Hadling the SelectedIndexChanged event of the HWPosition8 Combobox
        /// </summary>
        private void cmbHWPosition8_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Same sequence for position 8, storing into asSWPosition8.
                FilterisedOptions(cmbHWPosition8, cmbSWPosition8, "Postion8SW", ConPackUtilitiesRIO.OrderNumber.asPositionRule);
                ConPackUtilitiesRIO.OrderNumber.asSWPosition8 = this.asSwCollection;
                SetGenerateAndNextButtonEnabledProperty();
            }
            catch (Exception ex)
            {
                new PCMToolMessage("cmbHWPosition1_SelectedIndexChanged:" + ex.Message);
            }
        }
        /// <summary>
        /// Hadling the SelectedIndexChanged event of the HWPosition9 Combobox
        /// </summary>
        private void cmbHWPosition9_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Same sequence for position 9, storing into asSWPosition9.
                FilterisedOptions(cmbHWPosition9, cmbSWPosition9, "Postion9SW", ConPackUtilitiesRIO.OrderNumber.asPositionRule);
                ConPackUtilitiesRIO.OrderNumber.asSWPosition9 = this.asSwCollection;
                SetGenerateAndNextButtonEnabledProperty();
            }
            catch (Exception ex)
            {
                new PCMToolMessage("cmbHWPosition1_SelectedIndexChanged:" + ex.Message);
            }
        }
        /// <summary>
        /// Hadling the SelectedIndexChanged event of the HWPosition10 Combobox
        /// </summary>
        private void cmbHWPosition10_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Same sequence for position 10, storing into asSWPosition10.
                FilterisedOptions(cmbHWPosition10, cmbSWPosition10, "Postion10SW", ConPackUtilitiesRIO.OrderNumber.asPositionRule);
                ConPackUtilitiesRIO.OrderNumber.asSWPosition10 = this.asSwCollection;
                SetGenerateAndNextButtonEnabledProperty();
            }
            catch (Exception ex)
            {
                new PCMToolMessage("cmbHWPosition1_SelectedIndexChanged:" + ex.Message);
            }
        }

        /// <summary>
        /// Set the back color of the comboboxes which are not equal to not configured as yellow
        /// </summary>
        private void setBackColorYellowToCombobox()
        {
            // The ten slot combos are listed in position order. When a limit is exceeded, the
            // whole configured set is flagged rather than the single combo that changed.
            List<ComboBox> LstComboBox = new
            List<ComboBox>()
            {
              cmbPosition1,
              cmbPosition2,
              cmbPosition3,
              cmbPosition4,
              cmbPosition5,
              cmbPosition6,
              cmbPosition7,
              cmbPosition8,
              cmbPosition9,
              cmbPosition10
             };
            foreach (var item in LstComboBox)
            {
                // Combos showing NotConfigStr keep their current color. Yellow here is the same
                // flag that IsValidOrderNumberFields and the power-supply reset loop read.
                if (!item.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    item.BackColor = Color.Yellow;
                }
            }
        }

        /// <summary>
        /// Set the back color of the comboboxes which are not equal to not configured as white
        /// </summary>
        private void setWindowColorToCombobox()
        {
            // Same ten combos as setBackColorYellowToCombobox, used to clear the flag once the
            // composition is back within limits.
            List<ComboBox> LstComboBox = new
            List<ComboBox>()
            {
                cmbPosition1,
                cmbPosition2,
                cmbPosition3,
                cmbPosition4,
                cmbPosition5,
                cmbPosition6,
                cmbPosition7,
                cmbPosition8,
                cmbPosition9,
                cmbPosition10
              };

            foreach (var item in LstComboBox)
            {
                // Only configured combos are reset to the window color. A combo that turned yellow
                // and then went back to not configured stays yellow and keeps blocking
                // IsValidOrderNumberFields.
                if (!item.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    item.BackColor = SystemColors.Window;
                }
            }

        }
        /// <summary>
        /// This method returns index of the combobox against each character, string representation displayed in the combobox
        /// </summary>
        /// <param name="ctrl">combobox on each character displayed</param>
        /// <param name="charIndex">character index in the OrderCode string</param>
        public int GetComboBoxIndex(ComboBox ctrl, int charIndex)
        {
            // Returns the position in ctrl.Items of the item whose Value equals the stored
            // order-code character at charIndex. For example, if that character is "B" and the
            // item values are A, B, C, the result is 1.
            int intIndex = 0;
            // This read is outside the try, so an exception here, including ToString on a null
            // property value, propagates to the caller.
            string strOrderCode =nso.Dso.GetPropertyValue("OrderCode").ToString();
            string strValue = string.Empty;
            ComboBox.ObjectCollection cmbCollection = ctrl.Items;
            try
            {
                // With no stored code, the first item (index 0) is chosen.
                if (string.IsNullOrEmpty(strOrderCode))
                {
                    return intIndex;
                }
                // A charIndex beyond the code length throws, and the catch turns it into 0.
                strValue = strOrderCode[charIndex].ToString();
                // Each item is cast to OrderDisplayValuePair by the foreach. Any other item type
                // throws InvalidCastException and the result becomes 0.
                foreach (OrderDisplayValuePair item in cmbCollection)
                {
                    
                    if (item.Value.Equals(strValue, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return intIndex;
                    }
                    else
                    {
                        intIndex++;
                    }
                }
                // With no match the result is also 0, so a caller cannot tell a miss from a match
                // on the first item.
                intIndex = 0;
            }
            catch (Exception ex)
            {
                intIndex = 0;

                new PCMToolMessage("GetComboBoxIndex : " + ex.Message);
            }
            return intIndex;
        }
        /// <summary>
        /// Method to check if the slot composition is not exceeding the maximum limit of power supply. 
        /// </summary>
        /// <param name="type">Enum value wherein the control in which the combobox value has changed is passed to the method</param>
        /// <param name="cmbCtrl">the control in which the combobox value has changed</param>
        private void CheckRuleValidity(OrderNumber.FieldType type, ref ComboBox cmbCtrl)
        {
            string strMsgMaxConfChannels = resourceManager.GetString("morethanMaxChannels");
            string strConfigPwrExcdPwrsply = resourceManager.GetString("powerLoadExceededForBothPowerSupply");
            string strConfigMaxSec = resourceManager.GetString("maxSensorModuleSupport");

            // Default sensor-module limit. It is raised to 5 below for versions greater than 1.5.
            int maxNoOfSensorModule = 2;
            int numberOfIOChannels = 0;
            int totalNumberOfPoints = 0;
            int numberOfSensorModules = 0;
            string selectedOrderCode = string.Empty;
            Version modVersion = new Version(1, 0);
            string msgHeading = string.Empty;
            // This local starts false and is not assigned anywhere in this method. The else branch
            // further down reads the field of the same name instead.
            bool isOrderCodePageEnteredFromBack = false;
            string strOrderCode = string.Empty;
            // The message-box title depends on whether the wizard runs inside the
            // composition-update tool.
            if (IsFromCompositionUpdateTool())
            {
                msgHeading = resourceManager.GetString("CompositionUpdateWizard");
            }
            else
            {
                msgHeading = resourceManager.GetString("configurationWizard");
            }
            // A null or empty composition skips every rule check, but the button logic after the
            // switch still runs.
            strSlotComposition =Convert.ToString(GetModuleComposition("-"));
            if (!string.IsNullOrEmpty(strSlotComposition))
            {
                switch (type)
                {
                    // A communication-module change can move the IED version across the 1.2
                    // boundary. Below 1.2 the load is measured in I/O channels against
                    // SINGLE_PSM_LIMITED_CHANNELS, from 1.2 on in points against
                    // SINGLE_PSM_LIMITED_POINT.
                    case OrderNumber.FieldType.CommunicationModule:
                        CheckPowerSupply(strSlotComposition, type);
                        selectedOrderCode = this.GetOrderCodeFromFields();
                        // Version.Parse is outside any try here, so a version string it cannot
                        // parse throws out of this method.
                        modVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(selectedOrderCode));
                        if (modVersion < new Version(1, 2))
                        {
                            numberOfIOChannels = GetNumberofIOChannels(strSlotComposition);
                            if (numberOfIOChannels > SINGLE_PSM_LIMITED_CHANNELS)
                            {
                                if (cmbPowerSupply2.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // When one supply cannot carry the load and the second is
                                    // still not configured, its entry at index 1 is selected
                                    // automatically. Setting SelectedIndex in code raises that
                                    // combo's SelectedIndexChanged event.
                                    cmbPowerSupply2.SelectedIndex = 1;
                                }
                            }
                        }
                        else
                        {
                            totalNumberOfPoints = GetTotalPoints(strSlotComposition);
                            if (totalNumberOfPoints > SINGLE_PSM_LIMITED_POINT)
                            {
                                if (cmbPowerSupply2.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    cmbPowerSupply2.SelectedIndex = 1;
                                }
                            }
                        }
                        break;

                    case OrderNumber.FieldType.Position1:
                    case OrderNumber.FieldType.Position2:
                    case OrderNumber.FieldType.Position3:
                    case OrderNumber.FieldType.Position4:
                    case OrderNumber.FieldType.Position5:
                    case OrderNumber.FieldType.Position6:
                    case OrderNumber.FieldType.Position7:
                    case OrderNumber.FieldType.Position8:
                    case OrderNumber.FieldType.Position9:
                    case OrderNumber.FieldType.Position10:
                        // All three counts are computed because a slot change can push any of them
                        // over its limit. GetNumberofIOChannels also refreshes the
                        // configured-channel label.
                        numberOfIOChannels = GetNumberofIOChannels(strSlotComposition);
                        totalNumberOfPoints = GetTotalPoints(strSlotComposition);
                        numberOfSensorModules = GetNumberOfSensorModules(strSlotComposition);
                        modVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(GetOrderCodeFromFields()));

                        // A version with a build part, such as 1.5.0, compares greater than new
                        // Version(1, 5), because the undefined build of the latter counts lower.
                        // For example, with 3 sensor modules, version 1.6 allows up to 5 and
                        // passes, while version 1.4 keeps the limit at 2 and fails.
                        if (modVersion > new Version(1, 5))
                        {
                            maxNoOfSensorModule = 5;
                        }

                        // The non-short-circuit | evaluates both sides. A violation is any of:
                        // channels above maxIo, points above MAX_POINTS, or sensor modules above
                        // the limit.
                        if (!(numberOfIOChannels <= maxIo && totalNumberOfPoints <= MAX_POINTS)| (numberOfSensorModules > maxNoOfSensorModule))
                        {
                            setBackColorYellowToCombobox();
                            // Only one message is shown, chosen in the order channels, points,
                            // sensors, even when several limits are exceeded.
                            if (numberOfIOChannels > maxIo)
                            {
                               
                                MessageBox.Show(strMsgMaxConfChannels, msgHeading, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                            else if (totalNumberOfPoints > MAX_POINTS)
                            {
                                
                                MessageBox.Show(strConfigPwrExcdPwrsply, msgHeading, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                            else if (numberOfSensorModules > maxNoOfSensorModule)
                            {
                                MessageBox.Show(strConfigMaxSec,msgHeading,MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                            }
                            // Reverting the combo that triggered the check to index 0 discards the
                            // new selection. This raises its SelectedIndexChanged event again,
                            // which re-runs the handlers.
                            cmbCtrl.SelectedIndex = 0;
                        }
                        else
                        {
                            // Within limits, the supply check may still flag the second power
                            // supply. Configured positions are unflagged, but the change is
                            // reverted if the second supply is yellow, because the supply must be
                            // added before more slots are filled.
                            CheckPowerSupply(strSlotComposition, type);
                            setWindowColorToCombobox();
                            if ((cmbPowerSupply2.BackColor == Color.Yellow))
                            {
                                cmbCtrl.SelectedIndex = 0;
                            }
                        }
                        break;

                    // A change to the first power supply re-runs the supply check and the
                    // automatic second-supply selection, with the same version split as the
                    // communication-module case.
                    case OrderNumber.FieldType.PowerSupply1:
                        CheckPowerSupply(strSlotComposition, type);

                        selectedOrderCode = this.GetOrderCodeFromFields();
                        modVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(selectedOrderCode));

                        if (modVersion < new Version(1, 2))
                        {
                            numberOfIOChannels = GetNumberofIOChannels(strSlotComposition);
                            if (numberOfIOChannels > SINGLE_PSM_LIMITED_CHANNELS)
                            {
                                if (cmbPowerSupply2.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    cmbPowerSupply2.SelectedIndex = 1;
                                }
                            }
                        }
                        else
                        {
                            // From version 1.2 on, the load is judged by total points.
                            totalNumberOfPoints = GetTotalPoints(strSlotComposition);
                            if (totalNumberOfPoints > SINGLE_PSM_LIMITED_POINT)
                            {
                                if (cmbPowerSupply2.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    cmbPowerSupply2.SelectedIndex = 1;
                                }
                            }
                            else
                            {

                                // ICD06000454: If AI820/AI810 is added as 10 SM 
                                if (modVersion > new Version(1, 5))
                                {
                                    maxNoOfSensorModule = 5;
                                }


                                // In this path only totalNumberOfPoints has been computed. The
                                // channel and sensor counts are still 0, so in practice the test
                                // reduces to totalNumberOfPoints above MAX_POINTS.
                                if (!(numberOfIOChannels <= maxIo && totalNumberOfPoints <= MAX_POINTS) | (numberOfSensorModules > maxNoOfSensorModule))
                                {
                                    setBackColorYellowToCombobox();
                                    if (numberOfIOChannels > maxIo)
                                    {

                                        MessageBox.Show(strMsgMaxConfChannels, msgHeading, MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                                    }
                                    else if (totalNumberOfPoints > MAX_POINTS)
                                    {

                                        MessageBox.Show(strConfigPwrExcdPwrsply, msgHeading, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    }
                                     else if (numberOfSensorModules > maxNoOfSensorModule)
                                    {

                                        MessageBox.Show(strConfigMaxSec, msgHeading, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    }
                                    // The same ten slot combos are rebuilt here so that one
                                    // flagged slot can be reverted.
                                    List<ComboBox> LstComboBox = new
                                        List<ComboBox>()
                                            {
						                        cmbPosition1,
                                                cmbPosition2,
                                                cmbPosition3,
                                                cmbPosition4,
                                                cmbPosition5,
                                                cmbPosition6,
                                                cmbPosition7,
                                                cmbPosition8,
                                                cmbPosition9,
                                                cmbPosition10
					                        };
                                    // Walks from cmbPosition10 down to cmbPosition2 and reverts
                                    // only the first yellow combo it finds. cmbPosition1 (index 0)
                                    // is never visited. For example, if positions 3 and 7 are
                                    // yellow, only cmbPosition7 is reset to index 0.
                                    for (int i = 9; i > 0; i--)
                                    {
                                        if (LstComboBox[i].BackColor == Color.Yellow)
                                        {
                                            LstComboBox[i].SelectedIndex = 0;
                                            break;
                                        }
                                    }
                                   

                                }
                            }
                        }


                        break;
                    default:
                        break;
                }
            }

            // Button states are recomputed after every rule check, and only on the offline path.
            try
            {
                    if (!onlinePathSelected)
                    {
                        // Generate starts disabled and is re-enabled only when no combo is
                        // flagged, the assembled code passes IsValidOrderCode, and it differs from
                        // _strOrderCodeTemp.
                        btnOrderCodeGenerate.Enabled = false;
                        strOrderCode = this.GetOrderCodeFromFields();
                        // && binds tighter than ||, so the second alternative is
                        // isOrderCodePageEnteredFromBack && onlinePathSelected, both evaluated
                        // here.
                        if (IsValidOrderNumberFields() && IsValidOrderCode(strOrderCode) &&
                        (!strOrderCode.Equals(this._strOrderCodeTemp) || isOrderCodePageEnteredFromBack && onlinePathSelected))
                        {
                            btnOrderCodeGenerate.Enabled = true;
                           parentWizard.EnableNextButton = Status.Yes;
                        }
                        else
                        {
                            // Otherwise Generate stays disabled. Next is still allowed when the
                            // page was entered from back or a code was generated once, provided
                            // the second power supply is not flagged and the assembled code is
                            // valid.
                            if (this.isOrderCodePageEnteredFromBack && !(cmbPowerSupply2.BackColor == Color.Yellow) && IsValidOrderCode(strOrderCode))
                            {
                               parentWizard.EnableNextButton = Status.Yes;
                            }
                            else if (_IsOrderCodeGeneratedOnce && !(cmbPowerSupply2.BackColor == Color.Yellow) && IsValidOrderCode(strOrderCode))
                            {
                                parentWizard.EnableNextButton = Status.Yes;

                            }
                            else
                            {
                               parentWizard.EnableNextButton = Status.No;
                            }
                        }
                    }
            }
            catch (Exception)
            {
                // Any failure in the button logic is reported with the informational noPos1Char
                // text, not the exception message.
                new PCMToolMessage(resourceManager.GetString("noPos1Char"), Category.Information);

            }
            
        }
        /// <summary>
        /// Method to get number of Sensor Module 
        /// </summary>
        private int GetNumberOfSensorModules(string slotComposition)
        {
            string[] words = null;
            int numberOfSensorModules = 0;
            try
            {
                // Counts the dash-separated segments that begin with "SIM". For example,
                // "A-SIM1-B-SIM2" gives 2. A null composition throws inside the try and yields 0
                // with a message.
                words = slotComposition.Split('-');
                if (words != null)
                {
                    // StartsWith here is case-sensitive, so a segment starting with "sim" is not
                    // counted.
                    numberOfSensorModules = words.Where(item => item.StartsWith("SIM")).Count();
                }
            }
            catch (Exception ex)
            {
                numberOfSensorModules = 0;

                new PCMToolMessage("GetNoOfSensorModules: " + ex.Message);
            }

            return numberOfSensorModules;
        }

        /// <summary>
        /// Marks the second power supply yellow and warns when one supply cannot carry the
        /// composition. Otherwise it restores the window color, which clears any earlier flag once
        /// the supply is configured or the load drops.
        /// </summary>
        private void CheckPowerSupply(string slotComposition, OrderNumber.FieldType type)
        {
            string strOrderCode = string.Empty;
            string msgHeading = string.Empty;
            string confMaxChannelConfigured = string.Empty;
            Version modVersion = new Version(1, 0);
            int totalPoints = 0;
            int totalChannels = 0;
            // Both totals are fetched together, though only one is used depending on the version
            // below.
            GetTotalPointsAndChannels(slotComposition, out totalPoints, out totalChannels);
            if (IsFromCompositionUpdateTool())
            {
                msgHeading = resourceManager.GetString("CompositionUpdateWizard");
            }
            else
            {
                msgHeading = resourceManager.GetString("configurationWizard");
            }
            strOrderCode = GetOrderCodeFromFields();
            modVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(strOrderCode));
            // Below version 1.2 the limit is in channels, from 1.2 on in points. The second
            // message part differs for a communication-module change ("keep second") and any other
            // change ("add another").
            if (modVersion < new Version(1, 2))
            {
                if (type.Equals(OrderNumber.FieldType.CommunicationModule))
                {
                    confMaxChannelConfigured = resourceManager.GetString("channelLimitExceededForSinglePowerSupply") + resourceManager.GetString("pleaseKeepSecondPowerSupply");
                }
                else
                {
                    confMaxChannelConfigured = resourceManager.GetString("channelLimitExceededForSinglePowerSupply") + resourceManager.GetString("pleaseAddAnotherPowerSupply");
                }
                // The flag is set only when the limit is exceeded and the second supply still
                // reads NotConfigStr. Its yellow color then blocks IsValidOrderNumberFields and
                // causes slot reverts in CheckRuleValidity.
                if (totalChannels > SINGLE_PSM_LIMITED_CHANNELS && cmbPowerSupply2.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPowerSupply2.BackColor = Color.Yellow;
                    MessageBox.Show(confMaxChannelConfigured, msgHeading, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                {
                    cmbPowerSupply2.BackColor = SystemColors.Window;
                }
            }
            else
            {
                if (type.Equals(OrderNumber.FieldType.CommunicationModule))
                {
                    confMaxChannelConfigured = resourceManager.GetString("powerLoadExceededForSinglePowerSupply") + resourceManager.GetString("pleaseKeepSecondPowerSupply");
                }
                else
                {
                    confMaxChannelConfigured = resourceManager.GetString("powerLoadExceededForSinglePowerSupply") + resourceManager.GetString("pleaseAddAnotherPowerSupply");
                }
                if (totalPoints > SINGLE_PSM_LIMITED_POINT && cmbPowerSupply2.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPowerSupply2.BackColor = Color.Yellow;
                    MessageBox.Show(confMaxChannelConfigured, msgHeading, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                {
                    // Restoring the window color whenever the condition fails is what clears the
                    // flag on later checks.
                    cmbPowerSupply2.BackColor = SystemColors.Window;
                }

            }

        
        }
        /// <summary>
        /// Method to get the number of IO Channels
        /// </summary>
        private int GetNumberofIOChannels(string slotComposition)
        {
            string[] words = null;
            int channels = 0;
            try
            {
                // Sums GetChannels over each dash-separated segment. A segment with no matching
                // IOModule entry contributes 0. For example, segments worth 8 and 16 channels give
                // 24.
                words = slotComposition.Split('-');
                if (words != null)
                {
                    foreach (string item in words)
                    {
                        channels += GetChannels(item);
                    }

                }
            }
            catch (Exception ex)
            {
                channels = 0;

                new PCMToolMessage("GetNumberofIOChannels : " + ex.Message);
            }
            // The label is updated even after an exception, in which case it shows 0.
            lblConfiguredChannel.Text = resourceManager.GetString("lblConfiguredChannel.Text")+channels.ToString();
            return channels;
        }
        /// <summary>
        /// Method to get the number of IO channels
        /// </summary>
        private int GetChannels(string ioString)
        {
            int channels = 0;
            try
            {
                // The lookup is keyed by the current OrderCodeVersion and the segment name, so the
                // same module can have a different channel count under another communication
                // module. xPath and xNode are class fields, overwritten on each call.
                xPath = "//ProductTypeCode/Configurations/Configuration[@CommunicationModule='" + ConPackUtilitiesRIO.OrderCodeVersion + "']/IOModules/IOModule[@name='" + ioString + "']";
                xNode = ConPackUtilitiesRIO.OrderNumber.Get_ProductTypeCodePage_XmlDoc().SelectSingleNode(xPath);
                // A missing node makes xNode null, which throws here. A missing channel attribute
                // or a non-integer value throws too. Each case is caught below and counts as 0.
                channels = int.Parse(xNode.Attributes["channel"].Value.ToString());
            }
            catch (Exception ex)
            {
                channels = 0;

                new PCMToolMessage("GetNumberofIOChannels : " + ex.Message);
            }
            return channels;
        }
        /// <summary>
        /// This method inidcates all the HW components are valid or not
        /// </summary>
        private bool IsValidOrderNumberFields()
        {
            Color clr = Color.Yellow;
            // Returns true only if none of the thirteen combos (two power supplies, ten positions,
            // communication module) is yellow. Back color is the only invalidity marker checked.
            if ((cmbPowerSupply2.BackColor != clr) && (cmbPowerSupply1.BackColor != clr) && (cmbPosition1.BackColor != clr) && (cmbPosition2.BackColor != clr) && (cmbPosition3.BackColor != clr) && (cmbPosition4.BackColor != clr) && (cmbPosition5.BackColor != clr)
                                && (cmbPosition6.BackColor != clr) && (cmbPosition7.BackColor != clr) && (cmbPosition8.BackColor != clr) && (cmbPosition9.BackColor != clr) && (cmbPosition10.BackColor != clr) && (cmbComMod.BackColor != clr))
                return true;
            else 
                return false;
            
        }
        /// <summary>
        /// This method inidcates the whole OrderCode is valid or not
        /// </summary>
        private bool IsValidOrderNumber(string t_OrderCode)
        {
            List<string> lstrSplittedOrderCode = new List<string>();
             // splitOrderCode receives the code by ref, so it may replace t_OrderCode before the
             // length check below uses it. The list created on the line above is discarded.
             lstrSplittedOrderCode = ConPackUtilitiesRIO.OrderNumber.splitOrderCode(ref t_OrderCode);
             // Valid only when the possibly updated code has exactly ORDER_CODE_LENGTH characters
             // and CheckFieldValidity accepts the split fields.
             if ((t_OrderCode.Length == ConPackUtilitiesRIO.ORDER_CODE_LENGTH)&& ConPackUtilitiesRIO.OrderNumber.CheckFieldValidity(lstrSplittedOrderCode))
             {
                 return true;
             }
             else 
                 return false;
            
        }

    }
}
