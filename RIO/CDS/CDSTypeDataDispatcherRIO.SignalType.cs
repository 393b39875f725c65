/*
 * Turns one signal element from ConPack XML into a Signal_v4 and adds it to the given function
 * block. When an LN node is given, each DOI/DAI pair whose dotted path matches the signal's inner
 * text yields a signal described from the DOI. Without a match, a signal is built from the signal
 * element alone; for an IED named REF with ConPack version 1.0 or 1.1, a pin-based fallback at the
 * end builds it instead. Without an LN node the signal is treated as a logic signal, with "!"
 * spelled as "NOT". Every path fills the same instance fields as scratch values, picks the detail
 * helpers by IED version, registers a GUID through StoreGuid and consumes its pin from the
 * caller's protocolSignals list.
 */
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using System.Xml;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    /// <summary>
    /// Loads CDS type data from a file containing XML
    /// </summary>
    public partial class CDSTypeDataDispatcherRIO : ProgressReportingDispatcher, IPCMCDSTypeData
    {
        /// <summary>
        /// Creates signal types from ConPack XML
        /// </summary>
        private void CreateSignalType(string signalTypes, int type, ref FunctionBlockType fnBlock, XmlNode signalNode, XmlNode lnNode, string actBlockName, ResourceManager resManager, ref List<string> protocolSignals, bool isStatic, ref List<string> gdeSignals)
        {
            // Set to true once a path adds a signal; the check after the DOI loop and the check at
            // the end both use it to decide whether a fallback signal is still needed.
            bool isSignalTypeAdded = false;
            string tStr = "";
            string pinName = string.Empty;
            string view = string.Empty;
            // The optional view attribute is passed only to the second detail call in each path;
            // when it is absent those calls receive an empty string.
            if (signalNode.Attributes["view"] != null)
            {
                view = signalNode.Attributes["view"].Value;
            }
            // A null lnNode selects the logic-signal branch below, which adds exactly one signal
            // without consulting the fallbacks.
            if (lnNode != null)
            {
                foreach (XmlNode DOINode in lnNode.ChildNodes)
                {
                    // Element names are compared case-sensitively, so children named differently
                    // in case, such as "doi", are skipped.
                    if (string.Compare(DOINode.Name, "DOI", StringComparison.InvariantCulture) == 0)
                    {
                        foreach (XmlNode DAINode in DOINode.ChildNodes)
                        {
                            if (string.Compare(DAINode.Name, "DAI", StringComparison.InvariantCulture) == 0)
                            {
                                // tStr holds the LN prefix here and is reset before each DAI, so
                                // an absent or empty prefix adds nothing to the path.
                                tStr = "";
                                // DOINode.ParentNode is lnNode itself, so prefix, lnClass and inst
                                // are read from the LN element.
                                if (DOINode.ParentNode.Attributes["prefix"] != null && !string.IsNullOrEmpty(DOINode.ParentNode.Attributes["prefix"].Value))
                                {
                                    tStr = DOINode.ParentNode.Attributes["prefix"].Value;
                                }
                                // Builds "<grandparent inst>.<prefix><lnClass><LN inst>.<DOI
                                // name>.<DAI name>" and compares it case-insensitively with the
                                // signal text. For example, grandparent inst "LD0", no prefix,
                                // lnClass "GGIO", inst "1", DOI "Ind1" and DAI "stVal" give
                                // "LD0.GGIO1.Ind1.stVal". The loop does not stop on a match, so
                                // each matching DAI adds its own signal.
                                if (string.Compare(
                                                string.Format("{0}.{1}{2}{3}.{4}.{5}", DOINode.ParentNode.ParentNode.Attributes["inst"].Value, tStr, DOINode.ParentNode.Attributes["lnClass"].Value, DOINode.ParentNode.Attributes["inst"].Value, DOINode.Attributes["name"].Value, DAINode.Attributes["name"].Value),
                                                signalNode.InnerText, StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // From here on tStr only receives the Type attribute further
                                    // down.
                                    tStr = "";
                                    // The display name is looked up in the resources first by the
                                    // Name attribute as written, then in lower case, and otherwise
                                    // the raw attribute is used. For example, Name "Trip" tries
                                    // "Trip", then "trip", then falls back to "Trip".
                                    if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value)))
                                    {
                                        _name = resManager.GetString(signalNode.Attributes["Name"].Value);
                                    }
                                    else if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value.ToLowerInvariant())))
                                    {
                                        _name = resManager.GetString(signalNode.Attributes["Name"].Value.ToLowerInvariant());
                                    }
                                    else
                                    {
                                        _name = signalNode.Attributes["Name"].Value;
                                    }
                                    // A DOI without a desc attribute makes .Value throw here, and
                                    // the catch records the message and uses the signal text as
                                    // the description. A desc that is also a resource key is
                                    // replaced by its resource text.
                                    try
                                    {
                                        if (string.IsNullOrEmpty(resManager.GetString(DOINode.Attributes["desc"].Value)))
                                        {
                                            _description = DOINode.Attributes["desc"].Value;
                                        }
                                        else
                                        {
                                            _description = resManager.GetString(DOINode.Attributes["desc"].Value);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        new PCMToolMessage(string.Format("CreateSignalType : {0}", ex.Message), DRAVEVIO.PCM.Utility.Logging.Category.Exception);
                                        _description = signalNode.InnerText;
                                    }
                                    // Ensures a non-null description before the apostrophe check
                                    // below calls Contains on it.
                                    if (_description == null)
                                    {
                                        _description = "";
                                    }
                                    // The signal text, which equals the matched DAI path up to
                                    // case, becomes the pin name used as GUID key and for the
                                    // protocolSignals and gdeSignals lookups.
                                    pinName = signalNode.InnerText;
                                    // This starting value is replaced by the out values of the
                                    // detail calls below.
                                    _dataType = 1;
                                    // Each path increments the counter exactly once per signal it
                                    // creates.
                                    signalTypeCounter++;
                                    // A Pin that is not an integer, such as "A1", leaves
                                    // _displayOrder at 0. A missing Pin attribute throws instead.
                                    int.TryParse(signalNode.Attributes["Pin"].Value, out _displayOrder);
                                    if (DOINode.Attributes["desc"] != null)
                                    {
                                        // The caption joins the DOI description and the DAI name,
                                        // for example "Breaker position, stVal".
                                        _formatCaption = DOINode.Attributes["desc"].Value + ", " + DAINode.Attributes["name"].Value;
                                    }
                                    else
                                    {
                                        // Without desc the caption is only the DAI name, for
                                        // example "stVal".
                                        _formatCaption = DAINode.Attributes["name"].Value;
                                    }
                                    _unitType = 1;
                                    _visibility = 1;
                                    _type = type;
                                    // Default and Type are required in this path, because a
                                    // missing attribute makes .Value throw. The logic-signal paths
                                    // fall back to "1" for Default.
                                    _defaultValue = signalNode.Attributes["Default"].Value;
                                    _isConnectionMandatory = false;
                                    tStr = signalNode.Attributes["Type"].Value;
                                    // Type 0 means input, and every other value, including
                                    // negative ones, gives an output.
                                    if (_type == 0)
                                    {
                                        _signalDirection = Direction.Input;
                                    }
                                    else
                                    {
                                        _signalDirection = Direction.Output;
                                    }
                                    // Version.Parse compares the parts as numbers, so "1.5" takes
                                    // the older FetchSignalDetails while "1.10" counts as newer
                                    // than "1.6". A version string without a minor part, such as
                                    // "2", makes Parse throw. The two helpers take their out
                                    // arguments in different orders.
                                    if (System.Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(iedNso)) < new Version("1.6"))
                                    {
                                        FetchSignalDetails(signalNode, out _allowedDataTypes, out _dataType, out _signalQuantity);
                                    }
                                    else
                                    {
                                        FetchSigTypeDetails(signalNode, out _dataType, out _allowedDataTypes, out _signalQuantity);
                                    }

                                    //In the StoreGuid method, the Signalname and its direction are concatenated and saved as a dictionary.
                                    //In this case, the key is the concatenation the signal name and its direction,
                                    //and the value is the GUID. This is done to distinguish between input and output signals
                                    //with the same name.
                                    _signalObjOid = StoreGuid(signalNode, pinName + "--" + _signalDirection.ToString(), false);
                                    //Checking whether the signal is a static (select,force)or dynamic(select,command unforce,command force) signal
                                    if (!isStatic)
                                    {
                                        // Non-static signals get every visibility option, and
                                        // static ones get a fixed set that the steps below may
                                        // trim or extend.
                                        _signalPcmDataVisibility = PCMDataVisibility.OptionAll;
                                    }
                                    else
                                    {
                                        _signalPcmDataVisibility = PCMDataVisibility.Force | PCMDataVisibility.Select | PCMDataVisibility.Size | PCMDataVisibility.Command | PCMDataVisibility.Unforce;
                                    }

                                    //when the name or description contains "'", then the connection will not be copied to IEC            
                                    if (_name.Contains("'"))
                                    {
                                        _name = _name.Replace("'", "");
                                    }
                                    if (_description.Contains("'"))
                                    {
                                        _description = _description.Replace("'", "");
                                    }
                                    // protocolSignals belongs to the caller, so a matched pin is
                                    // consumed from it. List.Remove drops only the first
                                    // occurrence, so a later signal with the same pin finds it
                                    // only if it was listed twice; otherwise that signal loses
                                    // Force.
                                    if (protocolSignals.Contains(pinName))
                                    {
                                        protocolSignals.Remove(pinName);
                                    }
                                    else
                                    {
                                        // The Force check keeps the subtraction from running when
                                        // the bit is already clear; subtracting an unset flag
                                        // would change other bits instead of clearing it.
                                        if ((_signalPcmDataVisibility & PCMDataVisibility.Force) != 0)//Removing Force from PCMDataVisibility if signal is not mapped to protocol signal.
                                        {
                                            _signalPcmDataVisibility -= 4; //Remove Force visibility
                                        }
                                    }

                                    // This view-aware call also fills _gridVisibility. Its out
                                    // values replace those of the first call, so they are the ones
                                    // passed to Signal_v4.
                                    if (System.Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(iedNso)) < new Version("1.6"))
                                    {
                                        FetchSignalDetails(signalNode, view, out _allowedDataTypes, out _dataType, out _gridVisibility, out _signalQuantity);
                                    }
                                    else
                                    {
                                        FetchSigTypeDetails(signalNode, view, out _dataType, out _allowedDataTypes, out _gridVisibility, out _signalQuantity);
                                    }

                                    // Json is set only for pins listed in gdeSignals, and for all
                                    // other pins it is cleared behind the same guard against
                                    // subtracting an unset flag.
                                    if (gdeSignals.Contains(pinName))
                                    {
                                        _signalPcmDataVisibility |= PCMDataVisibility.Json;
                                    }
                                    else if ((_signalPcmDataVisibility & PCMDataVisibility.Json) != 0)
                                    {
                                        _signalPcmDataVisibility -= PCMDataVisibility.Json;
                                    }

                                    // The constructor receives the scratch fields, which keep this
                                    // signal's values until the next path or call overwrites them.
                                    ISignalType signal = new Signal_v4(_signalObjOid, _name, _description, _dataType, _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, pinName, true, Guid.Empty, _gridVisibility, true);
                                    // fnBlock is passed by ref, but only AddSignal is called on it
                                    // and the reference itself is never replaced.
                                    fnBlock.AddSignal(signal);
                                    isSignalTypeAdded = true;
                                }
                            }
                        }
                    }
                }
                // Reached when no DAI of the LN produced a path equal to the signal text.
                if (!isSignalTypeAdded)
                {
                    // For an IED named REF (in any case) with ConPack version 1.0 or 1.1 this
                    // block is skipped. isSignalTypeAdded then stays false, and the pin-based
                    // fallback at the end builds the signal.
                    if (!(string.Compare(iedName, "REF", StringComparison.InvariantCultureIgnoreCase) == 0
                          && (string.Compare(_connpackVersion, "1.1", StringComparison.InvariantCultureIgnoreCase) == 0
                          || string.Compare(_connpackVersion, "1.0", StringComparison.InvariantCultureIgnoreCase) == 0)))
                    {

                        tStr = "";
                        // Same three-step resource lookup for the name as in the match path.
                        if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value)))
                        {
                            _name = resManager.GetString(signalNode.Attributes["Name"].Value);
                        }
                        else if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value.ToLowerInvariant())))
                        {
                            _name = resManager.GetString(signalNode.Attributes["Name"].Value.ToLowerInvariant());
                        }
                        else
                        {
                            _name = signalNode.Attributes["Name"].Value;
                        }
                        // Without a DOI match there is no desc, so the signal text serves as the
                        // description and, below, as the caption.
                        _description = signalNode.InnerText;
                        if (_description == null)
                        {
                            _description = "";
                        }
                        pinName = signalNode.InnerText;
                        _dataType = 1;
                        signalTypeCounter++;
                        int.TryParse(signalNode.Attributes["Pin"].Value, out _displayOrder);
                        // The caption is copied before apostrophes are stripped from the
                        // description.
                        _formatCaption = _description;
                        _unitType = 1;
                        _visibility = 1;
                        _type = type;
                        _defaultValue = signalNode.Attributes["Default"].Value;
                        _isConnectionMandatory = false;
                        tStr = signalNode.Attributes["Type"].Value;
                        if (_type == 0)
                        {
                            _signalDirection = Direction.Input;
                        }
                        else
                        {
                            _signalDirection = Direction.Output;
                        }
                        // Same version switch as in the match path: the older helper below 1.6,
                        // otherwise FetchSigTypeDetails.
                        if (Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(iedNso)) < new Version("1.6"))
                        {
                            FetchSignalDetails(signalNode, out _allowedDataTypes, out _dataType, out _signalQuantity);
                        }
                        else
                        {
                            FetchSigTypeDetails(signalNode, out _dataType, out _allowedDataTypes, out _signalQuantity);
                        }

                        //In the StoreGuid method, the Signalname and its direction are concatenated and saved as a dictionary.
                        //In this case, the key is the concatenation the signal name and its direction,
                        //and the value is the GUID. This is done to distinguish between input and output signals
                        //with the same name.
                        _signalObjOid = StoreGuid(signalNode, pinName + "--" + _signalDirection.ToString(), false);
                        //Checking whether the signal is a static (select,force)or dynamic(select,command unforce,command force) signal
                        if (!isStatic)
                        {
                            _signalPcmDataVisibility = PCMDataVisibility.OptionAll;
                        }
                        else
                        {
                            _signalPcmDataVisibility = PCMDataVisibility.Force | PCMDataVisibility.Select | PCMDataVisibility.Size | PCMDataVisibility.Command | PCMDataVisibility.Unforce;
                        }

                        //when the name or description contains "'", then the connection will not be copied to IEC            
                        if (_name.Contains("'"))
                        {
                            _name = _name.Replace("'", "");
                        }
                        if (_description.Contains("'"))
                        {
                            _description = _description.Replace("'", "");
                        }
                        // As in the match path, a pin found in protocolSignals is consumed;
                        // otherwise Force is dropped.
                        if (protocolSignals.Contains(pinName))
                        {
                            protocolSignals.Remove(pinName);
                        }
                        else
                        {
                            if ((_signalPcmDataVisibility & PCMDataVisibility.Force) != 0)//Removing Force from PCMDataVisibility if signal is not mapped to protocol signal.
                            {
                                _signalPcmDataVisibility -= 4; //Remove Force visibility
                            }
                        }
                        // The view-aware call supplies _gridVisibility and replaces the earlier
                        // out values.
                        if (Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(iedNso)) < new Version("1.6"))
                        {
                            FetchSignalDetails(signalNode, view, out _allowedDataTypes, out _dataType, out _gridVisibility, out _signalQuantity);
                        }
                        else
                        {
                            FetchSigTypeDetails(signalNode, view, out _dataType, out _allowedDataTypes, out _gridVisibility, out _signalQuantity);
                        }

                        if (gdeSignals.Contains(pinName))
                        {
                            _signalPcmDataVisibility |= PCMDataVisibility.Json;
                        }
                        else if ((_signalPcmDataVisibility & PCMDataVisibility.Json) != 0)
                        {
                            _signalPcmDataVisibility -= PCMDataVisibility.Json;

                        }

                        // Built like the match-path signal, but all values come only from the
                        // signal element.
                        ISignalType signal = new Signal_v4(_signalObjOid, _name, _description, _dataType, _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, pinName, true, Guid.Empty, _gridVisibility, true);
                        fnBlock.AddSignal(signal);
                        isSignalTypeAdded = true;
                    }
                }
            }
            else
            {
                // In the logic-signal branch "!" is spelled out in the name, for example
                // "!Blocked" becomes "NOTBlocked".
                _name = signalNode.Attributes["Name"].Value;

                if (_name.Contains("!"))
                {
                    _name = _name.Replace("!", "NOT");
                }
                // An empty signal text gives a description from the parent's Name and the Pin, for
                // example parent "AND1" with Pin "3" gives "AND1.3".
                if (string.IsNullOrEmpty(signalNode.InnerText))
                {
                    _description = signalNode.ParentNode.Attributes["Name"].Value + "." + signalNode.Attributes["Pin"].Value;
                }
                else
                {
                    _description = signalNode.InnerText;
                }
                // The pin name is the signal text when present, else the Pin attribute. Unlike the
                // description, it keeps any "!".
                if (string.IsNullOrEmpty(signalNode.InnerText))
                {
                    pinName = signalNode.Attributes["Pin"].Value;
                }
                else
                {
                    pinName = signalNode.InnerText;
                }
                if (_description.Contains("!"))
                {
                    _description = _description.Replace("!", "NOT");
                }
                _dataType = 1;
                signalTypeCounter++;
                int.TryParse(signalNode.Attributes["Pin"].Value, out _displayOrder);
                _formatCaption = "Logic signal";
                _unitType = 1;
                _visibility = 1;
                _type = type;
                if (signalNode.Attributes["Default"] != null)
                    _defaultValue = signalNode.Attributes["Default"].Value;
                else
                    _defaultValue = "1"; // Default value

                _isConnectionMandatory = false;
                tStr = signalNode.Attributes["Type"].Value;
                if (_type == 0)
                {
                    _signalDirection = Direction.Input;
                }
                else
                {
                    _signalDirection = Direction.Output;
                }

                if (Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(iedNso)) < new Version("1.6"))
                {
                    FetchSignalDetails(signalNode, out _allowedDataTypes, out _dataType, out _signalQuantity);
                }
                else
                {
                    FetchSigTypeDetails(signalNode, out _dataType, out _allowedDataTypes, out _signalQuantity);
                }

                //In the StoreGuid method, the Signalname and its direction are concatenated and saved as a dictionary.
                //In this case, the key is the concatenation the signal name and its direction,
                //and the value is the GUID. This is done to distinguish between input and output signals
                //with the same name.
                _signalObjOid = StoreGuid(signalNode, pinName + "--" + _signalDirection.ToString(), false);
                // Logic signals get the fixed Read, SVG and Size set regardless of isStatic.
                _signalPcmDataVisibility = PCMDataVisibility.Read | PCMDataVisibility.SVG | PCMDataVisibility.Size;

                // The pin is still consumed from protocolSignals here, so later lookups for it no
                // longer find it.
                if (protocolSignals.Contains(pinName))
                {
                    protocolSignals.Remove(pinName);
                }
                else
                {
                    if ((_signalPcmDataVisibility & PCMDataVisibility.Force) != 0)//Removing Force from PCMDataVisibility if signal is not mapped to protocol signal.
                    {
                        _signalPcmDataVisibility -= 4; //Remove Force visibility
                    }
                }

                if (Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(iedNso)) < new Version("1.6"))
                {
                    FetchSignalDetails(signalNode, view, out _allowedDataTypes, out _dataType, out _gridVisibility, out _signalQuantity);
                }
                else
                {
                    FetchSigTypeDetails(signalNode, view, out _dataType, out _allowedDataTypes, out _gridVisibility, out _signalQuantity);
                }

                // Json follows membership in gdeSignals, as in the other paths.
                if (gdeSignals.Contains(pinName))
                {
                    _signalPcmDataVisibility |= PCMDataVisibility.Json;
                }
                else if ((_signalPcmDataVisibility & PCMDataVisibility.Json) != 0)
                {
                    _signalPcmDataVisibility -= PCMDataVisibility.Json;

                }

                ISignalType signal = new Signal_v4(_signalObjOid, _name, _description, _dataType, _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, pinName, true, Guid.Empty, _gridVisibility, true);
                fnBlock.AddSignal(signal);
                // Setting the flag here means the fallback below never runs when lnNode is null.
                isSignalTypeAdded = true;
            }
            // Runs only when lnNode was given, no DAI matched, and the REF with ConPack 1.0 or 1.1
            // case skipped the second block. Every other path has set the flag by now.
            if (!isSignalTypeAdded)
            {
                _name = signalNode.Attributes["Name"].Value;

                if (_name.Contains("!"))
                {
                    _name = _name.Replace("!", "NOT");
                }
                // Description, caption and pin name all come from the parent's Name and the Pin
                // attribute, with "!" spelled "NOT" in the description and pin name. For example,
                // parent "AND1" with Pin "2" gives description "AND1.2" and pin "2".
                _description = signalNode.ParentNode.Attributes["Name"].Value + "." + signalNode.Attributes["Pin"].Value;
                if (_description.Contains("!"))
                {
                    _description = _description.Replace("!", "NOT");
                }
                pinName = signalNode.Attributes["Pin"].Value;
                if (pinName.Contains("!"))
                {
                    pinName = pinName.Replace("!", "NOT");
                }
                _dataType = 1;
                signalTypeCounter++;
                // _displayOrder is parsed from the raw Pin, so a Pin of "!1" yields 0 while
                // pinName becomes "NOT1".
                int.TryParse(signalNode.Attributes["Pin"].Value, out _displayOrder);
                _formatCaption = signalNode.ParentNode.Attributes["Name"].Value;
                _unitType = 1;
                _visibility = 1;
                _type = type;
                if (signalNode.Attributes["Default"] != null)
                    _defaultValue = signalNode.Attributes["Default"].Value;
                else
                    _defaultValue = "1"; // Default value

                _isConnectionMandatory = false;
                tStr = signalNode.Attributes["Type"].Value;
                if (_type == 0)
                {
                    _signalDirection = Direction.Input;
                }
                else
                {
                    _signalDirection = Direction.Output;
                }

                if (Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(iedNso)) < new Version("1.6"))
                {
                    FetchSignalDetails(signalNode, out _allowedDataTypes, out _dataType, out _signalQuantity);
                }
                else
                {
                    FetchSigTypeDetails(signalNode, out _dataType, out _allowedDataTypes, out _signalQuantity);
                }

                //In the StoreGuid method, the Signalname and its direction are concatenated and saved as a dictionary.
                //In this case, the key is the concatenation the signal name and its direction,
                //and the value is the GUID. This is done to distinguish between input and output signals
                //with the same name.
                _signalObjOid = StoreGuid(signalNode, pinName + "--" + _signalDirection.ToString(), false);
                // Same fixed visibility as the logic-signal branch, independent of isStatic.
                _signalPcmDataVisibility = PCMDataVisibility.Read | PCMDataVisibility.SVG | PCMDataVisibility.Size;

                if (protocolSignals.Contains(pinName))
                {
                    protocolSignals.Remove(pinName);
                }
                else
                {
                    if ((_signalPcmDataVisibility & PCMDataVisibility.Force) != 0)//Removing Force from PCMDataVisibility if signal is not mapped to protocol signal.
                    {
                        _signalPcmDataVisibility -= 4; //Remove Force visibility
                    }
                }
                // As in the other paths, this call sets _gridVisibility and the data type details
                // that reach Signal_v4.
                if (Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(iedNso)) < new Version("1.6"))
                {
                    FetchSignalDetails(signalNode, view, out _allowedDataTypes, out _dataType, out _gridVisibility, out _signalQuantity);
                }
                else
                {
                    FetchSigTypeDetails(signalNode, view, out _dataType, out _allowedDataTypes, out _gridVisibility, out _signalQuantity);
                }

                if (gdeSignals.Contains(pinName))
                {
                    _signalPcmDataVisibility |= PCMDataVisibility.Json;
                }
                else if ((_signalPcmDataVisibility & PCMDataVisibility.Json) != 0)
                {
                    _signalPcmDataVisibility -= PCMDataVisibility.Json;

                }

                // The fallback signal uses the same argument layout as the others, filled from the
                // pin-based values above.
                ISignalType signal = new Signal_v4(_signalObjOid, _name, _description, _dataType, _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory, _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, pinName, true, Guid.Empty, _gridVisibility, true);
                fnBlock.AddSignal(signal);
            }
        }
    }
}
