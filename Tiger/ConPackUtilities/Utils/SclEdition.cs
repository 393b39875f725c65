namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    /// <summary>
    /// The IEC 61850 SCL edition of the project (PCM) or of the device (IED), stored on the
    /// substation unit (see PCMNavigatorStructureObjectExtensions.GetSclEdition).
    /// </summary>
    public partial class SclEdition
    {
        public const string PCM_61850_SCL_EDITION_PROPERTY = "SclVersion";

        /// <summary>
        /// The SCL edition of the configuration on the IED, read over its communication dispatcher (CommunicationDispatcher); false when
        /// it can't be read (as the RIO SclEdition.ReadIedSclEdition).
        /// </summary>
        public static bool ReadIedSclEdition(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, out Scl61850Editions iedSclEdition)
        {
            return DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Connectivity.CommunicationDispatcherExtensions
                .GetCommunicationDispatcher(nso).ReadIedSclEdition(nso, out iedSclEdition);
        }
        public const string IED_61850_SCL_EDITION = "IED_61850_SCL_EDITION";
        public const string PCM_61850_SCL_EDITION = "PCM_61850_SCL_EDITION";

        public enum Scl61850Editions
        {
            Unknown, Edition1, Edition2, None, Undetermined,
            unknown = Unknown, edition1 = Edition1, Edition_1 = Edition1, edition2 = Edition2, Edition_2 = Edition2
        }
        public static readonly string[] Scl61850EditionDescriptions = new string[] { "Ed 1", "Ed 2" };
        public enum Of { PCM, IED, ICD, CT, IEDNso, IedConfigurationTool, IedLevelSclEdition, StationLevelSclEdition, Ied = IED, Default = PCM, ExplorerSelection = PCM }
    }
}
