/*
 * Builds function-block type definitions with Boolean input signals for this CDS type-data
 * dispatcher. AddProtocolFunctions groups dotted mapping strings by their first two tokens. For
 * each group it resolves names and descriptions from an XML reference node and a resource manager,
 * then registers a normal block and a "CMT_"-prefixed companion block in a shared Hashtable. The
 * two CreateSystemFunctionSignal overloads turn one XML signal node into a signal on a given block
 * and set its visibility flags from protocol and GDE lists, which they also update.
 * GetFunctionCategory reads a category attribute with a fallback. All of them work through
 * instance fields such as _name, _description, signalTypeCounter and the visibility fields, which
 * every call overwrites, so these fields hold the values of the last block or signal built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using DRAVEVIO.PCM.ObjectTypes;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using System.Windows.Forms;
using System.Resources;
using XmlNode = System.Xml.XmlNode;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    /// <summary>
    /// Dispatcher class for CDS operations specific to the RIO IED
    /// </summary>
    public partial class CDSTypeDataDispatcherRIO : ProgressReportingDispatcher, IPCMCDSTypeData
    {
        #region Privates

        /// <summary>
        /// Creates the function type definitions for the pre-defined LN's from PAM
        /// </summary>
        /// <param name="funcBlocks">The dictionary in-which the type definitions are stored</param>
        /// <param name="lnHash">A hash of the reference data node of the LN's</param>
        /// <param name="counter">The index value with which the function type is stored in the dictionary</param>
        /// <param name="defaultMappings">List of predefined LN mappings</param>
        /// <param name="resManager">The resource manager for the localized strings</param>
        /// <param name="gdeSignals">A list of signal which are also included in the GDE files</param>
        /// <returns>true if the data was processed without any error; false otherwise</returns>
        private bool AddProtocolFunctions(ref Hashtable funcBlocks,
            Hashtable lnHash, ref int counter, List<string> defaultMappings, System.Resources.ResourceManager resManager, ref List<string> gdeSignals)
        {
            // Maps each group key, the first two dot-separated tokens, to the mapping strings that
            // share it; each key later becomes one block pair and each string in its list one
            // signal on both blocks.
            Dictionary<string, List<string>> lnMaps = new Dictionary<string, List<string>>();
            string keyStr = "";
            List<string> lnList = new List<string>();
            string signalDesc = "";
            // Detached element created from xDoc and passed to every StoreGuid call in this
            // method, in place of a node from the reference data.
            System.Xml.XmlNode lnNodeTemp = xDoc.CreateElement("temp");
            System.Xml.XmlNode lnNode = null;
            string[] tokensTemp = null;
            char dotToken = '.';
            string xpathFunc = "";
            string instanceLastCharStr = "";
            string lnPrefix = "";
            string lnClass = "";
            string lnType = "";
            string signalType = "";
            string dataObjDesc;
            // Will hold the count of trailing digits in the second token of a mapping string, as
            // found by the digit scan in the signal loop.
            int iLnJump = -1;
            int instanceLast = -1;
            string udnFuncKeyword = "";
            //Create the mappings for the logical nodes (LLNO, LPHD) etc
            foreach (string str in defaultMappings)
            {
                keyStr = "";
                // Example: "LD0.PTOC1.Op.general" gives the key "LD0.PTOC1". A string without a
                // dot splits into one token, so String.Join with a count of 2 throws
                // ArgumentOutOfRangeException, which nothing in this method catches.
                keyStr = String.Join(".", str.Split(dotToken), 0, 2);
                // Starts a new list for an unseen key or appends to the existing one. A duplicate
                // mapping string is kept twice and later yields two signals built from the same
                // StoreGuid key.
                if (lnMaps.ContainsKey(keyStr))
                {
                    lnMaps[keyStr].Add(str);
                }
                else
                {
                    lnMaps.Add(keyStr, new List<string>());
                    lnMaps[keyStr].Add(str);
                }
            }
            //Interate through all the LN's mapping
            foreach (string lnStr in lnMaps.Keys)
            {
                lnNode = null;
                // A Hashtable lookup of a missing key yields null, so a group without reference
                // data keeps lnNode null and falls back to the defaults set below.
                if (lnHash[lnStr] != null)
                {
                    lnNode = (XmlNode)lnHash[lnStr];
                }

                //Update the function details
                _logicType = LogicType.Generic;
                _pcmDataVisibility = PCMDataVisibility.DelivFileOnlyMandatry;
                _isSystemFunc = true;
                udnFuncKeyword = "CMT specific";
                // The block name is the group key plus a trailing space, for example "LD0.PTOC1 ".
                // The companion block uses the same text with "CMT_" in front.
                _fnBlockName = lnStr + " ";
                // Default category, kept only when there is no reference node.
                _fnBlockCategory = "CMT specific functions";
                lnType = "";
                if (lnNode != null)
                {
                    // The category comes from the LN node's parent: its desc attribute if present,
                    // otherwise its inst attribute. Each value is tried as a resource key as
                    // written, then lowercased, and is used raw if neither lookup yields text.
                    if (lnNode.ParentNode.Attributes["desc"] != null)
                    {
                        if (!string.IsNullOrEmpty(resManager.GetString(lnNode.ParentNode.Attributes["desc"].Value)))
                        {
                            _fnBlockCategory = resManager.GetString(lnNode.ParentNode.Attributes["desc"].Value);
                        }
                        else if (!string.IsNullOrEmpty(resManager.GetString(lnNode.ParentNode.Attributes["desc"].Value.ToLowerInvariant())))
                        {
                            _fnBlockCategory = resManager.GetString(lnNode.ParentNode.Attributes["desc"].Value.ToLowerInvariant());
                        }
                        else
                        {
                            _fnBlockCategory = lnNode.ParentNode.Attributes["desc"].Value;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(resManager.GetString(lnNode.ParentNode.Attributes["inst"].Value)))
                        {
                            _fnBlockCategory = resManager.GetString(lnNode.ParentNode.Attributes["inst"].Value);
                        }
                        else if (!string.IsNullOrEmpty(resManager.GetString(lnNode.ParentNode.Attributes["inst"].Value.ToLowerInvariant())))
                        {
                            _fnBlockCategory = resManager.GetString(lnNode.ParentNode.Attributes["inst"].Value.ToLowerInvariant());
                        }
                        else
                        {
                            _fnBlockCategory = lnNode.ParentNode.Attributes["inst"].Value;
                        }
                    }
                }
                // Reset for each group so that a group without reference data does not carry over
                // the previous group's description.
                _fnBlockDescription = "";

                FunctionBlockType func = null;
                FunctionBlockType func_udn = null;

                FunctionBlockType_v2 func_v2 = null;
                FunctionBlockType_v2 func_udn_v2 = null;

                string nameSpaceStr = "";
                string signalName = _fnBlockName;

                if (lnNode != null)
                {
                    // If the lnType attribute is missing, Attributes["lnType"] is null and the
                    // access throws. The catch only builds an Info PCMToolMessage, so lnType stays
                    // empty and the DO-type lookup in the signal loop is skipped.
                    try
                    {
                        if (!String.IsNullOrEmpty(lnNode.Attributes["lnType"].Value))
                            lnType = lnNode.Attributes["lnType"].Value;
                    }
                    catch (Exception ex)
                    {
                        PCMToolMessage m = new PCMToolMessage(string.Format("AddProtocolFunctions : {0}", ex.Message), Category.Info);
                    }
                    // A missing desc attribute on the LN node leaves the description empty.
                    if (lnNode.Attributes["desc"] != null)
                    {
                        if (!String.IsNullOrEmpty(resManager.GetString(lnNode.Attributes["desc"].Value)))
                        {
                            _fnBlockDescription = resManager.GetString(lnNode.Attributes["desc"].Value);
                        }
                        else if (!string.IsNullOrEmpty(resManager.GetString(lnNode.Attributes["desc"].Value.ToLowerInvariant())))
                        {
                            _fnBlockDescription = resManager.GetString(lnNode.Attributes["desc"].Value.ToLowerInvariant());
                        }
                        else
                        {
                            _fnBlockDescription = lnNode.Attributes["desc"].Value;
                        }
                    }
                }

                // The block OID comes from StoreGuid, keyed on the block name and the detached
                // temp node.
                _funcOID = StoreGuid(lnNodeTemp, _fnBlockName, true);
                // Each protocol block allows exactly one instance; the instance-number branch
                // below depends on this value.
                _maxNoInstances = 1;

                //Get the LOGICAL NODE version from PAM
                _fbVersion = "A";
                // Takes the version of the first registered block whose internal type name equals
                // the group key, ignoring case. Hashtable enumeration order is unspecified, so
                // when several blocks match, which one wins is not fixed; with no match the
                // version stays "A".
                foreach (IFunctionBlockType ft in funcBlocks.Values)
                {
                    if (string.Compare(ft.InternalTypeName, lnStr, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        _fbVersion = ft.Version;
                        break;
                    }
                }

                // Both blocks get the same settings and the same counter value as index. The v2
                // form also receives an empty namespace and a signal name equal to the block name.
                if (_IFunctionBlockType_v2)
                {
                    func_v2 = new FunctionBlockType_v2(_funcOID, _fnBlockName,
                        _fnBlockDescription, this, _fnBlockCategory,
                        _maxNoInstances, counter, _fbVersion, _isSystemFunc, _logicType,
                        udnFuncKeyword, _pcmDataVisibility, lnStr, false, nameSpaceStr, signalName);
                    // The companion differs only in its "CMT_"-prefixed name and the StoreGuid key
                    // derived from that name.
                    func_udn_v2 = new FunctionBlockType_v2(StoreGuid(lnNodeTemp, "CMT_" + _fnBlockName, true),
                        "CMT_" + _fnBlockName,
                        _fnBlockDescription, this, _fnBlockCategory,
                        _maxNoInstances, counter, _fbVersion, _isSystemFunc, _logicType,
                        udnFuncKeyword, _pcmDataVisibility, lnStr, false, nameSpaceStr, signalName);
                }
                else
                {
                    func = new FunctionBlockType(_funcOID, _fnBlockName,
                    _fnBlockDescription, this, _fnBlockCategory,
                    _maxNoInstances, counter, _fbVersion, _isSystemFunc, _logicType,
                    udnFuncKeyword, _pcmDataVisibility, lnStr, false);
                    func_udn = new FunctionBlockType(StoreGuid(lnNodeTemp, "CMT_" + _fnBlockName, true),
                        "CMT_" + _fnBlockName,
                        _fnBlockDescription, this, _fnBlockCategory,
                        _maxNoInstances, counter, _fbVersion, _isSystemFunc, _logicType,
                        udnFuncKeyword, _pcmDataVisibility, lnStr, false);
                }
                _timeDriven = false;

                //Func execution cycle
                _cycleTime = 3d;
                // The default cycle time is 3. When ACT is available, the IED version string is
                // compared with System.Version: "1.6" or "1.7.2" give 0, and "1.5.3" gives 2.5.
                // Version.Parse throws on a string without both a major and a minor part, and
                // nothing here catches that.
                if (ConPackUtilitiesRIO.IsACTAvailable(iedNso))
                {
                    if (System.Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(iedNso)) >= new System.Version(1, 6))
                    {
                        _cycleTime = 0d;
                    }
                    else
                    {
                        _cycleTime = 2.5;
                    }
                }

                //Instance Numbers
                List<int> instanceNumbers = new List<int>();
                // Because _maxNoInstances was set to 1 above, the else-if branch runs, and the
                // list holds the single instance number that GetFbInstNo derives from the group
                // key.
                if (_maxNoInstances > 1)
                {
                    for (int i = 0; i < _maxNoInstances; i++)
                    {
                        instanceNumbers.Add(i);
                    }
                }
                else if (_maxNoInstances > 0)
                {
                    instanceNumbers.Add(ConPackUtilitiesRIO.GetFbInstNo(lnStr));
                }

                //Execution order
                _executionOrders = "2";

                //Create the creation rules
                CreationRule cr = new CreationRule(_cycleTime, _timeDriven, _maxNoInstances);
                // The execution-order string parses to 2. The same CreationRule object is attached
                // to both the normal and the companion block.
                cr.AddPidFNInstance(instanceNumbers, Int32.Parse(_executionOrders), false);
                if (_IFunctionBlockType_v2)
                {
                    func_v2.AddCreationRule(cr);
                    func_udn_v2.AddCreationRule(cr);
                }
                else
                {
                    func.AddCreationRule(cr);
                    func_udn.AddCreationRule(cr);
                }


                //CMT CMD/STATUS signal definition
                signalTypeCounter = 0;

                List<XmlNode> overlappedDoNodes = new List<XmlNode>();

                //Create the function signals/data objects
                foreach (string ldInstStr in lnMaps[lnStr])
                {
                    // Name and description start as the full mapping string and are replaced only
                    // when the reference data provides a description.
                    signalDesc = "";
                    _description = ldInstStr;
                    _name = ldInstStr;

                    //Update the signal details from PAM
                    signalDesc = ldInstStr;
                    if (lnNode != null)
                    {
                        lnPrefix = "";
                        lnClass = "";
                        instanceLastCharStr = "";
                        // Example: "LD0.XPTOC12.Op.general" splits into four tokens. The second
                        // token holds the prefix, class and instance, the third the data object,
                        // and the last the attribute used for the type-level description.
                        tokensTemp = ldInstStr.Split(dotToken);
                        xpathFunc = "/";
                        // With two or fewer tokens, xpathFunc stays "/", which selects the
                        // document node. Its Attributes property is null, so the description
                        // lookup below finds nothing and the defaults remain.
                        if (tokensTemp.Length > 2)
                        {
                            //Determine the decimal location
                            try
                            {
                                // Scans suffixes of the second token from shortest to longest
                                // until one fails to parse as an integer; iLnJump is then the
                                // number of digits that did parse. Trace for "XPTOC12" (length 7):
                                // "2" parses, "12" parses, "C12" fails at i=5, so iLnJump = 7 - 5
                                // = 2.
                                for (int i = tokensTemp[1].Length; i > 0; i--)
                                {
                                    if (!Int32.TryParse(tokensTemp[1].Substring(i - 1), out instanceLast))
                                    {
                                        iLnJump = tokensTemp[1].Length - i;
                                        break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                PCMToolMessage m = new PCMToolMessage(string.Format("AddProtocolFunctions : {0}", ex.Message), Category.Info);
                            }

                            // If fewer than four characters remain before the digits, the node is
                            // treated as LLN0. Trace for "LLN0": "0" parses and "N0" fails, so
                            // iLnJump = 1, and 4 - 1 - 4 = -1 selects this branch.
                            if (tokensTemp[1].Length - iLnJump - 4 < 0)
                            {
                                lnClass = "LLN0";
                                // Because the path starts with "//", the search covers the whole
                                // document that owns lnNode, not only its subtree. The last step
                                // picks the child whose name is the third token.
                                xpathFunc = "//*[@lnClass = '" + lnClass + "']/*[@name = '" + tokensTemp[2] + "']";
                            }
                            else
                            {
                                // Trace for "XPTOC12" with iLnJump 2: instance "12", class "PTOC"
                                // (the four characters before the digits), prefix "X" (everything
                                // in front). An empty prefix selects the XPath without a prefix
                                // condition.
                                instanceLastCharStr = tokensTemp[1].Substring(tokensTemp[1].Length - iLnJump);
                                lnClass = tokensTemp[1].Substring(tokensTemp[1].Length - iLnJump - 4, 4);
                                lnPrefix = tokensTemp[1].Substring(0, tokensTemp[1].Length - iLnJump - 4);
                                if (string.IsNullOrEmpty(lnPrefix))
                                {
                                    xpathFunc = "//*[@lnClass = '" + lnClass + "' and @inst = '" + instanceLastCharStr + "']/*[@name = '" + tokensTemp[2] + "']";
                                }
                                else
                                {
                                    xpathFunc = "//*[@lnClass = '" + lnClass + "' and @inst = '" + instanceLastCharStr + "' and @prefix = '" + lnPrefix + "']/*[@name = '" + tokensTemp[2] + "']";
                                }
                            }
                        }

                        //Get the SIGNAL details from PAM
                        signalType = "";

                        dataObjDesc = "";
                        // The same path is evaluated up to four times; a missing match, element or
                        // desc attribute leaves dataObjDesc empty.
                        if (lnNode.SelectSingleNode(xpathFunc) != null && lnNode.SelectSingleNode(xpathFunc).Attributes != null && lnNode.SelectSingleNode(xpathFunc).Attributes["desc"] != null)
                        {
                            dataObjDesc = lnNode.SelectSingleNode(xpathFunc).Attributes["desc"].Value;
                        }

                        // Resource lookup order: description as written, then lowercased, then the
                        // raw text. The name is always set to the same value as the description.
                        if (!string.IsNullOrEmpty(resManager.GetString(dataObjDesc)))
                        {
                            _description = resManager.GetString(dataObjDesc);
                            _name = _description;
                        }
                        else if (!string.IsNullOrEmpty(resManager.GetString(dataObjDesc.ToLowerInvariant())))
                        {
                            _description = resManager.GetString(dataObjDesc.ToLowerInvariant());
                            _name = _description;
                        }
                        else if (!string.IsNullOrEmpty(dataObjDesc))
                        {
                            _description = dataObjDesc;
                            _name = _description;
                        }

                        //Check the standard PAM file if the data object is extended
                        //to Type/DO Level
                        try
                        {
                            // Extends the description from type definitions only when lnType is
                            // known and the mapping has more than three tokens. It finds the DO
                            // type of the child named by the third token under the LN type, then
                            // the desc of the child named by the last token inside that DO type,
                            // and appends it after a space.
                            if (!String.IsNullOrEmpty(lnType) && tokensTemp.Length > 3)
                            {
                                xpathFunc = "//*[@id = '" + lnType + "']/*[@name = '" + tokensTemp[2] + "']";
                                // Searches from the fifth ancestor of lnNode. If any ancestor is
                                // missing, the resulting NullReferenceException is caught below,
                                // and the description keeps the text found so far.
                                if (lnNode.ParentNode.ParentNode.ParentNode.ParentNode.ParentNode.SelectSingleNode(xpathFunc) != null && lnNode.ParentNode.ParentNode.ParentNode.ParentNode.ParentNode.SelectSingleNode(xpathFunc).Attributes["type"] != null)
                                {
                                    signalType = lnNode.ParentNode.ParentNode.ParentNode.ParentNode.ParentNode.SelectSingleNode(xpathFunc).Attributes["type"].Value;
                                }

                                // If no type attribute was found, signalType is still empty here,
                                // and this second lookup uses that empty id.
                                xpathFunc = "//*[@id = '" + signalType + "']/*[@name = '" + tokensTemp[tokensTemp.Length - 1] + "']";

                                dataObjDesc = "";
                                if (lnNode.ParentNode.ParentNode.ParentNode.ParentNode.ParentNode.SelectSingleNode(xpathFunc) != null && lnNode.ParentNode.ParentNode.ParentNode.ParentNode.ParentNode.SelectSingleNode(xpathFunc).Attributes["desc"] != null)
                                {
                                    dataObjDesc = lnNode.ParentNode.ParentNode.ParentNode.ParentNode.ParentNode.SelectSingleNode(xpathFunc).Attributes["desc"].Value;
                                }

                                if (!string.IsNullOrEmpty(dataObjDesc))
                                {
                                    if (!string.IsNullOrEmpty(resManager.GetString(dataObjDesc)))
                                    {
                                        _description = _description + " " + resManager.GetString(dataObjDesc);
                                        _name = _description;
                                    }
                                    else if (!string.IsNullOrEmpty(resManager.GetString(dataObjDesc.ToLowerInvariant())))
                                    {
                                        _description = _description + " " + resManager.GetString(dataObjDesc.ToLowerInvariant());
                                        _name = _description;
                                    }
                                    else if (!string.IsNullOrEmpty(dataObjDesc))
                                    {
                                        _description = _description + " " + dataObjDesc;
                                        _name = _description;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            PCMToolMessage m = new PCMToolMessage(string.Format("AddProtocolFunctions : {0}", ex.Message), Category.Info);
                        }
                    }

                    // Each protocol signal is a hidden Boolean binary input with default "1" and
                    // no unit; only name, description, display order, OID and visibility differ
                    // between signals.
                    _dataType = (int)DataType.Boolean;
                    // signalTypeCounter was reset before this loop, so display orders run 1, 2, 3
                    // and so on within each group.
                    signalTypeCounter++;
                    _displayOrder = signalTypeCounter;
                    _formatCaption = "CMT signal";
                    _unitType = (int)UnitType.NOT_USED;
                    _visibility = (int)VisibilityStatus.NotVisible;
                    _type = (int)TypeId.BINARY_INPUT;
                    _defaultValue = "1";
                    _isConnectionMandatory = false;
                    _allowedDataTypes = new int[] { (int)DataType.Boolean };
                    _signalQuantity = Quantity.IEDProtocolSignal;

                    _signalPcmDataVisibility = PCMDataVisibility.DelivFileOnlyMandatry;
                    // The GDE flag is added on top of DelivFileOnlyMandatry only when the full
                    // mapping string appears in gdeSignals.
                    if (gdeSignals.Contains(ldInstStr))
                    {
                        _signalPcmDataVisibility = _signalPcmDataVisibility | PCMDataVisibility.DoesExistInGDEAndWorkSpace;
                    }

                    _signalDirection = Direction.INPUT;

                    if (_IFunctionBlockType_v2)
                    {
                        // Signal OID key: block internal type name + mapping string + "--" +
                        // direction name. The companion signal's key adds "_CMT" to this.
                        _signalObjOid = StoreGuid(lnNodeTemp, func_v2.InternalTypeName + ldInstStr + "--" + _signalDirection.ToString(), false);
                    }
                    else
                    {
                        _signalObjOid = StoreGuid(lnNodeTemp, func.InternalTypeName + ldInstStr + "--" + _signalDirection.ToString(), false);
                    }

                    //Add into the functions data objects
                    if (_IFunctionBlockType_v2)
                    {
                        // Signal_v4 is used only when both the v2 block and _ISignalType_v4 are
                        // enabled; every other combination builds Signal. The companion signal
                        // gets "_CMT" appended to its name but keeps the same description.
                        if (_ISignalType_v4)
                        {
                            ISignalType sigNormal = new Signal_v4(_signalObjOid, _name, _description, _dataType, _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, ldInstStr, false, _udnNameRef, _gridVisibility, false);
                            ISignalType sigUDN = new Signal_v4(StoreGuid(lnNodeTemp, func_v2.InternalTypeName + ldInstStr + "--" + _signalDirection.ToString() + "_CMT", false),
                                _name + "_CMT", _description, _dataType, _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, ldInstStr, false, _udnNameRef, _gridVisibility, false);
                            func_v2.AddSignal(sigNormal);
                            func_udn_v2.AddSignal(sigUDN);
                        }
                        else
                        {
                            ISignalType sigNormal = new Signal(_signalObjOid, _name, _description, _dataType, _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, ldInstStr, false);
                            ISignalType sigUDN = new Signal(StoreGuid(lnNodeTemp, func_v2.InternalTypeName + ldInstStr + "--" + _signalDirection.ToString() + "_CMT", false),
                                _name + "_CMT", _description, _dataType, _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, ldInstStr, false);
                            func_v2.AddSignal(sigNormal);
                            func_udn_v2.AddSignal(sigUDN);
                        }
                    }
                    else
                    {
                        ISignalType sigNormal = new Signal(_signalObjOid, _name, _description, _dataType, _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, ldInstStr, false);
                        ISignalType sigUDN = new Signal(StoreGuid(lnNodeTemp, func.InternalTypeName + ldInstStr + "--" + _signalDirection.ToString() + "_CMT", false),
                            _name + "_CMT", _description, _dataType, _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, ldInstStr, false);
                        func.AddSignal(sigNormal);
                        func_udn.AddSignal(sigUDN);
                    }
                }

                //Add into the hashtable, if the key does not exist

                if (_IFunctionBlockType_v2)
                {
                    // A block is inserted only if its OID key is absent from funcBlocks and its
                    // name is not yet in this call's lnList.
                    if (!funcBlocks.ContainsKey(func_v2.TypeObjectId.ToString()))
                    {
                        if (!lnList.Contains(_fnBlockName))
                        {
                            funcBlocks.Add(func_v2.TypeObjectId.ToString(), func_v2);
                            lnList.Add(_fnBlockName);
                            // The counter moves on once per inserted block, while both blocks of a
                            // group were built with the value from before. Example: counter 10 on
                            // entry, both blocks built with index 10, both inserted, counter
                            // leaves at 12.
                            counter = counter + 1;
                        }
                    }
                    //if an instance was already found with the same typeobjectid, add only the missing data objects 
                    else
                    {
                        // When the OID key already exists, each signal of the new block is added
                        // to the stored block instead. The stored entry is cast to
                        // FunctionBlockType inside the try, so a failed cast or a failed AddSignal
                        // is caught per signal and does not stop the loop.
                        PCMToolMessage m = new PCMToolMessage("Two functions had the same guid: " + func_v2.Name + ". Adding protocol signals...", Category.Info);
                        foreach (ISignalType ist in func_v2.GetSignalTypeDescriptors(Direction.BOTH))
                        {
                            try
                            {
                                ((FunctionBlockType)funcBlocks[(func_v2.TypeObjectId.ToString())]).AddSignal(ist);
                            }
                            catch (Exception ex)
                            {
                                PCMToolMessage message = new PCMToolMessage("Adding protocol signals failed. " + ex.Message, Category.Info);
                            }
                        }
                    }

                    //Add udn instance to the function block dictionary
                    if (!funcBlocks.ContainsKey(func_udn_v2.TypeObjectId.ToString()))
                    {
                        if (!lnList.Contains("CMT_" + _fnBlockName))
                        {
                            // The companion is marked as absent from GDE and workspace before
                            // insertion. Unlike the normal block, it is simply skipped, not
                            // merged, when its key is already present.
                            func_udn_v2.Visibility = DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMDataVisibility.DoesNotExistInGDEAndWorkSpace;
                            funcBlocks.Add(func_udn_v2.TypeObjectId.ToString(), func_udn_v2);
                            lnList.Add("CMT_" + _fnBlockName);
                            counter = counter + 1;
                        }
                    }
                }
                else
                {
                    // Same registration rules as the v2 branch, applied to the FunctionBlockType
                    // pair.
                    if (!funcBlocks.ContainsKey(func.TypeObjectId.ToString()))
                    {
                        if (!lnList.Contains(_fnBlockName))
                        {
                            funcBlocks.Add(func.TypeObjectId.ToString(), func);
                            lnList.Add(_fnBlockName);
                            counter = counter + 1;
                        }
                    }
                    //if an instance was already found with the same typeobjectid, add only the missing data objects 
                    else
                    {
                        PCMToolMessage m = new PCMToolMessage("Two functions had the same guid: " + func.Name + ". Adding protocol signals...", Category.Info);
                        foreach (ISignalType ist in func.GetSignalTypeDescriptors(Direction.BOTH))
                        {
                            try
                            {
                                ((FunctionBlockType)funcBlocks[(func.TypeObjectId.ToString())]).AddSignal(ist);
                            }
                            catch (Exception ex)
                            {
                                PCMToolMessage message = new PCMToolMessage("Adding protocol signals failed. " + ex.Message, Category.Info);
                            }
                        }
                    }

                    //Add udn instance to the function block dictionary
                    if (!funcBlocks.ContainsKey(func_udn.TypeObjectId.ToString()))
                    {
                        if (!lnList.Contains("CMT_" + _fnBlockName))
                        {
                            func_udn.Visibility = DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMDataVisibility.DoesNotExistInGDEAndWorkSpace;
                            funcBlocks.Add(func_udn.TypeObjectId.ToString(), func_udn);
                            lnList.Add("CMT_" + _fnBlockName);
                            counter = counter + 1;
                        }
                    }
                }
            }

            // Every path that reaches the end returns true; exceptions not caught inside the
            // method propagate to the caller.
            return true;
        }

        /// <summary>
        /// Creates the CDS signals from the system function block creation file
        /// </summary>
        /// <param name="signalNode">The current xml node for the signal</param>
        /// <param name="func">The function block in-which the signal definition will be created</param>
        /// <param name="resManager">The resource manager for the localized strings</param>
        /// <param name="nameToGuidMap">A mapping of CDS signal names to their OID's in the dictionary</param>
        /// <param name="signalDescMappings">Mapping between Signal names and their PAM descriptions</param>
        /// <param name="protocolSignals">Protocol signals not a part of the System function creation file</param>
        /// <param name="removedProtocolSignals">Protocol signals removed not from the creation file</param>
        /// <param name="gdeSignals">The list of signals which are a part of the GDE</param>
        private void CreateSystemFunctionSignal(XmlNode signalNode, ref FunctionBlockType func, System.Resources.ResourceManager resManager,
            Dictionary<string, XmlNode> nameToGuidMap, Dictionary<string, string> signalDescMappings,
            ref List<string> protocolSignals, ref List<string> removedProtocolSignals, ref List<string> gdeSignals)
        {
            // The "link" attribute is the key into the description map, nameToGuidMap, and the
            // protocol and GDE lists; "id" gives the displayed name. A missing link or id
            // attribute makes the attribute access throw NullReferenceException.
            string keyStr = "";
            string view = string.Empty;
            if (signalNode.Attributes["view"] != null)
                view = signalNode.Attributes["view"].Value;
            // The mapped description is used only when the key exists and its value is non-null;
            // otherwise the link text itself is the description.
            if (signalDescMappings.ContainsKey(signalNode.Attributes["link"].Value) && signalDescMappings[signalNode.Attributes["link"].Value] != null)
            {
                _description = signalDescMappings[signalNode.Attributes["link"].Value];
            }
            else
            {

                _description = signalNode.Attributes["link"].Value;
                
            }
            keyStr = signalNode.Attributes["link"].Value;
            // The name is tried as a resource key as written, then lowercased, and falls back to
            // the raw id.
            if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["id"].Value)))
            {
                _name = resManager.GetString(signalNode.Attributes["id"].Value);
            }
            else if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["id"].Value.ToLowerInvariant())))
            {
                _name = resManager.GetString(signalNode.Attributes["id"].Value.ToLowerInvariant());
            }
            else
            {
                _name = signalNode.Attributes["id"].Value;
            }

            _dataType = (int)DataType.Boolean;
            // signalTypeCounter is not reset here, so display orders continue from whatever value
            // earlier calls left; a caller wanting them to start at 1 must reset it first.
            signalTypeCounter++;
            _displayOrder = signalTypeCounter;
            _formatCaption = "System signal";
            _unitType = (int)UnitType.NOT_USED;
            _visibility = (int)VisibilityStatus.NotVisible;
            _type = (int)TypeId.BINARY_INPUT;
            _defaultValue = "1";
            _isConnectionMandatory = false;
            _allowedDataTypes = new int[] { (int)DataType.Boolean };
            _signalQuantity = Quantity.IEDProtocolSignal;
            // Starts with all three visibility flags set; the list checks below clear
            // DelivFileOnlyMandatry and DoesExistInGDEAndWorkSpace as needed, while
            // DoesNotExistInGDEAndWorkSpace always stays.
            _signalPcmDataVisibility = PCMDataVisibility.DoesExistInGDEAndWorkSpace |
                PCMDataVisibility.DoesNotExistInGDEAndWorkSpace | PCMDataVisibility.DelivFileOnlyMandatry;
            _signalDirection = Direction.INPUT;
            // The nameToGuidMap indexer throws KeyNotFoundException if the link key has no entry.
            // The OID key is block internal type name + link + "--" + direction name.
            _signalObjOid = StoreGuid(nameToGuidMap[keyStr], func.InternalTypeName + keyStr + "--" + _signalDirection.ToString(), false);

            // Apostrophes are removed from name and description before the signal is built.
            if (_name.Contains("'"))
            {
                _name = _name.Replace("'", "");
            }
            if (_description.Contains("'"))
            {
                _description = _description.Replace("'", "");
            }

            // A link found in protocolSignals is moved to removedProtocolSignals and keeps
            // DelivFileOnlyMandatry; List.Remove takes out only the first occurrence. Any other
            // link loses that flag, and the presence check guards the subtraction.
            if (protocolSignals.Contains(keyStr))
            {
                protocolSignals.Remove(keyStr);
                removedProtocolSignals.Add(keyStr);
            }
            else
            {
                if ((_signalPcmDataVisibility & PCMDataVisibility.DelivFileOnlyMandatry) != 0)
                {
                    _signalPcmDataVisibility -= PCMDataVisibility.DelivFileOnlyMandatry;
                }
            }

                // Trace: a link in protocolSignals but not in gdeSignals ends with
                // DoesNotExistInGDEAndWorkSpace | DelivFileOnlyMandatry; a link in both lists
                // keeps all three flags; a link in neither keeps only
                // DoesNotExistInGDEAndWorkSpace.
                if (gdeSignals.Contains(keyStr))
                {
                    _signalPcmDataVisibility = _signalPcmDataVisibility | PCMDataVisibility.DoesExistInGDEAndWorkSpace;
                }
                else
                {
                    if ((_signalPcmDataVisibility & PCMDataVisibility.DoesExistInGDEAndWorkSpace) != 0)
                    {
                        _signalPcmDataVisibility -= PCMDataVisibility.DoesExistInGDEAndWorkSpace;
                    }
                }


            //Create the data objects for the instance
            ISignalType signal;
            // This overload always builds Signal_v4 and passes Guid.Empty where the other paths
            // pass _udnNameRef.
            signal = new Signal_v4(_signalObjOid, _name, _description, _dataType, _displayOrder, _formatCaption,
                _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes, _signalDirection,
                _signalQuantity, _signalPcmDataVisibility, keyStr, false, System.Guid.Empty, _gridVisibility, false);

            func.AddSignal(signal);

        }

        /// <summary>
        /// Same steps as the FunctionBlockType overload, without reading the view attribute,
        /// applied to a FunctionBlockType_v2. This overload passes _udnNameRef and builds Signal_v4
        /// or Signal depending on _ISignalType_v4.
        /// </summary>
        private void CreateSystemFunctionSignal(XmlNode signalNode, ref FunctionBlockType_v2 func_v2, System.Resources.ResourceManager resManager,
            Dictionary<string, XmlNode> nameToGuidMap, Dictionary<string, string> signalDescMappings,
            ref List<string> protocolSignals, ref List<string> removedProtocolSignals, ref List<string> gdeSignals)
        {
            string keyStr = "";
            if (signalDescMappings.ContainsKey(signalNode.Attributes["link"].Value) && signalDescMappings[signalNode.Attributes["link"].Value] != null)
            {
                _description = signalDescMappings[signalNode.Attributes["link"].Value];
            }
            else
            {

                _description = signalNode.Attributes["link"].Value;

            }
            keyStr = signalNode.Attributes["link"].Value;
            if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["id"].Value)))
            {
                _name = resManager.GetString(signalNode.Attributes["id"].Value);
            }
            else if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["id"].Value.ToLowerInvariant())))
            {
                _name = resManager.GetString(signalNode.Attributes["id"].Value.ToLowerInvariant());
            }
            else
            {
                _name = signalNode.Attributes["id"].Value;
            }

            _dataType = (int)DataType.Boolean;
            // As in the other overload, the counter continues from earlier calls, so display order
            // depends on how many signals were created since the caller last reset it.
            signalTypeCounter++;
            _displayOrder = signalTypeCounter;
            _formatCaption = "System signal";
            _unitType = (int)UnitType.NOT_USED;
            _visibility = (int)VisibilityStatus.NotVisible;
            _type = (int)TypeId.BINARY_INPUT;
            _defaultValue = "1";
            _isConnectionMandatory = false;
            _allowedDataTypes = new int[] { (int)DataType.Boolean };
            _signalQuantity = Quantity.IEDProtocolSignal;
            _signalPcmDataVisibility = PCMDataVisibility.DoesExistInGDEAndWorkSpace |
                PCMDataVisibility.DoesNotExistInGDEAndWorkSpace | PCMDataVisibility.DelivFileOnlyMandatry;
            _signalDirection = Direction.INPUT;
            _signalObjOid = StoreGuid(nameToGuidMap[keyStr], func_v2.InternalTypeName + keyStr + "--" + _signalDirection.ToString(), false);

            if (_name.Contains("'"))
            {
                _name = _name.Replace("'", "");
            }
            if (_description.Contains("'"))
            {
                _description = _description.Replace("'", "");
            }

            // Moves a matched link between the protocol lists and keeps DelivFileOnlyMandatry only
            // for such links; this is how the caller can tell which protocol signals were covered
            // by the creation file.
            if (protocolSignals.Contains(keyStr))
            {
                protocolSignals.Remove(keyStr);
                removedProtocolSignals.Add(keyStr);
            }
            else
            {
                if ((_signalPcmDataVisibility & PCMDataVisibility.DelivFileOnlyMandatry) != 0)
                {
                    _signalPcmDataVisibility -= PCMDataVisibility.DelivFileOnlyMandatry;
                }
            }

            // The GDE membership of the link decides whether DoesExistInGDEAndWorkSpace stays set,
            // as in the trace given for the other overload.
            if (gdeSignals.Contains(keyStr))
            {
                _signalPcmDataVisibility = _signalPcmDataVisibility | PCMDataVisibility.DoesExistInGDEAndWorkSpace;
            }
            else
            {
                if ((_signalPcmDataVisibility & PCMDataVisibility.DoesExistInGDEAndWorkSpace) != 0)
                {
                    _signalPcmDataVisibility -= PCMDataVisibility.DoesExistInGDEAndWorkSpace;
                }
            }
            //Create the data objects for the instance

            if (_ISignalType_v4)
            {
                ISignalType signal;
                signal = new Signal_v4(_signalObjOid, _name, _description, _dataType, _displayOrder, _formatCaption,
                    _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes, _signalDirection,
                    _signalQuantity, _signalPcmDataVisibility, keyStr, false, _udnNameRef, _gridVisibility, false);

                func_v2.AddSignal(signal);
            }
            else
            {
                ISignalType signal;
                signal = new Signal(_signalObjOid, _name, _description, _dataType, _displayOrder, _formatCaption,
                    _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes, _signalDirection,
                    _signalQuantity, _signalPcmDataVisibility, keyStr, false);

                func_v2.AddSignal(signal);
            }

        }

        /// <summary>
        /// Returns the function's category
        /// </summary>
        /// <param name="fbNode">The xml node to retrieve the category name </param>
        /// <returns>If the category attribute is empty, Logic is returned; otherwise the category string is retured.</returns>
        private string GetFunctionCategory(XmlNode fbNode)
        {
            //Default value is Logic
            string fnCategory = "Logic";

            // A null node, a missing cat attribute or an empty cat value all give "Logic"; any
            // other cat value is returned unchanged.
            if (fbNode != null)
            {
                if (fbNode.Attributes["cat"] != null)
                {
                    if (!string.IsNullOrEmpty(fbNode.Attributes["cat"].Value))
                    {
                        fnCategory = fbNode.Attributes["cat"].Value;
                    }
                }
            }
            return fnCategory;
        }
        #endregion
    }
}
