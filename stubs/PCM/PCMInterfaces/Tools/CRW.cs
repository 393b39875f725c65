// Stand-in for the PCM host's configuration revision tool (DRAVEVIO.PCM.PCMInterfaces.Tools.CRW): file checksums
// (MD5, hex) and the revision details it keeps per IED (Dso property table "CRW", one property per tool).
using System;
using System.IO;
using System.Security.Cryptography;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.CRW
{
    public class ConfigRevInfo
    {
        public ConfigRevInfo(string toolName) { ToolName = toolName; }
        public string ToolName { get; }
        public string CheckSum { get; set; }
    }

    public class ConfigRevHandler
    {
        public const string Table = "CRW";

        public string CalculateFileChecksum(string path)
        {
            using (var md5 = MD5.Create())
            using (var file = File.OpenRead(path))
                return BitConverter.ToString(md5.ComputeHash(file)).Replace("-", "");
        }

        public void SaveRevisionDetails(IPCMNavigatorStructureObject nso, ConfigRevInfo info)
        {
            nso.Dso.SetPropertyValue(info.ToolName, Table, info.CheckSum);
        }
    }
}
