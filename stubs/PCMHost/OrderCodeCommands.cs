// PCMHost commands for the order-code model and pages (ANSICatalogNumber, CustomizedOrderCodePages, REx611OrderCodePage).
using System;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.FI.CustomizedOrderCodePages;
using DRAVEVIO.FI.REx611OrderCodePage;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("ordercode-check", "<IED type> <order code>   ANSICatalogNumber: check an ANSI order code; relay, options, LN list")]
        static void OrderCodeCheck(string[] args)
        {
            var options = new ComboBoxOptionManager(new GroupBox());
            using (var m = new OrderingCodeSelectionManager(Arg(args, 0, "IED type"), new TextBoxOrderingCodeManager(new Panel()), options, null))
            {
                string code = Arg(args, 1, "order code");
                bool valid = m.IsOrderingCodeValid(code);
                RelayType relay = options.RelayList.Find(r => r.IsMatchOfBasicRelayType(code)) ?? options.RelayList[0];
                ValidationState state = relay.ValidateCatalogNumber(code, new CatalogNumberTextFormatter());
                Console.WriteLine((valid ? "valid" : "invalid") + " (" + state + "), relay " + relay.ID + ": " + relay.Description);
                if (valid) m.OrderingCode = code;
                foreach (CatalogNumberOption option in relay.Options)
                    Console.WriteLine("  " + option.Description + ": " + (valid ? option.SelectedOptionCode.Name + " " + option.SelectedOptionCode.Description : option.ErrorText));
                if (!valid) return;
                Console.WriteLine("order code: " + m.OrderingCode + "  plus code: " + m.SelectedRelay.PlusCode + "  SCL file: " + m.SelectedConfigurationFile);
                Console.WriteLine("LN: " + string.Join(", ", m.SelectedRelay.CompleteLogicalNodeNameList));
            }
        }

        [Command("ordercode-615", "<digit>=<code> ...   REx615 order-code page: digits chosen, events the page raises")]
        static void OrderCode615(string[] args)
        {
            using (var page = new REx615OrderCodePage(NewTigerIed("IED1", "REF615"), new HelpProvider()))
            {
                page.GenerateOrderCodeForREx615 += (s, e) => Console.WriteLine("GenerateOrderCodeForREx615 raised by " + page.btnOrderCodeGenerate.Text);
                foreach (string arg in args)
                {
                    string[] digit = arg.Split('=');
                    var combo = (ComboBox)typeof(REx615OrderCodePage).GetField("cmb" + digit[0]).GetValue(page);
                    var forward = typeof(REx615OrderCodePage).GetEvent("combo" + digit[0] + "_SelectedIndexChanged");
                    Action<object, EventArgs> print = (s, e) => Console.WriteLine(forward.Name + ": " + ((ComboBox)s).Text);
                    forward.AddEventHandler(page, Delegate.CreateDelegate(forward.EventHandlerType, print.Target, print.Method));
                    combo.Items.Add(digit[1]);
                    combo.SelectedIndex = combo.Items.Count - 1;
                }
                page.Show();
                page.btnOrderCodeGenerate.PerformClick();
            }
        }

        [Command("ordercode-configtype", "<Factory|Empty|Example> [product identity code]   configuration-selection page: TIGER_CONFEX/ConfType")]
        static void OrderCodeConfigType(string[] args)
        {
            var ied = NewTigerIed("IED1", "REF615");
            if (args.Length > 1) ied.Kernel.ProductIdentityCode = args[1];
            var page = new ConfigurationSelectionPage(ied, new HelpProvider());
            using (var frame = new ConfigurationWizardFrame(page.wizardPageConfigurationSelection, new Crownwood.DotNetMagic.Controls.WizardPage()))
            {
                page.ParentWizard = frame;
                frame.Show();
                Console.WriteLine("on entering: ConfType = " + ied.Dso.GetPropertyValue("ConfType", "TIGER_CONFEX"));
                RadioButton choice = Arg(args, 0, "configuration type") == "Empty" ? page.rdbEmptyConfig : args[0] == "Example" ? page.rdbExampleConfig : page.rdbFactoryConfig;
                if (!choice.Enabled) Console.WriteLine(args[0] + " is not offered for " + ied.Kernel.ProductIdentityCode);
                else choice.Checked = true;
                Console.WriteLine("ConfType = " + ied.Dso.GetPropertyValue("ConfType", "TIGER_CONFEX") + ", Next enabled: " + frame.wizardControl.NextButton.Enabled);
            }
        }

        [Command("ordercode-611", "[code of each digit ...]   REx611 order-code page: digits from <ProductType>.xml, typed codes described")]
        static void OrderCode611(string[] args)
        {
            using (var page = new REx611OrderCodePage(NewTigerIed("IED1", "REF615"), new HelpProvider()))
            {
                TextBox[] texts = { page.txtProduct, page.txtMounting, page.txtStandard, page.txtFunctionalApp, page.txtAIO, page.txtCommEthernet,
                    page.txtCommProtocol, page.txtLanguage, page.txtOption_1, page.txtOption_2, page.txtPowerSupply, page.txtReserved, page.txtVersion };
                ComboBox[] combos = { page.comboBoxProduct, page.comboBoxCase, page.comboBoxStandard, page.comboBoxConfiguration, page.comboBoxAIMIo, page.comboBoxCommModule,
                    page.comboBoxComProtocol, page.comboBoxLanguage, page.comboBoxOption1, page.comboBoxOption2, page.comboBoxPowerSupply, page.comboBoxReserved, page.comboBoxVersion };
                Label[] labels = { page.labelProductDescription, page.labelCaseDescription, page.labelStandardDescription, page.labelConfigurationDescription,
                    page.labelAIMIoDescription, page.labelCommModuleDescription, page.labelComProtocolDescription, page.labelLanguageDescription, page.labelOption1Description,
                    page.labelOption2Description, page.labelPowerSupplyDescription, page.labelReservedDescription, page.labelVersionDescription };
                for (int i = 0; i < texts.Length; i++)
                {
                    if (i < args.Length) texts[i].Text = args[i];
                    Console.WriteLine(texts[i].Name + " [" + string.Join(" ", combos[i].Items.Cast<object>()) + "] " + texts[i].Text + " " + labels[i].Text);
                }
            }
        }

        /// <summary>A Tiger IED whose object type hands out the package's property descriptor of the IED type.</summary>
        static NavigatorStructureObject NewTigerIed(string caption, string iedType)
        {
            var ied = NewIed(caption, iedType);
            ied.HostIed(new ObjectTypeTiger());
            return ied;
        }
    }
}
