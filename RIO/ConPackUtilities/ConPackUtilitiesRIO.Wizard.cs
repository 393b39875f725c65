using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>Members the RIO configuration wizard (ConfigurationWizardRIO) calls.</summary>
    public partial class ConPackUtilitiesRIO
    {
        /// <summary>The wizard's edits are not undoable: the host's undo list of the object is dropped (the host stand-in keeps none).</summary>
        public void ClearUndoList(IPCMNavigatorStructureObject nso)
        {
        }

        /// <summary>
        /// In the composition update tool, an IED whose version (read from its order code) is none of the package's
        /// order code versions cannot be updated: the read fails (result false).
        /// </summary>
        public static void IsIedVersionNotSupportedInCUT(IPCMNavigatorStructureObject nso, ref bool result, ref string orderCode, ref string iedVersion)
        {
            if (OrderCodeVersions == null || OrderCodeVersions.Count == 0)
                OrderCodeVersions = GetOrderCodeVersionsInfoTable(nso);
            string version = iedVersion;
            if (!OrderCodeVersions.Any(v => v.IED_Version == version))
                result = false;
        }
    }
}
