using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Members the CDS, SCL and SMT dispatchers call, ported from ConPackUtilitiesRIO
    /// where it has them (file locations, conversion functions, signal resolution, client references).
    /// </summary>
    public partial class ConPackUtilities
    {
        /// <summary>
        /// Composite function blocks need PCM frame version 2.9 or later. For example, 2.9 and 3.0
        /// pass, while 2.8 fails.
        /// </summary>
        public static bool IsCFBSupported(IPCMNavigatorStructureObject nso)
        {
            Version version = nso.Kernel.PCMFrameVersion;

            if (version.Major > 2 || (version.Major == 2 && version.Minor >= 9))
                return true;
            return false;
        }

        #region File locations

        /// <summary>The device (AD) file of the IED: the stored DeviceFileLocation when it exists, else the AD file.</summary>
        public static string GetDeviceFilePath(IPCMNavigatorStructureObject nso)
        {
            string stored = GetStoredFileLocation(nso, "DeviceFileLocation");
            return File.Exists(stored) ? stored : GetADFilePath(nso);
        }

        /// <summary>The configuration file of the IED: the stored ConfigurationFileLocation when it exists, else the AD file.</summary>
        public static string GetConfigurationFilePath(IPCMNavigatorStructureObject nso)
        {
            string stored = GetStoredFileLocation(nso, "ConfigurationFileLocation");
            return File.Exists(stored) ? stored : GetADFilePath(nso);
        }

        public static bool SetADFilePath(IPCMNavigatorStructureObject nso, string newFileLocation)
        {
            return SetFileLocation(nso, "ADFileLocation", newFileLocation, "AD file");
        }

        public static bool SetDeviceFilePath(IPCMNavigatorStructureObject nso, string newFileLocation)
        {
            return SetFileLocation(nso, "DeviceFileLocation", newFileLocation, "device AD file");
        }

        public static bool SetSCLFilePath(IPCMNavigatorStructureObject nso, string newFileLocation)
        {
            return SetFileLocation(nso, "SCLFileLocation", newFileLocation, "device SCLFileLocation file");
        }

        /// <summary>
        /// The single line diagram is kept in a file of its own when the IED stores an existing
        /// SLDFileLocation (TIGER_CONF).
        /// </summary>
        public static bool IsGdeSldInSeparateFile(IPCMNavigatorStructureObject nso)
        {
            return File.Exists(GetStoredFileLocation(nso, "SLDFileLocation"));
        }

        private static string GetStoredFileLocation(IPCMNavigatorStructureObject nso, string property)
        {
            IPCMNavigatorStructureObject ied = GetParentIEDNso(nso);
            if (ied.Dso.HasPropertyTable(TIGER_CONF) && ied.Dso.HasProperty(property, TIGER_CONF) && ied.Dso.GetPropertyValue(property, TIGER_CONF) != null)
                return ied.Dso.GetPropertyValue(property, TIGER_CONF).ToString();
            return string.Empty;
        }

        /// <summary>
        /// As in ConPackUtilitiesRIO: a path is stored on the parent IED only if the file exists; otherwise
        /// the property is cleared on nso itself and false is returned.
        /// </summary>
        private static bool SetFileLocation(IPCMNavigatorStructureObject nso, string property, string newFileLocation, string what)
        {
            IPCMNavigatorStructureObject target = File.Exists(newFileLocation) ? GetParentIEDNso(nso) : nso;
            try
            {
                if (!target.Dso.HasPropertyTable(TIGER_CONF))
                    target.Dso.CreatePropertyTable(TIGER_CONF);
                if (!target.Dso.HasProperty(property, TIGER_CONF))
                    target.Dso.CreatePropertySpec(new PropertySpec(property, typeof(string)), TIGER_CONF);
                if (target == nso && !File.Exists(newFileLocation))
                {
                    target.Dso.SetPropertyValue(property, TIGER_CONF, null);
                    new PCMToolMessage("Setting new " + what + " path failed. Given path did not exist.", Category.Error);
                    return false;
                }
                target.Dso.SetPropertyValue(property, TIGER_CONF, newFileLocation);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Setting new " + what + " path failed. " + e.Message, Category.Error);
                return false;
            }
            return true;
        }

        public static partial class DataTypeTemplates
        {
            /// <summary>The templates are read from the AD file on each lookup; no document is kept to unload.</summary>
            public static void UnloadCache(IPCMNavigatorStructureObject nso)
            {
            }

            /// <summary>The desc of the DA given as "ld.lnName.DO.DA" in the templates; empty when unknown.</summary>
            public static string GetDescriptionFromDAForCMTSignal(string daKey, IPCMNavigatorStructureObject nso)
            {
                int lastDot = daKey.LastIndexOf('.');
                string daName = daKey.Substring(lastDot + 1);
                foreach (XmlElement da in GetDaNodes(daKey.Substring(0, lastDot), nso))
                {
                    if (da.GetAttribute("name") == daName)
                        return da.GetAttribute("desc");
                }
                return string.Empty;
            }
        }

        #endregion File locations

        #region Type data

        /// <summary>Application configuration (ACT) needs frame 2.8 or later and an order code version other than XA, XB, XC.</summary>
        public static bool IsACTAvailable(IPCMNavigatorStructureObject nso)
        {
            var orderCode = string.Empty;
            if ((nso.Kernel.PCMFrameVersion.Major == 2 && nso.Kernel.PCMFrameVersion.Minor >= 8) || nso.Kernel.PCMFrameVersion.Major > 2)
            {
                try
                {
                    orderCode = GetOrderCodeVersion(nso);
                }
                catch (Exception e)
                {
                    new PCMToolMessage(String.Format("IsACTAvailable : {0}", e.Message), Category.Trace);
                }
                return !orderCode.Equals("XA", StringComparison.InvariantCultureIgnoreCase)
                    && !orderCode.Equals("XB", StringComparison.InvariantCultureIgnoreCase)
                    && !orderCode.Equals("XC", StringComparison.InvariantCultureIgnoreCase);
            }
            return false;
        }

        /// <summary>The instance number at the end of a function block name ("PTOC_3" gives 3), else 0.</summary>
        public static int GetFbInstNo(string fbName)
        {
            int instNo = 0;
            try
            {
                int tmp = 0;
                for (int i = fbName.Length; i > 0; i--)
                {
                    if (!Int32.TryParse(fbName.Substring(i - 1), out tmp))
                        break;
                    if (tmp > 0)
                        instNo = tmp;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(string.Format("GetFbInstNo : {0}", e.Message), Category.Error);
            }
            return instNo;
        }

        /// <summary>
        /// "ld.lnName.DO.DA" names of the elements with a Modbus, IEC 60870-5-103 or DNP address (sAddr);
        /// null when the file has no sAddr at all.
        /// </summary>
        public static List<string> GetSignalNamesWithProtocolsAddr(string fileLocation)
        {
            List<string> signalNames = null;
            XmlDocument scl = new XmlDocument();
            scl.XmlResolver = null;
            scl.Load(fileLocation);
            XmlNodeList node = XMLHandler.GetXPathNodes(scl, "//*[@sAddr]");
            if (node.Count > 0)
                signalNames = new List<string>();
            foreach (XmlNode n in node)
            {
                string signalName = "";
                string sAddr = n.Attributes["sAddr"].Value;
                if (n.Attributes["name"] != null && (sAddr.Contains("MBS") || sAddr.Contains("I3C") || sAddr.Contains("DNP")))
                {
                    foreach (XmlNode ancestor in (n as XmlElement).SelectNodes("ancestor::*"))
                    {
                        XmlElement a = (XmlElement)ancestor;
                        if (a.LocalName == "LDevice")
                            signalName = a.GetAttribute("inst") + ".";
                        else if (a.LocalName == "LN0" || a.LocalName == "LN")
                            signalName += a.GetAttribute("prefix") + a.GetAttribute("lnClass") + a.GetAttribute("inst") + ".";
                        else if (a.LocalName == "DOI" || a.LocalName == "DAI" || a.LocalName == "SDI")
                            signalName = signalName + a.GetAttribute("name") + ".";
                    }
                    signalName += n.Attributes["name"].Value;
                }
                if (signalName != "")
                    signalNames.Add(signalName);
            }
            return signalNames;
        }

        /// <summary>The functions the order code makes mandatory ("MandatoryFDs" of TigerOrderOptions, "~" separated).</summary>
        public static List<string> GetMandatoryFunctionsFromPDS(IPCMNavigatorStructureObject nso)
        {
            List<string> l_mandatory_fds = new List<string>();
            try
            {
                if (nso.Dso.HasPropertyTable("TigerOrderOptions") && nso.Dso.HasProperty("MandatoryFDs", "TigerOrderOptions"))
                {
                    foreach (string strMandatoryFD in nso.Dso.GetPropertyValue("MandatoryFDs", "TigerOrderOptions").ToString().Split('~'))
                    {
                        if (!strMandatoryFD.Trim().Equals(string.Empty))
                            l_mandatory_fds.Add(strMandatoryFD);
                    }
                }
            }
            catch (Exception exceptionLocal)
            {
                new PCMToolMessage(string.Format("Error in fetching mandatory FDs. Message : {0}", exceptionLocal.Message), Category.Warning);
            }
            return l_mandatory_fds;
        }

        /// <summary>Function name → function type guid, from ACT\TempGuidStorage.xml (first entry of a name wins).</summary>
        public static Dictionary<string, Guid> GetFunctionGuidToTypeNameMapping(IPCMNavigatorStructureObject IEDnso)
        {
            Dictionary<string, Guid> returnGuidTable = new Dictionary<string, Guid>();
            XmlDocument tempDoc = new XmlDocument();
            tempDoc.Load(new ConfigurationFileManager(IEDnso).GetConfigurationFilePath(ConfigurationFile.TempGuids));
            foreach (XmlNode tempNode in XMLHandler.GetXPathNodes(tempDoc, "/Tempo/Functions/*"))
            {
                if (!returnGuidTable.ContainsKey(tempNode.Attributes["name"].Value))
                    returnGuidTable.Add(tempNode.Attributes["name"].Value, new Guid(tempNode.InnerXml));
            }
            return returnGuidTable;
        }

        /// <summary>
        /// Execution group (task) id → value from AppIdTypes.xml in the given folder, and the parent of each
        /// group that names one; empty when the file is missing.
        /// </summary>
        public static Dictionary<string, double> GetExecutionGroups(string typeDefPath, ref Dictionary<string, string> appIDParentAppIdMapping)
        {
            Dictionary<string, double> taskExecOrderMapping = new Dictionary<string, double>();
            string typesFileXmlPath = Path.Combine(typeDefPath, "AppIdTypes.xml");
            if (!File.Exists(typesFileXmlPath))
                return taskExecOrderMapping;
            foreach (XmlNode node in XMLHandler.GetXPathNodes(typesFileXmlPath, "/EnumDefinition/EnumNode"))
            {
                taskExecOrderMapping.Add(node.Attributes["TypeId"].Value, Double.Parse(node.Attributes["Value"].Value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.NumberFormatInfo.InvariantInfo));
                if (node.Attributes["ParentTypeId"] != null)
                    appIDParentAppIdMapping.Add(node.Attributes["TypeId"].Value, node.Attributes["ParentTypeId"].Value);
            }
            return taskExecOrderMapping;
        }

        /// <summary>
        /// Types of the tACT section with a child of view "ACT", except the basic gates and DELAY.
        /// </summary>
        public List<string> GetConversionFunctions(ref XmlDocument xdoc)
        {
            List<string> result = new List<string>();
            string[] gates = { "NOT", "OR", "OR6", "OR4", "AND", "AND6", "AND4", "DELAY", "XOR" };
            foreach (XmlNode nd in XMLHandler.GetXPathNodes(xdoc, "//Private[@type = 'tACT']/*"))
            {
                if (nd.Attributes["Name"] == null)
                    continue;
                string type = nd.Attributes["Name"].Value;
                foreach (XmlNode ndc in nd.ChildNodes)
                {
                    if (ndc.NodeType == XmlNodeType.Element && ndc.Attributes["view"] != null && ndc.Attributes["view"].Value == "ACT"
                        && !result.Contains(type) && Array.IndexOf(gates, type) < 0)
                        result.Add(type);
                }
            }
            return result;
        }

        /// <summary>Asks the IED's object type to drop its AD documents, when it has Unload_ad_documents.</summary>
        public void Unload_ad_docs(IPCMNavigatorStructureObject nso)
        {
            if (nso == null)
                return;
            Type t = nso.PCMObjectType.GetType();
            if (t.GetMethod("Unload_ad_documents") != null)
            {
                try
                {
                    t.InvokeMember("Unload_ad_documents", BindingFlags.InvokeMethod, null, nso.PCMObjectType, new object[] { nso });
                }
                catch (Exception e)
                {
                    new PCMToolMessage(string.Format("Unload_ad_docs : {0}", e.Message), Category.Info);
                }
            }
        }

        /// <summary>
        /// Follows a signal through logic and conversion blocks to the signals of plain blocks it ends at
        /// (ported from ConPackUtilitiesRIO): each target gets the condition on its path ("!" once for
        /// an odd number of NOT gates, the nearest gate's logic type, or the conversion function).
        /// </summary>
        public void ResolveTargetSignal(ISignal sig, ref List<IConnectableObject> targets, ref string cond,
            ref bool negation, ref Dictionary<IConnectableObject, List<string>> conditionList, ref List<ISignal> fullPath, ref List<string> conversionFunctions)
        {
            if (sig.FBlock.GetTypeDescriptor().LogicType == LogicType.Default
                && !conversionFunctions.Contains(sig.FBlock.GetTypeDescriptor().InternalTypeName))
            {
                targets.Add(sig);
                if (negation && !cond.StartsWith("!"))
                    cond = "!" + cond;
                if (!conditionList.ContainsKey(sig))
                    conditionList.Add(sig, new List<string>());
                conditionList[sig].Add(cond);
                return;
            }
            // Each branch starts from the condition and negation the gate was reached with.
            string gateCond = cond;
            bool gateNegation = negation;
            foreach (ISignal sigTemp in sig.FBlock.GetSignals(Direction.Output))
            {
                if (!sigTemp.IsConnected() || sigTemp.GetTargetObjects() == null)
                    continue;
                foreach (IConnectableObject tgtObj in sigTemp.GetTargetObjects())
                {
                    cond = gateCond;
                    negation = gateNegation;
                    ISignal tgtSignal = tgtObj as ISignal;
                    if (tgtSignal == null)
                        continue;
                    if (tgtSignal.FBlock.GetTypeDescriptor().LogicType == LogicType.NOT)
                        negation = !negation;
                    else if (tgtSignal.FBlock.GetTypeDescriptor().LogicType != LogicType.Default)
                        cond = tgtSignal.FBlock.GetTypeDescriptor().LogicType.ToString().ToUpperInvariant();
                    if (conversionFunctions.Contains(sig.FBlock.GetTypeDescriptor().InternalTypeName))
                        cond = sig.FBlock.GetTypeDescriptor().InternalTypeName;
                    if (!fullPath.Contains(tgtSignal))
                    {
                        fullPath.Add(tgtSignal);
                        ResolveTargetSignal(tgtSignal, ref targets, ref cond, ref negation, ref conditionList, ref fullPath, ref conversionFunctions);
                    }
                    else
                    {
                        new PCMToolMessage("Circular dependency!!! " + tgtSignal.FBlock.Name, Category.Diagnostic);
                    }
                }
            }
        }

        #endregion Type data

        #region SCL files of the device

        /// <summary>The name the IED has in SCL files: its SCLTechnicalKey, else its caption.</summary>
        private static string GetSclIedName(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject ied = GetParentIEDNso(nso);
            if (ied.Dso.HasProperty("SCLTechnicalKey") && ied.Dso.GetPropertyValue("SCLTechnicalKey") != null)
                return ied.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
            return ied.Caption;
        }

        /// <summary>Sets the P element of the given type in the IED's ConnectedAP addresses, when a value is given.</summary>
        private static void SetAddress(XmlDocument doc, string iedName, string type, string value)
        {
            if (string.IsNullOrEmpty(value))
                return;
            foreach (XmlNode p in XMLHandler.GetXPathNodes(doc, "/SCL/Communication/SubNetwork/ConnectedAP[@iedName='" + iedName + "']/Address/P[@type='" + type + "']"))
                p.InnerText = value;
        }

        /// <summary>
        /// Builds the file for the device from the source: the IED's IP address, subnet and gateway set in
        /// its ConnectedAP, the Substation and DataTypeTemplates sections and the tACT section removed (as
        /// ConPackUtilitiesRIO does). The SNTP addresses and the account are not carried by the SCL file.
        /// </summary>
        public bool CreateTargetFile(string sourceFilePath, string targetFilePath, IPCMNavigatorStructureObject nso, string user, string password,
            string primSNTPAddress, string secSNTPAddress, string gateAddress, string ipAddress, string subnet)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(sourceFilePath);
            string iedName = GetSclIedName(nso);
            SetAddress(doc, iedName, "IP", ipAddress);
            SetAddress(doc, iedName, "IP-SUBNET", subnet);
            SetAddress(doc, iedName, "IP-GATEWAY", gateAddress);
            foreach (string xpath in new[] { "/SCL/Substation", "/SCL/DataTypeTemplates" })
            {
                foreach (XmlNode node in XMLHandler.GetXPathNodes(doc, xpath))
                    node.ParentNode.RemoveChild(node);
            }
            RemovetACTSection(ref doc);
            doc.Save(targetFilePath);
            return true;
        }

        /// <summary>
        /// Complements a file read from the device with what the IED's AD file has: the DataTypeTemplates
        /// when the file has none, and the IED's IP address in its ConnectedAP.
        /// </summary>
        public void ComplementFileFromIed(IPCMNavigatorStructureObject nso, string fileLocation, string ipAddress)
        {
            XmlDocument iedDoc = new XmlDocument();
            try
            {
                iedDoc.Load(GetADFilePath(GetParentIEDNso(nso)));
            }
            catch (Exception e)
            {
                throw new Exception("Failed to open the object type data file.", e);
            }
            XmlDocument sclDoc = new XmlDocument();
            sclDoc.Load(fileLocation);
            XmlNodeList templates = XMLHandler.GetXPathNodes(sclDoc, "/SCL/DataTypeTemplates");
            if (templates.Count == 0 || templates[0].ChildNodes.Count == 0)
            {
                foreach (XmlNode node in templates)
                    node.ParentNode.RemoveChild(node);
                foreach (XmlNode node in XMLHandler.GetXPathNodes(iedDoc, "/SCL/DataTypeTemplates"))
                    sclDoc.DocumentElement.AppendChild(sclDoc.ImportNode(node, true));
            }
            SetAddress(sclDoc, GetSclIedName(nso), "IP", ipAddress);
            sclDoc.Save(fileLocation);
        }

        /// <summary>The LNs of the IEDs' access points in the file, as "ied/ldInst/prefix+lnClass+inst".</summary>
        public List<string> GetLnsunderIedAccesspointofScd(string fileLocation)
        {
            List<string> lns = new List<string>();
            foreach (XmlNode ln in XMLHandler.GetXPathNodes(fileLocation, "/SCL/IED/AccessPoint/Server/LDevice/*[local-name()='LN' or local-name()='LN0']"))
            {
                XmlElement e = (XmlElement)ln;
                XmlElement ld = (XmlElement)e.ParentNode;
                XmlElement ied = (XmlElement)ld.ParentNode.ParentNode.ParentNode;
                lns.Add(ied.GetAttribute("name") + "/" + ld.GetAttribute("inst") + "/" + e.GetAttribute("prefix") + e.GetAttribute("lnClass") + e.GetAttribute("inst"));
            }
            return lns;
        }

        /// <summary>
        /// Reduces the single line diagram of the file: LNode references of the Substation section to
        /// LNs that are not in the given list are removed. The pruned document is handed out.
        /// </summary>
        public bool PruneSLD(IPCMNavigatorStructureObject nso, string fileLocation, List<string> lns, out XmlDocument document)
        {
            document = new XmlDocument();
            document.Load(fileLocation);
            foreach (XmlNode node in XMLHandler.GetXPathNodes(document, "/SCL/Substation//LNode"))
            {
                XmlElement e = (XmlElement)node;
                string key = e.GetAttribute("iedName") + "/" + e.GetAttribute("ldInst") + "/" + e.GetAttribute("prefix") + e.GetAttribute("lnClass") + e.GetAttribute("lnInst");
                if (!lns.Contains(key))
                    e.ParentNode.RemoveChild(e);
            }
            return true;
        }

        /// <summary>Removes the bays of the Substation section that hold no LNode of this IED.</summary>
        public void XmlRemoveForeignBays(IPCMNavigatorStructureObject nso, ref XmlDocument document)
        {
            string iedName = GetSclIedName(nso);
            foreach (XmlNode bay in XMLHandler.GetXPathNodes(document, "/SCL/Substation/VoltageLevel/Bay"))
            {
                if (XMLHandler.GetXPathNodes(document, "/SCL/Substation/VoltageLevel/Bay[@name='" + ((XmlElement)bay).GetAttribute("name") + "']//LNode[@iedName='" + iedName + "']").Count == 0)
                    bay.ParentNode.RemoveChild(bay);
            }
        }

        /// <summary>
        /// Ported from ConPackUtilitiesRIO: each ClientLN of a report control becomes the IHMI LN of its
        /// client IED; a client IED not in the file is added with that LN, and its LNodeType once.
        /// </summary>
        public bool AddClientReferencesToFile(ref XmlDocument xDoc, IPCMNavigatorStructureObject nso)
        {
            const string clientType = "IEC61850_IED_Tiger_Default_Reporting_client";
            List<string> handledIEDs = new List<string>();
            try
            {
                foreach (XmlNode rptEnabled in XMLHandler.GetXPathNodes(xDoc, "/SCL/IED/AccessPoint/Server/LDevice/LN0/ReportControl/RptEnabled"))
                {
                    foreach (XmlNode clientRef in rptEnabled.ChildNodes)
                    {
                        if (!handledIEDs.Contains(clientRef.Attributes["iedName"].Value))
                            handledIEDs.Add(clientRef.Attributes["iedName"].Value);
                        ((XmlElement)clientRef).SetAttribute("ldInst", "none");
                        ((XmlElement)clientRef).SetAttribute("lnInst", "1");
                        ((XmlElement)clientRef).SetAttribute("lnClass", "IHMI");
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Could not get clients fro file. " + ex.Message, Category.Debug);
                return true;
            }
            try
            {
                XmlNode optemp = XMLHandler.GetXPathNodes(xDoc, "/SCL/DataTypeTemplates")[0];
                string ns = optemp.NamespaceURI;
                foreach (string clientRef in handledIEDs)
                {
                    if (XMLHandler.GetXPathNodes(xDoc, "/SCL/IED[@name = '" + clientRef + "']").Count > 0)
                        continue;
                    XmlElement newIED = xDoc.CreateElement("IED", ns);
                    newIED.SetAttribute("name", clientRef);
                    newIED.SetAttribute("desc", clientRef);
                    newIED.SetAttribute("type", "IEC61850 IED");
                    XmlElement accessPoint = xDoc.CreateElement("AccessPoint", ns);
                    accessPoint.SetAttribute("name", "LD0");
                    XmlElement ln = xDoc.CreateElement("LN", ns);
                    ln.SetAttribute("lnClass", "IHMI");
                    ln.SetAttribute("lnType", clientType);
                    ln.SetAttribute("inst", "1");
                    accessPoint.AppendChild(ln);
                    newIED.AppendChild(accessPoint);
                    xDoc.DocumentElement.InsertBefore(newIED, optemp);
                }
                if (handledIEDs.Count > 0 && XMLHandler.GetXPathNodes(xDoc, "/SCL/DataTypeTemplates/LNodeType[@id = '" + clientType + "']").Count < 1)
                {
                    XmlElement newType = xDoc.CreateElement("LNodeType", ns);
                    newType.SetAttribute("id", clientType);
                    newType.SetAttribute("lnClass", "IHMI");
                    string[,] dos = { { "Mod", "INC_Mod_On" }, { "Beh", "INS_beh" }, { "Health", "INS_health" }, { "NamPlt", "LPL_simple" } };
                    for (int i = 0; i < dos.GetLength(0); i++)
                    {
                        XmlElement dataObject = xDoc.CreateElement("DO", ns);
                        dataObject.SetAttribute("name", dos[i, 0]);
                        dataObject.SetAttribute("type", dos[i, 1]);
                        newType.AppendChild(dataObject);
                    }
                    optemp.PrependChild(newType);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Could not add client references. " + ex.Message, Category.Debug);
                return false;
            }
            return true;
        }

        /// <summary>Removes the tACT sections (application configuration) of the IEDs.</summary>
        public void RemovetACTSection(ref XmlDocument document)
        {
            foreach (XmlNode node in XMLHandler.GetXPathNodes(document, "/SCL/IED/Private[@type='tACT']"))
                node.ParentNode.RemoveChild(node);
        }

        /// <summary>
        /// Gives each DOI of the IED whose type has a ctlModel with a value in the templates, and that
        /// has no ctlModel of its own, the template's ctlModel as a DAI.
        /// </summary>
        public bool UpdateCtlModel(ref XmlDocument document, IPCMNavigatorStructureObject nso)
        {
            try
            {
                string ied = "/SCL/IED[@name='" + GetSclIedName(nso) + "']/AccessPoint/Server/LDevice/";
                foreach (XmlNode lnNode in XMLHandler.GetXPathNodes(document, ied + "*[local-name()='LN' or local-name()='LN0']"))
                {
                    XmlElement ln = (XmlElement)lnNode;
                    foreach (XmlNode doNode in XMLHandler.GetXPathNodes(document, "/SCL/DataTypeTemplates/LNodeType[@id='" + ln.GetAttribute("lnType") + "']/DO"))
                    {
                        XmlElement dataObject = (XmlElement)doNode;
                        XmlNodeList val = XMLHandler.GetXPathNodes(document, "/SCL/DataTypeTemplates/DOType[@id='" + dataObject.GetAttribute("type") + "']/DA[@name='ctlModel']/Val");
                        if (val.Count == 0)
                            continue;
                        XmlElement doi = null;
                        foreach (XmlNode child in ln.ChildNodes)
                        {
                            if (child.LocalName == "DOI" && ((XmlElement)child).GetAttribute("name") == dataObject.GetAttribute("name"))
                                doi = (XmlElement)child;
                        }
                        if (doi == null)
                        {
                            doi = document.CreateElement("DOI", ln.NamespaceURI);
                            doi.SetAttribute("name", dataObject.GetAttribute("name"));
                            ln.AppendChild(doi);
                        }
                        bool hasCtlModel = false;
                        foreach (XmlNode child in doi.ChildNodes)
                            hasCtlModel |= child.LocalName == "DAI" && ((XmlElement)child).GetAttribute("name") == "ctlModel";
                        if (hasCtlModel)
                            continue;
                        XmlElement dai = document.CreateElement("DAI", ln.NamespaceURI);
                        dai.SetAttribute("name", "ctlModel");
                        XmlElement v = document.CreateElement("Val", ln.NamespaceURI);
                        v.InnerText = val[0].InnerText;
                        dai.AppendChild(v);
                        doi.AppendChild(dai);
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("UpdateCtlModel: " + ex.Message, Category.Debug);
                return false;
            }
            return true;
        }

        #endregion SCL files of the device
    }
}
