// Stand-in for the PCM host's parameter enums (DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer); every spelling the
// packages use, the alternative spellings as aliases of one value.
namespace DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer
{
    public enum ParameterType
    {
        Numerical, String, SingleChoice, MultipleChoice, DateTime, Boolean, BitMask,
        Enum = SingleChoice, Enumeration = SingleChoice, MultiChoice = MultipleChoice, Multichoice = MultipleChoice
    }

    public enum ParameterFunction
    {
        Setting, SettingGroup, Io, FaultData, Configuration,
        PARAM_SETTING = Setting, Settings = Setting, Group = SettingGroup, PARAM_SETTING_GROUP = SettingGroup,
        PRAM_IO_DATA = Io, PARAM_RECORDED = FaultData
    }

    public enum ParameterMultiplier
    {
        None, Milli,
        PARAM_TIME_1_SEC = None, PARAM_TIME_1000_MS = Milli
    }

    public enum UnitConversionType { None, DefaultUnit, Meter, Kilometer, AbsoluteTemperature, RelativeTemperature }

    public enum PresentationFormat { None, Absolute, Primary, Secondary, Percent, PerPowerOfTen }

    /// <summary>Access levels; the values index the access array of a parameter.</summary>
    public enum ParameterCategory { Basic = 0, Advanced = 1, Expert = 2 }

    public enum IEDAccess { None, Read, Write, ReadWrite, ReadWriteHMI }
}
