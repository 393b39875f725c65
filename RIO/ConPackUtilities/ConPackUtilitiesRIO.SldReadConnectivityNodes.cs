/*
 * Builds the display model of a single-line diagram from a parsed SCL document, creating display
 * nodes in an IDisplayContainer and wiring them with links. ReadConnectivityNodes creates one node
 * per ConnectivityNode, plus BusbarEnd nodes for busbars, and registers each under a path key in
 * displayNodePathTable. LinkSymbolsTogether later looks those keys up to create links, inserting
 * via-point nodes from CreateViaPointDisplayNode. ReadMeasurands and ReadAnnotations add
 * measurement and text nodes, and ConnectLNodes binds a node to function-block data through
 * SetConnectableObject. The path-keyed Hashtable is the shared state, so nodes must be read into
 * it before LinkSymbolsTogether runs.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable {

        /// <summary>
        /// Creates one display node for every ConnectivityNode under Substation/VoltageLevel/Bay
        /// and stores it in displayNodePathTable under its path key, which LinkSymbolsTogether
        /// later uses for lookups. nodeNumber is passed by value, so it rises by one per created
        /// node only inside this call. That keeps the 300+n and 750+n caption ids distinct among
        /// the nodes of this call.
        /// </summary>
        private void ReadConnectivityNodes(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds, ref Hashtable displayNodePathTable, Int32 nodeNumber, ref System.Xml.XmlDocument xdoc_scl, 
                                            ref IDisplayContainer container, ref IDisplayType displayType, String t_CommonPath) {
            // The [@name] predicates skip any Substation, VoltageLevel, Bay or ConnectivityNode
            // that has no name attribute.
            String xpath = "/local:SCL/local:Substation[@name]/local:VoltageLevel[@name]/local:Bay[@name]/local:ConnectivityNode[@name]";
            System.Xml.XmlNodeList xnl = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
            List<IDisplayNode> newNodes = new List<IDisplayNode>();
            foreach (System.Xml.XmlNode xn in xnl) {

                String name = "";
                String pathName = "";
                // A missing name leaves an empty string, which gives a path key of t_CommonPath +
                // "/".
                if (xn.Attributes["name"] != null) name = xn.Attributes["name"].Value;
                if (xn.Attributes["pathName"] != null) pathName = xn.Attributes["pathName"].Value;

                // Transparent is the default type. A name containing "grounded" in any letter
                // case, for example "Grounded_N1", makes the node a GroundedNode instead.
                LHMINodeType DisplayNodeType = LHMINodeType.Transparent;
                if (name.ToLower().Contains("grounded"))
                    DisplayNodeType = LHMINodeType.GroundedNode;

                // The instance XPath for this one element is the prefix for the Private/esld
                // lookups below, so they only match data inside this ConnectivityNode.
                String xpath_instance = Xml_InstanciatePath(xn, xpath);
                String xpathSld = xpath_instance + "//local:Private[@type='DRAVEVIO SLD']/esld:Busbar/*";
                System.Xml.XmlNodeList xnl2 = XMLHandler.GetXPathNodes(xdoc_scl, xpathSld);
                String PathName = "";
                String Path = t_CommonPath + "/" + name;

                // Any child under esld:Busbar turns the node into a BusbarNode, even if its name
                // contains "grounded". Its key then comes from ReadBusbarSldPath rather than from
                // t_CommonPath.
                if (xnl2.Count > 0)
                {
                    // This is busbar
                    DisplayNodeType = LHMINodeType.BusbarNode;
                    PathName = ReadBusbarSldPath(ref xdoc_scl, xpath_instance);
                    Path = PathName + "/" + name;
                }
                // Position and direction stay at 0, 0 and "" when there is no esld:Coord. TryParse
                // also leaves 0 when an attribute is not a valid integer.
                int x = 0, y = 0;
                string DirStr = "";
                xpathSld = xpath_instance + "//local:Private[@type='DRAVEVIO SLD']/esld:Coord";
                xnl2 = XMLHandler.GetXPathNodes(xdoc_scl, xpathSld);
                //Create node
                if (xnl2.Count > 0)
                {
                    // Only the first Coord element is read. A value such as "12.5" fails TryParse,
                    // so x becomes 0.
                    if (xnl2[0].Attributes["x"] != null) Int32.TryParse(xnl2[0].Attributes["x"].Value.ToString(), out x);
                    if (xnl2[0].Attributes["y"] != null) Int32.TryParse(xnl2[0].Attributes["y"].Value.ToString(), out y);
                    if (xnl2[0].Attributes["dir"] != null) DirStr = xnl2[0].Attributes["dir"].Value.ToString();
                    }

                // The node type descriptor is looked up through the CDS type system on every
                // iteration for the type chosen above.
                IDisplayNodeType DisplayType = cds.GetCDSTypeSystem(nso).LookupDNodeTypeDescriptor(DisplayNodeType);
                IDisplayNode newNode = container.CreateNode(DisplayType);
                newNode.Caption.Text = "";
                // Caption ids are offset from nodeNumber. For nodeNumber 4, Caption gets 304 and
                // both FormatCaption and UnitCaption get 754.
                newNode.Caption.CaptionId = 300 + nodeNumber;
                newNode.Caption.FontId = IedGdeFontIndex;
                newNode.FormatCaption.CaptionId = 750 + nodeNumber;
                newNode.UnitCaption.CaptionId = 750 + nodeNumber;
                newNode.SymbolSize = 0;
                newNode.Name = name;
                newNode.CustomerName = name;
                // Description holds the same path string that keys displayNodePathTable.
                newNode.Description = Path; // Is used as search ID
                newNode.XPos = x;
                newNode.YPos = y;
                newNode.SymbolOrientation = GetSymbolOrientation_from_61850(DirStr);
                // Create also BusbarEnd nodes for busbar
                xpathSld = xpath_instance + "//local:Private[@type='DRAVEVIO SLD']/esld:Busbar/*";
                xnl2 = XMLHandler.GetXPathNodes(xdoc_scl, xpathSld);
                // If the key is already present, the first node keeps the key. The new node is
                // still created in the container but cannot be found by path.
                if (!displayNodePathTable.ContainsKey(Path)) { displayNodePathTable.Add(Path, newNode); }
                newNodes.Add(newNode);
                // The increment comes before the BusbarEnd loop, so each busbar end gets its own
                // caption ids. For example, the busbar uses 300+n and its first end uses 300+n+1.
                nodeNumber++;
                int bend_cnt = 1;
                // bend_cnt numbers the ends from 1 in document order. LinkSymbolsTogether looks up
                // ends 1 and 2 by these suffixes.
                foreach (System.Xml.XmlNode xn2 in xnl2) {
                    // Create nodes
                    bool success;
                    int x2 = 0;
                    int y2 = 0;
                    // When x or y is missing or invalid, the coordinate stays 0. The success flag
                    // is not examined.
                    if (xn2.Attributes["x"] != null) success = Int32.TryParse(xn2.Attributes["x"].Value.ToString(), out x2);
                    if (xn2.Attributes["y"] != null) success = Int32.TryParse(xn2.Attributes["y"].Value.ToString(), out y2);
                    // Only the upper bound is clamped, so the symbol stays on the display. With
                    // DisplayWidth 640, SymbolSize 20 and x2 700, x2 becomes 620, while a negative
                    // x2 is kept as is.
                    x2 = Math.Min(displayType.DisplayWidth - displayType.SymbolSize, x2);
                    y2 = Math.Min(displayType.DisplayHeight - displayType.SymbolSize, y2);

                    // Create new node
                    DisplayNodeType = LHMINodeType.BusbarNode;
                    DisplayType = cds.GetCDSTypeSystem(nso).LookupDNodeTypeDescriptor(DisplayNodeType);
                    newNode = container.CreateNode(DisplayType);
                    // An end's key is built from PathName, which is only set when the node is a
                    // busbar. For PathName "S1/V1/B1" and name "BB1", the second end's key is
                    // "S1/V1/B1/BB1_BusbarEnd_2".
                    Path = PathName + "/" + name + "_BusbarEnd_" + bend_cnt.ToString();
                    newNode.Name = name + "_BusbarEnd_" + bend_cnt.ToString();
                    newNode.CustomerName = name;
                    newNode.SymbolSize = 0;
                    // The first end faces North and every later end faces South.
                    if (bend_cnt == 1)
                        newNode.SymbolOrientation = LHMISymbolOrientation.North;
                    else
                        newNode.SymbolOrientation = LHMISymbolOrientation.South;
                    newNode.Description = Path;
                    newNode.Caption.Text = "";
                    newNode.Caption.CaptionId = 300 + nodeNumber;
                    newNode.Caption.FontId = IedGdeFontIndex;
                    newNode.FormatCaption.CaptionId = 750 + nodeNumber;
                    newNode.UnitCaption.CaptionId = 750 + nodeNumber;
                    newNode.XPos = x2;
                    newNode.YPos = y2;

                    if (!displayNodePathTable.ContainsKey(Path)) { displayNodePathTable.Add(Path, newNode); }
                    newNodes.Add(newNode);
                    bend_cnt++;
                    nodeNumber++;
                }
            }
        }

        /// <summary>
        /// Creates one MeasurementTextBox node for each esld:MeasurementTextBox in a bay's SLD
        /// Private, and sets its position, captions and number format. It binds the node to
        /// function-block data through an FcDa reference built from the esld:Measurement
        /// attributes. Multiplier and unit codes are turned into text through EnumType lookups in
        /// the AdditionalFiles document. The out list is replaced with a new list, and
        /// measNodeNumber indexes into it, so entries line up with creation order.
        /// </summary>
        private void ReadMeasurands(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds, ref List<IDisplayNode> newMeasNodes, ref System.Xml.XmlDocument xdoc_scl, ref IFunctionBlock[] functionBlocks, ref IDisplayContainer container)
        {
            int measNodeNumber = 0;
            newMeasNodes = new List<IDisplayNode>();
            // The [@x][@y] predicates select only text boxes that carry both coordinates.
            String xpath = "/local:SCL/local:Substation[@name]/local:VoltageLevel[@name]/local:Bay[@name]/local:Private[@type='DRAVEVIO SLD']/esld:SLDBay/esld:MeasurementTextBox[@x][@y]";
            System.Xml.XmlNodeList xnl = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
            System.Xml.XmlDocument xdoc2 = null;
            // Read Measured Values
            // Read AdditionalFiles document
            try
            {
                // xdoc2 is assigned before Load. If loading throws, it is left as an empty,
                // non-null document rather than null, and the translation blocks below still run
                // against it.
                xdoc2 = new System.Xml.XmlDocument();
                xdoc2.Load(GetADFilePath(nso));
            }
            catch { }
            foreach (System.Xml.XmlNode xn in xnl) {
                IDisplayNodeType DisplayType = cds.GetCDSTypeSystem(nso).LookupDNodeTypeDescriptor(LHMINodeType.MeasurementTextBox);
                // Nodes are appended in the same order as measNodeNumber advances, so
                // newMeasNodes[measNodeNumber] is always the node just created.
                newMeasNodes.Add(container.CreateNode(DisplayType));

                bool success;
                int x = 0, y = 0;
                String DirStr = "";
                if (xn.Attributes["x"] != null) success = Int32.TryParse(xn.Attributes["x"].Value.ToString(), out x);
                if (xn.Attributes["y"] != null) success = Int32.TryParse(xn.Attributes["y"].Value.ToString(), out y);
                if (xn.Attributes["dir"] != null) DirStr = xn.Attributes["dir"].Value.ToString();
                newMeasNodes[measNodeNumber].XPos = x;
                newMeasNodes[measNodeNumber].YPos = y;
                newMeasNodes[measNodeNumber].SymbolOrientation = GetSymbolOrientation_from_61850(DirStr);
                newMeasNodes[measNodeNumber].SymbolSize = 0;
                // TabOrder 1000000 is a fixed value given to every measurement node. Annotations
                // get the same value.
                newMeasNodes[measNodeNumber].TabOrder = 1000000;

                String xpath_instance = Xml_InstanciatePath(xn, xpath);
                String xpath2 = xpath_instance + "/esld:Measurement";
                System.Xml.XmlNodeList xn2 = XMLHandler.GetXPathNodes(xdoc_scl, xpath2);
                String FcDa = "";
                String Text = "";
                Boolean ShowDecimals = true;
                int NumOfDec = 0;
                int NumOfDecUnit = 0;
                String DisplayMultiplier = "";
                String DeviceUnit = "";
                string DevMultiplier = "";
                // Only the first esld:Measurement is used. Without one, FcDa stays empty, Text
                // stays empty and the format uses 0 decimals.
                if (xn2.Count > 0)
                {
                    // The reference is built as ldInst "." prefix lnClass lnInst "." doName "."
                    // daName. For example, ldInst LD0, lnClass MMXU, lnInst 1, doName A and daName
                    // mag give "LD0.MMXU1.A.mag". A missing lnInst also drops the dot that follows
                    // it.
                    if (xn2[0].Attributes["ldInst"] != null) FcDa = xn2[0].Attributes["ldInst"].Value.ToString() + ".";
                    if (xn2[0].Attributes["prefix"] != null) FcDa = FcDa + xn2[0].Attributes["prefix"].Value.ToString();
                    if (xn2[0].Attributes["lnClass"] != null) FcDa = FcDa + xn2[0].Attributes["lnClass"].Value.ToString();
                    if (xn2[0].Attributes["lnInst"] != null) FcDa = FcDa + xn2[0].Attributes["lnInst"].Value.ToString() + ".";
                    if (xn2[0].Attributes["doName"] != null) FcDa = FcDa + xn2[0].Attributes["doName"].Value.ToString() + ".";
                    if (xn2[0].Attributes["daName"] != null) FcDa = FcDa + xn2[0].Attributes["daName"].Value.ToString();
                    // Read other info
                    if (xn2[0].Attributes["text"] != null) Text = xn2[0].Attributes["text"].Value.ToString();
                    // If showD is not "true" or "false", TryParse sets ShowDecimals to false, not
                    // to the default true.
                    if (xn2[0].Attributes["showD"] != null) success = Boolean.TryParse(xn2[0].Attributes["showD"].Value.ToString(), out ShowDecimals);
                    if (xn2[0].Attributes["decimals"] != null) success = Int32.TryParse(xn2[0].Attributes["decimals"].Value.ToString(), out NumOfDec);
                    if (xn2[0].Attributes["displayMultiplier"] != null) DisplayMultiplier = xn2[0].Attributes["displayMultiplier"].Value.ToString();
                    if (xn2[0].Attributes["deviceUnit"] != null) DeviceUnit = xn2[0].Attributes["deviceUnit"].Value.ToString();
                    if (xn2[0].Attributes["deviceMultiplier"] != null) DevMultiplier = xn2[0].Attributes["deviceMultiplier"].Value.ToString();
                    // Translation if AdditionalFiles document exists
                    try
                    {
                        if (xdoc2 != null)
                        {
                            // Translate DisplayMultiplier
                            xpath2 = "/local:SCL/local:DataTypeTemplates/local:EnumType[@id='multiplier']/local:EnumVal[@ord='" + DisplayMultiplier + "']";
                            xn2 = XMLHandler.GetXPathNodes(xdoc2, xpath2);
                            if (xn2.Count > 0) DisplayMultiplier = xn2[0].InnerText;
                            else DisplayMultiplier = "";
                        }
                    }
                    catch { } // Translation not available
                    try
                    {
                        if (xdoc2 != null)
                        {
                            // Translate DevMultiplier
                            xpath2 = "/local:SCL/local:DataTypeTemplates/local:EnumType[@id='multiplier']/local:EnumVal[@ord='" + DevMultiplier + "']";
                            xn2 = XMLHandler.GetXPathNodes(xdoc2, xpath2);
                            if (xn2.Count > 0) DevMultiplier = xn2[0].InnerText;
                            else DevMultiplier = "";
                        }
                    }
                    catch { } // Translation not available
                }
                // Additional info from MeasurementPrecision element
                xpath2 = xpath_instance + "/esld:MeasurementPrecision/esld:PrecisionFor";
                xn2 = XMLHandler.GetXPathNodes(xdoc_scl, xpath2);
                String UnitFC = "";
                if (xn2.Count > 0) {
                    if (xn2[0].Attributes["unit"] != null) UnitFC = xn2[0].Attributes["unit"].Value.ToString();
                    if (xn2[0].Attributes["decimals"] != null) success = Int32.TryParse(xn2[0].Attributes["decimals"].Value.ToString(), out NumOfDecUnit);
                }
                // Translate into Unit
                String UnitPostFix = "";
                try {
                    if (xdoc2 != null) {
                        // Translate DeviceUnit
                        xpath2 = "/local:SCL/local:DataTypeTemplates/local:EnumType[@id='SIUnit']/local:EnumVal[@ord='" + DeviceUnit + "']";
                        xn2 = XMLHandler.GetXPathNodes(xdoc2, xpath2);
                        if (xn2.Count > 0) UnitPostFix = xn2[0].InnerText;
                    }
                } catch { } // Translation not available


                // Caption ids are offset from the measurement index: 100+n for the unit, 150+n for
                // the format and 200+n for the text.
                newMeasNodes[measNodeNumber].UnitCaption.CaptionId = measNodeNumber + 100;
                // The unit caption is the translated multiplier text followed directly by the
                // translated unit text, with no separator.
                newMeasNodes[measNodeNumber].UnitCaption.Text = DisplayMultiplier + UnitPostFix;
                newMeasNodes[measNodeNumber].UnitCaption.FontId = IedGdeFontIndex;
                newMeasNodes[measNodeNumber].FormatCaption.XPos = x;
                newMeasNodes[measNodeNumber].FormatCaption.YPos = y;
                newMeasNodes[measNodeNumber].FormatCaption.CaptionId = measNodeNumber + 150;
                newMeasNodes[measNodeNumber].FormatCaption.FontId = IedGdeFontIndex;
                // The format string is printf-style with a width of 7. NumOfDec 2 gives "%7.2f",
                // and the default 0 gives "%7.0f".
                newMeasNodes[measNodeNumber].FormatCaption.Text = "%7." + NumOfDec.ToString() + "f";
                newMeasNodes[measNodeNumber].Caption.CaptionId = measNodeNumber + 200;
                newMeasNodes[measNodeNumber].Caption.FontId = IedGdeFontIndex;
                newMeasNodes[measNodeNumber].Caption.Text = Text;
                newMeasNodes[measNodeNumber].ScaleFactor = 1;
                // With no function blocks the node is created but not bound to any data.
                if (functionBlocks != null) 
                    {
                    SetConnectableObject(functionBlocks, newMeasNodes[measNodeNumber], FcDa);
                    }
                measNodeNumber++;
                }
            // The AdditionalFiles document is only referenced locally, so releasing the reference
            // ends its use.
            xdoc2 = null;
            }

        /// <summary>
        /// Creates one TextBox node for each esld:Annotation directly under a bay, taking text,
        /// position, direction and size from attributes with defaults. As in ReadMeasurands, the
        /// out list is replaced, and AnnotationNumber indexes the node created in the same
        /// iteration.
        /// </summary>
        private void ReadAnnotations(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds, ref List<IDisplayNode> newAnnotations, ref System.Xml.XmlDocument xdoc_scl, ref IDisplayContainer container)
        {
            Int32 AnnotationNumber = 0;
            newAnnotations = new List<IDisplayNode>();
            String xpath = "/local:SCL/local:Substation[@name]/local:VoltageLevel[@name]/local:Bay[@name]/esld:Annotation";
            System.Xml.XmlNodeList xnl = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
            foreach (System.Xml.XmlNode xn in xnl)
                {
                // Default
                LHMINodeType ChosenType = LHMINodeType.TextBox;
                IDisplayNodeType DisplayType = cds.GetCDSTypeSystem(nso).LookupDNodeTypeDescriptor(ChosenType);

                // Create new node TextBox 
                newAnnotations.Add(container.CreateNode(DisplayType));
                bool success;
                int x = 0, y = 0;
                // Defaults apply when an attribute is missing: direction "east", font size 12,
                // empty text.
                string DirStr = "east", Text = "", Family = "";
                int Size = 12;
                string Style = "", Color = "";
                if (xn.Attributes["text"] != null) Text = xn.Attributes["text"].Value;
                if (xn.Attributes["x"] != null) success = Int32.TryParse(xn.Attributes["x"].Value.ToString(), out x);
                if (xn.Attributes["y"] != null) success = Int32.TryParse(xn.Attributes["y"].Value.ToString(), out y);
                if (xn.Attributes["dir"] != null) DirStr = xn.Attributes["dir"].Value.ToString();
                if (xn.Attributes["family"] != null) Family = xn.Attributes["family"].Value;
                // A size that fails TryParse becomes 0, not the default 12.
                if (xn.Attributes["size"] != null) success = Int32.TryParse(xn.Attributes["size"].Value.ToString(), out Size);
                if (xn.Attributes["style"] != null) Style = xn.Attributes["style"].Value;
                if (xn.Attributes["color"] != null) Color = xn.Attributes["color"].Value;
                newAnnotations[AnnotationNumber].XPos = x;
                newAnnotations[AnnotationNumber].YPos = y;
                newAnnotations[AnnotationNumber].TabOrder = 1000000;
                newAnnotations[AnnotationNumber].SymbolOrientation = GetSymbolOrientation_from_61850(DirStr);
                // The annotation's size value is stored as the node's SymbolSize.
                newAnnotations[AnnotationNumber].SymbolSize = Size;
                // Captions use 250+n. FormatCaption and UnitCaption share 550+n, so annotation 3
                // gets 253 and 553.
                newAnnotations[AnnotationNumber].Caption.CaptionId = AnnotationNumber + 250;
                newAnnotations[AnnotationNumber].Caption.FontId = IedGdeFontIndex;
                newAnnotations[AnnotationNumber].Caption.Text = Text;
                newAnnotations[AnnotationNumber].FormatCaption.CaptionId = AnnotationNumber + 550;
                newAnnotations[AnnotationNumber].UnitCaption.CaptionId = AnnotationNumber + 550;
                AnnotationNumber++;
                }
            }

        /// <summary>
        /// Binds newNode to function-block data for each LNode of the equipment at xpath_instance.
        /// It builds an ldInst.prefix lnClass lnInst reference and appends a data-attribute suffix
        /// chosen by lnClass. Nothing happens without function blocks.
        /// </summary>
        private void ConnectLNodes(ref IFunctionBlock[] functionBlocks, ref IDisplayNode newNode, ref System.Xml.XmlDocument xdoc_scl, System.Xml.XmlNode xnc, String xpath_instance, int nodeNumber) {
            if (functionBlocks == null)
                return;
            // The union selects the element's LNode children, plus the element itself when it has
            // virtual='true'.
            String xpath = xpath_instance + "/local:LNode | " + xpath_instance + "[@virtual='true']";
            System.Xml.XmlNodeList xLN = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
            // If this is virtual node (AddOnsLib), then check for SlaveTruck as it is linked to different LNode
            if (xnc.Attributes["virtual"] != null) {
                xpath = xpath_instance + "/local:Private[@type='DRAVEVIO SLD']/esld:SlaveTruck";
                xLN = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
                string master_node_name = "";
                if ((xLN.Count > 0) && (xLN[0].Attributes["master"] != null))
                    master_node_name = xLN[0].Attributes["master"].Value;
                // With no master named, the XPath is widened to find LNodes on any element of the
                // bay whose Private has a Truck symbol.
                if (master_node_name == "") {
                    // Basic truck that has LNode truck linked - see if there is DRAVEVIO SLD Truck
                    xpath = xpath_instance + "/local:LNode[attribute::* and ../local:Private[attribute::type='DRAVEVIO SLD']/esld:Symbol[attribute::Name='Truck']]";
                    try {
                        // The index arithmetic deletes the ConductingEquipment name predicate. For
                        // ".../local:ConductingEquipment[@name='Q0']/local:LNode[...]", it cuts
                        // "[@name='Q0']" from the first "[" after the match to the next "]". Any
                        // exception leaves xpath as built above.
                        int ind1 = xpath.IndexOf("ConductingEquipment[@name=");
                        ind1 = xpath.IndexOf("[", ind1 + 1);
                        int ind2 = xpath.IndexOf("]", ind1);
                        xpath = xpath.Substring(0, ind1) + xpath.Substring(ind2 + 1);
                        }
                    catch { }
                }
                else {
                    // Transparant truck linked to different node - find that other node
                    xpath = xpath_instance + "/local:LNode";
                    try {
                        // The name value between the first pair of quotes after
                        // ConductingEquipment[@name= is replaced. With master "Q1", "[@name='Q0']"
                        // becomes "[@name='Q1']".
                        int ind1 = xpath.IndexOf("ConductingEquipment[@name=");
                        ind1 = xpath.IndexOf("'", ind1 + 1) + 1;
                        int ind2 = xpath.IndexOf("'", ind1);
                        xpath = xpath.Substring(0, ind1) + master_node_name + xpath.Substring(ind2);
                        }
                    catch { }
                    }
                xLN = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
                }
            foreach (System.Xml.XmlNode xn in xLN) {
                String Ld = "";
                String LN = "";
                // The reference is built as ldInst "." prefix lnClass lnInst. For example, ldInst
                // LD0, lnClass CSWI and lnInst 1 give "LD0.CSWI1".
                if (xn.Attributes["ldInst"] != null) LN = xn.Attributes["ldInst"].Value.ToString() + ".";
                if (xn.Attributes["prefix"] != null) LN += xn.Attributes["prefix"].Value.ToString();
                if (xn.Attributes["lnClass"] != null)
                    {
                    Ld = xn.Attributes["lnClass"].Value.ToString();
                    LN += Ld;
                    }
                if (xn.Attributes["lnInst"] != null) LN += xn.Attributes["lnInst"].Value.ToString();
                // Ld holds only lnClass, so the suffix depends on the class alone. CSWI1 above
                // becomes "LD0.CSWI1.Pos.stVal", and other classes get no suffix.
                switch (Ld)
                    {
                    case "XCBR":
                        LN += ".Pos.d";
                        break;
                    case "CSWI":
                    case "XSWI":
                        LN += ".Pos.stVal";
                        break;
                    case "CILO":
                        LN += ".EnaOpn.stVal";
                        break;
                    }
                // Try to connect
                newNode.TabOrder = nodeNumber + 1;
                // XCBR and CILO references get their suffix but are not passed to
                // SetConnectableObject. Every other class, including ones with no suffix, is
                // connected, and with several LNodes each one is connected in turn to the same
                // node.
                if (Ld != "XCBR" && Ld != "CILO")
                    SetConnectableObject(functionBlocks, newNode, LN);
                }
            }

        /// <summary>
        /// Creates the links of the diagram by walking every ConductingEquipment, PowerTransformer
        /// and ConnectivityNode in a bay. Each element's display node is found by path in
        /// displayNodePathTable, and each Terminal child's connectivityNode path is resolved to a
        /// second node. Via points are inserted as Transparent nodes along the way. The table must
        /// already hold the nodes made by ReadConnectivityNodes and the other symbol readers, or
        /// elements are skipped.
        /// </summary>
        private void LinkSymbolsTogether(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds, ref Hashtable displayNodePathTable, ref System.Xml.XmlDocument xdoc_scl, String t_CommonPath, ref IDisplayContainer container) {
            String xpath = "/local:SCL/local:Substation/local:VoltageLevel/local:Bay/local:ConductingEquipment|" +
                "/local:SCL/local:Substation/local:VoltageLevel/local:Bay/local:PowerTransformer|" +
                "/local:SCL/local:Substation/local:VoltageLevel/local:Bay/local:ConnectivityNode";
            IDisplayNode DisplayNode1, DisplayNode2;

            System.Xml.XmlNodeList xnl = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
            // linknumber is never changed, so every link created here is given link number 2.
            int linknumber = 2;
            foreach (System.Xml.XmlNode xnc in xnl) {
                String CNnodeName = "";
                String CNnodeType = "";
                String CNpathName = "";
                if (xnc.Attributes["name"] != null) CNnodeName = xnc.Attributes["name"].Value.ToString();
                if (xnc.Attributes["type"] != null) CNnodeType = xnc.Attributes["type"].Value.ToString();
                if (xnc.Attributes["pathName"] != null) CNpathName = xnc.Attributes["pathName"].Value.ToString();
                // The lookup key is t_CommonPath/name unless the element carries its own pathName,
                // which then replaces the whole key.
                string newNode1Path = t_CommonPath + "/" + CNnodeName;
                if (CNpathName != "") newNode1Path = CNpathName;
                // An element named "Out" gets its first Coord appended to the key, so several
                // outputs stay distinct. For example, "S1/V1/B1/Out" with Coord x 120 and y 40
                // becomes "S1/V1/B1/Out/120/40".
                if (CNnodeName == "Out") {
                    foreach (System.Xml.XmlNode xn in xnc.ChildNodes) {
                        if (xn.Attributes["type"] != null) {
                            foreach (System.Xml.XmlNode xn2 in xn.ChildNodes) {
                                if (xn2.Name == "esld:Coord")
                                    newNode1Path = newNode1Path + "/" + xn2.Attributes["x"].Value + "/" + xn2.Attributes["y"].Value;
                            }
                        }
                    }
                }

                // Elements with no display node registered under their key are skipped completely.
                if (!displayNodePathTable.ContainsKey(newNode1Path)) { continue; }

                foreach (System.Xml.XmlNode xn in xnc.ChildNodes) {
                    System.Xml.XmlNode xnt = xn;
                    // In SCL, EquipmentContainer.PTR may not be connected even if some of its
                    // TransformerWindings have Terminal resources with connectivityNode set. For this case
                    // we must here dive one level deeper into the PTR's TransformerWindings to
                    // make sure we remember what that torn apart are linked to.
                    if (CNnodeType == "PTR" && xnt.Attributes["name"] != null) {
                        // The transformer's own XML is loaded into a separate document so that the
                        // winding named by this child can be searched on its own. Only when
                        // exactly one Terminal is found does that Terminal stand in for the
                        // winding.
                        System.Xml.XmlDocument xdocPtr = new System.Xml.XmlDocument();
                        xdocPtr.LoadXml(xnc.OuterXml);
                        String twNodeName = xnt.Attributes["name"].Value;
                        String xpath2 = "//local:PowerTransformer/local:TransformerWinding[@name='" + twNodeName + "']/local:Terminal";
                        System.Xml.XmlNodeList xntl = XMLHandler.GetXPathNodes(xdocPtr, xpath2);
                        if (xntl.Count == 1)
                            xnt = xntl[0].CloneNode(true);
                    }
                    // DisplayNode1 is read again for every child. Vias found for one terminal
                    // therefore do not carry over as the start point of the next terminal.
                    DisplayNode1 = (IDisplayNode)displayNodePathTable[newNode1Path]; // Input / output symbol
                    // Check if there are ESLD vias in Terminal data and create new VIAs here
                    if ((xnc.OuterXml.Contains("esld:Via")) && (xnt.Attributes["connectivityNode"] != null)) {
                        // Create XML structure out of this ConnectivityNode item
                        System.Xml.XmlDocument xdocConNode = new System.Xml.XmlDocument();
                        // The element's XML is copied into its own document, and the esld prefix
                        // is declared on the copy's root with ESLD_NAMESPACE before the Via query
                        // runs against it.
                        xdocConNode.LoadXml(xnc.OuterXml);
                        System.Xml.XmlNode xnRootEsld = XMLHandler.GetXPathNodes(xdocConNode, "/*")[0];
                        System.Xml.XmlAttribute xa = xdocConNode.CreateAttribute("xmlns:esld");
                        xa.Value = ESLD_NAMESPACE;
                        xnRootEsld.Attributes.Append(xa);
                        // Only vias under the Terminal whose connectivityNode matches this child's
                        // value are selected, in document order.
                        string xpath2 = "//local:Terminal[@connectivityNode='" + xnt.Attributes["connectivityNode"].Value + "']/local:Private/esld:Line/esld:Via";
                        System.Xml.XmlNodeList xnl2 = XMLHandler.GetXPathNodes(xdocConNode, xpath2);
                        foreach (System.Xml.XmlNode xnVia in xnl2) { // Create each via point and change DisplayNode1 here
                            // Create new VIA display node
                            IDisplayNode newNodeVia = CreateViaPointDisplayNode(nso, cds, xnVia.Attributes["x"].Value, xnVia.Attributes["y"].Value, t_CommonPath, ref container, displayNodePathTable.Count);
                            int ConX = 0; int ConY = 0;
                            // Links leaving a non-Transparent symbol start 15 px to the right or
                            // lower when the target lies that way along the symbol's axis.
                            // Transparent nodes, vias included, connect at their exact position.
                            if (DisplayNode1.GetTypeDescriptor().Type != LHMINodeType.Transparent) {
                                if (((DisplayNode1.SymbolOrientation == LHMISymbolOrientation.East) || (DisplayNode1.SymbolOrientation == LHMISymbolOrientation.West)) &&
                                    DisplayNode1.XPos < newNodeVia.XPos) ConX = 15;
                                if (((DisplayNode1.SymbolOrientation == LHMISymbolOrientation.North) || (DisplayNode1.SymbolOrientation == LHMISymbolOrientation.South)) &&
                                    DisplayNode1.YPos < newNodeVia.YPos) ConY = 15;
                                }
                            // Create connection between DisplayNode1 and newNodeVia
                            DisplayNode1.CreateLink(newNodeVia, DisplayNode1.XPos + ConX, DisplayNode1.YPos + ConY, newNodeVia.XPos, newNodeVia.YPos, linknumber);
                            // The via is registered under its Name, "ViaPoint_" plus the number.
                            // Hashtable.Add throws if that key already exists.
                            displayNodePathTable.Add(newNodeVia.Name, newNodeVia); // Add it to list if it appears in other SLD
                            // The via becomes the new start point, so a chain such as symbol, via
                            // 1, via 2, target is drawn as consecutive links.
                            DisplayNode1 = newNodeVia;
                            }
                        }
                    if (xnt.Attributes["connectivityNode"] != null) {
                        // Xml has only one connection
                        String newNode2Path = xnt.Attributes["connectivityNode"].Value;
                        // Targets that have no registered node are skipped for this terminal only,
                        // and the loop moves to the next child.
                        if (!displayNodePathTable.ContainsKey(newNode2Path)) { continue; }
                        DisplayNode2 = (IDisplayNode)displayNodePathTable[newNode2Path]; // Connecting to this symbol
                        // For example, an East-facing symbol at x 100 linking to a target at x 200
                        // starts its link at x 115. A target at x 50 gives an offset of 0.
                        int ConX = 0; int ConY = 0;
                        // After the offset check, a source of type Busbar gets no link when the
                        // target is within 8 px on both axes and on the allowed side. For
                        // instance, a North busbar at (100,200) and a target at (104,205) get no
                        // link, while a target at (104,195) is linked. Other source types are
                        // always linked.
                        if (DisplayNode1.GetTypeDescriptor().Type != LHMINodeType.Transparent) {
                            if (((DisplayNode1.SymbolOrientation == LHMISymbolOrientation.East) || (DisplayNode1.SymbolOrientation == LHMISymbolOrientation.West)) &&
                                DisplayNode1.XPos < DisplayNode2.XPos) ConX = 15;
                            if (((DisplayNode1.SymbolOrientation == LHMISymbolOrientation.North) || (DisplayNode1.SymbolOrientation == LHMISymbolOrientation.South)) &&
                                DisplayNode1.YPos < DisplayNode2.YPos) ConY = 15;
                            }
                        // Busbar case
                        if (DisplayNode1.GetTypeDescriptor().Type == LHMINodeType.Busbar) {
                            // This is busbar symbol itself. No link is needed if the connection point is within 8 px in a supported direction
                            if (!(Math.Abs(DisplayNode2.XPos - DisplayNode1.XPos) <= 8 &&
                                Math.Abs(DisplayNode2.YPos - DisplayNode1.YPos) <= 8 &&
                                (DisplayNode1.SymbolOrientation != LHMISymbolOrientation.North || DisplayNode2.YPos >= DisplayNode1.YPos) && // These are the supported orientations
                                (DisplayNode1.SymbolOrientation != LHMISymbolOrientation.South || DisplayNode2.YPos <= DisplayNode1.YPos) &&
                                (DisplayNode1.SymbolOrientation != LHMISymbolOrientation.East || DisplayNode2.XPos <= DisplayNode1.XPos) &&
                                (DisplayNode1.SymbolOrientation != LHMISymbolOrientation.West || DisplayNode2.XPos >= DisplayNode1.XPos))) {
                                // Create link between Node1 and Node2
                                DisplayNode1.CreateLink(DisplayNode2, DisplayNode1.XPos + ConX, DisplayNode1.YPos + ConY, DisplayNode2.XPos, DisplayNode2.YPos, linknumber);
                                }
                            }
                        else {
                            // This is normal connection
                            DisplayNode1.CreateLink(DisplayNode2, DisplayNode1.XPos + ConX, DisplayNode1.YPos + ConY, DisplayNode2.XPos, DisplayNode2.YPos, linknumber);
                            }
                        }
                    else if (xnt.HasChildNodes) {
                        // We need to connect track elements to busbars if displayed
                        foreach (System.Xml.XmlNode xn2 in xnt.ChildNodes) {
                            // A child whose name contains "Busbar" links the element to
                            // BusbarEnd_1 and BusbarEnd_2 at exact positions. The Hashtable
                            // indexer returns null for a missing key, and the null checks skip
                            // such ends.
                            if (xn2.Name.Contains("Busbar")) {
                                DisplayNode2 = (IDisplayNode)displayNodePathTable[newNode1Path + "_BusbarEnd_1"]; // Connecting to this symbol
                                if (DisplayNode2 != null) DisplayNode1.CreateLink(DisplayNode2, DisplayNode1.XPos, DisplayNode1.YPos, DisplayNode2.XPos, DisplayNode2.YPos, linknumber);
                                DisplayNode2 = (IDisplayNode)displayNodePathTable[newNode1Path + "_BusbarEnd_2"]; // Connecting to this symbol
                                if (DisplayNode2 != null) DisplayNode1.CreateLink(DisplayNode2, DisplayNode1.XPos, DisplayNode1.YPos, DisplayNode2.XPos, DisplayNode2.YPos, linknumber);
                                }
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// Creates a Transparent node for a link via point at the given coordinates. Its name and
        /// caption ids are derived from nodeNumber, and the node is only created in the container;
        /// the caller is responsible for registering it in displayNodePathTable.
        /// </summary>
        private IDisplayNode CreateViaPointDisplayNode(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds, string xpos, string ypos, string commonPath, ref IDisplayContainer container, int nodeNumber)
        {
            // Create display node for the via point
            String CustomerName = "ViaPoint_" + nodeNumber.ToString();
            // Via Node
            LHMINodeType ChosenType = LHMINodeType.Transparent;
            IDisplayNodeType DisplayType = cds.GetCDSTypeSystem(nso).LookupDNodeTypeDescriptor(ChosenType);
            IDisplayNode VPnewNode = container.CreateNode(DisplayType);
            int x, y;
            // Coordinates that fail to parse become 0, which places the via at the origin.
            Int32.TryParse(xpos, out x);
            Int32.TryParse(ypos, out y);
            VPnewNode.XPos = x;
            VPnewNode.YPos = y;
            VPnewNode.Caption.Text = "";
            // Via captions use 350+n, and FormatCaption and UnitCaption share 650+n. With
            // nodeNumber 12, these are 362 and 662.
            VPnewNode.Caption.CaptionId = 350 + nodeNumber;
            VPnewNode.Caption.FontId = IedGdeFontIndex;
            VPnewNode.FormatCaption.CaptionId = 650 + nodeNumber;
            VPnewNode.UnitCaption.CaptionId = 650 + nodeNumber;
            VPnewNode.SymbolSize = 0;
            VPnewNode.Name = CustomerName;
            // The description follows the same "common path/name" pattern that symbol nodes use.
            VPnewNode.Description = commonPath + "/" + CustomerName;
            VPnewNode.CustomerName = CustomerName;
            VPnewNode.Comment = "";
            return VPnewNode;
            }

        // Read path in terms of Substation.VoltageLevel.Bay to which the file belongs to (used for symbol naming)
        private String ReadCommonSldPath(ref System.Xml.XmlDocument xdoc_scl) {
            // Builds "Substation/VoltageLevel/Bay" from the first element found at each level,
            // each one searched inside the name found at the level above. An empty name at any
            // level is left out of the result.
            String returnPath = "";
            String subsPath = "";
            String voltPath = "";
            String bayPath = "";
            // These queries use unprefixed element names, unlike the local: prefixed queries in
            // the other methods.
            System.Xml.XmlNodeList xnl = XMLHandler.GetXPathNodes(xdoc_scl, "/SCL/Substation");
            if ((xnl.Count > 0) && (xnl[0].Attributes["name"] != null)) subsPath = xnl[0].Attributes["name"].Value;
            // If no substation name was found, the predicate becomes [@name=''], which matches
            // only a Substation whose name is empty.
            xnl = XMLHandler.GetXPathNodes(xdoc_scl, "/SCL/Substation[@name='" + subsPath + "']/VoltageLevel");
            if ((xnl.Count > 0) && (xnl[0].Attributes["name"] != null)) voltPath = xnl[0].Attributes["name"].Value;
            xnl = XMLHandler.GetXPathNodes(xdoc_scl, "/SCL/Substation[@name='" + subsPath + "']/VoltageLevel[@name='" + voltPath + "']/Bay");
            if ((xnl.Count > 0) && (xnl[0].Attributes["name"] != null)) bayPath = xnl[0].Attributes["name"].Value;
            // Parts are joined in order. An empty substation with voltage level "V1" and bay "B1"
            // gives "/V1/B1", with a leading slash.
            if (subsPath != "") returnPath = subsPath;
            if (voltPath != "") returnPath = returnPath + "/" + voltPath;
            if (bayPath != "") returnPath = returnPath + "/" + bayPath;
            return returnPath;
            }

        /// <summary>
        /// Splits the common path into its three parts and sets each out value to "" when that part
        /// is missing.
        /// </summary>
        private void ReadCommonSldPath(ref System.Xml.XmlDocument xdoc_scl, out string t_Substation, out string t_VoltageLevel, out string t_Bay) {
            String t_ReturnedPath = ReadCommonSldPath(ref xdoc_scl);
            // An empty path splits into one empty token, so all three outputs end up "". A path of
            // "S1/V1" leaves t_Bay empty.
            String[] pathTokens = t_ReturnedPath.Split('/');
            t_Bay = t_VoltageLevel = t_Substation = "";
            if (pathTokens.Length > 0) t_Substation = pathTokens[0];
            if (pathTokens.Length > 1) t_VoltageLevel = pathTokens[1];
            if (pathTokens.Length > 2) t_Bay = pathTokens[2];
            }

        }
    }
