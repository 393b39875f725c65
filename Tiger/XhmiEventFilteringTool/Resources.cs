/*
 * Gives typed access to the tool's message strings. The ResourceManager is created on first use
 * over the assembly's embedded Resources table. Each property looks up its key with the culture
 * set in Culture; null there means the current UI culture.
 */
namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool {
    /// <summary>
    ///   Message texts of the XHMI event filtering tool (Resources.resx).
    /// </summary>
    internal class Resources {

        /// <summary>
        /// Cached after the first read of ResourceManager.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// GetString returns null if the table has no entry under this key.
        /// </summary>
        internal static string TooManyConfigurations {
            get { return ResourceManager.GetString("TooManyConfigurations", resourceCulture); }
        }

        internal static string PredefinedTokenOccurence {
            get { return ResourceManager.GetString("PredefinedTokenOccurence", resourceCulture); }
        }

        internal static string PredefinedTokenOccurences {
            get { return ResourceManager.GetString("PredefinedTokenOccurences", resourceCulture); }
        }
    }
}
