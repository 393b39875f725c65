using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.Utility.Exceptions;
using Xunit;

namespace Tiger.Tests
{
    [Collection("OrderCode")]
    public class TigerWizardClassicTests
    {
        [Fact]
        public void OfflineRunGoesFromTheCatalogNumberToTheConfigurationOfItsOrderCode()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData", Guid.NewGuid().ToString("N")));
            var project = new NavigatorStructureObject(kernel, "Project1", DataStructureObjectType.Project);
            project.Dso.SetPropertyValue("SclVersion", "2007B");
            var station = new NavigatorStructureObject(kernel, "Station1", DataStructureObjectType.SubStationUnit, project);
            var ied = new NavigatorStructureObject(kernel, "IED1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Imported", DataStructureObjectType.FIConPackImportedCIDFolder, station))
                { PCMObjectType = new TigerObjectType("REF615", new PropertyDescriptorsREF615RA()) };
            ied.Dso.SetPropertyValue("IEDType", "REF615");
            ied.Dso.SetPropertyValue("ConfigFileName", ConPackUtilities.TIGER_CONF, "AD_STD.XML");
            var ums = new UserManagement { Culture = System.Globalization.CultureInfo.GetCultureInfo("en-US") };
            kernel.AddServiceTool("UMS", ums);
            kernel.AddToolDescriptorInstance("UMS", ums);
            kernel.AddToolDescriptorInstance("Localizer", new Localizer { Culture = ums.Culture });

            using (var frame = new DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard(new DRAVEVIO.FI.ConfigurationWizardTiger.ConfigurationWizardTiger(), ied))
            {
                frame.Show();
                frame.wizardControl.NextButton.PerformClick();   // offline: the ANSI catalog number page
                Control page = frame.wizardControl.SelectedPage;
                new Thread(() =>
                {
                    for (int i = 0; i < 300; i++, Thread.Sleep(100))
                    {
                        NoticeForm notice = null;
                        try { notice = Application.OpenForms.OfType<NoticeForm>().FirstOrDefault(); } catch (InvalidOperationException) { }
                        Button ok = notice == null ? null : notice.Controls.OfType<Button>().FirstOrDefault(b => b.Visible);
                        if (ok != null) { notice.Invoke((MethodInvoker)ok.PerformClick); return; }
                    }
                }) { IsBackground = true }.Start();
                ((Button)page.Controls.Find("m_generateOrScanButton", true)[0]).PerformClick();
                Assert.Equal("HBFAAN1C", ied.Dso.GetPropertyValue("OrderCode"));   // the page's first choices

                frame.wizardControl.NextButton.PerformClick();   // configuration selection
                frame.wizardControl.NextButton.PerformClick();   // edition
                Assert.Equal("Version Selection", frame.wizardControl.SelectedPage.CaptionTitle);
                int logged = PCMToolMessage.Log.Count;
                frame.wizardControl.NextButton.PerformClick();   // generation of the order code's configuration
                Assert.Contains(PCMToolMessage.Log.Skip(logged), m => m.Message == "Configuration not found");
                Assert.Equal("Version Selection", frame.wizardControl.SelectedPage.CaptionTitle);
                Assert.True(frame.wizardControl.NextButton.Enabled);
            }
        }
    }
}
