using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode
{
    /// <summary>
    /// The configuration created for an order: whether it was created, its configuration (AD) file, ACT layout
    /// file, additional single-line diagram files and what it was created as.
    /// </summary>
    public class ConfigResult
    {
        public bool Result { get; set; }
        public string ConfTypeFilePath { get; set; } = string.Empty;
        public string LayoutFilePath { get; set; } = string.Empty;
        public IEnumerable<string> AdditionalSLDFiles { get; set; } = Enumerable.Empty<string>();
        public ConfigInformation ConfigInfomation { get; set; }
    }
}
