// Stand-in for the object type the host creates for a Tiger IED: its name and structure type, the property
// descriptor of the IED type (given by the run, e.g. the package's PropertyDescriptorsREF615RA), the parameter cache
// of each IED (released on request), no localization resources (texts show their ids), and the package's
// dispatchers as the host asks the object type for them (CDS type data, SCL dispatcher and type data over the IED's application design, SMT and SCL capability). Its assembly is installed
// in the Tiger package folder. The order code, product type code and caption the wizards write to it are kept.
using System.Collections.Generic;
using System.Xml;
using System.Resources;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Caching;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SMTCapability;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using ParameterDispatcher.ParameterReader.ParameterCache;

namespace DRAVEVIO.PCM.Host
{
    public class TigerObjectType : IPCMObjectType, IPropertyDescriptorBroker, IParameterCacheBroker, IResourceManagerProvider, IPCMPaDSMemoryHandling,
        IPCMSMTCapabilityBroker, ISCLCapabilityTypeDataBroker, IPCMCDSTypeDataBroker,
        ISCLDispatcherBroker, ISCLTypeDataBroker
    {
        readonly IPropertyDescriptor descriptor;
        readonly Dictionary<IPCMNavigatorStructureObject, IParameterCache> caches = new Dictionary<IPCMNavigatorStructureObject, IParameterCache>();

        public TigerObjectType(string name, IPropertyDescriptor descriptor)
        {
            Name = name; Description = name; this.descriptor = descriptor;
        }

        public string Name { get; }
        public DataStructureObjectType Type { get { return DataStructureObjectType.IED; } }
        public string Description { get; }
        public PCMVerbCollection Verbs { get; } = new PCMVerbCollection();
        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso) { return Verbs; }
        public void Initialize(IPCMKernel kernel) { }
        public System.ComponentModel.PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso) { return System.ComponentModel.TypeDescriptor.GetProperties(this); }
        public string OrderCode { get; set; }
        public string ProductTypeCode { get; set; }
        public string Caption { get; set; }
        public IPropertyDescriptor GetDescriptor() { return descriptor; }

        public IParameterCache GetParameterCache(IPCMNavigatorStructureObject iedNso)
        {
            IParameterCache cache;
            if (!caches.TryGetValue(iedNso, out cache)) caches[iedNso] = cache = new ParameterCache(iedNso);
            return cache;
        }

        public void ReleaseTypedataReferences(IPCMNavigatorStructureObject nso) { caches.Remove(nso); }

        public ResourceManager GetApplicationDesignResources(IPCMNavigatorStructureObject iedNso) { return null; }
        public ResourceManager TigerObjectResources { get { return null; } }

        public IPCMCDSTypeData GetCDSTypeData(IPCMNavigatorStructureObject nso) { return new CDSTypeDataDispatcher_v3(); }
        public ISCLDispatcher GetDispatcher() { return new SCLDispatcher(); }

        /// <summary>Temp folders the SCL type data creates (the object type deletes them when the project closes).</summary>
        public List<string> SclTempFolders = new List<string>();

        public ISCLTypeData GetSCLTypeData(IPCMNavigatorStructureObject nso)
        {
            return new SCLTypeData(nso, ref SclTempFolders, new DesignDocument(nso));
        }

        /// <summary>The IED's type data document: its application design, loaded once.</summary>
        class DesignDocument : ITypeDataDocCache
        {
            readonly IPCMNavigatorStructureObject nso;
            XmlDocument document;
            public DesignDocument(IPCMNavigatorStructureObject nso) { this.nso = nso; }
            public XmlDocument Fetch()
            {
                if (document == null)
                {
                    document = new XmlDocument();
                    document.Load(ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetADFilePath(nso));
                }
                return document;
            }
        }

        public IPCMSMTCapability PCMCapability() { return new SMTCapabilityTiger(); }
        public ISCLCapabilityTypeData GetSCLCapabiltyTypeData(IPCMNavigatorStructureObject nso) { return new SCLCapability_v3(nso); }
    }
}
