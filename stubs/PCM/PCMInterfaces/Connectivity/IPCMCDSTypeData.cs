// Stand-in for the PCM host's CDS type data provider interfaces (DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS): what a
// package's CDS type data dispatcher hands the configuration data server (type lists, type tables, IED type), the
// object type broker that creates it, and the CDS signal quantity enum; declarations only.
using System.Collections;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS
{
    public enum Quantity
    {
        Any, Digital, DigitalStatus, Analog, Logic, Measurement, PhaseAngle, Supervision, SystemSignal, Value, Virtual, None, Sampled,
        AnalogueIntegerValue, Logical, RealValue, IEDProtocolSignal, Unknown, Internal
    }

    public interface IPCMCDSTypeData
    {
        bool InitializeTypeData(IPCMNavigatorStructureObject nso);
        ITypeEnumList AnalogInputTypeEnums { get; }
        ITypeEnumList ChannelTypeEnums { get; }
        ITypeEnumList ColourTypeEnums { get; }
        ITypeEnumList ConnectionTypeEnums { get; }
        ITypeEnumList DataTypeEnums { get; }
        ITypeEnumList DeviceTypeEnums { get; }
        ITypeEnumList DisplayNodeTypeEnums { get; }
        ITypeEnumList DisplayPageTypeEnums { get; }
        Hashtable DisplayTypes { get; }
        ITypeEnumList FontSizeEnums { get; }
        Hashtable FunctionBlockTypes { get; }
        Hashtable HardwareModuleTypes { get; }
        ITypeEnumList FunctionCatEnums { get; }
        ITypeEnumList FunctionTypeEnums { get; }
        ITypeEnumList HwModuleTypeEnums { get; }
        ITypeEnumList LabelPositionTypeEnums { get; }
        ITypeEnumList LEDModeEnums { get; }
        ITypeEnumList SignalTypeEnums { get; }
        ITypeEnumList TransformerTypeEnums { get; }
        ITypeEnumList DisplayTypeEnums { get; }
        ITypeEnumList VariableTypeEnums { get; }
        ITypeEnumList UnitTypeEnums { get; }
        Hashtable VariableTypes { get; }
        int ExecutionOrderCapability { get; }
        IIEDType IEDTypeDescriptor { get; }
        ITypeEnumList HousingTypeEnums { get; }
        Hashtable HousingTypes { get; }
        ITypeEnumList HwModuleGroupEnums { get; }
        ITypeEnumList DisplayFontTypeEnums { get; }
    }

    public interface IPCMCDSTypeData_v3 : IPCMCDSTypeData
    {
        Hashtable UserDefinedNameTypes { get; }
        int ExtendedExecutionOrderCapability { get; }
    }

    public interface IPCMCDSTypeData_v6 : IPCMCDSTypeData_v3
    {
        System.Collections.Generic.Dictionary<IFunctionBlockType, System.Collections.Generic.Dictionary<ISignalType, System.Collections.Generic.List<ISignalType>>> GetGOOSEReceiveSignals { get; }
        System.Collections.Generic.List<ILHMIWidgetGroupType> WidgetGroupTypes { get; }
        System.Collections.Generic.List<ILHMIWidgetType> WidgetTypes { get; }
        System.Collections.Generic.List<ILHMIType> LHMITypes { get; }
        ITypeEnumList WidgetTypeEnums { get; }
        ITypeEnumList ChannelSymbolTypeEnums { get; }
        ISLDType SLDType { get; }
    }

    /// <summary>A package's reading and writing of an IED's CDS configuration (application, display, hardware) with the device.</summary>
    public interface IPCMConfigurationDispatcher
    {
        bool CompileApplication(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IApplication appl, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IIED currentIED);
        bool ReadApplicationFromIED(IPCMNavigatorStructureObject iedNso, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IApplication emptyApp);
        bool WriteApplicationToIED(IPCMNavigatorStructureObject iedNso, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IApplication appl, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IIED currentIED);
        bool ReadDisplayConfigurationFromIED(IPCMNavigatorStructureObject iedNso, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplay display, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IIED currentIED);
        bool WriteDisplayConfigurationToIED(IPCMNavigatorStructureObject iedNso, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplay display, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IIED currentIED);
        bool HasIEDConfigurationChanged(IPCMNavigatorStructureObject iedNso, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IIED currentIED);
    }

    public interface IPCMCDSTypeDataBroker
    {
        IPCMCDSTypeData GetCDSTypeData(IPCMNavigatorStructureObject nso);
    }

    public interface IPCMCDSDispatcherBroker
    {
        IPCMConfigurationDispatcher GetPCMConfigurationDispatcher(IPCMNavigatorStructureObject nso);
    }
}
