using System;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using System.Globalization;
using DRAVEVIO.PCM.PCMInterfaces;
using DSOType = DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.FTPHelper
{
    /// <summary>
    /// Keeps the FTP security mode of an IED structure object as a string property, so a saved mode
    /// survives with the project.
    /// </summary>
    public static class FTPMode
    {
        private const string FTP_MODE_PROPERTY_NAME = "FTP_MODE";

        /// <summary>
        /// sets mode for a specific IED NSO. This replaces any previously setted mode 
        /// </summary>  
        public static void SetMode(IPCMNavigatorStructureObject iedNso, FTPSecurityMode mode)
        {
            ThrowIfNotValidIEDNSO(iedNso);
            // Stored upper-cased, e.g. Explicit becomes "EXPLICIT"; reading it back relies on
            // ConvertTo accepting that casing.
            string ftpModeValue = mode.ToString().ToUpperInvariant();
            iedNso.SetPropertyValue(FTP_MODE_PROPERTY_NAME, typeof(String), ftpModeValue);
        }

        /// <summary>
        /// gets mode for a specific IED NSO. This is ftp mode or None as default
        /// The tool should also know whether to use or not secure ftp
        /// </summary>  
        public static FTPSecurityMode GetMode(IPCMNavigatorStructureObject iedNso, bool bSecureEnabled)
        {
            ThrowIfNotValidIEDNSO(iedNso);

            object ftpMode = null;
            // A missing property means no mode was ever saved, so the default follows the secure
            // setting instead of throwing.
            if (!iedNso.TryGetPropertyValue(FTP_MODE_PROPERTY_NAME, out ftpMode)){
                if(bSecureEnabled) // if secure setting active by default
                    return FTPSecurityMode.Automatic ;   
                else
                    return FTPSecurityMode.None ;   
            }

            // A property that exists but holds no value throws rather than falling back to the
            // default.
            return UtilsExtensions.ConvertTo<FTPSecurityMode>(ftpMode, CultureInfo.InvariantCulture, NoValueBehavior.Throw);
        }

        private static void ThrowIfNotValidIEDNSO(IPCMNavigatorStructureObject iedNso)
        {
            if (iedNso == null)
            {
                throw new ArgumentNullException("iedNso");
            }

            // Only IED objects carry this property; any other type is rejected before reading or
            // writing.
            if (iedNso.GetDSOType() != DSOType.IED)
            {
                throw new ArgumentException("Not an IED NSO.", "iedNso");
            }
        }
    }
}
