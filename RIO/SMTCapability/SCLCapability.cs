using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.SMTCapability
{
    /// <summary>
    /// Reports the configuration-language editions and identifier limits for a remote I/O device;
    /// every limit is a fixed value and no answer depends on the access point.
    /// </summary>
    public class SCLCapability : ISCLCapabilityTypeData
    {
        private readonly IPCMNavigatorStructureObject iedNso;

        public SCLCapability(IPCMNavigatorStructureObject nso)
        {
            this.iedNso = nso;
        }
        /// <summary>
        /// Gets the maximum report client count to the given access point. In RIO every access point is allowed 5 clients.
        /// </summary>
        /// <param name="accessPoint">The name of the access point</param>
        /// <returns>The maximum report clients</returns>
        public uint? GetMaxReportClients(string accessPoint)
        {
            return 5;
        }

        /// <summary>
        /// Null leaves the maximum unset, unlike the fixed values the other getters return.
        /// </summary>
        public uint? GetMaxSmvIdLength(string accessPoint)
        {
            
            return null;
        }

        public uint? GetMinSmvIdLength(string accessPoint)
        {
            return 10;
        }

        public ServerClientCapability? GetSmvCapability(string accessPoint)
        {
            return null;
        }

        public List<string> GetSupportedSCLEditions(IPCMNavigatorStructureObject nso)
        {
            // A new list is built on each call, so a caller may change it without touching later
            // results.
            List<string> supportedSCLList = new List<string>() {"1", "2"};

            return supportedSCLList;
        }

    }
}
