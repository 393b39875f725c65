/*
 * Validates one order-number field of the wizard and brings its controls in line with the result.
 * CheckFieldValidity first rejects blank text, then asks
 * ConPackUtilities.OrderNumber.CheckFieldValidity about the field. A true answer is handled as
 * invalid (placeholder text, yellow highlight, Next disabled) and a false answer as valid (value
 * and description copied from OrderNumber). Each outcome is written into the shared
 * ValidOrderNumberFields array, and when the object type name contains IED_611_SERIES the matching
 * controls on rex611OrderCodePage are updated too. A second pass sets the field's enabled state
 * and colour from how many options exist, and a final step, once IsValidOrderNumberFields agrees,
 * looks up the option set configuration and decides the Generate and Next buttons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Crownwood.DotNetMagic.Forms;
using PCMForms = DRAVEVIO.PCM.PCMConfigurationWizard;

#region LocalNamespace

using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using static DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.OrderNumber;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility;


#endregion
#region PropHandler references


#endregion

using ConPackUtilitiesTiger = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities;

namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    public partial class ConfigurationWizardTiger : WizardDialog, PCMForms.IPCMConfigurationWizard, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.IProgressReportingDispatcher
    {
        /// <summary>
        /// Returns true only when the field reaches the valid branch below; blank input and fields
        /// handled as invalid return false. The effects reach beyond the one field:
        /// ValidOrderNumberFields is updated, and every call disables Generate before possibly
        /// enabling it again, so button state can change even when the field itself did not.
        /// </summary>
        private bool CheckFieldValidity(OrderNumber.FieldType type, string text)
        {
            // Starts as the normal window colour. The invalid branch turns it yellow and the
            // option-count pass may turn it to the control colour; whichever was set last is
            // applied to the field's text box and combo box.
            Color color = SystemColors.Window;
            // Placeholder written into the combo boxes of invalid fields. The option-count pass
            // compares combo text against it to keep a single-option field editable while it shows
            // the placeholder.
            string default_text = Dyn_WizardUITexts.invalid;
            // Separate placeholder used only for the main language combo box, both when marking it
            // invalid and when the option-count pass tests its text; the 611 language combo still
            // gets default_text.
            string def_text = Dyn_WizardUITexts.unknown;
            // Set to true only in the valid branch, and returned as the method's result.
            bool valid_field = false;

            // Blank, empty or whitespace-only text stops here and false is returned.
            // ValidOrderNumberFields, the colours and the option-count pass are not touched, so
            // the field keeps whatever validity flag it had before.
            if (String.IsNullOrWhiteSpace(text) == true)
            {
                // Both buttons go off so the wizard can neither move on nor generate while this
                // field is blank.
                EnableOrDisableGenerateButton611(false);
                EnableDisableNextButton(false);
                return false;
            }

            // A true result from the utility check is handled here as an invalid field; the else
            // branch below treats false as valid.
            if (ConPackUtilities.OrderNumber.CheckFieldValidity(type, text))
            {
                // The enum's numeric value is the index, so a field type whose value is 3 clears
                // slot 3. ValidOrderNumberFields needs a slot for every FieldType value that
                // reaches this method.
                ValidOrderNumberFields[Convert.ToUInt16(type)] = false;
                // Each case sets the field's main combo box to the placeholder and clears its info
                // label. For names containing IED_611_SERIES the matching controls on
                // rex611OrderCodePage are also reset and highlighted yellow; MAINAPP, BIO,
                // COMMSERIAL and FRONTPANEL have no 611 part here.
                switch (type)
                {
                    case OrderNumber.FieldType.MOUNTING:
                        SetComboBoxText(this.cmbMounting, default_text);
                        SetLabelText(this.lblMountingInfo, String.Empty);

                        // This is a containment test on the name, so any object type whose name
                        // includes IED_611_SERIES gets the second page updated as well.
                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            // Both the 611 case combo and the mounting text box are marked, so the
                            // second page shows the same invalid state as the main page.
                            SetComboBoxText(rex611OrderCodePage.comboBoxCase, default_text);
                            SetLabelText(rex611OrderCodePage.labelCaseDescription, String.Empty);
                            SetComboBoxColor(rex611OrderCodePage.comboBoxCase, Color.Yellow);
                            SetTextBoxColor(rex611OrderCodePage.txtMounting, Color.Yellow);
                        }
                        break;
                    case OrderNumber.FieldType.STANDARD:
                        SetComboBoxText(this.cmbStandard, default_text);
                        SetLabelText(this.lblStandardInfo, String.Empty);

                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            SetComboBoxText(rex611OrderCodePage.comboBoxStandard, default_text);
                            SetLabelText(rex611OrderCodePage.labelStandardDescription, String.Empty);
                            SetComboBoxColor(rex611OrderCodePage.comboBoxStandard, Color.Yellow);
                            SetTextBoxColor(rex611OrderCodePage.txtStandard, Color.Yellow);
                        }
                        break;
                    case OrderNumber.FieldType.MAINAPP:
                        SetComboBoxText(this.cmbMainApp, default_text);
                        SetLabelText(this.lblMainAppInfo, String.Empty);
                        break;
                    case OrderNumber.FieldType.FUNCTIONALAPP:
                        SetComboBoxText(this.cmbFunctionalApp, default_text);
                        SetLabelText(this.lblFunctionalAppInfo, String.Empty);

                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            SetComboBoxText(rex611OrderCodePage.comboBoxConfiguration, default_text);
                            SetLabelText(rex611OrderCodePage.labelConfigurationDescription, String.Empty);
                            SetTextBoxColor(rex611OrderCodePage.txtFunctionalApp, Color.Yellow);
                            SetComboBoxColor(rex611OrderCodePage.comboBoxConfiguration, Color.Yellow);
                        }
                        break;
                    case OrderNumber.FieldType.AIO:
                        SetComboBoxText(this.cmbAIO, default_text);
                        SetLabelText(this.lblAIOInfo, String.Empty);
                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            SetComboBoxText(rex611OrderCodePage.comboBoxAIMIo, default_text);
                            SetLabelText(rex611OrderCodePage.labelAIMIoDescription, String.Empty);
                            SetTextBoxColor(rex611OrderCodePage.txtAIO, Color.Yellow);
                            SetComboBoxColor(rex611OrderCodePage.comboBoxAIMIo, Color.Yellow);
                        }
                        break;
                    case OrderNumber.FieldType.BIO:
                        SetComboBoxText(this.cmbBIO, default_text);
                        SetLabelText(this.lblBIOInfo, String.Empty);
                        break;
                    case OrderNumber.FieldType.COMMSERIAL:
                        SetComboBoxText(this.cmbCommSerial, default_text);
                        SetLabelText(this.lblCommSerialInfo, String.Empty);
                        break;
                    case OrderNumber.FieldType.COMMETHERNET:
                        SetComboBoxText(this.cmbCommEthernet, default_text);
                        SetLabelText(this.lblCommEthernetInfo, String.Empty);

                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            SetComboBoxText(rex611OrderCodePage.comboBoxCommModule, default_text);
                            SetLabelText(rex611OrderCodePage.labelCommModuleDescription, String.Empty);
                            SetTextBoxColor(rex611OrderCodePage.txtCommEthernet, Color.Yellow);
                            SetComboBoxColor(rex611OrderCodePage.comboBoxCommModule, Color.Yellow);
                        }
                        break;
                    case OrderNumber.FieldType.COMMPROTOCOL:
                        SetComboBoxText(this.cmbCommProtocol, default_text);
                        SetLabelText(this.lblCommProtocolInfo, String.Empty);

                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            SetComboBoxText(rex611OrderCodePage.comboBoxComProtocol, default_text);
                            SetLabelText(rex611OrderCodePage.labelComProtocolDescription, String.Empty);
                            SetTextBoxColor(rex611OrderCodePage.txtCommProtocol, Color.Yellow);
                            SetComboBoxColor(rex611OrderCodePage.comboBoxComProtocol, Color.Yellow);
                        }
                        break;
                    case OrderNumber.FieldType.LANGUAGE:
                        // Language uses def_text on the main combo, and the option-count pass
                        // later compares against def_text for this field.
                        SetComboBoxText(this.cmbLanguage, def_text);
                        SetLabelText(this.lblLanguageInfo, String.Empty);

                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            // The 611 language combo takes default_text, unlike the main language
                            // combo above.
                            SetComboBoxText(rex611OrderCodePage.comboBoxLanguage, default_text);
                            SetLabelText(rex611OrderCodePage.labelLanguageDescription, String.Empty);
                            SetTextBoxColor(rex611OrderCodePage.txtLanguage, Color.Yellow);
                            SetComboBoxColor(rex611OrderCodePage.comboBoxLanguage, Color.Yellow);
                        }
                        break;
                    case OrderNumber.FieldType.FRONTPANEL:
                        SetComboBoxText(this.cmbFrontPanel, default_text);
                        SetLabelText(this.lblFrontPanelInfo, String.Empty);
                        break;
                    case OrderNumber.FieldType.OPTION_1:
                        SetComboBoxText(this.cmbOption_1, default_text);
                        SetLabelText(this.lblOption_1Info, String.Empty);

                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            SetComboBoxText(rex611OrderCodePage.comboBoxOption1, default_text);
                            SetLabelText(rex611OrderCodePage.labelOption1Description, String.Empty);
                            SetTextBoxColor(rex611OrderCodePage.txtOption_1, Color.Yellow);
                            SetComboBoxColor(rex611OrderCodePage.comboBoxOption1, Color.Yellow);
                        }
                        break;
                    case OrderNumber.FieldType.OPTION_2:
                        SetComboBoxText(this.cmbOption_2, default_text);
                        SetLabelText(this.lblOption_2Info, String.Empty);

                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            SetComboBoxText(rex611OrderCodePage.comboBoxOption2, default_text);
                            SetLabelText(rex611OrderCodePage.labelOption2Description, String.Empty);
                            SetTextBoxColor(rex611OrderCodePage.txtOption_2, Color.Yellow);
                            SetComboBoxColor(rex611OrderCodePage.comboBoxOption2, Color.Yellow);
                        }
                        break;
                    case OrderNumber.FieldType.POWERSUPPLY:
                        SetComboBoxText(this.cmbPowerSupply, default_text);
                        SetLabelText(this.lblPowerSupplyInfo, String.Empty);

                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            SetComboBoxText(rex611OrderCodePage.comboBoxPowerSupply, default_text);
                            SetLabelText(rex611OrderCodePage.labelPowerSupplyDescription, String.Empty);
                            SetTextBoxColor(rex611OrderCodePage.txtPowerSupply, Color.Yellow);
                            SetComboBoxColor(rex611OrderCodePage.comboBoxPowerSupply, Color.Yellow);
                        }
                        break;
                    case OrderNumber.FieldType.VERSION:
                        SetComboBoxText(this.cmbVersion, default_text);
                        SetLabelText(this.lblVersionInfo, String.Empty);

                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            SetComboBoxText(rex611OrderCodePage.comboBoxVersion, default_text);
                            SetLabelText(rex611OrderCodePage.labelVersionDescription, String.Empty);
                            SetTextBoxColor(rex611OrderCodePage.txtVersion, Color.Yellow);
                            SetComboBoxColor(rex611OrderCodePage.comboBoxVersion, Color.Yellow);
                        }
                        break;
                }

                // Replaces the window colour, so the option-count pass paints this field yellow
                // unless it finds a single option and non-placeholder combo text.
                color = Color.Yellow;

                // An invalid field disables Next. In this method only the final block can enable
                // it again, and only when the online path is not selected.
                EnableDisableNextButton(false);
            }
            else
            {
                // Valid field: each case copies the current value from OrderNumber into the main
                // combo box, and the matching description, passed through remove_tabs, into the
                // info label. The description tables are indexed by the value OrderNumber
                // currently holds for that field, not by the combo text.
                switch (type)
                {
                    case OrderNumber.FieldType.MOUNTING:
                        // Only mounting checks for an empty value here. When GetMounting returns
                        // null or empty, the combo and label keep their previous contents.
                        if (!string.IsNullOrEmpty(ConPackUtilities.OrderNumber.GetMounting()))
                        {
                            SetComboBoxText(this.cmbMounting, ConPackUtilities.OrderNumber.GetMounting());
                            // The description index is OrderNumber.Mounting, read separately from
                            // the GetMounting text shown in the combo.
                            SetLabelText(this.lblMountingInfo, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asMountingDescriptions[ConPackUtilities.OrderNumber.Mounting].ToString()));
                        }
                        // For 611 names on the offline path, a case combo with exactly one item
                        // gets the grey control colour and anything else gets the window colour.
                        // On the online path these colours are left as they were. The same rule is
                        // repeated for most 611 fields below.
                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            if (!onlinePathSelected)
                            {
                                if (rex611OrderCodePage.comboBoxCase.Items.Count == 1)
                                {
                                    // Only colours change here; the Enabled state of the 611
                                    // controls is not touched.
                                    SetTextBoxColor(rex611OrderCodePage.txtMounting, SystemColors.Control);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxCase, SystemColors.Control);
                                }
                                else
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtMounting, SystemColors.Window);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxCase, SystemColors.Window);
                                }
                            }
                        }
                        break;
                    case OrderNumber.FieldType.STANDARD:
                        SetComboBoxText(this.cmbStandard, ConPackUtilities.OrderNumber.GetStandard());
                        SetLabelText(this.lblStandardInfo, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asStandardDescriptions[ConPackUtilities.OrderNumber.Standard].ToString()));
                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            if (!onlinePathSelected)
                            {
                                if (rex611OrderCodePage.comboBoxStandard.Items.Count == 1)
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtStandard, SystemColors.Control);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxStandard, SystemColors.Control);
                                }
                                else
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtStandard, SystemColors.Window);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxStandard, SystemColors.Window);
                                }
                            }
                        }
                        break;
                    case OrderNumber.FieldType.MAINAPP:
                        SetComboBoxText(this.cmbMainApp, ConPackUtilities.OrderNumber.GetMainApp());
                        // Main application has no 611 handling and no dependent-option step in
                        // this branch.
                        SetLabelText(this.lblMainAppInfo, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asMainAppDescriptions[ConPackUtilities.OrderNumber.MainApp].ToString()));
                        break;
                    case OrderNumber.FieldType.FUNCTIONALAPP:


                        SetComboBoxText(this.cmbFunctionalApp, ConPackUtilities.OrderNumber.GetFunctionalApp());
                        SetLabelText(this.lblFunctionalAppInfo, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asFunctionalAppDescriptions[ConPackUtilities.OrderNumber.FunctionalApp].ToString()));
                        // CheckDependantOptions runs only off the online path. It runs after the
                        // combo and label are updated and before the 611 colours are chosen, so
                        // the item count tested below is read after it.
                        if (!onlinePathSelected)
                        {
                            CheckDependantOptions(OrderNumber.FieldType.FUNCTIONALAPP);
                        }
                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            if (!onlinePathSelected)
                            {
                                if (rex611OrderCodePage.comboBoxConfiguration.Items.Count == 1)
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtFunctionalApp, SystemColors.Control);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxConfiguration, SystemColors.Control);
                                }
                                else
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtFunctionalApp, SystemColors.Window);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxConfiguration, SystemColors.Window);
                                }
                            }
                        }

                        break;
                    case OrderNumber.FieldType.AIO:
                        SetComboBoxText(this.cmbAIO, ConPackUtilities.OrderNumber.GetAio());
                        SetLabelText(this.lblAIOInfo, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asAioDescriptions[ConPackUtilities.OrderNumber.AIO].ToString()));
                        // Same dependent-option step as for the functional application, again
                        // skipped on the online path.
                        if (!onlinePathSelected)
                        {
                            CheckDependantOptions(OrderNumber.FieldType.AIO);
                        }
                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            if (!onlinePathSelected)
                            {
                                if (rex611OrderCodePage.comboBoxAIMIo.Items.Count == 1)
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtAIO, SystemColors.Control);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxAIMIo, SystemColors.Control);
                                }
                                else
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtAIO, SystemColors.Window);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxAIMIo, SystemColors.Window);
                                }
                            }
                        }
                        break;
                    case OrderNumber.FieldType.BIO:
                        SetComboBoxText(this.cmbBIO, ConPackUtilities.OrderNumber.GetBio());
                        // BIO updates only the main page controls in this branch.
                        SetLabelText(this.lblBIOInfo, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asBioDescriptions[ConPackUtilities.OrderNumber.BIO].ToString()));
                        break;
                    case OrderNumber.FieldType.COMMSERIAL:
                        SetComboBoxText(this.cmbCommSerial, ConPackUtilities.OrderNumber.GetCommSerial());
                        // Dependent options for the serial field are checked before the
                        // description is chosen, so the combo texts read in the lookup below are
                        // those present after that call.
                        if (!onlinePathSelected)
                        {
                            CheckDependantOptions(OrderNumber.FieldType.COMMSERIAL);
                        }
                        // When OrderCodeVersion equals "1G", the description comes from the
                        // indexed table. Any other version builds a key by joining the serial and
                        // Ethernet combo texts.
                        if (ConPackUtilities.OrderCodeVersion.Equals("1G"))
                        {
                            // In the "1G" case the serial info label is set from the serial
                            // description table, indexed by OrderNumber.CommSerial.
                            SetLabelText(this.lblCommSerialInfo, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asCommSerialDescriptions[ConPackUtilities.OrderNumber.CommSerial].ToString()));
                        }
                        else
                        {
                            // Key example: serial text "A" and Ethernet text "B" give "AB". The
                            // loop does not stop on a match, so if several entries match the last
                            // one wins, and if none match the label is left unchanged.
                            foreach (KeyValuePair<string, string> pair in ConPackUtilities.OrderNumber.oldCommEthernetDescriptions)
                            {
                                if (pair.Key.Equals(this.cmbCommSerial.Text + this.cmbCommEthernet.Text))
                                {
                                    SetLabelText(this.lblCommEthernetInfo, ConfigurationWizardTiger.remove_tabs(pair.Value));
                                }
                            }
                        }
                        break;
                    case OrderNumber.FieldType.COMMETHERNET:
                        SetComboBoxText(this.cmbCommEthernet, ConPackUtilities.OrderNumber.GetCommEthernet());
                        if (!onlinePathSelected)
                        {
                            CheckDependantOptions(OrderNumber.FieldType.COMMETHERNET);
                        }
                        // Same version switch as in the serial case. The path for other versions
                        // reads the same combined serial-plus-Ethernet key and writes the Ethernet
                        // info label.
                        if (ConPackUtilities.OrderCodeVersion.Equals("1G"))
                        {
                            SetLabelText(this.lblCommEthernetInfo, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asCommEthernetDescriptions[ConPackUtilities.OrderNumber.CommEthernet].ToString()));
                        }
                        else
                        {
                            foreach (KeyValuePair<string, string> pair in ConPackUtilities.OrderNumber.oldCommEthernetDescriptions)
                            {
                                if (pair.Key.Equals(this.cmbCommSerial.Text + this.cmbCommEthernet.Text))
                                {
                                    SetLabelText(this.lblCommEthernetInfo, ConfigurationWizardTiger.remove_tabs(pair.Value));
                                }
                            }
                        }
                        // Same item-count colour rule, applied to the 611 communication module
                        // combo and the Ethernet text box.
                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            if (!onlinePathSelected)
                            {
                                if (rex611OrderCodePage.comboBoxCommModule.Items.Count == 1)
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtCommEthernet, SystemColors.Control);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxCommModule, SystemColors.Control);
                                }
                                else
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtCommEthernet, SystemColors.Window);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxCommModule, SystemColors.Window);
                                }
                            }
                        }
                        break;
                    case OrderNumber.FieldType.COMMPROTOCOL:
                        SetComboBoxText(this.cmbCommProtocol, ConPackUtilities.OrderNumber.GetCommProtocol());
                        SetLabelText(this.lblCommProtocolInfo, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asCommProtocolDescriptions[ConPackUtilities.OrderNumber.CommProtocol].ToString()));
                        // Protocol has no item-count test: off the online path its 611 controls
                        // are always reset to the window colour, whatever the number of items.
                        if (!onlinePathSelected)
                        {
                            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                            {
                                SetTextBoxColor(rex611OrderCodePage.txtCommProtocol, SystemColors.Window);
                                SetComboBoxColor(rex611OrderCodePage.comboBoxComProtocol, SystemColors.Window);
                            }
                        }
                        break;
                    case OrderNumber.FieldType.LANGUAGE:
                        SetComboBoxText(this.cmbLanguage, ConPackUtilities.OrderNumber.GetLanguage());
                        SetLabelText(this.lblLanguageInfo, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asLanguageDescriptions[ConPackUtilities.OrderNumber.Language].ToString()));
                        // Language follows the same rule as protocol; off the online path the 611
                        // language controls always get the window colour.
                        if (!onlinePathSelected)
                        {
                            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                            {
                                SetTextBoxColor(rex611OrderCodePage.txtLanguage, SystemColors.Window);
                                SetComboBoxColor(rex611OrderCodePage.comboBoxLanguage, SystemColors.Window);
                            }
                        }
                        break;
                    case OrderNumber.FieldType.FRONTPANEL:
                        // FRONTPANEL updates only the main page controls, in this branch as in the
                        // invalid one.
                        SetComboBoxText(this.cmbFrontPanel, ConPackUtilities.OrderNumber.GetFrontPanel());
                        SetLabelText(this.lblFrontPanelInfo, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asFrontPanelDescriptions[ConPackUtilities.OrderNumber.FrontPanel].ToString()));
                        break;
                    case OrderNumber.FieldType.OPTION_1:
                        SetComboBoxText(this.cmbOption_1, ConPackUtilities.OrderNumber.GetOption_1());
                        SetLabelText(this.lblOption_1Info, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asOption_1_Descriptions[ConPackUtilities.OrderNumber.Option_1].ToString()));
                        // Option 1 follows the single-item rule used for mounting, on the 611
                        // option combo and its text box.
                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            if (!onlinePathSelected)
                            {
                                if (rex611OrderCodePage.comboBoxOption1.Items.Count == 1)
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtOption_1, SystemColors.Control);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxOption1, SystemColors.Control);
                                }
                                else
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtOption_1, SystemColors.Window);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxOption1, SystemColors.Window);
                                }
                            }
                        }
                        break;
                    case OrderNumber.FieldType.OPTION_2:
                        SetComboBoxText(this.cmbOption_2, ConPackUtilities.OrderNumber.GetOption_2());
                        SetLabelText(this.lblOption_2Info, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asOption_2_Descriptions[ConPackUtilities.OrderNumber.Option_2].ToString()));
                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            if (!onlinePathSelected)
                            {
                                if (rex611OrderCodePage.comboBoxOption2.Items.Count == 1)
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtOption_2, SystemColors.Control);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxOption2, SystemColors.Control);
                                }
                                else
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtOption_2, SystemColors.Window);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxOption2, SystemColors.Window);
                                }
                            }
                        }
                        break;
                    case OrderNumber.FieldType.POWERSUPPLY:
                        SetComboBoxText(this.cmbPowerSupply, ConPackUtilities.OrderNumber.GetPowerSupply());
                        SetLabelText(this.lblPowerSupplyInfo, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asPowerSupplyDescriptions[ConPackUtilities.OrderNumber.PowerSupply].ToString()));
                        if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                        {
                            if (!onlinePathSelected)
                            {
                                if (rex611OrderCodePage.comboBoxPowerSupply.Items.Count == 1)
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtPowerSupply, SystemColors.Control);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxPowerSupply, SystemColors.Control);
                                }
                                else
                                {
                                    SetTextBoxColor(rex611OrderCodePage.txtPowerSupply, SystemColors.Window);
                                    SetComboBoxColor(rex611OrderCodePage.comboBoxPowerSupply, SystemColors.Window);
                                }
                            }
                        }
                        break;
                    case OrderNumber.FieldType.VERSION:
                        SetComboBoxText(this.cmbVersion, ConPackUtilities.OrderNumber.GetVersion());
                        // Version updates only the main page controls in this branch and has no
                        // 611 colour step here.
                        SetLabelText(this.lblVersionInfo, ConfigurationWizardTiger.remove_tabs(ConPackUtilities.OrderNumber.asVersionDescriptions[ConPackUtilities.OrderNumber.Version].ToString()));
                        break;
                }
                // Both the result and the shared flag are set after the switch, so they are
                // recorded even for a field type that matched no case.
                valid_field = true;
                ValidOrderNumberFields[Convert.ToUInt16(type)] = true;
            }

            // Option-count pass, run for valid and invalid fields alike. With fewer than two
            // options, a combo showing the placeholder stays enabled, while any other text
            // disables it and switches to the control colour. With two or more options, the combo
            // is always enabled and keeps the colour chosen above. For example, valid with one
            // option gives disabled and control colour; invalid with one option, showing the
            // placeholder, gives enabled and yellow; valid with three options gives enabled and
            // window colour.
            switch (type)
            {
                case OrderNumber.FieldType.MOUNTING:
                    // A count of zero also falls into this branch.
                    if (ConPackUtilities.OrderNumber.asMountings.Count < 2)
                    {
                        if (this.cmbMounting.Text.Equals(default_text))
                        {
                            this.cmbMounting.Enabled = true;
                        }
                        else
                        {
                            // The control colour replaces yellow as well, so a single-option field
                            // whose combo text is not the placeholder never shows yellow.
                            color = SystemColors.Control;
                            this.cmbMounting.Enabled = false;
                        }
                    }
                    else
                    {
                        // Two or more options always leave the combo enabled, even if it shows the
                        // placeholder.
                        this.cmbMounting.Enabled = true;
                    }
                    // The text box and combo box always get the same final colour.
                    SetTextBoxColor(this.txtMounting, color);
                    SetComboBoxColor(this.cmbMounting, color);
                    break;
                case OrderNumber.FieldType.STANDARD:
                    if (ConPackUtilities.OrderNumber.asStandards.Count < 2)
                    {
                        if (this.cmbStandard.Text.Equals(default_text))
                        {
                            this.cmbStandard.Enabled = true;
                        }
                        else
                        {
                            color = SystemColors.Control;
                            this.cmbStandard.Enabled = false;
                        }
                    }
                    else
                    {
                        this.cmbStandard.Enabled = true;
                    }
                    SetTextBoxColor(this.txtStandard, color);
                    SetComboBoxColor(this.cmbStandard, color);
                    break;
                case OrderNumber.FieldType.MAINAPP:
                    if (ConPackUtilities.OrderNumber.asMainApps.Count < 2)
                    {
                        if (this.cmbMainApp.Text.Equals(default_text))
                        {
                            this.cmbMainApp.Enabled = true;
                        }
                        else
                        {
                            color = SystemColors.Control;
                            this.cmbMainApp.Enabled = false;
                        }
                    }
                    else
                    {
                        this.cmbMainApp.Enabled = true;
                    }
                    SetComboBoxColor(this.cmbMainApp, color);
                    SetTextBoxColor(this.txtMainApp, color);
                    break;
                case OrderNumber.FieldType.FUNCTIONALAPP:
                    if (ConPackUtilities.OrderNumber.asFunctionalApps.Count < 2)
                    {
                        if (this.cmbFunctionalApp.Text.Equals(default_text))
                        {
                            this.cmbFunctionalApp.Enabled = true;
                        }
                        else
                        {
                            color = SystemColors.Control;
                            this.cmbFunctionalApp.Enabled = false;
                        }
                    }
                    else
                    {
                        this.cmbFunctionalApp.Enabled = true;
                    }
                    SetComboBoxColor(this.cmbFunctionalApp, color);
                    SetTextBoxColor(this.txtFunctionalApp, color);
                    break;
                case OrderNumber.FieldType.AIO:
                    if (ConPackUtilities.OrderNumber.asAios.Count < 2)
                    {
                        if (this.cmbAIO.Text.Equals(default_text))
                        {
                            this.cmbAIO.Enabled = true;
                        }
                        else
                        {
                            color = SystemColors.Control;
                            this.cmbAIO.Enabled = false;
                        }
                    }
                    else
                    {
                        this.cmbAIO.Enabled = true;
                    }
                    SetComboBoxColor(this.cmbAIO, color);
                    SetTextBoxColor(this.txtAIO, color);
                    break;
                case OrderNumber.FieldType.BIO:
                    if (ConPackUtilities.OrderNumber.asBios.Count < 2)
                    {
                        if (this.cmbBIO.Text.Equals(default_text))
                        {
                            this.cmbBIO.Enabled = true;
                        }
                        else
                        {
                            color = SystemColors.Control;
                            this.cmbBIO.Enabled = false;
                        }
                    }
                    else
                    {
                        this.cmbBIO.Enabled = true;
                    }
                    SetComboBoxColor(this.cmbBIO, color);
                    SetTextBoxColor(this.txtBIO, color);
                    break;
                case OrderNumber.FieldType.COMMSERIAL:
                    if (ConPackUtilities.OrderNumber.asCommSerials.Count < 2)
                    {
                        if (this.cmbCommSerial.Text.Equals(default_text))
                        {
                            this.cmbCommSerial.Enabled = true;
                        }
                        else
                        {
                            color = SystemColors.Control;
                            this.cmbCommSerial.Enabled = false;
                        }
                    }
                    else
                    {
                        this.cmbCommSerial.Enabled = true;
                    }
                    SetComboBoxColor(this.cmbCommSerial, color);
                    SetTextBoxColor(this.txtCommSerial, color);
                    break;
                case OrderNumber.FieldType.COMMETHERNET:
                    if (ConPackUtilities.OrderNumber.asCommEthernets.Count < 2)
                    {
                        if (this.cmbCommEthernet.Text.Equals(default_text))
                        {
                            this.cmbCommEthernet.Enabled = true;
                        }
                        else
                        {
                            color = SystemColors.Control;
                            this.cmbCommEthernet.Enabled = false;
                        }
                    }
                    else
                    {
                        this.cmbCommEthernet.Enabled = true;
                    }
                    SetComboBoxColor(this.cmbCommEthernet, color);
                    SetTextBoxColor(this.txtCommEthernet, color);
                    break;
                case OrderNumber.FieldType.COMMPROTOCOL:
                    if (ConPackUtilities.OrderNumber.asCommProtocols.Count < 2)
                    {
                        if (this.cmbCommProtocol.Text.Equals(default_text))
                        {
                            this.cmbCommProtocol.Enabled = true;
                        }
                        else
                        {
                            color = SystemColors.Control;
                            this.cmbCommProtocol.Enabled = false;
                        }
                    }
                    else
                    {
                        this.cmbCommProtocol.Enabled = true;
                    }
                    SetComboBoxColor(this.cmbCommProtocol, color);
                    SetTextBoxColor(this.txtCommProtocol, color);
                    break;
                case OrderNumber.FieldType.LANGUAGE:
                    if (ConPackUtilities.OrderNumber.asLanguages.Count < 2)
                    {
                        // Language compares against def_text because that is the placeholder its
                        // combo receives in the invalid branch.
                        if (this.cmbLanguage.Text.Equals(def_text))
                        {
                            this.cmbLanguage.Enabled = true;
                        }
                        else
                        {
                            color = SystemColors.Control;
                            this.cmbLanguage.Enabled = false;
                        }
                    }
                    else
                    {
                        this.cmbLanguage.Enabled = true;
                    }
                    SetComboBoxColor(this.cmbLanguage, color);
                    SetTextBoxColor(this.txtLanguage, color);
                    break;
                case OrderNumber.FieldType.FRONTPANEL:
                    if (ConPackUtilities.OrderNumber.asFrontPanels.Count < 2)
                    {
                        if (this.cmbFrontPanel.Text.Equals(default_text))
                        {
                            this.cmbFrontPanel.Enabled = true;
                        }
                        else
                        {
                            color = SystemColors.Control;
                            this.cmbFrontPanel.Enabled = false;
                        }
                    }
                    else
                    {
                        this.cmbFrontPanel.Enabled = true;
                    }
                    SetComboBoxColor(this.cmbFrontPanel, color);
                    SetTextBoxColor(this.txtFrontPanel, color);
                    break;
                case OrderNumber.FieldType.OPTION_1:
                    if (ConPackUtilities.OrderNumber.asOptions_1.Count < 2)
                    {
                        if (this.cmbOption_1.Text.Equals(default_text))
                        {
                            this.cmbOption_1.Enabled = true;
                        }
                        else
                        {
                            color = SystemColors.Control;
                            this.cmbOption_1.Enabled = false;
                        }
                    }
                    else
                    {
                        this.cmbOption_1.Enabled = true;
                    }
                    SetComboBoxColor(this.cmbOption_1, color);
                    SetTextBoxColor(this.txtOption_1, color);
                    break;
                case OrderNumber.FieldType.OPTION_2:
                    if (ConPackUtilities.OrderNumber.asOptions_2.Count < 2)
                    {
                        if (this.cmbOption_2.Text.Equals(default_text))
                        {
                            this.cmbOption_2.Enabled = true;
                        }
                        else
                        {
                            color = SystemColors.Control;
                            this.cmbOption_2.Enabled = false;
                        }
                    }
                    else
                    {
                        this.cmbOption_2.Enabled = true;
                    }
                    SetComboBoxColor(this.cmbOption_2, color);
                    SetTextBoxColor(this.txtOption_2, color);
                    break;
                case OrderNumber.FieldType.POWERSUPPLY:
                    if (ConPackUtilities.OrderNumber.asPowerSupplies.Count < 2)
                    {
                        if (this.cmbPowerSupply.Text.Equals(default_text))
                        {
                            this.cmbPowerSupply.Enabled = true;
                        }
                        else
                        {
                            color = SystemColors.Control;
                            this.cmbPowerSupply.Enabled = false;
                        }
                    }
                    else
                    {
                        this.cmbPowerSupply.Enabled = true;
                    }
                    SetComboBoxColor(this.cmbPowerSupply, color);
                    SetTextBoxColor(this.txtPowerSupply, color);
                    break;
                case OrderNumber.FieldType.VERSION:
                    if (ConPackUtilities.OrderNumber.asVersions.Count < 2)
                    {
                        if (this.cmbVersion.Text.Equals(default_text))
                        {
                            this.cmbVersion.Enabled = true;
                        }
                        else
                        {
                            color = SystemColors.Control;
                            this.cmbVersion.Enabled = false;
                        }
                    }
                    else
                    {
                        this.cmbVersion.Enabled = true;
                    }
                    SetComboBoxColor(this.cmbVersion, color);
                    SetTextBoxColor(this.txtVersion, color);
                    break;

            }

            // Generate is switched off before the complete-order check, so it is on after this
            // call only if the 611 test below passes.
            EnableOrDisableGenerateButton611(false);
            // The configuration step runs only when IsValidOrderNumberFields reports the whole
            // order number valid. Otherwise Generate stays off and Next keeps the state set
            // earlier in this call.
            if (IsValidOrderNumberFields())
            {
                // Starts null, so a lookup that finds nothing falls to the not-found message.
                OptionSetConfiguration config = null;
                // There are two ways to find the configuration. If product type codes are loaded,
                // a code is formed from the current fields, logged, and used as the lookup key. If
                // they are not loaded, the full order number from OrderNumber.Get is matched
                // against nso.
                if (ConPackUtilities.OrderNumber.l_ProductTypeCodes != null)
                {
                    string hash = ConPackUtilities.OrderNumber.FormProductTypeCode();
                    // This is created only for its effect; the instance is not kept.
                    new PCMToolMessage(hash, Category.Informational);
                    config = ConPackUtilities.OrderNumber.GetValidOptionsConfiguration(hash);
                }
                else
                {
                    // Used when l_ProductTypeCodes is null; nso and the complete order number
                    // string are passed together.
                    config = ConPackUtilities.OrderNumber.GetConfiguration_of_OrderCode(nso, ConPackUtilities.OrderNumber.Get());
                }
                // A null configuration leaves both buttons as they were set above and only logs
                // that none was found.
                if (config != null)
                {
                    // Generate is enabled only for 611 names whose order code also passes
                    // IsValidOrderCodeFor611.
                    if (nso.PCMObjectType.Name.Contains(IED_611_SERIES) && IsValidOrderCodeFor611())
                    {
                        EnableOrDisableGenerateButton611(true);
                    }
                    else
                    {
                        // For other names, or a 611 code that fails its own check, Generate stays
                        // off. Off the online path Next follows IsValidRules_RED615; on the online
                        // path Next is not changed here.
                        EnableOrDisableGenerateButton611(false);
                        //Tiger needs the next button
                        if (onlinePathSelected == false)
                        {
                            // Next takes the result of IsValidRules_RED615 directly, so this call
                            // can turn it off as well as on.
                            EnableDisableNextButton(IsValidRules_RED615());
                        }
                    }

                    // The description is trimmed before logging, so a null description would throw
                    // a NullReferenceException here.
                    new PCMToolMessage("Configuration: " + config.Name + "  (" + config.Description.Trim() + ")", Category.Informational);
                }
                else
                    new PCMToolMessage("Configuration not found", Category.Informational);
            }

            // False for blank or invalid fields and true for valid ones, whatever the outcome of
            // the configuration lookup.
            return valid_field;
        }
    }
}
