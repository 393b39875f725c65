namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// The Tiger order code model. Only its field kinds are here so far (used by OrderCodeOptions);
    /// the order-code part adds the rest of the class.
    /// </summary>
    public partial class OrderNumber
    {
        /// <summary>Fields of the order code; every spelling the Tiger parts use.</summary>
        public enum FieldType
        {
            AIO, Aio, ApplicationConfiguration, BIO, COMMETHERNET, COMMPROTOCOL, COMMSERIAL, Casing, Coating,
            CommEthernet, CommProtocol, CommSerial, CommunicationEthernet, CommunicationProtocol,
            CommunicationSerial, ConditionalBOMCode, Configuration, ControlProt, Display,
            DocumentControlProtAndLanguage, DocumentLocHMIAndLanguage, DocumentMainAppAndLanguage, FRONTPANEL,
            FRONT_PANEL, FSS, FUNCTIONALAPP, FrameType, FrontPanel, FunctionType, FunctionalApp,
            FunctionalApplication, HardwareType, Indication, LANGUAGE, Language, MAINAPP, MOUNTING, MainApp,
            MainApplication, Measuring, Mounting, OPTION_1, OPTION_2, Option_1, Option_2, OptionalApplication,
            POWERSUPPLY, POWER_SUPPLY, PowerSupply, STANDARD, SpecialRequirementCode, Standard, Type, VERSION,
            VariantCode, Version, inputAIO, inputBIO, inputCommEthernet, inputCommProtocol, inputCommSerial,
            inputFrontPanel, inputFunctionalApp, inputLanguage, inputMainApp, inputMounting, inputOption_1,
            inputOption_2, inputPowerSupply, inputStandard, inputVersion
        }
    }
}
