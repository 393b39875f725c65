/*
 * Serves localized message texts from an embedded resource table. One ResourceManager is created
 * on first use and cached. Every text property reads its entry by name through that manager and
 * passes the shared Culture value, so one setting controls the language of all the texts.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities {
    /// <summary>
    ///   Message texts of the package utilities (Dyn_ConPackUtilities.resx).
    /// </summary>
    internal class Dyn_ConPackUtilities {

        /// <summary>
        /// Stays null until the first ResourceManager access, then holds the cached manager for all
        /// later lookups.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null by default, and with null ResourceManager looks texts up for the current thread's
        /// UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Dyn_ConPackUtilities() {
        }

        /// <summary>
        /// The base name must match the namespace-qualified name of the embedded resources in this
        /// assembly, or lookups fail at run time.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Dyn_ConPackUtilities", typeof(Dyn_ConPackUtilities).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Setting this changes the language of later lookups from every property, since all of
        /// them read this one static field.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Each property looks its string up again on every read rather than storing it, so a
        /// change to Culture takes effect at once.
        /// </summary>
        internal static string ErrorInFetchingLnFdMapping {
            get { return ResourceManager.GetString("ErrorInFetchingLnFdMapping", resourceCulture); }
        }

        internal static string LnsMissing_Msg {
            get { return ResourceManager.GetString("LnsMissing_Msg", resourceCulture); }
        }

        internal static string DifferentSclEditions {
            get { return ResourceManager.GetString("DifferentSclEditions", resourceCulture); }
        }

        internal static string ManySignatures {
            get { return ResourceManager.GetString("ManySignatures", resourceCulture); }
        }

        internal static string MissingFile {
            get { return ResourceManager.GetString("MissingFile", resourceCulture); }
        }

        internal static string FailedToLoad {
            get { return ResourceManager.GetString("FailedToLoad", resourceCulture); }
        }

        internal static string MissingImplementation {
            get { return ResourceManager.GetString("MissingImplementation", resourceCulture); }
        }

        internal static string MissingInterface {
            get { return ResourceManager.GetString("MissingInterface", resourceCulture); }
        }

        internal static string NoSignature {
            get { return ResourceManager.GetString("NoSignature", resourceCulture); }
        }
        /// <summary>
        /// Key lookups are case-sensitive by default, so lowercase names like this one must match
        /// the resource entry exactly.
        /// </summary>
        internal static string export {
            get { return ResourceManager.GetString("export", resourceCulture); }
        }

        internal static string operationWasCanceled {
            get { return ResourceManager.GetString("operationWasCanceled", resourceCulture); }
        }

        internal static string sclHandlerNotFound {
            get { return ResourceManager.GetString("sclHandlerNotFound", resourceCulture); }
        }

        internal static string CertificateValid {
            get { return ResourceManager.GetString("CertificateValid", resourceCulture); }
        }

        internal static string NSONotInitialized {
            get { return ResourceManager.GetString("NSONotInitialized", resourceCulture); }
        }

        internal static string UnableToConnectDisplayNode {
            get { return ResourceManager.GetString("UnableToConnectDisplayNode", resourceCulture); }
        }
    }
}
