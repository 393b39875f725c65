/*
 * Copies a tool-supplied event container into an in-memory model. Each EventSignal in the source
 * container becomes a ConnPackEvent that holds its signal type and visibility. These events are
 * gathered in a list, which the container exposes through Signals. The list is filled once, during
 * construction, and only Visibility on each copied event can be changed afterwards.
 */
using System.Collections.Generic;

using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.TypeData;

namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model.ConnPack
{
    internal class ConnPackEvent : IEvent
    {
        public ConnPackEvent(EventSignal toolEvent)
        {
            SignalType = toolEvent.SignalType;
            Visibility = toolEvent.Visibility;
        }
        public IEventType SignalType { get; private set; }
        public EventVisibility Visibility { get; set; }
    }

    internal class ConnPackEventContainer : IEventContainer
    {
        private readonly List<IEvent> _events;
        /// <summary>
        /// Chains to the private constructor first so that _events exists before Initialize adds to
        /// it. Without that chaining, Initialize would add to a null list.
        /// </summary>
        public ConnPackEventContainer(EventContainer toolContainer) : this()
        {
            Initialize(toolContainer);
        }

        private void Initialize(EventContainer toolContainer)
        {
            FunctionBlockType = toolContainer.FunctionBlockType;
            foreach (var signal in toolContainer.Signals )
            {
                var connPackEvent = new ConnPackEvent(signal);
                _events.Add(connPackEvent);
            }
        }

        private ConnPackEventContainer()
        {
            _events = new List<IEvent>();
        }

        public IEventContainerType FunctionBlockType { get; private set; }

        public IEnumerable<IEvent> Signals
        {
            // Hands out the underlying list itself, typed as IEnumerable, so callers iterate it
            // directly.
            get {return _events; }
        }
    }
}
