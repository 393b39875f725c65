// PCMHost command for the Tiger order-code version (OrderNumber): the version list of the IED type's product type file read as the
// wizards read it (OrderNumber.Init_OrderCodeData), then the unit mode set nominal on the device stand-in (and a reboot).
using System;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("tiger-nominal", "<device.txt> [reboot seconds]   order code version of the IED's code, nominal unit mode written (and reboot)")]
        static void TigerNominal(string[] args)
        {
            var ied = DeviceIed(Arg(args, 0, "device file"));
            ConPackUtilities.OrderNumber = new OrderNumber();
            ConPackUtilities.OrderNumber.Init_OrderCodeData(ied);
            var version = ConPackUtilities.GetOrderCodeVersionInfo(ied);
            Console.WriteLine("order code version " + ConPackUtilities.GetOrderCodeVersion(ied) + ": " + (version == null ? "none" : "IED " + version.IEDVersion + ", ConnPack " + version.ConPack_Version));
            using (var comm = new CommunicationHelper(ied))
            {
                comm.BeginSession(ied);
                Console.WriteLine("nominal mode: " + comm.SetIedInNominalMode(ied));
                comm.EndSession();
                if (args.Length > 1) Console.WriteLine("rebooted: " + comm.RebootDevice(ied, int.Parse(args[1])));
            }
            foreach (var line in File.ReadAllLines(args[0]).Where(l => l.Contains("=") && !l.StartsWith("#") && !l.StartsWith("@")))
                Console.WriteLine("device " + line.Split('=')[0].Trim() + " = " + IedDevice.Of(ied)[line.Split('=')[0].Trim()]);
        }
    }
}
