// Stand-in for the PCM host's CDS type data interfaces and enums (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData):
// type descriptors of function blocks, hardware modules, signals, channels and LHMI displays; enums with every spelling used.
using System;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData
{
    public interface IFunctionBlockType
    {
        string Name { get; }
        string InternalTypeName { get; }
        bool IsSystemFunction { get; }
        LogicType LogicType { get; }
    }

    public interface IHardwareModuleType
    {
        string Name { get; }
        string InternalTypeName { get; }
    }

    public interface ISignalType
    {
        string Name { get; }
        string InternalTypeName { get; }
    }

    public interface IChannelType
    {
        string Name { get; }
        string InternalTypeName { get; }
    }

    public interface IDisplayType
    {
        string Name { get; }
        int NoOfLEDs { get; }
    }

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

    public enum LogicType
    {
        AND, And, AndGate, Application, COMPARISON, DELAY, Default, Generic, LOGICALNEG, NEG, NEGATION, NONE, NOT,
        NO_LOGIC, NoLogicType, NotGate, OR, OrGate, Other, TYPE_NONE, Timer, Undefined, Unknown, XOR, XorGate, none
    }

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
        MOT_CONTROL, Measurand, MeasurementTextBox, ModuleMxB415, Motor, NORMAL_CONTROL, NORMAL_DISCONNECTOR, NonVll,
        None, OscillographyNode, PhaseCircuitBreaker, PhaseCurrentNode, PhaseCurrentNodeCT, PhaseTransformerWinding,
        Picture, PlaceHolderNodeGroup, Polyline, PowerTransformer2WWinding, PowerTransformer3WWinding,
        PowerTransformerNode3W_D_A_A, PowerTransformerNode3W_D_A_D, PowerTransformerWinding, ProfibusCapacitor,
        ProfibusDisturbanceRecorder, ProgressInformationNode, REACTOR, RELAY, RESISTOR, Reactance, Reactor,
        RecloserWithCB, Rectangle, Rectifier, RectifierInverter, RemanentMagnetismDC, SGEN, SVAR, SensorNode, Shield,
        SurgeArrester, Switch, SwitchDeviceNode, SynchroCheckNode, SystemApplication, TESTER_MAT, TRANSFORMER,
        TRANSFORMER_3_WIND, TRANSFORMER_AUTO, Text, TextBox, ThreePhaseCurrentTransformerWithOnePriCoreAntiClockwise,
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
