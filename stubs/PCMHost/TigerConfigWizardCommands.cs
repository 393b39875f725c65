// PCMHost command for the Tiger configuration wizard (ConfigWizard: ConfigWizardTiger, WizardHandler_IEC_615).
using System;
using System.Collections;
using System.IO;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using System.Reflection;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Controls;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WizardHandlers;
using DRAVEVIO.PCM.Host;
using System.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel;
using DRAVEVIO.PCM.PCMConfigurationWizard;

namespace PCMHost
{
    public static partial class Program
    {
        /// <summary>The host's project of a Tiger IED (TigerProject) with its user and localizer tools, no order code yet.</summary>
        static NavigatorStructureObject NewWizardIed()
        {
            var ied = TigerProject.NewIed(string.Empty);
            ied.Kernel.AddServiceTool("ConfigurationDataServer", new ConfigurationDataServer());
            ied.Kernel.AddServiceTool("UMS", ied.Kernel.GetToolDescriptorInstance("UMS"));
            return ied;
        }

        [Command("tiger-config-wizard", "<order code> | online <device.txt> <device SCL>   ConfigWizardTiger (xvfb-run -a): the host's frame takes the wizard (its WPF pages fail under Mono); then WizardHandler_IEC_615 with its page models, page by page: order code typed (offline) or read from the device (online), Next (configuration generated through LicenseCode), summary")]
        static void TigerConfigWizard(string[] args)
        {
            var ied = NewWizardIed();
            if (Arg(args, 0, "order code") != "online")
            {
                TigerConfigWizardRun.Run(args[0], ied, false);
                return;
            }
            string temp = Path.Combine(Path.GetTempPath(), "PCMHost-" + Guid.NewGuid().ToString("N"));
            using (var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), DeviceFtpUser, DeviceFtpPassword))
            {
                string gz, scl = Path.Combine(temp, "conf.xml");
                File.Copy(Arg(args, 2, "device SCL"), scl);
                ConPackUtilities.GZipCompress(scl, out gz);
                File.Move(gz, Path.Combine(ftp.DriveC, "conf.xml.gz"));
                DeviceIed(Arg(args, 1, "device file"), ftp.Address, ied);
                CloseMessageBoxes(() => { TigerConfigWizardRun.Run(null, ied, true); return 0; }, Console.WriteLine);
            }
            Directory.Delete(temp, true);
        }
    }

    static class TigerConfigWizardRun
    {
        public static void Run(string orderCode, NavigatorStructureObject ied, bool online)
        {
            try
            {
                // The host's frame for the IED: its object type hands out the wizard.
                using (var frame = new PCMConfigurationWizard(ied))
                    Console.WriteLine(frame.Title + ": " + frame.WizardControl.WizardPages.Count + " pages");
            }
            catch (Exception e)
            {
                Console.WriteLine("pages: " + e.Message);
            }
            using (var handler = (WizardHandler_IEC_615)WizardHandlerFactory.GetWizardHandler(ied))
            {
                var pages = CreatePageModels(handler);
                ((OnlineOfflineSelectionViewModel)pages["OnlineOfflinePage"]).OfflineMode = !online;
                ITigerWizardHandler wizardHandler = handler;
                // The wizard's page order; Next moves on by one plus what the handler returns (-1: stays).
                string[] order = { "OnlineOfflinePage", "OrderCodePage", "ConfigurationSelectionPage", "EditionSelectionPage", "WizardSummaryPage" };
                for (int i = 1; i < order.Length; )
                {
                    var page = new TigerWizardPage(order[i]);
                    wizardHandler.OnPageEnter(page);
                    Console.WriteLine(order[i] + ": " + Describe(pages[order[i]]));
                    if (order[i] == "WizardSummaryPage")
                        break;
                    if (order[i] == "OrderCodePage" && !online)
                    {
                        var model = (OptionSelectionViewModel)pages[order[i]];
                        model.OrderCode = orderCode;
                        Console.WriteLine("  typed: " + Describe(model));
                    }
                    int step = wizardHandler.OnNextPageSelection(page);
                    Console.WriteLine("  Next: " + (step < 0 ? "stays on the page" : "skips " + step + " page(s)"));
                    if (step < 0)
                        break;
                    i += 1 + step;
                }
                Console.WriteLine("IED OrderCode " + ied.Dso.GetPropertyValue("OrderCode"));
            }
        }

        static string Describe(object model)
        {
            var order = model as OptionSelectionViewModel;
            if (order != null)
                return order.OrderCode + " " + string.Join(" ", order.SelectionDigits.Select(d => d.LicenseGroup.Id + "=" + string.Join("", d.GetSelectedOptions().Select(o => o.Id)) + (d.IsValid ? "" : "(invalid)")));
            var configuration = model as ConfigurationSelectionViewModel;
            if (configuration != null)
                return configuration.IsStandardConfig ? "standard" : configuration.IsEmptyConfig ? "empty" : "example";
            var edition = model as EditionSelectionViewModel;
            if (edition != null)
                return edition.SelectedEdition + (edition.IsEnabled ? "" : " (fixed)");
            var summary = (WizardSelectionSummaryViewModel)model;
            return summary.IEDType + " " + summary.OrderNumber + " version " + summary.ProductVersion;
        }

        /// <summary>
        /// The page models the handler's GetPages creates (the online/offline choice: offline; the others on its
        /// CreateViewModels); GetPages itself also creates the WPF views, which Mono does not have.
        /// </summary>
        static IDictionary CreatePageModels(WizardHandler_IEC_615 handler)
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var models = (IDictionary)typeof(WizardHandler_IEC_615).GetField("viewModels", flags).GetValue(handler);
            models.Add("OnlineOfflinePage", new OnlineOfflineSelectionViewModel { OfflineMode = true, IsPCM600 = true });
            if (!(bool)typeof(WizardHandler_IEC_615).GetMethod("CreateViewModels", flags).Invoke(handler, null))
                throw new InvalidOperationException("page models not created");
            return models;
        }
    }
}
