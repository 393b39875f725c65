/*
 * Builds the signal definitions that a function block type exposes, and numbers structure paths so
 * that repeated names stay distinct. CreateSignalType does most of the work: it matches a
 * connectivity-package signal node against the DOI/DAI elements under an optional ln node, fills
 * the shared instance fields (_name, _description, _dataType and the rest) step by step, asks
 * FetchSignalDetails for the data-type codes and quantity, then builds a Signal from those fields
 * and adds it to the function block. Visibility comes from the isStatic flag and from two name
 * lists: protocolSignals is consumed, with each matched name removed, while gdeSignals is only
 * read. GetNumberedStructurePath keeps per-depth numbering tables in structureNumbering and
 * funcStructureNumbering across calls, so its results depend on the order of calls.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;


namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// FI Tiger CDSDispatcher
    /// </summary> 
    public partial class CDSTypeDataDispatcher : IPCMCDSTypeData
    {


        /// <summary>
        /// Turns a backslash-separated path into a numbered one. Each segment gets a suffix "{n}",
        /// where n is the order in which that segment name was first seen at that depth. A "{n}"
        /// for the function block name, counted at the depth of the last segment, is then appended.
        /// The tables persist between calls. Example from empty tables: "A\B" with block "F" gives
        /// "A{0}\B{0}{0}". A later "A\C" with block "G" gives "A{0}\C{1}{1}", because C is the
        /// second name seen at depth 1.
        /// </summary>
        private string GetNumberedStructurePath(string structurePath, string _fnBlockName)
        {
            // Only a backslash splits segments; a forward slash stays inside a segment name.
            char[] pathSeparator = { '\\' };
            // Ends up as the index of the last segment, which selects the depth table used for the
            // function block number.
            int idxForFunctionBlock = 0;
            string output = "";
            // Null or empty paths come back unchanged and leave both tables untouched.
            if (string.IsNullOrEmpty(structurePath))
                return structurePath;
            try
            {
                // Split keeps empty segments, so "A\" yields "A" and "". The empty string then
                // gets its own number at depth 1 like any other name.
                string[] structurePathSegments = structurePath.Split(pathSeparator);


                for (int idx = 0; idx < structurePathSegments.Length; idx++)
                {
                    // A table already exists for this depth. The else branch grows
                    // structureNumbering by one, which is enough because depths are visited in
                    // order from zero.
                    if (idx < structureNumbering.Count)
                    {
                        // A segment name seen before at this depth reuses its stored numbered
                        // form, so it keeps the suffix it got first.
                        if (structureNumbering[idx].ContainsKey(structurePathSegments[idx]))
                        {
                            output += structureNumbering[idx][structurePathSegments[idx]];
                            // A separator is written only between segments, never after the last
                            // one, so the function block suffix attaches directly to the final
                            // segment.
                            if (structurePathSegments.Length > (idx + 1))
                                output += "\\";
                        }
                        else
                        {
                            // The new number is the table's count before adding, so suffixes at
                            // one depth run 0, 1, 2 in order of first appearance, whatever the
                            // parent segment is.
                            structureNumbering[idx].Add(structurePathSegments[idx], structurePathSegments[idx] + "{" + structureNumbering[idx].Count + "}");
                            output += structureNumbering[idx][structurePathSegments[idx]];
                            if (structurePathSegments.Length > (idx + 1))
                                output += "\\";
                        }
                    }
                    else
                    {
                        // At this point Count equals idx, so the new dictionary lands exactly at
                        // index idx and the first name at this depth becomes "name{0}".
                        structureNumbering.Add(new Dictionary<string, string>());
                        structureNumbering[idx].Add(structurePathSegments[idx], structurePathSegments[idx] + "{" + structureNumbering[idx].Count + "}");
                        output += structureNumbering[idx][structurePathSegments[idx]];
                        if (structurePathSegments.Length > (idx + 1))
                            output += "\\";
                    }
                    // Overwritten on every pass; after the loop it holds the segment count minus
                    // one.
                    idxForFunctionBlock = idx;
                }
                // Function block names are numbered in a separate table per depth, so a block's
                // number does not depend on the segment numbers.
                if (funcStructureNumbering.Count > idxForFunctionBlock)
                {
                    if (funcStructureNumbering[idxForFunctionBlock].ContainsKey(_fnBlockName))
                    {
                        output += funcStructureNumbering[idxForFunctionBlock][_fnBlockName];
                    }
                    else
                    {
                        // As with segments, a new block name takes the current count; for example,
                        // the third distinct block at this depth gets "{2}". The stored value is
                        // only the suffix, without the name.
                        funcStructureNumbering[idxForFunctionBlock].Add(_fnBlockName, "{" + funcStructureNumbering[idxForFunctionBlock].Count + "}");
                        output += funcStructureNumbering[idxForFunctionBlock][_fnBlockName];
                    }
                }
                else
                {
                    // Appends idxForFunctionBlock + 1 empty tables, whatever the current count, so
                    // index idxForFunctionBlock exists before the Add below.
                    for (int idx = 0; idx <= idxForFunctionBlock; idx++)
                    {
                        funcStructureNumbering.Add(new Dictionary<string, string>());
                    }
                    funcStructureNumbering[idxForFunctionBlock].Add(_fnBlockName, "{" + funcStructureNumbering[idxForFunctionBlock].Count + "}");
                    output += funcStructureNumbering[idxForFunctionBlock][_fnBlockName];
                }
            }
            catch (Exception ex)
            {
                // On any exception, such as a null block name rejected by the dictionary, the
                // unnumbered input path is returned. Entries already added to the tables during
                // this call stay in place.
                PCMToolMessage toolMessage = new PCMToolMessage("Getting structurepath numbering failed. " + ex.Message, Category.UnHandledException);
                return structurePath;
            }
            return output;
        }

        /// <summary>
        /// This method will fetch signal details like its datatype, quantity and all allowed data types
        /// </summary>
        /// <param name="signalDataType">Its the VHD signal data type</param>
        /// <param name="allowedDataTypes">Holds all the signal types which are allowed for the signal</param>
        /// <param name="dataType">It holds the PCM600 data type for the signal</param>
        /// <param name="signalQuantity">It holds the quantity of the signal</param>
        private void FetchSignalDetails(String signalDataType,
            out int[] allowedDataTypes,
            out int dataType,
            out Quantity signalQuantity
            )
        {
            // Maps a type name to a data-type code, a one-element allowed list and a quantity.
            // Matching is case-sensitive, so "boolean" or a null string falls to default.
            switch (signalDataType)
            {
                #region case of BOOLEAN signal

                case "BOOLEAN":
                    {
                        // In every branch the allowed list holds only the same code that dataType
                        // gets, so a signal accepts no type other than its own.
                        allowedDataTypes = new int[] { 0x00000001 };
                        dataType = 0x00000001;
                        // Only BOOLEAN and the default case give Quantity.Digital; every other
                        // listed type gets Quantity.Any.
                        signalQuantity = Quantity.Digital;
                        break;
                    }

                #endregion case of BOOLEAN signal

                #region case of INT32 signal

                case "INT32":
                    {
                        allowedDataTypes = new int[] { 0x00000002 };
                        dataType = 0x00000002;
                        signalQuantity = Quantity.Any;
                        break;
                    }

                #endregion case of INT32 signal

                #region case of VisString255 signal

                case "VisString255":
                    {
                        allowedDataTypes = new int[] { 0x00000005 };
                        dataType = 0x00000005;
                        signalQuantity = Quantity.Any;
                        break;
                    }

                #endregion case of VisString255 signal

                #region case of Enum signal

                case "Enum":
                    {
                        allowedDataTypes = new int[] { 0x00000006 };
                        dataType = 0x00000006;
                        signalQuantity = Quantity.Any;
                        break;
                    }

                #endregion case of Enum signal

                #region case of INT32U signal

                case "INT32U":
                    {
                        allowedDataTypes = new int[] { 0x00000007 };
                        dataType = 0x00000007;
                        signalQuantity = Quantity.Any;
                        break;
                    }

                #endregion case of INT32U signal

                #region case of INT8 signal

                case "INT8":
                    {
                        allowedDataTypes = new int[] { 0x00000008 };
                        dataType = 0x00000008;
                        signalQuantity = Quantity.Any;
                        break;
                    }

                #endregion case of INT8 signal

                #region case of FLOAT32 signal

                case "FLOAT32":
                    {
                        // FLOAT32 takes 0x00000004, so the codes do not follow the order of the
                        // cases. Keep each case's list and dataType equal when editing.
                        allowedDataTypes = new int[] { 0x00000004 };
                        dataType = 0x00000004;
                        signalQuantity = Quantity.Any;
                        break;
                    }

                #endregion case of FLOAT32 signal

                #region case of Dbpos signal

                case "Dbpos":
                    {
                        allowedDataTypes = new int[] { 0x0000000C };
                        dataType = 0x0000000C;
                        signalQuantity = Quantity.Any;
                        break;
                    }

                #endregion
                #region case of Unsupported signal

                // Unknown type names are not rejected. They come back with the BOOLEAN code and
                // Digital quantity, so callers cannot tell them apart from real booleans by these
                // outputs.
                default:
                    {
                        allowedDataTypes = new int[] { 0x00000001 };
                        dataType = 0x00000001;
                        signalQuantity = Quantity.Digital;
                        break;
                    }
                #endregion
            }
        }

        /// <summary>
        /// This method will fetch signal details like its datatype, view visibility,
        /// quantity and all allowed data types
        /// </summary>
        /// <param name="signalDataType">Its the VHD signal data type</param>
        /// <param name="allowedDataTypes">Holds all the signal types which are allowed for the signal</param>
        /// <param name="dataType">It holds the PCM600 data type for the signal</param>
        /// <param name="gridVisibility">Its the visibility of the signal in the structure view</param>
        /// <param name="signalQuantity">It holds the quantity of the signal</param>

        private void FetchSignalDetails(String signalDataType,
            String view,
            out int[] allowedDataTypes,
            out int dataType,
            out int gridVisibility,
            out Quantity signalQuantity
            )
        {
            // Data type, allowed list and quantity come from the three-output overload, which
            // keeps both overloads consistent; this one only adds the grid visibility value.
            FetchSignalDetails(signalDataType,
                out allowedDataTypes,
                out dataType,
                out signalQuantity
            );

            // Zero is the starting value, and it stays for VisString255 and for unknown types
            // outside the GOOSE view.
            gridVisibility = 0;

            #region case of pure GOOSE signals

            // String.Equals is ordinal and case-sensitive, and a null view throws
            // NullReferenceException here. In the GOOSE view every type, even VisString255 or an
            // unknown one, gets 0x00000008 and the per-type switch is skipped.
            if (view.Equals("GOOSE"))
            {
                gridVisibility = 0x00000008;
            }

            #endregion case of pure GOOSE signals

            #region Fetching grid visibility for
            else
            {
                switch (signalDataType)
                {
                    #region case of BOOLEAN signal

                    // BOOLEAN is the only type with grid value 0x00000013; the other listed
                    // numeric, Enum and Dbpos types share 0x00000054.
                    case "BOOLEAN":
                        {
                            gridVisibility = 0x00000013;
                            break;
                        }
                    #endregion case of BOOLEAN signal
                    #region case of INT32 signal

                    case "INT32":
                        {
                            gridVisibility = 0x00000054;
                            break;
                        }

                    #endregion case of INT32 signal

                    #region case of VisString255 signal
                    // No assignment is made in this case, so the zero set before the switch is
                    // kept.
                    case "VisString255":
                        {
                            //PCM600 does not support VisibleString, hence skipping it.
                            break;
                        }

                    #endregion case of VisString255 signal

                    #region case of Enum signal
                    case "Enum":
                        {
                            gridVisibility = 0x00000054;
                            break;
                        }
                    #endregion case of Enum signal

                    #region case of INT32U signal
                    case "INT32U":
                        {
                            gridVisibility = 0x00000054;
                            break;
                        }
                    #endregion case of INT32U signal

                    #region case of INT8 signal
                    case "INT8":
                        {
                            gridVisibility = 0x00000054;
                            break;
                        }
                    #endregion case of INT8 signal

                    #region case of FLOAT32 signal
                    case "FLOAT32":
                        {
                            gridVisibility = 0x00000054;
                            break;
                        }
                    #endregion case of FLOAT32 signal

                    #region case of Dbpos signal
                    case "Dbpos":
                        {
                            gridVisibility = 0x00000054;
                            break;
                        }

                    #endregion
                    #region case of Unsupported signal
                    // Unsupported type names in non-GOOSE views get zero, the same as
                    // VisString255.
                    default:
                        {
                            gridVisibility = 0x00000000;
                            break;
                        }
                        #endregion
                }
            }
            #endregion Fetching grid visibility for ....
        }

        /// <summary>
        /// This method will fetch signal visibility according to the view specified.
        /// To avid unnecessary iteration over the signals we will be using the 
        /// exposedsignals and gdesignals.
        /// </summary>
        /// <param name="signalName">Its the name of the signal</param>
        /// <param name="view">Its the view description</param>
        /// <param name="protocolSignals">All signals which are exposed for the specific view</param>
        /// <param name="gdeSignals">All signals which are exposed</param>
        /// <returns></returns>
        private PCMDataVisibility FetchSignalVisibility(String signalName,
            String view
            , ref List<string> protocolSignals
            , ref List<string> gdeSignals
            )
        {
            // The starting set is configuration tool, DTT and sample chart. The view can then
            // narrow it, and list membership can widen it.
            PCMDataVisibility signalPCMDataVisibility =
                (
                PCMDataVisibility.VISIBILITY_CONFIGURATION_TOOL |
                PCMDataVisibility.VISIBILITY_DTT |
                PCMDataVisibility.VISIBILITY_SAMPLE_CHART
                );

            try
            {
                // The STA view replaces the whole starting set with nameplate only, dropping the
                // other three flags. A null view throws here.
                if (view.Equals("STA"))
                {
                    signalPCMDataVisibility = PCMDataVisibility.VISIBILITY_NAMEPLATE;
                }

                else if (view.Equals("GOOSE"))
                {
                    // XOR clears the configuration tool flag because that flag is set in the
                    // starting value on this branch, which leaves DTT and sample chart. The double
                    // cast does not change the value.
                    signalPCMDataVisibility = ((PCMDataVisibility)(PCMDataVisibility)signalPCMDataVisibility
                        ^
                        PCMDataVisibility.VISIBILITY_CONFIGURATION_TOOL);
                }

                // A null protocol list is accepted and adds nothing. gdeSignals has no such check,
                // so it must not be null.
                if (protocolSignals != null)
                {
                    // List.Contains matches names exactly and case-sensitively.
                    if (protocolSignals.Contains(signalName))
                    {
                        signalPCMDataVisibility = signalPCMDataVisibility
                            | PCMDataVisibility.VISIBILITY_LOGIC_DIAGRAM
                            | PCMDataVisibility.VISIBILITY_GRAPHICAL_DISPLAY;
                        // Removing the name consumes it. The list is passed by ref and shared with
                        // the caller, so a second call for the same name gets no logic diagram or
                        // graphical display flags unless the name was listed twice.
                        protocolSignals.Remove(signalName);
                    }
                }

                //Though the signal may not be exposed for all the protocols
                //it may be an exposed signal in one or more protocols hence
                //irrespective of whether the signal is exposed or not ...
                //we need to expose this so that it is useful for BATool.
                if (gdeSignals.Contains(signalName))
                {
                    // The gde list is only read, so every signal with a listed name gets the spec
                    // tool flag, however often it is asked for.
                    signalPCMDataVisibility = signalPCMDataVisibility |
                        PCMDataVisibility.VISIBILITY_SPECTOOL;
                }

                return signalPCMDataVisibility;
            }
            catch
            {
                // The message names the failing signal. The bare throw then rethrows the original
                // exception with its stack trace, so callers still see the failure.
                PCMToolMessage toolMessage = new PCMToolMessage("Error occured while fetching the visibility of signal -- "
                            + signalName
                            , Category.Error);
                throw;
            }
        }

        /// <summary>
        /// This method will create the signal and adds them to the FB passed to this method
        /// </summary>
        /// <param name="SignalTypes"></param>
        /// <param name="type"></param>
        /// <param name="fnBlock"></param>
        /// <param name="signalNode"></param>
        /// <param name="duplicateSignalNodeFBs"></param>
        /// <param name="lnNode"></param>
        /// <param name="actBlockName"></param>
        /// <param name="resManager"></param>
        void CreateSignalType(string SignalTypes, int type, ref FunctionBlockType fnBlock, XmlNode signalNode, List<string> duplicateSignalNodeFBs, XmlNode lnNode, string actBlockName, System.Resources.ResourceManager resManager, ref List<string> protocolSignals, bool isStatic, ref List<string> gdeSignals)
        {
            // Set once a signal has been added; it decides whether the pin-based block at the end
            // runs. There are three routes: matching DAI entries under lnNode, a node-only signal
            // when nothing under lnNode matches, and a logic signal when lnNode is null.
            Boolean isSignalFoundInSCL = false;
            // Holds the ln prefix for the current DAI. It is reset on each pass so that a prefix
            // from one ln never carries over to another.
            String PRE = string.Empty;
            // Stays false throughout and is passed unchanged to every Signal built here.
            Boolean signalTypeAppended = false;
            String signalDataType;
            // Key for the StoreGuid lookup and for both name lists. The route decides whether it
            // comes from the node text or the Pin attribute.
            String internalSignalName = string.Empty;

            // With an ln node, the signal is looked up among its DOI/DAI children; without one, it
            // is treated as a logic signal.
            if (lnNode != null)
            {
                /* Find the signalnodes in connectivity package file associated with any of the DOI node defined in SCL */
                foreach (XmlNode DOINode in lnNode.ChildNodes)
                {
                    // Element names are compared exactly, so only children named DOI, and then
                    // DAI, are considered; other child nodes are skipped.
                    if (string.Compare(DOINode.Name, "DOI", StringComparison.InvariantCulture) == 0)
                    {
                        foreach (XmlNode DAINode in DOINode.ChildNodes)
                        {
                            if (string.Compare(DAINode.Name, "DAI", StringComparison.InvariantCulture) == 0)
                            {
                                PRE = string.Empty;
                                // The prefix is taken from the DOI's parent, the ln element, and
                                // is used only when it is present and non-empty.
                                if (DOINode.ParentNode.Attributes["prefix"] != null && !String.IsNullOrEmpty(DOINode.ParentNode.Attributes["prefix"].Value))
                                    PRE = DOINode.ParentNode.Attributes["prefix"].Value;
                                // Builds "<inst of ln's parent>.<prefix><lnClass><ln inst>.<DOI
                                // name>.<DAI name>" and compares it case-insensitively with the
                                // signal node text. For example, LD0, an empty prefix, PTOC, 1, Op
                                // and general give "LD0.PTOC1.Op.general". Every one of these
                                // attributes must exist, because .Value is read without a null
                                // check.
                                if (string.Compare(DOINode.ParentNode.ParentNode.Attributes["inst"].Value + "." +
                                            PRE + DOINode.ParentNode.Attributes["lnClass"].Value +
                                            DOINode.ParentNode.Attributes["inst"].Value + "." +
                                            DOINode.Attributes["name"].Value + "." +
                                            DAINode.Attributes["name"].Value, signalNode.InnerText, StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // A match does not stop the loops; every DAI whose address
                                    // matches adds its own signal.
                                    signalDataType = string.Empty;
                                    
                                    // The display name is looked up as a resource by the exact
                                    // Name, then by the lower-cased Name, then taken from the raw
                                    // attribute. GetString returns null for a missing key, which
                                    // IsNullOrEmpty treats as no match.
                                    if (!String.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value)))
                                        _name = resManager.GetString(signalNode.Attributes["Name"].Value);
                                    else if (!String.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value.ToLowerInvariant())))
                                        _name = resManager.GetString(signalNode.Attributes["Name"].Value.ToLowerInvariant());
                                    else
                                    {
                                        _name = signalNode.Attributes["Name"].Value;
                                    }
                                   
                                    // If the DOI has no desc attribute, reading .Value throws
                                    // NullReferenceException and the catch falls back to the
                                    // signal node text. If the resource lookup returns null or an
                                    // empty string, the raw desc value is used instead.
                                    try
                                    {
                                        if (String.IsNullOrEmpty(resManager.GetString(DOINode.Attributes["desc"].Value)))
                                        {
                                            _description = DOINode.Attributes["desc"].Value;
                                        }
                                        else
                                            _description = resManager.GetString(DOINode.Attributes["desc"].Value);
                                    }
                                    catch
                                    {
                                        _description = signalNode.InnerText;
                                    }
                                    // Keeps _description non-null for the Contains call that
                                    // strips apostrophes further down.
                                    if (null == _description)
                                        _description = string.Empty;


                                    internalSignalName = signalNode.InnerText;
                                    _dataType = (int)PCMDataDirection.DATA_TYPE_BOOL;
                                    // Counts every signal built by this method across all routes.
                                    // It is a shared field and is not reset here.
                                    signalTypeCounter++;
                                    // Pin must hold an integer string, or Convert.ToInt32 throws
                                    // FormatException. A missing Pin attribute throws before that.
                                    _displayOrder = Convert.ToInt32(signalNode.Attributes["Pin"].Value);
                                    // The caption is "desc, DAI name" when the DOI has a desc; for
                                    // example, "Operate" and "general" give "Operate, general".
                                    // Otherwise it is just the DAI name.
                                    if (DOINode.Attributes["desc"] != null)
                                        _formatCaption = DOINode.Attributes["desc"].Value + ", " + DAINode.Attributes["name"].Value;
                                    else
                                        _formatCaption = DAINode.Attributes["name"].Value;
                                    _unitType = 0x00000001;
                                    _visibility = 0x00000001;
                                    _type = type;
                                    // Default and Type are required on this route, unlike the
                                    // logic routes, which fall back to "1" when Default is
                                    // missing.
                                    _defaultValue = signalNode.Attributes["Default"].Value;
                                    _isConnectionMandatory = false;
                                    signalDataType = signalNode.Attributes["Type"].Value;
                                    // Type 0 means input; any other value, including a negative
                                    // one, means output.
                                    if (_type == 0)
                                    {
                                        _signalDirection = Direction.DIRECTION_INPUT;
                                    }
                                    else
                                    {
                                        _signalDirection = Direction.DIRECTION_OUTPUT;
                                    }

                                    // Overwrites _dataType and fills the allowed types and
                                    // quantity from the Type attribute.
                                    FetchSignalDetails(signalDataType,
                                        out _allowedDataTypes,
                                        out _dataType,
                                        out _signalQuantity
                                    );
                                    // The key pairs the internal name with the direction name,
                                    // e.g. "LD0.PTOC1.Op.general--DIRECTION_OUTPUT", so the same
                                    // signal used as input and as output gets separate keys.
                                    _signalObjOid = StoreGuid(signalNode, internalSignalName + "--" + _signalDirection.ToString(), false);

                                    // Non-static blocks start from the raw mask 0x000003FF; static
                                    // blocks start from logic diagram, graphical display and
                                    // nameplate only.
                                    if (!isStatic)
                                        _signalPcmDataVisibility = (PCMDataVisibility)0x000003FF;
                                    else
                                        _signalPcmDataVisibility = PCMDataVisibility.VISIBILITY_LOGIC_DIAGRAM |
                                                PCMDataVisibility.VISIBILITY_GRAPHICAL_DISPLAY |
                                                PCMDataVisibility.VISIBILITY_NAMEPLATE;

                                    // Apostrophes are removed from the name and description, e.g.
                                    // "Trip'd" becomes "Tripd"; other characters are left alone.
                                    if (_name.Contains("'")) _name = _name.Replace("'", string.Empty);
                                    if (_description.Contains("'")) _description = _description.Replace("'", string.Empty);
                                    //Though the signal may not be exposed for all the protocols
                                    //it may be an exposed signal in one or more protocols hence
                                    //irrespective of whether the signal is exposed or not ...
                                    //we need to expose this so that it is useful for BATool.
                                    if (protocolSignals.Contains(internalSignalName))
                                        protocolSignals.Remove(internalSignalName);
                                    else
                                    {
                                        //signal is not found in any of the protocols and hence is not visible in Graphical Display and LD
                                        if ((_signalPcmDataVisibility & PCMDataVisibility.VISIBILITY_GRAPHICAL_DISPLAY) != 0)
                                        {
                                            // Subtracting the flag equals clearing it, because the
                                            // check above proves the flag is set.
                                            _signalPcmDataVisibility = (PCMDataVisibility)(_signalPcmDataVisibility - PCMDataVisibility.VISIBILITY_GRAPHICAL_DISPLAY);
                                        }
                                    }

                                    // The gde list decides the spec tool flag both ways: it is
                                    // added when the name is listed and cleared otherwise.
                                    // Whatever the starting mask held, spec tool ends up set
                                    // exactly when the name is listed.
                                    if (gdeSignals.Contains(internalSignalName))
                                        _signalPcmDataVisibility = _signalPcmDataVisibility | PCMDataVisibility.VISIBILITY_SPECTOOL;
                                    else if ((_signalPcmDataVisibility & PCMDataVisibility.VISIBILITY_SPECTOOL) != 0)
                                        _signalPcmDataVisibility = (PCMDataVisibility)(_signalPcmDataVisibility - PCMDataVisibility.VISIBILITY_SPECTOOL);

                                    // Built from the fields just filled, with this dispatcher
                                    // passed as owner; the new signal goes into the block passed
                                    // by ref.
                                    ISignalType _vhdSignal =
                                    new Signal(
                                        _signalObjOid,
                                        _name,
                                        _description,
                                        _dataType,
                                        _displayOrder,
                                        _formatCaption,
                                        _type,
                                        _unitType,
                                        _visibility,
                                        this,
                                        _defaultValue,
                                        _isConnectionMandatory,
                                        _allowedDataTypes,
                                        _signalDirection,
                                        _signalQuantity,
                                        _signalPcmDataVisibility,
                                        internalSignalName,
                                        signalTypeAppended);
                                    fnBlock.AddSignal(_vhdSignal);

                                    // Marks success so that neither the node-only route nor the
                                    // pin-based block adds a second signal.
                                    isSignalFoundInSCL = true;
                                }
                            }
                        }
                    }
                }

                // Reached only when no DAI under the ln node matched the signal node text.
                if (!isSignalFoundInSCL) /* Include the signal if its not falling under supported LN types */
                {
                    // For iedName REF with _connpackVersion 1.0 or 1.1 (compared
                    // case-insensitively), this route is skipped and the flag stays false, so the
                    // pin-based block at the end builds the signal instead. Every other device and
                    // version builds a node-only signal here.
                    if (!((string.Compare(iedName, "REF", StringComparison.InvariantCultureIgnoreCase) == 0)
                        && ((string.Compare(_connpackVersion, "1.1", StringComparison.InvariantCultureIgnoreCase) == 0)
                        || (string.Compare(_connpackVersion, "1.0", StringComparison.InvariantCultureIgnoreCase) == 0))))

                    {
                        signalDataType = string.Empty;
                        
                        if (!String.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value)))
                            _name = resManager.GetString(signalNode.Attributes["Name"].Value);
                        else if (!String.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value.ToLowerInvariant())))
                            _name = resManager.GetString(signalNode.Attributes["Name"].Value.ToLowerInvariant());
                        else
                        {
                            _name = signalNode.Attributes["Name"].Value;
                        }
                        // With no matched DOI, the description, and below it the caption, both
                        // come from the signal node text.
                        _description = signalNode.InnerText;
                        if (null == _description)
                            _description = string.Empty;

                        internalSignalName = signalNode.InnerText;
                        _dataType = (int)PCMDataDirection.DATA_TYPE_BOOL;
                        signalTypeCounter++;
                        _displayOrder = Convert.ToInt32(signalNode.Attributes["Pin"].Value);
                        _formatCaption = _description;
                        _unitType = 0x00000001;
                        _visibility = 0x00000001;
                        _type = type;
                        _defaultValue = signalNode.Attributes["Default"].Value;
                        _isConnectionMandatory = false;
                        signalDataType = signalNode.Attributes["Type"].Value;
                        if (_type == 0)
                        {
                            _signalDirection = Direction.DIRECTION_INPUT;
                        }
                        else
                        {
                            _signalDirection = Direction.DIRECTION_OUTPUT;
                        }

                        FetchSignalDetails(signalDataType,
                            out _allowedDataTypes,
                            out _dataType,
                            out _signalQuantity
                        );
                        // Uses the same key scheme as the DAI route, so a node-only signal and a
                        // DAI-matched signal with the same text and direction share a key.
                        _signalObjOid = StoreGuid(signalNode, internalSignalName + "--" + _signalDirection.ToString(), false);

                        // The starting visibility and the list handling below match the DAI route
                        // exactly.
                        if (!isStatic)
                            _signalPcmDataVisibility = (PCMDataVisibility)0x000003FF;
                        else
                            _signalPcmDataVisibility = PCMDataVisibility.VISIBILITY_LOGIC_DIAGRAM |
                    PCMDataVisibility.VISIBILITY_GRAPHICAL_DISPLAY |
                    PCMDataVisibility.VISIBILITY_NAMEPLATE;

                        if (_name.Contains("'")) _name = _name.Replace("'", string.Empty);
                        if (_description.Contains("'")) _description = _description.Replace("'", string.Empty);
                        //Though the signal may not be exposed for all the protocols
                        //it may be an exposed signal in one or more protocols hence
                        //irrespective of whether the signal is exposed or not ...
                        //we need to expose this so that it is useful for BATool.
                        if (protocolSignals.Contains(internalSignalName))
                            protocolSignals.Remove(internalSignalName);
                        else
                        {
                            //signal is not found in any of the protocols and hence is not visible in Graphical Display and LD
                            if ((_signalPcmDataVisibility & PCMDataVisibility.VISIBILITY_GRAPHICAL_DISPLAY) != 0)
                            {
                                _signalPcmDataVisibility = (PCMDataVisibility)(_signalPcmDataVisibility - PCMDataVisibility.VISIBILITY_GRAPHICAL_DISPLAY);
                            }
                        }

                        if (gdeSignals.Contains(internalSignalName))
                            _signalPcmDataVisibility = _signalPcmDataVisibility | PCMDataVisibility.VISIBILITY_SPECTOOL;
                        else if ((_signalPcmDataVisibility & PCMDataVisibility.VISIBILITY_SPECTOOL) != 0)
                            _signalPcmDataVisibility = (PCMDataVisibility)(_signalPcmDataVisibility - PCMDataVisibility.VISIBILITY_SPECTOOL);

                        ISignalType _vhdSignal =
                        new Signal(
                            _signalObjOid,
                            _name,
                            _description,
                            _dataType,
                            _displayOrder,
                            _formatCaption,
                            _type,
                            _unitType,
                            _visibility,
                            this,
                            _defaultValue,
                            _isConnectionMandatory,
                            _allowedDataTypes,
                            _signalDirection,
                            _signalQuantity,
                            _signalPcmDataVisibility,
                            internalSignalName,
                            signalTypeAppended);
                        fnBlock.AddSignal(_vhdSignal);

                        // Set so that the pin-based block below does not add the signal again.
                        isSignalFoundInSCL = true;
                    }
                }
            }
            else
            {

                // Logic route: there is no ln node, so names come straight from the connectivity
                // node, and "!" is spelled out; for example, "!BLK" becomes "NOTBLK".
                _name = signalNode.Attributes["Name"].Value;
                if (_name.Contains("!")) _name = _name.Replace("!", "NOT");
                // Empty node text falls back to "<parent Name>.<Pin>"; for example, parent "AND"
                // and pin 3 give "AND.3".
                if (string.IsNullOrEmpty(signalNode.InnerText))
                    _description = signalNode.ParentNode.Attributes["Name"].Value + "." + signalNode.Attributes["Pin"].Value; else
                _description = signalNode.InnerText;
                // The internal name is the node text, or else the Pin value. Unlike in the
                // pin-based block, "!" is not replaced in it here.
                if (string.IsNullOrEmpty(signalNode.InnerText))
                    internalSignalName = signalNode.Attributes["Pin"].Value; else
                    internalSignalName = signalNode.InnerText;
                if (_description.Contains("!")) _description = _description.Replace("!", "NOT");
                _dataType = (int)PCMDataDirection.DATA_TYPE_BOOL;
                signalTypeCounter++;
                _displayOrder = Convert.ToInt32(signalNode.Attributes["Pin"].Value);
                // Every signal on this route gets the fixed caption "Logic signal".
                _formatCaption = "Logic signal";
                _unitType = 0x00000001;
                _visibility = 0x00000001;
                _type = type;
                // A missing Default attribute yields "1" instead of throwing.
                if (signalNode.Attributes["Default"] != null)
                    _defaultValue = signalNode.Attributes["Default"].Value;
                else
                    _defaultValue = "1";
                _isConnectionMandatory = false;
                signalDataType = signalNode.Attributes["Type"].Value;
                if (_type == 0)
                {
                    _signalDirection = Direction.DIRECTION_INPUT;
                }
                else
                {
                    _signalDirection = Direction.DIRECTION_OUTPUT;
                }

                FetchSignalDetails(signalDataType,
                    out _allowedDataTypes,
                    out _dataType,
                    out _signalQuantity
                );
                _signalObjOid = StoreGuid(signalNode, internalSignalName + "--" + _signalDirection.ToString(), false);
                // Logic signals start from configuration tool and DTT, whatever isStatic is.
                _signalPcmDataVisibility = PCMDataVisibility.VISIBILITY_CONFIGURATION_TOOL |
                                            PCMDataVisibility.VISIBILITY_DTT;
                //Though the signal may not be exposed for all the protocols
                //it may be an exposed signal in one or more protocols hence
                //irrespective of whether the signal is exposed or not ...
                //we need to expose this so that it is useful for BATool.
                if (protocolSignals.Contains(internalSignalName))
                    protocolSignals.Remove(internalSignalName);
                else
                {
                    //signal is not found in any of the protocols and hence is not visible in Graphical Display and LD
                    if ((_signalPcmDataVisibility & PCMDataVisibility.VISIBILITY_GRAPHICAL_DISPLAY) != 0)
                    {
                        _signalPcmDataVisibility = (PCMDataVisibility)(_signalPcmDataVisibility - PCMDataVisibility.VISIBILITY_GRAPHICAL_DISPLAY);
                    }
                }

                if (gdeSignals.Contains(internalSignalName))
                    _signalPcmDataVisibility = _signalPcmDataVisibility | PCMDataVisibility.VISIBILITY_SPECTOOL;
                else if ((_signalPcmDataVisibility & PCMDataVisibility.VISIBILITY_SPECTOOL) != 0)
                    _signalPcmDataVisibility = (PCMDataVisibility)(_signalPcmDataVisibility - PCMDataVisibility.VISIBILITY_SPECTOOL);

                ISignalType newSignal =
                new Signal(
                    _signalObjOid,
                    _name,
                    _description,
                    _dataType,
                    _displayOrder,
                    _formatCaption,
                    _type,
                    _unitType,
                    _visibility,
                    this,
                    _defaultValue,
                    _isConnectionMandatory,
                    _allowedDataTypes,
                    _signalDirection,
                    _signalQuantity,
                    _signalPcmDataVisibility,
                    internalSignalName,
                    signalTypeAppended);
                // The logic route also marks success, so the pin-based block never runs after it.
                fnBlock.AddSignal(newSignal);
                isSignalFoundInSCL = true;
            }


            // Runs only when lnNode was given but produced no signal: no DAI matched and the REF
            // 1.0/1.1 exception applied.
            if (!isSignalFoundInSCL)//Dont remove this block as this is the common execution block
            {
                _name = signalNode.Attributes["Name"].Value;
                if (_name.Contains("!")) _name = _name.Replace("!", "NOT");
                // The description is pin-based here; for example, parent "Block" and pin 2 give
                // "Block.2", with "!" spelled out as "NOT".
                _description = signalNode.ParentNode.Attributes["Name"].Value + "." + signalNode.Attributes["Pin"].Value;
                if (_description.Contains("!")) _description = _description.Replace("!", "NOT");
                // The internal name is the Pin value with "!" spelled out, so protocolSignals,
                // gdeSignals and the StoreGuid key must use that pin form for these signals.
                internalSignalName = signalNode.Attributes["Pin"].Value;
                if (internalSignalName.Contains("!")) internalSignalName = internalSignalName.Replace("!", "NOT");
                _dataType = (int)PCMDataDirection.DATA_TYPE_BOOL;
                signalTypeCounter++;
                _displayOrder = Convert.ToInt32(signalNode.Attributes["Pin"].Value);
                // The caption is the parent element's Name attribute.
                _formatCaption = signalNode.ParentNode.Attributes["Name"].Value;
                _unitType = 0x00000001;
                _visibility = 0x00000001;
                _type = type;
                if (signalNode.Attributes["Default"] != null)
                    _defaultValue = signalNode.Attributes["Default"].Value;
                else
                    _defaultValue = "1";
                _isConnectionMandatory = false;
                signalDataType = signalNode.Attributes["Type"].Value;
                if (_type == 0)
                {
                    _signalDirection = Direction.DIRECTION_INPUT;
                }
                else
                {
                    _signalDirection = Direction.DIRECTION_OUTPUT;
                }

                FetchSignalDetails(signalDataType,
                    out _allowedDataTypes,
                    out _dataType,
                    out _signalQuantity
                );
                _signalObjOid = StoreGuid(signalNode, internalSignalName + "--" + _signalDirection.ToString(), false);
                // Uses the same starting visibility as the logic route, and the protocol and gde
                // list handling that follows is unchanged.
                _signalPcmDataVisibility = PCMDataVisibility.VISIBILITY_CONFIGURATION_TOOL |
                                            PCMDataVisibility.VISIBILITY_DTT;
                //Though the signal may not be exposed for all the protocols
                //it may be an exposed signal in one or more protocols hence
                //irrespective of whether the signal is exposed or not ...
                //we need to expose this so that it is useful for BATool.
                if (protocolSignals.Contains(internalSignalName))
                    protocolSignals.Remove(internalSignalName);
                else
                {
                    //signal is not found in any of the protocols and hence is not visible in Graphical Display and LD
                    if ((_signalPcmDataVisibility & PCMDataVisibility.VISIBILITY_GRAPHICAL_DISPLAY) != 0)
                    {
                        _signalPcmDataVisibility = (PCMDataVisibility)(_signalPcmDataVisibility - PCMDataVisibility.VISIBILITY_GRAPHICAL_DISPLAY);
                    }
                }

                if (gdeSignals.Contains(internalSignalName))
                    _signalPcmDataVisibility = _signalPcmDataVisibility | PCMDataVisibility.VISIBILITY_SPECTOOL;
                else if ((_signalPcmDataVisibility & PCMDataVisibility.VISIBILITY_SPECTOOL) != 0)
                    _signalPcmDataVisibility = (PCMDataVisibility)(_signalPcmDataVisibility - PCMDataVisibility.VISIBILITY_SPECTOOL);

                ISignalType newSignal =
                new Signal(
                    _signalObjOid,
                    _name,
                    _description,
                    _dataType,
                    _displayOrder,
                    _formatCaption,
                    _type,
                    _unitType,
                    _visibility,
                    this,
                    _defaultValue,
                    _isConnectionMandatory,
                    _allowedDataTypes,
                    _signalDirection,
                    _signalQuantity,
                    _signalPcmDataVisibility,
                    internalSignalName,
                    signalTypeAppended);
                // Adds the pin-based signal; isSignalFoundInSCL is not set afterwards, because
                // nothing later reads it.
                fnBlock.AddSignal(newSignal);
            }
        }
    }
}
