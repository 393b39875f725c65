/*
 * Moves tACT logic data between SCL-style XML documents and the navigator's data structure
 * objects. GetSourceMappings reads CALL and OP entries from an imported file. Depending on the IED
 * version, it resolves them to function-block positions or to pin texts from the application
 * design file, then stores the result as a dictionary property. The builder methods work on a
 * document whose root is a tACT Private element: AddtACTLogics first has UpdateWorkSheetInfo make
 * sure a LOGIC element is the last child, then CreateCALLElement and CreateOPElement append to
 * that LOGIC. The remaining methods copy filtered FB definitions, rebuild composite function
 * blocks from a LOGIC attribute, reconcile lnType and LNodeType ids between two documents, and
 * replace one document's tACT children with another's.
 */
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;



namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {

        // Fills the project specific SCL nums for all the variants
        private void GetSourceMappings(IPCMNavigatorStructureObject nso, ref Dictionary<string, string> sourceMappings, Direction direction)
        {
            // Fills the dictionary passed in as sourceMappings and saves it on nso.Dso, as
            // targetSignalMapping for Direction.IN or as sourceSignalMapping for Direction.OUT.
            // Entries already in the dictionary are kept, and an existing key is never
            // overwritten. Any exception before the save steps, such as a missing file, a missing
            // attribute or a bad version string, ends in the catch block and leaves both
            // properties untouched.
            string mappingContainer = string.Empty;
            string mappingLibraryPath = string.Empty;
            XmlDocument mappingSourceDoc = null;
            string IEDType = string.Empty;
            string xPath = string.Empty;
            string versionNum = string.Empty;


            try
            {
                // Upper-cased with the invariant culture so the folder level does not depend on
                // the stored case. If the property is absent, IEDType stays empty and Path.Combine
                // simply skips that level.
                if(nso.Dso.HasProperty("IEDType"))
                {
                    IEDType = nso.Dso.GetPropertyValue("IEDType").ToString().ToUpperInvariant();
                }

                // Path layout: PCMDataLocation, FIConPackImportedCID, the IED type,
                // APPLICATION_DESIGNS_PATH, the ConPack version, then a file named from the
                // object's GUID, an underscore and the caption of the parent returned by
                // GetParentNso. For GUID g and caption C the file name is 'g_C.xml'.
                mappingContainer = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), IEDType), APPLICATION_DESIGNS_PATH), GetOrderCodeVersionInfo(nso).ConPack_Version),nso.GuidValue.ToString() + "_" + GetParentNso(nso, (DataStructureObjectType)100).Caption + ".xml");

                mappingSourceDoc = new XmlDocument();
                mappingSourceDoc.Load(mappingContainer);

                // Each tACT Private is walked two levels down, so the CALL and OP elements
                // examined are grandchildren, for example the children of a LOGIC element. CALL
                // names become sources. OP elements add their s attribute for OUT or their t
                // attribute for IN. Both lists drop duplicates and keep first-seen order, and a
                // CALL or OP without the attribute being read throws.
                xPath = "/SCL/IED/Private[@type='tACT']";
                List<string> sources = new List<string>();
                List<string> targets = new List<string>();
                foreach (XmlNode tactNode in XMLHandler.GetXPathNodes(mappingSourceDoc, xPath))
                {
                    foreach (XmlNode callNOdes in tactNode.ChildNodes)
                    {
                        foreach (XmlNode opNode in callNOdes.ChildNodes)
                        {
                            if (string.Equals(opNode.Name, "tACT:CALL"))
                            {
                                if (!sources.Contains(opNode.Attributes["Name"].Value))
                                    sources.Add(opNode.Attributes["Name"].Value);
                            }
                            if (direction == Direction.OUT)
                            {
                                if (string.Equals(opNode.Name, "tACT:OP"))
                                {
                                    if (!targets.Contains(opNode.Attributes["s"].Value))
                                    {
                                        targets.Add(opNode.Attributes["s"].Value);
                                    }
                                }
                            }
                            if (direction == Direction.IN)
                            {
                                if (string.Equals(opNode.Name, "tACT:OP"))
                                {
                                    if (!targets.Contains(opNode.Attributes["t"].Value))
                                    {
                                        targets.Add(opNode.Attributes["t"].Value);
                                    }
                                }
                            }
                        }
                    }
                }

                // Version.Parse throws on a string that is not a dotted version, which also ends
                // in the catch block. From 1.6 on, the mapping comes from module positions and the
                // method returns before the application design file is read; older versions use
                // the source matching further down.
                Version currentVersion =  Version.Parse(GetIEDVersion(nso));

                if (currentVersion >= new Version(1, 6))
                {
                    int positionIndex;
                    string delimiter = ".";
                    string FBName=string.Empty;
                    string FunctionList = string.Empty;
                    int PositionNumber;
                    string FBList= string.Empty;
                    string key = string.Empty;
                    string[] strArray;
                    Dictionary<string, int> funcDictionary = new Dictionary<string, int>();
                    // If ModulesPosInformation is missing, the dictionary stays empty, and any
                    // target that needs a position lookup then throws from Single.
                    if (nso.Dso.HasProperty("ModulesPosInformation"))
                    {
                    funcDictionary = (Dictionary<string,int>)nso.Dso.GetPropertyValue("ModulesPosInformation");
                    }
                    List<string> functionsWithOut61850Profile = GetFunctionsWithout61850Profile(GetADFilePath(nso));
                    string target = string.Empty;
                    foreach (string str3 in targets)
                    {
                        target = str3;
                        // Only targets of exactly three dot-separated parts with an integer middle
                        // part are mapped; all others are skipped silently. Empty parts from
                        // doubled dots are dropped before counting. For 'ABC.2.X', FBName is 'ABC'
                        // and PositionNumber is 2.
                        strArray = str3.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
                        if (strArray.Length != 3)
                        {
                            continue;
                        }
                        FBName = strArray[0];
                        PositionNumber = -1;
                        if (!int.TryParse(strArray[1], out PositionNumber))
                        {
                            continue;
                        }
                        // For a function without a 61850 profile, the value is just the first two
                        // parts, so 'ABC.2.X' maps to 'ABC.2'.
                        if (functionsWithOut61850Profile.Contains(FBName))
                        {
                            FBList = strArray[0] + delimiter + strArray[1];
                        }
                        else
                        {
                            // Otherwise the position is shifted past the PSM entries. With
                            // PositionNumber 2 and two keys containing 'PSM', positionIndex is 2 +
                            // 2 + 1 = 5, and the value is the one module key whose position is 5.
                            // Single throws when no key or several keys have that position, which
                            // stops the loop and skips the save steps.
                            positionIndex = PositionNumber + funcDictionary.Count(c => c.Key.Contains("PSM")) + 1;
                            FBList = funcDictionary.Single(x => x.Value.Equals(positionIndex)).Key;
                        }
                        // The key is the name returned by StreamlineActSignalName; when two
                        // targets give the same key, the first one's value stays.
                        key = StreamlineActSignalName(str3, functionsWithOut61850Profile);
                        if (!(sourceMappings.ContainsKey(key)))
                            sourceMappings.Add(key, FBList);                        

                    }
                    // Both property specs are ensured whatever the direction, but only the one
                    // matching the direction is set.
                    if (!nso.Dso.HasProperty("sourceSignalMapping"))
                    {
                        nso.Dso.CreatePropertySpec(new PropertySpec("sourceSignalMapping", typeof(Dictionary<string, string>)));
                    }
                    
                    if (!nso.Dso.HasProperty("targetSignalMapping"))
                    {
                        nso.Dso.CreatePropertySpec(new PropertySpec("targetSignalMapping", typeof(Dictionary<string, string>)));
                    }

                    if (direction == Direction.IN)
                        nso.Dso.SetPropertyValue("targetSignalMapping", sourceMappings);

                    if (direction == Direction.OUT)
                        nso.Dso.SetPropertyValue("sourceSignalMapping", sourceMappings);

                    return;
                }



                // Pre-1.6 matching: a target pairs with a source when the source's second dot-part
                // ends with the target's second dot-part. For target 'F.3.5' and source
                // 'LD.PTOC3', 'PTOC3' ends with '3', so the target is keyed to that source; the
                // first matching source wins. A name with no dot, or a source part shorter than
                // the target part, throws.
                foreach (string target in targets)
                {
                    string[] targetSplit = target.Split('.');
                    foreach (string source in sources)
                    {
                        string[] sourceSplit = source.Split('.');
                        if (string.Equals(targetSplit[1], sourceSplit[1].Substring(sourceSplit[1].Length - targetSplit[1].Length, targetSplit[1].Length)))
                        {
                            if (!sourceMappings.ContainsKey(target))
                                sourceMappings.Add(target, source);
                        }
                    }
                }

                mappingSourceDoc = null;
                // The second stage reads the application design file to turn each matched source
                // into the text of one pin.
                mappingLibraryPath = GetADFilePath(nso);



                mappingSourceDoc = new XmlDocument();
                mappingSourceDoc.Load(mappingLibraryPath);

                xPath = "/SCL/IED/Private[@type='tACT']";
                Dictionary<string, string> desiredMapping = new Dictionary<string, string>();
                // For each tACT:FB whose FD attribute equals a mapped source, the child whose Pin
                // attribute equals the key's third dot-part supplies its inner text. Continuing
                // the example, an FB with FD 'LD.PTOC3' and a child with Pin '5' gives key 'F.3.5'
                // that child's text.
                foreach (XmlNode tactNode in XMLHandler.GetXPathNodes(mappingSourceDoc, xPath))
                {
                    foreach (XmlNode callNOdes in tactNode.ChildNodes)
                    {
                        foreach (KeyValuePair<string, string> pair in sourceMappings)
                        {
                            if (string.Equals(callNOdes.Name, "tACT:FB") && string.Equals(callNOdes.Attributes["FD"].Value, pair.Value))
                            {
                                var strSpecific = ((pair.Key).Split('.'));
                                foreach (XmlNode opNode in callNOdes.ChildNodes)
                                {
                                    if (string.Equals(opNode.Attributes["Pin"].Value, strSpecific[2]))
                                    {
                                        if (!desiredMapping.ContainsKey(pair.Key))
                                            desiredMapping.Add(pair.Key, opNode.InnerText);
                                    }
                                }
                            }
                        }
                    }
                }

                // The ref parameter now points at the new dictionary, so the caller sees only keys
                // resolved to pin text. The source values, including any entries passed in, and
                // keys with no matching FB or pin are dropped.
                sourceMappings = desiredMapping;

                if (!nso.Dso.HasProperty("sourceSignalMapping"))
                {
                    nso.Dso.CreatePropertySpec(new PropertySpec("sourceSignalMapping", typeof(Dictionary<string, string>)));
                }

                if (!nso.Dso.HasProperty("targetSignalMapping"))
                {
                    nso.Dso.CreatePropertySpec(new PropertySpec("targetSignalMapping", typeof(Dictionary<string, string>)));
                }

                if (direction == Direction.IN)
                    nso.Dso.SetPropertyValue("targetSignalMapping", sourceMappings);


                if (direction == Direction.OUT)
                    nso.Dso.SetPropertyValue("sourceSignalMapping", sourceMappings);
            }
            catch (Exception ex)
            {
                // Failures become a warning PCMToolMessage and are not rethrown, so the caller
                // cannot tell from the call itself that nothing was stored.
                new PCMToolMessage(string.Format("{0}, {1} : {2}", Dyn_ConPackUtilities.ErrorInSourceSignalFetch, "Message", ex.Message), Category.Warning);
            }
        }


        /// <summary>
        /// True for frame version 2.9 and above. Version 2.10 passes because its minor part 10 is
        /// compared as a number, 3.0 passes on the major part, and 2.8 fails.
        /// </summary>
        public static bool IsCFBSupported(IPCMNavigatorStructureObject nso)
        {
            Version version = nso.Kernel.PCMFrameVersion;

            if (version.Major > 2 || (version.Major == 2 && version.Minor >= 9))
                return true;
            return false;
        }

        // Gets the CFBs from the file.
        private void GetCFBsFromFile(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IApplication_v2 app, string strFilename)
        {

            // The CompositeFunctionBlockInfo attribute packs every composite block. Blocks are
            // separated by '][' and fields by ')(', in the order definition name, the GUID passed
            // with it to CreateCFB, instance GUID, visibility and function list. Functions are
            // separated by '**', and each is written as GUID||name, so
            // 'D)(g1)(g2)(V)(f1||N1**f2||N2' gives block D two elements.
            string strCFBInfo = string.Empty;
            string delimiter1 = "][";
            string delimiter2 = ")(";
            string delimiter3 = "**";
            string delimiter4 = "||";


            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(strFilename);

                // Only the first tACT:LOGIC element is read; if there is none, or it lacks the
                // attribute, the method does nothing.
                XmlNodeList nodes = doc.GetElementsByTagName("tACT:LOGIC");
                if (nodes.Count > 0)
                {
                    if (nodes[0].Attributes["CompositeFunctionBlockInfo"] != null)
                    {
                        strCFBInfo = nodes[0].Attributes["CompositeFunctionBlockInfo"].Value;
                        String[] strArrayCFBs = strCFBInfo.Split(new String[] { delimiter1 }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (String strCFB in strArrayCFBs)
                        {
                            String[] strArrayCFBData = strCFB.Split(new String[] { delimiter2 }, StringSplitOptions.RemoveEmptyEntries);
                            // Because empty entries are removed, an empty field shifts later
                            // fields forward. A block with fewer than five fields throws
                            // IndexOutOfRangeException into the catch block.
                            string cfbDefName = strArrayCFBData[0];
                            string cfbGlyGuID = strArrayCFBData[1];
                            string cfbInstanceGUID = strArrayCFBData[2];
                            string cfbInstanceVisibility = strArrayCFBData[3];
                            string cfbInstanceFunctions = strArrayCFBData[4];

                            // The created block is cast with as, so a result that is not
                            // ICompositeFunctionBlock_v2 becomes null and the next assignment
                            // throws. new Guid throws FormatException on text that is not a GUID.
                            DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICompositeFunctionBlock_v2 cfb = app.CreateCFB(cfbDefName, cfbGlyGuID) as DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICompositeFunctionBlock_v2;
                            Guid cfbInstanceGUIDVal = new Guid(cfbInstanceGUID);
                            cfb.InstanceId = cfbInstanceGUIDVal;
                            // Visibility names are parsed case-insensitively; an unknown name
                            // throws ArgumentException.
                            cfb.Visibility = (PCMDataVisibility)Enum.Parse(typeof(PCMDataVisibility), cfbInstanceVisibility, true);

                            String[] strArrayCFBFunctions = cfbInstanceFunctions.Split(new String[] { delimiter3 }, StringSplitOptions.RemoveEmptyEntries);

                            foreach (string strFunction in strArrayCFBFunctions)
                            {
                                String[] strArrayCFBFunctionData = strFunction.Split(new String[] { delimiter4 }, StringSplitOptions.RemoveEmptyEntries);
                                string functionInstance = strArrayCFBFunctionData[0];
                                string cbfInstanceName = strArrayCFBFunctionData[1];
                                Guid functionInstanceGUIDVal = new Guid(functionInstance);
                                cfb.Elements.Add(functionInstanceGUIDVal, cbfInstanceName);

                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed; blocks created before the failing record stay
                // in the application.
                new PCMToolMessage(localizationResourceManager.GetString("CFB_Err_GetCFBsFromFile") + ex.Message, Category.Error);
            }
        }
        /// <summary>
        /// Copies the first tACT Private of typeDataFile into xDoc, keeping only FB definitions
        /// whose FD value is in fBlockNames; children without FD are kept. AppendChild adds it at
        /// document level, so xDoc must not already have a root element. Only the template's first
        /// attribute is copied, and the new element has no namespace URI. Returns false on every
        /// path.
        /// </summary>
        private bool AddtACTFBs(ref XmlDocument xDoc, List<string> fBlockNames, string typeDataFile)
        {
            List<string> tmp = new List<string>();


            XmlNode typeTemplateNode, fBNodeAdded;
            XmlAttribute attr;
            List<XmlNode> removeNodesList = new List<XmlNode>();
            //Load the available fb definitions from the OPC.
            string xPath = "/SCL/IED/Private[@type = 'tACT']";
            typeTemplateNode = (XMLHandler.GetXPathNodes(typeDataFile, xPath))[0];
            fBNodeAdded = xDoc.CreateElement(typeTemplateNode.Prefix, typeTemplateNode.LocalName, null);
            attr = xDoc.CreateAttribute(typeTemplateNode.Attributes[0].Prefix, typeTemplateNode.Attributes[0].LocalName, typeTemplateNode.Attributes[0].NamespaceURI);
            attr.Value = typeTemplateNode.Attributes[0].Value;
            fBNodeAdded.InnerXml = typeTemplateNode.InnerXml;

            // A LOGIC element at the end is emptied, attributes included, so no CALL or OP entries
            // from the template are carried into xDoc.
            if(string.Compare(fBNodeAdded.LastChild.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) == 0)
               fBNodeAdded.LastChild.RemoveAll();

            fBNodeAdded.Attributes.Append(attr);
            // Nodes to drop are gathered first and removed in a second loop, because removing from
            // ChildNodes while enumerating it would disturb the enumeration.
            foreach (XmlNode nodeSub in fBNodeAdded.ChildNodes)
            {
                if (nodeSub.Attributes["FD"] != null && !fBlockNames.Contains(nodeSub.Attributes["FD"].Value))
                {
                    removeNodesList.Add(nodeSub);
                }
            }
            foreach (XmlNode rn in removeNodesList)
            {
                fBNodeAdded.RemoveChild(rn);
            }
            xDoc.AppendChild(fBNodeAdded);

            return false;
        }




        /// <summary>
        /// Maps a signal to its function block name. If fnName is a key of lnfdMappings, the mapped
        /// value is returned and sourceOrTarget is left unchanged. Otherwise the first dot-part is
        /// looked up by Name among the root Private's children. When found, the signal is rewritten
        /// as its first two parts, a dot, the direction letter and the pin number, and those two
        /// parts are returned; when not found, the result is empty.
        /// </summary>
        private string ResolveSignalToFunctionBlock(XmlDocument xTargetDoc, ref string sourceOrTarget, string fnName, Dictionary<string, string> lnfdMappings, char[] separator, string direction)
        {
            string pinNum = "";
            string pinName;
            string query;
            string tempStr = "";
            XmlNode nd = null;
            string[] ext_line = sourceOrTarget.Split(separator);
            if (lnfdMappings.ContainsKey(fnName))
            {
                tempStr = lnfdMappings[fnName];
            }
            else
            {
                // fnName is replaced by the signal's first dot-part only for this lookup; the
                // caller's variable is unaffected.
                fnName = string.Join(".", ext_line, 0, 1);
                query = "/Private/*[@Name = '" + fnName + "']";
                nd = xTargetDoc.SelectSingleNode(query);
                if (nd != null)
                {
                    if (ext_line[ext_line.Length - 1].IndexOf("-") > 0) //to determine in specific cases like NOT1-EN etc, strip before '-'
                        pinName = ext_line[ext_line.Length - 1].Substring(0, ext_line[ext_line.Length - 1].IndexOf("-"));
                    else
                        pinName = ext_line[ext_line.Length - 1];
                    query = "*[@Name = '" + pinName + "']";
                    if (nd.SelectSingleNode(query) != null)
                        pinNum = nd.SelectSingleNode(query).Attributes["Pin"].Value; //get the pin number for the above pin name if it exists
                    else if (query.Contains("NOT"))
                    {
                        // Pin names written with NOT are also tried with "!" in their place. If
                        // that lookup also fails, the pin name is used below.
                        query = query.Replace("NOT", "!");
                        if (nd.SelectSingleNode(query) != null)
                            pinNum = nd.SelectSingleNode(query).Attributes["Pin"].Value;
                    }
                    if (string.IsNullOrEmpty(pinNum))
                        pinNum = pinName;//even though pin number is not there, we should have the network written with pin name, for the user to rectify the error later
                    // string.Join with count 2 throws when the signal has fewer than two
                    // dot-parts. Example: for signal 'TON.2.IN' with direction 'I', a child with
                    // Name 'IN' and Pin '1' rewrites the signal to 'TON.2.I1' and returns 'TON.2'.
                    tempStr = string.Join(".", ext_line, 0, 2);
                    sourceOrTarget = tempStr + "." + direction + pinNum;
                }
            }
            return tempStr;
        }

        /// <summary>
        /// Writes the network for extRefs into xTargetDoc. UpdateWorkSheetInfo runs first, so LOGIC
        /// exists and carries the worksheet attribute before any CALL or OP is appended. Each
        /// reference with a target yields one OP, and a source block gets a CALL the first time it
        /// is seen. Destination blocks still without a CALL get one after the loop, behind all
        /// source CALLs. Returns true on every path.
        /// </summary>
        private bool AddtACTLogics(ref XmlDocument xTargetDoc, List<ExtRefObject> extRefs, Dictionary<string, string> lnfdMappings, Dictionary<string, int> wrkShtInfo, Dictionary<string, string> functionWrkShtInfo, Dictionary<string, int> functionVisInfo, Dictionary<string, int> functionExecOrderInfo, List<string> glueLogicFunctions, Dictionary<string, string> functionUserDefinedNameInfo)
        {
            List<string> tmp = new List<string>();
            List<string> callList = new List<string>();
            List<string> missingFBs = new List<string>();


            string src = "";
            string dst = "";
            string fbSrc = "";
            string fbDst = "";

            string xPath = "/Private/*";

            XmlNode typeTemplateNode;
            XmlNodeList typeNodeList;

            char[] separator = { '.' };
            string fn = "";

            typeNodeList = XMLHandler.GetXPathNodes(xTargetDoc, xPath);
            Hashtable oHT = new Hashtable();
            string fbStr = "";

            //Add the WS number before performing any changes.
            UpdateWorkSheetInfo(ref xTargetDoc, wrkShtInfo);

            foreach (ExtRefObject oExtRefObject in extRefs)
            {
                src = oExtRefObject.SourceSignal.GetSignalName();
                //so, target can be null for some source data object names such as Acct1\LN08$ST$VOLCTA which will then give error while calling on a CreateOPElement()
                if (oExtRefObject.TargetSignal != null)
                {
                    dst = oExtRefObject.TargetSignal.GetSignalName();

                    // When source and target sit in different IEDs, the source IED name is
                    // prefixed directly before resolution. 'X.1.Y' from IED 'IED2' becomes
                    // 'IED2X.1.Y', so its first dot-part changes as well.
                    if (oExtRefObject.SourceSignal.IEDName != oExtRefObject.TargetSignal.IEDName)
                        src = oExtRefObject.SourceSignal.IEDName + src;
                }

                // fn is LDInst, a dot, then Prefix, LNClass and LNInst joined, and it is the key
                // tried in lnfdMappings. The source resolves with direction 'O' and the target
                // with 'I', so the OP below carries an output pin in s and an input pin in t.
                fn = oExtRefObject.SourceSignal.LDInst + "." + oExtRefObject.SourceSignal.Prefix + oExtRefObject.SourceSignal.LNClass + oExtRefObject.SourceSignal.LNInst;
                // ResolveSignalToFunctionBlock may rewrite src and dst into pin-numbered form before they are written
                // to the OP.
                fbSrc = ResolveSignalToFunctionBlock(xTargetDoc, ref src, fn, lnfdMappings, separator, "O");

                if (oExtRefObject.TargetSignal != null)
                {
                    fn = oExtRefObject.TargetSignal.LDInst + "." + oExtRefObject.TargetSignal.Prefix + oExtRefObject.TargetSignal.LNClass + oExtRefObject.TargetSignal.LNInst;
                    fbDst = ResolveSignalToFunctionBlock(xTargetDoc, ref dst, fn, lnfdMappings, separator, "I");
                }


                // callList prevents duplicate CALLs. A block recorded as missing that later
                // appears as a source leaves missingFBs, since it now has its CALL.
                if ((!string.IsNullOrEmpty(fbSrc)) && (!(callList.Contains(fbSrc))))
                {
                    CreateCALLElement(ref xTargetDoc, fbSrc, functionWrkShtInfo, functionVisInfo, functionExecOrderInfo, glueLogicFunctions, functionUserDefinedNameInfo);
                    callList.Add(fbSrc);

                    if (missingFBs.Contains(fbSrc))
                        missingFBs.Remove(fbSrc);
                }


                // Destination blocks are only recorded here; writing their CALL is deferred so a
                // block that later shows up as a source still gets exactly one CALL.
                if ((!string.IsNullOrEmpty(fbDst)) && (!(callList.Contains(fbDst))))
                {
                    if (!(callList.Contains(fbDst)))
                        if (!(missingFBs.Contains(fbDst)))
                            missingFBs.Add(fbDst);
                }

                // An OP is written only when a target exists; s holds the resolved source and t
                // the resolved target.
                if (oExtRefObject.TargetSignal != null)
                    CreateOPElement(ref xTargetDoc, src, dst);
            }

            // Each block still missing gets its CALL now, and every such addition is reported as a
            // PCMToolMessage in the ICTTimeInfomation category.
            foreach (string st in missingFBs)
            {
                if (!(callList.Contains(st)))
                {
                    CreateCALLElement(ref xTargetDoc, st, functionWrkShtInfo, functionVisInfo, functionExecOrderInfo, glueLogicFunctions, functionUserDefinedNameInfo);
                    new PCMToolMessage("!!!Adding missing FB: " + st, Category.ICTTimeInfomation);
                }
            }


            return true;
        }
        /// <summary>
        /// Aligns lnType attributes of src_doc with ad_doc. Logical nodes (LN or LN0 under an
        /// LDevice) are matched by parent LDevice inst, prefix, inst and lnClass joined without
        /// separators. Where a matched src_doc node has a different lnType, the old value maps to
        /// ad_doc's value. Every src_doc node with a mapped lnType is then rewritten and reported.
        /// Returns the mapping, which is empty when nothing differs.
        /// </summary>
        private Dictionary<string, string> UpdateLNTypeAttribute(XmlDocument src_doc, XmlDocument ad_doc)
        {
            XmlNodeList srcNodes = null;
            XmlNodeList destNodes = null;
            XmlNodeList updateNodes = null;

            Dictionary<string, string> lnTypeAndLNodeTypeMapping = new Dictionary<string, string>();
            Dictionary<string, string> lnTypeMapping = new Dictionary<string, string>();

            string xpath = "/SCL/DataTypeTemplates";
            string prefix = string.Empty;
            string inst = string.Empty;
            string lnclass = string.Empty;
            string lntype = string.Empty;
            string parentInst = string.Empty;
            string ln = "LN";
            string ln0 = "LN0";
            string lnType = "lnType";
            string id = "id";
            string prefix_att_name = "prefix";
            string lnClass_att_name = "lnClass";
            string inst_att_name = "inst";
            string lnType_att_name = "lnType";
            string match = string.Empty;

            xpath = "/SCL/IED/AccessPoint/Server/LDevice/*";
            srcNodes = XMLHandler.GetXPathNodes(src_doc, xpath);
            // Returns null when src_doc has no nodes at that path or the first one found has no
            // child nodes.
            if (srcNodes == null || srcNodes.Count == 0 || srcNodes[0].ChildNodes.Count == 0)
                return null;
            destNodes = XMLHandler.GetXPathNodes(src_doc, xpath);

            updateNodes = XMLHandler.GetXPathNodes(ad_doc, xpath);

            foreach (XmlNode node in updateNodes)
            {
                prefix = string.Empty;
                inst = string.Empty;
                lnclass = string.Empty;
                lntype = string.Empty;
                parentInst = string.Empty;
                if (node.LocalName.Equals(ln, StringComparison.InvariantCultureIgnoreCase) || node.LocalName.Equals(ln0, StringComparison.InvariantCultureIgnoreCase))
                {
                    prefix = node.Attributes[prefix_att_name] != null ? node.Attributes[prefix_att_name].Value : string.Empty;
                    inst = node.Attributes[inst_att_name] != null ? node.Attributes[inst_att_name].Value : string.Empty;
                    lnclass = node.Attributes[lnClass_att_name] != null ? node.Attributes[lnClass_att_name].Value : string.Empty;
                    lntype = node.Attributes[lnType_att_name] != null ? node.Attributes[lnType_att_name].Value : string.Empty;
                    parentInst = node.ParentNode.Attributes[inst_att_name].Value;

                    // Example: LDevice inst 'LD0', prefix '', inst '1' and lnClass 'PTOC' give key
                    // 'LD01PTOC'; the first ad_doc node with a given key wins.
                    match = parentInst + prefix + inst + lnclass;
                    if (!lnTypeAndLNodeTypeMapping.ContainsKey(match))
                    {
                        lnTypeAndLNodeTypeMapping.Add(match, lntype);
                    }

                }
            }

            foreach (XmlNode node in destNodes)
            {
                prefix = string.Empty;
                inst = string.Empty;
                lnclass = string.Empty;
                lntype = string.Empty;
                parentInst = string.Empty;
                if (node.LocalName.Equals(ln, StringComparison.InvariantCultureIgnoreCase) || node.LocalName.Equals(ln0, StringComparison.InvariantCultureIgnoreCase))
                {
                    prefix = node.Attributes[prefix_att_name] != null ? node.Attributes[prefix_att_name].Value : string.Empty;
                    inst = node.Attributes[inst_att_name] != null ? node.Attributes[inst_att_name].Value : string.Empty;
                    lnclass = node.Attributes[lnClass_att_name] != null ? node.Attributes[lnClass_att_name].Value : string.Empty;
                    lntype = node.Attributes[lnType_att_name] != null ? node.Attributes[lnType_att_name].Value : string.Empty;
                    parentInst = node.ParentNode.Attributes[inst_att_name].Value;

                    match = parentInst + prefix + inst + lnclass;
                    if (lnTypeAndLNodeTypeMapping.ContainsKey(match))
                    {
                        // If src_doc has lnType 'A' and ad_doc has 'B' for the same key, the
                        // mapping gets 'A' to 'B'. A later node with lnType 'A' keeps that first
                        // target.
                        if (!lntype.Equals(lnTypeAndLNodeTypeMapping[match], StringComparison.InvariantCulture))
                        {
                            if (!lnTypeMapping.ContainsKey(lntype))
                            {
                                lnTypeMapping.Add(lntype, lnTypeAndLNodeTypeMapping[match]);
                  
                            }
                        }
                    }
                }
            }

            // Rewriting waits until the mapping is complete, so every lookup above saw the
            // original src_doc values. A logical node without an lnType attribute throws here.
            if (lnTypeMapping.Count > 0)
            {
                foreach (XmlNode node in srcNodes)
                {
                    if (node.LocalName.Equals(ln, StringComparison.InvariantCultureIgnoreCase) || node.LocalName.Equals(ln0, StringComparison.InvariantCultureIgnoreCase))
                    {
                        lntype = node.Attributes[lnType].Value;
                        if (lnTypeMapping.ContainsKey(lntype))
                        {
                            node.Attributes[lnType].Value = lnTypeMapping[lntype];
                            new PCMToolMessage("lnType Updated  From : " + lntype + " To : " + lnTypeMapping[lntype], Category.ICTTimeInfomation);
                        }
                    }
                }
            }

            return lnTypeMapping;
        }


        /// <summary>
        /// Renames LNodeType ids in ad_doc's first DataTypeTemplates element to match src_doc.
        /// Nodes are keyed as in UpdateLNTypeAttribute, but here src_doc supplies the reference
        /// lnType and ad_doc's differing lnType is mapped to it. Only LNodeType id attributes
        /// change; ad_doc's logical nodes keep their lnType. Returns ad_doc's DataTypeTemplates
        /// node list, or null when there is none or the first is empty.
        /// </summary>
        private XmlNodeList UpdateLNNodeTypeIDs(XmlDocument src_doc, XmlDocument ad_doc)
        {

            XmlNodeList srcNodes = null;
            XmlNodeList destNodes = null;
            XmlNodeList updateNodes = null;
            Dictionary<string, string> lnType = new Dictionary<string, string>();
            Dictionary<string, string> newIds = new Dictionary<string, string>();


            string xpath = "/SCL/DataTypeTemplates";
            string prefix = string.Empty;
            string inst = string.Empty;
            string lnclass = string.Empty;
            string lntype = string.Empty;
            string parentInst = string.Empty;
            string ln = "LN";
            string ln0 = "LN0";
            string lnNodeType = "LNodeType";
            string id = "id";
            string prefix_att_name = "prefix";
            string lnClass_att_name = "lnClass";
            string inst_att_name = "inst";
            string lnType_att_name = "lnType";
            string match = string.Empty;

            updateNodes = XMLHandler.GetXPathNodes(ad_doc, xpath);

            if (updateNodes == null || updateNodes.Count == 0 || updateNodes[0].ChildNodes.Count == 0)
                return null;

            xpath = "/SCL/IED/AccessPoint/Server/LDevice/*";
            srcNodes = XMLHandler.GetXPathNodes(src_doc, xpath);
            destNodes = XMLHandler.GetXPathNodes(ad_doc, xpath);



            foreach (XmlNode node in srcNodes)
            {
                prefix = string.Empty;
                inst = string.Empty;
                lnclass = string.Empty;
                lntype = string.Empty;
                parentInst = string.Empty;
                if (node.LocalName.Equals(ln, StringComparison.InvariantCultureIgnoreCase) || node.LocalName.Equals(ln0, StringComparison.InvariantCultureIgnoreCase))
                {
                    prefix = node.Attributes[prefix_att_name] != null ? node.Attributes[prefix_att_name].Value : string.Empty;
                    inst = node.Attributes[inst_att_name] != null ? node.Attributes[inst_att_name].Value : string.Empty;
                    lnclass = node.Attributes[lnClass_att_name] != null ? node.Attributes[lnClass_att_name].Value : string.Empty;
                    lntype = node.Attributes[lnType_att_name] != null ? node.Attributes[lnType_att_name].Value : string.Empty;
                    parentInst = node.ParentNode.Attributes[inst_att_name].Value;

                    match = parentInst + prefix + inst + lnclass;
                    if (!lnType.ContainsKey(match))
                    {
                        lnType.Add(match, lntype);
                    }

                }
            }

            foreach (XmlNode node in destNodes)
            {

                prefix = string.Empty;
                inst = string.Empty;
                lnclass = string.Empty;
                lntype = string.Empty;
                parentInst = string.Empty;
                if (node.LocalName.Equals(ln, StringComparison.InvariantCultureIgnoreCase) || node.LocalName.Equals(ln0, StringComparison.InvariantCultureIgnoreCase))
                {
                    prefix = node.Attributes[prefix_att_name] != null ? node.Attributes[prefix_att_name].Value : string.Empty;
                    inst = node.Attributes[inst_att_name] != null ? node.Attributes[inst_att_name].Value : string.Empty;
                    lnclass = node.Attributes[lnClass_att_name] != null ? node.Attributes[lnClass_att_name].Value : string.Empty;
                    lntype = node.Attributes[lnType_att_name] != null ? node.Attributes[lnType_att_name].Value : string.Empty;
                    parentInst = node.ParentNode.Attributes[inst_att_name].Value;

                    match = parentInst + prefix + inst + lnclass;
                    // Example: for one key, lnType 'A' in src_doc and 'B' in ad_doc records 'B' to
                    // 'A', so the LNodeType with id 'B' is renamed 'A'.
                    if (lnType.ContainsKey(match))
                    {
                        if (!lntype.Equals(lnType[match], StringComparison.InvariantCulture))
                        {
                            if (!newIds.ContainsKey(lntype))
                            {
                                newIds.Add(lntype, lnType[match]);
                            }
                        }
                    }
                }
            }

            if (newIds.Count > 0)
            {
                // Only direct children of the first DataTypeTemplates element are scanned; an
                // LNodeType without an id attribute throws.
                foreach (XmlNode node in updateNodes[0].ChildNodes)
                {
                    if (node.LocalName.Equals(lnNodeType, StringComparison.InvariantCultureIgnoreCase))
                    {
                        lntype = node.Attributes[id].Value;
                        if (newIds.ContainsKey(lntype))
                        {
                            node.Attributes[id].Value = newIds[lntype];
                        }


                    }
                }
            }
            return updateNodes;
        }

        /// <summary>
        /// Serialises wrkShtInfo into the WorkSheetInfo attribute of LOGIC, creating LOGIC as the
        /// root Private's last child when needed. Each pair is written as key, '%#$', value, and
        /// pairs are joined by '$#%', so {WS1: 1, WS2: 2} gives 'WS1%#$1$#%WS2%#$2'.
        /// </summary>
        private void UpdateWorkSheetInfo(ref XmlDocument xDoc, Dictionary<string, int> wrkShtInfo)
        {
            string xPath = "/Private[@type = 'tACT']";

            XmlNode typeTemplateNode;
            XmlElement childNode;

            string wrkShtTag = "WorkSheetInfo";
            string delimiter = "$#%";
            string delimiter2 = "%#$";

            string wrkShtInfo_str = string.Empty;

            foreach (KeyValuePair<string, int> wrkShtVar in wrkShtInfo)
            {
                wrkShtInfo_str += delimiter + wrkShtVar.Key + delimiter2 + wrkShtVar.Value;
            }

            // Cuts the '$#%' written before the first pair. An empty wrkShtInfo leaves an empty
            // string and Substring throws, so at least one entry is required.
            wrkShtInfo_str = wrkShtInfo_str.Substring(delimiter.Length, wrkShtInfo_str.Length - delimiter.Length);

            // Without a namespace manager, this XPath matches only a root Private element in no
            // namespace with type 'tACT'. If there is none, SelectSingleNode returns null and the
            // call throws.
            if (xDoc.SelectSingleNode(xPath).HasChildNodes)
            {
                typeTemplateNode = xDoc.SelectSingleNode(xPath).LastChild;
                // A new LOGIC takes the prefix and namespace of Private's first child; when
                // Private has no children, it takes Private's own prefix and namespace instead.
                if (string.Compare(typeTemplateNode.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    XmlElement logicNode = xDoc.CreateElement(typeTemplateNode.ParentNode.FirstChild.Prefix, "LOGIC", typeTemplateNode.ParentNode.FirstChild.NamespaceURI);
                    typeTemplateNode.ParentNode.AppendChild(logicNode);
                    typeTemplateNode = logicNode;
                }
            }
            else
            {
                typeTemplateNode = xDoc.SelectSingleNode(xPath);
                XmlElement logicNode = xDoc.CreateElement(typeTemplateNode.Prefix, "LOGIC", typeTemplateNode.NamespaceURI);
                typeTemplateNode.AppendChild(logicNode);
                typeTemplateNode = logicNode; ;
            }

            childNode = (XmlElement)typeTemplateNode;

            // SetAttribute replaces any earlier WorkSheetInfo value.
            childNode.SetAttribute(wrkShtTag, wrkShtInfo_str);
        }

        /// <summary>
        /// Appends a CALL named name to LOGIC, the last child of the root tACT Private; if the last
        /// child is something else, a new LOGIC is appended. The root needs at least one child, or
        /// LastChild is null and the call throws. WorkSheetInfo, Visibility, ExecOrder and
        /// UserDefinedName are set only when the name has an entry, while IsGlue is always 'True'
        /// or 'False'.
        /// </summary>
        private bool CreateCALLElement(ref XmlDocument xDoc, string name, Dictionary<string, string> functionWrkShtInfo, Dictionary<string, int> functionVisInfo, Dictionary<string, int> functionExecOrderInfo, List<string> glueLogicFunctions, Dictionary<string, string> functionUserDefinedNameInfo)
        {
            string xPath = "/Private[@type = 'tACT']";

            XmlNode typeTemplateNode;
            XmlElement childNode;

            string wrkShtTag = "WorkSheetInfo";
            string visibilityTag = "Visibility";
            string execOrderTag = "ExecOrder";
            string isGlueTag = "IsGlue";
            string userDefinedNameTag = "UserDefinedName";

            typeTemplateNode = xDoc.SelectSingleNode(xPath).LastChild;
            if (string.Compare(typeTemplateNode.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                XmlElement logicNode = xDoc.CreateElement(typeTemplateNode.ParentNode.FirstChild.Prefix, "LOGIC", typeTemplateNode.ParentNode.FirstChild.NamespaceURI);
                typeTemplateNode.ParentNode.AppendChild(logicNode);
                typeTemplateNode = logicNode;
            }
            childNode = xDoc.CreateElement(typeTemplateNode.Prefix, "CALL", typeTemplateNode.NamespaceURI);
            childNode.SetAttribute("Name", name);

            if (functionWrkShtInfo.ContainsKey(name))
            {
                childNode.SetAttribute(wrkShtTag, functionWrkShtInfo[name]);
            }
            if (functionVisInfo.ContainsKey(name))
            {
                childNode.SetAttribute(visibilityTag, functionVisInfo[name].ToString());
            }
            if (functionExecOrderInfo.ContainsKey(name))
            {
                childNode.SetAttribute(execOrderTag, functionExecOrderInfo[name].ToString());
            }

            //Check if the function is part of GLUE logic or not
            if (glueLogicFunctions.Contains(name))
            {
                childNode.SetAttribute(isGlueTag, Boolean.TrueString);
            }
            else
            {                 
                childNode.SetAttribute(isGlueTag, Boolean.FalseString);
            }

            if (functionUserDefinedNameInfo.ContainsKey(name))
            {
                childNode.SetAttribute(userDefinedNameTag, functionUserDefinedNameInfo[name]);
            }
            typeTemplateNode.AppendChild(childNode);
            return true;
        }

        /// <summary>
        /// Appends an OP with source s and target t to LOGIC, found or created as in
        /// CreateCALLElement. These are the attributes GetSourceMappings reads: s for Direction.OUT
        /// and t for Direction.IN. Returns true on every path.
        /// </summary>
        private bool CreateOPElement(ref XmlDocument xDoc, string s, string t)
        {
            string xPath = "/Private[@type = 'tACT']";

            XmlNode typeTemplateNode = xDoc.SelectSingleNode(xPath).LastChild;
            if (string.Compare(typeTemplateNode.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                XmlElement logicNode = xDoc.CreateElement(typeTemplateNode.ParentNode.FirstChild.Prefix, "LOGIC", typeTemplateNode.ParentNode.FirstChild.NamespaceURI);
                typeTemplateNode.ParentNode.AppendChild(logicNode);
                typeTemplateNode = logicNode;
            }
            XmlElement childNode;
            childNode = xDoc.CreateElement(typeTemplateNode.Prefix, "OP", typeTemplateNode.NamespaceURI);
            childNode.SetAttribute("s", s);
            childNode.SetAttribute("t", t);
            typeTemplateNode.AppendChild(childNode);
            return true;
        }



        /// <summary>
        /// Replaces every child of the first tACT Private under /SCL/IED in targetDocument with
        /// copies of the children of the first tACT Private anywhere in sourceDocument. The target
        /// Private keeps its own attributes.
        /// </summary>
        private void AttachTACTToDeviceFile(ref XmlDocument targetDocument, XmlDocument sourceDocument)
        {
            XmlNode targetNode, sourceNode, tempNode;
            XmlAttribute attr;
            List<XmlNode> ListRemoveNodes = new List<XmlNode>();
            List<XmlNode> ListAddNodes = new List<XmlNode>();

            //Attach the TACT from CON|PACK Import folder to the relay files
            string targetxpath = "/SCL/IED/Private[@type = 'tACT']";
            targetNode = (XMLHandler.GetXPathNodes(targetDocument, targetxpath))[0];

            string sourcexpath = "//Private[@type = 'tACT']";
            sourceNode = (XMLHandler.GetXPathNodes(sourceDocument, sourcexpath))[0];

            // Children are gathered into a list before removal, because removing them while
            // enumerating ChildNodes would skip nodes.
            foreach (XmlNode node in targetNode.ChildNodes)
            {
                ListRemoveNodes.Add(node);
            }
            foreach (XmlNode rn in ListRemoveNodes)
            {
                targetNode.RemoveChild(rn);
            }
            // A node owned by another XmlDocument cannot be appended directly, so each child is
            // rebuilt with targetDocument's factory methods. The copy keeps prefix, local name and
            // namespace, copies each attribute and reparses its content from InnerXml. Source
            // order is kept.
            foreach (XmlNode node in sourceNode.ChildNodes)
            {
                tempNode = targetDocument.CreateElement(node.Prefix, node.LocalName, node.NamespaceURI);
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    attr = targetDocument.CreateAttribute(attribute.Prefix, attribute.LocalName, attribute.NamespaceURI);
                    attr.Value = attribute.Value;

                    tempNode.Attributes.Append(attr);
                }
                tempNode.InnerXml = node.InnerXml;
                ListAddNodes.Add(tempNode);
                targetNode.AppendChild(tempNode);
            }
        }
    }
}
