/*
 * Holds the fixed folder, bitmap and file names, the settings group name and the structure path
 * separator used by this plug-in. Each one is a const, so its value is compiled into every place
 * that uses it.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.TypeDataUtility
{
    /// <summary>
    /// This class stores the constant variable names used in this plugin
    /// </summary>
    internal class TigerCDSConstants
    {
        public const string ACTFolderName = "ACT";
        public const string APPDesigns = "Application Designs";
        public const string LangSupportFolder = "Language Support";
        public const string IEDBitmapPath = "Tiger.bmp";
        public const string BIBitmapPath = "BI.bmp";
        public const string BOBitmapPath = "BO.bmp";
        public const string GUIDStoragePath = "TempGuidStorage.xml";
        /// <summary>
        /// CommonSAParser compares the "Settings" category case-insensitively, so changing this
        /// text should keep it in step with those comparisons.
        /// </summary>
        public const string SettingsGrpName = "Settings";

        /// <summary>
        /// The string and char forms of the same backslash, for example in a structure path such as
        /// TOC_SPTOC\Settings.
        /// </summary>
        public const string StrucPathSeperator = "\\";
        public const Char StrucPathSeperatorChar = '\\';
           
    }
}
