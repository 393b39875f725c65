// PCMHost command for the Tiger wizard's online order-code read (OrderCodeReadHelper) against the device stand-in:
// the device SCL served over FTP from a temp folder on this machine, the order code parameters from the device file.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.PCM.Device;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Utility;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("tiger-order-read", "<device.txt> <device SCL>   wizard order-code read (xvfb-run -a): device SCL, technical key, OrderCode checked, IEDSoftwareRevision, ProductVersion read")]
        static void TigerOrderRead(string[] args)
        {
            string temp = Path.Combine(Path.GetTempPath(), "PCMHost-" + Guid.NewGuid().ToString("N"));
            using (var ftp = FtpDeviceServer.Start(Path.Combine(temp, "device"), DeviceFtpUser, DeviceFtpPassword))
            {
                string gz, scl = Path.Combine(temp, "conf.xml");
                File.Copy(Arg(args, 1, "device SCL"), scl);
                ConPackUtilities.GZipCompress(scl, out gz);
                File.Move(gz, Path.Combine(ftp.DriveC, "conf.xml.gz"));
                var ied = DeviceIed(Arg(args, 0, "device file"), ftp.Address);
                ied.Kernel.AddServiceTool("UMS", new UserManagement());
                var reader = new OrderCodeReadHelper();
                reader.InitializeReader(ied);
                Console.WriteLine("read: " + CloseMessageBoxes(reader.ReadOrderCode, Console.WriteLine));
                Console.WriteLine("technical key: " + ied.Dso.GetPropertyValue("SCLTechnicalKey") + ", order code: '" + reader.OrderCode + "'");
            }
            Directory.Delete(temp, true);
        }

        /// <summary>Runs a job that shows a modal window; each message box shown meanwhile is reported and closed.</summary>
        public static T CloseMessageBoxes<T>(Func<T> job, Action<string> message)
        {
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        message("message: " + form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                        form.BeginInvoke((Action)form.Close);
                    }
                };
                timer.Start();
                return job();
            }
        }
    }
}
