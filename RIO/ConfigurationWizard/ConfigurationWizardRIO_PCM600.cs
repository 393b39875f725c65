/*
 * Builds a default IED configuration for the RIO wizard on a background worker thread while a
 * progress bar is shown, and keeps the software communication module choice in step with the
 * hardware module choice. The worker picks an option set from the product type codes when any
 * exist, or from the order code otherwise, then passes it to GenerateIedConfiguration. A finally
 * block closes the progress bar when the worker ends, on the UI thread if a context was captured.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.Threading;

using Crownwood.DotNetMagic.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;

#endregion

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    /// <summary>
    /// This class will behave as a wizard for the Application creation.
    /// </summary>
    public partial class ConfigurationWizardRIO: WizardDialog, IPCMConfigurationWizard, IProgressReportingDispatcher
    {
        #region Defaultivity
        /// <summary>
        /// The result is left in _isGenerateDefConfig, which is reset to false first so it stays
        /// false until the worker sets it.
        /// </summary>
        private void GenerateDefaultIEDConfig()
        {
            List<string> l_ProductTypeCodeFunctions = new List<string>();
            string iedType = string.Empty;

            progressBarController = new ProgressBarController(true);
            progressBarController.SubscribeReporter(this);
            // The worker closes this local copy, so it still reaches this run's controller after
            // the field is set to null.
            ProgressBarController controller = progressBarController;
            totalStepsInOperation = 5;
            currentStepInOperation = 0;

            // Captured on the calling thread so the worker can marshal work back to it; it is null
            // when the caller has no synchronization context.
            SynchronizationContext uiThreadContext = SynchronizationContext.Current;
            _isGenerateDefConfig = false;

            Thread configurationWizardThread =  new Thread(() =>
            {
                try
                {

                    DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.OptionSetConfiguration optionset_config;
                    if (DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.OrderNumber.l_ProductTypeCodes != null && DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.OrderNumber.l_ProductTypeCodes.Count > 0)
                    {
                        string t_decodeForProductTypeCode = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.OrderNumber.FormProductTypeCode();
                        optionset_config = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.OrderNumber.GetValidOptionsConfiguration(t_decodeForProductTypeCode);
                    }
                    else //Old plugin Order e.g., RM5D10600020000B000115AS41
                    {
                        optionset_config = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.OrderNumber.GetConfiguration_of_OrderCode(nso, DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.OrderNumber.Get());
                    }

                    // When the IEDType property is absent, iedType stays empty.
                    if (nso != null && iedNso.Dso.HasProperty("IEDType"))
                    {
                        iedType = iedNso.Dso.GetPropertyValue("IEDType").ToString();
                    }
                    // The UI context is passed through because this call runs on the worker
                    // thread.
                    _isGenerateDefConfig = GenerateIedConfiguration(ref l_ProductTypeCodeFunctions, optionset_config, iedType, uiThreadContext);
                    if (!_isGenerateDefConfig)
                    {
                        new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(Dyn_WizardUITexts.applCreationFailure, DRAVEVIO.PCM.Utility.Logging.Category.Information);
                    }
                }
                catch (Exception e)
                {

                    #region  PCMEXC - PCMToolException.

                    // Any exception counts as a failed generation and is handled here, since an
                    // unhandled exception on a worker thread would end the process.
                    _isGenerateDefConfig = false;
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException(e.Message, DRAVEVIO.PCM.Utility.Logging.Category.Failure);

                    #endregion
                }
                finally
                {
                    // The progress bar was shown from the calling thread, so it is closed there
                    // through Post, which does not wait.
                    if (uiThreadContext != null)
                    {
                        uiThreadContext.Post(state =>
                        {
                            controller.CloseProgressBar();
                            progressBarController = null;
                        }, null);
                    }
                    else
                    {
                        controller.CloseProgressBar();
                        progressBarController = null;
                    }
                }
            });
            configurationWizardThread.Name = resourceManager.GetString("ConfigurationWizardWorker");
            // A background thread does not keep the process alive if the application exits during
            // generation.
            configurationWizardThread.IsBackground = true;
            configurationWizardThread.Start();

            // Shown only after the worker has started.
            controller.ShowProgressBar();
        }

        private void cmbHWComMod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the software combo is re-enabled at the end of this handler.
            enabledControlList = new List<ComboBox>() { cmbSWComMod };

            // The current software option is read before refiltering so it can be kept if it
            // survives the new filter.
            string cmbSwOption = ((OrderDisplayValuePair)ConPackUtilitiesRIO.OrderNumber.asSWCommunicationModule
                [ConPackUtilitiesRIO.OrderNumber.SWCommunicationModule]).Value;

            // Detached so that refilling the list and setting Text do not fire the software
            // handler; it is reattached at the end.
            cmbSWComMod.SelectedIndexChanged -= new System.EventHandler(this.cmbSWComMod_SelectedIndexChanged);

            // The LECMHWCOMMOD hardware module takes its software options from a different rule
            // key.
            if (cmbHWComMod.Text.Equals(LECMHWCOMMOD))
            {
                this.FilterisedOptions(cmbHWComMod, cmbSWComMod, "CommunicationModuleOptSW", ConPackUtilitiesRIO.OrderNumber.asCommModRule, true);
            }
            else
            {
                this.FilterisedOptions(cmbHWComMod, cmbSWComMod, "CommunicationModuleSW", ConPackUtilitiesRIO.OrderNumber.asCommModRule, true);
            }

            #region Value assigning in cmbox

            if (cmbSWComMod.Items.Count > 1)
            {
                //If the previously selected software option is still available it is kept,
                //otherwise the last available option is selected.
                bool isContains = cmbSWComMod.Items.Cast<object>().Any(comOption => ((OrderDisplayValuePair)comOption).Value.Equals(cmbSwOption));
                
                cmbSWComMod.Text = isContains ? cmbSwOption : ((OrderDisplayValuePair)cmbSWComMod.Items[cmbSWComMod.Items.Count - 1]).Value;
            }
            else
            {
                // With one item or none, the combo's own selected value is used; Convert.ToString
                // returns an empty string when nothing is selected.
                cmbSWComMod.Text = Convert.ToString(cmbSWComMod.SelectedValue);
            }

            #endregion

            // The hardware choice is checked against the communication-module rules only after the
            // software choice is settled.
            CheckRuleValidity(OrderNumber.FieldType.CommunicationModule, ref cmbHWComMod);

            if (!this.IsFromCompositionUpdateTool())
            {
                this.EnabledComboBoxs(ref enabledControlList);
            }

            cmbSWComMod.SelectedIndexChanged += new System.EventHandler(this.cmbSWComMod_SelectedIndexChanged);
        }

        #endregion


        #region Addition_Defaultivity

        /// <summary>
        /// Shared by all instances and loaded from the executing assembly; it supplies the worker
        /// thread name.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard.Dyn_WizardUITexts", Assembly.GetExecutingAssembly());

        #endregion
    }
}
