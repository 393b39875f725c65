using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Interfaces;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher
{
    /// <summary>
    /// The graphical display part. The display configuration is the single-line diagram of the device file
    /// (Substation with its DRAVEVIO SLD privates), read into the IED's LHMI display by ConPackUtilities as
    /// the RIO package does it.
    /// </summary>
    public class GDEDispatcher
    {
        public void ReadDisplayConfigurationFromFile(IPCMNavigatorStructureObject nso, ICommunicationDispatcher communicationDispatcher,
            IDisplay display, IIED ied, string deviceFilePath, bool online, List<string> modifiedList)
        {
            new ConPackUtilities.ConPackUtilities().ReadDisplayConfigurationFromFile(nso, display, ied, deviceFilePath);
        }

        /// <summary>
        /// The single-line diagram of the pre-configuration (the IED's device file and the additional SLD files) into
        /// the IED's display in the configuration data.
        /// </summary>
        public bool ReadSldPreConfigurationIntoCDS(IPCMNavigatorStructureObject nso, bool online, List<string> additionalSldFiles)
        {
            return new ConPackUtilities.ConPackUtilities().ReadSldPreConfiguration(nso, additionalSldFiles);
        }
    }
}
