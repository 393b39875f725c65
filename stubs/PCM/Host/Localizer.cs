// Stand-in for the PCM host's localizer tool ("Localizer"): the culture of each IED's configuration.
using System.Globalization;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.Localizer;

namespace DRAVEVIO.PCM.Host
{
    public class Localizer : IIEDConfigurationLocalization
    {
        public string Caption { get { return "Localizer"; } }
        public string Name { get { return Caption; } }
        public PCMToolType Type { get { return PCMToolType.Service; } }
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;
        public PCMCultureInfo GetCurrentIEDConfigurationCulture(IPCMNavigatorStructureObject nso) { return new PCMCultureInfo(Culture, null); }
    }
}
