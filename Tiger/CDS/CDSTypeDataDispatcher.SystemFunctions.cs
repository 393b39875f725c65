/*
 * Turns system function descriptions from XML and lookup dictionaries into function block types
 * with system signals, and adds them to the dispatcher's function block table.
 * FillDetailedSignalNameAndDesc fills detailedSignalNameMappings and detailedSignalDescMappings
 * from CaptionID and DescID elements, and CreateSystemFunctionSignal reads those dictionaries, so
 * they need to be filled before AddSystemFunctions builds signals. AddSystemFunctions walks each
 * system function, derives its names, category and structure path, attaches a creation rule and
 * signals, and registers hardware module types. It then sets visibility and adds the block; for
 * settings entries it records GUID pairs on the IED object instead. The signal builders pass
 * values through instance fields such as _name and _description into the Signal constructors, and
 * update protocol signal lists that are passed by reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Xml;

using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS {
	public partial class CDSTypeDataDispatcher : IPCMCDSTypeData {
		#region Private Methods
		/// <summary>
		/// Walks one parameter node and its Case descendants, storing the translated caption and
		/// description under the current parameter name. paramName is passed by reference, so a
		/// Case with its own name attribute renames the parameter for the siblings that follow it,
		/// and the caller sees the last name reached.
		/// </summary>
		private void FillDetailedSignalNameAndDesc(XmlNode paramNode, ref string paramName, ResourceManager resManager) {
			bool nameFilled = false;
			bool descFilled = false;
			// Comment nodes have no attributes, so the name lookup is limited to other nodes; a
			// node without a name attribute keeps the name passed in.
			if (paramNode.NodeType != XmlNodeType.Comment) {
				if (paramNode.Attributes["name"] != null) {
					paramName = paramNode.Attributes["name"].Value;
				}
			}
			foreach (XmlNode childNode in paramNode.ChildNodes) {
				if (string.Compare(childNode.LocalName, "Case", StringComparison.InvariantCultureIgnoreCase) == 0) {
					// The recursion shares the same ref name and the same two dictionaries, so
					// nested cases add entries under their own names.
					FillDetailedSignalNameAndDesc(childNode, ref paramName, resManager);
				}
				if (string.Compare(childNode.LocalName, "CaptionID", StringComparison.InvariantCultureIgnoreCase) == 0) {
					try {
						// The first caption stored for a name wins, and later CaptionID elements
						// for the same name are ignored. The element text is used as a resource
						// key, and the raw text itself is stored when the resource manager has no
						// non-empty string for it.
						if (!detailedSignalNameMappings.ContainsKey(paramName)) {
							if (!string.IsNullOrEmpty(resManager.GetString(childNode.InnerXml))) {
								detailedSignalNameMappings.Add(paramName, resManager.GetString(childNode.InnerXml));
							}
							else
								detailedSignalNameMappings.Add(paramName, childNode.InnerXml);
						}
					}
					catch {
					}
					// Lookup or insert errors are swallowed above. Once both a caption and a
					// description have been seen for this node the scan stops, so any CaptionID or
					// DescID elements after that point are not read.
					if (descFilled) {
						break;
					}
					nameFilled = true;
				}
				else if (string.Compare(childNode.LocalName, "DescID", StringComparison.InvariantCultureIgnoreCase) == 0) {
					try {
						// Mirrors the caption branch for descriptions: the first description per
						// name wins, falling back to the raw element text when no resource string
						// exists.
						if (!detailedSignalDescMappings.ContainsKey(paramName)) {
							if (!string.IsNullOrEmpty(resManager.GetString(childNode.InnerXml))) {
								detailedSignalDescMappings.Add(paramName, resManager.GetString(childNode.InnerXml));
							}
							else {
								detailedSignalDescMappings.Add(paramName, childNode.InnerXml);
							}
						}
					}
					catch {
					}
					if (nameFilled) {
						break;
					}
					descFilled = true;
				}
			}
		}

		/// <summary>
		/// Queries the SCL file for the Name element of every FunctionGroup entry in the matching
		/// Private block. It maps each derived category name to the id attribute of the element
		/// that follows that Name, and the first id seen for a category is kept.
		/// </summary>
		private Dictionary<string, string> FetchFunctionCategories(string fileLocation) {
			XmlNodeList resultNodeList = null;
			string splitChar = "_";
			string id = "id";
			string category = string.Empty;
			string catName = string.Empty;
			string fgId = string.Empty;
			Dictionary<string, string> catDict = new Dictionary<string, string>();
			try {
				resultNodeList = XMLHandler.GetXPathNodes(fileLocation, "/local:SCL/local:IED/local:Private[@type = 'DRAVEVIO_CommonSA_FBDescription']/*/*[@type = 'FunctionGroup']/commonSA:Name");
				if (resultNodeList.Count > 0) {
					foreach (XmlNode node in resultNodeList) {
						try {
							// When the name does not end with the separator, GetCategoryFromName
							// derives the category. For a name ending in the separator, the
							// substring starting one character past the start of the last double
							// separator is used, so "A__B_" gives "_B_".
							if (node.InnerXml.LastIndexOf(splitChar) < node.InnerXml.Length - 1) {
								catName = GetCategoryFromName(node.InnerXml);
							}
							else
								catName = node.InnerXml.Substring(node.InnerXml.LastIndexOf(splitChar + splitChar) + 1);
							// NextSibling is expected to carry the id; a missing sibling or
							// attribute throws, and the per-node catch skips that entry so the
							// remaining entries are still read.
							fgId = node.NextSibling.Attributes[id].Value;
							if (!catDict.ContainsKey(catName)) {
								catDict.Add(catName, fgId);
							}
						}
						catch {
						}
					}
				}
			}
			catch {
				// Only a failure of the XPath query itself reaches here; it creates a tool message
				// and rethrows, so callers see the exception.
				new PCMToolMessage("Error occured while fetching categories in typedata.", Category.General);
				throw;
			}
			return catDict;
		}

		/// <summary>
		/// Sets defTransString, iecTransString and ansiTransString to the strings with the given id from the default, IEC and ANSI resource managers
		/// </summary>
		private void GetStringsFromResourceFiles(ResourceManager resManager, ResourceManager resManager_IEC, ResourceManager resManager_ANSI, string stringId, ref string defTransString, ref string iecTransString, ref string ansiTransString) {
			// Resetting first means all three outputs are empty when the manager is null or
			// neither key form has a non-empty default string.
			defTransString = string.Empty;
			iecTransString = string.Empty;
			ansiTransString = string.Empty;
			if (resManager != null) {
				if (!string.IsNullOrEmpty(resManager.GetString(stringId))) {
					defTransString = resManager.GetString(stringId);
					// Only the default manager decides which key form is used; the IEC and ANSI
					// managers are asked for that same key.
					iecTransString = resManager_IEC.GetString(stringId);
					ansiTransString = resManager_ANSI.GetString(stringId);
				}
				else if (!string.IsNullOrEmpty(resManager.GetString(stringId.ToLowerInvariant()))) {
					defTransString = resManager.GetString(stringId.ToLowerInvariant());
					iecTransString = resManager_IEC.GetString(stringId.ToLowerInvariant());
					ansiTransString = resManager_ANSI.GetString(stringId.ToLowerInvariant());
				}
			}
		}

		/// <summary>
		/// Builds a function block type for each entry of sysFunctionsDic (function GUID to
		/// function name) and adds it to funcBlocks under the GUID string, incrementing counter for
		/// each block added. The internal type name from sysFuncIntTypeNameDic is split on
		/// underscores. With more than two parts and a third part other than Settings a block is
		/// built; otherwise the entry only records a GUID pair on the IED object. The method
		/// returns true whether or not errors occur.
		/// </summary>
		private bool AddSystemFunctions(ref Hashtable funcBlocks, Hashtable lnHash, ref int counter,
		ResourceManager resManager, ref List<string> protocolSignals, ref List<string> gdeSignals
		, Dictionary<Guid, string> sysFunctionsDic, Dictionary<string, string> sysFuncIntTypeNameDic, Dictionary<Guid, List<XmlNode>> sysSignalsDic, Dictionary<string, string> sysFbRevisionDic) {
			string name;
			string descr;
			string FunctionName = string.Empty;
			string[] splitNameData = null;
			string[] splitCatData = null;
			char splitChar = '_';
			char pathSplitChar = '\\';
			bool isAnsi = IsAnsi(iedNso);
			List<XmlNode> tmpSignalsList = new List<XmlNode>();
			String sysHmiParams = "";
			string tmpName = string.Empty;
			string nameGuidPairs = string.Empty;
			string tmpResult = string.Empty;
			List<string> funcList = new List<string>();
			List<string> signalList = new List<string>();
			bool tmpDirExists = false;
			bool hasParams = false;

			XmlTextReader xmTextReader = null;
			XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.None);

			string functionCategory = string.Empty;

			//Populating nameGuidDict from DNO
			if (iedNso.Dso.HasProperty("NameGuidPairs") && iedNso.Dso.GetPropertyValue("NameGuidPairs") != null) {
				nameGuidPairs = iedNso.Dso.GetPropertyValue("NameGuidPairs").ToString();
			}

			//Populate the necessary data from XML
			try {
				foreach (KeyValuePair<Guid, string> kvPair in sysFunctionsDic) {
					// signalList collects the signals this block removes from protocolSignals, so
					// they can be given back if the block is not added; it must start empty for
					// each function.
					signalList.Clear();
					// Revision A is the default when sysFbRevisionDic has no entry for the
					// function name.
					_fbVersion = "A";
					FunctionName = kvPair.Value;
					if (sysFuncIntTypeNameDic.ContainsKey(kvPair.Value)) {
						// For example, "LD0_XGGIO90_Configuration" splits into LD0, XGGIO90 and
						// Configuration; the first two parts later form the internal name
						// "LD0.XGGIO90" and the third is the default category.
						splitNameData = sysFuncIntTypeNameDic[kvPair.Value].Split(splitChar);
					}

					if (sysFbRevisionDic.ContainsKey(kvPair.Value))
						_fbVersion = sysFbRevisionDic[kvPair.Value];

					if (sysSignalsDic.ContainsKey(kvPair.Key))
						tmpSignalsList = sysSignalsDic[kvPair.Key];
					if (splitNameData.Length > 2 && string.Compare(splitNameData[2], "Settings", StringComparison.InvariantCultureIgnoreCase) != 0) {

						// Per-block defaults are no logic type, hidden substituted data and the
						// system function flag; the visibility can be loosened just below.
						_logicType = (LogicType)(-1);
						_pcmDataVisibility = PCMDataVisibility.Hidden | PCMDataVisibility.SubstitutedData;
						_isSystemFunc = true;
						sysHmiParams = string.Empty;

						hasParams = false;
						functionCategory = string.Empty;

						if (_nameMappings.ContainsKey(FunctionName)) {
							_fnBlockName = _nameMappings[FunctionName];
						}
						else {
							_fnBlockName = FunctionName;
						}

						name = string.Empty;
						descr = _fnBlockName;

						// name and descr receive the ANSI and IEC names, each falling back to the
						// raw function name; only the v2 constructor takes them.
						if (_nameMappings_ansi.ContainsKey(FunctionName))
							name = _nameMappings_ansi[FunctionName]; //ANSI Name
						else
							name = FunctionName;
						if (_nameMappings_iec.ContainsKey(FunctionName))
							descr = _nameMappings_iec[FunctionName]; //IEC Name
						else
							descr = FunctionName;

						// Joining the parts with underscores gives back the internal type name. A
						// name that ends with an underscore and contains a double underscore, or
						// one whose third part is Tests, gets visibility None instead of hidden.
						if (string.Join("_", splitNameData).EndsWith("_")) {
							if (string.Join("_", splitNameData).Contains("__"))
								_pcmDataVisibility = PCMDataVisibility.None;
						}
						if (string.Compare(splitNameData[2], "Tests", StringComparison.InvariantCultureIgnoreCase) == 0) {
							_pcmDataVisibility = PCMDataVisibility.None;
						}

						// The category is the third name part unless _namesToCategories supplies a
						// key. That key is translated using the exact id first, then the
						// lower-case id, and is otherwise used as it is.
						_fnBlockCategory = splitNameData[2];
						if (_namesToCategories.ContainsKey(FunctionName) && !string.IsNullOrEmpty(_namesToCategories[FunctionName])) {
							if (!string.IsNullOrEmpty(resManager.GetString(_namesToCategories[FunctionName]))) {
								_fnBlockCategory = resManager.GetString(_namesToCategories[FunctionName]);
							}
							else if (!string.IsNullOrEmpty(resManager.GetString(_namesToCategories[FunctionName].ToLowerInvariant()))) {
								_fnBlockCategory = resManager.GetString(_namesToCategories[FunctionName].ToLowerInvariant());
							}
							else
								_fnBlockCategory = _namesToCategories[FunctionName];
						}
						// A structure path from _namesToStructures takes priority as the tree
						// path; otherwise the category is used below, or "Other" when the category
						// is empty.
						if (_namesToStructures.ContainsKey(FunctionName)) {
							functionCategory = _namesToStructures[FunctionName];
						}

						tmpResult = string.Empty;
						tmpResult = splitNameData[0] + "." + splitNameData[1];

						_fnBlockDescription = string.Empty;
						if (_descMappings.ContainsKey(FunctionName))
							_fnBlockDescription = _descMappings[FunctionName];

						// Without a mapped description, the internal name, such as "LD0.XGGIO90",
						// serves as the description.
						if (string.IsNullOrEmpty(_fnBlockDescription)) {
							_fnBlockDescription = tmpResult;
						}

						tmpName = tmpResult;
						_funcOID = kvPair.Key;
						// There is exactly one instance per system function, and this value drives
						// the instance list of the creation rule below.
						_maxNoInstances = 1;

						if (string.IsNullOrEmpty(functionCategory)) {
							if (!string.IsNullOrEmpty(_fnBlockCategory)) functionCategory = _fnBlockCategory;
							else functionCategory = "Other";
						}
						if (string.IsNullOrEmpty(functionCategory)) {
							if (!string.IsNullOrEmpty(_fnBlockCategory)) functionCategory = _fnBlockCategory;
							else functionCategory = "Other";
						}
						// If the last path segment, translated when a resource exists, equals the
						// block name ignoring case, that segment is dropped so the block does not
						// sit under a folder of its own name. For example, "Control\Breaker" with
						// block name "Breaker" becomes "Control". A single-segment path is kept
						// because the remaining join is empty.
						splitCatData = functionCategory.Split(pathSplitChar);
						if (splitCatData.Length > 0)
							sysHmiParams = splitCatData[splitCatData.Length - 1];
						// ResourceManager.GetString returns null for unknown keys, so in that case
						// the untranslated segment is kept.
						if (resManager.GetString(sysHmiParams) != null)
							sysHmiParams = resManager.GetString(sysHmiParams);
						if (splitCatData.Length > 0 && string.Compare(sysHmiParams, _fnBlockName, StringComparison.InvariantCultureIgnoreCase) == 0) {
							if (!string.IsNullOrEmpty(string.Join(@"\", splitCatData, 0, splitCatData.Length - 1))) functionCategory = string.Join(@"\", splitCatData, 0, splitCatData.Length - 1);
						}
						functionCategory = GetNumberedStructurePath(functionCategory, _fnBlockName);

						FunctionBlockType fbType_v1 = null;
						FunctionBlockType_v2 fbType = null;

						// _IFunctionBlockType_v2 decides which of the two block type classes is
						// built. From here on exactly one of fbType and fbType_v1 is non-null, and
						// every later step branches the same way.
						if (_IFunctionBlockType_v2)
							fbType = new FunctionBlockType_v2(_funcOID, _fnBlockName, _fnBlockDescription, this,
														 _fnBlockCategory, _maxNoInstances, counter, _fbVersion, _isSystemFunc,
														 _logicType, functionCategory, _pcmDataVisibility, tmpName, false, name, descr);
						else
							fbType_v1 = new FunctionBlockType(_funcOID, _fnBlockName, _fnBlockDescription, this,
														 _fnBlockCategory, _maxNoInstances, counter, _fbVersion, _isSystemFunc,
														 _logicType, functionCategory, _pcmDataVisibility, tmpName, false);

						_timeDriven = false;

						// The cycle time is 3, or 2.5 when IsACTAvailable reports true for the
						// IED.
						_cycleTime = 3;
						if (ConPackUtilities.ConPackUtilities.IsACTAvailable(iedNso)) {
							_cycleTime = 2.5;
						}
						List<int> fbIndexList = new List<int>();

						// _maxNoInstances is 1 here, so the list holds the single instance number
						// that GetFbInstNo derives from the internal name; the loop branch applies
						// only to several instances.
						if (_maxNoInstances > 1) {
							for (int count = 0; count < _maxNoInstances; count++) {
								fbIndexList.Add(count);
							}
						}
						else if (_maxNoInstances > 0) {
							fbIndexList.Add(ConPackUtilities.ConPackUtilities.GetFbInstNo(tmpName));
						}
						_executionOrders = "2";
						CreationRule cr = new CreationRule(_cycleTime, _timeDriven, _maxNoInstances);
						cr.AddPidFNInstance(fbIndexList, Convert.ToInt32(_executionOrders), false);

						if (_IFunctionBlockType_v2)
							fbType.AddCreationRule(cr);
						else
							fbType_v1.AddCreationRule(cr);

						// signalTypeCounter is reset so each block numbers its signals from 1;
						// CreateSystemFunctionSignal increments it for each signal.
						signalTypeCounter = 0;
						List<XmlNode> xmlSignalNodes = new List<XmlNode>();
						if (_IFunctionBlockType_v2) {
							// Comment nodes are skipped and every other node becomes one signal.
							// signalList is passed as removedProtocolSignals, so it records the
							// protocol signals this block claimed.
							foreach (XmlNode signalNode in tmpSignalsList) {
								XmlNode prSig = signalNode;

								if (prSig.NodeType == XmlNodeType.Comment) {
									continue;
								}
								else {
									//Read Parameters and create signal
									CreateSystemFunctionSignal(ref fbType, resManager, prSig, detailedSignalDescMappings, ref protocolSignals, ref signalList, ref gdeSignals);
								}
							}
						}
						else {
							// Same signal loop for the older block type.
							foreach (XmlNode signalNode in tmpSignalsList) {
								XmlNode prSig = signalNode;

								if (prSig.NodeType == XmlNodeType.Comment) {
									continue;
								}
								else {
									//Read Parameters and create signal
									CreateSystemFunctionSignal(ref fbType_v1, resManager, prSig, detailedSignalDescMappings, ref protocolSignals, ref signalList, ref gdeSignals);
								}
							}
						}
						// tmpDirExists becomes true only when the block is registered as a
						// hardware module type; later it forces the block to be visible.
						tmpDirExists = false;
						try {
							string typeCode = string.Empty;

							//HW function CVIO remap
							if (FunctionName.Contains(" "))
								FunctionName = FunctionName.Replace(" ", string.Empty);
							if (FunctionName.Contains("("))
								FunctionName = FunctionName.Replace("(", string.Empty);
							if (FunctionName.Contains(")"))
								FunctionName = FunctionName.Replace(")", string.Empty);
							if (FunctionName.Contains(","))
								FunctionName = FunctionName.Replace(",", string.Empty);
							if (FunctionName.Contains("/"))
								FunctionName = FunctionName.Replace("/", string.Empty);
							// From major version 3 the hardware type index is looked up by the
							// function GUID. Older packages look it up by the internal name and
							// then require the stripped function name to equal the type code in
							// hwModuleTypeDic, ignoring case; otherwise the index is reset to -1.
							if (_connPackMajVersion >= 3) {
								// _hwModuleTypeEnums is used when it is already set; otherwise
								// GetHwModuleTypeEnums supplies the enumeration.
								if (_hwModuleTypeEnums == null)
									_fnBlockType = GetHwModuleTypeEnums().GetIndex(_funcOID);
								else
									_fnBlockType = _hwModuleTypeEnums.GetIndex(_funcOID);
							}
							else {
								if (_hwModuleTypeEnums == null)
									_fnBlockType = GetHwModuleTypeEnums().GetIndex(tmpResult);
								else
									_fnBlockType = _hwModuleTypeEnums.GetIndex(tmpResult);

								if (hwModuleTypeDic.ContainsKey(_fnBlockType))
									typeCode = hwModuleTypeDic[_fnBlockType];

								if (string.Compare(FunctionName, typeCode, StringComparison.InvariantCultureIgnoreCase) != 0) {
									_fnBlockType = -1;
								}
							}
							// A non-negative index registers the block in _hwModuleFunctionTypes
							// once per type id, unless its internal name is in _invalidHWList. It
							// also maps the internal name to the type id in lnHWModuleMapping.
							if (_fnBlockType > -1) {
								if (_IFunctionBlockType_v2) {
									if (!_hwModuleFunctionTypes.ContainsKey(fbType.TypeObjectId.ToString()) && !_invalidHWList.Contains(fbType.InternalTypeName)) {
										_hwModuleFunctionTypes.Add(fbType.TypeObjectId.ToString(), fbType);
										tmpDirExists = true;
										if (!lnHWModuleMapping.ContainsKey(fbType.InternalTypeName)) {
											lnHWModuleMapping.Add(fbType.InternalTypeName, fbType.TypeObjectId);
										}
									}
								}
								else {
									if (!_hwModuleFunctionTypes.ContainsKey(fbType_v1.TypeObjectId.ToString()) && !_invalidHWList.Contains(fbType_v1.InternalTypeName)) {
										_hwModuleFunctionTypes.Add(fbType_v1.TypeObjectId.ToString(), fbType_v1);
										tmpDirExists = true;
										if (!lnHWModuleMapping.ContainsKey(fbType_v1.InternalTypeName)) {
											lnHWModuleMapping.Add(fbType_v1.InternalTypeName, fbType_v1.TypeObjectId);
										}
									}
								}
							}
						}
						catch (Exception ex) {
							// A failure here only creates a message; the block is still built and
							// added.
							new PCMToolMessage("Getting HW block type failed. " + ex.Message, Category.General);
						}
						try {
							if (tmpSignalsList.Count > 0) {
								// The parent of the first signal node is read as an XML fragment
								// up to the end of its Parameters element. The first commonSA
								// Access element whose following text does not contain Hmi marks
								// the function as having parameters.
								xmTextReader = new XmlTextReader(tmpSignalsList[0].ParentNode.InnerXml, XmlNodeType.Element, context);
								while (xmTextReader.Read()) {
									if (xmTextReader.NodeType == XmlNodeType.EndElement && xmTextReader.LocalName.Equals("Parameters")) {
										break;
									}
									else if (xmTextReader.Prefix.Equals("commonSA") && xmTextReader.LocalName.Equals("Access") && xmTextReader.NodeType != XmlNodeType.EndElement) {
										//If it has parameters and if it's visibility is not Hmi then only it should be added to the ED.
										xmTextReader.Read();
										// The extra Read moves to the Access element's content, so
										// Value holds its text.
										if (!xmTextReader.Value.Contains("Hmi")) {
											hasParams = true;
											break;
										}
									}
								}
								xmTextReader = null;
							}
						}
						catch (Exception e) {
							new PCMToolMessage("Couldn't determine if function " + _fnBlockName + " had parameters." + e.Message, Category.General);
						}

						// Order matters here: a function without such parameters is hidden, but a
						// registered hardware type is made visible again because the second
						// assignment overrides the first.
						if (_IFunctionBlockType_v2) {
							//Hide unused IED type
							if (!hasParams)
								fbType.Visibility = PCMDataVisibility.Hidden;
							//Only show the FB menu if there are any FCDs for it and there are any parameters in HMI
							if (tmpDirExists)
								fbType.Visibility = PCMDataVisibility.None;

							//Rename the Serial Ports item in the structure tree
							if (isAnsi && fbType.InternalTypeName == "LD0.XGGIO90" && fbType.StructurePath.StartsWith("STD_Configuration")) {
								// For ANSI devices, the LD0.XGGIO90 block under a
								// STD_Configuration path is shown as substituted data and named
								// from the SERIAL_PORTS resource, with "Serial Ports" as the
								// fallback.
								fbType.Visibility = PCMDataVisibility.SubstitutedData;
								fbType.Name = resManager.GetString("SERIAL_PORTS") ?? "Serial Ports";
							}
							// A block is added only when both its type id and its stripped
							// function name are new, and counter counts the added blocks. If
							// either is already taken, the protocol signals this block removed are
							// put back into protocolSignals so they stay available; a duplicate
							// type id also creates a message.
							if (!funcBlocks.ContainsKey(fbType.TypeObjectId.ToString())) {
								if (!funcList.Contains(FunctionName)) {
									funcBlocks.Add(fbType.TypeObjectId.ToString(), fbType);
									funcList.Add(FunctionName);
									counter = counter + 1;
								}
								else {
									if (signalList.Count > 0) {
										protocolSignals.AddRange(signalList);
									}
								}
							}
							else {
								protocolSignals.AddRange(signalList);
								new PCMToolMessage("Two functions had the same name: " + fbType.Name, Category.General);
							}
						}
						else {
							//Hide unused IED type
							if (!hasParams)
								fbType_v1.Visibility = PCMDataVisibility.Hidden;
							//Only show the FB menu if there are any FCDs for it and there are any parameters in HMI
							if (tmpDirExists)
								fbType_v1.Visibility = PCMDataVisibility.None;

							//Rename the Serial Ports item in the structure tree
							if (isAnsi && fbType_v1.InternalTypeName == "LD0.XGGIO90" && fbType_v1.StructurePath.StartsWith("STD_Configuration")) {
								fbType_v1.Visibility = PCMDataVisibility.SubstitutedData;
								fbType_v1.Name = resManager.GetString("SERIAL_PORTS") ?? "Serial Ports";
							}
							// Same add and give-back rules as the v2 branch above.
							if (!funcBlocks.ContainsKey(fbType_v1.TypeObjectId.ToString())) {
								if (!funcList.Contains(FunctionName)) {
									funcBlocks.Add(fbType_v1.TypeObjectId.ToString(), fbType_v1);
									funcList.Add(FunctionName);
									counter = counter + 1;
								}
								else {
									if (signalList.Count > 0) {
										protocolSignals.AddRange(signalList);
									}
								}
							}
							else {
								protocolSignals.AddRange(signalList);
								new PCMToolMessage("Two functions had the same name: " + fbType_v1.Name, Category.General);
							}
						}
					}
					else {
						// Settings entries and names with two or fewer parts only link the
						// function GUID to a name in NameGuidPairs; no block is built for them.
						tmpResult = string.Empty;
						tmpResult = splitNameData[0] + "." + splitNameData[1];
						tmpName = tmpResult;
						_funcOID = kvPair.Key;
						// The guidPairs property spec is created on the IED object if it is
						// absent, before any value is set.
						if (!iedNso.Dso.HasProperty("guidPairs"))
							iedNso.Dso.CreatePropertySpec(new PropertySpec("guidPairs", typeof(string)));
						if (!string.IsNullOrEmpty(nameGuidPairs)) {
							if (nameGuidPairs.Contains(tmpName)) {
								// NameGuidPairs holds colon-separated entries of comma-separated
								// pairs. The first entry containing the internal name supplies its
								// second field, and "<function GUID>,<second field>" is appended
								// to guidPairs with a colon unless already present. For example,
								// with "LD0.X,a:LD0.Y,b" and name "LD0.Y", the GUID is paired with
								// "b".
								string[] splitData = nameGuidPairs.Split(':');
								for (int count = 0; count < splitData.Length; count++) {
									if (splitData[count].Contains(tmpName)) {
										string[] splitNameGuidData = splitData[count].Split(',');
										string guidName = _funcOID + "," + splitNameGuidData[1];
										string pGuidName = string.Empty;
										if (iedNso.Dso.GetPropertyValue("guidPairs") != null)
											pGuidName = iedNso.Dso.GetPropertyValue("guidPairs").ToString();
										if (string.IsNullOrEmpty(pGuidName)) {
											iedNso.Dso.SetPropertyValue("guidPairs", guidName);
										}
										else if (!pGuidName.Contains(guidName)) {
											iedNso.Dso.SetPropertyValue("guidPairs", pGuidName + ":" + guidName);
										}
										break;
									}
								}
							}
						}
					}
				}
				// The fixed monitoring menu flag is cleared first and is set again by any of the
				// three checks below that matches.
				ConPackUtilities.ConPackUtilities.SetValueForFixMonitoringMenu(iedNso, false);

				// For each of three pairs of fixed type ids, when only the second id of the pair
				// is in funcBlocks, the flag is set and AddBIOMenuItem is called with that block,
				// which must be a FunctionBlockType_v2 for the cast to succeed; only the third
				// pair passes true.
				if (!funcBlocks.ContainsKey("fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77b") && funcBlocks.ContainsKey("fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77a")) {
					ConPackUtilities.ConPackUtilities.SetValueForFixMonitoringMenu(iedNso, true);
					AddBIOMenuItem((FunctionBlockType_v2)funcBlocks["fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77a"], false, ref funcBlocks, resManager);

				}
				if (!funcBlocks.ContainsKey("c7ee2203-c65b-48e1-af21-051aa98faa5b") && funcBlocks.ContainsKey("c7ee2203-c65b-48e1-af21-051aa98faa5c")) {
					ConPackUtilities.ConPackUtilities.SetValueForFixMonitoringMenu(iedNso, true);
					AddBIOMenuItem((FunctionBlockType_v2)funcBlocks["c7ee2203-c65b-48e1-af21-051aa98faa5c"], false, ref funcBlocks, resManager);

				}
				if (!funcBlocks.ContainsKey("d5463fda-20ce-41b2-8709-d64ef1dcff2b") && funcBlocks.ContainsKey("d5463fda-20ce-41b2-8709-d64ef1dcff26")) {
					ConPackUtilities.ConPackUtilities.SetValueForFixMonitoringMenu(iedNso, true);
					AddBIOMenuItem((FunctionBlockType_v2)funcBlocks["d5463fda-20ce-41b2-8709-d64ef1dcff26"], true, ref funcBlocks, resManager);

				}

			}
			catch {
				// Any error not handled inside the loop stops processing of the remaining
				// functions and skips the menu checks; the method still returns true.
				new PCMToolMessage("Add SystemFunctions Errors", Category.General);
			}
			return true;
		}

		/// <summary>
		/// Builds one system signal for a FunctionBlockType from a parameter node and adds it to
		/// func. The name attribute is the caption. The description comes from signalDescMappings
		/// when non-empty, and the name from detailedSignalNameMappings; each falls back to the
		/// caption. Values pass through instance fields into the Signal constructor and are
		/// overwritten by the next signal.
		/// </summary>
		private void CreateSystemFunctionSignal(ref FunctionBlockType func, ResourceManager resManager, XmlNode signalNode,
			Dictionary<string, string> signalDescMappings, ref List<string> protocolSignals, ref List<string> removedProtocolSignals, ref List<string> gdeSignals) {
			string caption = string.Empty;

			caption = signalNode.Attributes["name"].Value;

			if (signalDescMappings.ContainsKey(caption) && !string.IsNullOrEmpty(signalDescMappings[caption]))
				this._description = signalDescMappings[caption];
			else {
				this._description = caption;
			}

			//Replace The signal Name and description if we read from XML file;
			if (detailedSignalNameMappings.ContainsKey(caption)) {
				this._name = detailedSignalNameMappings[caption];
			}
			else {
				this._name = caption;
			}

			// Every system signal gets the same fixed type, format and default values; display
			// order follows signalTypeCounter, which AddSystemFunctions resets for each block.
			this._dataType = 1;
			signalTypeCounter++;
			this._displayOrder = signalTypeCounter;
			this._formatCaption = "System signal";
			this._unitType = 1;
			this._visibility = 1;
			this._type = 1;
			this._defaultValue = "1";
			this._isConnectionMandatory = false;
			this._allowedDataTypes = new int[1] { 1 };
			this._signalQuantity = Quantity.SystemSignal;
			this._signalPcmDataVisibility = PCMDataVisibility.Editable | PCMDataVisibility.Hidden | PCMDataVisibility.InternalData;
			this._signalDirection = Direction.Input;

			// StoreGuid is keyed by internal type name, caption and direction, so for LD0.XGGIO90
			// and a caption Alarm the key is "LD0.XGGIO90Alarm--Input".
			this._signalObjOid = StoreGuid(signalNode, func.InternalTypeName + caption + "--" + _signalDirection.ToString(), false);

			// Apostrophes are removed from the display name and description only; the caption
			// passed to the constructor keeps them.
			if (this._name.Contains("'"))
				this._name = this._name.Replace("'", string.Empty);

			if (this._description.Contains("'"))
				this._description = this._description.Replace("'", string.Empty);

			// Visibility starts as Editable, Hidden and InternalData. A caption found in
			// protocolSignals is moved to removedProtocolSignals and stays hidden; otherwise
			// Hidden is cleared. Editable is kept only for captions in gdeSignals, so a caption in
			// neither list ends as InternalData only.
			if (protocolSignals.Contains(caption)) {
				protocolSignals.Remove(caption);
				removedProtocolSignals.Add(caption);
			}
			else {
				if ((this._signalPcmDataVisibility & PCMDataVisibility.Hidden) != 0) {
					this._signalPcmDataVisibility = this._signalPcmDataVisibility & ~PCMDataVisibility.Hidden;
				}
			}

			if (gdeSignals.Contains(caption)) {
				this._signalPcmDataVisibility = this._signalPcmDataVisibility |= PCMDataVisibility.Editable;
			}
			else {
				if ((this._signalPcmDataVisibility & PCMDataVisibility.Editable) != 0) {
					this._signalPcmDataVisibility = this._signalPcmDataVisibility & ~PCMDataVisibility.Editable;
				}
			}

			ISignalType tmpSigType = new Signal(this._signalObjOid, this._name, this._description, this._dataType,
				this._displayOrder, this._formatCaption, this._type, this._unitType, this._visibility, this,
				this._defaultValue, this._isConnectionMandatory, this._allowedDataTypes, this._signalDirection,
				this._signalQuantity, this._signalPcmDataVisibility, caption, false);

			func.AddSignal(tmpSigType);
		}

		/// <summary>
		/// Works like the FunctionBlockType overload, with three differences: a description is
		/// accepted when it is not null even if empty, a name must be non-empty, and a missing
		/// description or name creates a message. When _ISignalType_v3 is set, a Signal_v3 is built
		/// using _udnNameRef and _gridVisibility, which this method does not assign.
		/// </summary>
		private void CreateSystemFunctionSignal(ref FunctionBlockType_v2 func_v2, ResourceManager resManager, XmlNode signalNode,
			Dictionary<string, string> signalDescMappings, ref List<string> protocolSignals, ref List<string> removedProtocolSignals, ref List<string> gdeSignals) {
			string caption = string.Empty;

			caption = signalNode.Attributes["name"].Value;

			if (signalDescMappings.ContainsKey(caption) && signalDescMappings[caption] != null)
				this._description = signalDescMappings[caption];
			else {
				new PCMToolMessage(caption + " --> Missing desc", Category.General);
				this._description = caption;
			}

			//Replace The signal Name and description if we read from XML file;
			if (detailedSignalNameMappings.ContainsKey(caption) && !string.IsNullOrEmpty(detailedSignalNameMappings[caption])) {
				this._name = detailedSignalNameMappings[caption];
			}
			else {
				new PCMToolMessage(caption + " --> Missing name", Category.General);
				this._name = caption;
			}

			this._dataType = 1;
			signalTypeCounter++;
			this._displayOrder = signalTypeCounter;
			this._formatCaption = "System signal";
			this._unitType = 1;
			this._visibility = 1;
			this._type = 1;
			this._defaultValue = "1";
			this._isConnectionMandatory = false;
			this._allowedDataTypes = new int[1] { 1 };
			this._signalQuantity = Quantity.SystemSignal;
			this._signalPcmDataVisibility = PCMDataVisibility.Editable | PCMDataVisibility.Hidden | PCMDataVisibility.InternalData;
			this._signalDirection = Direction.Input;

			this._signalObjOid = StoreGuid(signalNode, func_v2.InternalTypeName + caption + "--" + _signalDirection.ToString(), false);

			if (this._name.Contains("'"))
				this._name = this._name.Replace("'", string.Empty);

			if (this._description.Contains("'"))
				this._description = this._description.Replace("'", string.Empty);

			// Same protocol and editable visibility rules as the other overload.
			if (protocolSignals.Contains(caption)) {
				protocolSignals.Remove(caption);
				removedProtocolSignals.Add(caption);
			}
			else {
				if ((this._signalPcmDataVisibility & PCMDataVisibility.Hidden) != 0) {
					this._signalPcmDataVisibility = this._signalPcmDataVisibility & ~PCMDataVisibility.Hidden;
				}
			}

			if (gdeSignals.Contains(caption)) {
				this._signalPcmDataVisibility = this._signalPcmDataVisibility |= PCMDataVisibility.Editable;
			}
			else {
				if ((this._signalPcmDataVisibility & PCMDataVisibility.Editable) != 0) {
					this._signalPcmDataVisibility = this._signalPcmDataVisibility & ~PCMDataVisibility.Editable;
				}
			}

			// _ISignalType_v3 selects Signal_v3 over Signal; either kind is added to the same
			// block.
			if (_ISignalType_v3) {
				ISignalType_v3 tmpSigType_v3 = new Signal_v3(this._signalObjOid, this._name, this._description, this._dataType,
					this._displayOrder, this._formatCaption, this._type, this._unitType, this._visibility, this,
					this._defaultValue, this._isConnectionMandatory, this._allowedDataTypes, this._signalDirection,
					this._signalQuantity, this._signalPcmDataVisibility, caption, false, this._udnNameRef, this._gridVisibility);

				func_v2.AddSignal(tmpSigType_v3);
			}
			else {
				ISignalType tmpSigType = new Signal(this._signalObjOid, this._name, this._description, this._dataType,
					this._displayOrder, this._formatCaption, this._type, this._unitType, this._visibility, this,
					this._defaultValue, this._isConnectionMandatory, this._allowedDataTypes, this._signalDirection,
					this._signalQuantity, this._signalPcmDataVisibility, caption, false);

				func_v2.AddSignal(tmpSigType);
			}

		}
		#endregion
	}
}
