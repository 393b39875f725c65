using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// What the configuration wizard (ConfigurationWizardTiger) uses of ConPackUtilities beyond the other pieces:
    /// its progress (as ConPackUtilitiesRIO, a progress reporting dispatcher) and the order options it keeps in the
    /// IED's "TigerOrderOptions" table (read back by GetMandatoryFunctionsFromPDS and GetLNFDMappingsFromPDS).
    /// </summary>
    public partial class ConPackUtilities : ProgressReportingDispatcher
    {
        /// <summary>The importer of the pre-configuration: PopulateToolsWithPreConfiguration of this object.</summary>
        public IProgressReportingDispatcher Importer { get { return this; } }

        /// <summary>Keeps the mandatory functions of the order code ('~'-separated "MandatoryFDs"); nothing for null.</summary>
        public static void SaveMandatoryFunctionsToPDS(IPCMNavigatorStructureObject nso, List<string> mandatoryFunctions)
        {
            if (mandatoryFunctions == null)
                return;
            nso.Dso.SetPropertyValue("MandatoryFDs", "TigerOrderOptions", string.Join("~", mandatoryFunctions));
        }

        /// <summary>Keeps the LN to function mappings ('~'-separated "LN@function" entries of "LDFDMappings"); nothing for null.</summary>
        public static void SaveLNFDMappingsToPDS(IPCMNavigatorStructureObject nso, Dictionary<string, string> lnFdMappings)
        {
            if (lnFdMappings == null)
                return;
            List<string> entries = new List<string>();
            foreach (KeyValuePair<string, string> mapping in lnFdMappings)
                entries.Add(mapping.Key + "@" + mapping.Value);
            nso.Dso.SetPropertyValue("LDFDMappings", "TigerOrderOptions", string.Join("~", entries));
        }
    }
}
