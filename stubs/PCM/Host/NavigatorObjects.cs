// Stand-in for the PCM host's in-memory project: navigator structure objects with their Dso, the navigator and
// the kernel (data location, frame version, tools and services by name). Filled by PCMHost and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Host
{
    public class PCMObjectTypeInfo : IPCMObjectType
    {
        public PCMObjectTypeInfo(string name, DataStructureObjectType type) { Name = name; Type = type; Description = name; }
        public string Name { get; }
        public DataStructureObjectType Type { get; }
        public string Description { get; set; }
        public PCMVerbCollection Verbs { get; } = new PCMVerbCollection();
        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso) { return Verbs; }
        public void Initialize(IPCMKernel kernel) { }
        public System.ComponentModel.PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso) { return System.ComponentModel.TypeDescriptor.GetProperties(this); }
    }

    public class NavigatorStructureObject : IPCMNavigatorStructureObject
    {
        readonly List<NavigatorStructureObject> children = new List<NavigatorStructureObject>();

        public NavigatorStructureObject(PCMKernel kernel, string caption, DataStructureObjectType type, NavigatorStructureObject parent = null)
        {
            Kernel = kernel; Caption = caption; Parent = parent;
            Dso = new DataStructureObject(type);
            Dso.SetPropertyValue("Caption", caption);
            PCMObjectType = new PCMObjectTypeInfo(type.ToString(), type);
            StructureType = parent?.StructureType ?? DataStructureType.FUNC_STRUCTURE;
            parent?.children.Add(this);
            kernel.Register(this);
        }

        public NavigatorStructureObject Parent { get; }
        public string Caption { get; set; }
        public Guid GuidValue { get { return Dso.GuidValue; } }
        public DataStructureObject Dso { get; }
        public PCMKernel Kernel { get; }
        IPCMKernel IPCMNavigatorStructureObject.Kernel { get { return Kernel; } }
        public IPCMObjectType PCMObjectType { get; set; }

        /// <summary>
        /// Makes this object an IED of the package's object type, as the host does when it creates one: the type is
        /// initialised with the kernel, set as the object's type and registered as the IED type's object type descriptor.
        /// </summary>
        public T AssignObjectType<T>(T type) where T : IPCMObjectType
        {
            type.Initialize(Kernel);
            PCMObjectType = type;
            Kernel.AddObjectTypeDescriptorInstance(type.Name, type);
            return type;
        }
        public DataStructureType StructureType { get; set; }
        public IPCMNavigatorStructureObject GetParent() { return Parent; }
        public IPCMNavigatorStructureObject GetParent(DataStructureObjectType type)
        {
            for (var p = Parent; p != null; p = p.Parent) if (p.Dso.DataStructureObjectType == type) return p;
            return null;
        }
        public IPCMNavigatorStructureObject[] GetAllNodesOnObject() { return children.ToArray(); }
        internal void RemoveChild(NavigatorStructureObject child) { children.Remove(child); }
        /// <summary>The object's attributes (e.g. the project's "DataModelVersion"), set by the run; read up the parent chain.</summary>
        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();
        public string GetAttribute(string name) { string v; return Attributes.TryGetValue(name, out v) ? v : Parent?.GetAttribute(name); }
    }

    public class NavigatorStructure : IPCMNavigatorStructure
    {
        readonly PCMKernel kernel;
        public NavigatorStructure(PCMKernel kernel, DataStructureType type) { this.kernel = kernel; StructureType = type; }
        public DataStructureType StructureType { get; }
        public IPCMNavigatorStructureObject GetObject(Guid guid) { return kernel.Objects.FirstOrDefault(o => o.GuidValue == guid); }
        public IPCMNavigatorStructureObject GetObject(DataStructureObject dso) { return GetObject(dso.GuidValue); }
        /// <summary>The topmost object of the structure (the project's root).</summary>
        public IPCMNavigatorStructureObject GetRoot()
        {
            return kernel.Objects.FirstOrDefault(o => o.Parent == null && (o.StructureType == StructureType || o.Dso.DataStructureTypeCollection.Contains(StructureType)))
                ?? kernel.Objects.FirstOrDefault(o => o.Parent == null);
        }
        /// <summary>Deletes the object and everything below it from the project.</summary>
        public void DeleteObject(IPCMNavigatorStructureObject nso)
        {
            var o = nso as NavigatorStructureObject;
            if (o == null) return;
            foreach (NavigatorStructureObject child in o.GetAllNodesOnObject()) DeleteObject(child);
            o.Parent?.RemoveChild(o);
            kernel.Objects.Remove(o);
        }
    }

    public class PCMKernel : IPCMKernel, IPCMNavigator
    {
        readonly Dictionary<string, IPCMTool> services = new Dictionary<string, IPCMTool>();
        readonly Dictionary<string, IPCMTool> tools = new Dictionary<string, IPCMTool>();
        readonly Dictionary<string, object> objectTypes = new Dictionary<string, object>();
        internal readonly List<NavigatorStructureObject> Objects = new List<NavigatorStructureObject>();

        public PCMKernel(string dataLocation) { PCMDataLocation = dataLocation; }

        public string PCMDataLocation { get; set; }
        public Version PCMFrameVersion { get; set; } = new Version(2, 12);
        public bool DebugModeEnabled { get; set; }
        public string ProductID { get; set; } = "PCM600";
        public string ProductIdentityCode { get; set; } = "PCM600";
        public Version ProductVersion { get; set; } = new Version(2, 12);
        public int ProductBuildNumber { get; set; }
        public string ProductFamilyCode { get; set; } = "PCM600";
        readonly Dictionary<string, ConnPackInfo> connPacks = new Dictionary<string, ConnPackInfo>();
        public void AddConnPackInfo(string objectTypeName, ConnPackInfo info) { connPacks[objectTypeName] = info; }
        public ConnPackInfo GetConnPackInfo(IPCMObjectType objectType) { ConnPackInfo i; return connPacks.TryGetValue(objectType.Name, out i) ? i : null; }
        public IPCMNavigator Navigator { get { return this; } }
        public DRAVEVIO.PCM.Data.ProjectDataServer ProjectDataServer { get; } = new DRAVEVIO.PCM.Data.ProjectDataServer();
        object IPCMKernel.ProjectDataServer { get { return ProjectDataServer; } }
        /// <summary>The structure the user is working in (set by the run).</summary>
        public DataStructureType ActiveStructureType { get; set; } = DataStructureType.FUNC_STRUCTURE;

        internal void Register(NavigatorStructureObject nso) { Objects.Add(nso); }
        public void AddServiceTool(string name, IPCMTool tool) { services[name] = tool; }
        public void AddToolDescriptorInstance(string name, IPCMTool tool) { tools[name] = tool; }
        public void AddObjectTypeDescriptorInstance(string name, object type) { objectTypes[name] = type; }
        public IPCMTool GetServiceTool(string name) { IPCMTool t; return services.TryGetValue(name, out t) ? t : null; }
        public IPCMTool GetToolDescriptorInstance(string name) { IPCMTool t; return tools.TryGetValue(name, out t) ? t : null; }
        public object GetObjectTypeDescriptorInstance(string name) { object t; return objectTypes.TryGetValue(name, out t) ? t : null; }

        readonly Dictionary<IPCMNavigatorStructureObject, List<IPCMTool>> running = new Dictionary<IPCMNavigatorStructureObject, List<IPCMTool>>();
        /// <summary>Opens a tool on an object (the user started it there); CloseTool ends it.</summary>
        public void OpenTool(IPCMNavigatorStructureObject nso, IPCMTool tool) { if (!running.ContainsKey(nso)) running[nso] = new List<IPCMTool>(); running[nso].Add(tool); }
        public void CloseTool(IPCMNavigatorStructureObject nso, IPCMTool tool) { if (running.ContainsKey(nso)) running[nso].Remove(tool); }
        public IPCMTool[] GetRunningTools(IPCMNavigatorStructureObject nso) { return running.ContainsKey(nso) ? running[nso].ToArray() : new IPCMTool[0]; }

        public IPCMNavigatorStructure ActiveStructure { get { return new NavigatorStructure(this, ActiveStructureType); } }
        public IPCMNavigatorStructure[] GetStructures()
        {
            return Objects.Select(o => o.StructureType).Concat(Objects.SelectMany(o => o.Dso.DataStructureTypeCollection.OfType<DataStructureType>())).Distinct().Select(t => (IPCMNavigatorStructure)new NavigatorStructure(this, t)).ToArray();
        }
        public IPCMNavigatorStructure GetStructure(DataStructureType type) { return new NavigatorStructure(this, type); }
    }
}
