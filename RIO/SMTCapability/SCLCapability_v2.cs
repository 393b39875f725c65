/*
 * Extends the RIO SCL capability data with the second interface's answers about automatic
 * generation and length limits of application, report and sampled-value identifiers. Every method
 * ignores its access point argument and returns a constant, so all access points of a device get
 * the same answers.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.SMTCapability
{
    public class SCLCapability_v2 : SCLCapability, ISCLCapabilityTypeData_v2
    {
        /// <summary>
        /// Holds the same navigator object that the constructor also passes to the base class.
        /// </summary>
        private readonly IPCMNavigatorStructureObject iedNso;

        public SCLCapability_v2(IPCMNavigatorStructureObject nso) : base(nso)
        {
            this.iedNso = nso;
        }
        public bool? GetAutoGenerateAppId(string accessPoint)
        {
            return null;
        }

        public bool? GetAutoGenerateRptId(string accessPoint)
        {
            return false;
        }

        public bool? GetAutoGenerateSmvId(string accessPoint)
        {
            return null;
        }

        public uint? GetMaxAppIdLength(string accessPoint)
        {
            return null;
        }

        /// <summary>
        /// Both report identifier length bounds are reported as zero rather than null.
        /// </summary>
        public uint? GetMaxRptIdLength(string accessPoint)
        {

            return 0;
        }

        public uint? GetMinAppIdLength(string accessPoint)
        {
            return null;
        }

        public uint? GetMinRptIdLength(string accessPoint)
        {
            return 0;
        }
    }
}
