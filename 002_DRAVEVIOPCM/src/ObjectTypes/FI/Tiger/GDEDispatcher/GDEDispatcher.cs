using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Interfaces;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher
{
    /// <summary>
    /// The graphical display part. How the display configuration is laid out in the device file is not
    /// in the code, so reading it is refused (the ANSI wizard logs this and goes on).
    /// </summary>
    public class GDEDispatcher
    {
        public void ReadDisplayConfigurationFromFile(IPCMNavigatorStructureObject nso, ICommunicationDispatcher communicationDispatcher,
            IDisplay display, IIED ied, string deviceFilePath, bool online, List<string> modifiedList)
        {
            throw new NotSupportedException("Reading the display configuration of " + deviceFilePath + " is not available.");
        }

        /// <summary>
        /// The single-line diagram of the pre-configuration into the configuration data: refused as well.
        /// </summary>
        public bool ReadSldPreConfigurationIntoCDS(IPCMNavigatorStructureObject nso, bool online, List<string> additionalSldFiles)
        {
            throw new NotSupportedException("Reading the single-line diagram of " + nso.Caption + " is not available.");
        }
    }
}
