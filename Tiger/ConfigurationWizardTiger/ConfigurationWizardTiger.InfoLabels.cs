/*
 * Fills the wizard's order-code info labels with readable descriptions of the order number
 * currently held in ConPackUtilities.OrderNumber. Each order-code field is an index into its own
 * description list, and a label is written only when that index falls inside the list. Object
 * types whose name ends in IED_611_SERIES get a smaller label set. Each text in that set is also
 * mirrored onto the rex611OrderCodePage labels and written directly. All other types get the full
 * label set, and every update goes through SetLabelText, which hands the assignment and a repaint
 * to ControlUtils.SafeInvoke.
 */
using System;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using DRAVEVIO.FI.REx611OrderCodePage;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    using Crownwood.DotNetMagic.Forms;

    using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

    using DRAVEVIO.PCM.ConnPackInterfaces.Services.v2;



    /// <summary>
    /// Provides the configuration wizard.
    /// </summary>
    public partial class ConfigurationWizardTiger : WizardDialog, IPCMConfigurationWizard, IProgressReportingDispatcher
    {
        #region Private Functions

        /// <summary>
        /// Reads the shared ConPackUtilities.OrderNumber state, so the indices there must already
        /// be set before this is called. A field whose index is out of range leaves its label with
        /// whatever text it had before; nothing is cleared.
        /// </summary>
        private void SetOrderNumberToInfoLabels()
        {
            // The object type name picks the label set. Names ending in IED_611_SERIES skip main
            // application, binary I/O, serial communication and front panel. All other names fill
            // those labels as well.
            if (nso.PCMObjectType.Name.EndsWith(IED_611_SERIES))
            {
                // Every block uses the same guard: the index is used only when 0 <= index < Count
                // of the matching description list. For example, Mounting = 2 with three mounting
                // descriptions picks asMountingDescriptions[2], while Mounting = -1 or 3 skips the
                // block and keeps the old label text.
                if ((ConPackUtilities.OrderNumber.Mounting >= 0) && (ConPackUtilities.OrderNumber.Mounting < ConPackUtilities.OrderNumber.asMountingDescriptions.Count))
                {
                    // The chained assignment evaluates the description once and stores it in both
                    // the order code page label and the wizard info label, so the two always show
                    // identical text. In this branch Text is assigned directly rather than through
                    // SetLabelText.
                    lblMountingInfo.Text = rex611OrderCodePage.labelCaseDescription.Text = ConPackUtilities.OrderNumber.asMountingDescriptions[ConPackUtilities.OrderNumber.Mounting].ToString();
                }

                // The standard description is mirrored to the page's standard label under the same
                // index guard.
                if ((ConPackUtilities.OrderNumber.Standard >= 0) && (ConPackUtilities.OrderNumber.Standard < ConPackUtilities.OrderNumber.asStandardDescriptions.Count))
                {
                    lblStandardInfo.Text = rex611OrderCodePage.labelStandardDescription.Text = ConPackUtilities.OrderNumber.asStandardDescriptions[ConPackUtilities.OrderNumber.Standard].ToString();
                }
                if ((ConPackUtilities.OrderNumber.FunctionalApp >= 0) && (ConPackUtilities.OrderNumber.FunctionalApp < ConPackUtilities.OrderNumber.asFunctionalAppDescriptions.Count))
                {
                    // In this branch the functional application description goes to the page's
                    // configuration label, not to a label named after the functional application.
                    lblFunctionalAppInfo.Text = rex611OrderCodePage.labelConfigurationDescription.Text = ConPackUtilities.OrderNumber.asFunctionalAppDescriptions[ConPackUtilities.OrderNumber.FunctionalApp].ToString();
                }
                if ((ConPackUtilities.OrderNumber.AIO >= 0) && (ConPackUtilities.OrderNumber.AIO < ConPackUtilities.OrderNumber.asAioDescriptions.Count))
                {
                    // The analog I/O index fills both the info label and the page's AIM I/O label.
                    lblAIOInfo.Text = rex611OrderCodePage.labelAIMIoDescription.Text = ConPackUtilities.OrderNumber.asAioDescriptions[ConPackUtilities.OrderNumber.AIO].ToString();
                }

                // Only the Ethernet part of communication is shown for this series; no serial
                // communication check exists in this branch.
                if ((ConPackUtilities.OrderNumber.CommEthernet >= 0) && (ConPackUtilities.OrderNumber.CommEthernet < ConPackUtilities.OrderNumber.asCommEthernetDescriptions.Count))
                {
                    // The Ethernet description goes to the page's communication module label, and
                    // no order code version check applies here.
                    lblCommEthernetInfo.Text = rex611OrderCodePage.labelCommModuleDescription.Text = ConPackUtilities.OrderNumber.asCommEthernetDescriptions[ConPackUtilities.OrderNumber.CommEthernet].ToString();
                }
                if ((ConPackUtilities.OrderNumber.CommProtocol >= 0) && (ConPackUtilities.OrderNumber.CommProtocol < ConPackUtilities.OrderNumber.asCommProtocolDescriptions.Count))
                {
                    lblCommProtocolInfo.Text = rex611OrderCodePage.labelComProtocolDescription.Text = ConPackUtilities.OrderNumber.asCommProtocolDescriptions[ConPackUtilities.OrderNumber.CommProtocol].ToString();
                }
                // The language description is mirrored to the page's language label.
                if ((ConPackUtilities.OrderNumber.Language >= 0) && (ConPackUtilities.OrderNumber.Language < ConPackUtilities.OrderNumber.asLanguageDescriptions.Count))
                {
                    lblLanguageInfo.Text = rex611OrderCodePage.labelLanguageDescription.Text = ConPackUtilities.OrderNumber.asLanguageDescriptions[ConPackUtilities.OrderNumber.Language].ToString();
                }

                // The two option fields each have their own description list and their own pair of
                // labels.
                if ((ConPackUtilities.OrderNumber.Option_1 >= 0) && (ConPackUtilities.OrderNumber.Option_1 < ConPackUtilities.OrderNumber.asOption_1_Descriptions.Count))
                {
                    lblOption_1Info.Text = rex611OrderCodePage.labelOption1Description.Text = ConPackUtilities.OrderNumber.asOption_1_Descriptions[ConPackUtilities.OrderNumber.Option_1].ToString();
                }
                if ((ConPackUtilities.OrderNumber.Option_2 >= 0) && (ConPackUtilities.OrderNumber.Option_2 < ConPackUtilities.OrderNumber.asOption_2_Descriptions.Count))
                {
                    lblOption_2Info.Text = rex611OrderCodePage.labelOption2Description.Text = ConPackUtilities.OrderNumber.asOption_2_Descriptions[ConPackUtilities.OrderNumber.Option_2].ToString();
                }
                if ((ConPackUtilities.OrderNumber.PowerSupply >= 0) && (ConPackUtilities.OrderNumber.PowerSupply < ConPackUtilities.OrderNumber.asPowerSupplyDescriptions.Count))
                {
                    lblPowerSupplyInfo.Text = rex611OrderCodePage.labelPowerSupplyDescription.Text = ConPackUtilities.OrderNumber.asPowerSupplyDescriptions[ConPackUtilities.OrderNumber.PowerSupply].ToString();
                }
                // Version is the last field handled for this series; power supply and version
                // follow the same guarded pattern.
                if ((ConPackUtilities.OrderNumber.Version >= 0) && (ConPackUtilities.OrderNumber.Version < ConPackUtilities.OrderNumber.asVersionDescriptions.Count))
                {
                    lblVersionInfo.Text = rex611OrderCodePage.labelVersionDescription.Text = ConPackUtilities.OrderNumber.asVersionDescriptions[ConPackUtilities.OrderNumber.Version].ToString();
                }
            }
            else
            {
                // Same index guards as the branch above, but each text is sent through
                // SetLabelText, and there is no order code page label to mirror.
                if ((ConPackUtilities.OrderNumber.Mounting >= 0) && (ConPackUtilities.OrderNumber.Mounting < ConPackUtilities.OrderNumber.asMountingDescriptions.Count))
                {
                    SetLabelText(lblMountingInfo, ConPackUtilities.OrderNumber.asMountingDescriptions[ConPackUtilities.OrderNumber.Mounting].ToString());
                }

                if ((ConPackUtilities.OrderNumber.Standard >= 0) && (ConPackUtilities.OrderNumber.Standard < ConPackUtilities.OrderNumber.asStandardDescriptions.Count))
                {
                    SetLabelText(lblStandardInfo, ConPackUtilities.OrderNumber.asStandardDescriptions[ConPackUtilities.OrderNumber.Standard].ToString());
                }
                // The main application index is checked only in this branch.
                if ((ConPackUtilities.OrderNumber.MainApp >= 0) && (ConPackUtilities.OrderNumber.MainApp < ConPackUtilities.OrderNumber.asMainAppDescriptions.Count))
                {
                    SetLabelText(lblMainAppInfo, ConPackUtilities.OrderNumber.asMainAppDescriptions[ConPackUtilities.OrderNumber.MainApp].ToString());
                }
                if ((ConPackUtilities.OrderNumber.FunctionalApp >= 0) && (ConPackUtilities.OrderNumber.FunctionalApp < ConPackUtilities.OrderNumber.asFunctionalAppDescriptions.Count))
                {
                    SetLabelText(lblFunctionalAppInfo, ConPackUtilities.OrderNumber.asFunctionalAppDescriptions[ConPackUtilities.OrderNumber.FunctionalApp].ToString());
                }
                if ((ConPackUtilities.OrderNumber.AIO >= 0) && (ConPackUtilities.OrderNumber.AIO < ConPackUtilities.OrderNumber.asAioDescriptions.Count))
                {
                    SetLabelText(lblAIOInfo, ConPackUtilities.OrderNumber.asAioDescriptions[ConPackUtilities.OrderNumber.AIO].ToString());
                }

                // The binary I/O label is filled only for types outside the 611 series.
                if ((ConPackUtilities.OrderNumber.BIO >= 0) && (ConPackUtilities.OrderNumber.BIO < ConPackUtilities.OrderNumber.asBioDescriptions.Count))
                {
                    SetLabelText(lblBIOInfo, ConPackUtilities.OrderNumber.asBioDescriptions[ConPackUtilities.OrderNumber.BIO].ToString());
                }
                // Serial and Ethernet communication labels are filled only when the order code
                // version string equals "1G". For any other version both labels keep their earlier
                // text even when the index itself is valid. The comparison is an exact string
                // match, so "1g" would not qualify.
                if (ConPackUtilities.OrderNumber.CommSerial >= 0 && ConPackUtilities.OrderNumber.CommSerial < ConPackUtilities.OrderNumber.asCommSerialDescriptions.Count && ConPackUtilities.OrderCodeVersion.Equals("1G"))
                {
                    SetLabelText(lblCommSerialInfo, ConPackUtilities.OrderNumber.asCommSerialDescriptions[ConPackUtilities.OrderNumber.CommSerial].ToString());
                }
                if ((ConPackUtilities.OrderNumber.CommEthernet >= 0) && (ConPackUtilities.OrderNumber.CommEthernet < ConPackUtilities.OrderNumber.asCommEthernetDescriptions.Count) && ConPackUtilities.OrderCodeVersion.Equals("1G"))
                {
                    SetLabelText(lblCommEthernetInfo, ConPackUtilities.OrderNumber.asCommEthernetDescriptions[ConPackUtilities.OrderNumber.CommEthernet].ToString());
                }
                // The communication protocol description has no order code version condition,
                // unlike the two communication labels before it.
                if ((ConPackUtilities.OrderNumber.CommProtocol >= 0) && (ConPackUtilities.OrderNumber.CommProtocol < ConPackUtilities.OrderNumber.asCommProtocolDescriptions.Count))
                {
                    SetLabelText(lblCommProtocolInfo, ConPackUtilities.OrderNumber.asCommProtocolDescriptions[ConPackUtilities.OrderNumber.CommProtocol].ToString());
                };
                // The language label is updated whenever its index is in range.
                if ((ConPackUtilities.OrderNumber.Language >= 0) && (ConPackUtilities.OrderNumber.Language < ConPackUtilities.OrderNumber.asLanguageDescriptions.Count))
                {
                    SetLabelText(lblLanguageInfo, ConPackUtilities.OrderNumber.asLanguageDescriptions[ConPackUtilities.OrderNumber.Language].ToString());
                }
                // The front panel label is filled only in this branch.
                if (ConPackUtilities.OrderNumber.FrontPanel >= 0 && ConPackUtilities.OrderNumber.FrontPanel < ConPackUtilities.OrderNumber.asFrontPanelDescriptions.Count)
                {
                    SetLabelText(lblFrontPanelInfo, ConPackUtilities.OrderNumber.asFrontPanelDescriptions[ConPackUtilities.OrderNumber.FrontPanel].ToString());
                }
                if ((ConPackUtilities.OrderNumber.Option_1 >= 0) && (ConPackUtilities.OrderNumber.Option_1 < ConPackUtilities.OrderNumber.asOption_1_Descriptions.Count))
                {
                    SetLabelText(lblOption_1Info, ConPackUtilities.OrderNumber.asOption_1_Descriptions[ConPackUtilities.OrderNumber.Option_1].ToString());
                }
                if ((ConPackUtilities.OrderNumber.Option_2 >= 0) && (ConPackUtilities.OrderNumber.Option_2 < ConPackUtilities.OrderNumber.asOption_2_Descriptions.Count))
                {
                    SetLabelText(lblOption_2Info, ConPackUtilities.OrderNumber.asOption_2_Descriptions[ConPackUtilities.OrderNumber.Option_2].ToString());
                }
                // The power supply and version labels are the last two updates and follow the same
                // guarded pattern.
                if ((ConPackUtilities.OrderNumber.PowerSupply >= 0) && (ConPackUtilities.OrderNumber.PowerSupply < ConPackUtilities.OrderNumber.asPowerSupplyDescriptions.Count))
                {
                    SetLabelText(lblPowerSupplyInfo, ConPackUtilities.OrderNumber.asPowerSupplyDescriptions[ConPackUtilities.OrderNumber.PowerSupply].ToString());
                }
                if ((ConPackUtilities.OrderNumber.Version >= 0) && (ConPackUtilities.OrderNumber.Version < ConPackUtilities.OrderNumber.asVersionDescriptions.Count))
                {
                    SetLabelText(lblVersionInfo, ConPackUtilities.OrderNumber.asVersionDescriptions[ConPackUtilities.OrderNumber.Version].ToString());
                }
            }
        }

        /// <summary>
        /// To Set Label text from worker thread.
        /// </summary>
        /// <param name="label">Label Instance which needs to be updated.</param>
        /// <param name="text">New label text.</param>
        private void SetLabelText(Label label, string text)
        {
            // The text assignment and the repaint are passed together as one lambda, with the
            // label as the control argument, so both steps run inside the same SafeInvoke call.
            ControlUtils.SafeInvoke(label, () =>
            {
                // The captured text is assigned exactly as received from
                // SetOrderNumberToInfoLabels, which has already checked the index.
                label.Text = text;
                // Refresh forces an immediate repaint, so the new text shows at once instead of
                // waiting for the next paint cycle.
                label.Refresh();
            }, true);
        }

        #endregion
    }
}
