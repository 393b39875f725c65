/*
 * Contracts the dispatcher implements. ICommunicationDispatcher bundles the sub-clients with the
 * IED-level operations and is disposable because the implementation owns its communication
 * wrapper. IICMPClient and IParameterClient are narrow views of the same object, and
 * IParameterSession is a disposable marker whose disposal ends the session.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Interfaces
{
    /// <summary>
    /// Communication with one IED: reachability, parameter reads, file transfer, reboot and its name in the project.
    /// </summary>
    public interface ICommunicationDispatcher : IDisposable
    {
        IICMPClient ICMPClient { get; }
        IParameterClient ParameterClient { get; }
        IFileTransferClient FileTransferClient { get; }
        /// <summary>
        /// A string here, while IParameterClient has System.Net.IPAddress; the implementation
        /// serves both through an explicit implementation.
        /// </summary>
        string IPAddress { get; }
        bool IsOnline();
        bool ReadIedSclEdition(IPCMNavigatorStructureObject nso, out SclEdition.Scl61850Editions iedSclEdition);
        bool SetTechnicalKeyInPCM(string iedName);
        void Reboot(TimeSpan timeToWait, string technicalKey);
        IFileTransferDescription ReadFileFromIED(IPCMNavigatorStructureObject nso, string localFilePath);
        IFileTransferDescription ReadFileFromIED(IPCMNavigatorStructureObject nso, string localFilePath, out bool oldConfFile);
        bool WriteFileToIED(IPCMNavigatorStructureObject nso, string localFilePath, string remoteFilePath);
        bool WriteFileToIED(IPCMNavigatorStructureObject nso, string localFilePath, bool silentMode);
        bool WriteFileToIED(IPCMNavigatorStructureObject nso, string localFilePath);
        bool RebootIED(IPCMNavigatorStructureObject nso, string caption, bool waitForIed);
        /// <summary>
        /// Returns null for a service the implementation does not provide.
        /// </summary>
        T GetService<T>() where T : class;
    }

    public interface IICMPClient
    {
        bool IsOnline();
    }

    public interface IParameterClient
    {
        System.Net.IPAddress IPAddress { get; }
        /// <summary>
        /// The returned session must be disposed to end it, and ReadParameters runs within the open
        /// session.
        /// </summary>
        IParameterSession StartNewSession(string password);
        PCMParameterDescription[] ReadParameters(IPCMNavigatorStructureObject nso, List<string> parameterNames);
    }

    public interface IParameterSession : IDisposable
    {
    }
}
