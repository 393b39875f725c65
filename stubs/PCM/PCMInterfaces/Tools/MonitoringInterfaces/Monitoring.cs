// Stand-in for the host's signal monitoring tool data (DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces): the
// module → channel → signal tree a package's signal monitoring dispatcher hands the tool, with signal states.
using System.Drawing;

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces
{
    public enum ChannelType { Analog, Digital }

    public class Module
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Slot { get; set; }
        public string ConfigReference { get; set; }
        public Channel[] Channels { get; set; }
    }

    public class Channel
    {
        public string Name { get; set; }
        public ChannelType Type { get; set; }
        public Module Parent { get; set; }
        public Signal[] Signals { get; set; }
    }

    public class Signal
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string ConfigReference { get; set; }
        public string Unit { get; set; }
        public object Value { get; set; }
        public object RangeMin { get; set; }
        public object RangeMax { get; set; }
        public int NumberOfDigits { get; set; }
        public int NumberOfDigitsAfterComma { get; set; }
        public bool IsForcingPossible { get; set; }
        public Channel Parent { get; set; }
        public SignalState[] SignalPredefinedStates { get; set; }
        public SignalState CurrentSignalState { get; set; }
    }

    public class SignalState
    {
        public object ID { get; set; }
        public string Description { get; set; }
        public bool ActivateLED { get; set; }
        public bool BlinkingLED { get; set; }
        public bool HasPredefinedColor { get; set; }
        public Color StateColor { get; set; }
    }
}
