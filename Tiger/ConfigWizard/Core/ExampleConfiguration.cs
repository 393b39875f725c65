using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Core
{
    /// <summary>
    /// An example configuration imported for an IED: its application design (the AD file location set on the
    /// imported IED) populates the tools with the functions of the design, and the configuration data is stored.
    /// </summary>
    internal class ExampleConfiguration
    {
        public void Merge(IPCMNavigatorStructureObject nso)
        {
            var conpackUtilities = new ConPackUtilities.ConPackUtilities();
            string adFile = ConPackUtilities.ConPackUtilities.GetADFilePath(nso);
            List<string> functions = conpackUtilities.GetDeviceBlockNamesFromtACTPrivate(adFile);
            if (!conpackUtilities.PopulateToolsWithPreConfiguration(nso, functions, nso.PCMObjectType.Name, adFile, string.Empty, new List<string>(), null, false)
                || !conpackUtilities.StoreCDS(nso))
                throw new System.InvalidOperationException("Merging the example configuration of " + nso.Caption + " failed.");
        }
    }
}
