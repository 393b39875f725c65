using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Xml.XPath;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;

using Connection   = DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using CDS          = DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using ConPackUtils = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities;


namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    public partial class CDSTypeDataDispatcher : IPCMCDSTypeData
    {
        /// <summary>
        /// Clones fnBlock into an extra binary-output monitoring block and adds it to funcBlocks,
        /// returning true on success and false after logging any exception.
        /// </summary>
        [Obsolete]
        private bool AddBIOMenuItem(FunctionBlockType fnBlock, bool isXBGGIO110, ref Hashtable funcBlocks, System.Resources.ResourceManager resManager)
        {
            string _structurePath = string.Empty;
            // Any exception below is caught, logged with the Error category and turned into a
            // false return. Examples are a type name too short or without a dot, a creation rule
            // that is not a CreationRule, or a key already in funcBlocks. The Add into funcBlocks
            // is the last step, so a failure before it adds nothing.
            try
            {
                //Add extra buttons to outputs also with function block OID
                string funcOID = fnBlock.TypeObjectId.ToString().Substring(0, fnBlock.TypeObjectId.ToString().Length - 1) + "b";
                // funcOID is the ID text with its last character replaced by 'b'. For example, an
                // ID text ending in "f" yields the same text ending in "b", which StoreGuid
                // receives as its third argument.
                Guid objOid = Guid.Empty;
                if (isXBGGIO110)
                {
                    // For the XBGGIO110 case the key uses the second dot-separated segment of
                    // InternalTypeName, e.g. "A.B.C" gives "ExtraBOutputFunction". A name without
                    // a dot throws IndexOutOfRangeException.
                    objOid = StoreGuid("Extra" + fnBlock.InternalTypeName.Split('.')[1] + "OutputFunction", true, funcOID);
                }
                else
                {
                    // Otherwise the last three characters are used, e.g. "XYZ123" gives
                    // "ExtraX123OutputFunction". A name shorter than three characters throws
                    // ArgumentOutOfRangeException.
                    objOid = StoreGuid("ExtraX" + fnBlock.InternalTypeName.Substring(fnBlock.InternalTypeName.Length - 3) + "OutputFunction", true, funcOID);
                }
                // The path starts with the literal "STD_Monitoring" followed by two localized
                // segments. ResourceManager.GetString returns null for an unknown key, and
                // concatenation treats that null as empty.
                _structurePath = "STD_Monitoring\\" + resManager.GetString("STD_I/O_status") + "\\" + resManager.GetString("STD_Binary_output_values");
                _structurePath = GetNumberedStructurePath(_structurePath, fnBlock.Name);
                // The clone keeps fnBlock's name, description, limits, type, version, logic type,
                // visibility and internal type name. Its OID, category (the localized
                // binary-output text) and structure path change, and the last flag is passed as
                // false.
                FunctionBlockType extraOutputReplacement = new FunctionBlockType(objOid, fnBlock.Name, fnBlock.Description, this,
                resManager.GetString("STD_Binary_output_values"), fnBlock.MaxNumberOfInstances, fnBlock.Type, fnBlock.Version, fnBlock.IsSystemFunction,
                fnBlock.LogicType, _structurePath, fnBlock.Visibility, fnBlock.InternalTypeName, false);
                IFBCreationRule creRule;
                IFBCreationRule[] creRules = fnBlock.GetCreationRules();
                // The rule objects from fnBlock are handed to the clone's AddCreationRule one by
                // one. The cast throws for any rule that is not a CreationRule.
                for (var cre = 0; cre < creRules.Length; cre++)
                {
                    creRule = creRules[cre];
                    extraOutputReplacement.AddCreationRule((CreationRule)creRule);
                }
                // Hashtable.Add throws when the clone's OID text is already a key, so the method
                // then returns false.
                funcBlocks.Add(extraOutputReplacement.TypeObjectId.ToString(), extraOutputReplacement);


            }
            catch (Exception e)
            {
                new PCMToolMessage("Creating menu item for extra BIO outputs failed." + e.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Follows the same steps and failure handling as the FunctionBlockType overload, for
        /// FunctionBlockType_v2 blocks.
        /// </summary>
        [Obsolete]
        private bool AddBIOMenuItem(FunctionBlockType_v2 fnBlock_v2, bool isXBGGIO110, ref Hashtable funcBlocks, System.Resources.ResourceManager resManager)
        {
            string _structurePath = string.Empty;
            try
            {
                //Add extra buttons to outputs also with function block OID
                string funcOID = fnBlock_v2.TypeObjectId.ToString().Substring(0, fnBlock_v2.TypeObjectId.ToString().Length - 1) + "b";
                Guid objOid = Guid.Empty;
                if (isXBGGIO110)
                {
                    objOid = StoreGuid("Extra" + fnBlock_v2.InternalTypeName.Split('.')[1] + "OutputFunction", true, funcOID);
                }
                else
                {
                    objOid = StoreGuid("ExtraX" + fnBlock_v2.InternalTypeName.Substring(fnBlock_v2.InternalTypeName.Length - 3) + "OutputFunction", true, funcOID);
                }
                _structurePath = "STD_Monitoring\\" + resManager.GetString("STD_I/O_status") + "\\" + resManager.GetString("STD_Binary_output_values");
                _structurePath = GetNumberedStructurePath(_structurePath, fnBlock_v2.Name);
                // Besides the properties the other overload copies, the clone also takes over
                // ANSIName and IECName from fnBlock_v2.
                FunctionBlockType_v2 extraOutputReplacement = 
                    new FunctionBlockType_v2(objOid, fnBlock_v2.Name, fnBlock_v2.Description, this,
                            resManager.GetString("STD_Binary_output_values"), fnBlock_v2.MaxNumberOfInstances, fnBlock_v2.Type, fnBlock_v2.Version, 
                            fnBlock_v2.IsSystemFunction, fnBlock_v2.LogicType, _structurePath, 
                            fnBlock_v2.Visibility, fnBlock_v2.InternalTypeName, false, 
                            fnBlock_v2.ANSIName, fnBlock_v2.IECName);
                IFBCreationRule creRule;
                IFBCreationRule[] creRules = fnBlock_v2.GetCreationRules();
                for (var cre = 0; cre < creRules.Length; cre++)
                {
                    creRule = creRules[cre];
                    extraOutputReplacement.AddCreationRule((CreationRule)creRule);
                }
                funcBlocks.Add(extraOutputReplacement.TypeObjectId.ToString(), extraOutputReplacement);


            }
            catch (Exception e)
            {
                new PCMToolMessage("Creating menu item for extra BIO outputs failed." + e.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                return false;
            }
            return true;
        }



        /// <summary>
        /// Returns an XmlNamespaceManager over xDoc's name table holding the namespaces in scope on
        /// the root element, or null when xDoc or its root is null. XPath cannot address a default
        /// namespace without a prefix, so the default namespace is registered under the prefix
        /// "local". The "local:DOI" queries in AddProtocolFunctions depend on that prefix.
        /// </summary>
        private XmlNamespaceManager GetNameSpaceMngr(XmlDocument xDoc)
        {
            string _defXmlns = "local";
            string _defXmlnsPrefix = string.Empty;
            string _defNamespace = string.Empty;
            string _namespaceName = string.Empty;
            XmlNamespaceManager uri = null;
            if (xDoc != null && xDoc.DocumentElement != null)
            {
                XPathNavigator nav = xDoc.DocumentElement.CreateNavigator();
                uri = new XmlNamespaceManager(xDoc.NameTable);

                // Without a scope argument, MoveToFirstNamespace visits all namespaces in scope,
                // including the built-in xml one. With none at all, the manager is returned empty.
                if (nav.MoveToFirstNamespace())
                {
                    do
                    {
                        // Prefixes beginning with "xml" are skipped, which keeps out the reserved
                        // xml prefix that XmlNamespaceManager already knows.
                        if (!nav.Name.StartsWith("xml"))
                        {
                            // An empty name marks the default namespace, e.g. xmlns="urn:x" on the
                            // root is added as prefix "local" for "urn:x".
                            if (nav.Name == "")
                            {
                                _namespaceName = _defXmlns;
                                _defXmlnsPrefix = _defXmlns;
                                _defXmlnsPrefix += ":";
                                _defNamespace = nav.Value;
                            }
                            else
                                _namespaceName = nav.Name;
                            uri.AddNamespace(_namespaceName, nav.Value);
                        }
                    } while (nav.MoveToNextNamespace());
                }
            }
            return uri;
        }


        /// <summary>
        /// For each group of mappings, builds a visible function block and a hidden "CMT_" copy,
        /// each with one output signal per mapping, and adds them to funcBlocks. counter grows by
        /// one for each block stored. gdeSignals is only read. The method returns true whenever it
        /// finishes, and uncaught exceptions propagate to the caller.
        /// </summary>
        private bool AddProtocolFunctions(ref Hashtable funcBlocks, Hashtable lnHash, ref int counter,
            List<string> defaultMappings, System.Resources.ResourceManager resManager, ref List<string> gdeSignals)
        {

            // Maps a logical-node key, the first two segments of a mapping, to all mappings
            // sharing it, in their input order.
            Dictionary<string, List<string>> pSignalDictionary = new Dictionary<string,List<string>>();
            string structurePathText = string.Empty;
            List<string> funcBlockNames = new List<string>();
            string funcBlockNameStr = string.Empty;

            // tempNodes is a detached element created from xDoc and is the node argument of every
            // StoreGuid call below.
            XmlNode tempNodes = xDoc.CreateElement("temp");
            XmlNode node = null;
            string[] tempSignalStr;
            char c = '.';
            string xPathStr = string.Empty;
            string doSubPath = string.Empty;
            string doSubPath2 = string.Empty;
            string doSubPath3 = string.Empty;
            string lnTempStr = string.Empty;
            string lnTempStrFirst5 = string.Empty;
            string add2childStr = string.Empty;
            // counterFirst is declared outside the signal loop, so its value carries over from one
            // signal to the next.
            int counterFirst = -1, counterInt2 = -1;
            string structurePathFolder = string.Empty;
            string structurePathFolder2 = string.Empty;
            foreach (string signalStr in defaultMappings)
            {
                lnTempStrFirst5 = string.Empty;
                string[] testTest = signalStr.Split(c);
                // For example, "LD0.PTOC1.Op.general" gives the key "LD0.PTOC1". A mapping with
                // fewer than two segments makes string.Join throw ArgumentOutOfRangeException,
                // which is not caught here.
                lnTempStrFirst5 = string.Join(".", testTest, 0, 2);
                if (pSignalDictionary.ContainsKey(lnTempStrFirst5))
                    pSignalDictionary[lnTempStrFirst5].Add(signalStr);
                else
                {
                    pSignalDictionary.Add(lnTempStrFirst5, new List<string>());
                    pSignalDictionary[lnTempStrFirst5].Add(signalStr);
                }
            }

            XmlNode testingNode = null;
            // The first value of lnHash serves only to reach its owner document for the namespace
            // manager. Hashtable order is unspecified, so the manager matches every node only when
            // all nodes share one document. An empty lnHash leaves testingNode null, and the next
            // line throws NullReferenceException.
            foreach (var item in lnHash.Values)
            {
                testingNode = item as XmlNode;
                break;
            }

            XmlNamespaceManager _nmspcMngr = GetNameSpaceMngr(testingNode.OwnerDocument);
            foreach (string lnStr in pSignalDictionary.Keys)
            {
                // When the key is not found, node is null for this group.
                node = null;
                // Groups with no entry in lnHash still get blocks. They keep the fallback
                // category, an empty description, and their raw mapping strings as signal names
                // and descriptions.
                if(lnHash[lnStr] != null)
                    node = (XmlNode)lnHash[lnStr];

                // These instance fields are reset for every group because the previous group
                // overwrote them and the constructors below read them.
                _logicType = LogicType.Other;
                _pcmDataVisibility = PCMDataVisibility.SimpleFunctionConnection;
                _isSystemFunc = true;
                structurePathText = "CMT specific";
                _fnBlockName = lnStr + " ";
                _fnBlockCategory = "CMT specific functions";
                string lnType_test = "";
                if (node != null)
                {
                    // The category comes from the parent element's desc attribute, else its inst
                    // attribute. Each text is tried as a resource key, then as a lowercased key,
                    // then used as written. With desc "Ctrl" and only a "ctrl" resource, the
                    // "ctrl" resource wins. A parent carrying neither attribute throws
                    // NullReferenceException here.
                    if (node.ParentNode.Attributes["desc"] != null)
                    {
                        if (!string.IsNullOrEmpty(resManager.GetString(node.ParentNode.Attributes["desc"].Value)))
                        { _fnBlockCategory = resManager.GetString(node.ParentNode.Attributes["desc"].Value); }
                        else if (!string.IsNullOrEmpty(resManager.GetString(node.ParentNode.Attributes["desc"].Value.ToLowerInvariant())))
                        { _fnBlockCategory = resManager.GetString(node.ParentNode.Attributes["desc"].Value.ToLowerInvariant()); }
                        else
                        {
                            _fnBlockCategory = node.ParentNode.Attributes["desc"].Value;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(resManager.GetString(node.ParentNode.Attributes["inst"].Value)))
                        { _fnBlockCategory = resManager.GetString(node.ParentNode.Attributes["inst"].Value); }
                        else if (!string.IsNullOrEmpty(resManager.GetString(node.ParentNode.Attributes["inst"].Value.ToLowerInvariant())))
                        { _fnBlockCategory = resManager.GetString(node.ParentNode.Attributes["inst"].Value.ToLowerInvariant()); }
                        else
                        {
                            _fnBlockCategory = node.ParentNode.Attributes["inst"].Value;
                        }
                    }
                }
                _fnBlockDescription = string.Empty;
                if (node != null)
                {
                    try
                    {
                        // Without an lnType attribute the indexer returns null, and the swallowed
                        // exception leaves lnType_test empty, which later turns off the
                        // data-attribute suffix on signal descriptions.
                        if (!string.IsNullOrEmpty(node.Attributes["lnType"].Value))
                            lnType_test = node.Attributes["lnType"].Value;
                    }
                    catch { }
                    // A missing desc attribute on the node leaves the description empty.
                    if (node.Attributes["desc"] != null)
                    {
                        if (!string.IsNullOrEmpty(resManager.GetString(node.Attributes["desc"].Value)))
                        { _fnBlockDescription = resManager.GetString(node.Attributes["desc"].Value); }
                        else if (!string.IsNullOrEmpty(resManager.GetString(node.Attributes["desc"].Value.ToLowerInvariant())))
                        { _fnBlockDescription = resManager.GetString(node.Attributes["desc"].Value.ToLowerInvariant()); }
                        else
                        {
                            _fnBlockDescription = node.Attributes["desc"].Value;
                        }
                    }
                }

                // lnTempStr starts as the group key and serves as internal type name and
                // GetFbInstNo input. It is overwritten inside the signal loop, so code after that
                // loop cannot rely on it.
                lnTempStr = lnStr;
                // The visible block's OID is keyed on the name with its trailing space, e.g.
                // "LD0.PTOC1 ". The copy's OID uses "CMT_LD0.PTOC1 ".
                _funcOID = StoreGuid(tempNodes, _fnBlockName, true);
                _maxNoInstances = 1;               
                _fbVersion = "A";
                // The version is taken from a block already in funcBlocks whose internal type name
                // equals the group key ignoring case, else "A". When several match, Hashtable
                // order decides which one wins.
                foreach (IFunctionBlockType fbType in funcBlocks.Values)
                {
                    if (string.Compare(fbType.InternalTypeName, lnTempStr, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        _fbVersion = fbType.Version;
                        break;
                    }
                }

                FunctionBlockType fnBlock = null;
                FunctionBlockType fnBlock2 = null;

                FunctionBlockType_v2 fnBlock_v2 = null;
                FunctionBlockType_v2 fnBlock_v2B = null;

                string ANSIName = "";
                // IECName holds the block name including its trailing space, while ANSIName stays
                // empty.
                string IECName = _fnBlockName;

                // Both flavors differ only in OID and name between the visible block and its copy.
                // counter is passed as the Type argument, so both get its value before the
                // increments further down.
                if (_IFunctionBlockType_v2)
                {
                    fnBlock_v2 = new FunctionBlockType_v2(_funcOID, _fnBlockName, _fnBlockDescription, this,
                          _fnBlockCategory, _maxNoInstances, counter, _fbVersion, _isSystemFunc,
                          _logicType, structurePathText, _pcmDataVisibility, lnTempStr, false, ANSIName, IECName);
                    fnBlock_v2B = new FunctionBlockType_v2(StoreGuid(tempNodes, "CMT_" + _fnBlockName, true), "CMT_" + _fnBlockName, _fnBlockDescription, this,
                            _fnBlockCategory, _maxNoInstances, counter, _fbVersion, _isSystemFunc,
                            _logicType, structurePathText, _pcmDataVisibility, lnTempStr, false, ANSIName, IECName);
                }
                else
                {
                    fnBlock = new FunctionBlockType(_funcOID, _fnBlockName, _fnBlockDescription, this,
                         _fnBlockCategory, _maxNoInstances, counter, _fbVersion, _isSystemFunc,
                         _logicType, structurePathText, _pcmDataVisibility, lnTempStr, false);
                    fnBlock2 = new FunctionBlockType(StoreGuid(tempNodes, "CMT_" + _fnBlockName, true), "CMT_" + _fnBlockName, _fnBlockDescription, this,
                            _fnBlockCategory, _maxNoInstances, counter, _fbVersion, _isSystemFunc,
                            _logicType, structurePathText, _pcmDataVisibility, lnTempStr, false);
                }
                

                _timeDriven = false;
                _cycleTime = 3;
                // The cycle time is 3, or 2.5 when IsACTAvailable reports true for iedNso.
                if( ConPackUtils.IsACTAvailable(iedNso))
                {
                    _cycleTime = 2.5;
                }
                List<int> ExecutionOrders = new List<int>();
                    // _maxNoInstances was set to 1 above, so only the else branch runs, giving a
                    // single execution order from GetFbInstNo for the group key.
                    if (_maxNoInstances > 1)
                    {
                        for (int v = 0; v < _maxNoInstances; v++)
                        {
                            ExecutionOrders.Add(v);
                        }

                    }
                    else if (_maxNoInstances > 0)
                    {
                        ExecutionOrders.Add(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetFbInstNo(lnTempStr));
                    }
                // _executionOrders is kept as text and converted to 2 for AddPidFNInstance.
                _executionOrders = "2";
                CreationRule creationRule = new CreationRule(_cycleTime, _timeDriven, _maxNoInstances);
                creationRule.AddPidFNInstance(ExecutionOrders, Convert.ToInt32(_executionOrders), false);
                // One CreationRule object is given to both the visible block and its copy.
                if (_IFunctionBlockType_v2)
                {
                    fnBlock_v2.AddCreationRule(creationRule);
                    fnBlock_v2B.AddCreationRule(creationRule);
                }
                else
                {
                    fnBlock.AddCreationRule(creationRule);
                    fnBlock2.AddCreationRule(creationRule);
                }              

                // signalTypeCounter restarts per group, so a signal's display order is its 1-based
                // position within the group.
                signalTypeCounter = 0;
                List<XmlNode> tempSignalNodes = new List<XmlNode>();
                foreach (string signalStr in pSignalDictionary[lnStr])
                {
                    funcBlockNameStr = string.Empty;
                    // Name and description stay the raw mapping string unless a description is
                    // found below.
                    _description = signalStr;
                    funcBlockNameStr = signalStr;
                    _name = signalStr;

                    if (node != null)
                    {
                        doSubPath = string.Empty;
                        doSubPath2 = string.Empty;
                        add2childStr = string.Empty;
                        tempSignalStr = signalStr.Split(c);
                        xPathStr = "/";
                        // With three or more segments, the query selects a DOI child whose name
                        // equals the third segment. The default namespace is reached through the
                        // "local" prefix. With two segments xPathStr stays "/", which selects the
                        // document node; its Attributes is null, so no description is found.
                        if (tempSignalStr.Length > 2)
                        {
                            try
                            {
                                // Counts the trailing digits of the second segment. For "PTOC1",
                                // suffix "1" parses, "C1" fails at v = 4, and counterFirst = 5 - 4
                                // = 1.
                                for (int v = tempSignalStr[1].Length; v > 0; v--)
                                {
                                    if (!int.TryParse(tempSignalStr[1].Substring(v - 1), out counterInt2))
                                    {
                                        counterFirst = tempSignalStr[1].Length - v;
                                        break;
                                    }
                                }
                            }
                            catch { }
                            // For "LLN0", 4 - 1 - 4 = -1 selects this branch. For "PTOC1", 5 - 1 -
                            // 4 = 0 gives doSubPath "1", doSubPath2 "PTOC" and doSubPath3 "".
                            // Every branch sets the same XPath.
                            if (tempSignalStr[1].Length - counterFirst - 4 < 0)
                            {
                                doSubPath2 = "LLN0";
                                xPathStr = "child::local:DOI[@name = '" + tempSignalStr[2] + "']";
                            }
                            else
                            {
                                doSubPath = tempSignalStr[1].Substring(tempSignalStr[1].Length - counterFirst);
                                doSubPath2 = tempSignalStr[1].Substring(tempSignalStr[1].Length - counterFirst - 4, 4);
                                doSubPath3 = tempSignalStr[1].Substring(0, tempSignalStr[1].Length - counterFirst - 4);
                                if (string.IsNullOrEmpty(doSubPath3))
                                {
                                    xPathStr = "child::local:DOI[@name = '" + tempSignalStr[2] + "']";
                                }
                                else
                                {
                                    xPathStr = "child::local:DOI[@name = '" + tempSignalStr[2] + "']";
                                }
                            }                            
                        }

                        string descriptionStr = string.Empty, doPath = string.Empty;
                        // When the document declares no default namespace, the manager has no
                        // "local" prefix, and this query throws instead of returning null.
                        XmlNode tempNode = node.SelectSingleNode(xPathStr, _nmspcMngr);
                        if (tempNode != null && tempNode.Attributes != null)
                        {
                            if (tempNode.Attributes["desc"] != null)
                            {
                                descriptionStr = tempNode.Attributes["desc"].Value;
                            }
                        }

                        // This uses the same three-step lookup as the category. A found
                        // description replaces the raw mapping text and also sets the name through
                        // GetShortSignalNameFromDescription.
                        if (!string.IsNullOrEmpty(resManager.GetString(descriptionStr)))
                        {
                            _description = resManager.GetString(descriptionStr);
                            _name = GetShortSignalNameFromDescription(_description);
                        }
                        else if (!string.IsNullOrEmpty(resManager.GetString(descriptionStr.ToLowerInvariant())))
                        {
                            _description = resManager.GetString(descriptionStr.ToLowerInvariant());
                            _name = GetShortSignalNameFromDescription(_description);
                        }
                        else if (!string.IsNullOrEmpty(descriptionStr))
                        {
                            _description = descriptionStr;
                            _name = GetShortSignalNameFromDescription(_description);
                        }

                        try //temp adding of LN type into signals
                        {
                            // This runs only with an lnType attribute and a fourth segment, as in
                            // "LD0.PTOC1.Op.general". The data attribute's description from
                            // DataTypeTemplates is appended after a space, localized when
                            // possible. Any exception is swallowed, leaving description and name
                            // as they were.
                            if (!String.IsNullOrEmpty(lnType_test) && tempSignalStr.Length > 3)
                            {
                                lnTempStr = ConPackUtils.DataTypeTemplates.GetDescriptionFromDAForCMTSignal(signalStr, iedNso);
                                if (!String.IsNullOrEmpty(lnTempStr))
                                {
                                    if (!string.IsNullOrEmpty(resManager.GetString(lnTempStr)))
                                    {
                                        _description = _description + " " + resManager.GetString(lnTempStr);
                                        _name = GetShortSignalNameFromDescription(_description);
                                    }
                                    else if (!string.IsNullOrEmpty(resManager.GetString(lnTempStr.ToLowerInvariant())))
                                    {
                                        _description = _description + " " + resManager.GetString(lnTempStr.ToLowerInvariant());
                                        _name = GetShortSignalNameFromDescription(_description);
                                    }
                                    else if (!string.IsNullOrEmpty(lnTempStr))
                                    {
                                        _description = _description + " " + lnTempStr;
                                        _name = GetShortSignalNameFromDescription(_description);
                                    }
                                }
                            }
                        }
                        catch { }

                        
                    }
                    // Every protocol signal is an output with these fixed settings. Only name,
                    // description, display order and visibility vary per signal.
                    _dataType = 1;
                    signalTypeCounter++;
                    _displayOrder = signalTypeCounter;
                    _formatCaption = "CMT signal";
                    _unitType = 1;
                    _visibility = 1;
                    _type = 1;
                    _defaultValue = "1";
                    _isConnectionMandatory = false;
                    _allowedDataTypes = new Int32[] { 1 };
                    _signalQuantity = Quantity.Value;
                    _signalPcmDataVisibility = PCMDataVisibility.SimpleFunctionConnection;

                    /*Added 2016: Hide gde signals from UI*/
                    if (gdeSignals.Contains(funcBlockNameStr))
                        _signalPcmDataVisibility |= PCMDataVisibility.HiddenFromUI;
                    // Order matters here. Membership in extraProtocolSignalslist replaces the
                    // whole visibility with NonSpecific, dropping a HiddenFromUI flag set just
                    // above.
                    if (extraProtocolSignalslist.Count > 0 && extraProtocolSignalslist.Contains(funcBlockNameStr))
                        _signalPcmDataVisibility = PCMDataVisibility.NonSpecific;

                    _signalDirection = Direction.Output;
                    // The signal OID key is internal type name + mapping + "--" + direction text,
                    // and the copy's key adds "_CMT". StoreGuid gets false as its last argument
                    // here and true for block OIDs.
                    if (_IFunctionBlockType_v2)
                    {
                        _signalObjOid = StoreGuid(tempNodes, fnBlock_v2.InternalTypeName + funcBlockNameStr + "--" + _signalDirection.ToString(), false);
                    }
                    else
                    {
                        _signalObjOid = StoreGuid(tempNodes, fnBlock.InternalTypeName + funcBlockNameStr + "--" + _signalDirection.ToString(), false);
                    }

                    // Signal_v3 is built only when both flags are set. It also takes _udnNameRef
                    // and _gridVisibility, which are not set in this method.
                    if(_IFunctionBlockType_v2)
                    {
                        if(_ISignalType_v3)
                        {
                            Signal_v3 signal = new Signal_v3(_signalObjOid, _name, _description, _dataType, _displayOrder, _formatCaption,
                                        _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes,
                                        _signalDirection, _signalQuantity, _signalPcmDataVisibility, funcBlockNameStr, false, _udnNameRef, _gridVisibility);

                            Signal_v3 signal2 = new Signal_v3(StoreGuid(tempNodes, fnBlock_v2.InternalTypeName + funcBlockNameStr + "--" + _signalDirection.ToString() + "_CMT", false),
                                    _name + "_CMT", _description, _dataType, _displayOrder,
                                    _formatCaption, _type, _unitType, _visibility, this, _defaultValue,
                                    _isConnectionMandatory, _allowedDataTypes, _signalDirection, _signalQuantity,
                                    _signalPcmDataVisibility, funcBlockNameStr, false, _udnNameRef, _gridVisibility);
                            fnBlock_v2.AddSignal(signal);
                            fnBlock_v2B.AddSignal(signal2);
                        }
                        else
                        {
                            Signal signal = new Signal(_signalObjOid, _name, _description, _dataType, _displayOrder, _formatCaption,
                                        _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes,
                                        _signalDirection, _signalQuantity, _signalPcmDataVisibility, funcBlockNameStr, false);

                            Signal signal2 = new Signal(StoreGuid(tempNodes, fnBlock_v2.InternalTypeName + funcBlockNameStr + "--" + _signalDirection.ToString() + "_CMT", false),
                                    _name + "_CMT", _description, _dataType, _displayOrder,
                                    _formatCaption, _type, _unitType, _visibility, this, _defaultValue,
                                    _isConnectionMandatory, _allowedDataTypes, _signalDirection, _signalQuantity,
                                    _signalPcmDataVisibility, funcBlockNameStr, false);
                            fnBlock_v2.AddSignal(signal);
                            fnBlock_v2B.AddSignal(signal2);
                        }
                    
                    }
                    else
                    {
                        Signal signal = new Signal(_signalObjOid, _name, _description, _dataType, _displayOrder, _formatCaption,
                                        _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes,
                                        _signalDirection, _signalQuantity, _signalPcmDataVisibility, funcBlockNameStr, false);

                        Signal signal2 = new Signal(StoreGuid(tempNodes, fnBlock.InternalTypeName + funcBlockNameStr + "--" + _signalDirection.ToString() + "_CMT", false),
                                _name + "_CMT", _description, _dataType, _displayOrder,
                                _formatCaption, _type, _unitType, _visibility, this, _defaultValue,
                                _isConnectionMandatory, _allowedDataTypes, _signalDirection, _signalQuantity,
                                _signalPcmDataVisibility, funcBlockNameStr, false);
                        //adding signals:
                        fnBlock.AddSignal(signal);
                        fnBlock2.AddSignal(signal2);
                    }
                }
                // The visible block is stored only if its OID is not yet a key and its name was
                // not stored earlier in this call. funcBlockNames is local, so names from earlier
                // calls do not count.
                if(_IFunctionBlockType_v2)
                {
                    if (!funcBlocks.ContainsKey(fnBlock_v2.TypeObjectId.ToString()))
                    {
                        if (!funcBlockNames.Contains(_fnBlockName))
                        {
                            funcBlocks.Add(fnBlock_v2.TypeObjectId.ToString(), fnBlock_v2);
                            funcBlockNames.Add(_fnBlockName);
                            counter = counter + 1;
                        }
                    }
                    else
                    {
                        //A function had the same Guid. Just go on with the other signals.
                        new PCMToolMessage("Two functions had the same guid: " + fnBlock_v2.Name + ". Adding protocol signals...", DRAVEVIO.PCM.Utility.Logging.Category.Error);
                        // On an OID collision, the new signals are merged into the existing entry
                        // cast to FunctionBlockType. Each signal that fails, including through a
                        // failed cast, is logged and skipped.
                        foreach (ISignalType tempSignalType in fnBlock_v2.GetSignalTypeDescriptors(Direction.Input_output))
                        {
                            ISignalType sType = tempSignalType as ISignalType;
                            try
                            {
                                ((FunctionBlockType)funcBlocks[fnBlock_v2.TypeObjectId.ToString()]).AddSignal(sType);
                            }
                            catch (Exception e)
                            {
                                new PCMToolMessage("Adding protocol signals failed. " + e.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                            }
                        }
                    }

                    //Hidden copy function block. No need to do checks towards other function block copies
                    if (!funcBlocks.ContainsKey(fnBlock_v2B.TypeObjectId.ToString()))
                    {
                        // The copy is hidden by setting NonSpecific before it is stored. On an OID
                        // collision it is dropped without merging its signals.
                        if (!funcBlockNames.Contains("CMT_" + _fnBlockName))
                        {
                            fnBlock_v2B.Visibility = PCMDataVisibility.NonSpecific;
                            funcBlocks.Add(fnBlock_v2B.TypeObjectId.ToString(), fnBlock_v2B);
                            funcBlockNames.Add("CMT_" + _fnBlockName);
                            counter = counter + 1;
                        }
                    }
                }
                else
                {
                    if (!funcBlocks.ContainsKey(fnBlock.TypeObjectId.ToString()))
                    {
                        if (!funcBlockNames.Contains(_fnBlockName))
                        {
                            funcBlocks.Add(fnBlock.TypeObjectId.ToString(), fnBlock);
                            funcBlockNames.Add(_fnBlockName);
                            counter = counter + 1;
                        }
                    }
                    else
                    {
                        //A function had the same Guid. Just go on with the other signals.
                        new PCMToolMessage("Two functions had the same guid: " + fnBlock.Name + ". Adding protocol signals...", DRAVEVIO.PCM.Utility.Logging.Category.Error);
                        foreach (ISignalType tempSignalType in fnBlock.GetSignalTypeDescriptors(Direction.Input_output))
                        {
                            ISignalType sType = tempSignalType as ISignalType;
                            try
                            {
                                ((FunctionBlockType)funcBlocks[fnBlock.TypeObjectId.ToString()]).AddSignal(sType);
                            }
                            catch (Exception e)
                            {
                                new PCMToolMessage("Adding protocol signals failed. " + e.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                            }
                        }
                    }
                    //Hidden copy function block. No need to do checks towards other function block copies
                    if (!funcBlocks.ContainsKey(fnBlock2.TypeObjectId.ToString()))
                    {
                        if (!funcBlockNames.Contains("CMT_" + _fnBlockName))
                        {
                            fnBlock2.Visibility = PCMDataVisibility.NonSpecific;
                            funcBlocks.Add(fnBlock2.TypeObjectId.ToString(), fnBlock2);
                            funcBlockNames.Add("CMT_" + _fnBlockName);
                            counter = counter + 1;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a description of at most 50 characters unchanged. A longer one is rebuilt from
        /// its space-separated words, each added with a trailing space only while the result stays
        /// under 50 characters. A word that does not fit is skipped, but later shorter words can
        /// still be added. A null description throws inside the try and yields an empty string.
        /// </summary>
        private string GetShortSignalNameFromDescription(string _description)
        {
            string tempDesc = string.Empty;
            try
            {
                // For 12 words "abcd" (59 characters), nine words give 45 characters; a tenth
                // would reach 50, which is not under 50. The remaining words are skipped, so the
                // result is 45 characters ending in a space.
                if (_description.Length > 50)
                {
                    foreach (string tempStr in _description.Split(' '))
                    {
                        if ((tempDesc + tempStr + ' ').Length < 50)
                        {
                            tempDesc = tempDesc + tempStr + ' ';
                        }
                    }
                }
                else
                {
                    tempDesc = _description;
                }
            }
            catch { }
            return tempDesc;
        }
    }
}
