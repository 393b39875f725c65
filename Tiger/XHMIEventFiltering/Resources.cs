/*
 * Supplies the XHMI event filtering dispatcher with its edition difference messages, each read by
 * key from an embedded resource set through one lazily created, shared ResourceManager.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.XHMIEventFiltering {
    /// <summary>
    ///   Message texts of the XHMI event filtering dispatcher (Resources.resx).
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Members are all static; an instance serves no purpose.
        /// </summary>
        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.XHMIEventFiltering.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            // Null leaves the choice of language to the current UI culture; a set value applies to
            // all three messages.
            set { resourceCulture = value; }
        }

        internal static string Edition_Diff {
            // Null when the key is absent.
            get { return ResourceManager.GetString("Edition_Diff", resourceCulture); }
        }

        internal static string Edition_Diff_XHMI_Read_Message {
            get { return ResourceManager.GetString("Edition_Diff_XHMI_Read_Message", resourceCulture); }
        }

        internal static string Edition_Diff_XHMI_Write_Message {
            get { return ResourceManager.GetString("Edition_Diff_XHMI_Write_Message", resourceCulture); }
        }
    }
}
