// Stand-in for the PCM host's configuration revision tool (DRAVEVIO.PCM.PCMInterfaces.Tools.CRW): file checksums
// (MD5, hex) and the revision details it keeps per IED (Dso property table "CRW", one property per tool); the
// common read/write transaction interfaces a package's transaction dispatcher implements, and its exception.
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

    /// <summary>The kinds of configuration data a read/write transaction moves, one job each.</summary>
    public enum ConfigurationDataType { SCL, CDS, Application, Reference }

    public delegate void ProgressMessageHandler(object sender, string message);
    public delegate void ReportMessageHandler(object sender, string message);

    /// <summary>A package's side of the host's common read/write: begin, one JobReady per data job, commit or cancel.</summary>
    public interface ITransactionDispatcher
    {
        ConfigurationDataType[] BeginReadTransaction(IPCMNavigatorStructureObject nso);
        ConfigurationDataType[] BeginWriteTransaction(IPCMNavigatorStructureObject nso);
        void JobReady(IPCMNavigatorStructureObject nso);
        bool Commit(IPCMNavigatorStructureObject nso);
        bool CancelTransaction(IPCMNavigatorStructureObject nso);
    }

    public interface IPCMCommonReadWriteEvents
    {
        event ProgressMessageHandler OnProgressMessage;
        event ReportMessageHandler OnReportMessage;
    }

    /// <summary>Thrown by a package to stop a read/write transaction; the severity tells the host how far.</summary>
    public class CommonReadWriteException : Exception
    {
        public enum ExceptionSeverity { None, ReadWriteError, Transaction, Fatal }

        public CommonReadWriteException(string message, ExceptionSeverity severity) : base(message) { Severity = severity; }
        public ExceptionSeverity Severity { get; }
    }

    public interface IPCMTransactionDispatcherBroker
    {
        ITransactionDispatcher GetTransactionDispatcher(IPCMNavigatorStructureObject nso);
    }
}
