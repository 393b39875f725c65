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

        public static string scanInvalidOrderCode {
            get { return ResourceManager.GetString("scanInvalidOrderCode", resourceCulture); }
        }

        public static string readingOrderCodeCaption {
            get { return ResourceManager.GetString("readingOrderCodeCaption", resourceCulture); }
        }

        public static string readingOrderCodeFailed {
            get { return ResourceManager.GetString("readingOrderCodeFailed", resourceCulture); }
        }

        public static string setIEDNameFailure {
            get { return ResourceManager.GetString("setIEDNameFailure", resourceCulture); }
        }

        public static string establishCommunication {
            get { return ResourceManager.GetString("establishCommunication", resourceCulture); }
        }

        public static string setIEDNameForCommunicationCaption {
            get { return ResourceManager.GetString("setIEDNameForCommunicationCaption", resourceCulture); }
        }

        public static string CommunicationError {
            get { return ResourceManager.GetString("CommunicationError", resourceCulture); }
        }

        public static string commError {
            get { return ResourceManager.GetString("commError", resourceCulture); }
        }

        public static string Reboot {
            get { return ResourceManager.GetString("Reboot", resourceCulture); }
        }

        public static string questionRebootIED {
            get { return ResourceManager.GetString("questionRebootIED", resourceCulture); }
        }

        public static string Edition_1 {
            get { return ResourceManager.GetString("Edition_1", resourceCulture); }
        }

        public static string Edition_2 {
            get { return ResourceManager.GetString("Edition_2", resourceCulture); }
        }

        public static string SclEditionsDifferentTechnicalKeyText_2 {
            get { return ResourceManager.GetString("SclEditionsDifferentTechnicalKeyText_2", resourceCulture); }
        }

        public static string SclEditionsDifferentTechnicalKeyDlgIed {
            get { return ResourceManager.GetString("SclEditionsDifferentTechnicalKeyDlgIed", resourceCulture); }
        }

        public static string SclEditionsDifferentTechnicalKeyDlgPcm {
            get { return ResourceManager.GetString("SclEditionsDifferentTechnicalKeyDlgPcm", resourceCulture); }
        }

        public static string SclEditionsDifferentTechnicalKeyDlgHeader {
            get { return ResourceManager.GetString("SclEditionsDifferentTechnicalKeyDlgHeader", resourceCulture); }
        }

        public static string rebootFailed {
            get { return ResourceManager.GetString("rebootFailed", resourceCulture); }
        }

        public static string iedDidNotReboot {
            get { return ResourceManager.GetString("iedDidNotReboot", resourceCulture); }
        }

        public static string btn_Scan_Text {
            get { return ResourceManager.GetString("btn_Scan_Text", resourceCulture); }
        }

        public static string rdTool_generatedOrderCode {
            get { return ResourceManager.GetString("rdTool_generatedOrderCode", resourceCulture); }
        }
    }
}
