/*
 * Reads XML type definition files under _typeDefPath and turns them into CDS type objects: display
 * types with their fonts, housing types with supported hardware modules and slot rules, LHMI
 * display node types linked to function block types, and a set of enum lists. Most enum readers
 * share one pattern: read /EnumDefinition/EnumNode from one file and build one EnumElement per
 * node from TypeId, Index and Value. GetHousingTypes looks module types up in _hardwareModuleTypes
 * and calls GetHwModuleTypeEnums, which rebuilds hwModuleTypeDic as a side effect.
 * GetDisplayNodeTypes and GetFunctionTypeEnums read the shared _functionBlockTypes collection and
 * the _IFunctionBlockType_v2 flag. A missing attribute or a malformed number or Guid surfaces as
 * an exception to the caller.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

#endregion Using Directives

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    public partial class CDSTypeDataDispatcher : IPCMCDSTypeData
    {
        #region Public Properties

        /// <summary>
        /// Builds a Hashtable of DisplayType objects keyed by their TypeID Guid from
        /// DisplayTypesHash.xml, each carrying the fonts listed for it. The values for each type
        /// are staged in the class's _dis* fields, so after the call those fields hold the values
        /// of the last display type read.
        /// </summary>
        private Hashtable GetDisplayTypes()
        {
            Hashtable types = new Hashtable();
            XmlNodeList typeNodeList;
            string definitionPath = String.Empty;
            XmlNodeList myNodes = null;
            List<DisplayFontType> fonts = new List<DisplayFontType>();
            DisplayFontType df = null;
            string fileName = string.Empty;
            string LHMIFonts = string.Empty;
            string type = string.Empty;
            string desc = string.Empty;
            int id = 0;
            int nType = 0;
            Guid typeId = Guid.Empty;
            LHMIFontType lhmiType;
            string orderCode = string.Empty;
            try
            {
                // When IsAnsi is true the whole order code version string is kept; otherwise only
                // its second character is, e.g. a version string "1D2" gives "D". If the lookup
                // throws or the string is shorter than two characters, the empty catch leaves
                // orderCode empty, so the Large override below never applies.
                orderCode = IsAnsi(this.iedNso) ? DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetOrderCodeVersion(this.iedNso) : DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetOrderCodeVersion(this.iedNso).Substring(1, 1);
            }
            catch { }
			// Reading the file and building every DisplayType share one try. A missing file, a
			// missing attribute (NullReferenceException on .Value) or a bad number or Guid stops
			// the whole read, and the exception reaches the caller, so no partly filled table is
			// returned.
			try
            {
                string path = Path.Combine(_typeDefPath, "DisplayTypesHash.xml");
                typeNodeList = XMLHandler.GetXPathNodes(path, "/DisplayTypes/DisplayType");

                // Font folders are resolved against the directory part of _typeDefPath, not
                // against _typeDefPath itself, because Path.GetDirectoryName drops the last path
                // segment.
                definitionPath = Path.GetDirectoryName(_typeDefPath);

                foreach (XmlNode typeNode in typeNodeList)
                {
                    fonts = new List<DisplayFontType>();
                    // Every attribute read here is required and has no default, so one absent
                    // attribute on any DisplayType aborts the whole method.
                    _disName = typeNode.Attributes["Name"].Value;
                    _disTypeID = new Guid(typeNode.Attributes["TypeID"].Value);
                    _disNoOfLEDs = Convert.ToInt32(typeNode.Attributes["NoOfLEDs"].Value);
                    _disDescription = typeNode.Attributes["Description"].Value;
                    _disType = Convert.ToInt32(typeNode.Attributes["Type"].Value);
                    _disCharacterHeight = Convert.ToInt32(typeNode.Attributes["CharacterHeight"].Value);
                    _disCharacterWidth = Convert.ToInt32(typeNode.Attributes["CharacterWidth"].Value);
                    _disDisplayHeight = Convert.ToInt32(typeNode.Attributes["DisplayHeight"].Value);
                    _disDisplayWidth = Convert.ToInt32(typeNode.Attributes["DisplayWidth"].Value);
                    _disDisplayXOffset = Convert.ToInt32(typeNode.Attributes["DisplayXOffset"].Value);
                    _disDisplayYOffset = Convert.ToInt32(typeNode.Attributes["DisplayYOffset"].Value);
                    _disMeasCharHeight = Convert.ToInt32(typeNode.Attributes["MeasCharHeight"].Value);
                    // The attribute names mix Meas and Measure prefixes (MeasCharHeight,
                    // MeasureCharWidth, MeasValueMaxChars), so the XML must use exactly these
                    // spellings.
                    _disMeasCharWidth = Convert.ToInt32(typeNode.Attributes["MeasureCharWidth"].Value);
                    _disMeasMaxChars = Convert.ToInt32(typeNode.Attributes["MeasureMaxChars"].Value);
                    _disMeasNameMaxChars = Convert.ToInt32(typeNode.Attributes["MeasureNameMaxChars"].Value);
                    _disMeasUnitMaxChars = Convert.ToInt32(typeNode.Attributes["MeasureUnitMaxChars"].Value);
                    _disMeasValueMaxChars = Convert.ToInt32(typeNode.Attributes["MeasValueMaxChars"].Value);
                    _disSymbolSize = Convert.ToInt32(typeNode.Attributes["SymbolSize"].Value);
                    _disTextMaxChars = Convert.ToInt32(typeNode.Attributes["TextMaxChars"].Value);

                    // This applies only to the display named "Large" when the order code is "D".
                    // It replaces the height, width and Y offset read from the file with the fixed
                    // values below before the DisplayType is built. All other attributes stay as
                    // read.
                    if (orderCode == "D" && _disName == "Large")
                    {
                        _disDisplayHeight = 118;
                        _disDisplayWidth = 135;
                        _disDisplayYOffset = 1;
                    }
                    // A display type without child nodes gets an empty font array.
                    if (typeNode.HasChildNodes)
                    {
                        // The query starts with //, so it searches the whole document rather than
                        // this node's children and picks fonts by display name. If two DisplayType
                        // elements share a Name, each of them receives the fonts of both.
                        myNodes = typeNode.SelectNodes("//DisplayType[@Name='" + _disName + "']/DisplayFontTypes/DisplayFontType");
                        if (myNodes != null)
                        {
                            // LHMIFontsPath is read only when font nodes exist. Each font file is
                            // then resolved as definitionPath, then LHMIFontsPath, then FileName.
                            LHMIFonts = Path.Combine(definitionPath, typeNode.Attributes["LHMIFontsPath"].Value);
                            foreach (XmlNode defNode in myNodes)
                            {
                                fileName = Path.Combine(LHMIFonts, defNode.Attributes["FileName"].Value);
                                id = int.Parse(defNode.Attributes["FontID"].Value);
                                nType = int.Parse(defNode.Attributes["Type"].Value);
                                desc = defNode.Attributes["Description"].Value;
                                type = defNode.Attributes["Name"].Value;
                                typeId = new Guid(defNode.Attributes["TypeID"].Value);
                                // The same Type number is passed both as the raw int and cast to
                                // LHMIFontType; the cast does not check that the number names a
                                // defined enum member.
                                lhmiType = (LHMIFontType)nType;
                                // The font's Name value is passed twice to the constructor, as the
                                // sixth and the ninth argument.
                                df = new DisplayFontType(fileName, id, nType, desc, type, this, typeId, lhmiType, type, false);
                                // The fonts list is created anew for each display type, so each
                                // type is built only from the fonts read for it.
                                fonts.Add(df);
                            }
                        }
                    }
                    // The DisplayType is built from the staged field values plus an empty string
                    // and false. The fonts collected for this type are copied into an
                    // IDisplayFontType array.
                    DisplayType disType = new DisplayType(this, _disTypeID, _disName, _disDescription, _disCharacterHeight, _disCharacterWidth,
                        _disDisplayHeight, _disDisplayWidth, _disDisplayXOffset, _disDisplayYOffset, _disMeasCharHeight, _disMeasCharWidth,
                        _disMeasMaxChars, _disMeasNameMaxChars, _disMeasUnitMaxChars, _disMeasValueMaxChars, _disNoOfLEDs, _disSymbolSize,
                        _disTextMaxChars, _disType, "", false, (IDisplayFontType[])fonts.ToArray());
                    // Hashtable.Add throws ArgumentException on a repeated TypeID, which ends the
                    // read through the catch below.
                    types.Add(_disTypeID, disType);
                }
            }
            catch (Exception ex)
            {
                // The original exception object is thrown again, so callers see the underlying
                // error type rather than a wrapped one.
                PCMToolMessage resultEvent = new PCMToolMessage("Could not get GDE display type data", Category.Error);
                throw ex;
            }
            return types;
        }

        /// <summary>
        /// Collects the distinct Name values of the Signal elements under every NodeType in
        /// NodeTypeHash.xml, in first-seen order. A name repeated across node types is kept once.
        /// Each Contains check scans the list, so the cost grows with the square of the signal
        /// count. A missing file makes Load throw.
        /// </summary>
        private List<string> GetDisplayNodeTypeSignalNames()
        {
            List<string> displayNodeTypeSignalNames = new List<string>();

            XmlDocument nodeDoc = new XmlDocument();
            nodeDoc.Load(Path.Combine(_typeDefPath, "NodeTypeHash.xml"));
            XmlNodeList signalNodes = XMLHandler.GetXPathNodes(nodeDoc, "/NodeTypes/NodeType/Signal");

            foreach (XmlNode signalNode in signalNodes) {
                if (!displayNodeTypeSignalNames.Contains(signalNode.Attributes["Name"].Value))
                   displayNodeTypeSignalNames.Add(signalNode.Attributes["Name"].Value);
            }
            // Clearing the local reference only drops it early; the document is then reclaimed by
            // normal garbage collection.
            nodeDoc = null;
            return displayNodeTypeSignalNames;
        }

        /// <summary>
        /// Builds HousingType objects keyed by their Name from HousingTypes.xml and attaches
        /// supported hardware module types and slot configurations. It has no try/catch, so any
        /// file or parse failure goes straight to the caller. Module types are looked up in
        /// _hardwareModuleTypes rather than created, so that collection must already be filled.
        /// </summary>
        private Hashtable GetHousingTypes()
        {

            Hashtable types = new Hashtable();
            XmlNodeList housingTypeList;
            XmlNodeList slotList;

            string definitionPath = Path.Combine(_typeDefPath, "HousingTypes.xml");
            housingTypeList = XMLHandler.GetXPathNodes(definitionPath, "/HWT/HWConfig/HousingVariants/HousingVariant");

            string front;
            string rear;
            bool contiguous;
            int noOfSlots;
            int type;
            string description;
            string name;
            Guid typeId;

            ITypeEnumList hwTypeList; //List of enums containing IHardwareModulType object IDs (which are strings)

            //Get ALL possible hardware module types (this list will be filtered for each individual housing type
            //as the hwMod collection contains indexes for SUPPORTED hardware module typs only....
            foreach (XmlNode housingType in housingTypeList)
            {
                front = housingType.Attributes["FrontBitmap"].Value;
                rear = housingType.Attributes["RearBitmap"].Value;
                // Convert.ToBoolean accepts only "True" or "False" in any letter case, with
                // surrounding whitespace allowed; text such as "1" throws FormatException.
                contiguous = Convert.ToBoolean(housingType.Attributes["Contiguous"].Value);
                noOfSlots = Convert.ToInt32(housingType.Attributes["NoOfSlots"].Value);
                type = Convert.ToInt32(housingType.Attributes["Type"].Value);
                description = housingType.Attributes["Description"].Value;
                name = housingType.Attributes["Name"].Value;
                typeId = new Guid(housingType.Attributes["TypeId"].Value);
                HousingType ht = new HousingType(front, rear, contiguous, noOfSlots, type, description, name,
                    this, typeId, "", false);

                // SupportedHW is a comma list of enum indexes; e.g. "2,5" gives 2 and 5. Each
                // index is mapped through the HW module enum to an object id, and that id is the
                // key into _hardwareModuleTypes. An empty attribute splits to one empty string,
                // which Convert.ToInt32 rejects with FormatException.
                string[] hwIndexValues = housingType.Attributes["SupportedHW"].Value.Split(',');
                // This runs once per housing variant, so it rereads HWModuleTypes.xml and clears
                // and refills hwModuleTypeDic each time.
                hwTypeList = GetHwModuleTypeEnums();
                foreach (string hwType in hwIndexValues)
                {
                    // An index whose object id has no entry in _hardwareModuleTypes is skipped
                    // instead of raising an error.
                    if (_hardwareModuleTypes[hwTypeList.GetObjectId(Convert.ToInt32(hwType))] != null)
                        ht.AddModuleType((IHardwareModuleType)_hardwareModuleTypes[hwTypeList.GetObjectId(Convert.ToInt32(hwType))]);
                }

                //Slot
                slotList = housingType.SelectNodes("SlotRules/Slot");
                // The slot path is relative to the housing node, so only this variant's SlotRules
                // are read.
                foreach (XmlNode slot in slotList)
                {
                    // A slot without a Name attribute is given the name "Undefined"; the two
                    // branches differ only in that argument. Every slot also receives the
                    // housing's Name as its last argument.
                    if (slot.Attributes["Name"] == null)
                        ht.AddHousingConfiguration(new SlotConfigurationDescriptor(
                                Convert.ToBoolean(slot.Attributes["FixedPosition"].Value),
                                Convert.ToInt32(slot.Attributes["CardGroup"].Value),
                                Convert.ToInt32(slot.Attributes["CardType"].Value),
                                Convert.ToBoolean(slot.Attributes["Optional"].Value),
                                Convert.ToInt32(slot.Attributes["No"].Value),
                                this, new Guid(slot.Attributes["TypeId"].Value), 
                                "Undefined", name
											
                                ));
                    else
                        ht.AddHousingConfiguration(new SlotConfigurationDescriptor(
                                Convert.ToBoolean(slot.Attributes["FixedPosition"].Value),
                                Convert.ToInt32(slot.Attributes["CardGroup"].Value),
                                Convert.ToInt32(slot.Attributes["CardType"].Value),
                                Convert.ToBoolean(slot.Attributes["Optional"].Value),
                                Convert.ToInt32(slot.Attributes["No"].Value),
                                this, new Guid(slot.Attributes["TypeId"].Value), 
                                slot.Attributes["Name"].Value, name
											
                                ));
                }
                // Housings are keyed by their Name string, unlike display types, which are keyed
                // by Guid. A repeated Name makes Hashtable.Add throw.
                types.Add(name, ht);
            }
            return types;
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Shows the pattern the file-based enum readers share: read /EnumDefinition/EnumNode from
        /// one file under _typeDefPath and add one EnumElement per node, in document order. Each
        /// element is built from the node's TypeId Guid, its integer Index and its Value text. A
        /// fresh TypeEnum is built and the file reread on every call, and a missing attribute or a
        /// malformed Guid or number throws.
        /// </summary>
        public ITypeEnumList GetAnalogInputTypeEnums()
        {
            TypeEnum analogInputTypes = new TypeEnum();
            EnumElement enumElement;
            string definitionPath = Path.Combine(_typeDefPath, "AnalogInputTypes.xml");
            XmlNodeList aiTypeNodeList = XMLHandler.GetXPathNodes(definitionPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode aIType in aiTypeNodeList)
            {
                enumElement = new EnumElement(new Guid(aIType.Attributes["TypeId"].Value),
                    Convert.ToInt32(aIType.Attributes["Index"].Value),
                    aIType.Attributes["Value"].Value);
                // This method does not check Index values for duplicates or gaps; any such rule is
                // left to TypeEnum.AddElement.
                analogInputTypes.AddElement(enumElement);
            }
            return analogInputTypes;
        }

        public ITypeEnumList GetChannelTypeEnums()
        {
            TypeEnum channelTypes = new TypeEnum();
            EnumElement enumElement;
            string definitionPath = Path.Combine(_typeDefPath, "ChannelTypes.xml");
            XmlNodeList channelTypeList = XMLHandler.GetXPathNodes(definitionPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode channelType in channelTypeList)
            {
                // As in the other readers, all three attributes are required on every EnumNode;
                // one node without Index or TypeId fails the whole list.
                enumElement = new EnumElement(new Guid(channelType.Attributes["TypeId"].Value),
                    Convert.ToInt32(channelType.Attributes["Index"].Value),
                    channelType.Attributes["Value"].Value);
                channelTypes.AddElement(enumElement);
            }
            return channelTypes;
        }

        public ITypeEnumList GetConnectionTypeEnums()
        {
            TypeEnum connectionTypes = new TypeEnum();
            EnumElement enumElement;

            string definitionPath = Path.Combine(_typeDefPath, "ConnectionTypes.xml");
            XmlNodeList ctNodeList = XMLHandler.GetXPathNodes(definitionPath, "/EnumDefinition/EnumNode");

            foreach (XmlNode cType in ctNodeList)
            {
                // Nodes become elements strictly in file order, so the order of the returned list
                // follows the XML.
                enumElement = new EnumElement(new Guid(cType.Attributes["TypeId"].Value),
                    Convert.ToInt32(cType.Attributes["Index"].Value),
                    cType.Attributes["Value"].Value);
                connectionTypes.AddElement(enumElement);
            }
            return connectionTypes;
        }

        public ITypeEnumList GetDataTypeEnums()
        {
            TypeEnum dataTypes = new TypeEnum();
            EnumElement enumElement;

            string definitionPath = Path.Combine(_typeDefPath, "DataTypes.xml");
            XmlNodeList dtNodeList = XMLHandler.GetXPathNodes(definitionPath, "/EnumDefinition/EnumNode");

            foreach (XmlNode dType in dtNodeList)
            {
                enumElement = new EnumElement(new Guid(dType.Attributes["TypeId"].Value),
                    Convert.ToInt32(dType.Attributes["Index"].Value),
                    dType.Attributes["Value"].Value);
                dataTypes.AddElement(enumElement);
            }
            return dataTypes;
        }

        /// <summary>
        /// Follows the same EnumNode pattern; a file with no EnumNode elements yields an empty list
        /// instead of an error.
        /// </summary>
        public ITypeEnumList GetDeviceTypeEnums()
        {
            TypeEnum deviceTypes = new TypeEnum();
            EnumElement enumElement;

            string definitionPath = Path.Combine(_typeDefPath, "DeviceTypes.xml");
            XmlNodeList deviceTypeNodeList = XMLHandler.GetXPathNodes(definitionPath, "/EnumDefinition/EnumNode");

            foreach (XmlNode deviceType in deviceTypeNodeList)
            {
                enumElement = new EnumElement(new Guid(deviceType.Attributes["TypeId"].Value),
                    Convert.ToInt32(deviceType.Attributes["Index"].Value),
                    deviceType.Attributes["Value"].Value);
               deviceTypes.AddElement(enumElement);
            }
            return deviceTypes;
        }

        public ITypeEnumList GetColourTypeEnums()
        {
            TypeEnum colourTypes = new TypeEnum();
            EnumElement enumElement;
            string definitionPath = Path.Combine(_typeDefPath, "ColourTypes.xml");
            XmlNodeList colourTypeList = XMLHandler.GetXPathNodes(definitionPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode colourType in colourTypeList)
            {
                enumElement = new EnumElement(new Guid(colourType.Attributes["TypeId"].Value),
                    Convert.ToInt32(colourType.Attributes["Index"].Value),
                    colourType.Attributes["Value"].Value);
                colourTypes.AddElement(enumElement);
            }
            return colourTypes;
        }

        /// <summary>
        /// This reads NodeTypes.xml, a different file from the NodeTypeHash.xml that
        /// GetDisplayNodeTypes and GetDisplayNodeTypeSignalNames load.
        /// </summary>
        public ITypeEnumList GetDisplayNodeTypeEnums()
        {
            TypeEnum nodeTypes = new TypeEnum();
            EnumElement enumElement;

            string definitionPath = Path.Combine(_typeDefPath, "NodeTypes.xml");
            XmlNodeList nodeTypeList = XMLHandler.GetXPathNodes(definitionPath, "/EnumDefinition/EnumNode");

            foreach (XmlNode nodeType in nodeTypeList)
            {
                enumElement = new EnumElement(new Guid(nodeType.Attributes["TypeId"].Value),
                    Convert.ToInt32(nodeType.Attributes["Index"].Value),
                    nodeType.Attributes["Value"].Value);
                nodeTypes.AddElement(enumElement);
            }
            return nodeTypes;
        }

        public ITypeEnumList GetDisplayPageTypeEnums()
        {
            TypeEnum pageTypes = new TypeEnum();
            EnumElement enumElement;

            string definitionPath = Path.Combine(_typeDefPath, "PageTypes.xml");
            XmlNodeList pageTypeList = XMLHandler.GetXPathNodes(definitionPath, "/EnumDefinition/EnumNode");

            foreach (XmlNode pageType in pageTypeList)
            {
                enumElement = new EnumElement(new Guid(pageType.Attributes["TypeId"].Value),
                    Convert.ToInt32(pageType.Attributes["Index"].Value),
                    pageType.Attributes["Value"].Value);
                pageTypes.AddElement(enumElement);
            }
            return pageTypes;
        }

        /// <summary>
        /// Builds DisplayNodeType objects from NodeTypeHash.xml, keyed by the TypeId attribute as a
        /// string, and links each one to function block types named in its optional FBNames list.
        /// It reads _functionBlockTypes and _IFunctionBlockType_v2. If that collection is empty,
        /// node types are still created but get no function blocks.
        /// </summary>
        private Hashtable GetDisplayNodeTypes()
        {
            Hashtable types = new Hashtable();

            XmlDocument nodeDoc = new XmlDocument();
            nodeDoc.Load(Path.Combine(_typeDefPath, "NodeTypeHash.xml"));
            XmlNodeList nodeTypeList = XMLHandler.GetXPathNodes(nodeDoc, "/NodeTypes/NodeType");

            // Create the primary xpath document from the IED
            XmlDocument valueDoc = new XmlDocument();
            // The IED's file from GetADFilePath is loaded as well; a missing or invalid file there
            // makes the method throw before any node type is built.
            string primID = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetADFilePath(iedNso);
            valueDoc.Load(primID);
            string typeId;
            string name;
            string description;
            string fbNames;
            LHMINodeType type;
            DisplayNodeType disNodeType;
            List<string> nodeTypeList_FB;
            List<Guid> signalNodes;
            foreach (XmlNode nodeTypeNode in nodeTypeList)
            {
                typeId = nodeTypeNode.Attributes["TypeId"].Value;
                name = nodeTypeNode.Attributes["Name"].Value;
                description = nodeTypeNode.Attributes["Description"].Value;
                fbNames = String.Empty;
                // FBNames is optional; without it fbNames stays empty and the node type is added
                // with no function block types.
                if (nodeTypeNode.Attributes["FBNames"] != null)
                    fbNames = nodeTypeNode.Attributes["FBNames"].Value;
                // This attribute is the lower-case "type". Its number is cast to LHMINodeType
                // without a range check.
                type = (LHMINodeType)Convert.ToInt32(nodeTypeNode.Attributes["type"].Value);
                disNodeType = new DisplayNodeType(this, typeId, name, description, type, false);
                if (fbNames != "") {
                    // FBNames is a comma list of internal function block type names; e.g. "A,B"
                    // starts two separate searches. Names are not trimmed, so a space after a
                    // comma becomes part of the next name.
                    nodeTypeList_FB = new List<string>(fbNames.Split(','));
                    signalNodes = new List<Guid>();
                    // Every non-comment child of the NodeType is treated as a signal and must
                    // carry a TypeId Guid. These ids form the set that a function block's output
                    // signals are matched against.
                    foreach (XmlNode sigNode in nodeTypeNode.ChildNodes)
                    {
                        if (sigNode.NodeType != System.Xml.XmlNodeType.Comment)
                            signalNodes.Add(new Guid(sigNode.Attributes["TypeId"].Value));
                    }
                    foreach (string nodeTypeName in nodeTypeList_FB) {
                        // The flag chooses which interface and which visibility enum the function
                        // block values are read through; both branches apply the same matching
                        // rule.
                        if (_IFunctionBlockType_v2)
                        {
                            bool foundSig = false;
                            // Entries are enumerated as DictionaryEntry pairs, so candidates are
                            // tried in the dictionary's enumeration order, and only the first
                            // block that qualifies is added for each name.
                            foreach (var item in _functionBlockTypes)
                            {
                                var objectElement = (DictionaryEntry)item;
                                if ((objectElement.Value as IFunctionBlockType_v2).InternalTypeName == nodeTypeName)
                                {
                                    ISignalType[] signalTypeDescriptor = (objectElement.Value as IFunctionBlockType_v2).GetSignalTypeDescriptors(Direction.Out);
                                    foreach (ISignalType signaltype in signalTypeDescriptor)
                                    {
                                        ISignalType sigType = signaltype as ISignalType;
                                        // A block qualifies when at least one of its Out signals
                                        // has the inLHMI bit set in its Visibility and its
                                        // TypeObjectId is one of this node's signal ids. A block
                                        // with the right name but no such signal is passed over,
                                        // and the scan moves on to later entries.
                                        if (((Visibility32_v2)sigType.Visibility & Visibility32_v2.inLHMI) != 0 && signalNodes.Contains(sigType.TypeObjectId)) //signaltype is refer To 32 bit visibility.
                                        {
                                            disNodeType.AddFunctionBlockTypes(objectElement.Value as IFunctionBlockType_v2);
                                            foundSig = true;
                                            // The break ends the signal loop, and foundSig then
                                            // ends the search for this name, so each name in
                                            // FBNames adds at most one block.
                                            break;
                                        }
                                    }
                                }
                                if (foundSig)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            bool foundSig = false;
                            foreach (var item in _functionBlockTypes)
                            {
                                var objectElement = (DictionaryEntry)item;
                                if ((objectElement.Value as IFunctionBlockType).InternalTypeName == nodeTypeName) 
                                {
                                    ISignalType[] signalTypeDescriptor = (objectElement.Value as IFunctionBlockType).GetSignalTypeDescriptors(Direction.Out);
                                    foreach (ISignalType signaltype in signalTypeDescriptor)
                                    {
                                        ISignalType sigType = signaltype as ISignalType;
                                        // Mirrors the check above through Visibility32_v1, using
                                        // that enum's inLHMI flag.
                                        if (((Visibility32_v1)sigType.Visibility & Visibility32_v1.inLHMI) != 0 && signalNodes.Contains(sigType.TypeObjectId))
                                        {
                                            disNodeType.AddFunctionBlockTypes(objectElement.Value as IFunctionBlockType);
                                            foundSig = true;
                                            break;
                                        }																		  
                                    }
                                }
                                if (foundSig)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                // A repeated TypeId makes Hashtable.Add throw; with no catch here, the exception
                // reaches the caller.
                types.Add(typeId, disNodeType);
            }

            nodeDoc = null;
            valueDoc = null;
            return types;
        }

        /// <summary>
        /// Maps an LHMI node type to a short tag string through a fixed table. Several node types
        /// share one tag, and many map to an empty string. For example, DisconnectorNode,
        /// BusBarDisconnectorNode, BusBarDisconnectorNode2, GroundingEquipmentNode and
        /// LineEarthingDeviceNode all give "DIS".
        /// </summary>
        private string Get61850NodeType(LHMINodeType nodeType)
        {

            switch (nodeType)
            {
                case LHMINodeType.None:
                    return string.Empty;
                case LHMINodeType.CommercialMeasNodeGroup:
                    return "";//This tag has been removed by merging all 61850 logical Nodes then No need to export any tag
                // Current measurement nodes, phase current nodes with and without CT, and sensor
                // nodes all give "IFL".
                case LHMINodeType.CurrentMeasurementNode:
                    return "IFL";
                case LHMINodeType.CurrentMeasurementNodeCT:
                    return "IFL";
                case LHMINodeType.DisconnectorNode:
                    return "DIS";
                case LHMINodeType.EarthCurrentNode:
                    return "CBR";
                case LHMINodeType.EarthCurrentVTNode:
                    return "CTR";
                case LHMINodeType.EarthVoltageNode:
                    return "VTR";
                case LHMINodeType.ProfibusCapacitor:
                    return "CAP";
                case LHMINodeType.ElectronicDevice:
                    return string.Empty;
                case LHMINodeType.GeneratorControlNode:
                    return "GEN";
                case LHMINodeType.HMIControl:
                    return string.Empty;
                case LHMINodeType.HMIMeasurement:
                    return string.Empty;
                case LHMINodeType.LHMIDisplayParNode:
                    return string.Empty;
                case LHMINodeType.PlaceHolderNodeGroup:
                    return string.Empty;
                case LHMINodeType.Reactance:
                    return "REA";
                case LHMINodeType.Motor:
                    return "MOT";
                // All three power transformer winding types, PhaseTransformerWinding and
                // SwitchDeviceNode give "PTW".
                case LHMINodeType.PowerTransformerWinding:
                    return "PTW";
                case LHMINodeType.PowerTransformer3WWinding:
                    return "PTW";
                case LHMINodeType.PowerTransformer2WWinding:
                    return "PTW";
                case LHMINodeType.PhaseCurrentNode:
                    return "IFL";
                case LHMINodeType.PhaseCurrentNodeCT:
                    return "IFL";
                case LHMINodeType.SensorNode:
                    return "IFL";
                case LHMINodeType.PhaseCircuitBreaker:
                    return "CBR";
                case LHMINodeType.PhaseTransformerWinding:
                    return "PTW";
                case LHMINodeType.AutoTransformerControlNode:
                    return string.Empty;
                case LHMINodeType.BusBarDisconnectorNode:
                    return "DIS";
                case LHMINodeType.CircuitBreakerNode:
                    return "CBR";
                case LHMINodeType.BusBarDisconnectorNode2:
                    return "DIS";
                case LHMINodeType.FuseNode:
                    return "FUS";
                case LHMINodeType.TransformerSideNode:
                    return string.Empty;
                case LHMINodeType.ProfibusDisturbanceRecorder:
                    return string.Empty;
                case LHMINodeType.SystemApplication:
                    return string.Empty;
                case LHMINodeType.GroundingEquipmentNode:
                    return "DIS";
                case LHMINodeType.LineEarthingDeviceNode:
                    return "DIS";
                case LHMINodeType.LineCircuitBreakerNode:
                    return "CBR";
                case LHMINodeType.BusCircuitBreakerNode:
                    return "CBR";
                case LHMINodeType.ProgressInformationNode:
                    return string.Empty;
                case LHMINodeType.OscillographyNode:
                    return string.Empty;
                case LHMINodeType.GenericCommProtNode:
                    return string.Empty;
                case LHMINodeType.SynchroCheckNode:
                    return string.Empty;
                case LHMINodeType.ControlBayNode:
                    return string.Empty;
                case LHMINodeType.SwitchDeviceNode:
                    return "PTW";
                case LHMINodeType.Undefined:
                    return string.Empty;
				// Any value without its own case, including a number cast to LHMINodeType that
				// names no member, gives an empty string.
				default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Method for reading GDE font size descriptors from an xml file.
        /// </summary>
        public ITypeEnumList GetFontSizeEnums()
        {
            TypeEnum fSizeTypes = new TypeEnum();
            EnumElement enumElement;
            string definitionPath = Path.Combine(_typeDefPath, "FontSizeTypes.xml");
            XmlNodeList fSizeTypeList = XMLHandler.GetXPathNodes(definitionPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode fSizeType in fSizeTypeList)
            {
                enumElement = new EnumElement(new Guid(fSizeType.Attributes["TypeId"].Value),
                    Convert.ToInt32(fSizeType.Attributes["Index"].Value),
                    fSizeType.Attributes["Value"].Value);
                fSizeTypes.AddElement(enumElement);
            }
            return fSizeTypes;
        }

        /// <summary>
        /// Method for reading GDE function categories from an xml file.
        /// </summary>
        public ITypeEnumList GetFunctionCatEnums()
        {
            TypeEnum fCatTypes = new TypeEnum();
            EnumElement enumElement;
            string definitionPath = Path.Combine(_typeDefPath, "FunctionCategoryTypes.xml");
            XmlNodeList fCatTypeList = XMLHandler.GetXPathNodes(definitionPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode fCatType in fCatTypeList)
            {
                enumElement = new EnumElement(new Guid(fCatType.Attributes["TypeId"].Value),
                    Convert.ToInt32(fCatType.Attributes["Index"].Value),
                    fCatType.Attributes["Value"].Value);
                fCatTypes.AddElement(enumElement);
            }
            return fCatTypes;
        }

        /// <summary>
        /// Method for building the GDE function type enums from the loaded function block types.
        /// </summary>
        public ITypeEnumList GetFunctionTypeEnums()
        {
            // Builds the function type enum from the loaded function block types, not from a file.
            // If none are loaded, it first calls GetFunctionBlocks and ignores any exception that
            // call raises.
            TypeEnum fTypes = new TypeEnum();
            if (_functionBlockTypes == null || _functionBlockTypes.Count < 1)
            {
                try
                {
                    GetFunctionBlocks();
                }
                catch
                {
                }
            }
            EnumElement enumElement;
            int arrayIndex = 0;
            // The two loops differ only in the interface the values are read through. Each element
            // takes the block's TypeObjectId as id, its Type number as index and its Name as
            // value, in the order the dictionary's Values enumerate.
            if (_IFunctionBlockType_v2)
            {
                foreach (IFunctionBlockType_v2 fType in _functionBlockTypes.Values)
                {
                    enumElement = new EnumElement(
                        ((ICDSTypeDescriptor)fType).TypeObjectId,
                        fType.Type,
                        ((ICDSTypeDescriptor)fType).Name);
                    fTypes.AddElement(enumElement);
                    arrayIndex++;
                }
            }
            else
            {
                foreach (IFunctionBlockType fType in _functionBlockTypes.Values)
                {
                    enumElement = new EnumElement(
                        ((ICDSTypeDescriptor)fType).TypeObjectId,
                        fType.Type,
                        ((ICDSTypeDescriptor)fType).Name);
                    fTypes.AddElement(enumElement);
                    arrayIndex++;
                }
            }
            return fTypes;
        }

        /// <summary>
        /// Method for reading GDE HW module types from an xml file.
        /// </summary>
        public ITypeEnumList GetHwModuleTypeEnums()
        {
            // Besides returning the enum, this refills the shared hwModuleTypeDic, which maps an
            // enum Index to its FBPaths text.
            TypeEnum hwTypes = new TypeEnum();
            EnumElement enumElement;
            string definitionPath = Path.Combine(_typeDefPath, "HWModuleTypes.xml");
            XmlNodeList hwModuleList = XMLHandler.GetXPathNodes(definitionPath, "/EnumDefinition/EnumNode");
            // The map is cleared first, so it holds only the entries of this read; GetHousingTypes
            // calls this method once per housing and refreshes the map each time.
            hwModuleTypeDic.Clear();
            foreach (XmlNode hwType in hwModuleList)
            {
                enumElement = new EnumElement(
                    new Guid(hwType.Attributes["TypeId"].Value),
                    Convert.ToInt32(hwType.Attributes["Index"].Value),
                    hwType.Attributes["Value"].Value);
                hwTypes.AddElement(enumElement);
                // FBPaths is optional. A node without it still becomes an enum element but adds no
                // map entry. The map key is the same Index the element carries.
                if (hwType.Attributes["FBPaths"] != null)
                    hwModuleTypeDic.Add(Convert.ToInt32(hwType.Attributes["Index"].Value), hwType.Attributes["FBPaths"].Value);
            }
            return hwTypes;
        }

        /// <summary>
        /// Method for reading GDE label position descriptors from an xml file.
        /// </summary>
        public ITypeEnumList GetLabelPositionTypeEnums()
        {
            // Label positions use the same EnumNode layout, so a file with no EnumNode elements
            // returns an empty list.
            TypeEnum lPosTypes = new TypeEnum();
            EnumElement enumElement;
            string definitionPath = Path.Combine(_typeDefPath, "LabelPositions.xml");
            XmlNodeList lPosTypeList = XMLHandler.GetXPathNodes(definitionPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode lPosType in lPosTypeList)
            {
                enumElement = new EnumElement(new Guid(lPosType.Attributes["TypeId"].Value),
                    Convert.ToInt32(lPosType.Attributes["Index"].Value),
                    lPosType.Attributes["Value"].Value);
                lPosTypes.AddElement(enumElement);
            }
            return lPosTypes;
        }

        /// <summary>
        /// Method for reading GDE LED mode descriptors from an xml file.
        /// </summary>
        public ITypeEnumList GetLedModeEnums()
        {
            // LED modes come from LEDTypes.xml with the same three required attributes per node;
            // one malformed node fails the whole call.
            TypeEnum ledModeTypes = new TypeEnum();
            EnumElement enumElement;
            string definitionPath = Path.Combine(_typeDefPath, "LEDTypes.xml");
            XmlNodeList ledModeTypeList = XMLHandler.GetXPathNodes(definitionPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode ledModeType in ledModeTypeList)
            {
                enumElement = new EnumElement(new Guid(ledModeType.Attributes["TypeId"].Value),
                    Convert.ToInt32(ledModeType.Attributes["Index"].Value),
                    ledModeType.Attributes["Value"].Value);
                ledModeTypes.AddElement(enumElement);
            }
            return ledModeTypes;
        }

        #endregion Public Methods
    }
}
