/*
 * Holds the per-instance state of the RIO type-data dispatcher: an XML document and its location,
 * lookup tables keyed by name, integer or Guid, numbering lists, signal name and description
 * mappings, and version and flag values. Every field is private or protected and is shared by all
 * parts of the partial class. Only the localization resource manager is static, so it is shared
 * across instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using System.Xml;
using System.Reflection;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.CDS;
using System.Resources;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public partial class CDSTypeDataDispatcherRIO : ProgressReportingDispatcher, IPCMCDSTypeData
    {
        /// <summary>
        /// Created empty with each instance, so it is never null, even before any XML is loaded.
        /// </summary>
        private XmlDocument xDoc = new XmlDocument();
        private string _xDocLoc = "";
        Dictionary<string, IFunctionBlockType> _hwModuleFunctionTypes = new Dictionary<string, IFunctionBlockType>();
        Dictionary<string, Guid> tempGuidDic = new Dictionary<string, Guid>();
        Dictionary<int, string> hwModuleTypeDic = new Dictionary<int, string>();
        Dictionary<Guid, Guid> hwModuleTypeDic1 = new Dictionary<Guid, Guid>();
        Dictionary<string, Guid> lnHWModuleMapping = new Dictionary<string, Guid>();
        List<Dictionary<string, string>> structureNumbering = new List<Dictionary<string, string>>();
        List<Dictionary<string, string>> funcStructureNumbering = new List<Dictionary<string, string>>();
        Dictionary<string, string> detailedSignalNameMappings = new Dictionary<string, string>();
        Dictionary<string, string> detailedSignalDescMappings = new Dictionary<string, string>();
        List<string> missingFBDescs = new List<string>(); // Consists of the name of Functions without description.
        private IPCMNavigatorStructureObject iedNso = null;
        Dictionary<Guid, Guid> mappings = new Dictionary<Guid, Guid>();
        /// <summary>
        /// Protected, so derived dispatchers can reach it; the untyped Hashtable stores object keys
        /// and values, so readers must cast what they take out.
        /// </summary>
        protected Hashtable _udnTypes = new Hashtable();
        private string _fnBitMapFile = "";
        private Guid _udnNameRef = Guid.Empty;

        private int _gridVisibility = 0;
        private int signalTypeCounter = 0;
        private string iedName = "";
        private string _connpackVersion = "";
        private int _connPackMajVersion = 0;
        /// <summary>
        /// Null until assigned, unlike the revision below, which starts at 1.0.
        /// </summary>
        private Version _kernelVersion = null;
        private Version _connPackRevision = new Version(1, 0);
        private bool udnSwapper = false;
        /// <summary>
        /// Both capability flags start out true.
        /// </summary>
        private bool _IFunctionBlockType_v2 = true;
        private bool _ISignalType_v4 = true;

        /// <summary>
        /// Static, so one manager serves every dispatcher instance. It looks up the named resources
        /// in the assembly that contains this class. The name must match an embedded resource
        /// there, or the first lookup throws MissingManifestResourceException.
        /// </summary>
        private static System.Resources.ResourceManager localizationResourceManager = new System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.CDSDispatcher.Dyn_CSDDispatcher", System.Reflection.Assembly.GetExecutingAssembly());

    }
}
