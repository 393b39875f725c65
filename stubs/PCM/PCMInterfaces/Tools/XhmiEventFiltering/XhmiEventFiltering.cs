// Stand-in for the host's XHMI event filtering tool interfaces (DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering):
// the dispatcher a package implements, the events and event containers the tool hands it, who started the operation,
// the search token and search parameter of the tool's search box (UIControls).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.InstanceData;

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering
{
    public enum EventVisibility { Visible, Hidden }

    public enum OperationInvoker { GuiClick, Script, SccTool }

    public interface IXhmiEventFilteringDispatcher
    {
        void ReadFilterConfiguration(IPCMNavigatorStructureObject nso, ICollection<IEventContainer> eventContainers, CancellationToken token, OperationInvoker invoker);
        void WriteFilterConfiguration(IPCMNavigatorStructureObject nso, ICollection<IEventContainer> eventContainers, CancellationToken token, OperationInvoker invoker);
        void Commit(IPCMNavigatorStructureObject nso, CancellationToken token, OperationInvoker invoker);
        event EventHandler<ProgressChangedEventArgs> ProgressChanged;
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.TypeData
{
    public interface IEventType
    {
        string Name { get; }
        string InternalTypeName { get; }
        string TypeId { get; }
    }

    public interface IEventContainerType
    {
        string Name { get; }
    }

    public interface IEventContainerType_v2 : IEventContainerType
    {
        string IecName { get; }
        string AnsiName { get; }
        int InstanceNumber { get; }
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.InstanceData
{
    using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.TypeData;

    public interface IEvent
    {
        IEventType SignalType { get; }
        EventVisibility Visibility { get; set; }
    }

    public interface IEventContainer
    {
        IEventContainerType FunctionBlockType { get; }
        IEnumerable<IEvent> Signals { get; }
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.UIControls
{
    public class PredefinedSearchToken
    {
        public PredefinedSearchToken(string name, string occurrence) { Name = name; Occurrence = occurrence; }
        public string Name { get; }
        public string Occurrence { get; }
    }

    public class SearchCommandParameter
    {
        public SearchCommandParameter(string searchToken, bool isTokenPredefined) { SearchToken = searchToken; IsTokenPredefined = isTokenPredefined; }
        public string SearchToken { get; }
        public bool IsTokenPredefined { get; }
    }
}
