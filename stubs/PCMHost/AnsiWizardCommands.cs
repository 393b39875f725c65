// PCMHost commands for the ANSI catalog-number wizards (002).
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

namespace PCMHost
{
    public static partial class Program
    {
        [Command("tiger-ansi-wizard", "<IED type> <choice per field and option, in order> ...   002 ANSI order-code pages offline (xvfb-run -a): Generate")]
        static void TigerAnsiWizard(string[] args)
        {
            var ied = NewAnsiIed(Arg(args, 0, "IED type"));
            ANSICatalogNumberWizardPageManager.ConnPackPath = Path.GetDirectoryName(typeof(ConPackUtilities).Assembly.Location);
            var manager = new ANSICatalogNumberWizardPageManager(ied, new HelpProvider(), new Label());
            using (var frame = new ConfigurationWizardFrame(manager.GetOrderCodeWizardPage(), manager.GetSetupCompletePage()))
            {
                manager.ParentWizardControl = frame;
                manager.SetOnlineMode(false);
                frame.Show();
                Control page = manager.GetOrderCodeWizardPage();
                for (int i = 1; i < args.Length; i++)
                {
                    ComboBox combo = AllControls(page).OfType<ComboBox>().ElementAt(i - 1);
                    combo.SelectedItem = combo.Items.Cast<object>().FirstOrDefault(o => o.ToString().Split(' ')[0] == args[i]);
                    for (int tick = 0; tick < 20; tick++, Thread.Sleep(20)) Application.DoEvents();   // the page takes typed text on a timer
                }
                foreach (ComboBox combo in AllControls(page).OfType<ComboBox>())
                    Console.WriteLine("  " + combo.Text + "   [" + string.Join(" | ", combo.Items.Cast<object>()) + "]");
                AnswerNotice();
                ((Button)page.Controls.Find("m_generateOrScanButton", true)[0]).PerformClick();
                Console.WriteLine("OrderCode = " + ied.Dso.GetPropertyValue("OrderCode") + ", ProductTypeCode = " + ied.Dso.GetPropertyValue("ProductTypeCode")
                    + ", object type OrderCode = " + ((ObjectTypeTiger)ied.PCMObjectType).OrderCode + ", OrderNumber = " + ConPackUtilities.OrderNumber?.Get());
                Console.WriteLine("device file: " + ConPackUtilities.GetDeviceFilePath(ied) + ", Next: " + frame.EnableNextButton);
            }
        }

        [Command("tiger-ansi-wizard-legacy", "<IED type> <catalog number>   002 older ANSI wizard (xvfb-run -a): number typed, the host's Next writes it")]
        static void TigerAnsiWizardLegacy(string[] args)
        {
            var ied = NewAnsiIed(Arg(args, 0, "IED type"));
            ANSICatalogNumberWizardPageManager.ConnPackPath = Path.GetDirectoryName(typeof(ConPackUtilities).Assembly.Location);
            var wizard = new ANSICatalogNumberWizard(ied, new HelpProvider(), new Label());
            using (var frame = new ConfigurationWizardFrame(wizard.wizardControl.WizardPages[0], new Crownwood.DotNetMagic.Controls.WizardPage(), new Crownwood.DotNetMagic.Controls.WizardPage()))
            {
                wizard.ParentWizardControl = frame;
                wizard.SetOnlineMode(false);
                frame.Show();
                Control page = frame.wizardControl.WizardPages[0];
                page.Controls.Find("m_orderCodeRichTextBox", true)[0].Text = Arg(args, 1, "catalog number");
                for (int tick = 0; tick < 20; tick++, Thread.Sleep(20)) Application.DoEvents();
                Console.WriteLine("basic unit: " + page.Controls.Find("m_basicUnitComboBox", true)[0].Text + ", plus code: " + page.Controls.Find("m_plusCodeTextBox", true)[0].Text);
                frame.wizardControl.NextButton.PerformClick();   // the page is entered
                frame.wizardControl.NextButton.PerformClick();   // and left: the configuration is written
                Console.WriteLine("OrderCode = " + ied.Dso.GetPropertyValue("OrderCode") + ", ProductTypeCode = " + ied.Dso.GetPropertyValue("ProductTypeCode")
                    + ", Caption = " + ((ObjectTypeTiger)ied.PCMObjectType).Caption + ", device file: " + ConPackUtilities.GetDeviceFilePath(ied));
            }
        }

        /// <summary>The user's OK on the notice form once it shows its OK button (the form runs on a thread of its own).</summary>
        static void AnswerNotice()
        {
            new Thread(() =>
            {
                for (int i = 0; i < 600; i++, Thread.Sleep(100))
                {
                    NoticeForm notice = null;
                    try { notice = Application.OpenForms.OfType<NoticeForm>().FirstOrDefault(); } catch (InvalidOperationException) { }
                    Button ok = notice == null ? null : notice.Controls.OfType<Button>().FirstOrDefault(b => b.Visible);
                    if (ok == null) continue;
                    notice.Invoke((MethodInvoker)delegate { Console.WriteLine("notice: " + notice.Message); ok.PerformClick(); });
                    return;
                }
            }) { IsBackground = true }.Start();
        }

        static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in AllControls(c)) yield return child;
            }
        }

        /// <summary>An IED of the given type in a project folder of imported IEDs, with IP and property specs the wizards write.</summary>
        static NavigatorStructureObject NewAnsiIed(string iedType)
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData", Guid.NewGuid().ToString("N")));
            var folder = new NavigatorStructureObject(kernel, "Project1", DataStructureObjectType.FIConPackImportedCIDFolder);
            var ied = new NavigatorStructureObject(kernel, "IED1", DataStructureObjectType.IED, folder);
            ied.AssignObjectType(new ObjectTypeTiger());
            ied.Dso.SetPropertyValue("IEDType", iedType);
            ied.Dso.SetPropertyValue("IP", "127.0.0.1");
            ied.Dso.SetPropertyValue("ConfigFileName", ConPackUtilities.TIGER_CONF, "AD_STD.XML");
            return ied;
        }
    }
}
