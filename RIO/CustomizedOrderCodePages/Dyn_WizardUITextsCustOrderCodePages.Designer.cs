namespace DRAVEVIO.PCM.RIO.CustomizedOrderCodePages {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Dyn_WizardUITextsCustOrderCodePages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Dyn_WizardUITextsCustOrderCodePages() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.PCM.RIO.CustomizedOrderCodePages.Dyn_WizardUITextsCustOrderCodePages", typeof(Dyn_WizardUITextsCustOrderCodePages).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string TxtPosition {
            get {
                return ResourceManager.GetString("TxtPosition", resourceCulture);
            }
        }
        
        internal static string TxtModType {
            get {
                return ResourceManager.GetString("TxtModType", resourceCulture);
            }
        }
        
        internal static string TxtHwType {
            get {
                return ResourceManager.GetString("TxtHwType", resourceCulture);
            }
        }
        
        internal static string TxtApplicationType {
            get {
                return ResourceManager.GetString("TxtApplicationType", resourceCulture);
            }
        }
    }
}
