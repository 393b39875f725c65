/*
 * Gives the signal monitoring dispatcher its message texts, looked up by key in an embedded
 * resource set; the ResourceManager is created on first access and kept in a static field.
 */
namespace SignalMonitoringDispatcher {
    /// <summary>
    ///   Message texts of the signal monitoring dispatcher (Dyn_SignalMonitoringDispatcher.resx).
    /// </summary>
    internal class Dyn_SignalMonitoringDispatcher {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Every member is static, so no instance is needed.
        /// </summary>
        internal Dyn_SignalMonitoringDispatcher() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SignalMonitoringDispatcher.Dyn_SignalMonitoringDispatcher", typeof(Dyn_SignalMonitoringDispatcher).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            // While null, lookups use the current UI culture; once set, every text below comes in
            // that culture.
            set { resourceCulture = value; }
        }

        internal static string canNotMonitor {
            // Each text property returns null when its key is missing.
            get { return ResourceManager.GetString("canNotMonitor", resourceCulture); }
        }

        internal static string canNoReadDependancyParam {
            get { return ResourceManager.GetString("canNoReadDependancyParam", resourceCulture); }
        }

        internal static string ReopenSignalMon {
            get { return ResourceManager.GetString("ReopenSignalMon", resourceCulture); }
        }

        internal static string Caption {
            get { return ResourceManager.GetString("Caption", resourceCulture); }
        }
    }
}
