// Stand-in for the Tiger IED object type (absent from the packages) and for the host's project of a Tiger IED: the
// object type hands out the IED's property descriptor, parameter cache and localization resources as the package
// code casts it; the project has the IED, a function group object and a function object per commonSA function of
// the IED's SCL file, and that file installed where the package looks for the IED's output SCL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using ParameterDispatcher.ParameterReader.ParameterCache;

namespace PCMHost
{
    public class TigerIedObjectType : PCMObjectTypeInfo, IPropertyDescriptorBroker, IParameterCacheBroker, IResourceManagerProvider, IPCMPaDSMemoryHandling
    {
        readonly Dictionary<IPCMNavigatorStructureObject, IParameterCache> caches = new Dictionary<IPCMNavigatorStructureObject, IParameterCache>();

        public TigerIedObjectType() : base("REF615R", DataStructureObjectType.IED) { }

        public IPropertyDescriptor GetDescriptor() { return new PropertyDescriptorsREF615RA(); }

        public IParameterCache GetParameterCache(IPCMNavigatorStructureObject iedNso)
        {
            IParameterCache cache;
            if (!caches.TryGetValue(iedNso, out cache)) caches[iedNso] = cache = new ParameterCache(iedNso);
            return cache;
        }

        public void ReleaseTypedataReferences(IPCMNavigatorStructureObject nso) { caches.Remove(nso); }

        /// <summary>No localization resources are installed: texts show their ids.</summary>
        public ResourceManager GetApplicationDesignResources(IPCMNavigatorStructureObject iedNso) { return null; }
        public ResourceManager TigerObjectResources { get { return null; } }
    }

    public static class TigerProject
    {
        static readonly XNamespace CommonSA = "commonSA.dravevio.com";

        public static NavigatorStructureObject NewIed(string sclFile, string orderCode)
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData", Guid.NewGuid().ToString("N")));
            var bay = new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.Bay);
            var ied = new NavigatorStructureObject(kernel, "TIGER1", DataStructureObjectType.IED, bay) { PCMObjectType = new TigerIedObjectType() };
            ied.Dso.SetPropertyValue("IEDType", "REF615R");
            ied.Dso.SetPropertyValue("OrderCode", orderCode);
            ied.Dso.SetPropertyValue("IP", "127.0.0.1");
            ied.Dso.SetPropertyValue("guidPairs", "");
            var objects = XDocument.Load(sclFile).Descendants(CommonSA + "Object").ToList();
            foreach (var function in objects.Where(o => (string)o.Attribute("type") == "Function"))
            {
                var node = function.Element(CommonSA + "Node");
                string group = objects.Where(o => (string)o.Attribute("type") == "FunctionGroup" && (string)o.Element(CommonSA + "Name") == (string)function.Element(CommonSA + "Name"))
                    .Select(o => (string)o.Element(CommonSA + "Node").Attribute("name")).First();
                var groupNso = ied.GetAllNodesOnObject().FirstOrDefault(o => o.Caption == group) as NavigatorStructureObject
                    ?? new NavigatorStructureObject(kernel, group, DataStructureObjectType.FUNCTION_GROUP, ied);
                var functionNso = new NavigatorStructureObject(kernel, (string)node.Attribute("name"), DataStructureObjectType.AG, groupNso);
                functionNso.Dso.SetPropertyValue("FunctionID", ((string)node.Attribute("guid")).ToLowerInvariant());
            }
            string outputScl = new ConfigurationFileManager(ied).GetConfigurationFilePath(ConfigurationFile.OutputSCL);
            Directory.CreateDirectory(Path.GetDirectoryName(outputScl));
            File.Copy(sclFile, outputScl, true);
            return ied;
        }

        public static IEnumerable<IPCMNavigatorStructureObject> Functions(IPCMNavigatorStructureObject ied)
        {
            return ied.GetAllNodesOnObject().SelectMany(g => g.GetAllNodesOnObject());
        }
    }
}
