/*
 * Gives typed access to a resource table. The ResourceManager is created on first use from the
 * embedded resource named after this class. Each string property looks up its key with the Culture
 * override; while that override is null, the resource manager uses the current UI culture.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICM.Dynamical_GenerationResources {
    /// <summary>
    ///   Message texts of the ICM dispatcher (Dyn_ICMDispatcher.resx).
    /// </summary>
    internal class Dyn_ICMDispatcher {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Dyn_ICMDispatcher() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICM.Dynamical_GenerationResources.Dyn_ICMDispatcher", typeof(Dyn_ICMDispatcher).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ICM_CMT_Missing_Rules {
            get { return ResourceManager.GetString("ICM_CMT_Missing_Rules", resourceCulture); }
        }
    }
}
