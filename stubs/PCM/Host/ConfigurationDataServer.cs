// Stand-in for the PCM host's configuration data server ("ConfigurationDataServer" service tool): an in-memory CDS
// instance model per IED (applications → tasks → POUs → function blocks, housing → hardware modules, type descriptors).
// PCMHost and the tests build the model; GetRootIEDObject finds the model of the IED the object belongs to.
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.Host
{
    public class ConfigurationDataServer : IPCMConfigurationDataServer_v2
    {
        public string Caption { get { return "ConfigurationDataServer"; } }
        public string Name { get { return Caption; } }
        public DRAVEVIO.PCM.PCMInterfaces.PCMToolType Type { get { return DRAVEVIO.PCM.PCMInterfaces.PCMToolType.Service; } }
        readonly Dictionary<Guid, CdsIED> ieds = new Dictionary<Guid, CdsIED>();

        /// <summary>The type system all IEDs of the project use; PCMHost and the tests fill it.</summary>
        public CdsTypeSystem TypeSystem { get; } = new CdsTypeSystem();

        /// <summary>How often the model of each IED object was stored.</summary>
        public Dictionary<Guid, int> StoreCount { get; } = new Dictionary<Guid, int>();

        /// <summary>
        /// Set (PCMHost's Tiger commands): the type system is the IED type's own type data, read from the IED's object
        /// type (its CDS type data broker) when it is first asked for and the IED's files can be read, and on ReLoadTypeData.
        /// </summary>
        public bool TypeDataFromObjectType { get; set; }
        bool typeDataLoaded;
        /// <summary>Without TypeDataFromObjectType the type data is held in memory as PCMHost and the tests filled it: nothing to reload.</summary>
        public void ReLoadTypeData(IPCMNavigatorStructureObject nso)
        {
            if (!TypeDataFromObjectType) return;
            IPCMCDSTypeData typeData = ((IPCMCDSTypeDataBroker)nso.PCMObjectType).GetCDSTypeData(nso);
            typeData.InitializeTypeData(nso);
            TypeSystem.Load(typeData);
            typeDataLoaded = true;
        }
        public ICDSTypeSystem GetCDSTypeSystem(IPCMNavigatorStructureObject nso)
        {
            try { if (TypeDataFromObjectType && !typeDataLoaded) ReLoadTypeData(nso); }
            catch (Exception e) { new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Type data of " + nso.Caption + " not read: " + e.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error); }
            return TypeSystem;
        }
        public void Store(IPCMNavigatorStructureObject nso) { Store(nso, null); }
        public void Store(IPCMNavigatorStructureObject nso, object context)
        {
            int n; StoreCount.TryGetValue(nso.GuidValue, out n); StoreCount[nso.GuidValue] = n + 1;
            CDSResyncControlsEvent?.Invoke(context as IPCMTool, nso.GuidValue);
        }
        public event CDSResyncControlsEventHandler CDSResyncControlsEvent;

        /// <summary>The function blocks of the type in all applications of the IED the object belongs to.</summary>
        public IFunctionBlock[] LookupFunctionBlocksOfType(IPCMNavigatorStructureObject nso, IFunctionBlockType type)
        {
            var ied = GetRootIEDObject(nso);
            return ied == null ? null : ied.Applications.SelectMany(a => ied.GetFunctions(a)).Where(f => f.GetTypeDescriptor() == type).ToArray();
        }

        /// <summary>The model of the IED object (created on first use).</summary>
        public CdsIED GetIED(IPCMNavigatorStructureObject iedNso)
        {
            CdsIED ied;
            if (!ieds.TryGetValue(iedNso.GuidValue, out ied)) ieds[iedNso.GuidValue] = ied = new CdsIED { Name = iedNso.Caption };
            return ied;
        }

        public IIED GetRootIEDObject(IPCMNavigatorStructureObject nso)
        {
            for (var o = nso; o != null; o = o.GetParent())
            {
                CdsIED ied;
                if (ieds.TryGetValue(o.GuidValue, out ied)) return ied;
                if (o.Dso.DataStructureObjectType == DataStructureObjectType.IED) return null;
            }
            return null;
        }
    }

    public class CdsObject : ICDSObject
    {
        public string Comment { get; set; }
        public string CustomerName { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public Guid ObjectId { get; } = Guid.NewGuid();
        public virtual void Remove() { }
    }

    public class CdsIED : CdsObject, IIED
    {
        public List<CdsApplication> ApplicationList { get; } = new List<CdsApplication>();
        public CdsHousing HousingObject { get; set; }
        public IApplication[] Applications { get { return ApplicationList.ToArray(); } }
        public IHousing Housing { get { return HousingObject; } }
        public IDisplay LHMIDisplay { get; set; }
        public DateTime LastModification { get; set; }
        public CdsType Type { get; set; }
        public ICDSTypeDescriptor GetTypeDescriptor() { return Type; }
        public IFunctionBlock[] GetFunctions(IApplication application)
        {
            return application.Tasks.SelectMany(t => t.POUs).SelectMany(p => p.FunctionBlocks).ToArray();
        }
        /// <summary>A new application of the IED, with its first worksheet.</summary>
        public IApplication CreateApplication(string name) { var a = AddApplication(name); a.CreateWorksheet(name); return a; }
        public void RemoveApplication(IApplication application) { ApplicationList.Remove(application as CdsApplication); }
        public IHousing CreateHousing(ICDSTypeDescriptor type) { return HousingObject = new CdsHousing { Name = type.Name }; }
        public void RemoveHousing(IHousing housing) { if (HousingObject == housing) HousingObject = null; }
        public IDisplay CreateDisplay(IDisplayType type) { return LHMIDisplay = new CdsDisplay(type); }

        public CdsApplication AddApplication(string name) { var a = new CdsApplication(this) { Name = name }; ApplicationList.Add(a); return a; }
        public CdsHardwareModule AddHardwareModule(string name, int slot, CdsType type)
        {
            if (HousingObject == null) HousingObject = new CdsHousing { Name = "Housing" };
            var m = new CdsHardwareModule(type) { Name = name, SlotIdentifier = slot };
            HousingObject.Modules.Add(m);
            return m;
        }
    }

    public class CdsApplication : CdsObject, IApplication
    {
        public CdsApplication(IIED ied) { IED = ied; }
        public List<CdsTask> TaskList { get; } = new List<CdsTask>();
        public List<CdsWorksheet> WorksheetList { get; } = new List<CdsWorksheet>();
        public ITask[] Tasks { get { return TaskList.ToArray(); } }
        public IWorksheet[] Worksheets { get { return WorksheetList.ToArray(); } }
        public IIED IED { get; }
        public ITask CreateTask(string name) { return AddTask(name); }
        public IWorksheet CreateWorksheet(string name) { var w = new CdsWorksheet { Name = name }; WorksheetList.Add(w); return w; }
        public CdsTask AddTask(string name) { var t = new CdsTask(this) { Name = name }; TaskList.Add(t); return t; }
    }

    /// <summary>A worksheet; the blocks on it are connected to it.</summary>
    public class CdsWorksheet : CdsConnectable, IWorksheet_v2
    {
        public List<IFunctionBlock> FunctionBlockList { get; } = new List<IFunctionBlock>();
        public IFunctionBlock[] FunctionBlocks { get { return FunctionBlockList.Concat(GetTargetObjects().OfType<IFunctionBlock>()).Distinct().ToArray(); } }
        public int WorksheetOrder { get; set; }
        public void Connect(IFunctionBlock block) { if (!FunctionBlockList.Contains(block)) FunctionBlockList.Add(block); }
    }

    public class CdsTask : CdsObject, ITask
    {
        public CdsTask(IApplication application) { Application = application; }
        public List<CdsPOU> POUList { get; } = new List<CdsPOU>();
        public IProgramOrganizationalUnit[] POUs { get { return POUList.ToArray(); } }
        public double CycleTimeMs { get; set; }
        public bool IsTimeDriven { get; set; }
        public IApplication Application { get; }
        public IProgramOrganizationalUnit CreatePOU(string name) { return AddPOU(name); }
        public CdsPOU AddPOU(string name) { var p = new CdsPOU(this) { Name = name }; POUList.Add(p); return p; }
    }

    public class CdsPOU : CdsObject, IProgramOrganizationalUnit
    {
        public CdsPOU(ITask task) { Task = task; }
        public List<CdsFunctionBlock> FunctionBlockList { get; } = new List<CdsFunctionBlock>();
        public IFunctionBlock[] FunctionBlocks { get { return FunctionBlockList.ToArray(); } }
        public ITask Task { get; }
        public IFunctionBlock CreateFunctionBlock(IFunctionBlockType type) { return AddFunctionBlock(type.Name, (CdsType)type); }
        public void RemoveFunctionBlock(IFunctionBlock block) { block.DisconnectAll(); FunctionBlockList.Remove(block as CdsFunctionBlock); }
        public CdsFunctionBlock AddFunctionBlock(string name, CdsType type)
        {
            var f = new CdsFunctionBlock(type, this) { Name = name, InstanceNumber = FunctionBlockList.Count(b => b.GetTypeDescriptor() == type) + 1 };
            FunctionBlockList.Add(f);
            return f;
        }
    }

    /// <summary>A model object that takes part in connections (source → target), kept on both ends.</summary>
    public class CdsConnectable : CdsObject, IConnectableObject
    {
        readonly List<IConnectableObject> sources = new List<IConnectableObject>();
        readonly List<IConnectableObject> targets = new List<IConnectableObject>();
        public PCMLockType InstanceLock { get; set; }
        public void Connect(IConnectableObject obj)
        {
            if (targets.Contains(obj)) return;
            targets.Add(obj);
            (obj as CdsConnectable)?.sources.Add(this);
        }
        public void Disconnect(IConnectableObject obj)
        {
            if (targets.Remove(obj)) (obj as CdsConnectable)?.sources.Remove(this);
            else if (sources.Remove(obj)) (obj as CdsConnectable)?.targets.Remove(this);
        }
        public void DisconnectAll() { foreach (var o in sources.Concat(targets).ToList()) Disconnect(o); }
        public IConnectableObject[] GetSourceObjects() { return sources.ToArray(); }
        public IConnectableObject[] GetTargetObjects() { return targets.ToArray(); }
        public bool IsConnected() { return sources.Count + targets.Count > 0; }
        public bool IsConnectedTo(Guid objectId)
        {
            return sources.Concat(targets).Any(o => (o as ICDSObject)?.ObjectId == objectId);
        }
    }

    public class CdsFunctionBlock : CdsConnectable, IFunctionBlock
    {
        readonly CdsType type;
        readonly List<Signal> signals;
        public CdsFunctionBlock(CdsType type, IProgramOrganizationalUnit pou = null)
        {
            this.type = type; POU = pou;
            signals = type.Signals.Select(s => new Signal(s, this)).ToList();
        }
        public int InstanceNumber { get; set; }
        public PCMDataVisibility Visibility { get; set; }
        public IProgramOrganizationalUnit POU { get; }
        public int ExecutionOrder { get; set; }
        public IFunctionBlockType GetTypeDescriptor() { return type; }
        public ISignal[] GetSignals(Direction direction) { return signals.Where(s => (s.Type.Direction & direction) != 0).ToArray(); }
    }

    /// <summary>A signal of a block; named as the host's class, whose name the packages test.</summary>
    public class Signal : CdsConnectable, ISignal
    {
        public Signal(CdsType type, IFunctionBlock block) { Type = type; FBlock = block; Name = type.Name; Visibility = type.Visibility; }
        public CdsType Type { get; }
        public IFunctionBlock FBlock { get; }
        public PCMDataVisibility Visibility { get; set; }
        public int ExecutionOrder { get; set; }
        public ISignalType GetTypeDescriptor() { return Type; }
    }

    /// <summary>A channel of a hardware module; named as the host's class, whose name the packages test.</summary>
    public class Channel : CdsConnectable, IChannel
    {
        public Channel(CdsType type, IHardwareModule module) { Type = type; HWModule = module; Name = type.Name; }
        public CdsType Type { get; }
        public IHardwareModule HWModule { get; }
        public IChannelType GetTypeDescriptor() { return Type; }
    }

    public class CdsHousing : CdsObject, IHousing
    {
        public List<CdsHardwareModule> Modules { get; } = new List<CdsHardwareModule>();
        public IHardwareModule[] HardwareModules { get { return Modules.ToArray(); } }
        public IHardwareModule CreateHardwareModule(IHardwareModuleType type)
        {
            var m = new CdsHardwareModule((CdsType)type) { Name = type.Name };
            Modules.Add(m);
            return m;
        }
        public void RemoveHardwareModule(IHardwareModule module) { Modules.Remove(module as CdsHardwareModule); }
    }

    public class CdsHardwareModule : CdsObject, IHardwareModule
    {
        readonly CdsType type;
        readonly List<Channel> channels;
        public CdsHardwareModule(CdsType type) { this.type = type; channels = type.Signals.Select(s => new Channel(s, this)).ToList(); }
        public int SlotIdentifier { get; set; }
        public string ModuleIdentifier { get; set; }
        public IHardwareModuleType GetTypeDescriptor() { return type; }
        public IChannel[] GetChannels(Direction direction) { return channels.Where(c => (c.Type.Direction & direction) != 0).ToArray(); }
    }

    /// <summary>
    /// A type descriptor of the model (IED, function block, hardware module, signal or channel type). Signals of a
    /// function block type (channels of a module type) are types themselves, with their direction.
    /// </summary>
    public class CdsType : ICDSTypeDescriptor, IFunctionBlockType, IHardwareModuleType, ISignalType, IChannelType
    {
        public CdsType(string name, string internalTypeName, bool isSystemFunction = false, LogicType logicType = LogicType.Application)
        {
            Name = name; InternalTypeName = internalTypeName; IsSystemFunction = isSystemFunction; LogicType = logicType;
        }
        public string Name { get; }
        public string InternalTypeName { get; }
        public bool IsSystemFunction { get; }
        public LogicType LogicType { get; }
        public string Description { get; set; }
        public HWModuleGroup Group { get; set; }
        public Guid TypeObjectId { get; set; } = Guid.NewGuid();
        public IPCMCDSTypeData TypeData { get; set; }
        public bool IsNameEditable { get; set; }
        public string CategoryName { get; set; }
        public string StructurePath { get; set; }
        public string VariantName { get; set; }
        public int Type { get; set; }
        public IFunctionBlockType FunctionType { get; set; }
        public PCMDataVisibility Visibility { get; set; }
        public Direction Direction { get; set; }
        public int DataType { get; set; }
        /// <summary>Channel number on its hardware module, for channel types.</summary>
        public int HwChannelNr { get; set; }
        /// <summary>The package's CDS type data, for signal and channel types that come from one.</summary>
        public DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeData PackageTypeData { get; set; }
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeData ISignalType.TypeData { get { return PackageTypeData; } }
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeData IChannelType.TypeData { get { return PackageTypeData; } }
        public string Version { get; set; }
        public IChannelType[] AnalogInputChannelTypeDescriptors { get { return Channels(true, Direction.Input); } }
        public IChannelType[] AnalogOutputChannelTypeDescriptors { get { return Channels(true, Direction.Output); } }
        public IChannelType[] BinaryInputChannelTypeDescriptors { get { return Channels(false, Direction.Input); } }
        public IChannelType[] BinaryOutputChannelTypeDescriptors { get { return Channels(false, Direction.Output); } }
        public IChannelType[] ChannelTypeDescriptors { get { return Signals.ToArray(); } }
        /// <summary>Analog (else binary), for channels.</summary>
        public bool IsAnalog { get; set; }
        IChannelType[] Channels(bool analog, Direction direction) { return Signals.Where(s => s.IsAnalog == analog && (s.Direction & direction) != 0).ToArray(); }
        public List<CdsType> Signals { get; } = new List<CdsType>();
        public List<IFBCreationRule> CreationRules { get; } = new List<IFBCreationRule>();
        public IFBCreationRule[] GetCreationRules() { return CreationRules.ToArray(); }
        public ISignalType[] GetSignalTypeDescriptors(Direction direction) { return Signals.Where(s => (s.Direction & direction) != 0).ToArray(); }
        public ISignalType[] SignalTypeDescriptors { get { return Signals.ToArray(); } }
    }

    /// <summary>A creation rule of a function block type: the task cycle time its blocks run in.</summary>
    public class CdsCreationRule : IFBCreationRule
    {
        public CdsCreationRule(double cycleTimeMs, bool isTimeDriven) { CycleTimeMs = cycleTimeMs; IsTimeDriven = isTimeDriven; }
        public double CycleTimeMs { get; }
        public bool IsTimeDriven { get; }
        public List<PIDFnInstance> Instances { get; } = new List<PIDFnInstance>();
        public PIDFnInstance[] GetPIDInstanceList() { return Instances.ToArray(); }
    }

    /// <summary>An LHMI display type of the model.</summary>
    public class CdsDisplayType : IDisplayType
    {
        public CdsDisplayType(string name, int noOfLEDs) { Name = name; NoOfLEDs = noOfLEDs; }
        public string Name { get; }
        public int NoOfLEDs { get; }
        public int SymbolSize { get; set; }
        public int DisplayWidth { get; set; }
        public int DisplayHeight { get; set; }
        public int CharacterWidth { get; set; }
        public int CharacterHeight { get; set; }
        public IDisplayFontType[] DisplayFontTypes { get; set; } = new IDisplayFontType[0];
    }

    /// <summary>A type list: its elements and the lookups by text, object id and index.</summary>
    public abstract class TypeEnumList : ITypeEnumList
    {
        public abstract EnumElement[] Enums { get; }
        public int GetIndex(string name) { var e = Enums.FirstOrDefault(x => x.Value == name); return e == null ? -1 : e.Index; }
        public int GetIndex(Guid objectId) { return Enums.First(x => x.Id == objectId).Index; }
        public Guid GetObjectId(int enumIndex) { return Enums.First(x => x.Index == enumIndex).Id; }
        public string GetTextValue(int enumIndex) { return Enums.First(x => x.Index == enumIndex).Value; }
        public string GetTextValue(Guid objectId) { return Enums.First(x => x.Id == objectId).Value; }
    }

    /// <summary>The type lists of the model and lookups by id (list position) or name.</summary>
    public class CdsTypeSystem : TypeEnumList, ICDSTypeSystem, ICDSTypeData
    {
        class TypeList : TypeEnumList
        {
            public readonly List<CdsType> Types = new List<CdsType>();
            public override EnumElement[] Enums { get { return Types.Select((t, i) => new EnumElement(t.TypeObjectId, i, t.InternalTypeName)).ToArray(); } }
        }
        readonly TypeList functionTypes = new TypeList(), moduleTypes = new TypeList(), housingTypes = new TypeList();

        public void AddFunctionType(CdsType type) { functionTypes.Types.Add(type); }
        /// <summary>The package's type data as the model's types: housings, hardware modules with their channels, function
        /// blocks with their signals and creation rules, displays; a display node type per symbol type.</summary>
        public void Load(IPCMCDSTypeData typeData)
        {
            functionTypes.Types.Clear(); moduleTypes.Types.Clear(); housingTypes.Types.Clear(); displayTypes.Clear(); displayNodeTypes.Clear();
            Func<ISignalType, CdsType> signal = t => new CdsType(t.Name, t.InternalTypeName) { Direction = t.Direction, Visibility = t.Visibility, TypeObjectId = t.TypeObjectId };
            Func<IChannelType, CdsType> channel = t => new CdsType(t.Name, t.InternalTypeName) { Direction = t.Direction, TypeObjectId = t.TypeObjectId };
            foreach (EnumElement h in typeData.HousingTypeEnums.Enums) AddHousingType(new CdsType(h.Value, h.Value) { TypeObjectId = h.Id });
            foreach (IHardwareModuleType m in typeData.HardwareModuleTypes.Values)
            {
                var type = new CdsType(m.Name, m.InternalTypeName) { VariantName = m.VariantName, TypeObjectId = m.TypeObjectId };
                type.Signals.AddRange(m.ChannelTypeDescriptors.Select(channel));
                AddHardwareModuleType(type);
            }
            foreach (IFunctionBlockType f in typeData.FunctionBlockTypes.Values)
            {
                var type = new CdsType(f.Name, f.InternalTypeName, f.IsSystemFunction, f.LogicType) { CategoryName = f.CategoryName, TypeObjectId = f.TypeObjectId, TypeData = typeData };
                type.Signals.AddRange(f.SignalTypeDescriptors.Select(signal));
                type.CreationRules.AddRange(f.GetCreationRules());
                AddFunctionType(type);
            }
            foreach (IDisplayType d in typeData.DisplayTypes.Values) AddDisplayType(d);
            foreach (LHMINodeType t in Enum.GetValues(typeof(LHMINodeType))) AddDisplayNodeType(new CdsDisplayNodeType(t));
        }
        public void AddHardwareModuleType(CdsType type) { moduleTypes.Types.Add(type); }
        public void AddHousingType(CdsType type) { housingTypes.Types.Add(type); }

        public ICDSTypeData TypeData { get { return this; } }
        public ITypeEnumList FunctionTypeEnums { get { return functionTypes; } }
        public ITypeEnumList HwModuleTypeEnums { get { return moduleTypes; } }
        public ITypeEnumList HousingTypeEnums { get { return housingTypes; } }
        public ITypeEnumList DisplayTypeEnums { get { return this; } }
        /// <summary>The display types (the type system is their list).</summary>
        public override EnumElement[] Enums { get { return displayTypes.Select((t, i) => new EnumElement(Guid.Empty, i, t.Name)).ToArray(); } }
        public IDictionary<int, IFunctionBlockType> FunctionBlockTypes
        {
            get { return functionTypes.Types.Select((t, i) => new { t, i }).ToDictionary(x => x.i, x => (IFunctionBlockType)x.t); }
        }
        public IFunctionBlockType LookupFBTypeDescriptor(int id) { return id >= 0 && id < functionTypes.Types.Count ? functionTypes.Types[id] : null; }
        public IHardwareModuleType LookupHwModTypeDescriptor(int id) { return id >= 0 && id < moduleTypes.Types.Count ? moduleTypes.Types[id] : null; }
        public IFunctionBlockType LookupFBTypeDescriptor(Guid id) { return functionTypes.Types.FirstOrDefault(t => t.TypeObjectId == id); }
        public IHardwareModuleType LookupHwModTypeDescriptor(Guid id) { return moduleTypes.Types.FirstOrDefault(t => t.TypeObjectId == id); }
        public IHardwareModuleType LookupHwModTypeDescriptor(string name) { return moduleTypes.Types.FirstOrDefault(t => t.InternalTypeName == name); }
        public ICDSTypeDescriptor LookupHousingTypeDescriptor(string name) { return housingTypes.Types.FirstOrDefault(t => t.InternalTypeName == name); }
        readonly List<IDisplayType> displayTypes = new List<IDisplayType>();
        readonly List<IDisplayNodeType> displayNodeTypes = new List<IDisplayNodeType>();
        public void AddDisplayType(IDisplayType type) { displayTypes.Add(type); }
        public void AddDisplayNodeType(IDisplayNodeType type) { displayNodeTypes.Add(type); }
        public IDisplayType LookupDisplayTypeDescriptor(string name) { return displayTypes.FirstOrDefault(t => t.Name == name); }
        public IDisplayNodeType LookupDNodeTypeDescriptor(LHMINodeType type) { return displayNodeTypes.FirstOrDefault(t => t.Type == type); }
        /// <summary>The channel type (signal type) with the id, among the channels (signals) of the module (function) types.</summary>
        public IChannelType LookupChannelTypeDescriptor(Guid id) { return moduleTypes.Types.SelectMany(t => t.Signals).FirstOrDefault(t => t.TypeObjectId == id); }
        public ISignalType LookupSignalTypeDescriptor(Guid id) { return functionTypes.Types.Concat(moduleTypes.Types).SelectMany(t => t.Signals).FirstOrDefault(t => t.TypeObjectId == id); }
    }
}
