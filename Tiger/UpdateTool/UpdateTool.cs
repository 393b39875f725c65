using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

using DRAVEVIO.PCM.PCMInterfaces;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography.X509Certificates;

namespace DRAVEVIO.FI.Tiger.UpdateTool
{
    /// <summary>
    /// Being a struct, copies share the same list objects, so adding to allowedUpdates through one
    /// copy shows in all. A default instance has every string and list null.
    /// </summary>
    public struct IEDIdentity
    {
        public string model;
        public string confName;
        public string swRev;
        public string swDate;
        public string swNum;
        public string ordNumMask;
        public string ordNum;
        public string serNum;
        public string iedName;
        public string ip;
        public string imageChecksum;
        public string prodDate;
        public string hwRev;
        public List<String> allowedUpdates;
        public List<String> ordNumMasks; //!< List of possible masks defined by images stored in the LNV
        public List<TigerFile> extraFiles; //!< List of TigerFile as defined in the LNv
    }

    /// <summary>
    /// Every field is a string that stays null in a default instance, so check for null before
    /// comparing versions.
    /// </summary>
    public struct UpdateCapabilityInfo
    {
        public string ComBom;                    // ComModule Version
        public string ComRevision;               // ComModule Revision
        public string CpuBom;                    // BchModule Version
        public string SecondaryBootloader;       // Secondary Bootloader
        public string ComFpga;                   // ComModule Fpga Image Version
        public string SwNumber;                  // Software number
    }
}
/*@}*/
