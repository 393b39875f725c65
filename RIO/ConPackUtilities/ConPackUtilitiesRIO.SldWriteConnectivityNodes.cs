/*
 * Writes single-line-diagram data into an SCL XmlDocument: connectivity nodes with their diagram
 * coordinates, busbar bays, a document-level SLD settings block, measurement text boxes bound to
 * signal paths, annotations and LNode elements. Callers pass the document and the current bay node
 * by ref. WriteConnectivityNodes may re-point that bay node after it adds a busbar bay, so later
 * writers for the same bay see the updated node. WriteMeasurands and CopyLNodes load a second SCL
 * file through GetADFilePath to look up unit and multiplier ordinals or LNode entries. Many lookup
 * failures are swallowed and fall back to defaults, but an unconnected measurand throws
 * PCMToolException.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        /// <summary>
        /// Turns each display node into a ConnectivityNode element carrying a Private/esld:Coord
        /// child. Nodes whose Bay data contains "Busbar" are wrapped in a new Bay under the
        /// substation, together with an esld:Busbar line of two points. xn_bay is by ref because it
        /// can be replaced partway through the loop, and every later regular node goes to the
        /// replacement.
        /// </summary>
        private void WriteConnectivityNodes(ref XmlDocument xdoc_scl, ref XmlNode xn_bay, ref List<IDisplayNode> ConnectivityNodes, ref IDisplayType displayType)
        {
            // Taken once before the loop and never recomputed, so each busbar bay is added under
            // the parent of the bay passed in, even after xn_bay has been re-pointed.
            XmlNode xn_substation = xn_bay.ParentNode;

            foreach (IDisplayNode cn in ConnectivityNodes)
            {
                // Busbar end markers are not written as nodes. The busbar branch below still scans
                // the whole list, skipped entries included, for end coordinates. Via points are
                // written only when their ConnectivityNode data contains "ConnectivityNode_".
                if (cn.Name.Contains("BusbarEnd_") ||
                    cn.Name.Contains("Busbar2End_") ||
                    (cn.Name.Contains("ViaPoint") && !GetAdditionalDisplayNodeData(cn.Comment, "ConnectivityNode").Contains("ConnectivityNode_")))
                {
                    continue;
                }

                // make sure that Via-Points are converted into Connectivity-Nodes
                if (cn.Name.Contains("ViaPoint"))
                {
                    // Replaces the first "ViaPoint_" in Description with "ConnectivityNode_" (9 is
                    // the length of "ViaPoint_"). For example, "S1/V1/B1/ViaPoint_3" becomes
                    // "S1/V1/B1/ConnectivityNode_3", and CustomerName becomes the last path
                    // segment, "ConnectivityNode_3". This relies on Description containing
                    // "ViaPoint_".
                    int index = cn.Description.IndexOf("ViaPoint_");
                    string InstanceDesc = cn.Description.Substring(0, index) + "ConnectivityNode_" + cn.Description.Substring(index + 9);
                    cn.CustomerName = InstanceDesc.Substring(InstanceDesc.LastIndexOf('/') + 1);
                    cn.Description = InstanceDesc;
                    // The shared IDisplayNode is changed in place, so the "grounded" check and the
                    // Bay lookup further down see the new Name and the cleared Comment.
                    cn.Name = cn.CustomerName;
                    cn.Comment = "";
                }

                // create the connectivity node element with its attributes
                XmlNode xn_cn = xdoc_scl.CreateElement(xn_bay.Prefix,
                                                           "ConnectivityNode",
                                                           null);
                // name comes from CustomerName and pathName from the full Description path.
                XmlAttribute att = xdoc_scl.CreateAttribute("name");
                att.Value = cn.CustomerName;
                xn_cn.Attributes.Append(att);

                att = xdoc_scl.CreateAttribute("pathName");
                att.Value = cn.Description;
                xn_cn.Attributes.Append(att);

                // The Private element uses the bay's prefix and is tagged "DRAVEVIO SLD". It holds
                // the esld-namespace coordinate element.
                XmlNode PrivateNode = xdoc_scl.CreateElement(xn_bay.Prefix, "Private", null);
                att = xdoc_scl.CreateAttribute("type");
                att.Value = "DRAVEVIO SLD";
                PrivateNode.Attributes.Append(att);

                XmlNode esldCoordNode = xdoc_scl.CreateElement("esld", "Coord", ESLD_NAMESPACE);
                att = xdoc_scl.CreateAttribute("x");
                // XPos and YPos are written with ToString(), so the text follows the current
                // culture's number format.
                att.Value = cn.XPos.ToString();
                esldCoordNode.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("y");
                att.Value = cn.YPos.ToString();
                esldCoordNode.Attributes.Append(att);
                // orientation attribute only needed for the grounded Connectivity-Node
                if (cn.Name.Contains("grounded"))
                {
                    // Only node names containing "grounded" get a dir attribute, mapped from
                    // SymbolOrientation by Get61850SymbolOrientation.
                    att = xdoc_scl.CreateAttribute("dir");
                    att.Value = Get61850SymbolOrientation(cn.SymbolOrientation);
                    esldCoordNode.Attributes.Append(att);
                }
                if (esldCoordNode != null)
                    PrivateNode.AppendChild(esldCoordNode);

                // don't create a Connectivity-Node if it is the alter-ego of a Junction-Point
                int j = SkippedJunctionPoints.FindIndex(skippedJunctionPoint => cn.ObjectId == skippedJunctionPoint.ObjectId);
                // This check runs after the elements are built. For a node whose ObjectId matches
                // an entry in SkippedJunctionPoints, those elements are dropped and nothing is
                // added to the document.
                if (j > -1)
                {
                    continue;
                }

                // find out if this Connectivity-Node belongs to a Busbar
                string BayName = GetAdditionalDisplayNodeData(cn.Comment, "Bay");
                // The Bay name comes from the node's additional data, not from xn_bay. A match
                // turns this node into the single ConnectivityNode of a new busbar Bay.
                if (BayName.Contains("Busbar"))
                {
                    // The busbar Bay uses the substation's prefix, and BayName is used for both
                    // name and desc.
                    XmlNode xn_busbarBay = xdoc_scl.CreateElement(xn_substation.Prefix,
                                                               "Bay",
                                                               null);
                    att = xdoc_scl.CreateAttribute("name");
                    att.Value = BayName;
                    xn_busbarBay.Attributes.Append(att);

                    att = xdoc_scl.CreateAttribute("desc");
                    att.Value = BayName;
                    xn_busbarBay.Attributes.Append(att);

                    XmlNode xn_BayPrivate = xdoc_scl.CreateElement("esld", "Busbar", ESLD_NAMESPACE);
                    XmlNode xn_BayPoint = xdoc_scl.CreateElement("esld", "Point", ESLD_NAMESPACE);

                    // The coordinates default to empty strings. If no node's CustomerName contains
                    // BayName + "End_1", the first Point gets empty x and y attributes.
                    string x = "", y = "";
                    foreach (IDisplayNode dn in ConnectivityNodes)
                    {
                        if (dn.CustomerName.Contains(BayName + "End_1"))
                        {
                            x = dn.XPos.ToString();
                            y = dn.YPos.ToString();
                            break;
                        }
                    }

                    att = xdoc_scl.CreateAttribute("x");
                    att.Value = x;
                    xn_BayPoint.Attributes.Append(att);

                    att = xdoc_scl.CreateAttribute("y");
                    att.Value = y;
                    xn_BayPoint.Attributes.Append(att);

                    if (xn_BayPrivate != null)
                        xn_BayPrivate.AppendChild(xn_BayPoint);

                    foreach (IDisplayNode dn in ConnectivityNodes)
                    {
                        if (dn.CustomerName.Contains(BayName + "End_2"))
                        {
                            y = dn.YPos.ToString();
                            x = dn.XPos.ToString();
                            // Clamps a right-edge end to the last pixel column. With DisplayWidth
                            // 1000 and SymbolSize 20, an End_2 node at XPos 980 is written with x
                            // "999". Any other XPos is written unchanged.
                            if (dn.XPos == (displayType.DisplayWidth - displayType.SymbolSize))
                            {
                                x = (displayType.DisplayWidth - 1).ToString();
                            }
                            break;
                        }
                    }

                    // create the busbar end
                    xn_BayPoint = xdoc_scl.CreateElement("esld", "Point", ESLD_NAMESPACE);

                    att = xdoc_scl.CreateAttribute("x");
                    att.Value = x;
                    xn_BayPoint.Attributes.Append(att);

                    att = xdoc_scl.CreateAttribute("y");
                    att.Value = y;
                    xn_BayPoint.Attributes.Append(att);

                    if (xn_BayPrivate != null)
                        xn_BayPrivate.AppendChild(xn_BayPoint);

                    // complete the busbar element
                    if (PrivateNode != null)
                        PrivateNode.AppendChild(xn_BayPrivate);

                    // append all elements
                    Xml_AppendChild(ref xdoc_scl, xn_cn, PrivateNode);
                    Xml_AppendChild(ref xdoc_scl, xn_busbarBay, xn_cn);
                    Xml_AppendChild(ref xdoc_scl, xn_substation, xn_busbarBay);

                    // now update the current Bay XmlNode member variable
                    try
                    {
                        // Re-reads the common SLD path and points xn_bay at the first Bay matching
                        // it, so later regular nodes and the caller use that node. If the query
                        // fails or finds nothing, the empty catch leaves xn_bay unchanged.
                        string t_substation, t_voltagelevel, t_bay;
                        ReadCommonSldPath(ref xdoc_scl, out t_substation, out t_voltagelevel, out t_bay);
                        string xpath = "/SCL/Substation[@name='" + t_substation + "']/VoltageLevel[@name='" + t_voltagelevel + "']/Bay[@name='" + t_bay + "']";
                        xn_bay = XMLHandler.GetXPathNodes(xdoc_scl, xpath)[0];
                    }
                    catch
                    {
                    }
                }
                else // just a regular Connectivity-Node
                {
                    // A regular node goes into the current xn_bay, which may have been replaced by
                    // an earlier busbar iteration.
                    Xml_AppendChild(ref xdoc_scl, xn_cn, PrivateNode);
                    Xml_AppendChild(ref xdoc_scl, xn_bay, xn_cn);
                }
            }
        }

        /// <summary>
        /// Replaces the document-level SLD settings. The node returned by
        /// XmlRemoveOldCom600sldPrivate receives a new Private element holding esld:SLD. That
        /// element carries the symbol size, a MeasurementPrecision with defaultDecimals "2", and
        /// empty AlarmSettings, MeasurementStatus, DefaultColors, NameDisplay, Fonts and
        /// DisplayMultipliers elements.
        /// </summary>
        private void WriteCom600sldInfo(ref XmlDocument xdoc_scl, ref IDisplayType displayType)
        {
            XmlNode PrivateStage1Node = XmlRemoveOldCom600sldPrivate(ref xdoc_scl);

            // The returned node's Prefix is read directly, so XmlRemoveOldCom600sldPrivate must
            // return a node.
            XmlNode PrivateStage2Node = xdoc_scl.CreateElement(PrivateStage1Node.Prefix, "Private", null);
            XmlAttribute att = xdoc_scl.CreateAttribute("type");
            att.Value = "DRAVEVIO SLD";
            PrivateStage2Node.Attributes.Append(att);

            XmlNode el_esld_sld = xdoc_scl.CreateElement("esld", "SLD", ESLD_NAMESPACE);

            XmlNode el_esld_Sizes = xdoc_scl.CreateElement("esld", "Sizes", ESLD_NAMESPACE);
            att = xdoc_scl.CreateAttribute("Sizes");
            // The symbol size is written to an attribute named "Sizes" on the esld:Sizes element.
            att.Value = displayType.SymbolSize.ToString();
            el_esld_Sizes.Attributes.Append(att);
            el_esld_sld.AppendChild(el_esld_Sizes);

            el_esld_sld.AppendChild(xdoc_scl.CreateElement("esld", "AlarmSettings", ESLD_NAMESPACE));
            el_esld_sld.AppendChild(xdoc_scl.CreateElement("esld", "MeasurementStatus", ESLD_NAMESPACE));
            el_esld_sld.AppendChild(xdoc_scl.CreateElement("esld", "DefaultColors", ESLD_NAMESPACE));
            el_esld_sld.AppendChild(xdoc_scl.CreateElement("esld", "NameDisplay", ESLD_NAMESPACE));
            el_esld_sld.AppendChild(xdoc_scl.CreateElement("esld", "Fonts", ESLD_NAMESPACE));

            XmlNode el_esld_MeasurementPrecision = xdoc_scl.CreateElement("esld", "MeasurementPrecision", ESLD_NAMESPACE);
            att = xdoc_scl.CreateAttribute("defaultDecimals");
            att.Value = "2";
            el_esld_MeasurementPrecision.Attributes.Append(att);
            el_esld_sld.AppendChild(el_esld_MeasurementPrecision);

            el_esld_sld.AppendChild(xdoc_scl.CreateElement("esld", "DisplayMultipliers", ESLD_NAMESPACE));

            PrivateStage2Node.AppendChild(el_esld_sld);
            // The finished block is handed to Xml_PrependChild with the returned node as the first
            // argument, not appended.
            Xml_PrependChild(ref xdoc_scl, PrivateStage1Node, PrivateStage2Node);
        }

        /// <summary>
        /// Builds one esld:MeasurementTextBox per measurand inside a Private/esld:SLDBay block,
        /// then prepends that block to the bay. Each box binds a signal path, a caption, a decimal
        /// count and unit ordinals looked up in the substation file.
        /// </summary>
        private void WriteMeasurands(IPCMNavigatorStructureObject nso, ref XmlDocument xdoc_scl, ref XmlNode xn_bay, ref List<IDisplayNode> Measurands)
        {
            XmlNode PrivateCom600sldNode = null;
            XmlNode xn_esld_sldbay = null;
            // With no measurands, no Private element is created, the loop does nothing and the bay
            // is left unchanged.
            if (Measurands.Count > 0)
            {
                PrivateCom600sldNode = xdoc_scl.CreateElement(xn_bay.Prefix, "Private", null);
                XmlAttribute att = xdoc_scl.CreateAttribute("type");
                att.Value = "DRAVEVIO SLD";
                PrivateCom600sldNode.Attributes.Append(att);
                xn_esld_sldbay = xdoc_scl.CreateElement("esld", "SLDBay", ESLD_NAMESPACE);
            }

            XmlDocument subStationFile = null;
            try
            {
                // If loading fails, the catch leaves subStationFile as an empty XmlDocument rather
                // than null.
                subStationFile = new XmlDocument();
                subStationFile.Load(GetADFilePath(nso));
            }
            catch
            {
            }

            foreach (IDisplayNode m in Measurands)
            {
                string t_ld_inst, t_prefix, t_ln_class, t_ln_inst, t_do_name, t_da_name, t_desc, IedName;
                // One unconnected symbol aborts the whole call with PCMToolException. The SLDBay
                // block is attached only after the loop, so none of the boxes built before it
                // reach the bay.
                if (!GetConnectedSignalPath(ref xdoc_scl, m, out t_ld_inst, out t_prefix, out t_ln_class, out t_ln_inst, out t_desc, out t_do_name, out t_da_name, out IedName))
                {
                    throw new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException("Unconnected symbol in GDE. Please connect " + m.Name, Category.Default);
                }

                XmlNode xn_mtb = xdoc_scl.CreateElement("esld", "MeasurementTextBox", ESLD_NAMESPACE);
                XmlAttribute att = xdoc_scl.CreateAttribute("x");
                att.Value = m.XPos.ToString();
                xn_mtb.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("y");
                att.Value = m.YPos.ToString();
                xn_mtb.Attributes.Append(att);

                XmlNode xn_esld_Measurement = xdoc_scl.CreateElement("esld", "Measurement", ESLD_NAMESPACE);
                att = xdoc_scl.CreateAttribute("iedName");
                att.Value = IedName;
                xn_esld_Measurement.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("ldInst");
                att.Value = t_ld_inst;
                xn_esld_Measurement.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("lnClass");
                att.Value = t_ln_class;
                xn_esld_Measurement.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("prefix");
                att.Value = t_prefix;
                xn_esld_Measurement.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("lnInst");
                att.Value = t_ln_inst;
                xn_esld_Measurement.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("doName");
                att.Value = t_do_name;
                xn_esld_Measurement.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("daName");
                att.Value = t_da_name;
                xn_esld_Measurement.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("showD");
                att.Value = "true";
                xn_esld_Measurement.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("text");
                att.Value = "";
                // With no caption, the text is looked up from a commonSA:Menu element whose link
                // is the dotted signal path. For example, ldInst "LD0", an empty prefix, "MMXU",
                // "1", "A" and "phsA" give "LD0.MMXU1.A.phsA". With no match, or if the query
                // throws, text stays "".
                if (m.Caption.Text == "")
                {
                    string xpath = t_ld_inst + "." + t_prefix + t_ln_class + t_ln_inst + "." + t_do_name + "." + t_da_name;
                    string XpathClientSCADA = "//commonSA:Menu[@link='" + xpath + "']";
                    try
                    {
                        XmlNodeList nl = XMLHandler.GetXPathNodes(xdoc_scl, XpathClientSCADA);
                        if ((nl.Count > 0) && (nl[0].Attributes["name"] != null))
                            att.Value = nl[0].Attributes["name"].Value;
                    }
                    catch
                    {
                    }
                }
                else att.Value = m.Caption.Text;
                xn_esld_Measurement.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("showUnit");
                // showUnit is "true" exactly when the unit caption text is non-empty.
                if (m.UnitCaption.Text != "") att.Value = "true";
                else att.Value = "false";
                xn_esld_Measurement.Attributes.Append(att);
                int tmp_decimals = 0;
                try
                {
                    // Decimals are the digits between the last '.' and the last format letter in
                    // the format caption. For "0.2f": i1 = 2, i2 = 3, the substring is "2" and
                    // decimals is 2. If parsing fails or the indices do not fit, the catch keeps
                    // 0.
                    if (m.FormatCaption.Text.Contains("."))
                    {
                        string desc = m.FormatCaption.Text.ToLower();
                        int i1 = desc.LastIndexOf('.') + 1;
                        int i2 = desc.LastIndexOfAny(new char[] { 'c', 'd', 'e', 'f', 'g', 'n', 'p', 'r' });
                        tmp_decimals = Int16.Parse(desc.Substring(i1, (i2 - i1)));
                    }
                }
                catch { }
                att = xdoc_scl.CreateAttribute("decimals");
                att.Value = tmp_decimals.ToString();
                xn_esld_Measurement.Attributes.Append(att);

                // These are the defaults when no unit is resolved: deviceUnit "1" and
                // displayMultiplier "0".
                string deviceUnit = "1";
                string displayMultiplier = "0";
                if (m.FormatCaption != null)
                {
                    // Looks up the SIUnit enum value whose text equals the whole unit caption and
                    // uses its ord attribute as deviceUnit.
                    string xpath = "/SCL/DataTypeTemplates/EnumType[@id='SIUnit']/EnumVal[.='" + m.UnitCaption.Text + "']";
                    XmlNodeList nl = XMLHandler.GetXPathNodes(subStationFile, xpath);
                    if (nl.Count > 0 && nl[0].Attributes["ord"] != null)
                    {
                        deviceUnit = nl[0].Attributes["ord"].Value;
                    }
                    // not found, maybe the first character in UnitCaption.Text is the display multiplier?
                    else if (m.UnitCaption.Text.Length > 1)
                    {
                        // Otherwise the first character is tried as a multiplier and the rest as
                        // the unit. For "kV", "V" is looked up in SIUnit and "k" in the multiplier
                        // enum, and their ords are written. If "V" is not found, deviceUnit goes
                        // back to "1" and displayMultiplier stays "0".
                        deviceUnit = m.UnitCaption.Text.Substring(1);
                        xpath = "/SCL/DataTypeTemplates/EnumType[@id='SIUnit']/EnumVal[.='" + deviceUnit + "']";
                        nl = XMLHandler.GetXPathNodes(subStationFile, xpath);
                        if (nl.Count > 0 && nl[0].Attributes["ord"] != null)
                        {
                            deviceUnit = nl[0].Attributes["ord"].Value;
                            displayMultiplier = m.UnitCaption.Text.Substring(0, 1);
                            xpath = "/SCL/DataTypeTemplates/EnumType[@id='multiplier']/EnumVal[.='" + displayMultiplier + "']";
                            nl = XMLHandler.GetXPathNodes(subStationFile, xpath);
                            if (nl.Count > 0 && nl[0].Attributes["ord"] != null)
                            {
                                displayMultiplier = nl[0].Attributes["ord"].Value;
                            }
                            else
                            {
                                // A unit is found but its leading character is not a known
                                // multiplier, so the display multiplier falls back to "0".
                                displayMultiplier = "0";
                            }
                        }
                        else
                        {
                            deviceUnit = "1";
                        }
                    }
                }

                att = xdoc_scl.CreateAttribute("displayMultiplier");
                att.Value = displayMultiplier;
                xn_esld_Measurement.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("deviceUnit");
                att.Value = deviceUnit;
                xn_esld_Measurement.Attributes.Append(att);
                // deviceMultiplier is always written as "0", whatever the caption.
                att = xdoc_scl.CreateAttribute("deviceMultiplier");
                att.Value = "0";
                xn_esld_Measurement.Attributes.Append(att);

                if (xn_mtb != null) xn_mtb.AppendChild(xn_esld_Measurement);
                if (xn_esld_sldbay != null) xn_esld_sldbay.AppendChild(xn_mtb);
            }

            if (PrivateCom600sldNode != null)
            {
                PrivateCom600sldNode.AppendChild(xn_esld_sldbay);
                // Prepending makes the SLDBay Private the bay's first child, ahead of nodes that
                // are already there.
                xn_bay.PrependChild(PrivateCom600sldNode);
            }

            subStationFile = null;
        }

        /// <summary>
        /// Writes one esld:Annotation per annotation node directly under the bay, with no Private
        /// wrapper. The caption text, position, CharacterHeight as size and a dir from
        /// Get61850LabelPosition vary per node. family "Times", style "normal" and color
        /// "rgb(1,1,1)" are fixed.
        /// </summary>
        private void WriteAnnotations(ref XmlDocument xdoc_scl, ref XmlNode xn_bay, ref List<IDisplayNode> Annotations, ref IDisplayType displayType)
        {
            foreach (IDisplayNode an in Annotations)
            {
                XmlNode xn_esld_Annotation = xdoc_scl.CreateElement("esld", "Annotation", ESLD_NAMESPACE);
                XmlAttribute att = xdoc_scl.CreateAttribute("text");
                att.Value = an.Caption.Text;
                xn_esld_Annotation.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("x");
                att.Value = an.XPos.ToString();
                xn_esld_Annotation.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("y");
                att.Value = an.YPos.ToString();
                xn_esld_Annotation.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("family");
                IDisplayFontType[] fontTypes = displayType.DisplayFontTypes;
                att.Value = "Times";
                xn_esld_Annotation.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("size");
                att.Value = displayType.CharacterHeight.ToString();
                xn_esld_Annotation.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("style");
                att.Value = "normal";
                xn_esld_Annotation.Attributes.Append(att);
                att = xdoc_scl.CreateAttribute("color");
                att.Value = "rgb(1,1,1)";
                xn_esld_Annotation.Attributes.Append(att);

                att = xdoc_scl.CreateAttribute("dir");
                att.Value = Get61850LabelPosition(an.LabelPosition);
                xn_esld_Annotation.Attributes.Append(att);
                xn_bay.AppendChild(xn_esld_Annotation);
            }
        }

        /// <summary>
        /// Builds an LNode element in the bay's prefix and returns it through xn_lnode. The element
        /// is not attached to the bay or anywhere else, so the caller must insert it.
        /// </summary>
        private void WriteLNode(ref XmlDocument xdoc_scl, ref XmlNode xn_bay, ref XmlNode xn_lnode, 
                                string iedName, string ldInst, string prefix, 
                                string lnClass, string lnInst, string desc)
        {
            XmlAttribute att = xdoc_scl.CreateAttribute("name");
            
            xn_lnode = xdoc_scl.CreateElement(xn_bay.Prefix, "LNode", null);

            att = xdoc_scl.CreateAttribute("iedName");
            att.Value = iedName;
            xn_lnode.Attributes.Append(att);

            att = xdoc_scl.CreateAttribute("ldInst");
            att.Value = ldInst;
            xn_lnode.Attributes.Append(att);

            att = xdoc_scl.CreateAttribute("prefix");
            att.Value = prefix;
            xn_lnode.Attributes.Append(att);

            att = xdoc_scl.CreateAttribute("lnClass");
            att.Value = lnClass;
            xn_lnode.Attributes.Append(att);

            att = xdoc_scl.CreateAttribute("lnInst");
            att.Value = lnInst;
            xn_lnode.Attributes.Append(att);

            xn_lnode.Attributes.Append(att);

            // desc is the last attribute written, after iedName, ldInst, prefix, lnClass and
            // lnInst.
            att = xdoc_scl.CreateAttribute("desc");
            att.Value = desc;
            xn_lnode.Attributes.Append(att);
        }

        /// <summary>
        /// Copies every element matched by /SCL/Substation/VoltageLevel/Bay/LNode in the substation
        /// file into xn_target, across all bays of that file. Each copy keeps the source attributes
        /// except iedName, which is replaced by the name of the first IED in xdoc_scl, or by
        /// DEFAULT_IED_NAME when there is none. Any exception ends the copy silently, possibly
        /// after some LNodes were already appended.
        /// </summary>
        private void CopyLNodes(IPCMNavigatorStructureObject nso, ref XmlDocument xdoc_scl, ref XmlNode xn_target)
        {
            XmlDocument subStationFile = new XmlDocument();
            try
            {
                subStationFile.Load(GetADFilePath(nso));
                string tmp_iedName = DEFAULT_IED_NAME;
                // use the name attribute from the IED element in the sld file
                string xpath = "/SCL/IED";
                XmlNodeList idNodes = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
                if (idNodes.Count > 0 && idNodes[0].Attributes["name"] != null) tmp_iedName = idNodes[0].Attributes["name"].Value;

                string t_substation, t_voltagelevel, t_bay;
                ReadCommonSldPath(ref xdoc_scl, out t_substation, out t_voltagelevel, out t_bay);
                xpath = "/SCL/Substation/VoltageLevel/Bay/LNode";
                idNodes = XMLHandler.GetXPathNodes(subStationFile, xpath);
                foreach (XmlNode n in idNodes)
                {
                    // Only element nodes are copied; any other node type is skipped.
                    if (n.NodeType != XmlNodeType.Element) continue;
                    // copy the LNode from the substation file to the target XmlNode
                    XmlNode xn_target_lnode = xdoc_scl.CreateElement(xn_target.Prefix, "LNode", null);
                    foreach (XmlAttribute att in n.Attributes)
                    {
                        // The attribute is re-created by its qualified name in the target
                        // document, so source attributes keep their names.
                        XmlAttribute xn_target_att = xdoc_scl.CreateAttribute(att.Name);
                        if (att.Name == "iedName") xn_target_att.Value = tmp_iedName;
                        else xn_target_att.Value = att.Value;
                        xn_target_lnode.Attributes.Append(xn_target_att);
                    }
                    Xml_AppendChild(ref xdoc_scl, xn_target, xn_target_lnode);
                }
            }
            catch 
            { 
            }
            finally
            {
                subStationFile = null;
            }
        }

        /// <summary>
        /// Removes from xdoc_scl every LNode in the named bay whose iedName, ldInst, prefix,
        /// lnClass and lnInst all equal those of xn_lnode. It does nothing if either the document
        /// or xn_lnode is null.
        /// </summary>
        private void RemoveBayLNode(ref XmlDocument xdoc_scl, ref XmlNode xn_lnode, string t_Substation, string t_VoltageLevel, string t_Bay)
        {
            if (xdoc_scl != null && xn_lnode != null)
            {
                // search for all LNode elements that belong to our bay
                try
                {
                    // An attribute missing on xn_lnode becomes '' in the query. That matches only
                    // LNodes where the attribute is present and empty, not those where it is
                    // absent.
                    string t_iedName = "";
                    string t_ldInst = "";
                    string t_prefix = "";
                    string t_lnClass = "";
                    string t_lnInst = "";

                    // get the values of the LNode we want to remove
                    if (xn_lnode.Attributes["iedName"] != null)
                        t_iedName = xn_lnode.Attributes["iedName"].Value;
                    if (xn_lnode.Attributes["ldInst"] != null)
                        t_ldInst = xn_lnode.Attributes["ldInst"].Value;
                    if (xn_lnode.Attributes["prefix"] != null)
                        t_prefix = xn_lnode.Attributes["prefix"].Value;
                    if (xn_lnode.Attributes["lnClass"] != null)
                        t_lnClass = xn_lnode.Attributes["lnClass"].Value;
                    if (xn_lnode.Attributes["lnInst"] != null)
                        t_lnInst = xn_lnode.Attributes["lnInst"].Value;

                    string xpath = "/SCL/Substation[@name='" + t_Substation + "']/VoltageLevel[@name='" + t_VoltageLevel + "']/Bay[@name='" + t_Bay + "']/LNode[@iedName='" + t_iedName + "'][@ldInst='" + t_ldInst + "'][@prefix='" + t_prefix + "'][@lnClass='" + t_lnClass + "'][@lnInst='" + t_lnInst + "']";
                    XmlNodeList nl = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
                    // Assemble a list first to avoid an 'enumeration has changed exception' when removing items from the collection.
                    List<XmlNode> nodesToRemove = new List<XmlNode>();

                    // The matches are copied into a list so that removing them does not change the
                    // collection being enumerated.
                    foreach (XmlNode n in nl)
                    {
                        nodesToRemove.Add(n);
                    }
                    foreach (XmlNode n in nodesToRemove)
                    {
                        XmlNode parent = n.ParentNode;
                        parent.RemoveChild(n);
                    }
                }
                catch (Exception e1)
                {
                    // Failures are reported as a warning PCMToolMessage and not rethrown, so the
                    // caller continues as if the removal had succeeded.
                    new PCMToolMessage("RemoveBayLNode: " + e1.Message, Category.Warning);
                }
            }
        }
    }
}
