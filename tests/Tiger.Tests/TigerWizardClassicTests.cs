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
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.Utility.Exceptions;
using Xunit;

namespace Tiger.Tests
{
    [Collection("OrderCode")]
    public class TigerWizardClassicTests
    {
        [Fact]
        public void OfflineRunGeneratesFromTheConfigurationOfTheCatalogNumbersOrderCode()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData", Guid.NewGuid().ToString("N")));
            var project = new NavigatorStructureObject(kernel, "Project1", DataStructureObjectType.Project);
            project.Dso.SetPropertyValue("SclVersion", "2007B");
            var station = new NavigatorStructureObject(kernel, "Station1", DataStructureObjectType.SubStationUnit, project);
            var ied = new NavigatorStructureObject(kernel, "IED1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Imported", DataStructureObjectType.FIConPackImportedCIDFolder, station));
            ied.AssignObjectType(new ObjectTypeTiger());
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
                // HBFAA#1C of the package's Configurations: its file, then the generation stops (the IED has no modules file).
                Assert.Contains(PCMToolMessage.Log.Skip(logged), m => m.Message.StartsWith("Using file ") && m.Message.EndsWith("AD_STD.XML"));
                Assert.Contains(PCMToolMessage.Log.Skip(logged), m => m.Message.StartsWith("Generating the configuration failed."));
                Assert.Equal("Version Selection", frame.wizardControl.SelectedPage.CaptionTitle);
                Assert.True(frame.wizardControl.NextButton.Enabled);
            }
        }
    
        [Fact]
        public void ConfigurationOfOrderCodeFollowsMaskAndProjectEdition()
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData", Guid.NewGuid().ToString("N")));
            var station = new NavigatorStructureObject(kernel, "Station1", DataStructureObjectType.SubStationUnit);
            var ied = new NavigatorStructureObject(kernel, "IED1", DataStructureObjectType.IED, station);
            ied.AssignObjectType(new ObjectTypeTiger());
            var orderNumber = new OrderNumber();

            ied.SetSclEdition(SclEdition.Scl61850Editions.Edition1);
            Assert.Equal("STD_ED1", orderNumber.GetConfiguration_of_OrderCode(ied, "HBFAA1C").Name);   // '#' stands for no character too
            ied.SetSclEdition(SclEdition.Scl61850Editions.Edition2);
            Assert.Equal("STD", orderNumber.GetConfiguration_of_OrderCode(ied, "HBFAAE1C").Name);
            Assert.Null(orderNumber.GetConfiguration_of_OrderCode(ied, "HBFAAE2C"));
        }
    }
}
