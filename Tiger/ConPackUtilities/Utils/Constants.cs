/*
 * Fixed strings used elsewhere: file names, folder or category names and language identifiers.
 * Each is a read-only static property that returns the same literal on every call.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    /// <summary>
    /// With no access modifier this static class is internal, so only code in the same assembly can
    /// use these constants.
    /// </summary>
    static class Constants
    {
        public static string ACT
        {
            get { return "ACT"; }
        }

        /// <summary>
        /// Returns a bare file name with no directory part.
        /// </summary>
        public static string TempGuidStorageFile
        {
            get { return "TempGuidStorage.xml"; }
        }

        public static string ApplicationDesigns
        {
            get { return "Application Designs"; }
        }


        public static string LanguageSupport
        {
            get { return "Language Support"; }
        }


        public static string Hmi
        {
            get { return "HMI"; }
        }


        public static string XhmiNamingOverrideFile
        {
            get { return "XhmiNamingOverrides.xml"; }
        }


        // Resource directory for Application Designs
        public static string AdResources
        {
            get { return "ad.resources"; }
        }


        /// <summary>
        /// ANSI, IEC and IEC61850 are three separate identifiers, and IEC is a prefix of IEC61850.
        /// </summary>
        public static string AnsiLanguage
        {
            get { return "ANSI"; }
        }


        public static string IecLanguage
        {
            get { return "IEC"; }
        }


        public static string Iec61850Language
        {
            get { return "IEC61850"; }
        }


        public static string DefaultApplicationDesignFile
        {
            get { return "pc00_complete.xml"; }
        }
    }
}
