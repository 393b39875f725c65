/*
 * Checks the Tiger configuration wizard with its logic driven directly, without showing its views.
 * The order code page's handler stores the code but refuses to generate a configuration for an
 * unlicensed code. The steps after the licence check fill the tools and configuration data from a
 * package design file. The wizard also takes the host frame and sets its title. The handler test
 * reaches a private field and method by reflection to prepare the page models before entering a
 * page.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using DRAVEVIO.FI.ConfigurationWizardTiger;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Controls;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WizardHandlers;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WizardTiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.Utility.Exceptions;
using PCMHost;
using Xunit;

namespace Tiger.Tests
{
    /// <summary>
    /// Tests in the TigerWizard collection never run in parallel with one another.
    /// </summary>
    [Collection("TigerWizard")]
    public class TigerConfigWizardTests
    {
        [Fact]
        public void OrderCodePageNextGeneratesTheConfigurationOnlyForALicensedCode()
        {
            var ied = TigerProject.NewIed(string.Empty);
            using (var handler = (WizardHandler_IEC_615)WizardHandlerFactory.GetWizardHandler(ied))
            {
                // The page models GetPages creates (its WPF views do not load under Mono).
                var flags = BindingFlags.NonPublic | BindingFlags.Instance;
                // The private dictionary of page models, keyed by page name.
                var models = (IDictionary)typeof(WizardHandler_IEC_615).GetField("viewModels", flags).GetValue(handler);
                // The online/offline model is added in offline mode before CreateViewModels runs,
                // so the flow below stays offline.
                models.Add("OnlineOfflinePage", new OnlineOfflineSelectionViewModel { OfflineMode = true });
                // The private CreateViewModels is called by reflection; it returns true when the
                // models are built.
                Assert.True((bool)typeof(WizardHandler_IEC_615).GetMethod("CreateViewModels", flags).Invoke(handler, null));

                ITigerWizardHandler wizardHandler = handler;
                var page = new TigerWizardPage("OrderCodePage");
                // Entering the page fills its model, starting with the default order code of the
                // REF615R descriptor.
                wizardHandler.OnPageEnter(page);
                var model = (OptionSelectionViewModel)models["OrderCodePage"];
                Assert.Equal(new PropertyDescriptorsREF615RA().DefaultOrderCode, model.OrderCode);
                model.OrderCode = "HBFABAANN1NNAXCAXE";
                // Every digit of the new code is valid, so the failure below comes from the
                // licence check and not from the code's format.
                Assert.All(model.SelectionDigits, digit => Assert.True(digit.IsValid));

                int logged = PCMToolMessage.Log.Count;
                Assert.Equal(2, wizardHandler.OnNextPageSelection(page));   // no configuration/edition page: summary
                // The code is stored on the IED even though generation then fails.
                Assert.Equal("HBFABAANN1NNAXCAXE", ied.Dso.GetPropertyValue("OrderCode"));
                var messages = PCMToolMessage.Log.Skip(logged).Select(m => m.Message).ToList();
                // The log is read only from the count taken before Next, so both messages come
                // from this page change.
                Assert.Contains("LicenseCode: no valid licence for order code HBFABAANN1NNAXCAXE.", messages);
                // The failure text is the two wizard resource strings joined by one space.
                Assert.Contains(Dyn_WizardUITexts.generatingFailed + " " + Dyn_WizardUITexts.generatingOrderCodeFunctionsFailed, messages);
            }
        }

        [Fact]
        public void StepsAfterTheLicenceCheckPopulateTheToolsFromAPackageDesign()
        {
            // Behind the licence check (which refuses every code): the design its configuration result would name, then
            // FunctionGenerationHelp's GenerateIedConfiguration and LoadGdeConfiguration steps.
            var ied = TigerProject.NewIed("HBFAAAAANBE1BAN1XE");
            var cds = new ConfigurationDataServer { TypeDataFromObjectType = true };
            ied.Kernel.AddServiceTool("ConfigurationDataServer", cds);
            // This reference is taken before the tools are populated and read afterwards, so
            // population must fill this same IED object.
            CdsIED model = cds.GetIED(ied);
            // A new OrderNumber is set and initialised from the IED before the ConPackUtilities
            // steps below run.
            ConPackUtilities.OrderNumber = new OrderNumber();
            ConPackUtilities.OrderNumber.Init_OrderCodeData(ied);
            // Design file for version 4.0 in the IED's description folder.
            string design = System.IO.Path.Combine(ConPackUtilities.GetDescriptionFileDirectory(ied), "4.0", "AD_ADV.XML");
            var utils = new ConPackUtilities();
            // The design path is set and its data type templates are loaded before population.
            ConPackUtilities.SetADFilePath(ied, design);
            ConPackUtilities.DataTypeTemplates.Load(design, ied, true);

            // The device block names come from the design's private tACT section.
            Assert.True(utils.PopulateToolsWithPreConfiguration(ied, utils.GetDeviceBlockNamesFromtACTPrivate(design), "REF615R", design, "",
                new System.Collections.Generic.List<string>(), System.Threading.SynchronizationContext.Current, false));
            // Reads the single line diagram preconfiguration from the design into the data server.
            Assert.True(new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher.GDEDispatcher().ReadSldPreConfigurationIntoCDS(ied, false, new System.Collections.Generic.List<string>()));
            Assert.True(utils.StoreCDS(ied));

            // All function blocks of the only application, across every task and POU, keyed by
            // name.
            var blocks = model.ApplicationList.Single().TaskList.SelectMany(t => t.POUList).SelectMany(p => p.FunctionBlockList).ToDictionary(b => b.Name);
            Assert.Equal(new[] { "AND.1", "LD0.DCXSWI1", "LD0.DPHLPDOC1", "LD0.PHHPTOC1", "LD0.XGGIO1" }, blocks.Keys.OrderBy(k => k));
            // The isolator block's only input comes from the AND.1 block.
            Assert.Equal("AND.1", ((ISignal)blocks["LD0.DCXSWI1"].GetSignals(Direction.Input).Single().GetSourceObjects().Single()).FBlock.Name);
            var isolator = model.LHMIDisplay.Pages.Single().Containers.SelectMany(c => c.Nodes).Cast<CdsDisplayNode>().Single(n => n.Name == "QB1");
            // The display node QB1 targets the isolator's single output signal itself, not a copy.
            Assert.Same(blocks["LD0.DCXSWI1"].GetSignals(Direction.Output).Single(), isolator.GetTargetObjects().Single());
            Assert.Equal(2, cds.StoreCount[ied.GuidValue]);   // by the population, and as the wizard stores after the display
        }

        [Fact]
        public void WizardTakesTheHostFrameOnALinuxPackagePath()
        {
            // The logo fallback split the package path on '\' only (porting fault): SetWizardControl threw.
            var ied = TigerProject.NewIed(string.Empty);
            using (var wizard = (ConfigWizardTiger)((IPCMConfigurationWizardBroker)ied.PCMObjectType).GetConfigurationWizard())
            using (var frame = new ConfigurationWizardFrame())
            {
                IPCMConfigurationWizard hostView = wizard;
                // SetWizardControl must run without throwing; after SetTargetObject the frame's
                // title names the product.
                hostView.SetWizardControl(frame);
                hostView.SetTargetObject(ied);
                Assert.Equal("REF615R Configuration Wizard", frame.Title);
            }
        }
    }
}
