/*
 * Builds and reads the XML that links function blocks, hardware modules and signals for this
 * partial class. On the writing side, it appends OP and GOOSEOP elements under the last LOGIC
 * element of the tACT Private node, and GetOperationAndIdentifiers derives their Oper and Id
 * attributes from signal and block names. On the reading side, it collects ExtRef links from an
 * SCL file, OP links and CALL order from a tACT Private section, and task-to-FD groupings from
 * AppIdTypes.xml. Other helpers gather non-system function blocks, hardware modules and free GOOSE
 * receiver instances into dictionaries keyed by type name and instance. It also keeps the
 * HwAssociatedFBCollection dictionaries as properties on the navigator object.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        /// <summary>
        /// Appends an OP element with the fixed Oper "UPS" and Id "SIM8F", copying s, t and an
        /// optional EG from the operation. The Private node must exist and have at least one child;
        /// otherwise the resulting exception is reported as an error message and rethrown to the
        /// caller.
        /// </summary>
        private void CreateOPElement(ref XmlDocument xDoc, OP operation)
        {
            string sXPath = "/Private[@type = 'tACT']";
            XmlNode nd;
            XmlElement ndAttribute;
            string EGString = "EG";
            try
            {
            // Only the last child of the Private node is checked. If it is not LOGIC, a new LOGIC
            // element is appended, so an earlier LOGIC element that is not last is not reused.
            nd = xDoc.SelectSingleNode(sXPath).LastChild;
            if (String.Compare(nd.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                // The new LOGIC element takes the prefix and namespace of the Private node's first
                // child, so it matches its existing siblings.
                XmlElement LogicNode = xDoc.CreateElement(nd.ParentNode.FirstChild.Prefix, "LOGIC", nd.ParentNode.FirstChild.NamespaceURI);
                nd.ParentNode.AppendChild(LogicNode);
                nd = LogicNode;
            }
            ndAttribute = xDoc.CreateElement(nd.Prefix, "OP", nd.NamespaceURI);
            ndAttribute.SetAttribute("s", operation.s);
            ndAttribute.SetAttribute("t", operation.t);
            ndAttribute.SetAttribute("Oper", "UPS");
            ndAttribute.SetAttribute("Id", "SIM8F");
            // EG is written only when it is non-empty, so a blank execution group produces no
            // attribute at all.
            if (!String.IsNullOrEmpty(operation.EG))
            {
                ndAttribute.SetAttribute(EGString, operation.EG);
            }
            nd.AppendChild(ndAttribute);
        }
            catch
            {
                new PCMToolMessage("Error occured while creating the OP element having s = " + operation.s + " and t = " + operation.t, Category.Error);
                throw;
            }
        }

        /// <summary>
        /// Variant of CreateOPElement that derives Oper and Id from the signals and block names
        /// instead of using fixed values, and takes s and t from the position-based lookup.
        /// </summary>
        private void CreateOPElement(IPCMNavigatorStructureObject nso, ref XmlDocument xDoc, OP operation, string funcCallInternalName)
        {
            string sXPath = "/Private[@type = 'tACT']";
            XmlNode nd;
            XmlElement ndAttribute;
            string EGString = "EG";
            string operat = string.Empty;
            string oper = string.Empty;
            string sourceSig = string.Empty;
            string targetSigl = string.Empty;
            string idnString = string.Empty;
            try
            {
            nd = xDoc.SelectSingleNode(sXPath).LastChild;
            if (String.Compare(nd.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                XmlElement LogicNode = xDoc.CreateElement(nd.ParentNode.FirstChild.Prefix, "LOGIC", nd.ParentNode.FirstChild.NamespaceURI);
                nd.ParentNode.AppendChild(LogicNode);
                nd = LogicNode;
            }
            ndAttribute = xDoc.CreateElement(nd.Prefix, "OP", nd.NamespaceURI);
            oper = operation.s;
            operat = operation.t;
            sourceSig = operation.TargetFBInternalName;
            // Argument order matters here. t goes in as the target signal, s as the source signal,
            // the operation's target block name as the target internal name and
            // funcCallInternalName as the source internal name. targetSigl receives the value
            // written to Oper, and idnString receives the Id.
            GetOperationAndIdentifiers(operat, oper, sourceSig, funcCallInternalName, ref targetSigl, ref idnString);
            // The s and t attributes come from this call's out values, which replace whatever oper
            // and operat held when they were passed to GetOperationAndIdentifiers.
            GetSourceAndTargetSignalsBasedonPosition(nso, operation, funcCallInternalName, out oper, out operat);
            ndAttribute.SetAttribute("s", oper);
            ndAttribute.SetAttribute("t", operat);
            ndAttribute.SetAttribute("Oper", targetSigl);
            ndAttribute.SetAttribute("Id", idnString);
            if (!String.IsNullOrEmpty(operation.EG))
            {
                ndAttribute.SetAttribute(EGString, operation.EG);
            }
            nd.AppendChild(ndAttribute);
        }
            catch
            {
                new PCMToolMessage("Error occured while creating the OP element having s = " + operation.s + " and t = " + operation.t, Category.Error);
                throw;
            }
        }

        /// <summary>
        /// Sets oper and id by reference. When no rule matches, the values passed in stay
        /// unchanged; CreateOPElement passes empty strings, so the defaults below apply to it.
        /// </summary>
        private void GetOperationAndIdentifiers(string targetSignal, string sourceSignal, string targeInternalName, string sourceInternalName, ref string oper, ref string id)
        {
            string LOGICDEFAULTVALUE = "LOGIC";
            string LECMDEFAULTVALUE = "LECM";
            string APPLICATIONDEFAULTVALUE = "LD0.LLN0";
            string SCMDEFAULTVALUE = "SCM";
            string DOT = ".";
            string DIRECTDEFAULTVALUE = "DIRECT";
            string SIM8FDEFAULTVALUE = "SIM8F";
            string SIM4FDEFAULTVALUE = "SIM4F";

            // For a logic block target (see IsLogicFunction), Id is always LOGIC. Only AND4, OR4
            // and NOT set an operation, so OR, OR6, AND and AND6 leave oper as passed in, and the
            // DIRECT default below is not applied in this branch.
            if (IsLogicFunction(targeInternalName))
            {
                switch (targeInternalName)
                {
                    case "AND4":
                        oper = "AND";

                        break;
                    case "OR4":
                        oper = "OR";
                        break;
                    case "NOT":
                        oper = "NOT";
                        break;
                }
                id = LOGICDEFAULTVALUE;
            }
            else
            {
                // TargetSignal wins over SourceSignal
                string[] sttr = targetSignal.Split('.');

                // A four-part target signal supplies the operation from its first segment; for
                // example, "P.Q.R.S" gives oper "P". The source signal is examined only when the
                // target signal does not have exactly four parts.
                if (sttr.Length == 4)
                {
                    oper = sttr[0];
                    targetSignal = sttr[1] + DOT + sttr[2] + DOT + sttr[3];

                    /* If either the targetSignal or the source signal is "system/automation Fb instance" 
                     * set the Id as LECM */
                    if (targeInternalName.Equals(APPLICATIONDEFAULTVALUE) || targeInternalName.Equals(LECMDEFAULTVALUE) ||
                        sourceInternalName.Equals(APPLICATIONDEFAULTVALUE) || sourceInternalName.Equals(LECMDEFAULTVALUE))
                        id = LECMDEFAULTVALUE;
                    else
                    {
                        // Otherwise Id is the first three characters of the second dot segment of
                        // the target block name, so "ABC.DEFG" gives "DEF". A second segment
                        // shorter than three characters makes Substring throw
                        // ArgumentOutOfRangeException. A dotless name starting with SCM gives
                        // "SCM".
                        sttr = targeInternalName.Split('.');

                        if (sttr.Length >= 2)
                            id = sttr[1].Substring(0, 3);
                        else if (!targeInternalName.Contains(DOT) && targeInternalName.StartsWith(SCMDEFAULTVALUE))
                            id = SCMDEFAULTVALUE;
                    }
                }
                else
                {
                    // The same rules as above are applied to a four-part source signal, but here
                    // the Id is taken from the source block name.
                    sttr = sourceSignal.Split('.');
                    if (sttr.Length == 4)
                    {
                        oper = sttr[0];
                        sourceSignal = sttr[1] + DOT + sttr[2] + DOT + sttr[3];

                        /* If either the targetSignal or the source signal is "system/automation Fb instance" 
                         * set the Id as LECM */
                        if (targeInternalName.Equals(APPLICATIONDEFAULTVALUE) || targeInternalName.Equals(LECMDEFAULTVALUE) ||
                        sourceInternalName.Equals(APPLICATIONDEFAULTVALUE) || sourceInternalName.Equals(LECMDEFAULTVALUE))
                            id = LECMDEFAULTVALUE;
                        else
                        {
                            sttr = sourceInternalName.Split('.');
                            if (sttr.Length >= 2)
                                id = sttr[1].Substring(0, 3);
                            else if (!sourceInternalName.Contains(DOT) && sourceInternalName.StartsWith(SCMDEFAULTVALUE))
                                id = SCMDEFAULTVALUE;
                        }
                    }
                }

                // If neither signal yields an operation, the link is treated as a direct
                // connection.
                if (string.IsNullOrEmpty(oper))
                {
                    oper = DIRECTDEFAULTVALUE;
                }

                // If Id is still empty, it falls back to the target block name, where dotless
                // SIM8F and SIM4F prefixes are also recognised. A name matching none of the rules
                // leaves Id empty.
                if (string.IsNullOrEmpty(id))
                {
                    sttr = targeInternalName.Split('.');
                    if (sttr.Length >= 2)
                    {
                        id = sttr[1].Substring(0, 3);
                    }
                    else if (!targeInternalName.Contains(DOT) && targeInternalName.StartsWith(SCMDEFAULTVALUE))
                    {
                        id = SCMDEFAULTVALUE;
                    }
                    else if (!targeInternalName.Contains(DOT) && targeInternalName.StartsWith(SIM8FDEFAULTVALUE))
                    {
                        id = SIM8FDEFAULTVALUE;
                    }
                    else if (!targeInternalName.Contains(DOT) && targeInternalName.StartsWith(SIM4FDEFAULTVALUE))
                    {
                        id = SIM4FDEFAULTVALUE;
                    }
                }
            }
        }

        /// <summary>
        /// Returns up to maxINstancesRequired names of the form "Block.i" whose index is not
        /// already in existingLNList, scanning indexes upward from zero to the block's cap. For
        /// example, with existing "GOOSERCV_BIN.0" and "GOOSERCV_BIN.2" and two required, the
        /// result is "GOOSERCV_BIN.1" and "GOOSERCV_BIN.3". If fewer free indexes exist, fewer
        /// names come back.
        /// </summary>
        public static List<string> GetAvailableGooseBlocks(List<string> existingLNList, string GooseBlock, int maxINstancesRequired)
        {
            List<string> availGooseBlocks = new List<string>();
            int count = 0;
            // 100 is the cap for any block name other than the two GOOSE receiver types, whose
            // caps come from the class constants.
            int MAX_INSTANCES = 100;

            if (GooseBlock.Equals("GOOSERCV_BIN"))
            {
                MAX_INSTANCES = MAX_GOOSERCV_BIN;
            }
            else if (GooseBlock.Equals("GOOSERCV_MV"))
            {
                MAX_INSTANCES = MAX_GOOSERCV_MV;
            }

            for (int i = 0; i < MAX_INSTANCES; i++)
            {
                if (existingLNList.Contains(GooseBlock + "." + i.ToString()))
                    continue;
                else
                {
                    // The count check runs before Add, so at most maxINstancesRequired names are
                    // collected and zero yields an empty list. A negative request never equals
                    // count, so every free index up to the cap is returned.
                    if (count == maxINstancesRequired)
                        break;
                    availGooseBlocks.Add(GooseBlock + "." + i.ToString());
                    count++;
                }
            }
            return availGooseBlocks;
        }
        /// <summary>
        /// Reads the HwAssociatedFBCollection property from the navigator object. When the property
        /// is absent, a new empty dictionary is stored under that name and returned.
        /// </summary>
        public static Dictionary<string, string> GetHwAssociatedFBCollection(IPCMNavigatorStructureObject nso)
        {
            object hwAssociatedFBCollection = new Dictionary<string, string>();

            if (!nso.TryGetPropertyValue("HwAssociatedFBCollection", ref hwAssociatedFBCollection))
            {
                nso.SetPropertyValue("HwAssociatedFBCollection", typeof(Dictionary<string, string>), hwAssociatedFBCollection);
            }

            // The cast requires the property's value to be a Dictionary<string, string>; any other
            // type throws InvalidCastException.
            return (Dictionary<string, string>)hwAssociatedFBCollection;
        }

        /// <summary>
        /// Does the same lookup and default creation as GetHwAssociatedFBCollection, but for the
        /// HwAssociatedFBCollectionBeforeCUT property that SetHwAssociatedFBCollectionBeforeCUT
        /// writes.
        /// </summary>
        public static Dictionary<string, string> GetHwAssociatedFBCollectionBefoerCUT(IPCMNavigatorStructureObject nso)
        {
            object hwAssociatedFBCollection = new Dictionary<string, string>();

            if (!nso.TryGetPropertyValue("HwAssociatedFBCollectionBeforeCUT", ref hwAssociatedFBCollection))
            {
                nso.SetPropertyValue("HwAssociatedFBCollectionBeforeCUT", typeof(Dictionary<string, string>), hwAssociatedFBCollection);
            }

            return (Dictionary<string, string>)hwAssociatedFBCollection;
        }

        public static void SetHwAssociatedFBCollection(IPCMNavigatorStructureObject nso, Dictionary<string, string> hwAssociatedFBCollection)
        {
            nso.SetPropertyValue("HwAssociatedFBCollection", typeof(Dictionary<string, string>), hwAssociatedFBCollection);
        }

        public static void SetHwAssociatedFBCollectionBeforeCUT(IPCMNavigatorStructureObject nso, Dictionary<string, string> hwAssociatedFBCollection)
        {
            // Stores a new dictionary built from the argument, so later changes to the caller's
            // dictionary do not alter the stored snapshot. A null argument makes the constructor
            // throw ArgumentNullException.
            nso.SetPropertyValue("HwAssociatedFBCollectionBeforeCUT", typeof(Dictionary<string, string>), new Dictionary<string, string>(hwAssociatedFBCollection));
        }

        /// <summary>
        /// Returns true only for the exact, case-sensitive dotless names OR, OR4, OR6, AND, AND4,
        /// AND6 and NOT. Null, empty and dotted names all return false.
        /// </summary>
        private bool IsLogicFunction(string fbInternalName)
        {
            if (string.IsNullOrEmpty(fbInternalName))
                return false;

            if (!fbInternalName.Contains("."))
            {
                if (fbInternalName.Equals("OR") || 
                    fbInternalName.Equals("OR4") || 
                    fbInternalName.Equals("OR6") || 
                    fbInternalName.Equals("AND") || 
                    fbInternalName.Equals("AND4") || 
                    fbInternalName.Equals("AND6") || 
                    fbInternalName.Equals("NOT"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Works like the first CreateOPElement but writes a GOOSEOP element carrying only s, t and
        /// the optional EG, with no Oper or Id.
        /// </summary>
        private void CreateGOOSEOPElement(ref XmlDocument xDoc, OP operation)
        {
            string sXPath = "/Private[@type = 'tACT']";
            XmlNode nd;
            XmlElement ndAttribute;
            string EGString = "EG";
            try
            {
                nd = xDoc.SelectSingleNode(sXPath).LastChild;
                if (String.Compare(nd.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    XmlElement LogicNode = xDoc.CreateElement(nd.ParentNode.FirstChild.Prefix, "LOGIC", nd.ParentNode.FirstChild.NamespaceURI);
                    nd.ParentNode.AppendChild(LogicNode);
                    nd = LogicNode;
                }
                ndAttribute = xDoc.CreateElement(nd.Prefix, "GOOSEOP", nd.NamespaceURI);
                ndAttribute.SetAttribute("s", operation.s);
                ndAttribute.SetAttribute("t", operation.t);
                if (!String.IsNullOrEmpty(operation.EG))
                {
                    ndAttribute.SetAttribute(EGString, operation.EG);
                }
                nd.AppendChild(ndAttribute);
            }
            catch
            {
                new PCMToolMessage("Error occured while creating the OP element having s = " + operation.s + " and t = " + operation.t, Category.Error);
                throw;
            }

        }

        /// <summary>
        /// Collects the non-system function blocks from every POU of every task, keyed so that
        /// several instances of one type stay separate.
        /// </summary>
        private Dictionary<string, IFunctionBlock> GetNonSystemFBsFromApplication(IApplication app)
        {
            Dictionary<string, IFunctionBlock> fbDict = new Dictionary<string, IFunctionBlock>();
            foreach (ITask task in app.Tasks)
            {
                foreach (IProgramOrganizationalUnit pou in task.POUs)
                {
                    foreach (IFunctionBlock fb in pou.FunctionBlocks)
                    {
                        // A dotless type name gets the key "Type.instance". A dotted type name
                        // also gets "Type.instance" when GetFbInstNo of the name differs from the
                        // block's InstanceNumber; otherwise it gets the bare type name. A dotless
                        // block whose "Type.instance" key is taken falls through to the bare-name
                        // key if that key is free. Only when every applicable key is taken is an
                        // error message raised and the block left out.
                        if (fb.GetTypeDescriptor().IsSystemFunction)
                            continue;
                        else if (!fb.GetTypeDescriptor().InternalTypeName.Contains(".") && !fbDict.ContainsKey(fb.GetTypeDescriptor().InternalTypeName + "." + fb.InstanceNumber))
                        {
                            fbDict.Add(fb.GetTypeDescriptor().InternalTypeName + "." + fb.InstanceNumber, fb);
                        }
                        else if (GetFbInstNo(fb.GetTypeDescriptor().InternalTypeName) != fb.InstanceNumber && !fbDict.ContainsKey(fb.GetTypeDescriptor().InternalTypeName + "." + fb.InstanceNumber))
                        {
                            fbDict.Add(fb.GetTypeDescriptor().InternalTypeName + "." + fb.InstanceNumber, fb);
                        }
                        else if (!fbDict.ContainsKey(fb.GetTypeDescriptor().InternalTypeName))
                        {
                            fbDict.Add(fb.GetTypeDescriptor().InternalTypeName, fb);
                        }
                        else
                        {
                            new PCMToolMessage("GetNonSystemFBsFromApplication: Function not added to FB List --> " + (fb.GetTypeDescriptor()).InternalTypeName + "." + fb.InstanceNumber.ToString(), Category.Error);
                        }
                    }
                }
            }
            return fbDict;
        }

        /// <summary>
        /// Builds an ACTCall for a hardware module, named after the module's function type. Each
        /// connected output channel yields one OP per target object, with s and t taken from the
        /// streamlined channel and target signal names.
        /// </summary>
        private ACTCall GetACTCallFromHW(IHardwareModule hw, Dictionary<double, Dictionary<string, List<string>>> taskFDMappings)
        {
            ACTCall anActCall = new ACTCall();
            string targetInternalName = string.Empty;

            if (hw.GetTypeDescriptor().FunctionType != null)
            {
                anActCall.InternalName = hw.GetTypeDescriptor().FunctionType.InternalTypeName;
            }

            anActCall.Name = anActCall.InternalName;
            anActCall.WorkSheetInfo = string.Empty;
            anActCall.IsGlue = false;
            anActCall.UserDefinedName = string.Empty;
            anActCall.Visibility = (int)VisibilityState.stVisible;
            anActCall.inst = GetFbInstNo(anActCall.InternalName);

            foreach (IChannel chan in hw.GetChannels(Direction.Out))
            {
                if ((chan as IConnectableObject).IsConnected())
                {
                    foreach (IConnectableObject icob in (chan as IConnectableObject).GetTargetObjects())
                    {
                        OP op = new OP();
                        op.s = GetStreamLined_CdsActSignalName(chan as IConnectableObject, Direction.Out);
                        op.t = GetStreamLined_CdsActSignalName(icob, Direction.In);
                        op.TargetFBName = GetFBNameFromConnObject(icob, ref targetInternalName);
                        op.TargetFBInternalName = targetInternalName;
                        op.EG = string.Empty;
                        // Targets whose streamlined input name comes back empty are dropped, so
                        // only links with a usable target signal become OPs.
                        if (!string.IsNullOrEmpty(op.t))
                            anActCall.OPs.Add(op);
                    }
                }
            }
            // Modules with output channels get execution order 2, and modules without any get
            // int.MaxValue, the largest possible order.
            if (hw.GetChannels(Direction.Out).Length != 0)
            {
                anActCall.ExecOrder = 2;
            }
            else
            {
                anActCall.ExecOrder = int.MaxValue;
            }
            return anActCall;
        }

        /// <summary>
        /// Groups FD names by task execution order. The outer key is the Value read from
        /// AppIdTypes.xml, the inner key is the TypeId, and each list holds the FD names of the ACT
        /// function blocks assigned to that type. appIdParentAppIdMapping is filled as a side
        /// effect of reading the types file.
        /// </summary>
        public Dictionary<double, Dictionary<string, List<string>>> GetTaskFDMapping(IPCMNavigatorStructureObject nso, XmlNodeList actFBs, ref Dictionary<string, string> appIdParentAppIdMapping)
        {
            Dictionary<string, double> taskExecOrderMapping = new Dictionary<string, double>();
            Dictionary<double, Dictionary<string, List<string>>> taskFDMapping = new Dictionary<double, Dictionary<string, List<string>>>();
            string actFilePath = string.Empty;
            string egdAttributeName = "EGD";
            string fdAttribute = "FD";
            string fbNameAttr = "Name";
            string[] executionGroups = null;
            char egdSeparator = ',';
            string onAllConstant = "*";
            string fd = string.Empty;

            // The ACT folder is resolved under Path.GetDirectoryName of the value
            // GetDescriptionFileDirectory returns. If the types file is missing, the mapping stays
            // empty and every FD below is ignored.
            actFilePath = Path.Combine(Path.GetDirectoryName(GetDescriptionFileDirectory(nso)), "ACT");
            taskExecOrderMapping = GetExecutionGroups(actFilePath, ref appIdParentAppIdMapping);
            // Types that share a Value share one outer entry; for example, TypeIds A = 1 and B = 1
            // give {1: {A: [], B: []}}.
            foreach (KeyValuePair<string, double> exec in taskExecOrderMapping)
            {
                if (!taskFDMapping.ContainsKey(exec.Value))
                {
                    taskFDMapping.Add(exec.Value, new Dictionary<string, List<string>>());
                }
                taskFDMapping[exec.Value].Add(exec.Key, new List<string>());
            }

            foreach (XmlNode actFb in actFBs)
            {
                if (actFb.Attributes[egdAttributeName] != null)
                {
                    // EGD is a comma-separated list of execution groups, and blocks without it are
                    // skipped. The parts are not trimmed, so "T1, T2" yields " T2", which matches
                    // no TypeId.
                    executionGroups = actFb.Attributes[egdAttributeName].Value.Split(egdSeparator);
                    foreach (string anExecGroup in executionGroups)
                    {
                        // FD falls back to the Name attribute; if both attributes are missing, the
                        // access throws NullReferenceException.
                        if (actFb.Attributes[fdAttribute] != null)
                        {
                            fd = actFb.Attributes[fdAttribute].Value;
                        }
                        else
                        {
                            fd = actFb.Attributes[fbNameAttr].Value;
                        }
                        // A named group adds the FD to that one list, "*" adds it to every type's
                        // list, and any other name is ignored. A list such as "T1,*" therefore
                        // adds the FD to T1 twice.
                        if (taskExecOrderMapping.ContainsKey(anExecGroup))
                        {
                            taskFDMapping[taskExecOrderMapping[anExecGroup]][anExecGroup].Add(fd);
                        }
                        else if (anExecGroup.Equals(onAllConstant, StringComparison.InvariantCulture))
                        {
                            /* Egd is applicable to all tasks. So Fd need to added to all tasks */
                            foreach (KeyValuePair<string, double> taskOrder in taskExecOrderMapping)
                            {
                                taskFDMapping[taskExecOrderMapping[taskOrder.Key]][taskOrder.Key].Add(fd);
                            }
                        }
                    }
                }
            }
            return taskFDMapping;
        }

        /// <summary>
        /// Read the XML and parse to get the types and execution group
        /// </summary>
        public static Dictionary<string, double> GetExecutionGroups(string typeDefPath, ref Dictionary<string, string> appIDParentAppIdMapping)
        {
            string typesFileXmlPath = string.Empty;
            string typeIdattributeName = "TypeId";
            string parentIdAttributeName = "ParentTypeId";
            string valueConstant = "Value";

            XmlNodeList nodes = null;
            Dictionary<string, double> taskExecOrderMapping = new Dictionary<string, double>();
            typesFileXmlPath = Path.Combine(typeDefPath, "AppIdTypes.xml");

            // A missing file returns an empty mapping and leaves appIDParentAppIdMapping
            // unchanged.
            if (!File.Exists(typesFileXmlPath))
            {
                return taskExecOrderMapping;
            }

            // Each EnumNode supplies a TypeId, a numeric Value and an optional ParentTypeId.
            nodes = XMLHandler.GetXPathNodes(typesFileXmlPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode node in nodes)
            {
                // Value is parsed with the invariant culture, allowing a decimal point, an
                // exponent and thousands separators, so "1,000.5" gives 1000.5. A repeated TypeId
                // throws ArgumentException, as does a TypeId with a ParentTypeId that is already
                // in the passed mapping. A missing TypeId or Value attribute throws
                // NullReferenceException.
                taskExecOrderMapping.Add(node.Attributes[typeIdattributeName].Value, Double.Parse(node.Attributes[valueConstant].Value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.NumberFormatInfo.InvariantInfo));
                if (node.Attributes[parentIdAttributeName] != null)
                {
                    appIDParentAppIdMapping.Add(node.Attributes[typeIdattributeName].Value, node.Attributes[parentIdAttributeName].Value);
                }
            }

            return taskExecOrderMapping;
        }

        /// <summary>
        /// Adds func under a key not yet in newFBs by appending more underscores on each pass.
        /// System functions use "Type_Category_" and other blocks use "Type.instance_". For
        /// example, adding non-system block AND4 instance 3 twice yields the keys "AND4.3_" and
        /// "AND4.3__". Each pass lengthens the key by one character, so the loop ends at the first
        /// unused key.
        /// </summary>
        private void AddMultipleFunctionInstances(ref Dictionary<string, IFunctionBlock> newFBs, IFunctionBlock func)
        {
            string UNDERSCORE = "_";
            while (true)
            {
                if (func.GetTypeDescriptor().IsSystemFunction)
                {
                    if (!newFBs.ContainsKey(func.GetTypeDescriptor().InternalTypeName + "_" + func.GetTypeDescriptor().CategoryName + UNDERSCORE))
                    {
                        newFBs.Add(func.GetTypeDescriptor().InternalTypeName + "_" + func.GetTypeDescriptor().CategoryName + UNDERSCORE, func);
                        break;
                    }
                }
                else
                {
                    if (!newFBs.ContainsKey(func.GetTypeDescriptor().InternalTypeName + "." + func.InstanceNumber + UNDERSCORE))
                    {
                        newFBs.Add(func.GetTypeDescriptor().InternalTypeName + "." + func.InstanceNumber + UNDERSCORE, func);
                        break;
                    }
                }
                UNDERSCORE += "_";
            }
        }

        /// <summary>
        /// Keys hardware modules by internal type name. A second module of the same type is keyed
        /// by type name plus SlotIdentifier, and one whose combined key is also taken is reported
        /// and skipped. A null housing or module list is reported and yields an empty dictionary.
        /// </summary>
        private Dictionary<string, IHardwareModule> GetHWsFromHousing(IHousing house)
        {
            Dictionary<string, IHardwareModule> hwList = new Dictionary<string, IHardwareModule>();

            if (house == null)
            {
                new PCMToolMessage("IED did not have housing!!", Category.Error);
            }
            else if (house.HardwareModules == null)
            {
                new PCMToolMessage("IED did not have hardware modules!!", Category.Error);
            }
            else
            {
                foreach (IHardwareModule hdm in house.HardwareModules)
                {
                    if (!hwList.ContainsKey(hdm.GetTypeDescriptor().InternalTypeName))
                    {
                        hwList.Add(hdm.GetTypeDescriptor().InternalTypeName, hdm);
                    }
                    else if (!hwList.ContainsKey(hdm.GetTypeDescriptor().InternalTypeName + hdm.SlotIdentifier))
                    {
                        hwList.Add(hdm.GetTypeDescriptor().InternalTypeName + hdm.SlotIdentifier, hdm);
                    }
                    else
                    {
                        new PCMToolMessage("Same HW was in housing twice!!!!!", Category.Error);
                    }
                }
            }
            return hwList;
        }

        /// <summary>
        /// Reads the ExtRef inputs of LN and LN0 elements from an SCL file, reporting and skipping
        /// each node that ExtRefObject cannot parse. Every parsed object goes into the return
        /// value. LN0 links whose source and target IED names differ are also put in gooseExtRefs.
        /// </summary>
        public List<ExtRefObject> GetLinksFromExtRefs(string fileName, out List<ExtRefObject> gooseExtRefs)
        {
            List<ExtRefObject> retVal = new List<ExtRefObject>();
            gooseExtRefs = new List<ExtRefObject>();
            XmlNodeList nodes = XMLHandler.GetXPathNodes(fileName, "/SCL/IED/AccessPoint/Server/LDevice/LN/Inputs/ExtRef");

            foreach (XmlNode node in nodes)
            {
                try
                {
                    retVal.Add(new ExtRefObject(node));
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("GetLinksFromExtRefs : {0}", ex.Message), Category.Error);
                }
            }

            nodes = null;
            nodes = XMLHandler.GetXPathNodes(fileName, "/SCL/IED/AccessPoint/Server/LDevice/LN0/Inputs/ExtRef");
            List<string> enumNameList = new List<string>(Enum.GetNames(typeof(LogicType)));
            foreach (XmlNode node in nodes)
            {
                try
                {
                    ExtRefObject extRefObj = new ExtRefObject(node);
                    if (extRefObj.TargetSignal != null && extRefObj.TargetSignal.LogicalCondition != null)
                    {
                        // The first "!" is removed from the target's logical condition, and the
                        // rest is compared with the upper-cased LogicType names. The condition
                        // itself is not upper-cased, so only an exact upper-case name matches.
                        string t_logic = extRefObj.TargetSignal.LogicalCondition;
                        if (t_logic.Contains("!"))
                        {
                            t_logic = t_logic.Remove(t_logic.IndexOf('!'), 1);
                        }
                        int intEnum = enumNameList.FindIndex(s => s.ToUpper() == t_logic); ;
                        if (intEnum < 0)
                        {
                            // The path uses the unmodified condition. For example, source "A",
                            // condition "!FOO" and target "B", where FOO is not a LogicType name,
                            // give "A/!FOO/B".
                            extRefObj.Path = extRefObj.SourceSignal.GetSignalName() + "/" + extRefObj.TargetSignal.LogicalCondition + "/" + extRefObj.TargetSignal.GetSignalName();
                        }
                    }

                    retVal.Add(extRefObj);

                    // If this comparison throws, the object is already in the return value but not
                    // in gooseExtRefs, and the exception is reported like a parse failure.
                    if (extRefObj.SourceSignal.IEDName != extRefObj.TargetSignal.IEDName)
                    {
                        gooseExtRefs.Add(extRefObj);
                    }
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("GetLinksFromExtRefs : {0}", ex.Message), Category.Error);
                }
            }
            return retVal;
        }

        private static string fixNamespaceBug(string fileLocation)
        {
            StreamReader sr = System.IO.File.OpenText(fileLocation);
            string tempfile = fileLocation + ".tmp";
            StreamWriter sw = File.CreateText(tempfile);
            string str = XMLNS_NAMESPACE;
            while ((str = sr.ReadLine()) != null)
            {
                if (str.IndexOf("http://www.iec.ch/61850/2006/SCL") >= 0)
                    new PCMToolMessage("FIX: " + str, Category.Error);

                sw.WriteLine(str.Replace("http://www.iec.ch/61850/2006/SCL", XMLNS_NAMESPACE));
            }
            sw.Flush();
            sw.Close();
            sr.Close();
            new PCMToolMessage("FIXED: " + fileLocation, Category.Error);
            return tempfile;
        }
        

        /// <summary>
        /// Returns the OP links from the tACT Private section, keyed by the streamlined s value,
        /// with every streamlined t value for that key listed under it. It also replaces execOrder
        /// with the position of each CALL element. The file is read through the copy made by
        /// fixNamespaceBug, so the XPath runs against the rewritten namespace.
        /// </summary>
        private Dictionary<string, List<string>> GetACTLinksFromtACTPrivate(string fileName, List<string> conversionFunctions, ref Dictionary<string, int> execOrder)
        {
            Dictionary<string, List<string>> retVal = new Dictionary<string, List<string>>();
            execOrder = new Dictionary<string, int>();
            int execOrderCounter = 1;

            XmlNodeList nodes;
            XmlNodeList opNodes = null;
            List<string> logicTypes = AddLogicTypes(conversionFunctions);

            string sXPath = "//Private[@type = 'tACT']/*";
            nodes = XMLHandler.GetXPathNodes(fixNamespaceBug(fileName), sXPath);

            // If there are several LOGIC children, the last one is used, because each match
            // overwrites opNodes.
            foreach (XmlNode node in nodes)
            {
                if (String.Compare(node.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    opNodes = node.ChildNodes;
                }
            }

            // Tuple <Alias, Signal Name>
            string opSignalName = "";
            string opAliasName = "";

            if (opNodes != null)
            {
                foreach (XmlNode node in opNodes)
                {
                    opSignalName = "";
                    opAliasName = "";
                    if (String.Compare(node.LocalName, "OP", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (node.Attributes["s"] != null)
                        {
                            opAliasName = node.Attributes["s"].Value;
                            opAliasName = StreamlineActSignalName(opAliasName, logicTypes);
                        }
                        if (node.Attributes["t"] != null)
                        {
                            opSignalName = node.Attributes["t"].Value;
                            opSignalName = StreamlineActSignalName(opSignalName, logicTypes);
                        }

                        try
                        {
                            // Both names must be non-empty, so an OP missing s or t, or with an
                            // empty value, contributes no link. Repeated s values collect all of
                            // their targets in one list.
                            if (!string.IsNullOrEmpty(opAliasName) && !string.IsNullOrEmpty(opSignalName))
                            {
                                if (!retVal.ContainsKey(opAliasName))
                                {
                                    retVal.Add(opAliasName, new List<string>());
                                    retVal[opAliasName].Add(opSignalName);
                                }
                                else
                                    retVal[opAliasName].Add(opSignalName);
                            }
                        }
                        catch (Exception ex)
                        {
                            new PCMToolMessage(string.Format("GetACTLinksFromtACTPrivate : {0}", ex.Message), Category.Error);
                        }
                    }
                    else if (String.Compare(node.LocalName, "CALL", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (node.Attributes["Name"] != null)
                        {
                            // CALL positions count from 1 in document order, and each CALL with a
                            // Name takes the next number. A repeated Name is overwritten with its
                            // later position, so CALLs A, B, A give A = 3 and B = 2.
                            execOrder[node.Attributes["Name"].Value] = execOrderCounter;
                            execOrderCounter++;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// For a dotted name whose first segment is in logicFunctions, drops a leading 'I' or 'O'
        /// from the last segment. Any other name is returned unchanged.
        /// </summary>
        private string StreamlineActSignalName(string signalName, List<string> logicFunctions)
        {
            string[] signalNameSplit = signalName.Split('.');
            if (signalNameSplit.GetLength(0) > 1 && logicFunctions.Contains(signalNameSplit[0]))
            {
                // "IO".IndexOf of the first character after the last dot gives 0 for I, 1 for O
                // and -1 otherwise. Adding 2 and halving gives 1, 1 and 0 characters to skip. With
                // "X" in logicFunctions, "X.I2" becomes "X.2", "X.O1" becomes "X.1" and "X.B3" is
                // unchanged. A name ending in a dot makes Substring throw.
                int indexOfSeparator = signalName.LastIndexOf(".") + 1;
                signalName = signalName.Substring(0, indexOfSeparator) +
                    signalName.Substring(indexOfSeparator + ("IO".IndexOf(signalName.Substring(indexOfSeparator, 1)) + 2) / 2);
            }

            return signalName;
        }
    }
}
