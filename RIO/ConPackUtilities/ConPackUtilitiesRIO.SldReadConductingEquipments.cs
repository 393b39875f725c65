/*
 * Builds a device display page from the single-line-diagram data in an SCL XML file, checks that
 * diagram for link problems, and makes sure the SCL has a Substation/VoltageLevel/Bay skeleton.
 * ReadDisplayConfigurationFromFile clears the IED's current display pages, may read the symbol
 * library setting from an online device, loads the SCL and collects the IED's function blocks. It
 * then creates one page with one container and fills it by calling ReadConductingEquipments,
 * ReadConnectivityNodes, ReadMeasurands, ReadAnnotations, LinkSymbolsTogether and
 * AdjustDisplayNodePositions in that order. A Hashtable keyed by each node's description path is
 * handed to the equipment, connectivity and linking steps. CheckDisplayNodes compares link counts
 * with per-type limits from GetDisplayNodeNumberOfConnections, and AddBayStructure adds any
 * missing structure elements.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
    using DRAVEVIO.PCM.PCMInterfaces.Communication;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Xml;

    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        #region Private Methods

        /// <summary>
        /// Gets the display node next to given node
        /// This does not work if busbars are added to the SLD editor as disjoint rectangles,
        /// as they are usually done, since they are not "connected" by any links.
        /// </summary>
        /// <param name="busbarNode"></param>
        /// <param name="displayNodes"></param>
        /// <returns></returns>
        private IDisplayNode GetNearbyDisplayNode(IDisplayNode busbarNode, List<IDisplayNode> displayNodes)
        {
            // Returns the first node in the list that has a link whose destination has the same
            // ObjectId as busbarNode. Only links pointing into the busbar count; the busbar's own
            // outgoing links are not examined.
            foreach (IDisplayNode node in displayNodes)
            {
                foreach (IDisplayNodeLink link in node.Links)
                    if ((link.Destination as ICDSObject).ObjectId == (busbarNode as ICDSObject).ObjectId) return node;
            }
            // Reached when no node in the list links to the busbar node, including when the list
            // is empty.
            return null;
        }

        /// <summary>
        /// Gets number of minimum and maximum connections in SLD for given component type
        /// </summary>
        /// <param name="sld_component"></param>
        /// <param name="min_connections"></param>
        /// <param name="max_connections"></param>
        private void GetDisplayNodeNumberOfConnections(LHMINodeType sld_component, out int min_connections, out int max_connections)
        {
            // Out parameters must be assigned on every path. With 0/0 as the fallback, an unlisted
            // type fails the maximum check in CheckDisplayNodes as soon as it has one link.
            min_connections = 0;
            max_connections = 0;            

            // Maps a symbol type to its allowed link range. CheckDisplayNodes compares this range
            // with a count that adds the node's outgoing links to the links other nodes point at
            // it.
            switch (sld_component)
            {
                // These types allow no links at all, so CheckDisplayNodes reports any linked node
                // of these types as wrongly connected.
                case LHMINodeType.Unknown:
                case LHMINodeType.CircuitBreakerWithSwitch: // circuit break without switch!?
                case LHMINodeType.EarthDisconnectorWithMotorDrive: // earth disconnector with motor drive?
                case LHMINodeType.ConnectionPointToBusbar: // Ring
                case LHMINodeType.ConnectionPointToBusbar1: // Ring
                case LHMINodeType.Text:
                case LHMINodeType.Picture:
                case LHMINodeType.Arrow:
                case LHMINodeType.Ellipse:
                    min_connections = 0;
                    max_connections = 0;
                    break;
                // Busbar symbols need at least one link, and 999 leaves the upper end practically
                // open. CheckDisplayNodes narrows BusbarEnd to at most one link for some names.
                case LHMINodeType.BusbarConnectionPoint:
                case LHMINodeType.BusbarEnd:
                    min_connections = 1;
                    max_connections = 999;
                    break;
                case LHMINodeType.CurrentTransformerWithOnePriCore:
                case LHMINodeType.VoltageTransformerWithOnePriCore:
                case LHMINodeType.TransformerWithFourWindings:
                case LHMINodeType.CatActiveAuxiliary: // XG50_Active aux
                case LHMINodeType.VoltageTransformer: // XG45_Voltage transformer
                case LHMINodeType.CatActiveSelfShortenedFgr: // XNB50_Active
                case LHMINodeType.DisconnectorDriveVertical:
                case LHMINodeType.EarthingSwitchWithMechanicalDriveVert:
                case LHMINodeType.DisconnectorDriveVertical1:
                case LHMINodeType.EarthingSwitchWithMechanicalDriveVert1:
                case LHMINodeType.Measurand:
                case LHMINodeType.LTCCirSymbol:
                case LHMINodeType.Line:
                case LHMINodeType.Rectangle:
                case LHMINodeType.Polyline:
                case LHMINodeType.Frame:
                    // Exactly two links. For example, one outgoing link plus one incoming link
                    // gives 2, which passes for a Line.
                    min_connections = 2;
                    max_connections = 2;
                    break;
                case LHMINodeType.CurrentTransformerWithTwoPriCores:
                case LHMINodeType.trsDistributed_ArrowStraight:
                case LHMINodeType.trsDistributed_Curebent:
                case LHMINodeType.ModuleMxB415: // LD0
                case LHMINodeType.InductorFixed60DegVert: // cir, bai
                case LHMINodeType.DisconnectorManual: // manual, vertical
                case LHMINodeType.DisconnectorMotorDrive: // motor, vertical
                case LHMINodeType.CircuitBreaker: // circuit break without switch ((blackbox))!?
                case LHMINodeType.EarthingIndicator:
                case LHMINodeType.InductorFixed:
                case LHMINodeType.SurgeArrester:
                case LHMINodeType.Generator:
                case LHMINodeType.Motor:
                case LHMINodeType.Capacitor:
                    // Exactly one link, counting outgoing and incoming links together.
                    min_connections = 1;
                    max_connections = 1;
                    break;
                case LHMINodeType.ThreePhaseCurrentTransformerWithOnePriCoreAntiClockwise:
                case LHMINodeType.ThreePhaseCurrentTransformerWithOnePriCoreClockwise:
                case LHMINodeType.VoltageTransformerAntiClockwise:
                    // The three-phase transformer symbols need exactly three links.
                    min_connections = 3;
                    max_connections = 3;
                    break;
                case LHMINodeType.DisconnectorDriveTruck: // truck?
                    // The truck disconnector accepts one or two links. ReadConductingEquipments
                    // picks this type when the SLD symbol name is "truck".
                    min_connections = 1;
                    max_connections = 2;
                    break;
                default:
                    // Any type not named above is treated like Unknown.
                    min_connections = 0;
                    max_connections = 0;
                    break;
            }
        }

        /// <summary>
        /// Checks that SLD elements are properly connected to each other.
        /// Function also checks the duplicates of the places.
        /// </summary>
        /// <param name="nso">Navigator structure obejt</param>
        /// <param name="DisplayNodes">SLD display nodes</param>
        /// <returns>Returns true if sufficient connection and false if some faults exsists</returns>
        private bool CheckDisplayNodes(IPCMNavigatorStructureObject nso, IDisplayNode[] DisplayNodes)
        {
            // Collects every problem text, joined without separators. It stays empty when nothing
            // is found, and the dialog below is skipped in that case.
            string ret_val = "";

            int min_conns = 0;
            int max_conns = 0;
            // Compares every node with every other node, so the work grows with the square of the
            // node count.
            foreach (IDisplayNode fromDisplayNode in DisplayNodes)
            {                
                // The node's type decides the allowed link range used after the inner loop.
                LHMINodeType t = fromDisplayNode.GetTypeDescriptor().Type;
                GetDisplayNodeNumberOfConnections(t, out min_conns, out max_conns);

                // Number of links of fromDisplayNode displayNode
                int numberOfLinks = fromDisplayNode.Links.GetLength(0);

                foreach (IDisplayNode toDisplayNode in DisplayNodes)
                {
                    // Nodes are told apart by ObjectId, so a node is never compared with itself.
                    if ((fromDisplayNode as ICDSObject).ObjectId != (toDisplayNode as ICDSObject).ObjectId)
                    {
                        // Each link in another node that points to this node adds one to the
                        // count.
                        foreach (IDisplayNodeLink link in toDisplayNode.Links)
                        { if ((link.Destination as ICDSObject).ObjectId == (fromDisplayNode as ICDSObject).ObjectId) numberOfLinks++; }

                        // Two nodes count as sharing a place when both the X and Y differences are
                        // below 4. For example, (100,50) and (103,52) match, but (104,50) and
                        // (100,50) do not.
                        if ((Math.Abs(fromDisplayNode.XPos - toDisplayNode.XPos) < 4) &&
                           (Math.Abs(fromDisplayNode.YPos - toDisplayNode.YPos) < 4))
                        {
                            // Overlapping nodes are reported as duplicates only when
                            // Is_DisplayNodesLinked says they are not linked. Because the outer
                            // loop visits both nodes of a pair, one overlap can produce a message
                            // from each side.
                            if (!Is_DisplayNodesLinked(fromDisplayNode,toDisplayNode))
                            {
                                string explanation_str = fromDisplayNode.Caption.Text;
                                if (explanation_str == "") explanation_str = (fromDisplayNode as ICDSObject).Name; //if Caption is empty then Name is used
                                string tmp_ret_val = explanation_str + " " + localizationResourceManager.GetString("SLD_is_duplicate");
                                // When IsCRWOngoing is true, each problem is also raised
                                // immediately as a warning, because the closing dialog is skipped
                                // in that mode. Constructing the PCMToolMessage is the whole step;
                                // the object is not kept.
                                if (IsCRWOngoing(nso)) new PCMToolMessage(tmp_ret_val, Category.Warning);
                                ret_val += tmp_ret_val;
                            }                        
                        }
                    }                  
                }

                // Must come after GetDisplayNodeNumberOfConnections and before the comparison
                // below. A BusbarEnd whose name contains "_BusbarEnd_" may have only one link
                // instead of 999.
                if ((t == LHMINodeType.BusbarEnd) && (fromDisplayNode as ICDSObject).Name.Contains("_BusbarEnd_"))
                     max_conns = 1;

                // The minimum is checked first, and the maximum only in the else branch, so a node
                // gets at most one count message.
                if (numberOfLinks < min_conns) //SLD description does not fullfil min. number of connections
                {
                    string explanation_str = fromDisplayNode.Caption.Text;
                    if (explanation_str == "") explanation_str = (fromDisplayNode as ICDSObject).Name;//if Caption is empty then Name is used
                    string tmp_ret_val = explanation_str + " " + localizationResourceManager.GetString("SLD_is_missing_connection");
                    if (IsCRWOngoing(nso)) new PCMToolMessage(tmp_ret_val, Category.Warning);
                    ret_val += tmp_ret_val;
                }
                else if (numberOfLinks > max_conns) //SLD description is not fullfil max. number of connections
                {
                    string explanation_str = fromDisplayNode.Caption.Text;
                    if (explanation_str == "") explanation_str = (fromDisplayNode as ICDSObject).Name;//if Caption is empty then Name is used
                    string tmp_ret_val = explanation_str + " " + localizationResourceManager.GetString("SLD_is_wrongly_connected");
                    if (IsCRWOngoing(nso)) new PCMToolMessage(tmp_ret_val, Category.Warning);
                    ret_val += tmp_ret_val;
                }
            }

            // Problems are shown in one OK/Cancel dialog ending with the "SLD_continue" text.
            // Cancel returns false, and OK falls through to true.
            if (ret_val != "")
            {
                if (!IsCRWOngoing(nso)) // In batch mode no SLD supervision is conducted
                {   
                    ret_val += localizationResourceManager.GetString("SLD_continue");
                    DialogResult result = MessageBox.Show(ret_val, localizationResourceManager.GetString("SLD_error"), MessageBoxButtons.OKCancel);
                    if (result == DialogResult.Cancel) return false;
                }
            }

            // Also returns true when problems were found in the IsCRWOngoing mode, where no dialog
            // is shown.
            return true;
        }
        /// <summary>
        /// Creates Substation, VoltageLevel and Bay if they are not found in SCL file
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="xdoc_scl"></param>
        /// <returns></returns>
        private XmlNode AddBayStructure(IPCMNavigatorStructureObject nso, ref XmlDocument xdoc_scl)
        {
            // These flags record that Substation or VoltageLevel were newly created. The new
            // elements are attached to the document only at the end, so that they end up in the
            // right nesting and order.
            bool addSub = false;
            bool addVL = false;

            // Without an /SCL root nothing is created and null is returned.
            XmlNodeList nodes = XMLHandler.GetXPathNodes(xdoc_scl, "/SCL");
            XmlNode scl = null; // Root node
            if (nodes.Count != 0)
                scl = nodes[0];
            else
                return null;
            // The Header is remembered so that it can be kept in front of a newly inserted
            // Substation.
            nodes = XMLHandler.GetXPathNodes(xdoc_scl, "/SCL/Header");
            XmlNode sclHeader = null;
            if (nodes.Count != 0)
                sclHeader = nodes[0];

            // Search for the "Substation" node.
            nodes = XMLHandler.GetXPathNodes(xdoc_scl, "/SCL/Substation");
            XmlNode substation = null;
            XmlNode voltageLevel = null;
            XmlNode bay = null;
            // Only when no Substation exists is a new one built. Otherwise the first existing one
            // is used.
            if (nodes.Count == 0)
            {
                // If the substation node is missing, create new substation node.
                XmlNode newSubstation = xdoc_scl.CreateElement(scl.Prefix, "Substation", null);
                XmlAttribute attribute = xdoc_scl.CreateAttribute("name");
                // Default name, used when no ancestor with DataStructureObjectType 200 is found or
                // that ancestor has no SCLTechnicalKey.
                string substationName = "Substation";

                // Search the parent nodes for the name.
                for (IPCMNavigatorStructureObject structureObject = nso.GetParent(); structureObject != null; structureObject = structureObject.GetParent())
                {
                    // Walks upward starting at nso's parent. The search stops at the first
                    // ancestor of type 200, even if it has no SCLTechnicalKey property, in which
                    // case the default name stays.
                    if (structureObject.Dso != null)
                    {
                        if ((int)structureObject.Dso.DataStructureObjectType == 200)
                        {
                            // Found the substation, get the name.
                            if (structureObject.Dso.HasProperty("SCLTechnicalKey"))
                                substationName = structureObject.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

                            break;
                        }
                    }
                }

                attribute.Value = substationName;
                newSubstation.Attributes.Append(attribute);
                // The element exists only in memory here; it is attached to the root in the addSub
                // branch below.
                substation = newSubstation;
                addSub = true;
            }
            else
            {
                // An existing Substation keeps its name and contents.
                substation = nodes[0];
            }

            // The new VoltageLevel is named from the first ancestor of type 210, using the same
            // upward search as for the Substation.
            nodes = XMLHandler.GetXPathNodes(xdoc_scl, "/SCL/Substation/VoltageLevel");
            if (nodes.Count == 0)
            {
                // If the voltage level node is missing, create new level node.
                XmlNode newLevel = xdoc_scl.CreateElement(scl.Prefix, "VoltageLevel", null);
                XmlAttribute attribute = xdoc_scl.CreateAttribute("name");
                string levelName = "VoltageLevel";

                // Search the parent nodes for the name.
                for (IPCMNavigatorStructureObject structureObject = nso.GetParent(); structureObject != null; structureObject = structureObject.GetParent())
                {
                    if (structureObject.Dso != null)
                    {
                        if ((int)structureObject.Dso.DataStructureObjectType == 210)
                        {
                            // Found the voltage level, get the name.
                            if (structureObject.Dso.HasProperty("SCLTechnicalKey"))
                                levelName = structureObject.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

                            break;
                        }
                    }
                }

                attribute.Value = levelName;
                newLevel.Attributes.Append(attribute);
                voltageLevel = newLevel;
                // A new VoltageLevel is attached later, either inside a new Substation or appended
                // to the existing one.
                addVL = true;
            }
            else
            {
                voltageLevel = nodes[0];
            }

            // Search for the "Bay" nodes.
            nodes = XMLHandler.GetXPathNodes(xdoc_scl, "/SCL/Substation/VoltageLevel/Bay");
            // A Bay is created only when no Bay exists anywhere under
            // /SCL/Substation/VoltageLevel.
            if (nodes.Count == 0)
            {
                // If the bay node is missing, create new bay node 
                // and append it to voltage level node.
                XmlNode newBay = xdoc_scl.CreateElement(scl.Prefix, "Bay", null);
                XmlAttribute attribute = xdoc_scl.CreateAttribute("name");
                string bayName = "Bay";

                // Search the parent nodes for the name.
                for (IPCMNavigatorStructureObject structureObject = nso; structureObject != null; structureObject = structureObject.GetParent())
                {
                    // Unlike the two searches above, this one starts at nso itself, so nso can
                    // name the bay when its type is 220.
                    if (structureObject.Dso != null)
                    {
                        if ((int)structureObject.Dso.DataStructureObjectType == 220)
                        {
                            // Found the bay, get the name.
                            if (structureObject.Dso.HasProperty("SCLTechnicalKey"))
                                bayName = structureObject.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

                            break;
                        }
                    }
                }

                attribute.Value = bayName;
                newBay.Attributes.Append(attribute);
                // The Bay is appended to voltageLevel right away, even when that VoltageLevel is
                // not yet in the document; it comes along when the VoltageLevel is attached below.
                Xml_AppendChild(ref xdoc_scl, voltageLevel, newBay);
                // When a Bay already exists, bay stays null. The return statement queries the
                // document again in either case.
                bay = newBay;
            }

            // For a new Substation, the VoltageLevel goes inside it first and then the whole
            // Substation is placed at the front of the root.
            if (addSub)
            {
                Xml_AppendChild(ref xdoc_scl, substation, voltageLevel);

                // If SCL header tag was not in SCL file, the xsd schema test failed saying
                // "Element not expected 'Substation'"                
                if (sclHeader != null)
                {
                    string s = sclHeader.OuterXml;
                    // The Header is taken out and then prepended after the Substation. Prepending
                    // Substation and then Header gives the child order [Header, Substation, ...].
                    sclHeader.ParentNode.RemoveChild(sclHeader);
                    Xml_PrependChild(ref xdoc_scl, scl, substation);
                    Xml_PrependChild(ref xdoc_scl, scl, sclHeader);
                }
                else
                {
                    Xml_PrependChild(ref xdoc_scl, scl, substation);
                }
            }
            else if (addVL)
            {
                // Only the VoltageLevel is new here, so it is appended to the existing Substation.
                Xml_AppendChild(ref xdoc_scl, substation, voltageLevel);                
            }

            // Returns the first Bay in the document. That is the new one when the structure was
            // just built, and otherwise the first existing Bay.
            return XMLHandler.GetXPathNodes(xdoc_scl, "/SCL/Substation/VoltageLevel/Bay")[0];
        }

        /// <summary>
        /// Resolves the signal connected to a display node into LN attributes, DO/DA names and an
        /// IED name. It returns false on an error or for unconnected drawing and text types. An
        /// unconnected symbol, or an LN that is not found, still returns true with empty outputs.
        /// </summary>
        private bool GetConnectedSignalPath(ref XmlDocument xdoc_scl, IDisplayNode displayNode, out string ldInst, out string prefix,
            out string lnClass, out string lnInst, out string desc, out string doName, out string daName, out string iedName)
        {
            bool ret_val = true;

            // Do not define rest of variables here
            iedName = "";
            desc = ""; // not really necessary
            ldInst = "";
            prefix = "";
            lnClass = "";
            lnInst = "";
            doName = "";
            daName = "";

            // Find LD from IDisplayNode
            IConnectableObject connectableDisplayNode = (IConnectableObject)displayNode;
            // Only connected nodes are looked up; all outputs keep their empty values otherwise.
            if (connectableDisplayNode.IsConnected())
            {
                try
                {
                    // Only the first target object is used. If it is not an ISignal, the cast
                    // yields null and the next line throws into the outer catch.
                    ISignal connectedLNSignal = connectableDisplayNode.GetTargetObjects()[0] as ISignal;
                    // The internal type name is read as a dot-separated path. For example,
                    // "LD0.XCBR1.Pos.stVal" gives ldInst "LD0", offset 4 and lnClassInst "XCBR1".
                    string path = connectedLNSignal.GetTypeDescriptor().InternalTypeName;
                    ldInst = path.Substring(0, path.IndexOf('.'));
                    int offset = ldInst.Length + 1;
                    // If the path has no second dot, IndexOf returns -1 and gives a negative
                    // length. Substring then throws, and the outer catch turns that into an error
                    // and false.
                    string lnClassInst = path.Substring(offset, path.IndexOf('.', offset) - offset);

                    // Read the rest of the attributes from the LN tag in the given SCL file
                    string xmlNodeName = "//LDevice[@inst='" + ldInst + "']/LN[concat(@prefix,@lnClass,@inst)='" + lnClassInst + "']";

                    // The XPath matches the LN whose prefix, lnClass and inst, joined together,
                    // equal the second path segment. Only the first match is used.
                    XmlNodeList lnNodes = XMLHandler.GetXPathNodes(xdoc_scl, xmlNodeName);
                    if (lnNodes.Count > 0)
                    {
                        // All four attributes must be present. A missing one throws, and the outer
                        // catch turns that into an error and a false result.
                        prefix = lnNodes[0].Attributes["prefix"].Value;
                        lnClass = lnNodes[0].Attributes["lnClass"].Value;
                        lnInst = lnNodes[0].Attributes["inst"].Value;
                        desc = lnNodes[0].Attributes["desc"].Value;

                        // Extract dataObject and dataAttribute name from the signal type internal name (path)
                        try
                        {
                            // Four parts give DO parts[2] and DA parts[3]. Five parts "a.b.c.d.e"
                            // give DO "c" and DA "d.e". Six or more, "a.b.c.d.e.f", give DO "c.d"
                            // and DA "e.f". With fewer than four parts the index error is
                            // swallowed, and doName and daName stay empty.
                            string[] splittedTypeInternalName = path.Split('.');
                            if (splittedTypeInternalName.Length == 4)
                            {
                                doName = splittedTypeInternalName[2];
                                daName = splittedTypeInternalName[3];
                            }
                            else if (splittedTypeInternalName.Length == 5)
                            {
                                doName = splittedTypeInternalName[2];
                                daName = splittedTypeInternalName[3] + "." + splittedTypeInternalName[4];
                            }
                            else
                            {
                                doName = splittedTypeInternalName[2] + "." + splittedTypeInternalName[3];
                                daName = splittedTypeInternalName[4];
                                for (int index = 5; index < splittedTypeInternalName.Length; index++) daName = daName + "." + splittedTypeInternalName[index];
                            }
                        }
                        catch
                        {
                        }

                        //  Lets add also IED reference to XML output
                        string s1, s2, s3;
                        ReadCommonSldPath(ref xdoc_scl, out s1, out s2, out s3);
                        xmlNodeName = "/SCL/IED";

                        XmlNodeList iedNodes1 = XMLHandler.GetXPathNodes(xdoc_scl, xmlNodeName);
                        // The IED name comes from the first IED element, and only when it has a
                        // name attribute; otherwise it stays empty.
                        if (iedNodes1.Count > 0 && iedNodes1[0].Attributes["name"] != null) iedName = iedNodes1[0].Attributes["name"].Value;
                    }
                }
                catch
                {
                    // Any failure in the lookup is reported as an error naming the display node,
                    // and the method returns false.
                    new PCMToolMessage(string.Format(localizationResourceManager.GetString("cantGetGdeLNode"), (displayNode as ICDSObject).Name), Category.Error);
                    ret_val = false;
                }
            }
            else
            {
                // No connection
                LHMINodeType nodeType = displayNode.GetTypeDescriptor().Type;
                // Unconnected lines, rectangles, polylines, frames and text return false.
                // Unconnected symbols of other types return true with empty outputs.
                if (nodeType == LHMINodeType.Line ||
                    nodeType == LHMINodeType.Rectangle ||
                    nodeType == LHMINodeType.Polyline ||
                    nodeType == LHMINodeType.Frame ||
                    (nodeType == LHMINodeType.Text))
                    return false;
            }

            return ret_val;
        }
        #endregion Private Methods
        /// <summary>
        /// Normalises the document's namespaces and removes old SLD data nodes. The
        /// Substation/VoltageLevel/Bay skeleton is added only when XmlRemoveOldSldDataNodes returns
        /// null.
        /// </summary>
        public void RebuildSubstationStructure(IPCMNavigatorStructureObject nso, ref XmlDocument xdoc_target)
        {
            // The reference is replaced by what Xml_AddNamespaces returns, so later steps work on
            // that document.
            xdoc_target = Xml_AddNamespaces(ref xdoc_target);

            // Remove all DRAVEVIO SLD nodes just in case and add new structure.
            XmlNode gdenode = XmlRemoveOldSldDataNodes(ref xdoc_target);

            // Is needed if substation structure is not found.
            XmlNode secNode = null;
            if (gdenode == null) secNode = AddBayStructure(nso, ref xdoc_target);
        }

        /// <summary>
        /// Changes display configuration based on the SLD description of the given SCL file.
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="display"></param>
        /// <param name="currentIED"></param>
        /// <param name="sclFile"></param>
        /// <returns></returns>
        public bool ReadDisplayConfigurationFromFile(IPCMNavigatorStructureObject nso, IDisplay display, IIED currentIED,
           string sclFile)
        {
            // Stays false unless every step finishes. The finally block copies it into Result on
            // every exit.
            bool result = false;
            IDisplay oldDisplay = null;
            List<IDisplayPage> oldPages = null;
            List<IDisplayContainer> oldContainers = null;
            // Maps each node's description path to its display node. It is filled by
            // ReadConductingEquipments and passed on to the connectivity and linking steps.
            Hashtable displayNodePathTable = new Hashtable();
            List<IDisplayNode> oldDisplayNodes = null;
            List<IDisplayNode> oldAnnotations = null;

            IPCMConfigurationDataServer cds = null;
            IFunctionBlock[] functionBlocks = null;
            ArrayList functionBlocksArrayList = new ArrayList();

            // Called before the try block, so an exception from it is not wrapped into a
            // PCMToolException.
            GdeDispatcherInitialization(nso);
            
            try
            {                
                if (nso == null)
                {
                    throw new PCMToolException(String.Format("{0}", Dyn_ConPackUtilities.NSONotInitialized), Category.Error);
                }

                // create empty ADF directory
                string directory = GetADFileDirectory(nso);
                // Makes sure the directory from GetADFileDirectory exists; CreateDirectory also
                // creates missing parent folders.
                if (!System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }               

                // Stored in the IedGdeFontIndex field, which the page, container and node captions
                // below use as their FontId.
                IedGdeFontIndex = GetFontId(nso);

                // The IED's own LHMIDisplay is the display that gets rebuilt.
                oldDisplay = currentIED.LHMIDisplay;
                IDisplayType displayType = oldDisplay.GetTypeDescriptor();

                display = oldDisplay;

                // Existing pages are removed before anything is read, so every later exit leaves
                // the display without its old pages.
                RemoveAllPages(oldDisplay);

                List<PCMParameterDescription> symLibItems = new List<PCMParameterDescription>();
                List<string> symLibParameterNames = new List<string>();
                symLibParameterNames.Add("LD0.IHMI1.ESldSymFor.setVal"); // maybe this is IEC61850-6 dependent

                CommunicationHelper communicationHelper = new CommunicationHelper(nso);
                try
                {
                    communicationHelper.BeginSession(nso);
                    bool? isDeviceOnline = communicationHelper.IsDeviceOnline(nso);
                    // IEC61000 is set before the online check, so an offline device or a failed
                    // read keeps this default.
                    oldDisplay.SymbolLibrary = LHMISymbolLibrary.IEC61000;

                    if (isDeviceOnline == true)
                    {
                        symLibItems.AddRange(communicationHelper.ReadParameter(nso, symLibParameterNames, 5));

                        communicationHelper.EndSession();
                        if (symLibItems.Count > 0)
                        {
                            PCMParameterDescription d = symLibItems[0];
                            // A parameter value of "2" selects ANSI; any other value selects
                            // IEC61000.
                            if (d.Value.ToString() == "2") oldDisplay.SymbolLibrary = LHMISymbolLibrary.ANSI;
                            else oldDisplay.SymbolLibrary = LHMISymbolLibrary.IEC61000;
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure while reading the parameter only raises a warning, and the import
                    // goes on with the library already set.
                    new PCMToolMessage("Could not read LD0.IHMI1.ESldSymFor.setVal parameter value." +
                        e.Message, Category.Warning, "", nso.Caption, (object)this);
                }
                finally
                {
                    communicationHelper = null;
                }

                XmlDocument xdoc_scl = new XmlDocument();
                // Load throws for a missing or malformed file. The outer catch rethrows that as a
                // PCMToolException.
                xdoc_scl.Load(sclFile);
                xdoc_scl = Xml_AddNamespaces(ref xdoc_scl);  // See that namespaces are "correct" before starting to read the document

                // Create list of available functionblocks
                IApplication[] applications = currentIED.Applications;
                // Collects the function blocks of every application into one array for symbol
                // connection.
                if (applications != null)
                {
                    foreach (IApplication a in applications)
                    {
                        IFunctionBlock[] fbs = currentIED.GetFunctions(a);
                        foreach (IFunctionBlock fb in fbs)
                        {
                            functionBlocksArrayList.Add(fb);
                        }
                    }
                    functionBlocks = (IFunctionBlock[])functionBlocksArrayList.ToArray(typeof(IFunctionBlock));
                }

                // Without function blocks the method returns true with a warning. The old pages
                // are already removed, and the finally block sets Result to false because result
                // has not been set yet.
                if (functionBlocks == null || functionBlocks.Length == 0)
                {
                    new PCMToolMessage(localizationResourceManager.GetString("cantConnectGdeSymbols"), Category.Warning);
                    return true;
                }

                // Create the single display page (page 0 = main page)
                cds = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;

                // The common path is the prefix of every node description built in
                // ReadConductingEquipments.
                string commonPath = ReadCommonSldPath(ref xdoc_scl); 

                oldPages = new List<IDisplayPage>();
                int noOfPages = 1;
                // noOfPages is 1, so this loop runs once, with pageNo 1.
                for (int pageNo = 1; pageNo < noOfPages + 1; pageNo++)
                {
                    int GDEPageIndex = 0;
                    // The page is created at index 0, while its PageId and caption id are set to
                    // the loop value 1.
                    IDisplayPage page = oldDisplay.CreatePage(GDEPageIndex);
                    page.PageId = pageNo;
                    page.PageCaption.CaptionId = pageNo;
                    page.PageCaption.Text = "Display Page " + Convert.ToString(pageNo);
                    page.PageCaption.FontId = IedGdeFontIndex;

                    // Create single display canvas (page 0)
                    oldContainers = new List<IDisplayContainer>();
                    // Runs once, for container 1, which covers the whole display from the origin.
                    for (int containerNo = 1; containerNo < 2; containerNo++)
                    {
                        IDisplayContainer displayContainer = page.CreateContainer();
                        displayContainer.ContainerId = containerNo;
                        displayContainer.Caption.CaptionId = containerNo;
                        displayContainer.Width = displayType.DisplayWidth;
                        displayContainer.Height = displayType.DisplayHeight;
                        displayContainer.XPos = 0;
                        displayContainer.YPos = 0;
                        displayContainer.Caption.Text = "Display Page " + Convert.ToString(pageNo);
                        displayContainer.Caption.FontId = IedGdeFontIndex;

                        // nodeNumber is passed by value, so both readers below start at 0. The
                        // increments inside ReadConductingEquipments do not come back here.
                        int nodeNumber = 0;

                        // Equipment and connectivity nodes are read before LinkSymbolsTogether,
                        // which receives the same path table they fill.
                        ReadConductingEquipments(nso, cds, ref displayNodePathTable, nodeNumber, ref xdoc_scl,
                        ref  functionBlocks, ref displayContainer, ref displayType, commonPath);

                        ReadConnectivityNodes(nso, cds, ref displayNodePathTable, nodeNumber, ref xdoc_scl,
                         ref displayContainer, ref displayType, commonPath);

                        ReadMeasurands(nso, cds, ref oldDisplayNodes, ref xdoc_scl, ref functionBlocks, ref displayContainer);

                        ReadAnnotations(nso, cds, ref oldAnnotations, ref xdoc_scl, ref displayContainer);

                        LinkSymbolsTogether(nso, cds, ref displayNodePathTable, ref xdoc_scl, commonPath, ref displayContainer);
                        
                        // Needs to be done after measurands and annotations since file does not work if there are negative positions.
                        AdjustDisplayNodePositions(ref displayContainer);

                        oldContainers.Add(displayContainer); // Add new container last
                    } // Container

                    oldPages.Add(page);
                } // Page

                result = true;
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a PCMToolException that carries only the original
                // message.
                throw new PCMToolException(e.Message, Category.Error);
            }
            finally
            {
                // The signal id cache is cleared on success and on failure alike.
                ConnectableDisplayNodeSignalIds = null;
                Result = result;
            }

            return result;
        }

        private void ReadConductingEquipments(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds, ref Hashtable displayNodePathTable,
            int nodeNumber, ref XmlDocument xdoc_scl, ref IFunctionBlock[] functionBlocks, ref IDisplayContainer container,
            ref IDisplayType displayType, string t_CommonPath)
        {
            // Creates one display node per ConductingEquipment or PowerTransformer in the SCL. It
            // positions and captions the node, connects its LNodes and records it in the path
            // table under its description.
            IDisplayNode sldConductingEquipment;

            string description = "";
            // Selects ConductingEquipment and PowerTransformer elements that have a name and sit
            // in named Substation, VoltageLevel and Bay elements. The local: and esld: prefixes
            // rely on the namespaces the caller prepared with Xml_AddNamespaces.
            string xPath = "/local:SCL/local:Substation[@name]/local:VoltageLevel[@name]/local:Bay[@name]/local:ConductingEquipment[@name]|/local:SCL/local:Substation[@name]/local:VoltageLevel[@name]/local:Bay[@name]/local:PowerTransformer[@name]";
            XmlNodeList xconductingEquipments = XMLHandler.GetXPathNodes(xdoc_scl, xPath);
            // With no matches only a warning is raised, and the loop below does nothing.
            if (xconductingEquipments.Count == 0)
            { new PCMToolMessage(localizationResourceManager.GetString("noGDEdata"), Category.Warning); }

            // Holds "/x/y" keys of coordinates already taken by elements named "Out", so that each
            // Out gets its own position.
            List<string> usedOuts = new List<string>();

            foreach (XmlNode xce in xconductingEquipments)
            {
                string type = "";
                string ceName = "";
                string ceVirt = "";
                // Missing attributes leave empty strings; the type string is then mapped by
                // GetNodeType_from_61850.
                if (xce.Attributes["name"] != null) ceName = xce.Attributes["name"].Value;
                if (xce.Attributes["type"] != null) type = xce.Attributes["type"].Value;
                if (xce.Attributes["virtual"] != null) ceVirt = xce.Attributes["virtual"].Value;

                LHMINodeType nodeType = GetNodeType_from_61850(type);

                string styleName = "";
                // The element's own path is the prefix for its queries into the private DRAVEVIO
                // SLD data.
                String path = Xml_InstanciatePath(xce, xPath);
                String strTmp = path + "//local:Private[@type='DRAVEVIO SLD']/esld:Symbol";

                XmlNodeList sldSymbols = XMLHandler.GetXPathNodes(xdoc_scl, strTmp);
                if (sldSymbols.Count > 0)
                {
                    if (sldSymbols[0].Attributes["name"] != null) styleName = sldSymbols[0].Attributes["name"].Value.ToString();
                    // A symbol named "truck", in any letter case, overrides the mapped type with
                    // DisconnectorDriveTruck.
                    if (styleName.ToLower() == "truck") nodeType = LHMINodeType.DisconnectorDriveTruck;
                }

                // The node is created in the container before its position and captions are set.
                IDisplayNodeType displayNodeType = cds.GetCDSTypeSystem(nso).LookupDNodeTypeDescriptor(nodeType);
                sldConductingEquipment = container.CreateNode(displayNodeType);

                // Elements named "Out" get "/x/y" added to this description below, so that several
                // Outs stay separate keys in the path table.
                description = t_CommonPath + "/" + ceName;

                #region Locating
                int x = 0; int y = 0;

                // position the components.
                string sldDir = "";
                strTmp = path + "//local:Private[@type='DRAVEVIO SLD']/esld:Coord";

                XmlNodeList sldCoords = XMLHandler.GetXPathNodes(xdoc_scl, strTmp);
                // For most elements every Coord overwrites x, y and dir, so the last one wins. A
                // missing attribute keeps the earlier value, and a value that does not parse sets
                // 0. For "Out", two elements with Coords (10,20) and (30,40): the first takes
                // (10,20), and the second skips that used key and takes (30,40).
                foreach (XmlNode xCoord in sldCoords)
                {
                    if (xCoord.Attributes["x"] != null) int.TryParse(xCoord.Attributes["x"].Value.ToString(), out x);
                    if (xCoord.Attributes["y"] != null) int.TryParse(xCoord.Attributes["y"].Value.ToString(), out y);
                    if (xCoord.Attributes["dir"] != null) sldDir = xCoord.Attributes["dir"].Value.ToString();
                    string key = "/" + x.ToString() + "/" + y.ToString();
                    if (ceName == "Out" && !usedOuts.Contains(key))
                    {
                        description = description + "/" + x.ToString() + "/" + y.ToString();
                        usedOuts.Add(key);
                        break;
                    }
                }

                // Without any Coord element the node sits at (0,0).
                sldConductingEquipment.XPos = x;
                sldConductingEquipment.YPos = y;
                sldConductingEquipment.SymbolOrientation = GetSymbolOrientation_from_61850(sldDir);

                bool showName = false;
                string namePlc = "";
                strTmp = path + "//local:Private[@type='DRAVEVIO SLD']/esld:Display";

                
                XmlNodeList sldDisplay = XMLHandler.GetXPathNodes(xdoc_scl, strTmp);
                if (sldDisplay.Count > 0)
                {
                    // bool.TryParse accepts only "true" or "false" in any case; any other text,
                    // such as "1", leaves showName false.
                    if (sldDisplay[0].Attributes["displayName"] != null) bool.TryParse(sldDisplay[0].Attributes["displayName"].Value.ToString(), out showName);
                    if (sldDisplay[0].Attributes["namePlacement"] != null) namePlc = sldDisplay[0].Attributes["namePlacement"].Value.ToString();
                }

                // The caption shows the element name only when displayName is true.
                if (showName == false)
                    sldConductingEquipment.Caption.Text = "";
                else
                   sldConductingEquipment.Caption.Text = ceName;

                // GetLabelPositionXY reuses x and y as outputs. It works out the caption point
                // from the node position, the character size, the display type's symbol size and
                // the caption text.
                sldConductingEquipment.LabelPosition = GetLabelPosition_from_61850(namePlc);                
                GetLabelPositionXY(sldConductingEquipment.LabelPosition, new Point(sldConductingEquipment.XPos,
                    sldConductingEquipment.YPos), new Size(displayType.CharacterWidth, displayType.CharacterHeight),
                    displayType.SymbolSize, sldConductingEquipment.Caption.Text, out x, out y);

                sldConductingEquipment.Caption.XPos = x;
                sldConductingEquipment.Caption.YPos = y;

                // The format caption is placed at the same point as the main caption.
                sldConductingEquipment.FormatCaption.XPos = sldConductingEquipment.Caption.XPos;
                sldConductingEquipment.FormatCaption.YPos = sldConductingEquipment.Caption.YPos;
                #endregion

                // Caption.CaptionId must be the same as IDisplayNode Caption.CaptionId otherwise
                // LHMI crashes.
                sldConductingEquipment.FormatCaption.CaptionId = 450 + nodeNumber;
                // Gets the same id as FormatCaption. For nodeNumber 3, both get 453 and the main
                // caption gets 53.
                sldConductingEquipment.UnitCaption.CaptionId = 450 + nodeNumber;
                // Every equipment node gets the same fixed TabOrder.
                sldConductingEquipment.TabOrder = 1000000;                            
                // The node's own SymbolSize is 0; the display type's SymbolSize was used above
                // only for label placement.
                sldConductingEquipment.SymbolSize = 0;
                
                sldConductingEquipment.Caption.CaptionId = nodeNumber + 50;
                sldConductingEquipment.Caption.FontId = IedGdeFontIndex;
                (sldConductingEquipment as ICDSObject).Name = ceName;
                (sldConductingEquipment as ICDSObject).CustomerName = ceName;
                (sldConductingEquipment as ICDSObject).Description = description;

                // Connects the node to the IED's function blocks using the element's LNode data.
                ConnectLNodes(ref functionBlocks, ref sldConductingEquipment, ref xdoc_scl, xce, path, nodeNumber);                

                // The first node with a given description is the one stored. A later duplicate is
                // still created in the container but is left out of the table.
                if (!displayNodePathTable.ContainsKey(description)) 
                    displayNodePathTable.Add(description, sldConductingEquipment);

                // Only this method's copy of nodeNumber grows, so the caption ids run 50, 51, 52
                // and so on within one call.
                nodeNumber++;
            }
        }
    }
}
