/*
 * Holds the event containers of one IED together with the navigator object they belong to. The
 * list is created once and handed out by reference, so callers fill and read it in place. Dispose
 * only empties the list and releases nothing else.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model
{
    /// <summary>
    /// The event containers of one IED that the tool shows and filters.
    /// </summary>
    public class Model : IDisposable
    {
        private readonly List<EventContainer> _eventContainers = new List<EventContainer>();

        public Model(IPCMNavigatorStructureObject nso)
        {
            Nso = nso;
        }

        public IPCMNavigatorStructureObject Nso { get; private set; }

        public List<EventContainer> EventContainers
        {
            get { return _eventContainers; }
        }

        public void Dispose()
        {
            _eventContainers.Clear();
        }
    }
}
