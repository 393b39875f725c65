// Stand-in for the host's application configuration tool (ACT, tool descriptor "ACTMain"): the host registers its tools
// by name; the packages only ask whether the tool is installed.
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Host
{
    public class ACTTool : IPCMTool
    {
        public string Caption { get { return "ACTMain"; } }
        public string Name { get { return Caption; } }
        public PCMToolType Type { get { return PCMToolType.BaseEngineering; } }
    }
}
