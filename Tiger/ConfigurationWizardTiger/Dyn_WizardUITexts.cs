/*
 * Strongly typed access to the wizard's localized strings. Each static property looks up the
 * resource whose key is the string literal in its getter, through one shared ResourceManager and
 * the Culture override. The manager is created on first use and then reused. Culture is shared
 * static state, so setting it changes the language of every later lookup for every caller.
 */
namespace DRAVEVIO.FI.ConfigurationWizardTiger {
    /// <summary>
    ///   Texts of the Tiger configuration wizard (Dyn_WizardUITexts.resx).
    /// </summary>
    public class Dyn_WizardUITexts {

        /// <summary>
        /// Null until the ResourceManager getter first runs.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// When null, ResourceManager.GetString uses the current thread's UI culture; the value is
        /// passed unchanged to every lookup.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Internal, so no instance can be created outside the assembly; every member is static.
        /// </summary>
        internal Dyn_WizardUITexts() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Built on the first call and kept in resourceMan for all later calls.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resources' name in this assembly;
                    // otherwise lookups throw MissingManifestResourceException.
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.FI.ConfigurationWizardTiger.Dyn_WizardUITexts", typeof(Dyn_WizardUITexts).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Affects only later lookups; strings already read keep their language.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// GetString falls back through parent cultures to the neutral resources and returns null
        /// if the key is in none of them.
        /// </summary>
        public static string Config_Selection_Example_OpenFileDialog {
            get { return ResourceManager.GetString("Config_Selection_Example_OpenFileDialog", resourceCulture); }
        }

        /// <summary>
        /// Read anew on each access, so the value follows Culture changes; no formatting is applied
        /// here.
        /// </summary>
        public static string Config_Selection_Example_OpenFileDialog_Filter {
            get { return ResourceManager.GetString("Config_Selection_Example_OpenFileDialog_Filter", resourceCulture); }
        }

        public static string txtCopyStripMenuItem_Text {
            get { return ResourceManager.GetString("txtCopyStripMenuItem_Text", resourceCulture); }
        }

        public static string txtPasteStripMenuItem_Text {
            get { return ResourceManager.GetString("txtPasteStripMenuItem_Text", resourceCulture); }
        }

        /// <summary>
        /// Keys are matched case-sensitively by default, so the literal must match the resource
        /// entry exactly.
        /// </summary>
        public static string scanInvalidOrderCode {
            get { return ResourceManager.GetString("scanInvalidOrderCode", resourceCulture); }
        }

        public static string readingOrderCodeCaption {
            get { return ResourceManager.GetString("readingOrderCodeCaption", resourceCulture); }
        }

        public static string readingOrderCodeFailed {
            get { return ResourceManager.GetString("readingOrderCodeFailed", resourceCulture); }
        }

        /// <summary>
        /// Renaming a property alone keeps the lookup working, since the key is the string literal;
        /// changing the literal breaks it unless the resource entry is renamed as well.
        /// </summary>
        public static string setIEDNameFailure {
            get { return ResourceManager.GetString("setIEDNameFailure", resourceCulture); }
        }

        public static string establishCommunication {
            get { return ResourceManager.GetString("establishCommunication", resourceCulture); }
        }

        public static string setIEDNameForCommunicationCaption {
            get { return ResourceManager.GetString("setIEDNameForCommunicationCaption", resourceCulture); }
        }

        /// <summary>
        /// CommunicationError and commError are distinct keys and return separate entries.
        /// </summary>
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

        /// <summary>
        /// Edition_1 and Edition_2 are looked up independently; a culture lacking one of them falls
        /// back to the neutral value for that key only.
        /// </summary>
        public static string Edition_1 {
            get { return ResourceManager.GetString("Edition_1", resourceCulture); }
        }

        public static string Edition_2 {
            get { return ResourceManager.GetString("Edition_2", resourceCulture); }
        }

        /// <summary>
        /// This key and SclEditionsDifferentTechnicalKeyText further down are separate entries; the
        /// order of the properties has no effect on lookup.
        /// </summary>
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
    

        /// <summary>
        /// Each _Gen and _Sel text is its own key; choosing between them is left to the caller.
        /// </summary>
        public static string lblNote_Text_Gen {
            get { return ResourceManager.GetString("lblNote_Text_Gen", resourceCulture); }
        }

