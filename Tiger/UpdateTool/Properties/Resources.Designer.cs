namespace DRAVEVIO.FI.Tiger.UpdateTool.Properties {
    /// <summary>
    ///   Texts of the update tool's NIC dialog (Properties/Resources.resx).
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.FI.Tiger.UpdateTool.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string NICTitle {
            get { return ResourceManager.GetString("NICTitle"); }
        }

        internal static string NICGroupBoxInfo {
            get { return ResourceManager.GetString("NICGroupBoxInfo"); }
        }
    }
}
