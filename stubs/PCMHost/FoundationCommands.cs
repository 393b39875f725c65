// PCMHost commands for the small foundation parts (007 TimeStamp, 035 RIO property descriptor).
using System;
using System.Globalization;
using DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions;
using DRCommDispatcherTiger;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("timestamp-subtract", "<yyyy-MM-dd HH:mm:ss.ffffff> <seconds>   TimeStamp minus seconds")]
        static void TimeStampSubtract(string[] args)
        {
            DateTime d = DateTime.ParseExact(Arg(args, 0, "timestamp"), "yyyy-MM-dd HH:mm:ss.FFFFFF", CultureInfo.InvariantCulture);
            var t = new TimeStamp { Year = d.Year, Month = d.Month, Day = d.Day, Hour = d.Hour, Minutes = d.Minute, Seconds = d.Second + d.Millisecond / 1000m };
            t.subtract(decimal.Parse(Arg(args, 1, "seconds"), CultureInfo.InvariantCulture));
            Console.Write(t.ToString());
        }

        [Command("rio-versions", "<revision> [data version]   RIO IED/ConnPack versions of a revision")]
        static void RioVersions(string[] args)
        {
            IPropertyDescriptor d = new PropertyDescriptorsRIO();
            string revision = Arg(args, 0, "revision");
            Console.WriteLine("IED version: " + d.GetIedVersion(revision));
            Console.WriteLine("ConnPack version: " + d.GetConnPackVersion(revision));
            Console.WriteLine("Order code version: " + d.GetOrderCodeVersion(revision));
            Console.WriteLine("Current version: " + d.CurrentVersion + " (" + string.Join(", ", d.ProductTypes) + ")");
            if (args.Length > 1) Console.WriteLine("Data version of " + args[1] + ": " + d.GetDataVersion(args[1]));
        }
    }
}