        public static string lblNote_Text_Sel {
            get { return ResourceManager.GetString("lblNote_Text_Sel", resourceCulture); }
        }

        public static string OrderCodePage_CaptionTitle_Gen {
            get { return ResourceManager.GetString("OrderCodePage_CaptionTitle_Gen", resourceCulture); }
        }

        public static string OrderCodePage_SubTitle_Gen {
            get { return ResourceManager.GetString("OrderCodePage_SubTitle_Gen", resourceCulture); }
        }

        public static string OrderCodePage_CaptionTitle_Sel {
            get { return ResourceManager.GetString("OrderCodePage_CaptionTitle_Sel", resourceCulture); }
        }

        public static string OrderCodePage_SubTitle_Sel {
            get { return ResourceManager.GetString("OrderCodePage_SubTitle_Sel", resourceCulture); }
        }

        /// <summary>
        /// Online and offline help texts are separate keys; this class does not choose between
        /// them.
        /// </summary>
        public static string OrderCodePage_Online_help {
            get { return ResourceManager.GetString("OrderCodePage_Online_help", resourceCulture); }
        }

        public static string OrderCodePage_Offline_help {
            get { return ResourceManager.GetString("OrderCodePage_Offline_help", resourceCulture); }
        }

        public static string lblEdition2Note_Text {
            get { return ResourceManager.GetString("lblEdition2Note_Text", resourceCulture); }
        }

        public static string lblEdition2_Text {
            get { return ResourceManager.GetString("lblEdition2_Text", resourceCulture); }
        }

        public static string lbl_ProductVersion_Text {
            get { return ResourceManager.GetString("lbl_ProductVersion_Text", resourceCulture); }
        }

        public static string generatingFailed {
            get { return ResourceManager.GetString("generatingFailed", resourceCulture); }
        }

        public static string generatingOrderCodeFunctionsFailed {
            get { return ResourceManager.GetString("generatingOrderCodeFunctionsFailed", resourceCulture); }
        }

        public static string rebootingDeviceCaption {
            get { return ResourceManager.GetString("rebootingDeviceCaption", resourceCulture); }
        }

        public static string rebootingDeviceHeaderPleaseWait {
            get { return ResourceManager.GetString("rebootingDeviceHeaderPleaseWait", resourceCulture); }
        }

        public static string rebootingDevice {
            get { return ResourceManager.GetString("rebootingDevice", resourceCulture); }
        }

        /// <summary>
        /// Short status words are returned exactly as stored, with no formatting here.
        /// </summary>
        public static string invalid {
            get { return ResourceManager.GetString("invalid", resourceCulture); }
        }

        public static string unknown {
            get { return ResourceManager.GetString("unknown", resourceCulture); }
        }

        public static string invalidNumber {
            get { return ResourceManager.GetString("invalidNumber", resourceCulture); }
        }

        public static string objectTypeWizard {
            get { return ResourceManager.GetString("objectTypeWizard", resourceCulture); }
        }

        public static string readConf {
            get { return ResourceManager.GetString("readConf", resourceCulture); }
        }

        public static string unknownIP {
            get { return ResourceManager.GetString("unknownIP", resourceCulture); }
        }

        public static string sclTechKeyChangeOk {
            get { return ResourceManager.GetString("sclTechKeyChangeOk", resourceCulture); }
        }

        public static string twoWithSameIEDName {
            get { return ResourceManager.GetString("twoWithSameIEDName", resourceCulture); }
        }

        /// <summary>
        /// Separate from SclEditionsDifferentTechnicalKeyText_2 above; each getter reads only its
        /// own key.
        /// </summary>
        public static string SclEditionsDifferentTechnicalKeyText {
            get { return ResourceManager.GetString("SclEditionsDifferentTechnicalKeyText", resourceCulture); }
        }

        public static string setIEDNameForCOM600Communication {
            get { return ResourceManager.GetString("setIEDNameForCOM600Communication", resourceCulture); }
        }

        public static string setIEDNameForCommunication {
            get { return ResourceManager.GetString("setIEDNameForCommunication", resourceCulture); }
        }

