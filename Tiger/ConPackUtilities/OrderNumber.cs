namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// The Tiger order code model: its field kinds, the code (Get, Set, Init_OrderCodeData, Xml_ReadOrderCode_Versions), and the per-field option
    /// lists, rules and configuration lookup of the configuration wizard.
    /// </summary>
    public partial class OrderNumber
    {
        /// <summary>
        /// Fields of the order code; every spelling the Tiger parts use. The spellings of one field share its
        /// value (0..14, the index the wizard keeps the field's validity under); the FSS/Measuring/ControlProt/
        /// Document* fields and the digits of the other code layout (FunctionType..VariantCode) have their own.
        /// </summary>
        public enum FieldType
        {
            Mounting = 0, MOUNTING = 0, inputMounting = 0,
            Standard = 1, STANDARD = 1, inputStandard = 1,
            MainApp = 2, MAINAPP = 2, MainApplication = 2, inputMainApp = 2,
            FunctionalApp = 3, FUNCTIONALAPP = 3, FunctionalApplication = 3, inputFunctionalApp = 3,
            AIO = 4, Aio = 4, AIOs = 4, inputAIO = 4,
            BIO = 5, BasicIO = 5, inputBIO = 5,
            CommSerial = 6, COMMSERIAL = 6, CommunicationSerial = 6, inputCommSerial = 6,
            CommEthernet = 7, COMMETHERNET = 7, CommunicationEthernet = 7, inputCommEthernet = 7,
            CommProtocol = 8, COMMPROTOCOL = 8, CommunicationProtocol = 8, inputCommProtocol = 8,
            Language = 9, LANGUAGE = 9, inputLanguage = 9,
            FrontPanel = 10, FRONTPANEL = 10, FRONT_PANEL = 10, inputFrontPanel = 10,
            Option_1 = 11, OPTION_1 = 11, Option1 = 11, inputOption_1 = 11,
            Option_2 = 12, OPTION_2 = 12, Option2 = 12, inputOption_2 = 12,
            PowerSupply = 13, POWERSUPPLY = 13, POWER_SUPPLY = 13, inputPowerSupply = 13,
            Version = 14, VERSION = 14, inputVersion = 14,
            FSS = 15, Measuring = 16, ControlProt = 17, DocumentMainAppAndLanguage = 18,
            DocumentControlProtAndLanguage = 19, DocumentLocHMIAndLanguage = 20,
            FunctionType = 21, Configuration = 22, ApplicationConfiguration = 23, HardwareType = 24, Type = 25,
            OptionalApplication = 26, Coating = 27, Casing = 28, Display = 29, Indication = 30, FrameType = 31,
            ConditionalBOMCode = 32, SpecialRequirementCode = 33, VariantCode = 34
        }
    }
}
