/*
 * Reads enumeration type definitions from XML files, resolves guids for functions and signals, and
 * maps numeric AFL data type codes to IEC 61850 data types, as one part of the partial
 * CDSTypeDataDispatcher. Each enum getter turns the EnumNode elements of one file under
 * _typeDefPath into a TypeEnum list. The two StoreGuid helpers share tempGuidDic and the IED
 * object's CMTGuids property, a ':'-separated list of "name,guid" pairs. A name resolved once
 * therefore gets the same guid on later calls. iedNso must be assigned before any StoreGuid call
 * that reaches the CMTGuids lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    public partial class CDSTypeDataDispatcher : IPCMCDSTypeData
    {
        /// <summary>
        /// Queried by StoreGuid for /Tempo/Functions/Func or /Tempo/Signals/Sig nodes whose name
        /// attribute matches, only when neither CMTGuids nor tempGuidDic already holds a guid for
        /// the name.
        /// </summary>
        private XmlDocument xDoc = new XmlDocument();
        private string _xDocLoc = "";
        private Dictionary<string, IFunctionBlockType> _hwModuleFunctionTypes = new Dictionary<string, IFunctionBlockType>();
        private List<string> _invalidHWList = new List<string>();
        /// <summary>
        /// Both StoreGuid overloads dereference this on the CMTGuids path, so it has to be set
        /// before they run.
        /// </summary>
        private IPCMNavigatorStructureObject iedNso = null; //Used to store the guid references in DSO

        /// <summary>
        /// Cache from normalized name to guid, shared by both StoreGuid overloads; a name is only
        /// added when absent, so the first guid cached for a name is kept and later adds for it are
        /// skipped.
        /// </summary>
        private Dictionary<string, Guid> tempGuidDic = new Dictionary<string, Guid>();
        private Dictionary<int, string> hwModuleTypeDic = new Dictionary<int, string>();
        private Dictionary<string, Guid> lnHWModuleMapping = new Dictionary<string, Guid>();
        private List<Dictionary<string, string>> structureNumbering = new List<Dictionary<string, string>>();

        private List<Dictionary<string, string>> funcStructureNumbering = new List<Dictionary<string, string>>();
        private Dictionary<string, string> detailedSignalNameMappings = new Dictionary<string, string>();
        private Dictionary<string, string> detailedSignalDescMappings = new Dictionary<string, string>();
        private Dictionary<string, string> _namesToCategories = new Dictionary<string, string>();
        private Dictionary<string, string> _nameMappings = new Dictionary<string, string>();
        private Dictionary<string, string> _nameMappings_ansi = new Dictionary<string, string>();
        private Dictionary<string, string> _nameMappings_iec = new Dictionary<string, string>();
        private Dictionary<string, string> _descMappings = new Dictionary<string, string>();
        private Dictionary<string, string> _namesToStructures = new Dictionary<string, string>();
        public List<string> missingFBDescs = new List<string>();
        public List<string> extraProtocolSignalslist = new List<string>();

        protected Hashtable _udnTypes = new Hashtable();
        private Dictionary<string, double> _appIDCycleTimeList = new Dictionary<string, double>();
        private Dictionary<double, Dictionary<string, List<string>>> _funcTaskMappings =
            new Dictionary<double, Dictionary<string, List<string>>>();
        private string _fnBitMapFile = string.Empty;
        private System.Guid _udnNameRef = Guid.Empty;
        private int _gridVisibility = 0;
        private int signalTypeCounter = 0;
        private string iedName = string.Empty;
        private string _connpackVersion = string.Empty;
        private int _connPackMajVersion = 0;
        private bool _IFunctionBlockType_v2 = true;
        private bool _ISignalType_v3 = true;
        private string sepMappings = "~";

        private string tbName = "TIGER_CONF";
        private string exprotocol = "EXPROTOCOL";



        /// <summary>
        /// Builds the list in file order from each /EnumDefinition/EnumNode of SignalTypes.xml:
        /// TypeId is parsed as a guid, Index as an int and Value kept as text. A node lacking one
        /// of these attributes makes the attribute indexer return null and the call throw, and
        /// malformed guid or index text throws FormatException; the other enum getters here follow
        /// the same shape, each with its own file.
        /// </summary>
        public ITypeEnumList GetSignalTypeEnums()
        {
            TypeEnum signalTypeEnums = new TypeEnum();

            string signalTypesFile = Path.Combine(_typeDefPath, "SignalTypes.xml");

            XmlNodeList xSignalTypeEnums = XMLHandler.GetXPathNodes(signalTypesFile, "/EnumDefinition/EnumNode");
            foreach (XmlNode xSignalTypeEnum in xSignalTypeEnums)
            {
                EnumElement signalTypeEnum = new EnumElement(new Guid(xSignalTypeEnum.Attributes["TypeId"].Value),
                    Convert.ToInt32(xSignalTypeEnum.Attributes["Index"].Value), xSignalTypeEnum.Attributes["Value"].Value);

                signalTypeEnums.AddElement(signalTypeEnum);
            }


            return signalTypeEnums;
        }
        /// <summary>
        /// Same parsing as GetSignalTypeEnums, applied to TransformerTypes.xml.
        /// </summary>
        public ITypeEnumList GetTransformerTypeEnums()
        {
            TypeEnum transformerTypeEnums = new TypeEnum();

            string transformerTypesFile = Path.Combine(_typeDefPath, "TransformerTypes.xml");

            XmlNodeList xSignalTypeEnums = XMLHandler.GetXPathNodes(transformerTypesFile, "/EnumDefinition/EnumNode");
            foreach (XmlNode xTransformerTypeEnum in xSignalTypeEnums)
            {
                EnumElement transformerTypeEnum = new EnumElement(new Guid(xTransformerTypeEnum.Attributes["TypeId"].Value),
                    Convert.ToInt32(xTransformerTypeEnum.Attributes["Index"].Value), xTransformerTypeEnum.Attributes["Value"].Value);

                transformerTypeEnums.AddElement(transformerTypeEnum);
            }

            return transformerTypeEnums;
        }
        public ITypeEnumList GetDisplayTypeEnums()
        {
            TypeEnum displayTypeEnums = new TypeEnum();

            string displayTypesFile = Path.Combine(_typeDefPath, "DisplayTypes.xml");

            XmlNodeList xDisplayTypeEnums = XMLHandler.GetXPathNodes(displayTypesFile, "/EnumDefinition/EnumNode");
            foreach (XmlNode xDisplayTypeEnum in xDisplayTypeEnums)
            {

                EnumElement displayTypeEnum = new EnumElement(new Guid(xDisplayTypeEnum.Attributes["TypeId"].Value),
                    Convert.ToInt32(xDisplayTypeEnum.Attributes["Index"].Value), xDisplayTypeEnum.Attributes["Value"].Value);

                displayTypeEnums.AddElement(displayTypeEnum);
            }

            return displayTypeEnums;
        }

        public ITypeEnumList GetVariableTypeEnums()
        {
            TypeEnum variableTypeEnums = new TypeEnum();

            string variableTypesFile = Path.Combine(_typeDefPath, "VariableTypes.xml");

            XmlNodeList xVariableTypeEnums = XMLHandler.GetXPathNodes(variableTypesFile, "/EnumDefinition/EnumNode");
            foreach (XmlNode xVariableTypeEnum in xVariableTypeEnums)
            {
                EnumElement variableTypeEnum = new EnumElement(new Guid(xVariableTypeEnum.Attributes["TypeId"].Value),
                    Convert.ToInt32(xVariableTypeEnum.Attributes["Index"].Value), xVariableTypeEnum.Attributes["Value"].Value);

                variableTypeEnums.AddElement(variableTypeEnum);
            }

            return variableTypeEnums;
        }
        public ITypeEnumList GetUnitTypeEnums()
        {
            TypeEnum unitTypeEnums = new TypeEnum();

            string unitTypesFile = Path.Combine(_typeDefPath, "UnitTypes.xml");

            XmlNodeList xUnitTypeEnums = XMLHandler.GetXPathNodes(unitTypesFile, "/EnumDefinition/EnumNode");

            foreach (XmlNode xUnitTypeEnum in xUnitTypeEnums)
            {
                EnumElement unitTypeEnum = new EnumElement(new Guid(xUnitTypeEnum.Attributes["TypeId"].Value),
                    Convert.ToInt32(xUnitTypeEnum.Attributes["Index"].Value), xUnitTypeEnum.Attributes["Value"].Value);

                unitTypeEnums.AddElement(unitTypeEnum);
            }

            return unitTypeEnums;
        }
        /// <summary>
        /// Same parsing as GetSignalTypeEnums, applied to HousingTypeEnums.xml.
        /// </summary>
        public ITypeEnumList GetHousingTypeEnums()
        {
            TypeEnum HousingTypeEnums = new TypeEnum();

            string HousingTypesFile = Path.Combine(_typeDefPath, "HousingTypeEnums.xml");

            XmlNodeList xHousingTypeEnums = XMLHandler.GetXPathNodes(HousingTypesFile, "/EnumDefinition/EnumNode");
            foreach (XmlNode xDisplayTypeEnum in xHousingTypeEnums)
            {

                EnumElement HousingTypeEnum = new EnumElement(new Guid(xDisplayTypeEnum.Attributes["TypeId"].Value),
                    Convert.ToInt32(xDisplayTypeEnum.Attributes["Index"].Value), xDisplayTypeEnum.Attributes["Value"].Value);

                HousingTypeEnums.AddElement(HousingTypeEnum);
            }

            return HousingTypeEnums;
        }
        public ITypeEnumList GetHWModuleGroupEnums()
        {
            TypeEnum HWModuleGroupEnums = new TypeEnum();

            string HWModuleGroupEnumsFile = Path.Combine(_typeDefPath, "HWModuleGroupEnums.xml");

            XmlNodeList xHWModuleGroupEnums = XMLHandler.GetXPathNodes(HWModuleGroupEnumsFile, "/EnumDefinition/EnumNode");
            foreach (XmlNode xHWModuleGroupEnum in xHWModuleGroupEnums)
            {

                EnumElement HWModuleGroupEnum = new EnumElement(new Guid(xHWModuleGroupEnum.Attributes["TypeId"].Value),
                    Convert.ToInt32(xHWModuleGroupEnum.Attributes["Index"].Value), xHWModuleGroupEnum.Attributes["Value"].Value);

                HWModuleGroupEnums.AddElement(HWModuleGroupEnum);
            }

            return HWModuleGroupEnums;
        }

        /// <summary>
        /// Same parsing as GetSignalTypeEnums, applied to DisplayFontTypeEnums.xml.
        /// </summary>
        private ITypeEnumList GetDisplayFontTypeEnums()
        {
            TypeEnum DisplayFontTypeEnums = new TypeEnum();

            string DisplayFontTypesFile = Path.Combine(_typeDefPath, "DisplayFontTypeEnums.xml");

            XmlNodeList xDisplayFontTypeEnums = XMLHandler.GetXPathNodes(DisplayFontTypesFile, "/EnumDefinition/EnumNode");
            foreach (XmlNode xDisplayFontTypeEnum in xDisplayFontTypeEnums)
            {

                EnumElement DisplayFontTypeEnum = new EnumElement(new Guid(xDisplayFontTypeEnum.Attributes["TypeId"].Value),
                    Convert.ToInt32(xDisplayFontTypeEnum.Attributes["Index"].Value), xDisplayFontTypeEnum.Attributes["Value"].Value);

                DisplayFontTypeEnums.AddElement(DisplayFontTypeEnum);
            }

            return DisplayFontTypeEnums;
        }

        public Guid GetSymbolGuid(IFunctionBlockType fbt, ACTSymbolStandard s)
        {
            return new System.Guid();
        }

        public Guid GetSymbolGuid(IFunctionBlockType_v2 fbt, ACTSymbolStandard s)
        {
            return new System.Guid();
        }


        #region Helper method to for CreateFunctionType
        /// <summary>
        /// Starts from the folder of the assembly that defines the runtime type of
        /// nso.PCMObjectType; when that folder's parent is named PCMFrame (any case), it climbs two
        /// levels, so "Root\PCMFrame\Bin" gives "Root", and otherwise the assembly folder itself is
        /// returned.
        /// </summary>
        private string GetConPackRootDirectory(IPCMNavigatorStructureObject nso)
        {
            string path = string.Empty;
            path = Path.GetDirectoryName(Assembly.GetAssembly(nso.PCMObjectType.GetType()).Location);
            if (string.Compare(Directory.GetParent(path).Name, "PCMFrame", StringComparison.InvariantCultureIgnoreCase) == 0)
                path = Directory.GetParent(path).Parent.FullName;


            return path;
        }

        //Cloned functions will have certain guids on hardware and duping IEDs which copies the CMT but not the guids.
        private Guid StoreGuid(XmlNode xNode, string nodeName, bool isFunction)
        {
            // Resolves a guid for a function or signal node. A guid attribute on the node wins.
            // Otherwise the guid comes from the first source that knows the normalized name, in
            // this order: CMTGuids, tempGuidDic, xDoc, and finally a new random guid. A guid found
            // on any of these fallback paths is recorded in CMTGuids unless it already came from
            // there.
            Guid digitalSignalGuid = System.Guid.Empty;
            string modifiedNodeName = nodeName; //to avoid spl char problems

            // Stripping spaces, parentheses, commas and slashes turns e.g. "Trip (A), 1/2" into
            // "TripA12"; dropping commas keeps the name from clashing with the name,guid separator
            // in CMTGuids, and names differing only in these characters share one key and so one
            // guid.
            if (modifiedNodeName.Contains(" "))
            {
                modifiedNodeName = modifiedNodeName.Replace(" ", string.Empty);
            }
            if (modifiedNodeName.Contains("("))
            {
                modifiedNodeName = modifiedNodeName.Replace("(", string.Empty);
            }
            if (modifiedNodeName.Contains(")"))
            {
                modifiedNodeName = modifiedNodeName.Replace(")", string.Empty);
            }
            if (modifiedNodeName.Contains(","))
            {
                modifiedNodeName = modifiedNodeName.Replace(",", string.Empty);
            }
            if (modifiedNodeName.Contains("/"))
            {
                modifiedNodeName = modifiedNodeName.Replace("/", string.Empty);
            }

            // An explicit guid attribute bypasses CMTGuids entirely: it is neither read nor
            // written there, and it goes into the cache only if the name has no entry yet.
            if (xNode.Attributes["guid"] != null)
            {
                string guidString = xNode.Attributes["guid"].Value;
                // The seven-character "-cloned" suffix is dropped, then the last character is
                // switched: 'a' becomes 'b' and any other character becomes 'a'. For example, text
                // ending "1a-cloned" yields a guid ending "1b", so the clone's guid is derived
                // from the guid it was copied from.
                if (guidString.EndsWith("-cloned"))
                {
                    guidString = guidString.Remove(guidString.Length - 7);
                    if (guidString.EndsWith("a"))
                    {
                        guidString = guidString.Remove(guidString.Length - 1);
                        guidString = guidString.Insert(guidString.Length, "b");
                    }
                    else
                    {
                        guidString = guidString.Remove(guidString.Length - 1);
                        guidString = guidString.Insert(guidString.Length, "a");
                    }
                }
                // Guid parsing throws FormatException if the remaining text is not a valid guid.
                digitalSignalGuid = new Guid(guidString);
                if (!tempGuidDic.ContainsKey(modifiedNodeName))
                {
                    tempGuidDic.Add(modifiedNodeName, digitalSignalGuid);
                }
            }
            else
            {
                // Creates the CMTGuids property on first use so the read below and the write at
                // the end have a property to work on.
                if (!iedNso.Dso.HasProperty("CMTGuids")) iedNso.Dso.CreatePropertySpec(new PropertySpec("CMTGuids", typeof(string)));
                if (iedNso.Dso.GetPropertyValue("CMTGuids") != null)
                {
                    string TmpCMTGuidsstr = iedNso.Dso.GetPropertyValue("CMTGuids").ToString();
                    // Matching compares the name part of each entry exactly. The first entry whose
                    // name equals the name wins.
                    if (TmpCMTGuidsstr.Contains(modifiedNodeName))
                    {
                        string[] TmpCMTGuid = TmpCMTGuidsstr.Split(':');
                        for (int i = 0; i < TmpCMTGuid.Length; i++)
                        {
                            if (TmpCMTGuid[i].Split(',')[0] == modifiedNodeName)
                            {
                                digitalSignalGuid = new Guid(TmpCMTGuid[i].Split(',')[1]);
                                break;
                            }
                        }
                    }
                }



                // Reached only when CMTGuids held no exact entry for the name. A name found in
                // CMTGuids returns straight away, without touching the cache or rewriting the
                // property.
                if (digitalSignalGuid.CompareTo(System.Guid.Empty) == 0)
                {
                    if (tempGuidDic.ContainsKey(modifiedNodeName))
                    {
                        digitalSignalGuid = tempGuidDic[modifiedNodeName];
                    }
                    else
                    {
                        XmlNodeList xGuidNodes;
                        if (isFunction)
                            xGuidNodes = XMLHandler.GetXPathNodes(xDoc, "/Tempo/Functions/Func[@name = '" + modifiedNodeName + "']");
                        else
                            xGuidNodes = XMLHandler.GetXPathNodes(xDoc, "/Tempo/Signals/Sig[@name = '" + modifiedNodeName + "']");

                        // With no matching node a fresh random guid is made; since it is then
                        // cached and written to CMTGuids, later calls for the same name return it
                        // instead of creating another.
                        if (xGuidNodes.Count == 0)
                        {
                            digitalSignalGuid = Guid.NewGuid();
                        }
                        else
                        {
                            digitalSignalGuid = new Guid(xGuidNodes[0].InnerText);
                        }
                        if (!tempGuidDic.ContainsKey(modifiedNodeName))
                            tempGuidDic.Add(modifiedNodeName, digitalSignalGuid);

                    }
                    // Appends in the "name,guid" form parsed above, with ':' between pairs; the
                    // Contains check skips an exact duplicate pair, so the property does not grow
                    // on repeated calls.
                    string tmpGuid = modifiedNodeName + "," + digitalSignalGuid.ToString();
                    string cmtGuids = string.Empty;
                    if (iedNso.Dso.GetPropertyValue("CMTGuids") != null)
                        cmtGuids = iedNso.Dso.GetPropertyValue("CMTGuids").ToString();

                    if (string.IsNullOrEmpty(cmtGuids))
                        cmtGuids = tmpGuid;
                    else if (!cmtGuids.Contains(tmpGuid))
                    {
                        cmtGuids = cmtGuids + ":" + tmpGuid;
                    }
                    iedNso.Dso.SetPropertyValue("CMTGuids", cmtGuids);
                }
            }
            return digitalSignalGuid;
        }

        /// <summary>
        /// Same normalization and lookup as the XmlNode overload, but it always starts from
        /// CMTGuids. When neither CMTGuids, the cache nor xDoc knows the name, it uses the caller's
        /// guidString in place of a random guid. guidString is parsed only on that path, where
        /// malformed text throws FormatException.
        /// </summary>
        private Guid StoreGuid(string nodeName, bool isFunction, string guidString)
        {
            Guid digitalSignalGuid = System.Guid.Empty;
            string modifiedNodeName = nodeName; //to avoid spl char problems

            if (modifiedNodeName.Contains(" "))
            {
                modifiedNodeName = modifiedNodeName.Replace(" ", string.Empty);
            }
            if (modifiedNodeName.Contains("("))
            {
                modifiedNodeName = modifiedNodeName.Replace("(", string.Empty);
            }
            if (modifiedNodeName.Contains(")"))
            {
                modifiedNodeName = modifiedNodeName.Replace(")", string.Empty);
            }
            if (modifiedNodeName.Contains(","))
            {
                modifiedNodeName = modifiedNodeName.Replace(",", string.Empty);
            }
            if (modifiedNodeName.Contains("/"))
            {
                modifiedNodeName = modifiedNodeName.Replace("/", string.Empty);
            }
            //Load Guids for functions and signals from DSO
            if (!iedNso.Dso.HasProperty("CMTGuids")) iedNso.Dso.CreatePropertySpec(new PropertySpec("CMTGuids", typeof(string)));
            if (iedNso.Dso.GetPropertyValue("CMTGuids") != null)
            {
                string TmpCMTGuidsstr = iedNso.Dso.GetPropertyValue("CMTGuids").ToString();
                if (TmpCMTGuidsstr.Contains(modifiedNodeName))
                {
                    string[] TmpCMTGuid = TmpCMTGuidsstr.Split(':');
                    for (int i = 0; i < TmpCMTGuid.Length; i++)
                    {
                        if (TmpCMTGuid[i].Split(',')[0] == modifiedNodeName)
                        {
                            digitalSignalGuid = new Guid(TmpCMTGuid[i].Split(',')[1]);
                            break;
                        }
                    }
                }
            }

            if (digitalSignalGuid.CompareTo(System.Guid.Empty) == 0)
            {
                if (tempGuidDic.ContainsKey(modifiedNodeName))
                {
                    digitalSignalGuid = tempGuidDic[modifiedNodeName];
                }
                else
                {
                    XmlNodeList xGuidNodes;
                    if (isFunction)
                        xGuidNodes = XMLHandler.GetXPathNodes(xDoc, "/Tempo/Functions/Func[@name = '" + modifiedNodeName + "']");
                    else
                        xGuidNodes = XMLHandler.GetXPathNodes(xDoc, "/Tempo/Signals/Sig[@name = '" + modifiedNodeName + "']");

                    if (xGuidNodes.Count == 0)
                    {
                        digitalSignalGuid = new Guid(guidString);
                    }
                    else
                    {
                        digitalSignalGuid = new Guid(xGuidNodes[0].InnerText);
                    }

                    if (!tempGuidDic.ContainsKey(modifiedNodeName))
                        tempGuidDic.Add(modifiedNodeName, digitalSignalGuid);

                }
                string tmpGuid = modifiedNodeName + "," + digitalSignalGuid.ToString();
                string cmtGuids = string.Empty;
                if (iedNso.Dso.GetPropertyValue("CMTGuids") != null)
                    cmtGuids = iedNso.Dso.GetPropertyValue("CMTGuids").ToString();

                if (string.IsNullOrEmpty(cmtGuids))
                    cmtGuids = tmpGuid;
                else if (!cmtGuids.Contains(tmpGuid))
                {
                    cmtGuids = cmtGuids + ":" + tmpGuid;
                }
                iedNso.Dso.SetPropertyValue("CMTGuids", cmtGuids);
            }
            return digitalSignalGuid;
        }
        #endregion

        /// <summary>
        /// Returns the table itself rather than a copy, so callers share and can change the same
        /// instance.
        /// </summary>
        public Hashtable DisplayNodeTypes
        {
            get { return _displayNodeTypes; }
        }

        /// <summary>
        /// Translates a AFLDatatype to an IEC 61850 common datatype.
        /// </summary>
        /// <param name="AFLDatatype">The AFL dataype</param>
        /// <returns>An IEC61850CommonDataType </returns>
        public IEC61850DataType[] TranslateAFLDatatypeTo61850(Int32 AFLDatatype)
        {
            // Always yields a one-element array; codes 2 and 3 both give Unicode32, and any code
            // without a case, such as 0, 9, 10, 11 or a negative value, gives None, e.g. 12 gives
            // Int8u while 10 gives None.
            List<IEC61850DataType> result = new List<IEC61850DataType>();
            switch (AFLDatatype)
            {
                case 1: //bool
                    result.Add(IEC61850DataType.Boolean);
                    break;
                case 2: // int
                    result.Add(IEC61850DataType.Unicode32);
                    break;
                case 3: // int32
                    result.Add(IEC61850DataType.Unicode32);
                    break;
                case 4: // float
                    result.Add(IEC61850DataType.Float);
                    break;
                case 5: // double
                    result.Add(IEC61850DataType.Double);
                    break;
                case 6: // string
                    result.Add(IEC61850DataType.VisString255);
                    break;
                case 7: // int64
                    result.Add(IEC61850DataType.Int64);
                    break;
                case 8: // guid
                    result.Add(IEC61850DataType.OctetString);
                    break;
                case 12: // byte
                    result.Add(IEC61850DataType.Int8u);
                    break;
                default:
                    result.Add(IEC61850DataType.None);
                    break;
            }
            return result.ToArray();
        }
    }
}
