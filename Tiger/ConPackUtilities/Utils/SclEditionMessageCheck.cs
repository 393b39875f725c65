using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    public partial class SclEdition
    {
        /// <summary>
        /// The check in the form the XHMI event filtering dispatcher calls it (after the RIO
        /// package's): the message and both editions in a dialog that asks whether to continue, with
        /// Cancel as the default; false when Cancel is chosen. readEdition is taken for the call
        /// form only: the IED edition is the one stored in the project.
        /// </summary>
        public static bool SclEditionDifferenceCheck(IPCMNavigatorStructureObject nso, string message, bool readEdition = true)
        {
            return SclEditionDifferenceCheck(nso, Dyn_ConPackUtilities.DifferentSclEditions, message, true, true, true);
        }
    }
}
