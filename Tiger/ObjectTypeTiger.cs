/*
 * Serves the host as the object type of a Tiger IED and as broker for its per-IED services: most
 * members build a new dispatcher, type-data or wizard object on each call, and only a few keep
 * state. The descriptor is located by reflection when an instance is created, parameter caches
 * live per IED guid until ReleaseTypedataReferences removes them, one list of SCL temporary
 * folders is handed by reference to every SCLTypeData, and a static resource manager is shared by
 * all instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ACT;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WizardTiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Caching;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SMTCapability;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Tools.LCT;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using ParameterDispatcher.ParameterReader.ParameterCache;
using ParameterDispatcher.ParameterReader.ParameterFactory;
using ParameterDispatcher.ParameterReader.Typedata;
using Utilities = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    /// <summary>
    /// The object type the host creates for a Tiger IED: the IED type of the package's property descriptor, the
    /// parameter cache of each IED, the package's resources and the Tiger dispatchers the host asks for.
    /// </summary>
    public class ObjectTypeTiger : IPCMObjectType, IPropertyDescriptorBroker, IParameterCacheBroker, IResourceManagerProvider,
        IPCMPaDSMemoryHandling, IPCMCDSTypeDataBroker, ISCLDispatcherBroker, ISCLTypeDataBroker, IPCMSMTCapabilityBroker,
        ISCLCapabilityTypeDataBroker, IPCMParameterDispatcherBrokerWithIedNso, IPCMParameterTypeDataBroker,
        IPCMSettingGroupTypeData, IPCMConfigurationWizardBroker, ILCTDispatcherBroker, IPCMACTDispatcherBroker
    {
        /// <summary>
        /// Static, so all instances share it; Description and the ACT error message take their
        /// strings from the assembly's embedded resources under this base name.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.Dyn_ObjectTypeTiger", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Field initializers run before any constructor body, so without a loadable
        /// [PropertyDescriptor] class creating this object fails, as First throws when nothing
        /// matches.
        /// </summary>
        private readonly IPropertyDescriptor _descriptor = FindDescriptor();
        private readonly Dictionary<Guid, IParameterCache> parameterCaches = new Dictionary<Guid, IParameterCache>();
        /// <summary>
        /// Passed by ref into every SCLTypeData constructor, so all of them work on this one list,
        /// or on any list they assign back.
        /// </summary>
        private List<string> l_SclDispTempFolders = new List<string>();
        private readonly IPCMSettingGroupTypeData settingGroupTypeData = new SettingGroupTypeData();

        /// <summary>
        /// The package's descriptor: the class marked [PropertyDescriptor]. The assembly also holds WPF types that
        /// do not load everywhere, so the types that did load are searched.
        /// </summary>
        private static IPropertyDescriptor FindDescriptor()
        {
            Type[] types;
            // GetTypes throws when some types cannot load; the exception's Types array still holds
            // the loaded types and null for the others, hence the null check below.
            try { types = typeof(ObjectTypeTiger).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types; }
            // IsDefined with false ignores inherited attributes, so only the marked class itself
            // qualifies; Activator.CreateInstance needs its public parameterless constructor.
            return (IPropertyDescriptor)Activator.CreateInstance(types.First(t => t != null && t.IsDefined(typeof(PropertyDescriptorAttribute), false)));
        }

        public string Name { get { return _descriptor.IedTypeName; } }
        public DataStructureObjectType Type { get { return DataStructureObjectType.IED; } }
        public string Description { get { return resourceManager.GetString("description"); } }
        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso) { return new PCMVerbCollection(); }
        public void Initialize(IPCMKernel kernel) { }
        /// <summary>
        /// Returns this object's own properties, such as OrderCode and Caption, whatever nso is
        /// passed.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso) { return TypeDescriptor.GetProperties(this); }

        /// <summary>Written by the ANSI catalog number wizards together with the IED's properties of the same name.</summary>
        public string OrderCode { get; set; }
        public string ProductTypeCode { get; set; }
        public string Caption { get; set; }

        public IPropertyDescriptor GetDescriptor() { return _descriptor; }

        public IParameterCache GetParameterCache(IPCMNavigatorStructureObject iedNso)
        {
            IParameterCache cache;
            // The first call for an IED guid creates and stores a ParameterCache; later calls with
            // that guid get the same instance until it is released.
            if (!parameterCaches.TryGetValue(iedNso.GuidValue, out cache))
                parameterCaches[iedNso.GuidValue] = cache = new ParameterCache(iedNso);
            return cache;
        }

        public void ReleaseTypedataReferences(IPCMNavigatorStructureObject nso)
        {
            // Any object under the IED may be passed, as its parent IED's guid selects the cache;
            // Remove does nothing when none was created.
            parameterCaches.Remove(Utilities.GetParentNso(nso, DataStructureObjectType.IED).GuidValue);
        }

        /// <summary>The ad.resources of the IED's application design in its language and standard; null when there is none.</summary>
        public ResourceManager GetApplicationDesignResources(IPCMNavigatorStructureObject iedNso)
        {
            // Example: an AD file in folder D, language L and standard S give D\Language
            // Support\L\S as the folder that must hold ad.resources.
            string folder = Path.Combine(Path.GetDirectoryName(Utilities.GetADFilePath(iedNso)), "Language Support", Utilities.GetLanguage(iedNso), Utilities.GetStandard(iedNso));
            // Checking for the file first lets callers get null instead of a manager with no file
            // behind it.
            return File.Exists(Path.Combine(folder, "ad.resources")) ? ResourceManager.CreateFileBasedResourceManager("ad", folder, null) : null;
        }

        public ResourceManager TigerObjectResources { get { return resourceManager; } }

        public IPCMCDSTypeData GetCDSTypeData(IPCMNavigatorStructureObject nso) { return new CDSTypeDataDispatcher_v3(); }

        public ISCLDispatcher GetDispatcher() { return new SCLDispatcher(); }

        public ISCLTypeData GetSCLTypeData(IPCMNavigatorStructureObject nso)
        {
            // Each call builds its own DesignDocument, so the AD file is loaded at most once per
            // SCLTypeData, not once per IED.
            return new SCLTypeData(nso, ref l_SclDispTempFolders, new DesignDocument(nso));
        }

        /// <summary>The IED's type data document: its application design, loaded once.</summary>
        private class DesignDocument : ITypeDataDocCache
        {
            private readonly IPCMNavigatorStructureObject nso;
            private XmlDocument document;
            public DesignDocument(IPCMNavigatorStructureObject nso) { this.nso = nso; }
            public XmlDocument Fetch()
            {
                // Loaded on the first Fetch; later calls return the same XmlDocument.
                if (document == null)
                {
                    document = new XmlDocument();
                    document.Load(Utilities.GetADFilePath(nso));
                }
                return document;
            }
        }

        public IPCMSMTCapability PCMCapability() { return new SMTCapabilityTiger(); }

        public ISCLCapabilityTypeData GetSCLCapabiltyTypeData(IPCMNavigatorStructureObject nso) { return new SCLCapability_v3(nso); }

        /// <summary>
        /// global:: starts lookup at the root namespace ParameterDispatcher, so its
        /// ParameterDispatcher class is the one created.
        /// </summary>
        public IPCMParameterDispatcher GetParameterDispatcher(IPCMNavigatorStructureObject nso) { return new global::ParameterDispatcher.ParameterDispatcher(nso); }

        public IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso) { return PcmFactory.CreateParameterTypeData(nso); }

        public IParameterMenu GetMenu(IPCMNavigatorStructureObject nso) { return PcmFactory.CreateParameterMenu(nso); }

        public IPCMSettingGroupControlTypeDescriptor GetSettingGroupControlTypeDescriptor(IPCMNavigatorStructureObject nso)
        {
            // Both setting-group members delegate to the one SettingGroupTypeData created with
            // this object.
            return settingGroupTypeData.GetSettingGroupControlTypeDescriptor(nso);
        }

        public bool HasFunctionSpecificSettingGroup { get { return settingGroupTypeData.HasFunctionSpecificSettingGroup; } }

        public IPCMConfigurationWizard GetConfigurationWizard() { return new ConfigWizardTiger(); }

        /// <summary>The Tiger wizard generates the configuration itself; the package has no import of a wizard's file.</summary>
        public void ImportConfigurationFromWizard(IPCMNavigatorStructureObject nso, string fileName)
        {
            throw new NotSupportedException();
        }

        public ILCTDispatcher GetLCTDispatcher() { return new LCTDispatcherBroker().GetLCTDispatcher(); }

        /// <summary>None where the package has no application configuration (IsACTAvailable: PCM frame below 2.8, order code version XA, XB, XC).</summary>
        public IPCMACTDispatcher GetPCMACTDispatcher(IPCMNavigatorStructureObject nso)
        {
            // When ACT is unavailable an error message is posted and null returned, so callers
            // must check for null.
            if (!Utilities.IsACTAvailable(nso))
            {
                new PCMToolMessage(resourceManager.GetString("ActNotSupported"), Category.Error);
                return null;
            }
            return new ACTDispatcher_V2(nso);
        }
    }
}
