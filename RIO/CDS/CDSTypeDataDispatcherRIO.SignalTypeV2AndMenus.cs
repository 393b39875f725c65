/*
 * Turns one XML signal description into a signal type on a function block, and walks menu trees to
 * gather leaf nodes and category ids. CreateSignalType takes one of four paths. A logical-node
 * path matches the signal text against DOI children, and a fallback covers unmatched text. A
 * logic-signal path runs when no logical node is given, and a pin-based path runs only for iedName
 * REF with _connpackVersion 1.0 or 1.1. Each path stages its values in shared instance fields,
 * reads version-dependent details, stores a GUID and ends with one AddSignal call. FindRightMenu
 * and FindCategory follow only the first child at each level.
 */
#define STATISTICS
using System;
using System.Collections.Generic;
using System.Text;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using System.Linq;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    /// <summary>
    /// This class is derived from ProgressReportingDispatcher and IPCMCDSTypeData
    /// </summary>
    public partial class CDSTypeDataDispatcherRIO : ProgressReportingDispatcher, IPCMCDSTypeData
    {
        #region private methods
#pragma warning disable IDE0060 // Remove unused parameter
        /// <summary>
        /// Builds one signal from signalNode and adds it to fnBlockV2; type 0 gives an input and
        /// any other value an output. The Name, Pin and Type attributes are read on every path. Pin
        /// must parse as an integer because it becomes the display order. The _name, _description
        /// and other staging fields are overwritten on each call, so afterwards they hold the last
        /// signal built. protocolSignals and gdeSignals are only handed on to
        /// FetchSignalVisibility.
        /// </summary>
        private void CreateSignalType(string signalTypes, int type, ref FunctionBlockType_v2 fnBlockV2, XmlNode signalNode, XmlNode lnNode, string actBlockName, System.Resources.ResourceManager resManager, ref List<string> protocolSignals, bool isStatic, ref List<string> gdeSignals)
#pragma warning restore IDE0060 // Remove unused parameter
        {
            // Stays false only when no DOI matches; the later branches test it to decide whether a
            // fallback signal is still needed.
            bool signalFound = false;
            string prefix = "";
            string typeString;
            string doin = "";
            // Optional view attribute, empty when absent; it is passed to the detail and
            // visibility lookups.
            string view = string.Empty;
            bool easyGooseEnable = false;
            if (signalNode.Attributes["view"] != null)
            {
                view = signalNode.Attributes["view"].Value;
            }
            // With a logical node the signal is looked up among its DOI children; without one it
            // is built as a plain logic signal.
            if (lnNode != null)
            {
                // Builds the reference prefix handed to GetSignalName: parent inst, a dot, the
                // optional prefix, lnClass, inst and a trailing dot. For example, parent inst A,
                // prefix P, lnClass X and inst 1 give A.PX1.
                StringBuilder sb = new StringBuilder();
                sb.Append(lnNode.ParentNode.Attributes["inst"].Value);
                sb.Append(".");
                // A missing or empty prefix attribute leaves prefix as the empty string, so
                // nothing is inserted between the dot and lnClass.
                if (lnNode.Attributes["prefix"] != null && !string.IsNullOrEmpty(lnNode.Attributes["prefix"].Value))
                {
                    prefix = lnNode.Attributes["prefix"].Value;
                }
                sb.Append(prefix);
                sb.Append(lnNode.Attributes["lnClass"].Value);
                sb.Append(lnNode.Attributes["inst"].Value);
                sb.Append(".");
                XmlNode temp = null;
                XmlNode dToi = null;

                // The third dot-separated part of the signal text, or an empty string when there
                // is none. doiName is not used further.
                string doiName = signalNode.InnerText.Split('.').Length > 2 ? signalNode.InnerText.Split('.')[2] : string.Empty;
                // Stops at the first DOI child that GetSignalName accepts; children with other
                // names, compared without regard to case, are skipped.
                foreach (XmlNode child in lnNode.ChildNodes)
                {
                    if (child.Name.Equals("DOI", StringComparison.InvariantCultureIgnoreCase))
                    {
                        temp = child;
                        signalFound = GetSignalName(child, signalNode.InnerText, sb.ToString());
                        if (signalFound)
                        {
                            dToi = child;
                            break;
                        }
                    }


                }
                // temp holds the last DOI examined. When a match was found it is the same node as
                // dToi, so the desc and name read below come from the matched DOI.
                XmlNode doiNode = temp;

                if (signalFound)
                {
                    typeString = "";
                    // Name lookup order is the resource string for the exact Name, then the one
                    // for its lower-case form, then the raw attribute. An empty resource string
                    // counts as not found.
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
                    // A missing desc attribute makes this block throw. The exception is logged
                    // through PCMToolMessage and the signal text becomes the description instead.
                    try
                    {
                        // When the resource manager has no text for the desc value, the raw desc
                        // value is used as the description.
                        if (string.IsNullOrEmpty(resManager.GetString(doiNode.Attributes["desc"].Value)))
                        {
                            _description = doiNode.Attributes["desc"].Value;
                        }
                        else _description = resManager.GetString(doiNode.Attributes["desc"].Value);
                    }
                    catch (Exception ex)
                    {
                        _ = new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(string.Format("CreateSignalType: {0}", ex.Message), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                        _description = signalNode.InnerText;
                    }
                    // Keeps the Contains calls further down from running on null.
                    if (_description == null)
                    {
                        _description = "";
                    }
                    doin = signalNode.InnerText;

                    // Provisional value only; FetchSignalDetails or FetchSigTypeDetails overwrites
                    // it below through an out parameter.
                    _dataType = 1;
                    // Each completed call takes exactly one of the four paths, so this counter
                    // rises by one per signal added.
                    signalTypeCounter++;
#pragma warning disable IDE0054 // Use compound assignment
                    _displayOrder = int.Parse(signalNode.Attributes["Pin"].Value);
#pragma warning restore IDE0054 // Use compound assignment


                    // The caption joins the DOI description and DOI name; for example, desc Mode
                    // and name Mod give "Mode, Mod". Without desc, only the name is used.
                    if (doiNode.Attributes["desc"] != null)
                    {
                        _formatCaption = doiNode.Attributes["desc"].Value + ", " + dToi.Attributes["name"].Value;
                    }
                    else
                    {
                        _formatCaption = dToi.Attributes["name"].Value;
                    }
                    _unitType = 1;
                    _visibility = 1;
                    _type = type;
                    _defaultValue = "0";

                    if (signalNode.Attributes["Default"] != null)
                    {
                        _defaultValue = signalNode.Attributes["Default"].Value;
                    }

                    _isConnectionMandatory = false;


                    typeString = signalNode.Attributes["Type"].Value;

                    // Type 0 means input; every other value, negative ones included, means output.
                    if (_type == 0)
                    {
                        _signalDirection = Direction.Input;
                    }
                    else
                    {
                        _signalDirection = Direction.Output;
                    }

                    // IED versions below 1.6 use FetchSignalDetails and later ones use
                    // FetchSigTypeDetails. The two take data type and allowed types in swapped out
                    // positions, so keep the arguments matched when editing. Version compares
                    // numerically, so 1.10 counts as newer than 1.6.
                    if (new Version(ConPackUtilitiesRIO.GetIEDVersion(iedNso))
                        < (new Version("1.6")))
                    {
                        FetchSignalDetails(signalNode,view, out _allowedDataTypes, out _dataType,out _gridVisibility, out _signalQuantity);
                    }
                    else
                    {
                        FetchSigTypeDetails(signalNode,view, out _dataType, out _allowedDataTypes, out _gridVisibility, out _signalQuantity);
                    }

                    // Visibility is keyed on doin, which here is the signal text.
                    _signalPcmDataVisibility = FetchSignalVisibility(doin, view, ref protocolSignals, ref gdeSignals);
                    // The GUID key is doin, then "--", then the direction name; for example, X as
                    // an output gives X--Output. The same text used as input and as output
                    // therefore gets two separate keys.
                    _signalObjOid = StoreGuid(signalNode, doin + "--" + _signalDirection.ToString(), false);

                    // Apostrophes are stripped from name and description in both logical-node
                    // branches; the logic and pin-based paths keep them.
                    if (_name.Contains("'"))
                    {
                        _name = _name.Replace("'", "");
                    }
                    if (_description.Contains("'"))
                    {
                        _description = _description.Replace("'", "");
                    }

                    // Export and the EasyGoose check apply when the signal has an EasyGooseName
                    // attribute or its parent's Name does not contain GOOSE (case-sensitive).
                    // Otherwise easyGooseEnable stays false. The parent must carry a Name
                    // attribute.
                    if (signalNode.Attributes["EasyGooseName"] != null || !signalNode.ParentNode.Attributes["Name"].Value.Contains("GOOSE"))
                    {
                        _signalPcmDataVisibility |= PCMDataVisibility.ExportConfigFile; //Enable Maptool option in Hierarchy Explorer
                        // Called after ExportConfigFile is added, so GetSigEasyGooseSupport
                        // receives the widened visibility.
                        easyGooseEnable = GetSigEasyGooseSupport(doin, _signalDirection, _signalPcmDataVisibility);
                    }
                    else
                    {
                        easyGooseEnable = false;
                    }

                    // Signal_v4 also receives _udnNameRef, _gridVisibility and easyGooseEnable;
                    // the plain Signal constructor takes none of them.
                    if (_ISignalType_v4)
                    {
                        DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.ISignalType tempSignal = new Signal_v4(_signalObjOid, _name, _description, _dataType,
                            _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory,
                        _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, doin, true, _udnNameRef, _gridVisibility, easyGooseEnable);
                        fnBlockV2.AddSignal(tempSignal);
                    }
                    else
                    {
                        DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.ISignalType tempSignal = new Signal(_signalObjOid, _name, _description, _dataType,
                            _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory,
                        _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, doin, true);
                        fnBlockV2.AddSignal(tempSignal);
                    }

                    signalFound = true;

                }

                // Fallback for unmatched signal text. It is skipped for iedName REF (any case)
                // with _connpackVersion 1.0 or 1.1. That leaves signalFound false and sends the
                // signal to the pin-based block at the end.
                if (!signalFound && !(string.Compare(iedName, "REF", StringComparison.InvariantCultureIgnoreCase) == 0 && (string.Compare(_connpackVersion, "1.1", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(_connpackVersion, "1.0", StringComparison.InvariantCultureIgnoreCase) == 0)))
                {
                    typeString = "";
                    if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value)))
                    {
                        _name = resManager.GetString(signalNode.Attributes["Name"].Value);
                    }
                    else if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value.ToLowerInvariant())))
                    {
                        _name = resManager.GetString(signalNode.Attributes["Name"].Value.ToLowerInvariant());
                    }
                    else
                        _name = signalNode.Attributes["Name"].Value;

                    // Unlike the matched path, description and caption both come straight from the
                    // signal text, with no resource lookup for the description.
                    _description = signalNode.InnerText;
                    if (_description == null)
                    {
                        _description = "";
                    }
                    doin = signalNode.InnerText;

                    _dataType = 1;
                    signalTypeCounter++;
