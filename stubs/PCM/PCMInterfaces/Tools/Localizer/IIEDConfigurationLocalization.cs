// Stand-in for the host's localizer tool (IED configuration culture) (DRAVEVIO.PCM.PCMInterfaces.Tools.Localizer) and
// its culture/terminology pair (DRAVEVIO.PCM.PCMInterfaces).
using System.Globalization;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.Localizer
{
    public interface IIEDConfigurationLocalization : IPCMTool
    {
        PCMCultureInfo GetCurrentIEDConfigurationCulture(IPCMNavigatorStructureObject nso);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces
{
    /// <summary>A culture with the terminology (symbol standard) its texts use.</summary>
    public class PCMCultureInfo
    {
        public PCMCultureInfo(CultureInfo culture, Terminology? terminology) { Culture = culture; Terminology = terminology; }
        public PCMCultureInfo(Terminology terminology, CultureInfo culture) : this(culture, terminology) { }
        public CultureInfo Culture { get; }
        public Terminology? Terminology { get; }
    }
}
