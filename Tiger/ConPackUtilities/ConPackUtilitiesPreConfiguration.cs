using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Configuration generation, ported from ConPackUtilitiesRIO (PopulateCDSWithPreConfiguration,
    /// ReadConfigurationFromtACTToCDS, GetDeviceBlockNamesFromtACTPrivate) as far as the Tiger wizards and designs need
    /// it: the device file of the IED is the design file with the logical nodes of the chosen functions (in the IED's
    /// imported-CID folder of the project); the housing, display and hardware modules, the function blocks and the
    /// tACT connections of the design go into the configuration data, the design's single-line diagram into the
    /// display, and the configuration data is stored.
    /// </summary>
    public partial class ConPackUtilities
    {
        public static OrderNumber OrderNumber;

        public static partial class DataTypeTemplates
        {
            /// <summary>Reads the templates of the file; lookups read the IED's AD file anew, so nothing is kept.</summary>
            public static void Load(string fileLocation, IPCMNavigatorStructureObject nso, bool reload)
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(fileLocation);
            }
        }

        /// <summary>The names of the CALL blocks of the tACT LOGIC section; empty when there is none.</summary>
        public List<string> GetDeviceBlockNamesFromtACTPrivate(string fileName)
        {
            List<string> blockNames = new List<string>();
            XmlNodeList logicNodeList = null;

            foreach (XmlNode privateNode in XMLHandler.GetXPathNodes(fileName, "//Private[@type = 'tACT']/*"))
            {
                if (String.Compare(privateNode.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) == 0)
                    logicNodeList = privateNode.ChildNodes;
            }
            if (logicNodeList != null)
            {
                foreach (XmlNode logicNode in logicNodeList)
                {
                    if (String.Compare(logicNode.LocalName, "CALL", StringComparison.InvariantCultureIgnoreCase) == 0)
                        blockNames.Add(logicNode.Attributes["Name"].Value);
                }
            }
            return blockNames;
        }

        public bool PopulateToolsWithPreConfiguration(IPCMNavigatorStructureObject nso, List<string> blockNames, string housingName,
            string fileLocation, string actLayoutFilePath, List<string> additionalSLDFiles, SynchronizationContext uiThreadContext, bool isEmptyConf)
        {
            List<string> blockTypesUsed = new List<string>();
            bool displayRead = false;
            foreach (string blockItem in blockNames)
            {
                if (!blockTypesUsed.Contains(blockItem))
                    blockTypesUsed.Add(blockItem);
            }

            try
            {
                string adFilePath = null;
                if (fileLocation != null)
                {
                    adFilePath = fileLocation.Substring(0, fileLocation.Length - 4) + "_temp.xml";
                    if (File.Exists(adFilePath)) File.Delete(adFilePath);
                    File.Copy(fileLocation, adFilePath);
                }
                string adFileLocation = adFilePath ?? GetADFilePath(nso);

                string deviceFileLocation = Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID", nso.PCMObjectType.Name,
                    nso.GuidValue + "_" + Path.GetFileNameWithoutExtension(fileLocation ?? adFileLocation) + "_device.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(deviceFileLocation));
                PruneADFile(adFileLocation, blockTypesUsed, deviceFileLocation);
                SetDeviceFilePath(nso, deviceFileLocation);

                //Create HW modules, function blocks and the connections of the design between them
                IIED hwMods = CreateHWModules(nso, blockTypesUsed, housingName, "Large");
                IApplication fncsApp = CreateFunctions(nso, blockTypesUsed, housingName, null, adFileLocation);
                CreateConnectionsWithTACT(GetACTLinksFromtACTPrivate(adFileLocation),
                    fncsApp.Tasks.SelectMany(t => t.POUs).SelectMany(p => p.FunctionBlocks).ToDictionary(fb => fb.Name),
                    hwMods.Housing.HardwareModules.ToDictionary(hw => hw.ModuleIdentifier));
                displayRead = isEmptyConf || ReadSldPreConfiguration(nso, additionalSLDFiles);

                try
                {
                    if (adFilePath != null && File.Exists(adFilePath)) File.Delete(adFilePath);
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(String.Format("PopulateCDSWithPreConfiguration : {0}", ex.Message), Category.Failure);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Populating CDS in ConPackUtilities failed. " + ex.Message, Category.Failure);
                return false;
            }
            return displayRead && StoreCDS(nso);
        }

        /// <summary>
        /// The single-line diagram of the IED's device file, with the bays of the additional SLD files added to its
        /// substation, read into the IED's LHMI display.
        /// </summary>
        public bool ReadSldPreConfiguration(IPCMNavigatorStructureObject nso, List<string> additionalSldFiles)
        {
            string deviceFile = GetDeviceFilePath(nso);
            if (additionalSldFiles != null && additionalSldFiles.Count > 0)
            {
                XmlDocument device = new XmlDocument();
                device.Load(deviceFile);
                XmlNode substation = XMLHandler.GetXPathNodes(device, "/SCL/Substation")[0];
                foreach (string sldFile in additionalSldFiles)
                {
                    XmlDocument sld = new XmlDocument();
                    sld.Load(sldFile);
                    foreach (XmlNode level in XMLHandler.GetXPathNodes(sld, "/SCL/Substation/*"))
                        substation.AppendChild(device.ImportNode(level, true));
                }
                device.Save(deviceFile);
            }
            IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
            IIED ied = cds.GetRootIEDObject(nso);
            return ReadDisplayConfigurationFromFile(nso, ied.LHMIDisplay, ied, deviceFile);
        }

        /// <summary>
        /// As RIO's: the housing of the given name, the display and the hardware modules named in the list, from the
        /// IED's type data; an IED that has a housing keeps it unless a configuration read/write is going on.
        /// </summary>
        public IIED CreateHWModules(IPCMNavigatorStructureObject nso, List<string> hwModuleNames, string housingName, string displayTypeName)
        {
            IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
            IIED iedObject = cds.GetRootIEDObject(nso);
            ICDSTypeSystem typeSystem = cds.GetCDSTypeSystem(nso);
            if (!IsCRWOngoing(nso) && iedObject.Housing != null)
                return iedObject;
            if (iedObject.Housing != null)
                iedObject.RemoveHousing(iedObject.Housing);

            foreach (EnumElement item in typeSystem.TypeData.HousingTypeEnums.Enums)
            {
                ICDSTypeDescriptor housingType = typeSystem.LookupHousingTypeDescriptor(item.Value);
                if (housingType != null && string.Compare(housingType.Name, housingName, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    iedObject.CreateHousing(housingType);
                    break;
                }
            }
            if (iedObject.Housing == null)
                throw new Exception("Could not find the wanted housing for selected IEDs typedata. " + housingName);

            foreach (EnumElement item in typeSystem.TypeData.DisplayTypeEnums.Enums)
            {
                IDisplayType displayType = typeSystem.LookupDisplayTypeDescriptor(item.Value);
                if (iedObject.LHMIDisplay == null && displayType != null && string.Compare(displayType.Name, displayTypeName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    iedObject.CreateDisplay(displayType);
            }

            foreach (EnumElement item in typeSystem.TypeData.HwModuleTypeEnums.Enums)
            {
                IHardwareModuleType hwmod = typeSystem.LookupHwModTypeDescriptor(item.Id);
                if (hwmod != null && hwModuleNames.Contains(hwmod.InternalTypeName))
                {
                    IHardwareModule module = iedObject.Housing.CreateHardwareModule(hwmod);
                    module.SlotIdentifier = GetFbInstNo(hwmod.InternalTypeName);
                    module.ModuleIdentifier = hwmod.InternalTypeName;
                    module.Name = hwmod.Name;
                }
            }
            return iedObject;
        }

        /// <summary>
        /// As RIO's: the application of the IED (the target one, else a new one of the given name in place of the IED's
        /// applications) with a task and a
        /// program unit per cycle time, and a function block per block name that names a function block type of the IED
        /// (its internal name, or the type and its instance as the tACT logic calls it: "OR.1"), named by the block name,
        /// with the execution order of its CALL in the file.
        /// </summary>
        public IApplication CreateFunctions(IPCMNavigatorStructureObject nso, List<string> blockNames, string appName, IApplication targetApp, string applFileLocation)
        {
            IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
            ICDSTypeSystem typeSystem = cds.GetCDSTypeSystem(nso);
            IApplication application = targetApp;
            if (application == null)
            {
                // As RIO's CreateNewApplication: a new application replaces those the IED has.
                IIED ied = cds.GetRootIEDObject(nso);
                foreach (IApplication old in ied.Applications)
                    ied.RemoveApplication(old);
                application = ied.CreateApplication(appName);
            }
            if (application == null)
                throw new Exception("Could not create the application " + appName);

            Dictionary<string, int> execOrders = new Dictionary<string, int>();
            foreach (XmlNode call in XMLHandler.GetXPathNodes(applFileLocation, "//Private[@type = 'tACT']/*[local-name()='LOGIC']/*[local-name()='CALL']"))
            {
                if (call.Attributes["Name"] != null && call.Attributes["ExecOrder"] != null)
                    execOrders[call.Attributes["Name"].Value] = Convert.ToInt32(call.Attributes["ExecOrder"].Value);
            }

            Dictionary<double, IProgramOrganizationalUnit> pous = new Dictionary<double, IProgramOrganizationalUnit>();
            foreach (string fnName in blockNames)
            {
                string typeName = fnName;
                EnumElement typeEnum = typeSystem.TypeData.FunctionTypeEnums.Enums.FirstOrDefault(e => e.Value == typeName);
                if (typeEnum == null && fnName.Contains("."))
                {
                    typeName = fnName.Substring(0, fnName.LastIndexOf('.'));
                    typeEnum = typeSystem.TypeData.FunctionTypeEnums.Enums.FirstOrDefault(e => e.Value == typeName);
                }
                if (typeEnum == null)
                    continue;

                IFunctionBlockType fbType = typeSystem.LookupFBTypeDescriptor(typeEnum.Id);
                IFBCreationRule[] rules = fbType.GetCreationRules();
                double cycleTime = rules.Length > 0 ? rules[0].CycleTimeMs : 0;
                if (!pous.ContainsKey(cycleTime))
                {
                    ITask task = application.CreateTask(appName + " " + cycleTime + " ms");
                    task.CycleTimeMs = cycleTime;
                    task.IsTimeDriven = rules.Length > 0 && rules[0].IsTimeDriven;
                    pous.Add(cycleTime, task.CreatePOU(task.Name));
                }
                IFunctionBlock fb = pous[cycleTime].CreateFunctionBlock(fbType);
                fb.Name = fnName;
                fb.InstanceNumber = GetFbInstNo(fnName);
                if (execOrders.ContainsKey(fnName))
                    fb.ExecutionOrder = execOrders[fnName];
            }
            return application;
        }

        /// <summary>As RIO's: the connections (OP s -> t) of the tACT LOGIC section of the file, by source.</summary>
        private Dictionary<string, List<string>> GetACTLinksFromtACTPrivate(string fileName)
        {
            Dictionary<string, List<string>> links = new Dictionary<string, List<string>>();
            foreach (XmlNode op in XMLHandler.GetXPathNodes(fileName, "//Private[@type = 'tACT']/*[local-name()='LOGIC']/*[local-name()='OP']"))
            {
                if (op.Attributes["s"] == null || op.Attributes["t"] == null || op.Attributes["s"].Value == "" || op.Attributes["t"].Value == "")
                    continue;
                if (!links.ContainsKey(op.Attributes["s"].Value))
                    links.Add(op.Attributes["s"].Value, new List<string>());
                links[op.Attributes["s"].Value].Add(op.Attributes["t"].Value);
            }
            return links;
        }

        /// <summary>
        /// As RIO's: each link "block.signal" joins the output of its source (a hardware module's channel, else the
        /// function block's signal) to the input of its target; a link whose end is not in the configuration is reported.
        /// </summary>
        private void CreateConnectionsWithTACT(Dictionary<string, List<string>> links, Dictionary<string, IFunctionBlock> fbs, Dictionary<string, IHardwareModule> hws)
        {
            foreach (string source in links.Keys)
            {
                IConnectableObject sConobj = GetMatchingConnectable(source, Direction.Output, fbs, hws);
                foreach (string target in links[source])
                {
                    IConnectableObject tConobj = GetMatchingConnectable(target, Direction.Input, fbs, hws);
                    if (sConobj != null && tConobj != null)
                        sConobj.Connect(tConobj);
                    else
                        new PCMToolMessage(String.Format("CreateConnectionsWithTACT error: {0} -> {1}", source, target), Category.Exception);
                }
            }
        }

        private static IConnectableObject GetMatchingConnectable(string link, Direction direction, Dictionary<string, IFunctionBlock> fbs, Dictionary<string, IHardwareModule> hws)
        {
            int dot = link.LastIndexOf('.');
            if (dot < 0)
                return null;
            string block = link.Substring(0, dot), signal = link.Substring(dot + 1);
            if (hws.ContainsKey(block))
                return hws[block].GetChannels(direction).FirstOrDefault(c => c.GetTypeDescriptor().Name == signal);
            if (fbs.ContainsKey(block))
                return fbs[block].GetSignals(direction).FirstOrDefault(c => c.GetTypeDescriptor().Name == signal);
            return null;
        }

        /// <summary>
        /// Writes the AD file without the LNs ("ldInst.prefix lnClass inst") that are not in the block list;
        /// LN0 of each LDevice stays.
        /// </summary>
        private static void PruneADFile(string adFileLocation, List<string> blockTypesUsed, string deviceFileLocation)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(adFileLocation);
            List<XmlElement> unused = new List<XmlElement>();
            foreach (XmlElement ln in document.SelectNodes("/*[local-name()='SCL']/*[local-name()='IED']/*[local-name()='AccessPoint']/*[local-name()='Server']/*[local-name()='LDevice']/*[local-name()='LN']"))
            {
                string name = ((XmlElement)ln.ParentNode).GetAttribute("inst") + "." + ln.GetAttribute("prefix") + ln.GetAttribute("lnClass") + ln.GetAttribute("inst");
                if (!blockTypesUsed.Contains(name))
                    unused.Add(ln);
            }
            foreach (XmlElement ln in unused)
                ln.ParentNode.RemoveChild(ln);
            document.Save(deviceFileLocation);
        }
    }
}
