using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Interfaces
{
    /// <summary>
    /// Communication with one IED: reachability and parameter reads.
    /// </summary>
    public interface ICommunicationDispatcher : IDisposable
    {
        IICMPClient ICMPClient { get; }
        IParameterClient ParameterClient { get; }
        IFileTransferClient FileTransferClient { get; }
        IFileTransferDescription ReadFileFromIED(IPCMNavigatorStructureObject nso, string localFilePath, out bool oldConfFile);
        bool WriteFileToIED(IPCMNavigatorStructureObject nso, string localFilePath, string remoteFilePath);
        bool WriteFileToIED(IPCMNavigatorStructureObject nso, string localFilePath, bool silentMode);
        bool RebootIED(IPCMNavigatorStructureObject nso, string caption, bool waitForIed);
    }

    public interface IICMPClient
    {
        bool IsOnline();
    }

    public interface IParameterClient
    {
        System.Net.IPAddress IPAddress { get; }
        IParameterSession StartNewSession(string password);
        PCMParameterDescription[] ReadParameters(IPCMNavigatorStructureObject nso, List<string> parameterNames);
    }

    public interface IParameterSession : IDisposable
    {
    }
}
