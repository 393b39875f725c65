namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Properties {
    /// <summary>
    ///   Texts of the configuration load check (Properties/Resources.resx).
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ConfLoad {
            get { return ResourceManager.GetString("ConfLoad", resourceCulture); }
        }

        internal static string ConfLoadLimit {
            get { return ResourceManager.GetString("ConfLoadLimit", resourceCulture); }
        }

        internal static string ConfLoadMargin {
            get { return ResourceManager.GetString("ConfLoadMargin", resourceCulture); }
        }

        internal static string LoadEstimateError {
            get { return ResourceManager.GetString("LoadEstimateError", resourceCulture); }
        }

        internal static string SysFreqFail {
            get { return ResourceManager.GetString("SysFreqFail", resourceCulture); }
        }
    }
}
