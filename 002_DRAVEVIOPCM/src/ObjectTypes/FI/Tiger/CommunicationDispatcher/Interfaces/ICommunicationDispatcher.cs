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
