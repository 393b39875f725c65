/*
 * Builds type enumeration lists for an RIO device from XML definition files under _typeDefPath,
 * mostly as TypeEnum lists of EnumElement entries made from each EnumNode's TypeId, Index and
 * Value attributes. The function type list and the hardware module lists are filtered by the IED
 * version that ConPackUtilitiesRIO.GetIEDVersion reports for a navigator object. The class also
 * maps data type enum text to IEC 61850 data types, finds the connectivity package root folder,
 * and keeps a name-to-Guid registry in the xDoc XML document. That registry is saved to _xDocLoc
 * and fronted by the tempGuidDic cache. GetHwModuleTypeEnums refills hwModuleTypeDic on each call,
 * while GetHWAssociatedFBList adds to the mappings field.
 */
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml;
using System.Xml.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public partial class CDSTypeDataDispatcherRIO : ProgressReportingDispatcher, IPCMCDSTypeData
    {
        #region IPCMCDSTypeData Members

        public ITypeEnumList GetFunctionTypeEnums()
        {
            // Version.Parse("1.2") compares component-wise, so a package revision of 1.10 counts
            // as newer than 1.2 and uses the file, while 1.1 falls back to the in-memory function
            // block types.
            if (_connPackRevision >= Version.Parse("1.2"))
            {
                return GetFunctionTypeEnumsFromFile();
            }

            else
            {
                TypeEnum retVal = new TypeEnum();
                DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.EnumElement temp;
                int index = 0;
                // _IFunctionBlockType_v2 decides how the values of _functionBlockTypes are cast; a
                // foreach with a declared element type casts each value, so a value of the other
                // type would throw InvalidCastException here.
                if (_IFunctionBlockType_v2)
                {
                    foreach (IFunctionBlockType_v2 fbt in _functionBlockTypes.Values)
                    {
                        // Each entry takes the block's TypeObjectId, Type and Name, so the enum
                        // order follows the enumeration order of _functionBlockTypes.Values.
                        temp = new DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.EnumElement(fbt.TypeObjectId, fbt.Type, fbt.Name);
                        retVal.AddElement(temp);
                        index++;
                    }
                }
                else
                {
                    foreach (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.IFunctionBlockType fbt in _functionBlockTypes.Values)
                    {
                        temp = new DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.EnumElement(fbt.TypeObjectId, fbt.Type, fbt.Name);
                        retVal.AddElement(temp);
                        index++;
                    }
                }
                return retVal;
            }
        }

        public ITypeEnumList GetFunctionTypeEnumsFromFile()
        {
            // Uses LINQ to XML, unlike the other readers, so EnumNode elements are found at any
            // depth in FunctionTypes.xml rather than under a fixed path.
            TypeEnum typeEnum = new TypeEnum();
            EnumElement temp;
            var filename = Path.Combine(_typeDefPath, "FunctionTypes.xml");
            // iedNso is the IED this dispatcher works on; its version string must parse as a
            // Version or Version.Parse throws before the file is read.
            Version iedVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(iedNso));

            XDocument xmlDoc = XDocument.Load(filename);
            // An EnumNode is kept when it has a Version attribute at or below the IED version. For
            // example, with an IED at 2.1, nodes marked 1.0 and 2.1 are kept, 2.2 is dropped, and
            // a node with no Version is skipped; a malformed Version value throws when the query
            // runs.
            var functEnumNodes = xmlDoc.Descendants("EnumNode").Where(functypes => functypes.Attribute("Version") != null &&
                                                                                        new Version(functypes.Attribute("Version").Value) <= iedVersion);


            // The query is deferred, so the file content is filtered only here, as the loop
            // enumerates it.
            foreach (XElement node in functEnumNodes)
            {
                // TypeId must parse as a Guid and Index as an Int32, or FormatException ends the
                // call; a missing attribute gives a NullReferenceException.
                temp = new EnumElement(new Guid(node.Attribute("TypeId").Value),
                                      Int32.Parse(node.Attribute("Index").Value),
                                      node.Attribute("Value").Value);
                typeEnum.AddElement(temp);
            }

            return typeEnum;
        }

        /// <summary>
        /// Builds a map from each FBPaths Guid to its hardware module TypeId for the definition
        /// block that matches the given object's IED version, using the same HWModuleTypes.xml as
        /// GetHwModuleTypeEnums.
        /// </summary>
        public Dictionary<Guid, Guid> GetHWAssociatedFBList(IPCMNavigatorStructureObject nso)
        {            
            string filename = Path.Combine(_typeDefPath, "HWModuleTypes.xml");
            Version nsoIEDVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));
            XmlNodeList xNodeList = null;


            // HWModuleTypes.xml groups its EnumNode entries in one EnumDefinition per IED version,
            // under an EnumDefinitions root.
            XmlNodeList xmlList = XMLHandler.GetXPathNodes(filename, "/EnumDefinitions/EnumDefinition");
            foreach (XmlNode node in xmlList)
            {
                // Attributes is null only for nodes that are not elements. An element without
                // IEDVersion or ConnPackVersion throws a NullReferenceException.
                if (node.Attributes == null)
                    continue;

                Version xmlIEDVersion = new Version(node.Attributes["IEDVersion"].Value);
                Version xmlConnPackVersion = new Version(node.Attributes["ConnPackVersion"].Value);

                // Version equality is exact on all components, so "2.0" in the file does not equal
                // "2.0.0" from the IED, since an unset build number is -1, not 0.
                if (xmlIEDVersion != nsoIEDVersion)
                    continue;

                // The loop does not stop at a match, so when several definitions share the IED
                // version, only the last one's EnumNode children are used.
                xNodeList = node.SelectNodes("child::EnumNode");
            }

            // With no matching definition, mappings is returned as it stands; this method never
            // clears it, so entries from earlier calls stay in it.
            if (xNodeList == null)
                return mappings;


            foreach (XmlNode node in xNodeList)
            {
                var eachModuleTypeId = new Guid(node.Attributes["TypeId"].Value);
                // Here every EnumNode must carry an FBPaths attribute that parses as a single
                // Guid, or the loop throws.
                Guid fBPath = new Guid(node.Attributes["FBPaths"].Value);

                // The first TypeId seen for a given FBPaths Guid wins; later nodes with the same
                // FBPaths are skipped rather than overwriting it.
                if (mappings.ContainsKey(fBPath))
                    continue;

                mappings.Add(fBPath, eachModuleTypeId);
            }

            return mappings;
        }

        /// <summary>
        /// Unlike GetHWAssociatedFBList, this adds the EnumNode children of every EnumDefinition
        /// whose IEDVersion equals the IED's, and records Index-to-FBPaths pairs as it goes.
        /// </summary>
        public ITypeEnumList GetHwModuleTypeEnums()
        {
            TypeEnum typeEnum = new TypeEnum();
            EnumElement temp;
            string filename = Path.Combine(_typeDefPath, "HWModuleTypes.xml");


            XmlNodeList xmlList = XMLHandler.GetXPathNodes(filename, "/EnumDefinitions/EnumDefinition");
            Version nsoIEDVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(iedNso));
            // hwModuleTypeDic is emptied first so that it holds only the modules of this read; the
            // enum list itself is built fresh on each call.
            hwModuleTypeDic.Clear();

            foreach (XmlNode node in xmlList)
            {
                if (node.Attributes == null)
                    continue;

                Version xmlIEDVersion = new Version(node.Attributes["IEDVersion"].Value);
                Version xmlConnPackVersion = new Version(node.Attributes["ConnPackVersion"].Value);

                if (xmlIEDVersion != nsoIEDVersion)
                    continue;

                // The relative XPath selects only direct EnumNode children of this definition, not
                // deeper descendants.
                var xNodeList = node.SelectNodes("child::EnumNode");

                foreach (XmlNode pnode in xNodeList)
                {
                    temp = new EnumElement(new Guid(pnode.Attributes["TypeId"].Value),
                                           Int32.Parse(pnode.Attributes["Index"].Value),
                                           pnode.Attributes["Value"].Value);
                    typeEnum.AddElement(temp);

                    // FBPaths is optional here and stored as raw text keyed by the module's Index,
                    // so a module without it appears in the enum but not in hwModuleTypeDic.
                    if (pnode.Attributes["FBPaths"] != null)
                    {
                        hwModuleTypeDic.Add(Int32.Parse(pnode.Attributes["Index"].Value), pnode.Attributes["FBPaths"].Value);
                    }
                }
            }
            return typeEnum;
        }

        public ITypeEnumList GetLabelPositionTypeEnums()
        {
            // LabelPositions.xml has a single EnumDefinition root, so its nodes are read from
            // /EnumDefinition/EnumNode with no version filter; every node in the file becomes an
            // entry.
            TypeEnum retVal = new TypeEnum();
            EnumElement temp;
            string filename = Path.Combine(_typeDefPath, "LabelPositions.xml");

            XmlNodeList xNodeList = XMLHandler.GetXPathNodes(filename, "/EnumDefinition/EnumNode");
            
            // Entries are added in document order; the same TypeId, Index and Value parsing rules
            // and exceptions as the versioned readers apply.
            foreach (XmlNode node in xNodeList)
            {
                temp = new EnumElement(new Guid(node.Attributes["TypeId"].Value),
                                       Int32.Parse(node.Attributes["Index"].Value),
                                       node.Attributes["Value"].Value);
                retVal.AddElement(temp);
            }
            return retVal;
        }

        public ITypeEnumList GetLedModeEnums()
        {
            // Reads LEDTypes.xml in the same unfiltered way; the returned list is new on each
            // call, so callers get a fresh copy of the file's entries every time.
            TypeEnum retVal = new TypeEnum();
            EnumElement temp;
            string filename = Path.Combine(_typeDefPath, "LEDTypes.xml");
            XmlNodeList xNodeList = XMLHandler.GetXPathNodes(filename, "/EnumDefinition/EnumNode");

            foreach (XmlNode node in xNodeList)
            {
                temp = new EnumElement(new Guid(node.Attributes["TypeId"].Value),
                                       Int32.Parse(node.Attributes["Index"].Value),
                                       node.Attributes["Value"].Value);
                retVal.AddElement(temp);
            }
            return retVal;
        }

        public ITypeEnumList GetSignalTypeEnums()
        {
            // Reads SignalTypes.xml; every EnumNode under the EnumDefinition root becomes one
            // entry, whatever the IED version.
            TypeEnum retVal = new TypeEnum();
            EnumElement temp;
            string filename = Path.Combine(_typeDefPath, "SignalTypes.xml");
            XmlNodeList xNodeList = XMLHandler.GetXPathNodes(filename, "/EnumDefinition/EnumNode");

            foreach (XmlNode node in xNodeList)
            {
                temp = new EnumElement(new Guid(node.Attributes["TypeId"].Value),
                                       Int32.Parse(node.Attributes["Index"].Value),
                                       node.Attributes["Value"].Value);
                retVal.AddElement(temp);
            }
            return retVal;
        }

        public ITypeEnumList GetTransformerTypeEnums()
        {
            // Reads TransformerTypes.xml with the same fixed path and parsing; a file with no
            // EnumNode elements yields an empty list.
            TypeEnum retVal = new TypeEnum();
            EnumElement temp;
            string filename = Path.Combine(_typeDefPath, "TransformerTypes.xml");
            XmlNodeList xNodeList = XMLHandler.GetXPathNodes(filename, "/EnumDefinition/EnumNode");

            foreach (XmlNode node in xNodeList)
            {
                temp = new EnumElement(new Guid(node.Attributes["TypeId"].Value),
                                       Int32.Parse(node.Attributes["Index"].Value),
                                       node.Attributes["Value"].Value);
                retVal.AddElement(temp);
            }
            return retVal;
        }

        public ITypeEnumList GetDisplayTypeEnums()
        {
            // Reads DisplayTypes.xml the same way; the result is not cached, so the file is read
            // again on each call.
            TypeEnum retVal = new TypeEnum();
            EnumElement temp;
            string filename = Path.Combine(_typeDefPath, "DisplayTypes.xml");
            XmlNodeList xNodeList = XMLHandler.GetXPathNodes(filename, "/EnumDefinition/EnumNode");

            foreach (XmlNode node in xNodeList)
            {
                temp = new EnumElement(new Guid(node.Attributes["TypeId"].Value),
                                       Int32.Parse(node.Attributes["Index"].Value),
                                       node.Attributes["Value"].Value);
                retVal.AddElement(temp);
            }
            return retVal;
        }

        public ITypeEnumList GetVariableTypeEnums()
        {
            // Reads VariableTypes.xml the same way; entry order follows the file.
            TypeEnum retVal = new TypeEnum();
            EnumElement temp;
            string filename = Path.Combine(_typeDefPath, "VariableTypes.xml");
            XmlNodeList xNodeList = XMLHandler.GetXPathNodes(filename, "/EnumDefinition/EnumNode");

            foreach (XmlNode node in xNodeList)
            {
                temp = new EnumElement(new Guid(node.Attributes["TypeId"].Value),
                                       Int32.Parse(node.Attributes["Index"].Value),
                                       node.Attributes["Value"].Value);
                retVal.AddElement(temp);
            }
            return retVal;
        }

        public ITypeEnumList GetUnitTypeEnums()
        {
            // Reads UnitTypes.xml the same way.
            TypeEnum retVal = new TypeEnum();
            EnumElement temp;
            string filename = Path.Combine(_typeDefPath, "UnitTypes.xml");
            XmlNodeList xNodeList = XMLHandler.GetXPathNodes(filename, "/EnumDefinition/EnumNode");

            foreach (XmlNode node in xNodeList)
            {
                temp = new EnumElement(new Guid(node.Attributes["TypeId"].Value),
                                       Int32.Parse(node.Attributes["Index"].Value),
                                       node.Attributes["Value"].Value);
                retVal.AddElement(temp);
            }
            return retVal;
        }

        public ITypeEnumList GetHousingTypeEnums()
        {
            // Reads HousingTypeEnums.xml the same way.
            TypeEnum retVal = new TypeEnum();
            EnumElement temp;
            string filename = Path.Combine(_typeDefPath, "HousingTypeEnums.xml");
            XmlNodeList xNodeList = XMLHandler.GetXPathNodes(filename, "/EnumDefinition/EnumNode");

            foreach (XmlNode node in xNodeList)
            {
                temp = new EnumElement(new Guid(node.Attributes["TypeId"].Value),
                                       Int32.Parse(node.Attributes["Index"].Value),
                                       node.Attributes["Value"].Value);
                retVal.AddElement(temp);
            }
            return retVal;
        }

        public ITypeEnumList GetHWModuleGroupEnums()
        {
            // Reads HWModuleGroupEnums.xml the same way; unlike HWModuleTypes.xml this file is not
            // split into per-version definitions.
            TypeEnum retVal = new TypeEnum();
            EnumElement temp;
            string filename = Path.Combine(_typeDefPath, "HWModuleGroupEnums.xml");
            XmlNodeList xNodeList = XMLHandler.GetXPathNodes(filename, "/EnumDefinition/EnumNode");

            foreach (XmlNode node in xNodeList)
            {
                temp = new EnumElement(new Guid(node.Attributes["TypeId"].Value),
                                       Int32.Parse(node.Attributes["Index"].Value),
                                       node.Attributes["Value"].Value);
                retVal.AddElement(temp);
            }
            return retVal;
        }

        /// <summary>
        /// Has no access modifier, so it is private to this class; it reads
        /// DisplayFontTypeEnums.xml the same way as the public readers.
        /// </summary>
        ITypeEnumList GetDisplayFontTypeEnums()
        {
            TypeEnum retVal = new TypeEnum();
            EnumElement temp;
            string filename = Path.Combine(_typeDefPath, "DisplayFontTypeEnums.xml");
            XmlNodeList xNodeList = XMLHandler.GetXPathNodes(filename, "/EnumDefinition/EnumNode");

            foreach (XmlNode node in xNodeList)
            {
                temp = new EnumElement(new Guid(node.Attributes["TypeId"].Value),
                                       Int32.Parse(node.Attributes["Index"].Value),
                                       node.Attributes["Value"].Value);
                retVal.AddElement(temp);
            }
            return retVal;
        }


        /// <summary>
        /// Both overloads ignore the function block type and symbol standard they are given.
        /// </summary>
        public Guid GetSymbolGuid(IFunctionBlockType fbt, ACTSymbolStandard s)
        {
            return new Guid();
        }

        public Guid GetSymbolGuid(IFunctionBlockType_v2 fbt, ACTSymbolStandard s)
        {
            return new Guid();
        }



        /// <summary>
        /// Turns a numeric data type index into IEC 61850 data types by looking up its text in
        /// DataTypeEnums and matching the text or its prefix before a dash.
        /// </summary>
        public IEC61850DataType[] TranslateAFLDatatypeTo61850(int AFLDatatype)
        {
            List<IEC61850DataType> iecDataType = new List<IEC61850DataType>();

            // DataTypeEnums is loaded on first use by GetDataTypeEnums, so the first translation
            // also reads that enum list.
            if (DataTypeEnums == null)
                GetDataTypeEnums();

            try
            {
                // The text must equal a type name or start with that name and a dash. For example
                // "INT32-Counter" gives INT32, while "INT32U" matches neither INT32 test and gives
                // only INT32U; the names do not overlap, so at most one type is added.
                var enumText = DataTypeEnums.GetTextValue(AFLDatatype);

                // Text that matches none of the names leaves the list empty, so the caller gets a
                // zero-length array rather than an error.
                if (enumText.Equals("BOOLEAN") || enumText.StartsWith("BOOLEAN-"))
                    iecDataType.Add(IEC61850DataType.BOOLEAN);

                if (enumText.Equals("INT32") || enumText.StartsWith("INT32-"))
                    iecDataType.Add(IEC61850DataType.INT32);

                if (enumText.Equals("FLOAT32") || enumText.StartsWith("FLOAT32-"))
                    iecDataType.Add(IEC61850DataType.FLOAT32);

                if (enumText.Equals("VisString255") || enumText.StartsWith("VisString255-"))
                    iecDataType.Add(IEC61850DataType.VisString255);

                if (enumText.Equals("Enum") || enumText.StartsWith("Enum-"))
                    iecDataType.Add(IEC61850DataType.Enum);

                if (enumText.Equals("INT32U") || enumText.StartsWith("INT32U-"))
                    iecDataType.Add(IEC61850DataType.INT32U);

                if (enumText.Equals("INT8") || enumText.StartsWith("INT8-"))
                    iecDataType.Add(IEC61850DataType.INT8);

                if (enumText.Equals("Dbpos") || enumText.StartsWith("Dbpos-"))
                    iecDataType.Add(IEC61850DataType.Dbpos);

                // The enum text "Unknown" maps to the member spelled Unkownn.
                if (enumText.Equals("Unknown") || enumText.StartsWith("Unknown-"))
                    iecDataType.Add(IEC61850DataType.Unkownn);
            }
            catch (Exception ex)
            {
                // Any failure in the lookup, such as an index with no text, is caught here. A
                // PCMToolMessage with the Error category is created, with the index in the
                // localized text and the IED caption as its source, and the method then returns
                // whatever was collected.
                new PCMToolMessage(String.Format(localizationResourceManager.GetString("AFLDataTypeTranslationFailed"), AFLDatatype),
                    Category.Error, String.Format("{0}", ex.Message), iedNso.Caption, this);
            }

            return iecDataType.ToArray();
        }

        public Hashtable DisplayNodeTypes
        {
            get
            {
                // Returns the field itself, not a copy, so changes a caller makes to the Hashtable
                // are seen by this dispatcher.
                return _displayNodeTypes;
            }
        }

        #endregion

        /// <summary>
        /// Starts from the folder of the assembly that defines the runtime type of
        /// nso.PCMObjectType, and steps up two levels when that folder sits inside a folder named
        /// PCMFrame.
        /// </summary>
        private string GetConPackRootDirectory(IPCMNavigatorStructureObject nso)
        {
            string directory = "";

            directory = System.IO.Path.GetDirectoryName(Assembly.GetAssembly(nso.PCMObjectType.GetType()).Location);
            // The name test ignores case. For example, an assembly in C:\Tools\PCMFrame\RIO gives
            // C:\Tools, while one in C:\Tools\RIO is returned unchanged.
            if (String.Compare(Directory.GetParent(directory).Name, "PCMFrame", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                directory = Directory.GetParent(directory).Parent.FullName;
            }
            return directory;
        }


        /// <summary>
        /// Gets the guid (32 hex digits in 5 groups, "8-4-4-4-12"). If the object does not yet
        /// exist in reference file, read from the cmu file. Store the guid in the tempoGuid element
        /// in case of termporary objects. 
        /// </summary>
        /// <param name="xNode">Node.</param>
        /// <returns>Guid.</returns>
        private Guid StoreGuid(XmlNode xNode, String nodeName, bool isFunction)
        {
            System.Guid retVal;

            //First remove all white spaces from the strings in the name variable
            String updatedName = nodeName;
            // Each Contains check only skips a Replace that would change nothing; together they
            // strip spaces, parentheses, commas and slashes, so "Trip Logic (A/B), 2" is stored as
            // "TripLogicAB2".
            if (updatedName.Contains(" "))
            {
                updatedName = updatedName.Replace(" ", "");
            }
            if (updatedName.Contains("("))
            {
                updatedName = updatedName.Replace("(", "");
            }
            if (updatedName.Contains(")"))
            {
                updatedName = updatedName.Replace(")", "");
            }
            if (updatedName.Contains(","))
            {
                updatedName = updatedName.Replace(",", "");
            }
            if (updatedName.Contains("/"))
            {
                updatedName = updatedName.Replace("/", "");
            }

            // These four steps make sure the registry has a Tempo root whose first child is
            // Functions and whose last child is Signals, since all later lookups and inserts rely
            // on that layout.
            if (!xDoc.HasChildNodes)
            {
                XmlElement element1 = xDoc.CreateElement("Tempo");
                xDoc.PrependChild(element1);
                // Only the first two repairs save at once; the Functions and Signals elements
                // added by the next two checks reach the file only when a later insert saves xDoc.
                xDoc.Save(_xDocLoc);
            }
            if (!xDoc.FirstChild.HasChildNodes)
            {
                XmlElement element1 = xDoc.CreateElement("Functions");
                xDoc.FirstChild.PrependChild(element1);
                XmlElement element2 = xDoc.CreateElement("Signals");
                xDoc.FirstChild.AppendChild(element2);

                xDoc.Save(_xDocLoc);
            }
            if (String.Compare(xDoc.FirstChild.FirstChild.LocalName, "Functions", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                XmlElement element1 = xDoc.CreateElement("Functions");
                xDoc.FirstChild.PrependChild(element1);
            }
            if (String.Compare(xDoc.FirstChild.LastChild.LocalName, "Signals", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                XmlElement element1 = xDoc.CreateElement("Signals");
                xDoc.FirstChild.AppendChild(element1);
            }


            // With a guid attribute on the node, that value is the Guid to return, and the
            // registry is only written when no entry for the name exists yet.
            if (xNode.Attributes["guid"] != null)
            {
                String guidW = xNode.Attributes["guid"].Value;
                // A cloned object's Guid is marked by a "-cloned" suffix. After removing those 7
                // characters, a last character of "a" becomes "b" and any other last character
                // becomes "a", so "…12a-cloned" gives "…12b" and "…12f-cloned" gives "…12a".
                if (guidW.EndsWith("-cloned"))
                {
                    guidW = guidW.Remove(guidW.Length - 7);

                    if (guidW.EndsWith("a"))
                    {
                        guidW = guidW.Remove(guidW.Length - 1);

                        guidW = guidW.Insert(guidW.Length, "b");
                    }
                    else
                    {
                        guidW = guidW.Remove(guidW.Length - 1);

                        guidW = guidW.Insert(guidW.Length, "a");
                    }
                }
                retVal = new System.Guid(guidW);

                // A name already in tempGuidDic skips the registry entirely, so the node's own
                // Guid is returned without checking what the cache or file holds.
                if (!tempGuidDic.ContainsKey(updatedName))
                {
                    XmlNodeList matchingNodes;
                    // A revision other than A (compared without case) is part of the lookup key,
                    // so the same name can have one entry per revision, while revision A or no
                    // revision is matched by name alone.
                    if (xNode.Attributes["fbRevision"] != null && (String.Compare(xNode.Attributes["fbRevision"].Value, "A", StringComparison.InvariantCultureIgnoreCase) != 0))
                    {
                        if (isFunction)
                        {
                            matchingNodes = XMLHandler.GetXPathNodes(xDoc, "/Tempo/Functions/Func[@name = " + XPathLiteral(updatedName) + " and @revision = " + XPathLiteral(xNode.Attributes["fbRevision"].Value) + "]");
                        }
                        else
                        {
                            matchingNodes = XMLHandler.GetXPathNodes(xDoc, "/Tempo/Signals/Sig[@name = " + XPathLiteral(updatedName) + " and @revision = " + XPathLiteral(xNode.Attributes["fbRevision"].Value) + "]");
                        }
                    }
                    else
                    {
                        if (isFunction)
                        {
                            matchingNodes = XMLHandler.GetXPathNodes(xDoc, "/Tempo/Functions/Func[@name = " + XPathLiteral(updatedName) + "]");
                        }
                        else
                        {
                            matchingNodes = XMLHandler.GetXPathNodes(xDoc, "/Tempo/Signals/Sig[@name = " + XPathLiteral(updatedName) + "]");
                        }
                    }

                    // A new Func or Sig element records the node's Guid as its text, with a
                    // revision attribute only for revisions other than A, and the file is saved at
                    // once.
                    if (matchingNodes.Count == 0)
                    {
                        XmlElement newNode = null;
                        XmlAttribute nameAttribute = null;
                        if (isFunction)
                        {
                            newNode = xDoc.CreateElement("Func");
                        }
                        else
                        {
                            newNode = xDoc.CreateElement("Sig");
                        }

                        nameAttribute = xDoc.CreateAttribute("name");

                        nameAttribute.Value = updatedName;
                        newNode.Attributes.Append(nameAttribute);

                        if (xNode.Attributes["fbRevision"] != null && (String.Compare(xNode.Attributes["fbRevision"].Value, "A", StringComparison.InvariantCultureIgnoreCase) != 0))
                        {
                            XmlAttribute revisionAttribute = null;
                            revisionAttribute = xDoc.CreateAttribute("revision");

                            revisionAttribute.Value = xNode.Attributes["fbRevision"].Value;
                            newNode.Attributes.Append(revisionAttribute);
                        }

                        newNode.InnerXml = retVal.ToString();
                        if (isFunction)
                        {
                            xDoc.FirstChild.FirstChild.AppendChild(newNode);
                        }
                        else
                        {
                            xDoc.FirstChild.LastChild.AppendChild(newNode);
                        }
                        xDoc.Save(_xDocLoc);
                    }
                    // The cache gets the node's Guid whether or not the file already held an entry
                    // for this name.
                    if (!tempGuidDic.ContainsKey(updatedName))
                    {
                        tempGuidDic.Add(updatedName, retVal);
                    }
                }
            }
            else
            {
                // Without a guid attribute the Guid comes from the cache, then from the registry
                // file, and only when both miss is a new random Guid made and stored.
                if (tempGuidDic.ContainsKey(updatedName))
                {
                    retVal = tempGuidDic[updatedName];
                }
                else
                {
                    XmlNodeList matchingNodes;
                    if (isFunction)
                    {
                        matchingNodes = XMLHandler.GetXPathNodes(xDoc, "/Tempo/Functions/Func[@name = " + XPathLiteral(updatedName) + "]");
                    }
                    else
                    {
                        matchingNodes = XMLHandler.GetXPathNodes(xDoc, "/Tempo/Signals/Sig[@name = " + XPathLiteral(updatedName) + "]");
                    }

                    // A new Guid is appended under Functions or Signals and saved, so later runs
                    // that read the same file get the same Guid for this name.
                    if (matchingNodes.Count == 0)
                    {
                        retVal = System.Guid.NewGuid();

                        XmlElement newNode = null;
                        XmlAttribute nameAttribute = null;
                        if (isFunction)
                        {
                            newNode = xDoc.CreateElement("Func");

                        }
                        else
                        {
                            newNode = xDoc.CreateElement("Sig");
                        }

                        nameAttribute = xDoc.CreateAttribute("name");
                        nameAttribute.Value = updatedName;
                        newNode.Attributes.Append(nameAttribute);

                        newNode.InnerXml = retVal.ToString();

                        if (isFunction)
                        {
                            xDoc.FirstChild.FirstChild.AppendChild(newNode);
                        }
                        else
                        {
                            xDoc.FirstChild.LastChild.AppendChild(newNode);
                        }
                        xDoc.Save(_xDocLoc);
                    }
                    else
                    {
                        // When several entries share the name, the first in document order wins;
                        // its inner text must parse as a Guid or this throws FormatException.
                        retVal = new Guid(matchingNodes[0].InnerText);
                    }
                    // The lookup result is cached so the next call for this name does not query
                    // the document again.
                    if (!tempGuidDic.ContainsKey(updatedName))
                    {
                        tempGuidDic.Add(updatedName, retVal);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Works like the node-based overload without a guid attribute, except that on a miss it
        /// stores and returns the given guidString instead of a random Guid; guidString must parse
        /// as a Guid in that case.
        /// </summary>
        private Guid StoreGuid(String nodeName, bool isFunction, String guidString)
        {
            System.Guid retVal;

            //First remove all white spaces from the strings in the name variable
            String updatedName = nodeName;
            if (updatedName.Contains(" "))
            {
                updatedName = updatedName.Replace(" ", "");
            }
            if (updatedName.Contains("("))
            {
                updatedName = updatedName.Replace("(", "");
            }
            if (updatedName.Contains(")"))
            {
                updatedName = updatedName.Replace(")", "");
            }
            if (updatedName.Contains(","))
            {
                updatedName = updatedName.Replace(",", "");
            }
            if (updatedName.Contains("/"))
            {
                updatedName = updatedName.Replace("/", "");
            }

            if (!xDoc.HasChildNodes)
            {
                XmlElement element1 = xDoc.CreateElement("Tempo");
                xDoc.PrependChild(element1);
                xDoc.Save(_xDocLoc);
            }
            if (!xDoc.FirstChild.HasChildNodes)
            {
                XmlElement element1 = xDoc.CreateElement("Functions");
                xDoc.FirstChild.PrependChild(element1);
                XmlElement element2 = xDoc.CreateElement("Signals");
                xDoc.FirstChild.AppendChild(element2);

                xDoc.Save(_xDocLoc);
            }
            if (String.Compare(xDoc.FirstChild.FirstChild.LocalName, "Functions", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                XmlElement element1 = xDoc.CreateElement("Functions");
                xDoc.FirstChild.PrependChild(element1);
            }
            if (String.Compare(xDoc.FirstChild.LastChild.LocalName, "Signals", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                XmlElement element1 = xDoc.CreateElement("Signals");
                xDoc.FirstChild.AppendChild(element1);
            }

            // A cached or already stored Guid takes priority over guidString, so guidString is
            // used only the first time a name is registered.
            if (tempGuidDic.ContainsKey(updatedName))
            {
                retVal = tempGuidDic[updatedName];
            }
            else
            {
                XmlNodeList matchingNodes;
                if (isFunction)
                {
                    matchingNodes = XMLHandler.GetXPathNodes(xDoc, "/Tempo/Functions/Func[@name = " + XPathLiteral(updatedName) + "]");
                }
                else
                {
                    matchingNodes = XMLHandler.GetXPathNodes(xDoc, "/Tempo/Signals/Sig[@name = " + XPathLiteral(updatedName) + "]");
                }

                if (matchingNodes.Count == 0)
                {
                    // guidString is parsed only on this path, so a malformed value throws only
                    // when the name is new.
                    retVal = new System.Guid(guidString);
                    XmlElement newNode = null;
                    XmlAttribute nameAttribute = null;
                    if (isFunction)
                    {
                        newNode = xDoc.CreateElement("Func");

                    }
                    else
                    {
                        newNode = xDoc.CreateElement("Sig");
                    }

                    nameAttribute = xDoc.CreateAttribute("name");
                    nameAttribute.Value = updatedName;
                    newNode.Attributes.Append(nameAttribute);

                    newNode.InnerXml = retVal.ToString();

                    if (isFunction)
                    {
                        xDoc.FirstChild.FirstChild.AppendChild(newNode);
                    }
                    else
                    {
                        xDoc.FirstChild.LastChild.AppendChild(newNode);
                    }
                    xDoc.Save(_xDocLoc);
                }
                else
                {
                    retVal = new Guid(matchingNodes[0].InnerText);
                }
                if (!tempGuidDic.ContainsKey(updatedName))
                {
                    tempGuidDic.Add(updatedName, retVal);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds an XPath 1.0 string literal for a value, since XPath has no escape character for
        /// quotes inside a literal.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            // Without a single quote the value is wrapped in single quotes; with a single quote
            // but no double quote it is wrapped in double quotes.
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            // With both kinds of quote, each single quote is split out as its own double-quoted
            // piece, so a'b"c becomes concat('a', "'", 'b"c').
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }


        // Setting is GOOSE-able based on
        // 1) Only visible signal
        // 2) can not be input. Only output and buffered are supported
        private static bool GetSigEasyGooseSupport(string signalInternalName, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction signalDirection, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMDataVisibility signalPcmDataVisibility)
        {
            // The Communication flag must be set, whatever other visibility flags are combined
            // with it.
            if ((signalPcmDataVisibility & DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMDataVisibility.Communication) != DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMDataVisibility.Communication)
            {
                return false;
            }

            // Only In is refused here; any other direction value passes as long as the visibility
            // check did.
            if (signalDirection == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.Direction.In)
            {
                return false;
            }

            return true;
        }
    }
}
