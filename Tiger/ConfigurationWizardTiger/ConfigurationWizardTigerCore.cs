/*
 * Event handlers for the order code combo boxes. Each one stores the chosen index in the shared
 * ConPackUtilities.OrderNumber and reads the field's code text back from it. It shows that code in
 * a text box and in upper case in the combo, puts the tab-free description in an info label, and
 * validates the field. When the object type name contains IED_611_SERIES, the code is also copied
 * to the matching combo on rex611OrderCodePage. The version handler can also rebuild every field
 * from the full order code.
 */
using System.Windows.Forms;
using System;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using Crownwood.DotNetMagic.Controls;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.FI.REx611OrderCodePage;
using DRAVEVIO.FI.CustomizedOrderCodePages;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using Crownwood.DotNetMagic.Forms;

namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    /// <summary>
    /// Summary description for ConfigurationWizardTiger.
    /// </summary>
    public partial class ConfigurationWizardTiger : WizardDialog, IPCMConfigurationWizard, IProgressReportingDispatcher
    {
        #region User Interface elements
        private void cmbLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The index must be stored before GetLanguage is called, because that call reads the
            // code back from OrderNumber.
            ConPackUtilities.OrderNumber.Language = ((ComboBox)sender).SelectedIndex;
            txtLanguage.Text = ConPackUtilities.OrderNumber.GetLanguage();
            // The text box keeps the code exactly as GetLanguage returns it, while the combo shows
            // the upper-cased form.
            cmbLanguage.Text = txtLanguage.Text.ToUpperInvariant();
            // The description list is indexed by the same SelectedIndex, so it needs one entry per
            // combo item; an index of -1 (no selection) would be out of range.
            lblLanguageInfo.Text = remove_tabs(ConPackUtilities.OrderNumber.asLanguageDescriptions[((ComboBox)sender).SelectedIndex].ToString());
            CheckFieldValidity(OrderNumber.FieldType.LANGUAGE, cmbLanguage.Text);
            // Only 611-series objects have the extra order code page to keep in step.
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                rex611OrderCodePage.comboBoxLanguage.Text = cmbLanguage.Text;
            }

        }
        private void cmbFrontPanel_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Same sequence as the language handler: store the index, read the code back, show it
            // and its description, then validate.
            ConPackUtilities.OrderNumber.FrontPanel = ((ComboBox)sender).SelectedIndex;
            txtFrontPanel.Text = ConPackUtilities.OrderNumber.GetFrontPanel();
            cmbFrontPanel.Text = txtFrontPanel.Text.ToUpperInvariant();

            lblFrontPanelInfo.Text = remove_tabs(ConPackUtilities.OrderNumber.asFrontPanelDescriptions[((ComboBox)sender).SelectedIndex].ToString());
            CheckFieldValidity(OrderNumber.FieldType.FRONT_PANEL, cmbFrontPanel.Text);
        }

        private void cmbOption_1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ConPackUtilities.OrderNumber.Option_1 = ((ComboBox)sender).SelectedIndex;
            txtOption_1.Text = ConPackUtilities.OrderNumber.GetOption_1();
            cmbOption_1.Text = txtOption_1.Text.ToUpperInvariant();

            lblOption_1Info.Text = remove_tabs(ConPackUtilities.OrderNumber.asOption_1_Descriptions[((ComboBox)sender).SelectedIndex].ToString());
            CheckFieldValidity(OrderNumber.FieldType.OPTION_1, cmbOption_1.Text);
            // The option, power supply and version handlers mirror their value to the 611 page in
            // the same way.
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                rex611OrderCodePage.comboBoxOption1.Text = cmbOption_1.Text;
        }

        private void cmbOption_2_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ConPackUtilities.OrderNumber.Option_2 = ((ComboBox)sender).SelectedIndex;
            txtOption_2.Text = ConPackUtilities.OrderNumber.GetOption_2();
            cmbOption_2.Text = txtOption_2.Text.ToUpperInvariant();

            lblOption_2Info.Text = remove_tabs(ConPackUtilities.OrderNumber.asOption_2_Descriptions[((ComboBox)sender).SelectedIndex].ToString());
            CheckFieldValidity(OrderNumber.FieldType.OPTION_2, cmbOption_2.Text);
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                rex611OrderCodePage.comboBoxOption2.Text = cmbOption_2.Text;

        }

        private void cmbPowerSupply_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ConPackUtilities.OrderNumber.PowerSupply = ((ComboBox)sender).SelectedIndex;
            txtPowerSupply.Text = ConPackUtilities.OrderNumber.GetPowerSupply();
            cmbPowerSupply.Text = txtPowerSupply.Text.ToUpperInvariant();

            lblPowerSupplyInfo.Text = remove_tabs(ConPackUtilities.OrderNumber.asPowerSupplyDescriptions[((ComboBox)sender).SelectedIndex].ToString());
            CheckFieldValidity(OrderNumber.FieldType.POWER_SUPPLY, cmbPowerSupply.Text);
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                rex611OrderCodePage.comboBoxPowerSupply.Text = cmbPowerSupply.Text;

        }

        private void cmbVersion_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The previous version index is kept so that reselecting the current version skips the
            // rebuild.
            int n_Index = ConPackUtilities.OrderNumber.Version;

            ConPackUtilities.OrderNumber.Version = ((ComboBox)sender).SelectedIndex;
            txtVersion.Text = ConPackUtilities.OrderNumber.GetVersion();
            cmbVersion.Text = txtVersion.Text.ToUpperInvariant();

            lblVersionInfo.Text = remove_tabs(ConPackUtilities.OrderNumber.asVersionDescriptions[((ComboBox)sender).SelectedIndex].ToString());

            // The full rebuild runs only when the version index actually changed and OrderNumber's
            // own check of the new version text returns false.
            if ((n_Index != ConPackUtilities.OrderNumber.Version) &&
                ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.VERSION, cmbVersion.Text) == false)
            {
                OrderCodeVersion = cmbVersion.Text;
                // The new version is published to ConPackUtilities before ProcessXML runs.
                ConPackUtilities.OrderCodeVersion = OrderCodeVersion;

                // The full code is captured before the fields are cleared, because clearing would
                // otherwise lose it.
                string sFullOrderNumber = GetOrderNumberFromFields();

                //Clear all the existing fields
                ClearOrderNumberTextFields();
                ClearOrderNumberCombos();
                ClearOrderNumberInfoLabels();
                // Drops the product type code list held for the previous version before the fields
                // are repopulated.
                ConPackUtilities.OrderNumber.l_ProductTypeCodes = null;
                //Populate the fields, which are now cleared.
                ProcessXML(sFullOrderNumber);

                // After reprocessing, some digits of the old code may no longer be valid for the
                // new version, so the code is corrected before it is written back.
                bool bRetVal = IsValidOrderCodeDigits(sFullOrderNumber);
                if (!bRetVal)
                {
                    sFullOrderNumber = SetValidOrderCode(sFullOrderNumber);
                }
                //Update the new order number in the order fields.
                SetOrderNumberToFields(sFullOrderNumber);
            }

            // Validation runs again after any rebuild, so the result reflects the final field
            // contents.
            CheckFieldValidity(OrderNumber.FieldType.VERSION, cmbVersion.Text);
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                rex611OrderCodePage.comboBoxVersion.Text = cmbVersion.Text;
        }
        #endregion
    }
}