        /// <summary>
        /// Page caption, help and subtitle texts are separate keys per page, each read on access
        /// with the current Culture.
        /// </summary>
        public static string Config_Selection_Page_Caption {
            get { return ResourceManager.GetString("Config_Selection_Page_Caption", resourceCulture); }
        }

        public static string Config_Selection_Page_Help {
            get { return ResourceManager.GetString("Config_Selection_Page_Help", resourceCulture); }
        }

        public static string Config_Selection_Page_SubTitle {
            get { return ResourceManager.GetString("Config_Selection_Page_SubTitle", resourceCulture); }
        }

        public static string Define_Communication_Page_Help {
            get { return ResourceManager.GetString("Define_Communication_Page_Help", resourceCulture); }
        }

        public static string Define_IEC61850Comm_Page_Help {
            get { return ResourceManager.GetString("Define_IEC61850Comm_Page_Help", resourceCulture); }
        }

        public static string Edition_Selection_Page_Caption {
            get { return ResourceManager.GetString("Edition_Selection_Page_Caption", resourceCulture); }
        }

        public static string Edition_Selection_Page_Help {
            get { return ResourceManager.GetString("Edition_Selection_Page_Help", resourceCulture); }
        }

        public static string Edition_Selection_Page_SubTitle {
            get { return ResourceManager.GetString("Edition_Selection_Page_SubTitle", resourceCulture); }
        }

        public static string FinishPage_CaptionTitle {
            get { return ResourceManager.GetString("FinishPage_CaptionTitle", resourceCulture); }
        }

        public static string FinishPage_SubTitle {
            get { return ResourceManager.GetString("FinishPage_SubTitle", resourceCulture); }
        }

        public static string FinishPage_help {
            get { return ResourceManager.GetString("FinishPage_help", resourceCulture); }
        }

        public static string MismatchConfig {
            get { return ResourceManager.GetString("MismatchConfig", resourceCulture); }
        }

        public static string OnlineOfflinePage_CaptionTitle {
            get { return ResourceManager.GetString("OnlineOfflinePage_CaptionTitle", resourceCulture); }
        }

        public static string OnlineOfflinePage_SubTitle {
            get { return ResourceManager.GetString("OnlineOfflinePage_SubTitle", resourceCulture); }
        }

        public static string OnlineOfflinePage_Title {
            get { return ResourceManager.GetString("OnlineOfflinePage_Title", resourceCulture); }
        }

        public static string OnlineOfflinePage_help {
            get { return ResourceManager.GetString("OnlineOfflinePage_help", resourceCulture); }
        }

        public static string OrderPageOfflineInformation {
            get { return ResourceManager.GetString("OrderPageOfflineInformation", resourceCulture); }
        }

        public static string OrderPageOnlineInformation {
            get { return ResourceManager.GetString("OrderPageOnlineInformation", resourceCulture); }
        }

        /// <summary>
        /// A null result means the key exists neither in the chosen culture nor in the neutral
        /// resources.
        /// </summary>
        public static string PcmiImport {
            get { return ResourceManager.GetString("PcmiImport", resourceCulture); }
        }

        public static string WrongPcmiType {
            get { return ResourceManager.GetString("WrongPcmiType", resourceCulture); }
        }

        public static string WrongPcmiVersion {
            get { return ResourceManager.GetString("WrongPcmiVersion", resourceCulture); }
        }

        public static string applCreationFailure {
            get { return ResourceManager.GetString("applCreationFailure", resourceCulture); }
        }

        public static string configurationWizard {
            get { return ResourceManager.GetString("configurationWizard", resourceCulture); }
        }

        public static string label1_COM600_Text {
            get { return ResourceManager.GetString("label1_COM600_Text", resourceCulture); }
        }

        public static string label1_Text {
            get { return ResourceManager.GetString("label1_Text", resourceCulture); }
        }

        public static string noLocalization {
            get { return ResourceManager.GetString("noLocalization", resourceCulture); }
        }

        public static string notValidOrdercode {
            get { return ResourceManager.GetString("notValidOrdercode", resourceCulture); }
        }

        /// <summary>
        /// Like every other property here, this returns null rather than throwing when only the key
        /// is absent.
        /// </summary>
        public static string wizPicNotFound {
            get { return ResourceManager.GetString("wizPicNotFound", resourceCulture); }
        }
    }
}
