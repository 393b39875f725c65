/*
 * Keeps the wizard's order-code combo boxes consistent with each other and checks whether the
 * entered code is valid. When a field changes, CheckDependantOptions finds every option list whose
 * dependency factors include that field. For each such list it builds a key from the factor boxes'
 * current texts through GetdependantComboBoxCurrentText, then refills the dependent box through
 * SetValidOptionsToComboBox, which keeps the earlier selection when it is still offered. Control
 * reads and writes go through small ControlUtils.SafeInvoke helpers. IsValidOrderCodeFor611 checks
 * the order code page's text boxes for yellow backgrounds, and CheckRuleValidity and IsValidRules
 * read the device's IEDType property and pass each listed type to the shared rule routines.
 */
using System;
using System.Collections.Generic;
using Crownwood.DotNetMagic.Forms;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using static DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.OrderNumber;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.FI.REx611OrderCodePage;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.Resources;
using ConPackUtilities = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    /// <seealso cref="DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizard" />
    public partial class ConfigurationWizardTiger : WizardDialog, IPCMConfigurationWizard, IProgressReportingDispatcher
    {
        #region Methods

        /// <summary>
        /// Refreshes the choices of each dependent combo box after the field of the given type
        /// changed. The seven blocks run in a fixed order and are not exclusive, so one type can
        /// refresh several boxes in a single call.
        /// </summary>
        private void CheckDependantOptions(FieldType type) {
            
            // The empty start value is never used, because each block that runs assigns its own
            // key before reading it.
            string currentControlDependency = string.Empty;

            // Only entry [0]'s factor list is consulted, so it stands for the whole option list,
            // and each list must hold at least one entry or the indexer throws.
            if (ConPackUtilities.ConPackUtilities.OrderNumber.aiosOptions[0].GetFactor().Contains(type))
            {
                currentControlDependency = GetdependantComboBoxCurrentText(
                    ConPackUtilities.ConPackUtilities.OrderNumber.aiosOptions[0].GetFactor());
                // The key is built from the factor boxes' texts as they stand now, and
                // GetValidDependentOptions uses it to pick which AIO options remain offered.
                SetValidOptionsToComboBox(cmbAIO,
                    ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(
                        ConPackUtilities.ConPackUtilities.OrderNumber.aiosOptions,
                        FieldType.AIOs, currentControlDependency));
            }
            if (ConPackUtilities.ConPackUtilities.OrderNumber.biosOptions[0].GetFactor().Contains(type))
            {
                currentControlDependency = GetdependantComboBoxCurrentText(
                    ConPackUtilities.ConPackUtilities.OrderNumber.biosOptions[0].GetFactor());
                SetValidOptionsToComboBox(cmbBIO,
                    ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(
                        ConPackUtilities.ConPackUtilities.OrderNumber.biosOptions,
                        FieldType.BasicIO, currentControlDependency));
            }
            if (ConPackUtilities.ConPackUtilities.OrderNumber.commEthernetOptions[0].GetFactor().Contains(type))
            {
                currentControlDependency = GetdependantComboBoxCurrentText(
                    ConPackUtilities.ConPackUtilities.OrderNumber.commEthernetOptions[0].GetFactor());
                SetValidOptionsToComboBox(cmbCommEthernet,
                    ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(
                        ConPackUtilities.ConPackUtilities.OrderNumber.commEthernetOptions,
                        FieldType.CommEthernet, currentControlDependency));
            }
            if (ConPackUtilities.ConPackUtilities.OrderNumber.opt1Options[0].GetFactor().Contains(type))
            {
                currentControlDependency = GetdependantComboBoxCurrentText(
                    ConPackUtilities.ConPackUtilities.OrderNumber.opt1Options[0].GetFactor());
                SetValidOptionsToComboBox(cmbOption_1,
                    ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(
                        ConPackUtilities.ConPackUtilities.OrderNumber.opt1Options,
                        FieldType.Option1, currentControlDependency));
            }
            if (ConPackUtilities.ConPackUtilities.OrderNumber.opt2Options[0].GetFactor().Contains(type))
            {
                currentControlDependency = GetdependantComboBoxCurrentText(
                    ConPackUtilities.ConPackUtilities.OrderNumber.opt2Options[0].GetFactor());
                SetValidOptionsToComboBox(cmbOption_2, ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(ConPackUtilities.ConPackUtilities.OrderNumber.opt2Options, FieldType.Option2, currentControlDependency));
            }

            if (ConPackUtilities.ConPackUtilities.OrderNumber.commSerialOptions[0].GetFactor().Contains(type))
            {
                currentControlDependency = GetdependantComboBoxCurrentText(
                    ConPackUtilities.ConPackUtilities.OrderNumber.commSerialOptions[0].GetFactor());
                SetValidOptionsToComboBox(cmbCommSerial,
                    ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(
                        ConPackUtilities.ConPackUtilities.OrderNumber.commSerialOptions,
                        FieldType.CommSerial, currentControlDependency));
            }
            if (ConPackUtilities.ConPackUtilities.OrderNumber.commProtocolOptions[0].GetFactor().Contains(type))
            {
                currentControlDependency = GetdependantComboBoxCurrentText(
                    ConPackUtilities.ConPackUtilities.OrderNumber.commProtocolOptions[0].GetFactor());
                // GetdependantComboBoxCurrentText returns the invalid marker as the whole key when
                // an Ethernet or serial factor box shows it, so protocol options are not looked up
                // with that marker.
                if (!currentControlDependency.Equals(Dyn_WizardUITexts.invalid))
                {
                    SetValidOptionsToComboBox(cmbCommProtocol,
                        ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(
                            ConPackUtilities.ConPackUtilities.OrderNumber.commProtocolOptions,
                            FieldType.CommProtocol, currentControlDependency));
                }
                else
                {
                    // Instead of refilling, the protocol box just takes the text currently held in
                    // the protocol text box.
                    SetComboBoxText(cmbCommProtocol, txtCommProtocol.Text);
                }
            }

        }
        /// <summary>
        /// Replaces a combo box's items with the given options while keeping the user's choice when
        /// possible. If the current text is among the new options it stays selected, otherwise the
        /// first option is selected. For example, with text "B" and options ["A","B"] the box keeps
        /// "B", but with options ["A","C"] it switches to "A".
        /// </summary>
        private void SetValidOptionsToComboBox(ComboBox cb, System.Collections.ArrayList options)
        {
            // The text has to be captured before clearing, because ClearComboBox discards the
            // items and the selection it depends on.
            string currentComboBoxText = GetComboBoxTextValue(cb);

            ClearComboBox(cb);

            if (!options.Equals(null))
            {
                AddRangeToComboBoxItems(cb, options.ToArray());

                if (options.Contains(currentComboBoxText))
                {
                    // IndexOf finds the item equal to the saved text, so the box is set to that
                    // item's own string form.
                    SetComboBoxText(cb, cb.Items[cb.Items.IndexOf(currentComboBoxText)].ToString());
                }
                else
                {
                    // This falls back to the first option, which needs the option list to be
                    // non-empty.
                    SetComboBoxText(cb, cb.Items[0].ToString());
                }
            }
        }
        /// <summary>
        /// Builds a dependency key by joining the current texts of the factor boxes in list order.
        /// For example, factors [FunctionalApp, AIOs] with texts "X" and "Y" give "XY". Field types
        /// without a case add nothing, and an empty factor list gives an empty string.
        /// </summary>
        private string GetdependantComboBoxCurrentText(List<FieldType> dependencyFactor)
        {
            string dependentCurrentText = string.Empty;
            for (int index = 0; index < dependencyFactor.Count(); index++)
            {
                switch (dependencyFactor[index])
                {
                    case FieldType.FunctionalApp:
                        dependentCurrentText += GetComboBoxTextValue(cmbFunctionalApp);
                        break;
                    case FieldType.AIOs:
                        dependentCurrentText += GetComboBoxTextValue(cmbAIO);
                        break;
                    case FieldType.CommEthernet:
                        // A factor box that shows the invalid marker ends the loop at once, and
                        // the key becomes just the marker, discarding any text already joined.
                        if (GetComboBoxTextValue(cmbCommEthernet).Contains(Dyn_WizardUITexts.invalid))
                        {
                            dependentCurrentText = Dyn_WizardUITexts.invalid;
                            return dependentCurrentText;
                        }
                        else
                        {
                            dependentCurrentText += GetComboBoxTextValue(cmbCommEthernet);
                            break;
                        }
                    case FieldType.CommSerial:
                        // Serial follows the same short-circuit as Ethernet, so the marker check
                        // applies to these two factor types only.
                        if (GetComboBoxTextValue(cmbCommSerial).Contains(Dyn_WizardUITexts.invalid))
                        {
                            dependentCurrentText = Dyn_WizardUITexts.invalid;
                            return dependentCurrentText;
                        }
                        else
                        {
                            dependentCurrentText += GetComboBoxTextValue(cmbCommSerial);
                            break;
                        }
                    case FieldType.CommProtocol:
                        dependentCurrentText += GetComboBoxTextValue(cmbCommProtocol);
                        break;
                }
            }
            return dependentCurrentText;
        }
        /// <summary>
        /// The setters here do their work inside ControlUtils.SafeInvoke instead of touching the
        /// control directly, and all pass false as the last argument.
        /// </summary>
        private void SetComboBoxText(ComboBox comboBox, string textValue)
        {
            ControlUtils.SafeInvoke(comboBox, () =>
            {
                comboBox.Text = textValue;
            }, false
                        );
        }
        private void SetComboBoxColor(ComboBox comboBox, Color color)
        {
            ControlUtils.SafeInvoke(comboBox, () =>
            {
                comboBox.BackColor = color;
                comboBox.Refresh();
            }, false
                        );
        }
        private void SetTextBoxColor(TextBox textBox, Color color)
        {
            ControlUtils.SafeInvoke(textBox, () =>
            {
                textBox.BackColor = color;
                textBox.Refresh();
            }, false
                        );
        }
        private Color GetTextBoxColor(TextBox textBox)
        {
            // The colour is captured by the lambda into a nullable, because the delegate cannot
            // return a value through SafeInvoke.
            Color? c = null;
            ControlUtils.SafeInvoke(textBox, () =>
            {
                c = textBox.BackColor;
            }, true
                        );
            // Reading Value on an unset nullable throws InvalidOperationException, so the lambda
            // must already have run when this line is reached, which is why true is passed here.
            return c.Value;
        }

        /// <summary>
        /// Determines whether [is valid order code for611].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is valid order code for611]; otherwise, <c>false</c>.
        /// </returns>


        private bool IsValidOrderCodeFor611()
        {
            // This yields true only when none of the eleven order code text boxes has a yellow
            // background, and a single yellow box makes the whole code count as not valid.
            if (rex611OrderCodePage.txtMounting.BackColor != Color.Yellow &&
                rex611OrderCodePage.txtStandard.BackColor != Color.Yellow &&
                rex611OrderCodePage.txtFunctionalApp.BackColor != Color.Yellow &&
                rex611OrderCodePage.txtAIO.BackColor != Color.Yellow &&
                rex611OrderCodePage.txtCommEthernet.BackColor != Color.Yellow &&
                rex611OrderCodePage.txtCommProtocol.BackColor != Color.Yellow &&
                rex611OrderCodePage.txtLanguage.BackColor != Color.Yellow &&
                rex611OrderCodePage.txtOption_1.BackColor != Color.Yellow &&
                rex611OrderCodePage.txtOption_2.BackColor != Color.Yellow &&
                rex611OrderCodePage.txtPowerSupply.BackColor != Color.Yellow &&
                rex611OrderCodePage.txtVersion.BackColor != Color.Yellow)
                return true;
            else return false;
        }


        /// <summary>
        /// Checks one field's rule for the device type and forwards both controls by reference to
        /// the shared rule routine.
        /// </summary>
        private void CheckRuleValidity(FieldType type, ref ComboBox cmbCtrl, ref WTextBox txtCtrl)
        {
            // The type stays empty when the device object has no IEDType property, and an empty
            // type matches no branch below.
            string iedType = "";

            if (iedNso.Dso.HasProperty("IEDType"))
                iedType = (iedNso.Dso.GetPropertyValue("IEDType")).ToString();

            // Every listed type string goes to the same routine, and a type not in the chain
            // leaves the controls untouched without reporting anything.
            if (iedType == "REF615")
                CheckRuleValidity_RED615(type, ref cmbCtrl, ref txtCtrl);
            else if (iedType == "RED615")
                CheckRuleValidity_RED615(type, ref cmbCtrl, ref txtCtrl);
            else if (iedType == "REG615")
                CheckRuleValidity_RED615(type, ref cmbCtrl, ref txtCtrl);
            else if (iedType == "REM615")
                CheckRuleValidity_RED615(type, ref cmbCtrl, ref txtCtrl);
            else if (iedType == "RET615")
                CheckRuleValidity_RED615(type, ref cmbCtrl, ref txtCtrl);
            else if (iedType == "REU615")
                CheckRuleValidity_RED615(type, ref cmbCtrl, ref txtCtrl);
            else if (iedType == "REV615")
                CheckRuleValidity_RED615(type, ref cmbCtrl, ref txtCtrl);
            else if (iedType == "REF615A")
                CheckRuleValidity_RED615(type, ref cmbCtrl, ref txtCtrl);
            else if (iedType == "RED615A")
                CheckRuleValidity_RED615(type, ref cmbCtrl, ref txtCtrl);
            else if (iedType == "REG615A")
                CheckRuleValidity_RED615(type, ref cmbCtrl, ref txtCtrl);
            else if (iedType == "REM615A")
                CheckRuleValidity_RED615(type, ref cmbCtrl, ref txtCtrl);
            else if (iedType == "RET615A")
                CheckRuleValidity_RED615(type, ref cmbCtrl, ref txtCtrl);
            else if (iedType == "TPC")
                CheckRuleValidity_RED615(type, ref cmbCtrl, ref txtCtrl);
        }

        /// <summary>
        /// Reports whether the current entries pass the rules for this device type, looking the
        /// type up in the same way as CheckRuleValidity.
        /// </summary>
        private bool IsValidRules()
        {
            string iedType = "";

            // The property is read fresh on each call, so a change to the device's type takes
            // effect on the next check.
            if (iedNso.Dso.HasProperty("IEDType"))
                iedType = (iedNso.Dso.GetPropertyValue("IEDType")).ToString();

            // Every listed type shares one rule set, while a missing or unlisted type falls
            // through to false, so the entries are reported as not valid.
            if (iedType == "REF615")
                return IsValidRules_RED615();
            else if (iedType == "RED615")
                return IsValidRules_RED615();
            else if (iedType == "REG615")
                return IsValidRules_RED615();
            else if (iedType == "REM615")
                return IsValidRules_RED615();
            else if (iedType == "RET615")
                return IsValidRules_RED615();
            else if (iedType == "REU615")
                return IsValidRules_RED615();
            else if (iedType == "REV615")
                return IsValidRules_RED615();
            else if (iedType == "REF615A")
                return IsValidRules_RED615();
            else if (iedType == "RED615A")
                return IsValidRules_RED615();
            else if (iedType == "REG615A")
                return IsValidRules_RED615();
            else if (iedType == "REM615A")
                return IsValidRules_RED615();
            else if (iedType == "RET615A")
                return IsValidRules_RED615();
            else if (iedType == "TPC")
                return IsValidRules_RED615();
            else return false;
        }
        #endregion
    }
}
