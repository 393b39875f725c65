// Stand-in for the PCM host's SCL definition data classes (DRAVEVIO.PCM.PCMInterfaces.Connectivity): the access point,
// LDevice, LN, data set and FCDA definitions a package's SCL type data builds and hands to the host; plain holders.
using System.Collections.Generic;

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity
{
    public abstract class AccessPointDefinition : IAccessPointDefinition
    {
        protected AccessPointDefinition(object parent, string description, bool isRouter, bool isClock, string name)
        {
            Parent = parent; Description = description; IsRouter = isRouter; IsClock = isClock; Name = name;
        }
        public object Parent { get; }
        public string Description { get; }
        public bool IsClock { get; }
        public bool IsRouter { get; }
        public string Name { get; }
    }

    public class AccessPointServerDefinition : AccessPointDefinition, IAccessPointServerDefinition
    {
        public AccessPointServerDefinition(object parent, string description, bool isRouter, bool isClock, string name)
            : base(parent, description, isRouter, isClock, name) { }
        public List<ILDeviceDefinition> LogicalDevices { get; private set; } = new List<ILDeviceDefinition>();
        public void Assign(List<ILDeviceDefinition> logicalDevices) { LogicalDevices = logicalDevices; }
    }

    public class AccessPointClientDefinition : AccessPointDefinition, IAccessPointClientDefinition
    {
        public AccessPointClientDefinition(object parent, string description, bool isRouter, bool isClock, string name)
            : base(parent, description, isRouter, isClock, name) { }
        public List<ILNDefinition> LogicalNodes { get; private set; } = new List<ILNDefinition>();
        public void Assign(List<ILNDefinition> logicalNodes) { LogicalNodes = logicalNodes; }
    }

    public class LDeviceDefinition : ILDeviceDefinition
    {
        public LDeviceDefinition(IAccessPointDefinition accessPoint, string description, string inst, string ln0Type, List<ILNDefinition> logicalNodes)
        {
            AccessPoint = accessPoint; Description = description; Inst = inst; LN0Type = ln0Type; LogicalNodes = logicalNodes;
        }
        public IAccessPointDefinition AccessPoint { get; }
        public string Description { get; }
        public string Inst { get; }
        public string LN0Type { get; }
        public List<ILNDefinition> LogicalNodes { get; }
    }

    public class LNDefinition : ILNDefinition
    {
        public LNDefinition(string description, int instance, ILDeviceDefinition ldInst, string prefix, string typeId, IAccessPointDefinition accessPoint)
        {
            Description = description; Instance = instance; LDInst = ldInst; Prefix = prefix; TypeID = typeId; AccessPoint = accessPoint;
        }
        public List<IDataSetDefinition> DataSets { get; private set; } = new List<IDataSetDefinition>();
        public void Assign(List<IDataSetDefinition> dataSets) { DataSets = dataSets; }
        public string Description { get; }
        public int Instance { get; }
        public ILDeviceDefinition LDInst { get; }
        public string Prefix { get; }
        public IAccessPointDefinition AccessPoint { get; }
        public string TypeID { get; }
    }

    public class DataSetDefinition : IDataSetDefinition
    {
        public DataSetDefinition(string name, string description, List<IFCDAEntryDefinition> fcdaEntries, ILNDefinition ln)
        {
            Name = name; Description = description; FCDAEntries = fcdaEntries; LN = ln;
        }
        public string Description { get; }
        public List<IFCDAEntryDefinition> FCDAEntries { get; }
        public ILNDefinition LN { get; }
        public string Name { get; }
    }

    public class FCDAEntryDefinition : IFCDAEntryDefinition
    {
        public FCDAEntryDefinition(string daName, string doName, IDataSetDefinition dataSet, string fc, int ix, ILNDefinition lnDefinition)
        {
            DAName = daName; DOName = doName; DataSet = dataSet; FC = fc; Ix = ix; LNDefinition = lnDefinition;
        }
        public string DAName { get; }
        public string DOName { get; }
        public IDataSetDefinition DataSet { get; }
        public string FC { get; }
        public int Ix { get; }
        public ILNDefinition LNDefinition { get; }
    }
}
