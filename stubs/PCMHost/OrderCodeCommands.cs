// PCMHost commands for the order-code model and pages (025, 006, 019, 002).
using System;
using System.Windows.Forms;
using DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("ordercode-check", "<IED type> <order code>   025: check an ANSI order code; relay, options, LN list")]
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
    }
}
