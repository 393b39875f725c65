using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.TypeData;

namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model
{
    /// <summary>
    /// One event of a function block as the tool shows it: its type and its visibility on the HMI.
    /// </summary>
    public class EventSignal
    {
        public EventSignal(IEventType signalType, EventVisibility visibility)
        {
            SignalType = signalType;
            Visibility = visibility;
        }

        public IEventType SignalType { get; private set; }
        public EventVisibility Visibility { get; set; }
    }
}
