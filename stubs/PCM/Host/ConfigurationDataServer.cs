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

namespace DRAVEVIO.PCM.Host
{
    public class ConfigurationDataServer : IPCMConfigurationDataServer
    {
        readonly Dictionary<Guid, CdsIED> ieds = new Dictionary<Guid, CdsIED>();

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
        public IFunctionBlock[] GetFunctions(IApplication application)
        {
            return application.Tasks.SelectMany(t => t.POUs).SelectMany(p => p.FunctionBlocks).ToArray();
        }

        public CdsApplication AddApplication(string name) { var a = new CdsApplication { Name = name }; ApplicationList.Add(a); return a; }
        public CdsHardwareModule AddHardwareModule(string name, string slot, CdsType type)
        {
            if (HousingObject == null) HousingObject = new CdsHousing { Name = "Housing" };
            var m = new CdsHardwareModule(type) { Name = name, SlotIdentifier = slot };
            HousingObject.Modules.Add(m);
            return m;
        }
    }

    public class CdsApplication : CdsObject, IApplication
    {
        public List<CdsTask> TaskList { get; } = new List<CdsTask>();
        public ITask[] Tasks { get { return TaskList.ToArray(); } }
        public CdsTask AddTask(string name) { var t = new CdsTask { Name = name }; TaskList.Add(t); return t; }
    }

    public class CdsTask : CdsObject, ITask
    {
        public List<CdsPOU> POUList { get; } = new List<CdsPOU>();
        public IProgramOrganizationalUnit[] POUs { get { return POUList.ToArray(); } }
        public CdsPOU AddPOU(string name) { var p = new CdsPOU { Name = name }; POUList.Add(p); return p; }
    }

    public class CdsPOU : CdsObject, IProgramOrganizationalUnit
    {
        public List<CdsFunctionBlock> FunctionBlockList { get; } = new List<CdsFunctionBlock>();
        public IFunctionBlock[] FunctionBlocks { get { return FunctionBlockList.ToArray(); } }
        public CdsFunctionBlock AddFunctionBlock(string name, CdsType type) { var f = new CdsFunctionBlock(type) { Name = name }; FunctionBlockList.Add(f); return f; }
    }

    public class CdsFunctionBlock : CdsObject, IFunctionBlock
    {
        readonly CdsType type;
        public CdsFunctionBlock(CdsType type) { this.type = type; }
        public IFunctionBlockType GetTypeDescriptor() { return type; }
    }

    public class CdsHousing : CdsObject, IHousing
    {
        public List<CdsHardwareModule> Modules { get; } = new List<CdsHardwareModule>();
        public IHardwareModule[] HardwareModules { get { return Modules.ToArray(); } }
    }

    public class CdsHardwareModule : CdsObject, IHardwareModule
    {
        readonly CdsType type;
        public CdsHardwareModule(CdsType type) { this.type = type; }
        public string SlotIdentifier { get; set; }
        public IHardwareModuleType GetTypeDescriptor() { return type; }
    }

    /// <summary>A type descriptor of the model (function block, hardware module, signal or channel type).</summary>
    public class CdsType : IFunctionBlockType, IHardwareModuleType, ISignalType, IChannelType
    {
        public CdsType(string name, string internalTypeName, bool isSystemFunction = false, LogicType logicType = LogicType.Application)
        {
            Name = name; InternalTypeName = internalTypeName; IsSystemFunction = isSystemFunction; LogicType = logicType;
        }
        public string Name { get; }
        public string InternalTypeName { get; }
        public bool IsSystemFunction { get; }
        public LogicType LogicType { get; }
    }
}
