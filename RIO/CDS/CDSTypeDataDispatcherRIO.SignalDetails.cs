/*
 * Turns signal type names and XML signal nodes into numeric data type codes, allowed-type arrays,
 * quantities, grid visibility values and visibility flags, and builds numbered structure paths.
 * Structure numbering is kept in two level-indexed collections of dictionaries, structureNumbering
 * and funcStructureNumbering. They live on the instance and grow across calls, so the numbers a
 * path gets depend on the order in which paths were seen before. The overloads that take a view
 * first fill data type, allowed types and quantity through their sibling overload, then add grid
 * visibility. FetchSignalVisibility removes each matched name from the protocol list passed in, so
 * the caller's list shrinks as signals are processed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
    using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
    using System.Resources;
    using System.ComponentModel;
    using System.Linq;
    using System.Collections.Concurrent;


    public partial class CDSTypeDataDispatcherRIO : ProgressReportingDispatcher, IPCMCDSTypeData
    {
        /// <summary>
        /// Rewrites a backslash-separated path so each level name carries the sequence number it
        /// got when first seen at that depth, then appends the function block's number at the
        /// deepest level. For example, with empty state, "A\B" and block "F" give "A{0}\B{0}{0}". A
        /// later call with "C\B" and block "G" gives "C{1}\B{0}{1}", because C is the second name
        /// at level 0 and G the second block at level 1.
        /// </summary>
        private string GetNumberedStructurePath(string structurePath, string fnBlockName)
        {
            const char separator = '\\';
            int levelOfFn = 0;
            string newStructurePath = "";

            // Null or empty paths are returned unchanged, and the function block name is not
            // registered in that case.
            if (string.IsNullOrEmpty(structurePath))
                return structurePath;

            try
            {
                // Each segment between separators is one level. A trailing or doubled separator
                // yields an empty segment, and that segment is numbered like any other name.
                string[] levels = structurePath.Split(separator);

                for (int i = 0; i < levels.Length; i++)
                {
                    // explore if the array list count is > index in iteration
                    // if yes , then check if the dictionary is containing the sub structure 
                    // if not that means now we detected an new sub structure of the iteration position , so add in dictionary with their sequence
                    if (structureNumbering.Count > i)
                    {
                        // A new name is numbered with the dictionary's count before insertion, so
                        // names at one level get 0, 1, 2 in first-seen order. A name seen again
                        // reuses its stored text.
                        if (!structureNumbering[i].ContainsKey(levels[i]))
                            structureNumbering[i].Add(levels[i], string.Format("{0}{{{1}}}", levels[i], structureNumbering[i].Count));

                        // The separator is appended only when another level follows, so the
                        // rebuilt path has no trailing backslash.
                        newStructurePath += string.Format("{0}{1}", structureNumbering[i][levels[i]], levels.Length > i + 1 ? separator.ToString() : "");
                    }
                    else
                    {
                        // This appends the dictionary for this new depth. The name is then
                        // numbered 0, because the dictionary is empty when its count is read.
                        structureNumbering.Add(new Dictionary<string, string>());
                        structureNumbering[i].Add(levels[i], string.Format("{0}{{{1}}}", levels[i], structureNumbering[i].Count));

                        newStructurePath += string.Format("{0}{1}", structureNumbering[i][levels[i]], levels.Length > i + 1 ? separator.ToString() : "");
                    }

                    // After the loop this holds the index of the deepest level, which is
                    // levels.Length - 1.
                    levelOfFn = i;
                }

                // Function block numbers are kept per depth only, not per parent path. Two
                // different paths of equal depth share one counter for block names. The "{n}" text
                // is appended directly to the last level, with no separator.
                if (funcStructureNumbering.Count > levelOfFn)
                {
                    if (funcStructureNumbering[levelOfFn].ContainsKey(fnBlockName))
                        newStructurePath += funcStructureNumbering[levelOfFn][fnBlockName];
                    else
                    {
                        funcStructureNumbering[levelOfFn].Add(fnBlockName, string.Format("{{{0}}}", funcStructureNumbering[levelOfFn].Count));
                        newStructurePath += funcStructureNumbering[levelOfFn][fnBlockName];
                    }
                }
                else
                {
                    // This appends empty dictionaries so that index levelOfFn exists before the
                    // block name is stored at it.
                    for (int i = 0; i <= levelOfFn; i++)
                    {
                        funcStructureNumbering.Add(new Dictionary<string, string>());
                    }

                    funcStructureNumbering[levelOfFn].Add(fnBlockName, string.Format("{{{0}}}", funcStructureNumbering[levelOfFn].Count));
                    newStructurePath += funcStructureNumbering[levelOfFn][fnBlockName];
                }
            }
            catch (Exception e)
            {
                // Any exception during numbering creates a trace-category PCMToolMessage with the
                // exception text, and the caller gets the original path unnumbered. Entries
                // already added to the numbering dictionaries by this call stay in place.
                new PCMToolMessage("Getting structurepath numbering failed. " + e.Message, Category.Trace);
                return structurePath;
            }

            return newStructurePath;
        }

        /// <summary>
        /// Fetches signal details like allowed data types, quantity and data type for every signal by mapping data type under connections protocol and fb.
        /// </summary>
        /// <param name="AllowedDataTypes"> As mapped array of allowed data types. </param>
        /// <param name="DataType"> As mapped data type based on signal data type. </param>
        /// <param name="SignalQuantity"> As mapped signal quantity. </param>
        private void FetchSignalDetails(string signalDataType, out int[] allowedDataTypes, out int dataType, out Quantity signalQuantity)
        {
            // The switch is case-sensitive and maps each known type name to a fixed code. For
            // example, "INT32U" gives [7], 7 and AnalogueIntegerValue. Only FLOAT32 maps to
            // RealValue and only BOOLEAN to Logical.
            switch (signalDataType)
            {
                case "BOOLEAN":
                    {
                        allowedDataTypes = new[] { 1 };
                        dataType = 1;
                        signalQuantity = Quantity.Logical;
                        break;
                    }
                case "INT32":
                    {
                        allowedDataTypes = new[] { 2 };
                        dataType = 2;
                        signalQuantity = Quantity.AnalogueIntegerValue;
                        break;
                    }
                case "VisString255":
                    {
                        allowedDataTypes = new[] { 5 };
                        dataType = 5;
                        signalQuantity = Quantity.AnalogueIntegerValue;
                        break;
                    }
                case "Enum":
                    {
                        allowedDataTypes = new[] { 6 };
                        dataType = 6;
                        signalQuantity = Quantity.AnalogueIntegerValue;
                        break;
                    }
                case "INT32U":
                    {
                        allowedDataTypes = new[] { 7 };
                        dataType = 7;
                        signalQuantity = Quantity.AnalogueIntegerValue;
                        break;
                    }
                case "INT8":
                    {
                        allowedDataTypes = new[] { 8 };
                        dataType = 8;
                        signalQuantity = Quantity.AnalogueIntegerValue;
                        break;
                    }
                case "FLOAT32":
                    {
                        allowedDataTypes = new[] { 4 };
                        dataType = 4;
                        signalQuantity = Quantity.RealValue;
                        break;
                    }
                case "Dbpos":
                    {
                        allowedDataTypes = new[] { 12 };
                        dataType = 12;
                        signalQuantity = Quantity.AnalogueIntegerValue;
                        break;
                    }
                default:
                    {
                        // Unrecognised names, including null, fall back to the same values as
                        // BOOLEAN: [1], 1 and Logical.
                        allowedDataTypes = new[] { 1 };
                        dataType = 1;
                        signalQuantity = Quantity.Logical;
                        break;
                    }
            }
        }

        /// <summary>
        /// Fetches signal details like allowed data types, quantity and data type for every signal by mapping data type under connections protocol and fb.
        /// </summary>
        /// <param name="AllowedDataTypes"> As mapped array of allowed data types. </param>
        /// <param name="DataType"> As mapped data type based on signal data type. </param>
        /// <param name="SignalQuantity"> As mapped signal quantity. </param>
        private void FetchSignalDetails(XmlNode signalNode, string view, out int[] allowedDataTypes, out int dataType, out int gridVisibility, out Quantity signalQuantity)
        {
            // Data type, allowed types and quantity come from the node's own attributes through
            // the XML overload. This method only adds grid visibility, using the node's Type
            // attribute.
            FetchSignalDetails(signalNode, out allowedDataTypes, out dataType, out signalQuantity);

            string signalDataType = string.Empty;
            if (signalNode.Attributes["Type"] != null)
                signalDataType = signalNode.Attributes["Type"].Value;

            gridVisibility = 0;

            // The GOOSE view always gives 8, whatever the type. A null view throws here, because
            // Equals is called on it.
            if (view.Equals("GOOSE"))
                gridVisibility = 8;
            else
            {
                // Outside GOOSE, BOOLEAN gives 19 and the numeric types and Dbpos give 84.
                // VisString255, Enum and unknown types keep 0.
                switch (signalDataType)
                {
                    case "BOOLEAN":
                        {
                            gridVisibility = 19;
                            break;
                        }
                    case "INT32":
                        {
                            gridVisibility = 84;
                            break;
                        }
                    case "VisString255":
                        {
                            break;
                        }
                    case "Enum":
                        {
                            break;
                        }
                    case "INT32U":
                        {
                            gridVisibility = 84;
                            break;
                        }
                    case "INT8":
                        {
                            gridVisibility = 84;
                            break;
                        }
                    case "FLOAT32":
                        {
                            gridVisibility = 84;
                            break;
                        }
                    case "Dbpos":
                        {
                            gridVisibility = 84;
                            break;
                        }
                    default:
                        {
                            gridVisibility = 0;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Fetches signal details like allowed data types, quantity and data type for every signal by mapping data type under connections protocol and fb from object attributes.
        /// </summary>
        /// <param name="AllowedDataTypes"> As mapped array of allowed data types. </param>
        /// <param name="DataType"> As mapped data type based on signal data type. </param>
        /// <param name="SignalQuantity"> As mapped signal quantity. </param>
        private void FetchSignalDetails(XmlNode signalNode, out int[] allowedDataTypes, out int dataType, out Quantity signalQuantity)
        {
            string dataTypevalue = string.Empty;

            string[] dataTypes = null;

            string signalDataType = string.Empty;
            // Only a missing Type attribute is handled here; a null signalNode throws on this
            // line. A Type value that matches no case goes to the default branch.
            if (signalNode.Attributes["Type"] != null)
                signalDataType = signalNode.Attributes["Type"].Value.ToString();

            // Each known type reads optional AllowedDataTypes and DataType attributes and falls
            // back to the fixed code of the string overload when an attribute is absent. For
            // example, Type="INT32" with AllowedDataTypes="2,4" and no DataType gives [2,4], 2 and
            // AnalogueIntegerValue.
            switch (signalDataType)
            {
                case "BOOLEAN":
                    {
                        // The comma list is parsed as integers with int.Parse, which accepts
                        // surrounding spaces. An attribute that is present but empty, or a list
                        // like "1,,2", yields an empty entry, and the FormatException is not
                        // caught in this method.
                        if (signalNode.Attributes["AllowedDataTypes"] != null)
                            dataTypes = signalNode.Attributes["AllowedDataTypes"].Value.Split(',');
                        else
                            dataTypes = new string[1] { "1" };

                        allowedDataTypes = new int[dataTypes.Length];

                        for (int i = 0; i < dataTypes.Length; i++)
                        {
                            allowedDataTypes[i] = int.Parse(dataTypes[i]);
                        }

                        // An explicit DataType attribute overrides the type's default code, even
                        // if that value is not in allowedDataTypes.
                        if (signalNode.Attributes["DataType"] != null)
                        {
                            dataTypevalue = signalNode.Attributes["DataType"].Value;
                            dataType = int.Parse(dataTypevalue);
                        }
                        else
                        {
                            dataType = 1;
                        }

                        signalQuantity = Quantity.Logical;
                        break;
                    }
                case "INT32":
                    {
                        if (signalNode.Attributes["AllowedDataTypes"] != null)
                            dataTypes = signalNode.Attributes["AllowedDataTypes"].Value.Split(',');
                        else
                            dataTypes = new string[1] { "2" };

                        allowedDataTypes = new int[dataTypes.Length];

                        for (int i = 0; i < dataTypes.Length; i++)
                        {
                            allowedDataTypes[i] = int.Parse(dataTypes[i]);
                        }

                        if (signalNode.Attributes["DataType"] != null)
                        {
                            dataTypevalue = signalNode.Attributes["DataType"].Value;
                            dataType = int.Parse(dataTypevalue);
                        }
                        else
                        {
                            dataType = 2;
                        }

                        signalQuantity = Quantity.AnalogueIntegerValue;
                        break;
                    }
                case "VisString255":
                    {
                        if (signalNode.Attributes["AllowedDataTypes"] != null)
                            dataTypes = signalNode.Attributes["AllowedDataTypes"].Value.Split(',');
                        else
                            dataTypes = new string[1] { "5" };

                        allowedDataTypes = new int[dataTypes.Length];

                        for (int i = 0; i < dataTypes.Length; i++)
                        {
                            allowedDataTypes[i] = int.Parse(dataTypes[i]);
                        }

                        if (signalNode.Attributes["DataType"] != null)
                        {
                            dataTypevalue = signalNode.Attributes["DataType"].Value;
                            dataType = int.Parse(dataTypevalue);
                        }
                        else
                        {
                            dataType = 5;
                        }

                        signalQuantity = Quantity.AnalogueIntegerValue;
                        break;
                    }
                case "Enum":
                    {
                        if (signalNode.Attributes["AllowedDataTypes"] != null)
                            dataTypes = signalNode.Attributes["AllowedDataTypes"].Value.Split(',');
                        else
                            dataTypes = new string[1] { "6" };

                        allowedDataTypes = new int[dataTypes.Length];

                        for (int i = 0; i < dataTypes.Length; i++)
                        {
                            allowedDataTypes[i] = int.Parse(dataTypes[i]);
                        }

                        if (signalNode.Attributes["DataType"] != null)
                        {
                            dataTypevalue = signalNode.Attributes["DataType"].Value;
                            dataType = int.Parse(dataTypevalue);
                        }
                        else
                        {
                            dataType = 6;
                        }

                        signalQuantity = Quantity.AnalogueIntegerValue;
                        break;
                    }
                case "INT32U":
                    {
                        if (signalNode.Attributes["AllowedDataTypes"] != null)
                            dataTypes = signalNode.Attributes["AllowedDataTypes"].Value.Split(',');
                        else
                            dataTypes = new string[1] { "7" };

                        allowedDataTypes = new int[dataTypes.Length];

                        for (int i = 0; i < dataTypes.Length; i++)
                        {
                            allowedDataTypes[i] = int.Parse(dataTypes[i]);
                        }

                        if (signalNode.Attributes["DataType"] != null)
                        {
                            dataTypevalue = signalNode.Attributes["DataType"].Value;
                            dataType = int.Parse(dataTypevalue);
                        }
                        else
                        {
                            dataType = 7;
                        }

                        signalQuantity = Quantity.AnalogueIntegerValue;
                        break;
                    }
                case "INT8":
                    {
                        if (signalNode.Attributes["AllowedDataTypes"] != null)
                            dataTypes = signalNode.Attributes["AllowedDataTypes"].Value.Split(',');
                        else
                            dataTypes = new string[1] { "8" };

                        allowedDataTypes = new int[dataTypes.Length];

                        for (int i = 0; i < dataTypes.Length; i++)
                        {
                            allowedDataTypes[i] = int.Parse(dataTypes[i]);
                        }

                        if (signalNode.Attributes["DataType"] != null)
                        {
                            dataTypevalue = signalNode.Attributes["DataType"].Value;
                            dataType = int.Parse(dataTypevalue);
                        }
                        else
                        {
                            dataType = 8;
                        }

                        signalQuantity = Quantity.AnalogueIntegerValue;
                        break;
                    }
                case "FLOAT32":
                    {
                        if (signalNode.Attributes["AllowedDataTypes"] != null)
                            dataTypes = signalNode.Attributes["AllowedDataTypes"].Value.Split(',');
                        else
                            dataTypes = new string[1] { "4" };

                        allowedDataTypes = new int[dataTypes.Length];

                        for (int i = 0; i < dataTypes.Length; i++)
                        {
                            allowedDataTypes[i] = int.Parse(dataTypes[i]);
                        }

                        if (signalNode.Attributes["DataType"] != null)
                        {
                            dataTypevalue = signalNode.Attributes["DataType"].Value;
                            dataType = int.Parse(dataTypevalue);
                        }
                        else
                        {
                            dataType = 4;
                        }

                        signalQuantity = Quantity.RealValue;
                        break;
                    }
                case "Dbpos":
                    {
                        if (signalNode.Attributes["AllowedDataTypes"] != null)
                            dataTypes = signalNode.Attributes["AllowedDataTypes"].Value.Split(',');
                        else
                            dataTypes = new string[1] { "12" };

                        allowedDataTypes = new int[dataTypes.Length];

                        for (int i = 0; i < dataTypes.Length; i++)
                        {
                            allowedDataTypes[i] = int.Parse(dataTypes[i]);
                        }

                        if (signalNode.Attributes["DataType"] != null)
                        {
                            dataTypevalue = signalNode.Attributes["DataType"].Value;
                            dataType = int.Parse(dataTypevalue);
                        }
                        else
                        {
                            dataType = 12;
                        }

                        signalQuantity = Quantity.AnalogueIntegerValue;
                        break;
                    }
                default:
                    {
                        // Unknown or missing Type values ignore any AllowedDataTypes and DataType
                        // attributes and return the BOOLEAN defaults.
                        allowedDataTypes = new[] { 1 };
                        dataType = 1;
                        signalQuantity = Quantity.Logical;
                        break;
                    }
            }
        }

        /// <summary>
        /// Fetches signal details like allowed data types, quantity and data type for every signal 
        /// by mapping data type under connections protocol and fb, And also fetches grid visibility
        /// </summary>
        /// <param name="AllowedDataTypes"> As mapped array of allowed data types. </param>
        /// <param name="DataType"> As mapped data type based on signal data type. </param>
        /// <param name="SignalQuantity"> As mapped signal quantity. </param>
        private void FetchSignalDetails(string signalDataType, string view, out int[] allowedDataTypes, out int dataType, out int gridVisibility, out Quantity signalQuantity)
        {
            // This is the same grid visibility table as the XML overload, but it is keyed on the
            // type string passed in, and the codes come from the fixed string mapping.
            FetchSignalDetails(signalDataType, out allowedDataTypes, out dataType, out signalQuantity);

            gridVisibility = 0;

            if (view.Equals("GOOSE"))
                gridVisibility = 8;
            else
            {
                switch (signalDataType)
                {
                    case "BOOLEAN":
                        {
                            gridVisibility = 19;
                            break;
                        }
                    case "INT32":
                        {
                            gridVisibility = 84;
                            break;
                        }
                    case "VisString255":
                        {
                            break;
                        }
                    case "Enum":
                        {
                            break;
                        }
                    case "INT32U":
                        {
                            gridVisibility = 84;
                            break;
                        }
                    case "INT8":
                        {
                            gridVisibility = 84;
                            break;
                        }
                    case "FLOAT32":
                        {
                            gridVisibility = 84;
                            break;
                        }
                    case "Dbpos":
                        {
                            gridVisibility = 84;
                            break;
                        }
                    default:
                        {
                            gridVisibility = 0;
                            break;
                        }
                }
            }
        }

        // to get the signal type and allowed data types based on type attribute
        private int FetchSigTypeDetails(XmlNode signalNode, string view, out int dataType, out int[] allowedDataTypes, out int gridVisibility, out Quantity signalQuantity)
        {
            string signalDataType = string.Empty;
            // This null-safe read leaves an empty type name when the node or its Type attribute is
            // missing.
            if (signalNode != null && signalNode.Attributes["Type"] != null && signalNode.Attributes["Type"].Value != null)
                signalDataType = signalNode.Attributes["Type"].Value;

            // Unlike FetchSignalDetails, every type that is not BOOLEAN gets 84 here, including
            // unknown names. Names beginning with "BOOLEAN-" also count as boolean and get 19.
            if (view.Equals("GOOSE"))
                gridVisibility = 8;
            else
                gridVisibility = signalDataType.Equals("BOOLEAN") || signalDataType.StartsWith("BOOLEAN-") ? 19 : 84;

            // The data type index is both set through the out parameter and returned by the
            // overload.
            return FetchSigTypeDetails(signalNode, out dataType, out allowedDataTypes, out signalQuantity);
        }

        private int FetchSigTypeDetails(XmlNode signalNode, out int dataType, out int[] allowedDataTypes, out Quantity signalQuantity)
        {
            string signalDataType = string.Empty;
            if (signalNode != null && signalNode.Attributes["Type"] != null && signalNode.Attributes["Type"].Value != null)
                signalDataType = signalNode.Attributes["Type"].Value;

            try
            {
                // The type name is trimmed and resolved to an index through _dataTypeEnums, rather
                // than taken from a fixed table.
                dataType = _dataTypeEnums.GetIndex(signalDataType.Trim());
            }
            catch (Exception exc)
            {
                // If the lookup throws, a warning is raised with the localized "DatatypeNotFound"
                // text, the type name, the exception message and the IED caption. The index
                // registered for "Unknown" is used instead.
                new PCMToolMessage(string.Format("{0}", string.Format("{0} {1}", localizationResourceManager.GetString("DatatypeNotFound"), signalDataType)),
                    Category.Warning, string.Format("{0}", exc.Message), iedNso.Caption, this);
                dataType = _dataTypeEnums.GetIndex("Unknown");
            }

            // Only two quantities come out of this path: Logical for BOOLEAN and "BOOLEAN-" names,
            // and RealValue for everything else, including integer types.
            signalQuantity = signalDataType.Equals("BOOLEAN") || signalDataType.StartsWith("BOOLEAN-") ? Quantity.Logical : Quantity.RealValue;

            // Here the allowed list holds type names that are looked up through _dataTypeEnums,
            // not integer codes. RemoveEmptyEntries drops blanks, so "A,,B" yields two entries.
            // Lookup exceptions are not caught in this block.
            if (signalNode.Attributes["AllowedDataTypes"] != null && signalNode.Attributes["AllowedDataTypes"].Value != string.Empty)
            {
                string signalAllowedDataTypes = signalNode.Attributes["AllowedDataTypes"].Value;

                string[] splitChar = signalAllowedDataTypes.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                allowedDataTypes = new int[splitChar.Length];

                for (int k = 0; k < splitChar.Length; k++)
                {
                    allowedDataTypes[k] = _dataTypeEnums.GetIndex(splitChar[k].Trim());
                }
            }
            else
            {
                // Without the attribute, the list has two entries: the signal's own index, plus 1
                // for logical or 4 for real signals. These are the codes the string overload uses
                // for BOOLEAN and FLOAT32. For example, a FLOAT32 signal gives [its index, 4].
                allowedDataTypes = new int[2] { dataType, signalQuantity == Quantity.Logical ? 1 : 4 };
            }
            return dataType;
        }

        /// <summary>
        /// The result starts from a base set chosen by the view, then protocol and apparatus flags
        /// are added according to which caller lists contain the signal name.
        /// </summary>
        private PCMDataVisibility FetchSignalVisibility(string signalName, string view, ref List<string> protocolSignals, ref List<string> gdeSignals)
        {
            PCMDataVisibility pCMDataVisibility = PCMDataVisibility.All;

            try
            {
                // STA replaces the full set with STA alone. For GOOSE, DRIVER is removed when the
                // kernel version is below 4.8 or the connection package version is below 1.8.
                // Because of short-circuiting, the package version string is parsed only when the
                // kernel version is at least 4.8, and a version string that does not parse throws.
                if (view.Equals("STA"))
                    pCMDataVisibility = PCMDataVisibility.STA;
                else if (view.Equals("GOOSE") && (!(_kernelVersion >= new Version(4, 8)) || !(new Version(_connpackVersion) >= new Version(1, 8))))
                    pCMDataVisibility = PCMDataVisibility.All & ~PCMDataVisibility.DRIVER;

                // A protocol signal gains PROTOCOL, Connection and MonitoringSignals, and its
                // first occurrence is removed from the caller's list. A duplicate name in that
                // list would match again on a later call.
                if (protocolSignals.Contains(signalName))
                {
                    pCMDataVisibility |= PCMDataVisibility.PROTOCOL | PCMDataVisibility.Connection | PCMDataVisibility.MonitoringSignals;
                    protocolSignals.Remove(signalName);
                }

                // Apparatus membership is only checked; gdeSignals is not changed.
                if (gdeSignals.Contains(signalName))
                    pCMDataVisibility |= PCMDataVisibility.Apparatus;

                return pCMDataVisibility;
            }
            catch
            {
                // The error is logged with the localized "SignalVisibilityError" text and the
                // signal name. The bare throw then passes the original exception on with its stack
                // trace intact.
                new PCMToolMessage(string.Format("{0} -- ", localizationResourceManager.GetString("SignalVisibilityError")) + signalName, Category.Error);
                throw;
            }
        }
    }
}