#pragma warning disable IDE0054 // Use compound assignment
                    _displayOrder = int.Parse(signalNode.Attributes["Pin"].Value);
#pragma warning restore IDE0054 // Use compound assignment
                    _formatCaption = _description;
                    _unitType = 1;
                    _visibility = 1;
                    _type = type;
                    // As in the matched branch, Default is optional here and falls back to "0".
                    _defaultValue = signalNode.Attributes["Default"] != null ? signalNode.Attributes["Default"].Value : "0";
                    _isConnectionMandatory = false;

                    typeString = signalNode.Attributes["Type"].Value;
                    if (_type == 0)
                    {
                        _signalDirection = Direction.Input;
                    }
                    else
                    {
                        _signalDirection = Direction.Output;
                    }

                    if (new Version(ConPackUtilitiesRIO.GetIEDVersion(iedNso))
                        < (new Version("1.6")))
                    {
                        FetchSignalDetails(signalNode, view, out _allowedDataTypes, out _dataType, out _gridVisibility, out _signalQuantity);
                    }
                    else
                    {
                        FetchSigTypeDetails(signalNode, view, out _dataType, out _allowedDataTypes, out _gridVisibility, out _signalQuantity);
                    }

                    _signalPcmDataVisibility = FetchSignalVisibility(doin, view, ref protocolSignals, ref gdeSignals);
                    _signalObjOid = StoreGuid(signalNode, doin + "--" + _signalDirection.ToString(), false);
                    if (_name.Contains("'"))
                    {
                        _name = _name.Replace("'", "");
                    }
                    if (_description.Contains("'"))
                    {
                        _description = _description.Replace("'", "");
                    }

                    if (signalNode.Attributes["EasyGooseName"] != null || !signalNode.ParentNode.Attributes["Name"].Value.Contains("GOOSE"))
                    {
                        _signalPcmDataVisibility |= PCMDataVisibility.ExportConfigFile; //Enable Maptool option in Hierarchy Explorer
                        easyGooseEnable = GetSigEasyGooseSupport(doin, _signalDirection, _signalPcmDataVisibility);
                    }
                    else
                    {
                        easyGooseEnable = false;
                    }
                    if (_ISignalType_v4)
                    {
                        DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.ISignalType tempSignal = new Signal_v4(_signalObjOid, _name, _description, _dataType,
                            _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory,
                        _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, doin, true, _udnNameRef, _gridVisibility, easyGooseEnable);
                        fnBlockV2.AddSignal(tempSignal);
                    }
                    else
                    {
                        DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.ISignalType tempSignal = new Signal(_signalObjOid, _name, _description, _dataType,
                            _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory,
                        _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, doin, true);
                        fnBlockV2.AddSignal(tempSignal);
                    }
                    signalFound = true;


                }
            }
            else
            {
                // Logic-signal path: the name gets no resource lookup, and every ! in it becomes
                // NOT, so !X becomes NOTX.
                _name = signalNode.Attributes["Name"].Value;
                if (_name.Contains("!"))
                {
                    _name = _name.Replace("!", "NOT");
                }
                // Empty signal text makes the description parent Name, a dot and Pin, and makes
                // doin the Pin alone; for example, parent B with pin 3 gives B.3 and 3.
                if (string.IsNullOrEmpty(signalNode.InnerText))
                {
                    _description = signalNode.ParentNode.Attributes["Name"].Value + "." + signalNode.Attributes["Pin"].Value;
                }
                else
                {
                    _description = signalNode.InnerText;
                }
                if (string.IsNullOrEmpty(signalNode.InnerText))
                {
                    doin = signalNode.Attributes["Pin"].Value;
                }
                else
                {
                    doin = signalNode.InnerText;
                }
                // Only the description is rewritten here; a ! in doin taken from the signal text
                // is kept as is.
                if (_description.Contains("!"))
                {
                    _description = _description.Replace("!", "NOT");
                }
                _dataType = 1;
                signalTypeCounter++;
#pragma warning disable IDE0054 // Use compound assignment
                _displayOrder = int.Parse(signalNode.Attributes["Pin"].Value);
#pragma warning restore IDE0054 // Use compound assignment
                // Fixed caption, unlike the other paths, which derive it from the DOI, the signal
                // text or the parent Name.
                _formatCaption = "Logic signal";
                _unitType = 1;
                _visibility = 1;
                _type = type;
                // Default falls back to 1 here and in the pin-based path, whereas the logical-node
                // paths fall back to 0.
                if (signalNode.Attributes["Default"] != null)
                {
                    _defaultValue = signalNode.Attributes["Default"].Value;
                }
                else
                {
                    _defaultValue = "1";
                }
                _isConnectionMandatory = false;

                typeString = signalNode.Attributes["Type"].Value;
                if (_type == 0)
                {
                    _signalDirection = Direction.Input;
                }
                else
                {
                    _signalDirection = Direction.Output;
                }

                if (new Version(ConPackUtilitiesRIO.GetIEDVersion(iedNso))
                        < (new Version("1.6")))
                {
                    FetchSignalDetails(signalNode, view, out _allowedDataTypes, out _dataType, out _gridVisibility, out _signalQuantity);
                }
                else
                {
                    FetchSigTypeDetails(signalNode, view, out _dataType, out _allowedDataTypes, out _gridVisibility, out _signalQuantity);
                }

                _signalPcmDataVisibility = FetchSignalVisibility(doin, view, ref protocolSignals, ref gdeSignals);
                _signalObjOid = StoreGuid(signalNode, doin + "--" + _signalDirection.ToString(), false);

                // As in the other branches, either EasyGooseName or a non-GOOSE parent is enough.
                if (signalNode.Attributes["EasyGooseName"] != null || !signalNode.ParentNode.Attributes["Name"].Value.Contains("GOOSE"))
                {
                    _signalPcmDataVisibility |= PCMDataVisibility.ExportConfigFile; //Enable Maptool option in Hierarchy Explorer
                    easyGooseEnable = GetSigEasyGooseSupport(doin, _signalDirection, _signalPcmDataVisibility);
                }
                else
                {
                    easyGooseEnable = false;
                }
                if (_ISignalType_v4)
                {
                    DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.ISignalType tempSignal = new Signal_v4(_signalObjOid, _name, _description, _dataType,
                        _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory,
                    _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, doin, true, _udnNameRef, _gridVisibility, easyGooseEnable);
                    fnBlockV2.AddSignal(tempSignal);
                }
                else
                {
                    DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.ISignalType tempSignal = new Signal(_signalObjOid, _name, _description, _dataType,
                        _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory,
                    _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, doin, true);
                    fnBlockV2.AddSignal(tempSignal);
                }
                // Marks the signal as built so the pin-based block below does not add a second
                // one.
                signalFound = true;
            }

            // Reached only with a logical node, no DOI match and the REF case excluded above;
            // every other path has set signalFound.
            if (!signalFound)
            {
                _name = signalNode.Attributes["Name"].Value;
                if (_name.Contains("!"))
                {
                    _name = _name.Replace("!", "NOT");
                }
                // The description is parent Name, a dot and Pin, and the caption below is the
                // parent Name. doin is the Pin value itself, with each ! replaced by NOT.
                _description = signalNode.ParentNode.Attributes["Name"].Value + "." + signalNode.Attributes["Pin"].Value;
                if (_description.Contains("!"))
                {
                    _description = _description.Replace("!", "NOT");
                }
                doin = signalNode.Attributes["Pin"].Value;
                if (doin.Contains("!"))
                {
                    doin = doin.Replace("!", "NOT");
                }
                _dataType = 1;
                signalTypeCounter++;
#pragma warning disable IDE0054 // Use compound assignment
                _displayOrder = int.Parse(signalNode.Attributes["Pin"].Value);
#pragma warning restore IDE0054 // Use compound assignment
                _formatCaption = signalNode.ParentNode.Attributes["Name"].Value;
                _unitType = 1;
                _visibility = 1;
                _type = type;
                if (signalNode.Attributes["Default"] != null)
                {
                    _defaultValue = signalNode.Attributes["Default"].Value;
                }
                else
                {
                    _defaultValue = "1";
                }
                _isConnectionMandatory = false;
                typeString = signalNode.Attributes["Type"].Value;
                if (_type == 0)
                {
                    _signalDirection = Direction.Input;
                }
                else
                {
                    _signalDirection = Direction.Output;
                }

                if (new Version(ConPackUtilitiesRIO.GetIEDVersion(iedNso))
                        < (new Version("1.6")))
                {
                    FetchSignalDetails(signalNode, view, out _allowedDataTypes, out _dataType, out _gridVisibility, out _signalQuantity);
                }
                else
                {
                    FetchSigTypeDetails(signalNode, view, out _dataType, out _allowedDataTypes, out _gridVisibility, out _signalQuantity);
                }

                _signalPcmDataVisibility = FetchSignalVisibility(doin, view, ref protocolSignals, ref gdeSignals);
                _signalObjOid = StoreGuid(signalNode, doin + "--" + _signalDirection.ToString(), false);

                if (signalNode.Attributes["EasyGooseName"] != null || !signalNode.ParentNode.Attributes["Name"].Value.Contains("GOOSE"))
                {
                    _signalPcmDataVisibility |= PCMDataVisibility.ExportConfigFile; //Enable Maptool option in Hierarchy Explorer
                    easyGooseEnable = GetSigEasyGooseSupport(doin, _signalDirection, _signalPcmDataVisibility);
                }
                else
                {
                    easyGooseEnable = false;
                }
                if (_ISignalType_v4)
                {
                    DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.ISignalType tempSignal = new Signal_v4(_signalObjOid, _name, _description, _dataType,
                        _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory,
                    _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, doin, true, _udnNameRef, _gridVisibility, easyGooseEnable);
                    fnBlockV2.AddSignal(tempSignal);
                }
                else
                {
                    DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.ISignalType tempSignal = new Signal(_signalObjOid, _name, _description, _dataType,
                        _displayOrder, _formatCaption, _type, _unitType, _visibility, this, _defaultValue, _isConnectionMandatory,
                    _allowedDataTypes, _signalDirection, _signalQuantity, _signalPcmDataVisibility, doin, true);
                    fnBlockV2.AddSignal(tempSignal);
                }
            }
        }


        /// <summary>
        /// Depth-first collection of leaves in document order: a node with children is descended
        /// into, and a node without any is appended. Text nodes count as children, so an element
        /// holding text is descended into, and its text node is what gets appended.
        /// </summary>
        private void FindSignalsFromMenus(XmlNode parentNode, ref List<XmlNode> tempSignals)
        {
            foreach (XmlNode menu in parentNode.ChildNodes)
            {
                if (menu.HasChildNodes)
                {
                    FindSignalsFromMenus(menu, ref tempSignals);
                }
                else
                {
                    tempSignals.Add(menu);
                }
            }
        }

        /// <summary>
        /// Follows only the first child at each level and returns the deepest node whose first
        /// child has no children. For example, A containing B containing a leaf returns B.
        /// </summary>
        private XmlNode FindRightMenu(XmlNode parentNode)
        {
            foreach (XmlNode menu in parentNode.ChildNodes)
            {
                if (menu.HasChildNodes)
                {
                    // Returning inside the loop means later siblings are never examined.
                    return FindRightMenu(menu);
                }
                else
                {
                    return menu.ParentNode;
                }
            }
            // Reached only when parentNode has no children, in which case it is returned
            // unchanged.
            return parentNode;
        }

        /// <summary>
        /// Walks the same first-child chain as FindRightMenu and appends, top-down, the id of each
        /// node on it whose first child has children. For example, A (id a) containing B (id b)
        /// containing a leaf gives [a]; B, the node FindRightMenu returns, is not added. Each node
        /// added must carry an id attribute.
        /// </summary>
        private void FindCategory(XmlNode parentNode, ref List<String> catList)
        {
            foreach (XmlNode menu in parentNode.ChildNodes)
            {
                if (menu.HasChildNodes)
                {
                    catList.Add(menu.ParentNode.Attributes["id"].Value);
                    FindCategory(menu, ref catList);
                    // Both branches return on the first child, so later siblings never contribute
                    // ids.
                    return;
                }
                else
                    return;
            }

        }
        #endregion
    }
}
