// Stand-in for the host's "SCLDataServer" service: the GOOSE receive model of each IED (sending IED → logical device →
// logical node → data object → data attribute, each attribute connectable to the IED's CDS objects), built from the
// ExtRef inputs of the IED in the SCL file the run loads for it. The loaded SCL is the IED's SCL: exported to a file as
// it is, and an imported file becomes the IED's SCL (and its GOOSE receive model).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces;

namespace DRAVEVIO.PCM.Host
{
    public class SCLDataServer : IPCMSCLDataServer, IPCMSCLDSExportImport
    {
        readonly Dictionary<Guid, List<IGooseReceiveIED>> received = new Dictionary<Guid, List<IGooseReceiveIED>>();
        readonly Dictionary<Guid, XDocument> scl = new Dictionary<Guid, XDocument>();

        /// <summary>The IED's SCL as last loaded or imported (null if none).</summary>
        public XDocument GetSCL(IPCMNavigatorStructureObject ied) { XDocument d; return scl.TryGetValue(ied.GuidValue, out d) ? d : null; }

        public void ExportSCL(IPCMNavigatorStructureObject nso, string fileName, DRAVEVIO.PCM.SCLHandlerCommon.SCLExportOptions options)
        {
            scl[nso.GuidValue].Save(fileName);
        }

        public void ImportSCL(IPCMNavigatorStructureObject nso, string fileName, DRAVEVIO.PCM.SCLHandlerCommon.SCLImportOptions options)
        {
            Load(nso, fileName, nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString());
        }

        public string Caption { get { return "SCLDataServer"; } }
        public string Name { get { return Caption; } }
        public PCMToolType Type { get { return PCMToolType.Service; } }

        /// <summary>How often the data of each IED object was stored.</summary>
        public Dictionary<Guid, int> StoreCount { get; } = new Dictionary<Guid, int>();

        /// <summary>The IED's GOOSE receive model from the ExtRefs (of other IEDs) under the IED of that name in the SCL file.</summary>
        public void Load(IPCMNavigatorStructureObject ied, string sclFile, string iedName)
        {
            scl[ied.GuidValue] = XDocument.Load(sclFile);
            var extRefs = scl[ied.GuidValue].Descendants().Where(e => e.Name.LocalName == "IED" && (string)e.Attribute("name") == iedName)
                .Descendants().Where(e => e.Name.LocalName == "ExtRef" && (string)e.Attribute("iedName") != iedName);
            received[ied.GuidValue] = extRefs.GroupBy(e => (string)e.Attribute("iedName")).Select(i => (IGooseReceiveIED)new ReceiveIED
            {
                IEDName = i.Key,
                LogicalDevices = i.GroupBy(e => (string)e.Attribute("ldInst")).Select(ld => (IGooseReceiveLogicalDevice)new ReceiveLD
                {
                    LDInst = ld.Key,
                    LogicalNodes = ld.GroupBy(e => (string)e.Attribute("prefix") + (string)e.Attribute("lnClass") + (string)e.Attribute("lnInst")).Select(ln => (IGooseReceiveLogicalNode)new ReceiveLN
                    {
                        LNName = ln.Key,
                        DataObjects = ln.GroupBy(e => (string)e.Attribute("doName")).Select(d => (IGooseReceiveDataObject)new ReceiveDO
                        {
                            DOIName = d.Key,
                            DataAttributes = d.GroupBy(e => (string)e.Attribute("daName")).Select(a => (IGooseReceiveDataAttribute)new ReceiveDA
                            {
                                Name = a.Key,
                                ExtRefs = a.Select(e => (IGooseReceiveExtRef)new ReceiveExtRef((string)e.Attribute("intAddr"))).ToArray()
                            }).ToArray()
                        }).ToArray()
                    }).ToArray()
                }).ToArray()
            }).ToList();
        }

        public List<IGooseReceiveIED> GetGooseReceiveIEDs(DataStructureObject dso, IApplication application)
        {
            List<IGooseReceiveIED> ieds;
            return received.TryGetValue(dso.GuidValue, out ieds) ? ieds : new List<IGooseReceiveIED>();
        }

        public void Store(IPCMNavigatorStructureObject nso)
        {
            int n; StoreCount.TryGetValue(nso.GuidValue, out n); StoreCount[nso.GuidValue] = n + 1;
        }

        class ReceiveIED : IGooseReceiveIED { public string IEDName { get; set; } public IGooseReceiveLogicalDevice[] LogicalDevices { get; set; } }
        class ReceiveLD : IGooseReceiveLogicalDevice { public string LDInst { get; set; } public IGooseReceiveLogicalNode[] LogicalNodes { get; set; } }
        class ReceiveLN : IGooseReceiveLogicalNode { public string LNName { get; set; } public IGooseReceiveDataObject[] DataObjects { get; set; } }
        class ReceiveDO : IGooseReceiveDataObject { public string DOIName { get; set; } public IGooseReceiveDataAttribute[] DataAttributes { get; set; } }
        class ReceiveDA : CdsConnectable, IGooseReceiveDataAttribute
        {
            public string DAIName { get { return Name; } }
            public IGooseReceiveExtRef[] ExtRefs { get; set; }
        }
        class ReceiveExtRef : IGooseReceiveExtRef
        {
            public ReceiveExtRef(string internalAddress) { InternalAddress = internalAddress; }
            public string InternalAddress { get; }
        }
    }
}
