/*
 * Turns XML type data into signal definitions for function blocks and builds lookup tables that
 * name, describe and categorise an IED's system functions. GetFunctionCategories walks the
 * function Name elements of the IED's FB description section and clears the shared
 * detailedSignalNameMappings and detailedSignalDescMappings. It then fills name, description and
 * structure-path dictionaries and, through GetSystemFunctionDetails, records each function block's
 * object id, revision and parameter nodes. FindSignalsFromMenus_M9 also writes the name map.
 * CreateSignalType reads both maps to name a signal, stages its values in instance fields and adds
 * a Signal or Signal_v3 to the given block.
 */
using System;
using System.Text;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.Collections.Generic;
using System.Resources;

using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// This is a data representation on a CDS data file
    /// </summary>
    public partial class CDSTypeDataDispatcher : IPCMCDSTypeData
    {
        /// <summary>
        /// To create together/duplicate signal types for signals belonging to FBs of same type within same IED.
        /// </summary>
        /// <param name="SignalTypes"></param>
        /// <param name="type">describes Input or output signal</param>
        /// <param name="fnBlock_v2"></param>
        /// <param name="signalNode"></param>
        private void CreateSignalType(string SignalTypes, int type, ref FunctionBlockType_v2 fnBlock_v2, XmlNode signalNode, List<string> duplicateSignalNodeFBs, XmlNode lnNode, string actBlockName, ResourceManager resManager, ref List<string> protocolSignals, bool isStatic, ref List<string> gdeSignals)
        {
            // Three paths can create the signal: a matched DOI under lnNode, the fallback for an
            // unmatched signal under lnNode, and the logic-signal path when lnNode is null. The
            // control-signal block at the end runs only when none of them set signalDetailsFound.
            // Each path stages its values in instance fields such as _name, _description and
            // _type, which the next call overwrites. So each call adds exactly one Signal or
            // Signal_v3 to fnBlock_v2 unless an exception escapes.
            bool signalDetailsFound = false;
            string fb_LNodeClass = string.Empty;
            string tempString;
            
            // actSourceSig is the key that ties the signal to other data. It selects the detailed
            // name and description, it is passed to FetchSignalVisibility, it is combined with the
            // direction into the StoreGuid key, and it is compared against
            // extraProtocolSignalslist.
            string actSourceSig = string.Empty;
            // This flag stays false on every path in this method and is passed as such to every
            // signal constructor.
            bool _isSysPointSignal = false;
            // The view attribute, when present, is handed to FetchSignalDetails and
            // FetchSignalVisibility; without it both receive an empty string.
            string tempIedView = string.Empty;

            if (signalNode.Attributes["view"] != null)
            {
                tempIedView = signalNode.Attributes["view"].Value;
            }

            //try to match signalnode value with the signal value attribute value in the Type files
            if (lnNode != null)
            {
                // The prefix is the parent node's inst, a dot, then the LN's optional prefix,
                // lnClass and inst, ending in a dot. The parent's inst, lnClass and inst
                // attributes must exist, since reading .Value on a missing attribute throws.
                StringBuilder fb_Prefixclass = new StringBuilder();
                ////function block refid is constructed by appending IEDname+APname+LDname+LNname+"."
                ////egRef: if lnnode is DI_/LLN0 the attribute value of signal "DI_S_KP.BlkVal" is constructed as "BAY_RF_IED1.DI_.LLN0.BlkVal"
                fb_Prefixclass.Append(lnNode.ParentNode.Attributes["inst"].Value);
                fb_Prefixclass.Append(".");
                // Changes made to supprt Prefix 

                if (lnNode.Attributes["prefix"] != null && lnNode.Attributes["prefix"].Value != null && lnNode.Attributes["prefix"].Value != string.Empty)
                    fb_LNodeClass = lnNode.Attributes["prefix"].Value;

                // fb_LNodeClass stays empty when the LN has no prefix attribute or an empty one,
                // so nothing is inserted between the dot and lnClass.
                fb_Prefixclass.Append(fb_LNodeClass);
                fb_Prefixclass.Append(lnNode.Attributes["lnClass"].Value);
                fb_Prefixclass.Append(lnNode.Attributes["inst"].Value);
                fb_Prefixclass.Append(".");

                // Both stay null unless a DOI is visited. Because the loop breaks on the first
                // match, lastMatchingNode and lastDOINode refer to the same DOI whenever
                // signalDetailsFound ends up true.
                XmlNode lastMatchingNode = null;
                XmlNode lastDOINode = null;
                // Only the third dot-separated part of the signal text is taken, or an empty
                // string when there is none; the value is overwritten before it is read again.
                tempString = signalNode.InnerText.Split('.').Length > 2 ? signalNode.InnerText.Split('.')[2] : string.Empty;
                // Only direct children of the LN are tried, in document order, and only those
                // named DOI in any letter case.
                foreach (XmlNode childNode in lnNode.ChildNodes)
                {
                    if (childNode.Name.Equals("DOI",StringComparison.InvariantCultureIgnoreCase))
                    //finds doinode
                    {
                        lastDOINode = childNode;

                        // GetSignalName receives the DOI, the full signal text and the prefix
                        // built above; the first DOI for which it returns true is taken as the
                        // match.
                        signalDetailsFound = GetSignalName(childNode, signalNode.InnerText, fb_Prefixclass.ToString());

                        if (signalDetailsFound)
                        {
                            
                            lastMatchingNode = childNode;
                            break;
                        }
                    }
                }
                if (signalDetailsFound)
                {

                    // The name is chosen in this order. First comes the detailed mapping for the
                    // signal text, skipped when the text is listed in duplicateSignalNodeFBs or
                    // the mapped value is empty. Then comes the resource string for the Name
                    // attribute, then the resource string for its lower-case form, and finally the
                    // raw Name attribute. The fallback branch below uses the same order.
                    actSourceSig = signalNode.InnerText;

                    //AIM00091429: If two FBs of same type present within the IED : no proper description coming for duplicate variable

                    if (this.detailedSignalNameMappings.ContainsKey(actSourceSig) && !String.IsNullOrEmpty(this.detailedSignalNameMappings[actSourceSig]) && !duplicateSignalNodeFBs.Contains(signalNode.InnerText))//AIM00053956
                    {
                        this._name = this.detailedSignalNameMappings[actSourceSig];
                    }
                    else if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value)))
                        this._name = resManager.GetString(signalNode.Attributes["Name"].Value);
                    else if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value.ToLowerInvariant())))
                        this._name = resManager.GetString(signalNode.Attributes["Name"].Value.ToLowerInvariant());
                    else
                    {
                        this._name = signalNode.Attributes["Name"].Value;
                    }
                    // The description prefers the detailed mapping, then the resource string keyed
                    // by the matched DOI's desc attribute, and the raw desc text when that lookup
                    // is empty. If the DOI has no desc attribute, reading .Value throws and the
                    // catch uses the signal text instead.
                    try
                    {
                        if (this.detailedSignalDescMappings.ContainsKey(actSourceSig) && !String.IsNullOrEmpty(this.detailedSignalDescMappings[actSourceSig]))
                        {
                            this._description = this.detailedSignalDescMappings[actSourceSig];
                        }
                        else if (string.IsNullOrEmpty(resManager.GetString(lastDOINode.Attributes["desc"].Value)))
                        {
                            this._description = lastDOINode.Attributes["desc"].Value;
                        }
                        else
                            this._description = resManager.GetString(lastDOINode.Attributes["desc"].Value);
                    }
                    catch
                    {
                        // The catch also covers exceptions thrown by the resource manager during
                        // the lookup, so any failure here leaves the plain signal text as
                        // description.
                        this._description = signalNode.InnerText;
                    }

                    if (this._description == null)
                        this._description = string.Empty;
                    this._dataType = 1;
                    // signalTypeCounter goes up once for each signal built, on every one of the
                    // four paths.
                    this.signalTypeCounter++;//AIM00053775
                    // Pin must hold an integer, since Convert.ToInt32 throws FormatException
                    // otherwise, and it becomes the display order. The caption that follows joins
                    // the matched DOI's desc and name. For example, desc Blocking and name BlkVal
                    // give "Blocking, BlkVal"; without desc the caption is the name alone.
                    this._displayOrder = Convert.ToInt32(signalNode.Attributes["Pin"].Value);

                    //change phrasing to make it closer to drawing references

                    if (lastDOINode.Attributes["desc"] != null)
                        this._formatCaption = lastDOINode.Attributes["desc"].Value + ", " + lastMatchingNode.Attributes["name"].Value;
                    else
                        this._formatCaption = lastMatchingNode.Attributes["name"].Value;

                    // Unit type and visibility are fixed at 1 on every path; only the default,
                    // mandatory flag, direction and the fetched details depend on the signal node.
                    this._unitType = 1;
                    this._visibility = 1;
                    this._type = type;
                    // The matched branch defaults to "0" when there is no Default attribute,
                    // whereas the logic and control paths default to "1".
                    this._defaultValue = "0";
                    
                    if (signalNode.Attributes["Default"] != null)
                        this._defaultValue = signalNode.Attributes["Default"].Value;
                    // A mandatory attribute, when present, must read true or false in any letter
                    // case; bool.Parse throws on any other text.
                    this._isConnectionMandatory = false;
                    if (signalNode.Attributes["mandatory"] != null)
                        this._isConnectionMandatory = bool.Parse(signalNode.Attributes["mandatory"].Value);

                    // tempString now carries the Type attribute into FetchSignalDetails. Through
                    // out parameters, that call always assigns allowed data types, data type, grid
                    // visibility and quantity, replacing the 1 stored in _dataType above.
                    tempString = signalNode.Attributes["Type"].Value;

                    // Only type 0 is an input; every other value, not just 1, gives an output.
                    if (this._type == 0)//input
                    {
                        this._signalDirection = Direction.IN;
                    }
                    else
                    {
                        this._signalDirection = Direction.OUT;
                    }
                    this.FetchSignalDetails(tempString, tempIedView, out this._allowedDataTypes, out this._dataType, out this._gridVisibility, out this._signalQuantity);
                    // protocolSignals and gdeSignals are passed by reference to the visibility
                    // lookup. The visibility it returns may still be forced to INVISIBLE by the
                    // protocol-signal check below.
                    this._signalPcmDataVisibility = this.FetchSignalVisibility(actSourceSig, tempIedView, ref protocolSignals, ref gdeSignals);
                    // The object id is stored under the signal text, "--" and the direction, for
                    // example "X.Y.Z--IN". The same text used as input and as output therefore
                    // gives two different keys.
                    this._signalObjOid = this.StoreGuid(signalNode, actSourceSig + "--" + this._signalDirection.ToString(),false);

                    #region  temp fix to remove special characters from the name of the signals few of them should be part of the refactored name

                    // Apostrophes are stripped from name and description only on the two lnNode
                    // paths; the logic and control paths leave them and rewrite "!" as NOT
                    // instead.
                    if (this._name.Contains("'")) //AIM00080710
                        this._name = this._name.Replace("'", string.Empty);

                    if (this._description.Contains("'")) //AIM00080710
                        this._description = this._description.Replace("'", string.Empty);

                    #endregion

                    //AIM00051624: protocol extra signals are hidden
                    if (this.extraProtocolSignalslist.Count > 0)
                    {
                        // A signal whose trimmed text equals a non-empty trimmed entry of
                        // extraProtocolSignalslist is hidden, whatever FetchSignalVisibility
                        // returned. The comparison is ordinal and case-sensitive, and the loop
                        // stops at the first hit.
                        foreach (string protocolSignal in this.extraProtocolSignalslist)
                        {
                            tempString = protocolSignal;

                            if (!String.IsNullOrEmpty(tempString))
                            {
                                if (tempString.Trim().Equals(actSourceSig.Trim()))
                                {
                                    this._signalPcmDataVisibility = PCMDataVisibility.INVISIBLE;
                                    break;
                                }
                            }

                        }
                    }

                    // _ISignalType_v3 picks the constructor. Signal_v3 takes every argument Signal
                    // takes plus _udnNameRef and _gridVisibility, so a value added to one call
                    // belongs in the other as well.
                    if (this._ISignalType_v3)
                    {
                        ISignalType_v3 signalType_v3 = new Signal_v3(this._signalObjOid, this._name, this._description, this._dataType, this._displayOrder, this._formatCaption, this._type,
                        this._unitType, this._visibility, this, this._defaultValue, this._isConnectionMandatory, this._allowedDataTypes, this._signalDirection, this._signalQuantity, this._signalPcmDataVisibility, actSourceSig, _isSysPointSignal, this._udnNameRef, this._gridVisibility);
                        fnBlock_v2.AddSignal(signalType_v3);
                    }
                    else
                    {
                        ISignalType signalType = new Signal(this._signalObjOid, this._name, this._description, this._dataType, this._displayOrder, this._formatCaption, this._type,
                        this._unitType, this._visibility, this, this._defaultValue, this._isConnectionMandatory, this._allowedDataTypes, this._signalDirection, this._signalQuantity, this._signalPcmDataVisibility, actSourceSig, _isSysPointSignal);
                        fnBlock_v2.AddSignal(signalType);
                    }
                    signalDetailsFound = true;
                }
                /*To be executed only for current and voltage quantity signals based on algorithmfb.cmcunew.xml.No target for CAP,REF,SNK,SNU,SNYRElogic fb's*/
                if (!signalDetailsFound && (String.Compare(this.iedName, "REF", StringComparison.InvariantCultureIgnoreCase) != 0 ||
                    (String.Compare(this._connpackVersion, "1.1", StringComparison.InvariantCultureIgnoreCase) != 0 && String.Compare(this._connpackVersion, "1.0", StringComparison.InvariantCultureIgnoreCase) != 0)))
                {
                    // This fallback runs for an unmatched signal unless the IED name is REF in any
                    // letter case and the connectivity package version is 1.0 or 1.1. In that case
                    // nothing is created here, and the control-signal block at the end builds the
                    // signal instead.
                    tempString = string.Empty;

                    // Name selection follows the same order as in the matched branch, so a signal
                    // gets the same name whichever branch creates it.
                    actSourceSig = signalNode.InnerText;

                    //AIM00091429
                    if (this.detailedSignalNameMappings.ContainsKey(actSourceSig) && !String.IsNullOrEmpty(this.detailedSignalNameMappings[actSourceSig]) && !duplicateSignalNodeFBs.Contains(signalNode.InnerText))
                    {
                        this._name = this.detailedSignalNameMappings[actSourceSig];
                    }
                    else if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value)))
                        this._name = resManager.GetString(signalNode.Attributes["Name"].Value);
                    else if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value.ToLowerInvariant())))
                        this._name = resManager.GetString(signalNode.Attributes["Name"].Value.ToLowerInvariant());
                    else
                    {
                        this._name = signalNode.Attributes["Name"].Value;
                    }

                    // Without a matched DOI there is no desc attribute to use. The description
                    // therefore comes from the detailed mapping or else the raw signal text, and
                    // the caption below repeats it.
                    if (this.detailedSignalDescMappings.ContainsKey(actSourceSig) && !String.IsNullOrEmpty(this.detailedSignalDescMappings[actSourceSig]))
                    {
                        this._description = this.detailedSignalDescMappings[actSourceSig];
                    }
                    else
                    {
                        this._description = signalNode.InnerText;
                    }

                    if (this._description == null)
                        this._description = string.Empty;
                    this._dataType = 1;
                    this.signalTypeCounter++;//AIM00053775
                    this._displayOrder = Convert.ToInt32(signalNode.Attributes["Pin"].Value);
                    this._formatCaption = this._description;
                    this._unitType = 1;
                    this._visibility = 1;
                    this._type = type;
                    // Like the matched branch, a signal without a Default attribute gets "0".
                    this._defaultValue = "0";
                    if (signalNode.Attributes["Default"] != null)
                        this._defaultValue = signalNode.Attributes["Default"].Value;
                    this._isConnectionMandatory = false;
                    if (signalNode.Attributes["mandatory"] != null)
                        this._isConnectionMandatory = bool.Parse(signalNode.Attributes["mandatory"].Value);
                    tempString = signalNode.Attributes["Type"].Value;

                    if (this._type == 0)//input
                    {
                        this._signalDirection = Direction.IN;
                    }
                    else
                    {
                        this._signalDirection = Direction.OUT;
                    }

                    // The detail, visibility and id lookups use the same keys as the matched
                    // branch, so the StoreGuid key for a signal does not depend on which branch
                    // builds it.
                    this.FetchSignalDetails(tempString, tempIedView, out this._allowedDataTypes, out this._dataType, out this._gridVisibility, out this._signalQuantity);
                    this._signalPcmDataVisibility = this.FetchSignalVisibility(actSourceSig, tempIedView, ref protocolSignals, ref gdeSignals);
                    this._signalObjOid = this.StoreGuid(signalNode, actSourceSig + "--" + this._signalDirection.ToString(), false);

                    #region  temp fix to remove special characters from the name of the signals few of them should be part of the refactored name

                    if (this._name.Contains("'")) //AIM00080710
                        this._name = this._name.Replace("'", string.Empty);

                    if (this._description.Contains("'")) //AIM00080710
                        this._description = this._description.Replace("'", string.Empty);

                    #endregion

                    //AIM00051624: protocol extra signals are hidden
                    if (this.extraProtocolSignalslist.Count > 0)
                    {
                        foreach (string protocolSignal in this.extraProtocolSignalslist)
                        {
                            tempString = protocolSignal;

                            if (!String.IsNullOrEmpty(tempString))
                            {
                                if (tempString.Trim().Equals(actSourceSig.Trim()))
                                {
                                    this._signalPcmDataVisibility = PCMDataVisibility.INVISIBLE;
                                    break;
                                }
                            }

                        }
                    }

                    if (this._ISignalType_v3)
                    {
                        ISignalType_v3 signalType_v3 = new Signal_v3(this._signalObjOid, this._name, this._description, this._dataType, this._displayOrder, this._formatCaption, this._type,
                         this._unitType, this._visibility, this, this._defaultValue, this._isConnectionMandatory, this._allowedDataTypes, this._signalDirection, this._signalQuantity, this._signalPcmDataVisibility, actSourceSig, _isSysPointSignal, this._udnNameRef, this._gridVisibility);
                        fnBlock_v2.AddSignal(signalType_v3);
                    }
                    else
                    {
                        ISignalType signalType = new Signal(this._signalObjOid, this._name, this._description, this._dataType, this._displayOrder, this._formatCaption, this._type,
                         this._unitType, this._visibility, this, this._defaultValue, this._isConnectionMandatory, this._allowedDataTypes, this._signalDirection, this._signalQuantity, this._signalPcmDataVisibility, actSourceSig, _isSysPointSignal);
                        fnBlock_v2.AddSignal(signalType);
                    }
                    signalDetailsFound = true;
                }

            }
            else
            {
                // Without an LN node the signal is a logic signal. Its name is the Name attribute
                // with every "!" written as NOT, so "!BLOCK" becomes "NOTBLOCK".
                this._name = signalNode.Attributes["Name"].Value;

                //changes done to make sure that ! doesnt show up in a signalname and show the name as NOT
                if (this._name.Contains("!"))
                    this._name = this._name.Replace("!", "NOT");

                // An empty signal text makes the description the parent node's Name, a dot and the
                // Pin, so parent AND1 and pin 2 give "AND1.2". The parent must therefore carry a
                // Name attribute.
                if (string.IsNullOrEmpty(signalNode.InnerText))
                    this._description = signalNode.ParentNode.Attributes["Name"].Value + "." + signalNode.Attributes["Pin"].Value;
                else
                    this._description = signalNode.InnerText;

                // actSourceSig takes the signal text, or the Pin when the text is empty. Unlike
                // name and description it keeps any "!", so the visibility lookup, the id key and
                // the protocol check see the unmodified text.
                if (string.IsNullOrEmpty(signalNode.InnerText))
                    actSourceSig = signalNode.Attributes["Pin"].Value;
                else
                    actSourceSig = signalNode.InnerText;
                //changes done to make sure that ! doesnt show up in a signalname and show the name as NOT
                if (this._description.Contains("!"))
                    this._description = this._description.Replace("!", "NOT");

                this._dataType = 1;
                this.signalTypeCounter++;//AIM00053775
                this._displayOrder = Convert.ToInt32(signalNode.Attributes["Pin"].Value);
                // Logic signals get the fixed caption "Logic signal" and, without a Default
                // attribute, a default of "1" rather than the "0" used on the lnNode paths.
                this._formatCaption = "Logic signal";
                this._unitType = 1;
                this._visibility = 1;
                this._type = type;
                if (signalNode.Attributes["Default"] != null)
                    this._defaultValue = signalNode.Attributes["Default"].Value;
                else
                    this._defaultValue = "1";
                this._isConnectionMandatory = false;
                if (signalNode.Attributes["mandatory"] != null)
                    this._isConnectionMandatory = bool.Parse(signalNode.Attributes["mandatory"].Value);
                tempString = signalNode.Attributes["Type"].Value;

                if (this._type == 0)//input
                {
                    this._signalDirection = Direction.IN;
                }
                else
                {
                    this._signalDirection = Direction.OUT;
                }

                this.FetchSignalDetails(tempString, tempIedView, out this._allowedDataTypes, out this._dataType, out this._gridVisibility, out this._signalQuantity);
                this._signalPcmDataVisibility = this.FetchSignalVisibility(actSourceSig, tempIedView, ref protocolSignals, ref gdeSignals);
                // The id key follows the same text-plus-direction pattern as the other paths, so a
                // logic signal and an LN signal with the same text and direction share a key.
                this._signalObjOid = this.StoreGuid(signalNode, actSourceSig + "--" + this._signalDirection.ToString(), false);
                //AIM00051624: protocol extra signals are hidden
                if (this.extraProtocolSignalslist.Count > 0)
                {
                    foreach (string protocolSignal in this.extraProtocolSignalslist)
                    {
                        tempString = protocolSignal;

                        if (!String.IsNullOrEmpty(tempString))
                        {
                            if (tempString.Trim().Equals(actSourceSig.Trim()))
                            {
                                this._signalPcmDataVisibility = PCMDataVisibility.INVISIBLE;
                                break;
                            }
                        }

                    }
                }

                // The same constructor choice and argument lists as in the lnNode branches; only
                // the staged values differ.
                if (this._ISignalType_v3)
                {
                    ISignalType_v3 signalType_v3 = new Signal_v3(this._signalObjOid, this._name, this._description, this._dataType, this._displayOrder, this._formatCaption, this._type,
                     this._unitType, this._visibility, this, this._defaultValue, this._isConnectionMandatory, this._allowedDataTypes, this._signalDirection, this._signalQuantity, this._signalPcmDataVisibility, actSourceSig, _isSysPointSignal, this._udnNameRef, this._gridVisibility);
                    fnBlock_v2.AddSignal(signalType_v3);
                }
                else
                {
                    ISignalType signalType = new Signal(this._signalObjOid, this._name, this._description, this._dataType, this._displayOrder, this._formatCaption, this._type,
                     this._unitType, this._visibility, this, this._defaultValue, this._isConnectionMandatory, this._allowedDataTypes, this._signalDirection, this._signalQuantity, this._signalPcmDataVisibility, actSourceSig, _isSysPointSignal);
                    fnBlock_v2.AddSignal(signalType);
                }
                signalDetailsFound = true;
            }
            // Reached only from the lnNode branch, when no DOI matched and the fallback was
            // skipped for an REF IED with a 1.0 or 1.1 package. The signal text is ignored here;
            // name, description and key come from the node's attributes.
            if (!signalDetailsFound)//control signals
            {
                this._name = signalNode.Attributes["Name"].Value;

                //changes done to make sure that ! doesnt show up in a signalname and show the name as NOT
                if (this._name.Contains("!"))
                    this._name = this._name.Replace("!", "NOT");
                // The description is the parent node's Name, a dot and the Pin, for example
                // "AND1.2", with any "!" then written as NOT.
                this._description = signalNode.ParentNode.Attributes["Name"].Value + "." + signalNode.Attributes["Pin"].Value;

                //changes done to make sure that ! doesnt show up in a signalname and show the name as NOT
                if (this._description.Contains("!"))
                    this._description = this._description.Replace("!", "NOT");

                // Here the Pin alone, with "!" rewritten as NOT, is the source key. The key handed
                // to the visibility lookup, StoreGuid and the protocol check therefore depends
                // only on the pin, not on the signal text.
                actSourceSig = signalNode.Attributes["Pin"].Value;
                //changes done to make sure that ! doesnt show up in a signalname and show the name as NOT
                if (actSourceSig.Contains("!"))
                    actSourceSig = actSourceSig.Replace("!", "NOT");

                this._dataType = 1;
                this.signalTypeCounter++;//AIM00053775
                this._displayOrder = Convert.ToInt32(signalNode.Attributes["Pin"].Value);
                // The caption is the parent node's Name attribute, so all control signals of one
                // parent share a caption.
                this._formatCaption = signalNode.ParentNode.Attributes["Name"].Value;
                this._unitType = 1;
                this._visibility = 1;
                this._type = type;
                // As on the logic path, a missing Default attribute gives "1".
                if (signalNode.Attributes["Default"] != null)
                    this._defaultValue = signalNode.Attributes["Default"].Value;
                else
                    this._defaultValue = "1";
                this._isConnectionMandatory = false;
                if (signalNode.Attributes["mandatory"] != null)
                    this._isConnectionMandatory = bool.Parse(signalNode.Attributes["mandatory"].Value);

                tempString = signalNode.Attributes["Type"].Value;

                if (this._type == 0)//input
                {
                    this._signalDirection = Direction.IN;
                }
                else
                {
                    this._signalDirection = Direction.OUT;
                }

                this.FetchSignalDetails(tempString, tempIedView, out this._allowedDataTypes, out this._dataType, out this._gridVisibility, out this._signalQuantity);
                this._signalPcmDataVisibility = this.FetchSignalVisibility(actSourceSig, tempIedView, ref protocolSignals, ref gdeSignals);
                // The id key is the pin-based source key, "--" and the direction, for example
                // "3--OUT" for pin 3 as an output.
                this._signalObjOid = this.StoreGuid(signalNode, actSourceSig + "--" + this._signalDirection.ToString(), false);

                //AIM00051624: protocol extra signals are hidden
                if (this.extraProtocolSignalslist.Count > 0)
                {
                    foreach (string protocolSignal in this.extraProtocolSignalslist)
                    {
                        tempString = protocolSignal;

                        if (!String.IsNullOrEmpty(tempString))
                        {
                            if (tempString.Trim().Equals(actSourceSig.Trim()))
                            {
                                this._signalPcmDataVisibility = PCMDataVisibility.INVISIBLE;
                                break;
                            }
                        }

                    }
                }

                if (this._ISignalType_v3)
                {
                    ISignalType_v3 signalType_v3 = new Signal_v3(this._signalObjOid, this._name, this._description, this._dataType, this._displayOrder, this._formatCaption, this._type,
                     this._unitType, this._visibility, this, this._defaultValue, this._isConnectionMandatory, this._allowedDataTypes, this._signalDirection, this._signalQuantity, this._signalPcmDataVisibility, actSourceSig, _isSysPointSignal, this._udnNameRef, this._gridVisibility);
                    fnBlock_v2.AddSignal(signalType_v3);
                }
                else
                {
                    ISignalType signalType = new Signal(this._signalObjOid, this._name, this._description, this._dataType, this._displayOrder, this._formatCaption, this._type,
                     this._unitType, this._visibility, this, this._defaultValue, this._isConnectionMandatory, this._allowedDataTypes, this._signalDirection, this._signalQuantity, this._signalPcmDataVisibility, actSourceSig, _isSysPointSignal);
                    fnBlock_v2.AddSignal(signalType);
                }


            }

        }

        /// <summary>
        /// A depth-first walk that appends every leaf below parentNode to tempSignals in document
        /// order. A node with any child, a text node included, is descended into instead of being
        /// added. Unlike FindSignalsFromMenus_M9, comments are collected too and no name mapping is
        /// recorded.
        /// </summary>
        private void FindSignalsFromMenus(XmlNode parentNode, ref List<XmlNode> tempSignals)
        {
            foreach (XmlNode node in parentNode.ChildNodes)
            {
                if (node.HasChildNodes)
                {
                    FindSignalsFromMenus(node, ref tempSignals);

                }
                else
                {
                    tempSignals.Add(node);
                }
            }

        }

        /// <summary>
        /// The same walk as FindSignalsFromMenus, but comment nodes are skipped. Each leaf also
        /// gets a display name in detailedSignalNameMappings under its link attribute: the resource
        /// string for its id when that is non-empty, otherwise the raw id. A later leaf with the
        /// same link overwrites the earlier name. CreateSignalType uses these names when a signal's
        /// text equals a link value.
        /// </summary>
        private void FindSignalsFromMenus_M9(XmlNode parentNode, ref List<XmlNode> tempSignals, ResourceManager resManager)
        {

            //// AIM00054580 - To fetch signal description based on link attribute for M9
            string tempString = string.Empty;
            string linkValue = string.Empty;

            foreach (XmlNode node in parentNode.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }

                if (node.HasChildNodes)
                {
                    FindSignalsFromMenus_M9(node, ref tempSignals, resManager);
                }
                else
                {
                    tempSignals.Add(node);
                    // Every leaf reached here must carry link and id attributes; reading .Value on
                    // a missing one throws out of the walk.
                    linkValue = node.Attributes["link"].Value;
                    //FIexpert_S signals
                    if (!detailedSignalNameMappings.ContainsKey(linkValue))
                    {
                        // The key is added with a null value first; the assignment below then
                        // always replaces it with the resource string or the raw id.
                        detailedSignalNameMappings.Add(linkValue, null);
                    }

                    if (!string.IsNullOrEmpty(resManager.GetString(node.Attributes["id"].Value)))
                    {
                        detailedSignalNameMappings[linkValue] = resManager.GetString(node.Attributes["id"].Value);
                    }
                    else
                    {
                        detailedSignalNameMappings[linkValue] = node.Attributes["id"].Value;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first child at each level is examined. If it has children the search moves into
        /// it; otherwise the current node is returned, since that leaf's ParentNode is parentNode
        /// itself. For A &gt; B &gt; C with C childless, FindRightMenu(A) returns B, and a node
        /// with no children is returned as is.
        /// </summary>
        private XmlNode FindRightMenu(XmlNode parentNode)
        {
            foreach (XmlNode node in parentNode.ChildNodes)
            {
                if (node.HasChildNodes)
                {
                    return FindRightMenu(node);
                }
                else
                {
                    return node.ParentNode;
                }
            }
            return parentNode;
        }

        /// <summary>
        /// Also follows only the first child. While that child has children, the current node's id
        /// attribute is added and the walk moves into the child, so ids run from outermost to
        /// innermost. For X &gt; Y &gt; Z, with Z having no child nodes at all, only X's id is
        /// collected. Every node on the chain must carry an id attribute.
        /// </summary>
        private void FindCategory(XmlNode parentNode, ref List<string> catList)
        {
            foreach (XmlNode node in parentNode.ChildNodes)
            {
                if (node.HasChildNodes)
                {
                    catList.Add(node.ParentNode.Attributes["id"].Value);
                    FindCategory(node, ref catList);
                    return;
                }
                else
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Drops trailing integer parts one at a time and returns the last underscore-separated
        /// part that is not an integer. For example, "FN_Settings_3" gives "Settings", and a name
        /// without an underscore is returned whole.
        /// </summary>
        private string GetCategoryFromName(string funcName)
        {

            int tempInt = 0;
            char underscore = '_';
            string tempFuncName = funcName;
            string modFuncName = funcName.Substring(funcName.LastIndexOf(underscore) + 1);
            while (int.TryParse(modFuncName.Replace(underscore.ToString(), string.Empty), out tempInt))
            {
                try
                {
                    tempFuncName = tempFuncName.Substring(0, tempFuncName.LastIndexOf(underscore));
                    // The next part is taken from the shortened name, e.g. "A_B_1_2" gives "1"
                    // and then "B".
                    modFuncName = tempFuncName.Substring(tempFuncName.LastIndexOf(underscore) + 1);
                }
                catch
                {
                    // If no underscore remains, Substring throws on -1; the loop stops with the
                    // part found so far.
                    new PCMToolMessage("Problematic category encountered in typedata.", Category.WARNING);
                    break;
                }
            }
            return modFuncName;
        }
        /// <summary>
        /// Walks every commonSA:Name element of a Function node in the IED's FB description section
        /// and returns a map from each function key to one category name. The key is the next
        /// sibling's name attribute, "+", and the category part of the Name text; sibling name FN
        /// with text FN_Settings_2 gives "FN+Settings". The out dictionaries gather names, IEC and
        /// ANSI names, descriptions and structure paths under that key, keeping the first entry per
        /// key.
        /// </summary>
        private Dictionary<string, string> GetFunctionCategories(String fileLocation, ResourceManager resManager, string iedVersion, out Dictionary<string, string> functionNames, out Dictionary<string, string> functionDescs, out Dictionary<string, string> functionStructurePaths, ResourceManager resManager_IEC, ResourceManager resManager_ANSI, out Dictionary<string, string> functionNames_IEC, out Dictionary<string, string> functionNames_ANSI, out Dictionary<Guid, string> sysFunctionsDic, out Dictionary<string, string> sysFuncIntTypeNameDic, out Dictionary<Guid, List<XmlNode>> sysSignalsDic, out Dictionary<string, string> sysFbRevisionDic)
        {
            string category;
            string tempFuncId = string.Empty;
            string tempFuncDescId = string.Empty;
            string tempFuncStructurePath = string.Empty;
            string tempFuncName = string.Empty;
            string tempCategory_IEC = string.Empty;
            string tempCategory_ANSI = string.Empty;
            string funcNameForConversion = string.Empty;
            char underscore = '_';
            string backslash = @"\";
            string plus = "+";
            string idAttribute = "id";
            string nameAttribute = "name";
            string descIdAttribute = "descId";
            string settingString = "Settings";

            XmlNodeList settingFuncsList;
            XmlNode tempSysFuncNodeForFetchingSignals = null;
            List<String> tempCatList = new List<string>();
            string temp_funcId = string.Empty;
            string tempSingleCategory = string.Empty;
            Dictionary<string, string> functionIdCategoryMapping = new Dictionary<string, string>();
            Dictionary<string, string> functionNameIdMappings = new Dictionary<string, string>();
            Dictionary<string, string> functionDescIdMappings = new Dictionary<string, string>();
            Dictionary<string, string> functionCategories = new Dictionary<string, string>();
            Dictionary<string, string> predefFuncCategoryMappings = new Dictionary<string, string>();

            sysFunctionsDic = new Dictionary<Guid, string>();
            sysFuncIntTypeNameDic = new Dictionary<string, string>();
            sysSignalsDic = new Dictionary<Guid, List<XmlNode>>();
            sysFbRevisionDic = new Dictionary<string, string>();
            string funcIntTypeName = string.Empty;
            string funcNodeId = string.Empty;
            bool isF1NameIndexUnderConfigrationWithID = true;
            functionNames = new Dictionary<string, string>();
            functionNames_IEC = new Dictionary<string, string>();
            functionNames_ANSI = new Dictionary<string, string>();
            functionDescs = new Dictionary<string, string>();
            functionStructurePaths = new Dictionary<string, string>();

            string functionCategory_IEC = string.Empty;
            
            string tempCategoryName = string.Empty;
            string originalFunctionNameWithID = string.Empty;

            // An exception outside the per-function try ends the walk, and the categories gathered
            // so far are returned.
            try
            {
                // Both detailed signal maps are emptied before any function is processed, so
                // entries recorded earlier, including those from FindSignalsFromMenus_M9, are
                // lost.
                detailedSignalNameMappings.Clear();
                detailedSignalDescMappings.Clear();
                //list contains v1.2 category mapping GetFunctionCategory path. If remove we cant get the proper description

                predefFuncCategoryMappings = FetchFunctionCategories(fileLocation);

                settingFuncsList = XMLHandler.GetXPathNodes(fileLocation, "/local:SCL/local:IED/local:Private[@type = 'DRAVEVIO_CommonSA_FBDescription']/*/*[@type = 'Function']/commonSA:Name");
                // When no Name element matches, every out dictionary stays empty and an empty map
                // is returned.
                if (settingFuncsList.Count > 0)
                {
                    foreach (XmlNode tempSysFuncNode in settingFuncsList)
                    {
                        funcNameForConversion = string.Empty;
                        // A failure for one function skips its remaining steps, but the loop goes
                        // on with the next Name element.
                        try
                        {

                            // The untouched Name text is kept as a second key, used below for
                            // functions whose category part is Settings.
                            originalFunctionNameWithID = tempSysFuncNode.InnerXml;
                            // Names whose last character is not an underscore, including names
                            // without one, go through GetCategoryFromName and get the full
                            // category and structure-path steps. Names ending in an underscore
                            // take the text from the second character of the last "__", or the
                            // whole text if there is none. They reach only the name, description
                            // and system-function steps.
                            if (tempSysFuncNode.InnerXml.LastIndexOf(underscore) < tempSysFuncNode.InnerXml.Length - 1)
                            {
                                tempCategoryName = GetCategoryFromName(tempSysFuncNode.InnerXml);
                                isF1NameIndexUnderConfigrationWithID = true;
                            }
                            else
                            {
                                isF1NameIndexUnderConfigrationWithID = false;
                                tempCategoryName = tempSysFuncNode.InnerXml.Substring(tempSysFuncNode.InnerXml.LastIndexOf("__") + 1);

                            }

                            // The next sibling must carry name, id and descId attributes; a
                            // missing one throws, and the per-function catch skips the rest of
                            // this function.
                            funcNameForConversion = tempSysFuncNode.NextSibling.Attributes[nameAttribute].Value + plus + tempCategoryName.ToString();

                            tempFuncId = tempSysFuncNode.NextSibling.Attributes[idAttribute].Value;

                            if (!functionNameIdMappings.ContainsKey(funcNameForConversion))
                                functionNameIdMappings.Add(funcNameForConversion, tempFuncId);

                            // The display name and the IEC and ANSI names for the function id come
                            // back through ref parameters. The display name is also kept as
                            // funcIntTypeName for structure numbering.
                            GetStringsFromResourceFiles(resManager, resManager_IEC, resManager_ANSI, tempFuncId, ref tempFuncName, ref tempCategory_IEC, ref tempCategory_ANSI);

                            if (!functionNames.ContainsKey(funcNameForConversion))
                            {
                                functionNames.Add(funcNameForConversion, tempFuncName);
                            }

                            funcIntTypeName = tempFuncName;

                            if (!functionNames_IEC.ContainsKey(funcNameForConversion))
                            {
                                functionNames_IEC.Add(funcNameForConversion, tempCategory_IEC);
                            }

                            if (!functionNames_ANSI.ContainsKey(funcNameForConversion))
                            {
                                functionNames_ANSI.Add(funcNameForConversion, tempCategory_ANSI);


                            }

                            tempFuncDescId = tempSysFuncNode.NextSibling.Attributes[descIdAttribute].Value;

                            if (!functionDescIdMappings.ContainsKey(funcNameForConversion))
                                functionDescIdMappings.Add(funcNameForConversion, tempFuncDescId);

                            // Descriptions are looked up by descId exactly, then in lower case.
                            // When both are empty, the descId is recorded once in missingFBDescs.
                            // Errors in this lookup are ignored, and nothing is looked up when
                            // resManager is null.
                            if (resManager != null)
                            {
                                try
                                {
                                    if (!functionDescs.ContainsKey(funcNameForConversion))
                                    {
                                        if (!String.IsNullOrEmpty(resManager.GetString(tempFuncDescId)))
                                        {
                                            functionDescs.Add(funcNameForConversion, resManager.GetString(tempFuncDescId));
                                        }
                                        else if (!String.IsNullOrEmpty(resManager.GetString(tempFuncDescId.ToLowerInvariant())))//ANSI 
                                        {
                                            functionDescs.Add(funcNameForConversion, resManager.GetString(tempFuncDescId.ToLowerInvariant()));
                                        }
                                        else
                                        {
                                            if (!missingFBDescs.Contains(tempFuncDescId))
                                                missingFBDescs.Add(tempFuncDescId);
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                            // For an ANSI IED, as IsAnsi judges iedNso, at a version other than A,
                            // B, C or D, the ANSI resources are passed; otherwise the default
                            // ones. This runs for every Name, including those that skip the
                            // category steps below.
                            GetSystemFunctionDetails(tempSysFuncNode, funcNameForConversion, ((IsAnsi(iedNso) && !iedVersion.Equals("A") && !iedVersion.Equals("B") && !iedVersion.Equals("C") && !iedVersion.Equals("D"))) ? resManager_ANSI : resManager, ref sysFunctionsDic, ref sysFuncIntTypeNameDic, ref sysSignalsDic, ref sysFbRevisionDic);
                            if (!isF1NameIndexUnderConfigrationWithID)
                            {
                                continue;
                            }


                            // check if F1 signals, names are under SystemFunctions, Configuration elements are proper (i.e Category exists !)
                            try
                            {
                                // The node three siblings after Name holds the category tree. The
                                // assignment needs the first two siblings to exist, and the third
                                // may still be null.
                                if (tempSysFuncNode.NextSibling != null && tempSysFuncNode.NextSibling.NextSibling != null)
                                    tempSysFuncNodeForFetchingSignals = tempSysFuncNode.NextSibling.NextSibling.NextSibling;
                            }
                            catch
                            {
                            }




                            if (tempSysFuncNodeForFetchingSignals != null)
                            {
                                // FindCategory yields the ids along the first-child chain, which
                                // are joined with backslashes, so ids Prot and Curr give
                                // "Prot\Curr". With no chain, the node's own id is the category.
                                // functionCategories takes it only when that id is non-empty,
                                // keeping the first entry per key.
                                category = string.Empty;
                                tempCatList.Clear();

                                if (tempSysFuncNodeForFetchingSignals.HasChildNodes)
                                {
                                    FindCategory(tempSysFuncNodeForFetchingSignals, ref tempCatList);
                                    //Combining function category
                                    foreach (string singleCategory in tempCatList)
                                    {
                                        if (String.IsNullOrEmpty(category)) category = singleCategory;
                                        else category = category + backslash + singleCategory;
                                    }

                                }
                                if (String.IsNullOrEmpty(category)) category = tempSysFuncNodeForFetchingSignals.Attributes[idAttribute].Value;
                                if (!String.IsNullOrEmpty(tempSysFuncNodeForFetchingSignals.Attributes[idAttribute].Value) && !functionCategories.ContainsKey(funcNameForConversion)) functionCategories.Add(funcNameForConversion, category);


                                // From here category is the function id from the sibling node,
                                // replaced by the predefined mapping for the category part when
                                // FetchFunctionCategories supplied one. It becomes the first
                                // segment of the structure path.
                                category = functionNameIdMappings[funcNameForConversion];

                                if (predefFuncCategoryMappings.ContainsKey(tempCategoryName))
                                    category = predefFuncCategoryMappings[tempCategoryName];

                                // The path starts from the functionCategories entry or else the
                                // category. It is prefixed with category and a backslash unless it
                                // already starts with it, so category Prot and stored "Curr\Ioc"
                                // give "Prot\Curr\Ioc".
                                if (!functionStructurePaths.ContainsKey(funcNameForConversion))
                                {

                                    if (functionCategories.ContainsKey(funcNameForConversion))
                                        tempFuncStructurePath = functionCategories[funcNameForConversion];
                                    else
                                        tempFuncStructurePath = category;

                                    if (!tempFuncStructurePath.StartsWith(category))
                                        tempFuncStructurePath = category + backslash + tempFuncStructurePath;

                                    functionStructurePaths.Add(funcNameForConversion, tempFuncStructurePath);
                                }

                                // A function whose category part is Settings, in any letter case,
                                // also stores its path under the untouched Name text, so both key
                                // forms can be looked up.
                                if (String.Compare(tempCategoryName, settingString, StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    if (!functionStructurePaths.ContainsKey(originalFunctionNameWithID))
                                    {
                                        if (functionCategories.ContainsKey(funcNameForConversion))
                                            tempFuncStructurePath = functionCategories[funcNameForConversion];
                                        else
                                            tempFuncStructurePath = category;

                                        if (!tempFuncStructurePath.StartsWith(category))
                                            tempFuncStructurePath = category + backslash + tempFuncStructurePath;

                                        functionStructurePaths.Add(originalFunctionNameWithID, tempFuncStructurePath);
                                    }
                                }

                                // Structure numbering receives tempFuncStructurePath with the
                                // function's display name. A failure there is reported as a
                                // warning and does not stop the category mapping below.
                                try
                                {
                                    GetNumberedStructurePath(tempFuncStructurePath, funcIntTypeName);

                                }
                                catch (Exception ex)
                                {
                                    new PCMToolException("Initializing structure numbering failed. " + ex.Message, Category.WARNING);
                                }

                                // The returned map gets one category name per key. It is the
                                // second backslash segment of the stored category when there is
                                // one, so "Prot\Curr\Ioc" and "Prot\Curr" both give "Curr".
                                // Otherwise it is the category from the id or the predefined
                                // mapping. Settings functions are mapped under the untouched Name
                                // text as well.
                                if (!String.IsNullOrEmpty(category))
                                {
                                    if (!functionIdCategoryMapping.ContainsKey(funcNameForConversion))
                                    {
                                        if (functionCategories.ContainsKey(funcNameForConversion))
                                        {
                                            if (functionCategories[funcNameForConversion].Contains(backslash))
                                            {
                                                tempSingleCategory = functionCategories[funcNameForConversion].Substring(functionCategories[funcNameForConversion].IndexOf(backslash) + 1);
                                                if (tempSingleCategory.Contains(backslash))
                                                    tempSingleCategory = tempSingleCategory.Substring(0, tempSingleCategory.IndexOf(backslash));
                                                functionIdCategoryMapping.Add(funcNameForConversion, tempSingleCategory);

                                                if (String.Compare(tempCategoryName, settingString, StringComparison.InvariantCultureIgnoreCase) == 0)
                                                {
                                                    if (!functionIdCategoryMapping.ContainsKey(originalFunctionNameWithID))
                                                        functionIdCategoryMapping.Add(originalFunctionNameWithID, tempSingleCategory);
                                                }

                                            }
                                            else
                                            {
                                                functionIdCategoryMapping.Add(funcNameForConversion, category);
                                                if (String.Compare(tempCategoryName, settingString, StringComparison.InvariantCultureIgnoreCase) == 0)
                                                {
                                                    if (!functionIdCategoryMapping.ContainsKey(originalFunctionNameWithID))
                                                        functionIdCategoryMapping.Add(originalFunctionNameWithID, category);
                                                }

                                            }
                                        }
                                        else
                                        {
                                            functionIdCategoryMapping.Add(funcNameForConversion, category);
                                            if (String.Compare(tempCategoryName, settingString, StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                if (!functionIdCategoryMapping.ContainsKey(originalFunctionNameWithID))
                                                    functionIdCategoryMapping.Add(originalFunctionNameWithID, category);
                                            }
                                        }
                                    }
                                }



                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }

            // Only keys that went through the category steps appear here; the out dictionaries can
            // hold keys this map lacks.
            return functionIdCategoryMapping;
        }


        /// <summary>
        /// Reads the siblings that follow a function Name element. The Name text is the function's
        /// internal type name, a following Node element gives the object id and revision, and a
        /// Parameters element after it lists the parameter nodes stored for that id. Every
        /// dictionary keeps the first value added for a key.
        /// </summary>
        private void GetSystemFunctionDetails(XmlNode sysFuncNode, string tempFuncName, ResourceManager resManager, ref Dictionary<Guid, string> sysFunctionsDic, ref Dictionary<string, string> sysFuncIntTypeNameDic, ref Dictionary<Guid, List<XmlNode>> sysSignalsDic, ref Dictionary<string, string> sysFbRevisionDic)
        {
            Guid FBtypeNodeId = Guid.Empty;
            Guid FBtypeOid = Guid.Empty;
            XmlNode FBTypeNode = null;
            string FBtypeName = string.Empty;
            string SysFuncTypeName = string.Empty;
            string sourceType = string.Empty;
            string attributeDesc = string.Empty;
            string DescId = string.Empty;
            bool isSysFunctionType = false;
            bool isNameEmpty = false;
            List<XmlNode> nodeList = new List<XmlNode>();

            // Only a node whose local name is Name, in any letter case, records its text in
            // sysFuncIntTypeNameDic; the sibling steps run either way.
            if (sysFuncNode.LocalName.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                FBtypeName = sysFuncNode.InnerText;
                if (!sysFuncIntTypeNameDic.ContainsKey(tempFuncName))
                {
                    sysFuncIntTypeNameDic.Add(tempFuncName, FBtypeName);
                }

            }
            if (sysFuncNode.NextSibling != null)
            {
                FBTypeNode = sysFuncNode.NextSibling;
                if (FBTypeNode.LocalName.Equals("Node", StringComparison.InvariantCultureIgnoreCase))
                {
                    // A Node without fbRevision counts as revision A. Revision A, in any letter
                    // case, stores the id under the function key alone. Any other revision uses
                    // the key, "_" and the revision, for example "FN+Settings_B", so each revision
                    // has its own key in StoreGuid.
                    sourceType = "A";
                    if (FBTypeNode.Attributes["fbRevision"] != null)
                    {
                        sourceType = FBTypeNode.Attributes["fbRevision"].Value;
                    }

                    //AIM00077341 && AIM00077342
                    if (String.Compare(sourceType, "A", StringComparison.InvariantCultureIgnoreCase) == 0)
                        FBtypeOid = StoreGuid(FBTypeNode, tempFuncName, true);
                    else
                        FBtypeOid = StoreGuid(FBTypeNode, tempFuncName + "_" + sourceType, true);

                    if (!sysFunctionsDic.ContainsKey(FBtypeOid))
                    {
                        sysFunctionsDic.Add(FBtypeOid, tempFuncName);
                    }

                    if (!sysFbRevisionDic.ContainsKey(tempFuncName))
                    {
                        sysFbRevisionDic.Add(tempFuncName, sourceType);
                    }

                }

                // The list for the id is created whenever a second sibling exists, even when it is
                // not Parameters, so an id can map to an empty list.
                if (FBTypeNode.NextSibling != null)
                {
                    FBTypeNode = FBTypeNode.NextSibling;

                    if (!sysSignalsDic.ContainsKey(FBtypeOid))
                    {
                        sysSignalsDic.Add(FBtypeOid, new List<XmlNode>());
                    }

                    if (FBTypeNode.LocalName.Equals("Parameters", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Every child is added to the list, comment nodes included. Each is also
                        // passed to FillDetailedSignalNameAndDesc with the chosen resource manager
                        // and a fresh empty string. Only non-comment children are read for their
                        // name attribute.
                        foreach (XmlNode node in FBTypeNode.ChildNodes)
                        {
                            if (node.NodeType != XmlNodeType.Comment)
                            {
                                SysFuncTypeName = node.Attributes["name"].Value;
                            }

                            sysSignalsDic[FBtypeOid].Add(node);
                            string tempAttributeDesc = string.Empty;
                            FillDetailedSignalNameAndDesc(node, ref tempAttributeDesc, resManager);
                        }
                    }
                }
            }
        }

    }
}
