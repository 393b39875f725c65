using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        #region Private Data

        /// <summary>
        /// Follows a via point's links until it reaches a non-via endpoint, then writes a Terminal
        /// for conductingEquipmentNode through Xml_WriteTerminalSubNode. viaPath is shared with
        /// callers and holds the via nodes visited so far, in order. On return it is back to the
        /// caller's chain, except where the symbol branch has already removed the last entry.
        /// </summary>
        private void WriteTerminalSubNodes_with_ViaPoints(ref XmlDocument xdoc_scl, ref List<IDisplayNode> JunctionPoints, ref XmlNode xn_condEquip,
                 ref List<IDisplayNode> ConductingEquipments, IDisplayNode conductingEquipmentNode,
                 ref List<IDisplayNode> ConnectivityNodes, IDisplayNode viaPointNode, string pathName, List<IDisplayNode> viaPath)
        {
            // Set once a terminal has been written for a symbol endpoint or for a non-via
            // connectivity node. After that, this call stops descending into further via points,
            // although later links are still examined and can still write terminals.
            bool PTW2Done = false;

            // Forward direction: the via point's own outgoing links.
            for (int iCounterlink = 0; iCounterlink < viaPointNode.Links.Length; iCounterlink++) // viaPoint may have more than one link?
            {
                string path = "";
                IDisplayNode link = viaPointNode.Links[iCounterlink].Destination;
                path = link.Description;

                // The destination's Description decides whether it is another via point; the
                // reverse loop below tests Name instead.
                if (path.Contains("ViaPoint"))
                {
                    // The Contains check stops cycles when via points link back to nodes already
                    // in the chain.
                    if (!viaPath.Contains(viaPointNode.Links[iCounterlink].Destination) && !PTW2Done)
                    {
                        viaPath.Add(viaPointNode.Links[iCounterlink].Destination);
                        WriteTerminalSubNodes_with_ViaPoints(ref xdoc_scl, ref JunctionPoints, ref xn_condEquip, ref ConductingEquipments, conductingEquipmentNode, 
                            ref ConnectivityNodes, viaPointNode.Links[iCounterlink].Destination, pathName, viaPath);
                        // The Contains guard is needed because the symbol branch in the nested
                        // call may already have removed this node from viaPath.
                        if(viaPath.Contains(viaPointNode.Links[iCounterlink].Destination))
                            viaPath.Remove(viaPointNode.Links[iCounterlink].Destination);
                    }
                }
                else if (viaPointNode.Links[iCounterlink].Destination.ObjectId != conductingEquipmentNode.ObjectId)  // avoid loop
                {
                    // When the chain ends at a symbol, the last via point in the chain becomes the
                    // connectivity node: its ConnectivityNodes entry gets a ConnectivityNode path
                    // in its Comment, and the terminal points at that path instead of at the
                    // symbol's Description.
                    if (IsSymbol(link.GetTypeDescriptor().Type))
                    {                        
                        // add CN via TrB CN via LDX -> truckCN
                        string tName = viaPath[viaPath.Count-1].Description;
                        // index is that of the first ConnectivityNodes entry whose Description
                        // equals the last via point's Description.
                        int index = ConnectivityNodes.FindIndex(d => d.Description == tName);
                        // Keeps everything from the first underscore onward, the underscore
                        // included. A Description of "ViaPoint_3" gives "ConnectivityNode_3", and
                        // with pathName "P" the path becomes "P/ConnectivityNode_3".
                        tName = "ConnectivityNode" + tName.Substring(tName.IndexOf("_"));
                        // The renamed via point is dropped from viaPath so it is not also written
                        // as an esld Via coordinate on this terminal's line.
                        viaPath.Remove(viaPath[viaPath.Count - 1]);
                        path = pathName + "/" + tName;
                        // Stores the path in the node's Comment under the "ConnectivityNode" key,
                        // passing the existing Comment to AddAdditionalDisplayNodeData.
                        ConnectivityNodes[index].Comment = AddAdditionalDisplayNodeData(ConnectivityNodes[index].Comment, "ConnectivityNode", path);
                        PTW2Done = true;
                    }
                    // path is the endpoint's Description, or the new ConnectivityNode path when
                    // the symbol branch ran. viaPath at this point is the chain of via coordinates
                    // written for the terminal.
                    Xml_WriteTerminalSubNode(ref xdoc_scl, ref xn_condEquip, ref ConductingEquipments, ref JunctionPoints, ref ConnectivityNodes, pathName, link, path, conductingEquipmentNode, viaPath);
                }
            }

            // Reverse direction: connectivity nodes whose own links point at this via point are
            // found by scanning all of ConnectivityNodes.
            foreach (IDisplayNode ce in ConnectivityNodes) // other nodes linked to the viaPointNode
            {
                foreach (IDisplayNodeLink ldns in ce.Links)
                {
                    if (ldns.Destination.ObjectId == viaPointNode.ObjectId)
                    {
                        // The via-point test here uses Name, unlike the Description test in the
                        // forward loop.
                        if (ce.Name.Contains("ViaPoint"))
                        {
                            // Same cycle guard and backtracking as in the forward loop.
                            if (!viaPath.Contains(ce) && !PTW2Done)
                            {
                                viaPath.Add(ce);
                                WriteTerminalSubNodes_with_ViaPoints(ref xdoc_scl, ref JunctionPoints, ref xn_condEquip, ref ConductingEquipments, conductingEquipmentNode, 
                                    ref ConnectivityNodes, ce, pathName, viaPath);
                                if (viaPath.Contains(ce))
                                    viaPath.Remove(ce);
                            }
                        }
                        else
                        {
                            // A non-via connectivity node is the endpoint; its Description becomes
                            // the terminal's connectivityNode path.
                            string path = ce.Description;
                            Xml_WriteTerminalSubNode(ref xdoc_scl, ref xn_condEquip, ref ConductingEquipments, ref JunctionPoints, ref ConnectivityNodes, pathName, ce, path, conductingEquipmentNode, viaPath);
                            PTW2Done = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Writes one Terminal for equipment ce that points at linkPath, optionally with SLD
        /// line-routing data, under xn_condEquip or under one of its winding children. link is the
        /// endpoint node; its name, coordinates and Comment select the routing data and drive the
        /// junction-point check.
        /// </summary>
        private void Xml_WriteTerminalSubNode(ref XmlDocument xdoc_scl, ref XmlNode xn_condEquip, ref List<IDisplayNode> ConductingEquipments, ref List<IDisplayNode> JunctionPoints,
            ref List<IDisplayNode> ConnectivityNodes, string pathName, IDisplayNode link, string linkPath, IDisplayNode ce, List<IDisplayNode> viaPath)
        {
            LHMINodeType ConductingEquipmentType = ce.GetTypeDescriptor().Type;
            // xn_condEquip is a ref parameter and may be swapped for a winding element below; it
            // is put back before returning so the caller's element is not replaced.
            XmlNode xn_condEquip_save = xn_condEquip;

            // Only the two three-winding transformer types get a winding lookup; for every other
            // type the Terminal goes directly under xn_condEquip.
            if (ConductingEquipmentType == LHMINodeType.PowerTransformerNode3W_D_A_A || ConductingEquipmentType == LHMINodeType.PowerTransformerNode3W_D_A_D)
            {
                xn_condEquip = GetPowerTransformerWinding(xn_condEquip, ce, link, ConductingEquipmentType);
            }

            // The Terminal takes the prefix of the element it will be placed under, which after
            // the swap above may be the winding element.
            XmlNode xn_Terminal = xdoc_scl.CreateElement(xn_condEquip.Prefix, "Terminal", null);

            XmlAttribute xn_att = xdoc_scl.CreateAttribute("connectivityNode");
            xn_att.Value = linkPath;
            xn_Terminal.Attributes.Append(xn_att);
            // linkPath is split on '/' into up to four parts. "S/V/B/CN" gives substationName S,
            // voltageLevelName V, bayName B and cNodeName CN. Missing parts become empty strings,
            // and parts after the fourth appear only in connectivityNode.
            string[] xpnames = linkPath.Split(new char[] { '/' });
            xn_att = xdoc_scl.CreateAttribute("substationName");
            xn_att.Value = xpnames.Length > 0 ? xpnames[0] : "";
            xn_Terminal.Attributes.Append(xn_att);
            xn_att = xdoc_scl.CreateAttribute("voltageLevelName");
            xn_att.Value = xpnames.Length > 1 ? xpnames[1] : "";
            xn_Terminal.Attributes.Append(xn_att);
            xn_att = xdoc_scl.CreateAttribute("bayName");
            xn_att.Value = xpnames.Length > 2 ? xpnames[2] : "";
            xn_Terminal.Attributes.Append(xn_att);
            xn_att = xdoc_scl.CreateAttribute("cNodeName");
            xn_att.Value = xpnames.Length > 3 ? xpnames[3] : "";
            xn_Terminal.Attributes.Append(xn_att);

            // Routing data is attached in one of three cases: a via chain exists, the endpoint is
            // a busbar, or the endpoint is grounded and its AdditionalEarthSymbol data contains
            // "true". In every other case the Terminal carries only its attributes.
            if (viaPath.Count > 0)
            {
                XmlNode xn_privateLineData = xdoc_scl.CreateElement(xn_condEquip.Prefix, "Private", null);
                xn_att = xdoc_scl.CreateAttribute("type");
                xn_att.Value = "DRAVEVIO SLD";
                xn_privateLineData.Attributes.Append(xn_att);

                XmlNode xn_privateLine = xdoc_scl.CreateElement("esld", "Line", ESLD_NAMESPACE);

                int x_temp = 0, y_temp = 0;
                // Writes one esld Via per chain entry, in visiting order; x_temp and y_temp end up
                // holding the last via point's coordinates.
                foreach (IDisplayNode viaNode in viaPath)
                {
                    XmlNode xn_privateVia = xdoc_scl.CreateElement("esld", "Via", ESLD_NAMESPACE);

                    xn_att = xdoc_scl.CreateAttribute("x");
                    xn_att.Value = viaNode.XPos.ToString();
                    xn_privateVia.Attributes.Append(xn_att);     
                    xn_att = xdoc_scl.CreateAttribute("y");
                    xn_att.Value = viaNode.YPos.ToString();
                    xn_privateVia.Attributes.Append(xn_att);

                    xn_privateLine.AppendChild(xn_privateVia);
                    x_temp = viaNode.XPos;
                    y_temp = viaNode.YPos;
                }
                // A busbar endpoint adds a StopAt point after the vias.
                if (link.Name.Contains("Busbar"))
                {
                    XmlNode xn_privateStopAt = xdoc_scl.CreateElement("esld", "StopAt", ESLD_NAMESPACE);

                    xn_att = xdoc_scl.CreateAttribute("x");
                    // When the busbar lies at the same Y as the last via, StopAt reuses that via's
                    // X, so it coincides with the last via point. For example, a last via at (120,
                    // 40) and a busbar at (300, 40) give StopAt (120, 40), while a busbar at (300,
                    // 80) gives (300, 80).
                    if (link.YPos == y_temp)
                        xn_att.Value = x_temp.ToString();
                    else
                        xn_att.Value = link.XPos.ToString();
                    xn_privateStopAt.Attributes.Append(xn_att);
                    xn_att = xdoc_scl.CreateAttribute("y");
                    xn_att.Value = link.YPos.ToString();
                    xn_privateStopAt.Attributes.Append(xn_att);

                    xn_privateLine.AppendChild(xn_privateStopAt);
                }

                xn_privateLineData.AppendChild(xn_privateLine);
                // The Private block is passed to Xml_AppendChild together with the Terminal,
                // before the Terminal itself is added to the equipment.
                Xml_AppendChild(ref xdoc_scl, xn_Terminal, xn_privateLineData);
            }
            else if (link.Name.Contains("Busbar"))
            {
                XmlNode xn_privateLineData = xdoc_scl.CreateElement(xn_condEquip.Prefix, "Private", null);
                xn_att = xdoc_scl.CreateAttribute("type");
                xn_att.Value = "DRAVEVIO SLD";
                xn_privateLineData.Attributes.Append(xn_att);

                XmlNode  xn_privateLine = xdoc_scl.CreateElement("esld", "Line", ESLD_NAMESPACE);
                XmlNode xn_privateStopAt = xdoc_scl.CreateElement("esld", "StopAt", ESLD_NAMESPACE);

                xn_att = xdoc_scl.CreateAttribute("x");
                xn_att.Value = link.XPos.ToString();
                xn_privateStopAt.Attributes.Append(xn_att);
                xn_att = xdoc_scl.CreateAttribute("y");
                xn_att.Value = link.YPos.ToString(); 
                xn_privateStopAt.Attributes.Append(xn_att);

                xn_privateLine.AppendChild(xn_privateStopAt);

                xn_privateLineData.AppendChild(xn_privateLine);
                Xml_AppendChild(ref xdoc_scl, xn_Terminal, xn_privateLineData);
            }
            else if (link.Name.Contains("grounded"))
            {
                // Grounded endpoints get the same single StopAt, but only when their Comment data
                // flags an additional earth symbol.
                if (GetAdditionalDisplayNodeData(link.Comment, "AdditionalEarthSymbol").Contains("true"))
                {
                    XmlNode xn_privateLineData = xdoc_scl.CreateElement(xn_condEquip.Prefix, "Private", null);
                    xn_att = xdoc_scl.CreateAttribute("type");
                    xn_att.Value = "DRAVEVIO SLD";
                    xn_privateLineData.Attributes.Append(xn_att);

                    XmlNode xn_privateLine = xdoc_scl.CreateElement("esld", "Line", ESLD_NAMESPACE);
                    XmlNode xn_privateStopAt = xdoc_scl.CreateElement("esld", "StopAt", ESLD_NAMESPACE);

                    xn_att = xdoc_scl.CreateAttribute("x");
                    xn_att.Value = link.XPos.ToString();
                    xn_privateStopAt.Attributes.Append(xn_att);
                    xn_att = xdoc_scl.CreateAttribute("y");
                    xn_att.Value = link.YPos.ToString();
                    xn_privateStopAt.Attributes.Append(xn_att);

                    xn_privateLine.AppendChild(xn_privateStopAt);

                    xn_privateLineData.AppendChild(xn_privateLine);
                    Xml_AppendChild(ref xdoc_scl, xn_Terminal, xn_privateLineData);
                }
            }

            // IsDuplicateJunctionPoint gets the endpoint's coordinates and the junction points
            // written so far. In the duplicate case no Terminal is appended, and a link that is
            // not itself in the list is recorded in SkippedJunctionPoints.
            if (IsDuplicateJunctionPoint(JunctionPoints, link.XPos, link.YPos))
            {
                if(!JunctionPoints.Contains(link))
                    SkippedJunctionPoints.Add(link);
                xn_condEquip = xn_condEquip_save;
            }
            else
            {
                // JunctionPoints is shared across calls, so adding the link here sends later
                // terminals at the same coordinates into the duplicate branch.
                JunctionPoints.Add(link);

                // Compares serialized XML text, so an identical Terminal, routing data included,
                // is not appended twice to the same element.
                if (!xn_condEquip.OuterXml.Contains(xn_Terminal.OuterXml))
                    Xml_AppendChild(ref xdoc_scl, xn_condEquip, xn_Terminal);

                // find the busbar being represented by the ground symbol for a truck breaker
                if (ce.GetTypeDescriptor().Type == LHMINodeType.EarthNode)
                {
                    // The earth symbol's orientation comes from where the other earth nodes lie.
                    // It stays Normal when there is no other earth node, and when there are
                    // several, the last one in ConductingEquipments decides.
                    LHMISymbolOrientation groundOrientation = LHMISymbolOrientation.Normal;
                    foreach (IDisplayNode cen in ConductingEquipments) // first find the orientation of the grounded object
                    {
                        if (cen != ce && cen.GetTypeDescriptor().Type == LHMINodeType.EarthNode)
                        {
                            // When the other earth node is farther off vertically than
                            // horizontally, one above (smaller Y) gives Rotate180, and one below
                            // leaves the current value. For ce at (100, 200) and another earth
                            // node at (100, 50), dx 0 < dy 150 and 50 < 200, so the result is
                            // Rotate180. Equal distances fall to the horizontal branch.
                            if (Math.Abs(ce.XPos - cen.XPos) < Math.Abs(ce.YPos - cen.YPos))
                            {
                                if (cen.YPos < ce.YPos)
                                    groundOrientation = LHMISymbolOrientation.Rotate180;
                            }
                            else
                            {
                                // In the horizontal case, an earth node to the left gives Rotate90
                                // and any other gives Rotate270. For ce at (100, 200) and another
                                // at (40, 210), dx 60 ≥ dy 10 and 40 < 100, so the result is
                                // Rotate90.
                                if (cen.XPos < ce.XPos)
                                    groundOrientation = LHMISymbolOrientation.Rotate90;
                                else
                                    groundOrientation = LHMISymbolOrientation.Rotate270;
                            }
                        }
                    }

                    // if orientation is rotate90, is the CN on the left of the ground symbol?
                    // if orientation is rotate180, is the CN above the ground symbol?
                    IDisplayNode ce_nl = null; // add the connection to the node link after the grounded one
                    // get the sld cns on the two branches we come from:
                    foreach (IDisplayNode cen in ConductingEquipments)
                    {
                        // Each circuit path yields a pair of bus nodes; when several circuit paths
                        // qualify, the last one in ConductingEquipments decides ce_nl.
                        if (cen.GetTypeDescriptor().Type == LHMINodeType.CircuitPath)
                        {
                            // A circuit path is expected to join exactly two bus nodes; ict caps
                            // collection at two, and fewer than two leaves a null entry, so such
                            // a circuit path is skipped.
                            IDisplayNode[] CNarray = new IDisplayNode[2];
                            // One visited-chain list per slot, seeded with the via point the slot
                            // starts from and passed to GetTruckCN_via_ViaPoints for its cycle
                            // check.
                            List<IDisplayNode>[] truckCN_viaPath = new List<IDisplayNode>[2] { new List<IDisplayNode>(), new List<IDisplayNode>() };
                            int ict = 0;

                            // find them via CircuitPath links
                            foreach (IDisplayNode conn in ConnectivityNodes)
                            {
                                foreach (IDisplayNodeLink dnlink in conn.Links)
                                {
                                    // Bus nodes that link to the circuit path are taken first, in
                                    // ConnectivityNodes order; the circuit path's own bus links
                                    // below fill any slot left.
                                    if (dnlink.Destination.ObjectId == cen.ObjectId && conn.GetTypeDescriptor().Type == LHMINodeType.BusNode
                                        && ict < CNarray.Length)
                                    {
                                        // A via point is resolved through its chain to a real bus
                                        // node, or to a renamed truck-breaker node; a null result
                                        // leaves the slot empty, so the circuit path is skipped.
                                        if (conn.Name.Contains("ViaPoint")) // traverse viaPoints to make CN
                                        {
                                            truckCN_viaPath[ict].Add(conn);
                                            CNarray[ict] = GetTruckCN_via_ViaPoints(conn, ref ConnectivityNodes, ref truckCN_viaPath[ict], pathName);
                                        }
                                        else
                                        {
                                            CNarray[ict] = conn;
                                        }
                                        ict++;
                                    }
                                }
                            }

                            // find links to them via junction points
                            foreach (IDisplayNodeLink ln in cen.Links)
                            {
                                // Second source: bus nodes the circuit path links to directly,
                                // with the same via-point handling.
                                if (ln.Destination.GetTypeDescriptor().Type == LHMINodeType.BusNode && ict < CNarray.Length)                                
                                {
                                    if (ln.Destination.Name.Contains("ViaPoint")) // traverse viaPoints to make CN
                                    {
                                        truckCN_viaPath[ict].Add(ln.Destination);
                                        CNarray[ict] = GetTruckCN_via_ViaPoints(ln.Destination, ref ConnectivityNodes, ref truckCN_viaPath[ict], pathName);
                                    }
                                    else
                                    {
                                        CNarray[ict] = ln.Destination;
                                    }
                                    ict++;
                                }
                            }

                            if (CNarray[0] == null || CNarray[1] == null)
                                continue;
                            // Picks the bus node on the side given by the orientation: Normal
                            // keeps the smaller Y, Rotate180 the larger Y, Rotate90 the smaller X
                            // and Rotate270 the larger X, with a tie going to CNarray[1]. For
                            // Normal with Y values 60 and 140, the first node is picked.
                            if (groundOrientation == LHMISymbolOrientation.Normal && CNarray[0].YPos < CNarray[1].YPos)
                                ce_nl = CNarray[0];
                            else if (groundOrientation == LHMISymbolOrientation.Rotate180 && CNarray[0].YPos > CNarray[1].YPos)
                                ce_nl = CNarray[0];
                            else if (groundOrientation == LHMISymbolOrientation.Rotate90 && CNarray[0].XPos < CNarray[1].XPos)
                                ce_nl = CNarray[0];
                            else if (groundOrientation == LHMISymbolOrientation.Rotate270 && CNarray[0].XPos > CNarray[1].XPos)
                                ce_nl = CNarray[0];
                            else
                                ce_nl = CNarray[1];                            
                        }
                    }

                    // Without a chosen bus node, or with one whose Description is not a '/' path,
                    // only the first Terminal is kept.
                    if (ce_nl == null)
                    {
                        xn_condEquip = xn_condEquip_save;
                        return;
                    }
                    linkPath = ce_nl.Description;
                    if (!linkPath.Contains("/"))
                    {
                        xn_condEquip = xn_condEquip_save;
                        return;
                    }

                    // The second Terminal uses the same attribute layout as the first, built from
                    // the chosen bus node's Description.
                    xn_Terminal = xdoc_scl.CreateElement(xn_condEquip.Prefix, "Terminal", null);

                    xn_att = xdoc_scl.CreateAttribute("connectivityNode");
                    xn_att.Value = linkPath;
                    xn_Terminal.Attributes.Append(xn_att);
                    xpnames = linkPath.Split(new char[] { '/' });
                    xn_att = xdoc_scl.CreateAttribute("substationName");
                    xn_att.Value = xpnames.Length > 0 ? xpnames[0] : "";
                    xn_Terminal.Attributes.Append(xn_att);
                    xn_att = xdoc_scl.CreateAttribute("voltageLevelName");
                    xn_att.Value = xpnames.Length > 1 ? xpnames[1] : "";
                    xn_Terminal.Attributes.Append(xn_att);
                    xn_att = xdoc_scl.CreateAttribute("bayName");
                    xn_att.Value = xpnames.Length > 2 ? xpnames[2] : "";
                    xn_Terminal.Attributes.Append(xn_att);
                    xn_att = xdoc_scl.CreateAttribute("cNodeName");
                    xn_att.Value = xpnames.Length > 3 ? xpnames[3] : "";
                    xn_Terminal.Attributes.Append(xn_att);

                    if (!xn_condEquip.OuterXml.Contains(xn_Terminal.OuterXml))
                        Xml_AppendChild(ref xdoc_scl, xn_condEquip, xn_Terminal);
                }                
                // Restores the caller's element after the winding swap at the top.
                xn_condEquip = xn_condEquip_save;
            }
        }


        /// <summary>
        /// Finds the proper PTW node based on orientation and position
        /// returns the conducting equipment node if the terminal on the PTW could not be decided
        /// </summary>
        /// <param name="xn_condEquip"></param>
        /// <param name="ce"></param>
        /// <param name="link"></param>
        /// <param name="nodeType"></param>
        private XmlNode GetPowerTransformerWinding(XmlNode xn_condEquip, IDisplayNode ce, IDisplayNode link, LHMINodeType nodeType)
        {
            // find out the winding of the transformer, PTW2 or PTW3
            foreach (XmlNode xn_child in xn_condEquip.ChildNodes)
            {
                // Only children whose type attribute is "PTW" are considered, in document order,
                // and the first one that meets a rule is returned.
                if (xn_child.Attributes["type"] != null && xn_child.Attributes["type"].Value == "PTW")
                {
                    int iptr = 1;
                    string rptw = xn_child.Attributes["name"].Value;
                    // The winding number is the second character of the name attribute read as a
                    // digit; a non-digit there skips the child.
                    if (!Int32.TryParse(rptw[1].ToString(), out iptr))
                    {
                        continue;
                    }
                    
                    // For a transformer drawn sideways, windings are told apart along X. On the
                    // same Y, a link to the left (ce.X greater) maps to winding 1, and a link to
                    // the right maps to winding 2 for D_A_A or 3 for D_A_D. Off that row, D_A_D
                    // takes winding 2 and D_A_A finds no match.
                    if (ce.SymbolOrientation == LHMISymbolOrientation.Rotate270 || ce.SymbolOrientation == LHMISymbolOrientation.Rotate90)
                    {
                        if (ce.YPos == link.YPos) // is on the same horizontal position as PTW
                        {
                            if (ce.XPos > link.XPos && iptr == 1)
                                return xn_child;
                            else if (ce.XPos < link.XPos && nodeType == LHMINodeType.PowerTransformerNode3W_D_A_A && iptr == 2)
                                return xn_child;
                            else if (ce.XPos < link.XPos && nodeType == LHMINodeType.PowerTransformerNode3W_D_A_D && iptr == 3)
                                return xn_child;
                        }
                        else if (nodeType == LHMINodeType.PowerTransformerNode3W_D_A_D && iptr == 2)
                            return xn_child;
                    }
                    // For an upright or upside-down transformer, the same rules apply along Y.
                    // With ce at (200, 300) and link at (200, 150), X is equal and 300 > 150, so
                    // winding 1 is returned.
                    if (ce.SymbolOrientation == LHMISymbolOrientation.Normal || ce.SymbolOrientation == LHMISymbolOrientation.Rotate180)
                    {
                        if (ce.XPos == link.XPos) // is on the same vertical position as PTW
                        {
                            if (ce.YPos > link.YPos && iptr == 1)
                                return xn_child;
                            else if (ce.YPos < link.YPos && nodeType == LHMINodeType.PowerTransformerNode3W_D_A_A && iptr == 2)
                                return xn_child;
                            else if (ce.YPos < link.YPos && nodeType == LHMINodeType.PowerTransformerNode3W_D_A_D && iptr == 3)
                                return xn_child;
                        }
                        else if (nodeType == LHMINodeType.PowerTransformerNode3W_D_A_D && iptr == 2)
                            return xn_child;
                    }
                }
            }
            // When no winding matched, the Terminal goes on the equipment element itself.
            return xn_condEquip; // default
        }

        /// <summary>
        /// Walks a via-point chain in both link directions and returns the first BusNode found that
        /// is not a via point. truckCN_viaPath holds the visited via points and stops them from
        /// being visited again.
        /// </summary>
        private IDisplayNode GetTruckCN_via_ViaPoints(IDisplayNode viaPointNode, ref List<IDisplayNode> ConnectivityNodes, 
                    ref List<IDisplayNode> truckCN_viaPath, string pathName)
        {
            IDisplayNode truckCN = null;
            // Reverse links first: nodes in ConnectivityNodes whose links point at this via point.
            foreach (IDisplayNode conn in ConnectivityNodes)
            {
                foreach (IDisplayNodeLink dnlink in conn.Links)
                {
                    if (dnlink.Destination.ObjectId == viaPointNode.ObjectId && 
                        conn.GetTypeDescriptor().Type == LHMINodeType.BusNode)
                    {
                        // A via-point neighbour is followed recursively, but scanning continues
                        // afterwards, so a later recursion's result replaces an earlier one in
                        // truckCN.
                        if (conn.Name.Contains("ViaPoint"))
                        {
                            if (!truckCN_viaPath.Contains(conn))
                            {
                                truckCN_viaPath.Add(conn);
                                truckCN = GetTruckCN_via_ViaPoints(conn, ref ConnectivityNodes, ref truckCN_viaPath, pathName);
                            }
                        }
                        else
                            return conn;
                    }
                }
            }
            // Then the via point's own forward links.
            foreach (IDisplayNodeLink ln in viaPointNode.Links)
            {
                if (ln.Destination.GetTypeDescriptor().Type == LHMINodeType.BusNode)
                {
                    if (ln.Destination.Name.Contains("ViaPoint"))
                    {
                        if (!truckCN_viaPath.Contains(ln.Destination))
                        {
                            truckCN_viaPath.Add(ln.Destination);
                            truckCN = GetTruckCN_via_ViaPoints(ln.Destination, ref ConnectivityNodes, ref truckCN_viaPath, pathName);
                        }
                    }
                    else
                        return ln.Destination;
                }     
            }

            // make truck CN via viaPointNode
            if (truckCN == null && truckCN_viaPath.Count > 0)
            {
                // When nothing was found, the most recently visited entry becomes the result. In
                // the deepest call of a dead-end chain this is the current via point, and outer
                // calls that receive a non-null result skip this step.
                truckCN = truckCN_viaPath[truckCN_viaPath.Count - 1];
                string truckName = truckCN.Name;
                if (truckName.Contains("ViaPoint"))
                {
                    // The node is renamed in place, keeping the text after the first underscore
                    // without the underscore. With pathName "P", Name "ViaPoint_7" becomes
                    // "TruckBreakerCN7" and Description becomes "P/TruckBreakerCN7", so later Name
                    // tests no longer see it as a via point.
                    truckCN.CustomerName = "TruckBreakerCN" + truckName.Substring(truckName.IndexOf("_") + 1);
                    truckCN.Name = truckCN.CustomerName;
                    truckCN.Description = pathName + "/" + truckCN.CustomerName;
                    // Removed from the chain so the returned node is not also listed as a via
                    // point.
                    truckCN_viaPath.Remove(truckCN_viaPath[truckCN_viaPath.Count - 1]);
                }
            }

            // Null when no bus node was found and the chain was empty.
            return truckCN;
        }
        #endregion

    }
}
