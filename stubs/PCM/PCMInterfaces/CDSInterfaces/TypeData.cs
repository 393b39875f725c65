// Stand-in for the PCM host's CDS type data interfaces and enums (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData):
// type descriptors of function blocks, hardware modules, signals, channels and LHMI displays; enums with every spelling used.
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData
{
    public interface ICDSTypeDescriptor
    {
        string Name { get; }
        string InternalTypeName { get; }
        string Description { get; }
        Guid TypeObjectId { get; }
        IPCMCDSTypeData TypeData { get; }
        LogicType LogicType { get; }
    }

    /// <summary>The type lists of a CDS type system.</summary>
    public interface ICDSTypeData
    {
        ITypeEnumList FunctionTypeEnums { get; }
        ITypeEnumList HwModuleTypeEnums { get; }
        ITypeEnumList HousingTypeEnums { get; }
        ITypeEnumList DisplayTypeEnums { get; }
        IDictionary<int, IFunctionBlockType> FunctionBlockTypes { get; }
    }

    public interface ITypeEnumList
    {
        EnumElement[] Enums { get; }
        int GetIndex(string name);
        int GetIndex(Guid objectId);
        Guid GetObjectId(int enumIndex);
        string GetTextValue(int enumIndex);
        string GetTextValue(Guid objectId);
    }

    /// <summary>One entry of a CDS type list: its object id, its index and its name.</summary>
    public class EnumElement
    {
        public EnumElement(Guid id, int index, string value) { Id = id; Index = index; Value = value; }
        public Guid Id { get; }
        public int Index { get; }
        public string Value { get; }
    }

    public interface IFunctionBlockType : ICDSTypeDescriptor
    {
        bool IsSystemFunction { get; }
        int Type { get; }
        string Version { get; }
        string CategoryName { get; }
        string StructurePath { get; }
        PCMDataVisibility Visibility { get; }
        IFBCreationRule[] GetCreationRules();
        ISignalType[] GetSignalTypeDescriptors(Direction direction);
        ISignalType[] SignalTypeDescriptors { get; }
    }

    public interface IFBCreationRule
    {
        double CycleTimeMs { get; }
        bool IsTimeDriven { get; }
        PIDFnInstance[] GetPIDInstanceList();
    }

    /// <summary>An instance a creation rule allows, and whether it is fixed.</summary>
    public class PIDFnInstance
    {
        public PIDFnInstance(int instanceNumber, bool fixedInstance) { InstanceNumber = instanceNumber; FixedInstance = fixedInstance; }
        public PIDFnInstance(int instanceNumber, int executionOrder, bool fixedInstance) : this(instanceNumber, fixedInstance) { ExecutionOrder = executionOrder; }
        public int InstanceNumber { get; }
        public int ExecutionOrder { get; }
        public bool FixedInstance { get; }
    }

    public interface IHardwareModuleType
    {
        string Name { get; }
        string InternalTypeName { get; }
        Guid TypeObjectId { get; }
        string VariantName { get; }
        int Type { get; }
        IFunctionBlockType FunctionType { get; }
        HWModuleGroup Group { get; }
        IChannelType[] AnalogInputChannelTypeDescriptors { get; }
        IChannelType[] AnalogOutputChannelTypeDescriptors { get; }
        IChannelType[] BinaryInputChannelTypeDescriptors { get; }
        IChannelType[] BinaryOutputChannelTypeDescriptors { get; }
        IChannelType[] ChannelTypeDescriptors { get; }
    }

    public interface ISignalType
    {
        string Name { get; }
        string InternalTypeName { get; }
        string Description { get; }
        Guid TypeObjectId { get; }
        PCMDataVisibility Visibility { get; }
        Direction Direction { get; }
        int DataType { get; }
        /// <summary>The package's CDS type data the type belongs to.</summary>
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeData TypeData { get; }
    }

    public interface IChannelType
    {
        string Name { get; }
        string InternalTypeName { get; }
        Guid TypeObjectId { get; }
        Direction Direction { get; }
        int DataType { get; }
        int HwChannelNr { get; }
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeData TypeData { get; }
    }

    public interface IDisplayType
    {
        string Name { get; }
        int NoOfLEDs { get; }
        int SymbolSize { get; }
        int DisplayWidth { get; }
        int DisplayHeight { get; }
        int CharacterWidth { get; }
        int CharacterHeight { get; }
        IDisplayFontType[] DisplayFontTypes { get; }
    }

    public interface IDisplayFontType
    {
        LHMIFontType Type { get; }
    }

    /// <summary>Signal directions, used as flags; every spelling the packages use.</summary>
    [Flags]
    public enum Direction
    {
        Input = 1, INPUT = 1, In = 1, IN = 1, incoming = 1, TARGET = 1, Target = 1,
        Output = 2, OUTPUT = 2, Out = 2, OUT = 2, outgoing = 2, Outputs = 2, SOURCE = 2, Source = 2,
        InputOutput = 3, Any = 3, External = 4,
        DIRECTION_INPUT = 1, DIR_INPUT = 1, Destination = 1, DIRECTION_OUTPUT = 2, DIR_OUTPUT = 2,
        Input_output = 3, DIR_INPUT_AND_OUTPUT = 3, DIR_IN = 1, BOTH = 3, Internal = 8, INTERNAL = 8, Unknown = 0
    }

    /// <summary>Signal directions as numbers.</summary>
    public static class DirectionType
    {
        public const int IN = (int)Direction.Input;
        public const int OUT = (int)Direction.Output;
    }

    [Flags]
    public enum PCMDataVisibility : long
    {
        None = 0, PCM_READ = 1, PCM_WRITE = 2, PCM_READWRITE = 3, InTypicalDrawing = 4, InInstanceDrawing = 8,
        GOOSE = 16, SMV = 32, PCMDataVisible_Attributes = 64,
        // the tool visibility bits (0x3FF = all of them)
        VISIBILITY_CONFIGURATION_TOOL = 1, VISIBILITY_DTT = 2, VISIBILITY_SAMPLE_CHART = 4, VISIBILITY_LOGIC_DIAGRAM = 8,
        VISIBILITY_GRAPHICAL_DISPLAY = 16, VISIBILITY_NAMEPLATE = 32, VISIBILITY_SPECTOOL = 64, ShowAll = 0x3FF,
        NoVisibility = 0, Hidden = 1 << 10, SubstitutedData = 1 << 11, Online = 1 << 12, Standard = 1 << 13,
        NotVisible = 1 << 14, INVISIBLE = 1 << 15, Editable = 1 << 16, InternalData = 1 << 17,
        SimpleFunctionConnection = 1 << 18, NonSpecific = 1 << 19, HiddenFromUI = 1 << 20, GDE = 1 << 21,
        ProjectDT = 1 << 22, TypeLibraryVisible = 1 << 23, NetVisibleIn = 1 << 24, NetVisibleOut = 1 << 25,
        DoNotUseForMonitoringAndControl = 1 << 26, CPSAvailable = 1 << 27, CPSRelated = 1 << 28,
        FlexObjectBrowse = 1 << 29, SettingData = 1 << 30, ToolVisibleData = 0x80000000,
        WebServices = 1 << 9,
        // the RIO CDS type data bits (CDSTypeDataDispatcherRIO)
        Read = 1L << 32, Force = 1L << 33, Unforce = 1L << 34, Select = 1L << 35, Size = 1L << 36, Command = 1L << 37,
        SVG = 1L << 38, Json = 1L << 39, OptionAll = Read | Force | Unforce | Select | Size | Command | SVG | Json,
        RuntimeAdmin = 1L << 40, Configuration = 1L << 41, HWIndependent = 1L << 42, AllModes = RuntimeAdmin | Configuration | HWIndependent,
        ExportConfigFile = 1L << 43, OnlyInAOR = 1L << 44, OnlyInGde = 1L << 45, IOListAndMenus = 1L << 46,
        DelivFileOnlyMandatry = 1L << 47, DoesExistInGDEAndWorkSpace = 1L << 48, DoesNotExistInGDEAndWorkSpace = 1L << 49,
        Communication = 1L << 50, STA = 1L << 51, DRIVER = 1L << 52, PROTOCOL = 1L << 53, Connection = 1L << 54,
        MonitoringSignals = 1L << 55, Apparatus = 1L << 56, All = STA | DRIVER | PROTOCOL | Connection | MonitoringSignals | Apparatus | Communication,
        // a function block type no instance may be made of; blocks the engineer sees
        Forbidden = NoVisibility, VisibleForEngineer = PCM_READWRITE
    }

    /// <summary>Visibility bits of a signal type as the display definitions read them.</summary>
    public static class IOFlags
    {
        public const PCMDataVisibility InDisplayDefinitionsOnly = (PCMDataVisibility)(1L << 57);
    }

    /// <summary>Type numbers of a CDS signal: data type, unit, visibility and signal kind.</summary>
    public enum DataType { Boolean }
    public enum UnitType { NOT_USED }
    public enum VisibilityStatus { NotVisible }
    public enum TypeId { BINARY_INPUT }

    /// <summary>Signal visibility as 32 bits (ISignalType_v3 and later).</summary>
    [Flags]
    public enum Visibility32_v1 { inLHMI = 1 << 8 }

    [Flags]
    public enum Visibility32_v2 { inLHMI = 1 << 8 }

    public enum PCMDataDirection { DATA_TYPE_BOOL }

    public enum HWModuleGroup { DI_DO }

    public enum LHMIFontType { }

    public enum ACTSymbolStandard { }

    public interface IIEDType
    {
        System.Drawing.Bitmap IedBitmap { get; }
    }

    public interface IFunctionBlockType_v2 : IFunctionBlockType
    {
        string ANSIName { get; }
        string IECName { get; }
    }

    public interface ISignalType_v3 : ISignalType
    {
        Guid UserDefinedNameRef { get; }
        int GridVisibility { get; }
    }

    public interface ISignalType_v4 : ISignalType_v3
    {
        bool IsSignalSupportEasyGOOSE { get; }
    }

    public interface IChannelType_v4 : IChannelType
    {
        bool IsChannelSupportEasyGOOSE { get; }
        DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces.IEC61850DataType[] Allowed61850InputDataTypes { get; }
        int SymbolType { get; }
    }

    public interface ISlotConfigurationDescriptor
    {
        bool HasFixedPosition { get; }
        int Position { get; }
        bool IsOptional { get; }
    }

    public interface IHousingType
    {
        int NumberOfSlots { get; }
        IHardwareModuleType[] ModuleTypes { get; }
    }

    /// <summary>Visibility bits of a function.</summary>
    public static class FunctionVisibility
    {
        public const PCMDataVisibility Visible = PCMDataVisibility.InInstanceDrawing;
        public const PCMDataVisibility VisibleAlias = PCMDataVisibility.InTypicalDrawing;
    }

    /// <summary>Visibility bits of a function block.</summary>
    public static class FunctionBlockVisibility
    {
        public const PCMDataVisibility USER = PCMDataVisibility.PCM_READWRITE;
    }

    /// <summary>Visibility bits of a signal type: may be inserted in a worksheet, is a functional setting.</summary>
    public static class SignalTypeVisibility
    {
        public const PCMDataVisibility InsertableSignal = (PCMDataVisibility)256;
        public const PCMDataVisibility FunctionalSetting = (PCMDataVisibility)512;
    }

    /// <summary>Visibility bits of a signal. A display node's signal has the bit the package's CDS type data gives the
    /// signals of its display node types (CDSTypeDataDispatcher: VISIBILITY_SPECTOOL).</summary>
    public static class SignalVisibility
    {
        public const PCMDataVisibility DisplayNode = PCMDataVisibility.VISIBILITY_SPECTOOL;
        public const PCMDataVisibility NotVisible = PCMDataVisibility.None;
        public const PCMDataVisibility ShowInExplorer = (PCMDataVisibility)256;
    }

    /// <summary>Logic type a function block type has when it has none.</summary>
    public static class CDLogicType
    {
        public const LogicType Undefined = LogicType.NONE;
    }

    public enum LogicFunctionType { None = -1 }


    public interface IDisplayNodeType
    {
        string Name { get; }
        string Description { get; }
        string InternalTypeName { get; }
        LHMINodeType Type { get; }
        IFunctionBlockType[] FunctionTypes { get; }
        Guid TypeObjectId { get; }
        bool IsNameEditable { get; }
        IPCMCDSTypeData TypeData { get; }
    }

    public enum PCMLockType { }

    /// <summary>Logic type of a function block type. The packages name one host value by several spellings (the
    /// type data sets one, the readers test another): these are aliases. A block that is no gate or timer (CDSTypeDataDispatcherRIO's
    /// Unknown, Undefined and Generic, TigerCDSFunctionUtility's NoLogicType, Other and -1, read as NONE, none, TYPE_NONE, Default,
    /// NO_LOGIC, Application) is -1, as ConPackUtilitiesRIO tests it; NOT, NEG, NEGATION, LOGICALNEG and NotGate name the inverter.
    /// Declared in ascending (unsigned) order so that ToString gives the name the tACT file and the gate lookups use
    /// (AND, OR, NOT, DELAY, XOR, NONE).</summary>
    public enum LogicType
    {
        AndGate = 0, And = AndGate, AND = AndGate, OR = 1, OrGate = OR, NOT = 2, LOGICALNEG = NOT, NEG = NOT, NEGATION = NOT,
        NotGate = NOT, DELAY = 3, Timer = DELAY, XOR = 4, XorGate = XOR, COMPARISON = 5,
        Application = -1, Default = -1, Generic = -1, NO_LOGIC = -1, NONE = -1, NoLogicType = -1, none = -1, Other = -1,
        TYPE_NONE = -1, Undefined = -1, Unknown = -1
    }

    /// <summary>Display node (symbol) types. The display reader's MeasurementTextBox and TextBox are the writer's
    /// Measurand and Text: both name the SCL file's esld:MeasurementTextBox and esld:Annotation.</summary>
    public enum LHMINodeType
    {
        ADD_SET, ArmatureDcSide, Arrow, AutoTransformerCommonWinding, AutoTransformerControlNode,
        AutoTransformerSeriesWinding, BIN_IN, BIN_OUT, BOOK_COND, BREAKER, BUSBAR, BYPASS_DISCONNECTOR,
        BYPASS_EDISCONNECTOR, Bay, BusBarDisconnectorNode, BusBarDisconnectorNode2, BusCircuitBreakerNode, BusNode,
        Busbar, Busbar1, Busbar2, BusbarConnectionPoint, BusbarEnd, BusbarNode, Button, CAPACITOR, CB, CHARGER, COIL,
        COLLECTOR_DRUM, CONHOLDER, CONV, CURRENT_INJ, Cable, Capacitor, CatActiveAuxiliary, CatActiveSelfShortenedFgr,
        CircuitBreaker, CircuitBreakerNode, CircuitBreakerWithSwitch, CircuitPath, CommercialMeasNodeGroup,
        ConnectionPointToBusbar, ConnectionPointToBusbar1, ControlBayNode, Ctr, CurrentMeasurementNode,
        CurrentMeasurementNodeCT, CurrentTransformerWithOnePriCore, CurrentTransformerWithTwoPriCores, DISCONN_GROUND,
        DISCON_NO_WORK, DISCON_SPRING_CHARGED, DcCapacitor, DcPolarization, DemagnetizingDC, DependentSwitch,
        DisconnectingSwitch, DisconnectorDriveTruck, DisconnectorDriveVertical, DisconnectorDriveVertical1,
        DisconnectorManual, DisconnectorMotorDrive, DisconnectorNode, Dplus1, Dplus1s, Dplus2, EARTHING_RESISTOR,
        EARTHING_SWITCH_FAST, EARTHING_SWITCH_NORMAL, EXT_DEV, EarthCurrentNode, EarthCurrentVTNode,
        EarthDisconnectorWithMotorDrive, EarthNode, EarthVoltageNode, EarthingIndicator, EarthingSwitch,
        EarthingSwitchWithMechanicalDriveVert, EarthingSwitchWithMechanicalDriveVert1, ElectronicDevice, Ellipse,
        Error, FLIP_FLOP, FUSE, Feeder, FilterCircuit, FixedCapacitor, Frame, FuseNode, GENERATOR, Generator,
        GeneratorControlNode, GenericCommProtNode, GenericJunction, Gravity, GroundedLine, GroundedNode,
        GroundingEquipmentNode, GroundingTransformer, HMIControl, HMIMeasurement, HVFuses, INDICATOR, INV,
        ISOLATED_GROUND, InductorFixed, InductorFixed60DegVert, Isolator, LHMIDisplayParNode, LINE_COMM, LTCCirSymbol,
        Led, Line, LineCircuitBreakerNode, LineEarthingDeviceNode, LoadBreakSwitch, M3tPrimary, M3tSecondary, MOTOR,
        MOT_CONTROL, Measurand, MeasurementTextBox = Measurand, ModuleMxB415, Motor, NORMAL_CONTROL, NORMAL_DISCONNECTOR, NonVll,
        None, OscillographyNode, PhaseCircuitBreaker, PhaseCurrentNode, PhaseCurrentNodeCT, PhaseTransformerWinding,
        Picture, PlaceHolderNodeGroup, Polyline, PowerTransformer2WWinding, PowerTransformer3WWinding,
        PowerTransformerNode3W_D_A_A, PowerTransformerNode3W_D_A_D, PowerTransformerWinding, ProfibusCapacitor,
        ProfibusDisturbanceRecorder, ProgressInformationNode, REACTOR, RELAY, RESISTOR, Reactance, Reactor,
        RecloserWithCB, Rectangle, Rectifier, RectifierInverter, RemanentMagnetismDC, SGEN, SVAR, SensorNode, Shield,
        SurgeArrester, Switch, SwitchDeviceNode, SynchroCheckNode, SystemApplication, TESTER_MAT, TRANSFORMER,
        TRANSFORMER_3_WIND, TRANSFORMER_AUTO, Text, TextBox = Text, ThreePhaseCurrentTransformerWithOnePriCoreAntiClockwise,
        ThreePhaseCurrentTransformerWithOnePriCoreClockwise, ThreeWindingA, ThreeWindingB, ThreeWindingC, Transformer,
        TransformerArbitraryTaps, TransformerSideNode, TransformerWithFourWindings, Transparent, Undefined, Unknown,
        VOLT_REG, VoltageTransformer, VoltageTransformerAntiClockwise, VoltageTransformerWithOnePriCore, Vtr,
        WINDFARM, Winding, WindingArbitraryTaps, WindingResistance, trsDistributed_ArrowStraight,
        trsDistributed_Curebent
    }

    public enum LHMILabelPosition
    {
        East, Left, North, Right, South, West
    }

    public enum LHMISymbolOrientation
    {
        East, Horizontal, HorizontalUpsideDown, Normal, North, Rotate180, Rotate270, Rotate90, South, Vertical,
        VerticalUpsideDown, West
    }

    public enum LHMISymbolLibrary
    {
        ANSI, IEC61000, IECEnumLHMISymbolLibrary, not_IEC_60417
    }

    public enum FrontPanelLedColourEnum
    {
        Red
    }
}
