// Stand-in for the host's localizer tool (IED configuration culture) (DRAVEVIO.PCM.PCMInterfaces.Tools.Localizer).
using System.Globalization;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.Localizer
{
    public interface IIEDConfigurationLocalization : IPCMTool
    {
        PCMCultureInfo GetCurrentIEDConfigurationCulture(IPCMNavigatorStructureObject nso);
    }
    public class PCMCultureInfo
    {
        public PCMCultureInfo(CultureInfo culture, Terminology? terminology) { Culture = culture; Terminology = terminology; }
        public CultureInfo Culture { get; }
        public Terminology? Terminology { get; }
    }
}
