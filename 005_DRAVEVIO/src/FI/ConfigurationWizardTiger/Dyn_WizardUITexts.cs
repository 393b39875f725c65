namespace DRAVEVIO.FI.ConfigurationWizardTiger {
    /// <summary>
    ///   Texts of the Tiger configuration wizard (Dyn_WizardUITexts.resx).
    /// </summary>
    public class Dyn_WizardUITexts {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Dyn_WizardUITexts() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.FI.ConfigurationWizardTiger.Dyn_WizardUITexts", typeof(Dyn_WizardUITexts).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Config_Selection_Example_OpenFileDialog {
            get { return ResourceManager.GetString("Config_Selection_Example_OpenFileDialog", resourceCulture); }
        }

        public static string Config_Selection_Example_OpenFileDialog_Filter {
            get { return ResourceManager.GetString("Config_Selection_Example_OpenFileDialog_Filter", resourceCulture); }
        }

        public static string txtCopyStripMenuItem_Text {
            get { return ResourceManager.GetString("txtCopyStripMenuItem_Text", resourceCulture); }
        }

        public static string txtPasteStripMenuItem_Text {
            get { return ResourceManager.GetString("txtPasteStripMenuItem_Text", resourceCulture); }
        }
    }
}
