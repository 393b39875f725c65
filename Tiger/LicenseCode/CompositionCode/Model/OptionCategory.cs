using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode.Model
{
    /// <summary>
    /// A category of the options code: the slot it applies to, its option codes, the hardware module
    /// type each option puts in the slot (none for an option without a module), and whether several
    /// options may be chosen.
    /// </summary>
    public class OptionCategory
    {
        public string Name { get; set; }
        public string Slot { get; set; }
        public bool HasMultipleOptions { get; set; }
        public List<string> Options { get; set; } = new List<string>();
        public Dictionary<string, string> HWModules { get; set; } = new Dictionary<string, string>();
    }
}
