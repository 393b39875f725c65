/*
 * Writes a bay's single-line diagram, taken from an IED's local HMI display, into an SCL file.
 * WriteGdeToSclFile loads the file and clears or creates the bay. It then sorts each container's
 * display nodes by type into equipment, connectivity, text, measurand and status lists, and hands
 * those lists through a fixed chain of helpers that add elements under the bay.
 * WriteConductingEquipments turns each equipment node into a ConductingEquipment or
 * PowerTransformer element with LNode and Private children. WriteTerminalSubNodes then adds its
 * terminals, inserting junction nodes into the display where two equipments were linked directly.
 * The same XmlDocument and bay node are passed by ref through every step, and the file is saved,
 * then optionally stored, only after at least one container was processed.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
  public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, System.IDisposable
  {
    /// <summary>
    /// Returns false without writing when the pre-check on the loaded file fails or when no
    /// container was processed, and returns true after saving. With store set, the result is also
    /// stored through the configuration data server. Pages and containers are read from
    /// currentIED.LHMIDisplay.
    /// </summary>
    public bool WriteGdeToSclFile(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso,
        DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplay display, DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IIED currentIED, string sclFile, bool store)
    {
      bool ret = false;
      System.Xml.XmlDocument xdoc_scl = new System.Xml.XmlDocument();
      try
      {
        // PreserveWhitespace keeps the file's original formatting on write-back, and a null
        // XmlResolver stops Load from fetching external resources such as a DTD.
        xdoc_scl.PreserveWhitespace = true;
        xdoc_scl.XmlResolver = null;
        xdoc_scl.Load(sclFile);
        // When the pre-check fails, the method leaves before anything is changed, so the file on
        // disk stays as it was.
        if (!Is_Gde_AnyDisplayNode(nso, ref xdoc_scl))
        {  //temporary Fix to avoid the crash of MIS scl files only with IedName
          xdoc_scl = null;
          return false;
        }

        // The namespace step returns the document to use from here on, so its result replaces
        // xdoc_scl before any node is created.
        xdoc_scl=Xml_AddNamespaces(ref xdoc_scl);   //SCL Ed 2.0 modify 20110803

        // First, remove old SLD data...
        System.Xml.XmlNode xn_bay = XmlRemoveOldSldDataNodes(ref xdoc_scl);

        // ...or create new one
        if (xn_bay == null)
        {
          // A null result means no bay with earlier SLD data was found, so a bay structure is
          // built from the navigator object; every later write targets this node.
          xn_bay = AddBayStructure(nso, ref xdoc_scl);
        }

        // idtype, the display's type descriptor, is passed on to the connectivity, annotation and
        // version writers.
        DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplay idisp = currentIED.LHMIDisplay;
        DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayPage[] pgs = idisp.Pages;
        DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.IDisplayType idtype = idisp.GetTypeDescriptor();
        for (int i = 0; i < pgs.Length; i++)
        {  //First loop should determine the no of active pages
          DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayCaption caption = pgs[i].PageCaption;
          DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayContainer[] contnrs = pgs[i].Containers; //should only be 1
          for (int j = 0; j < contnrs.Length; j++)
          {  //Second loop should determine the no of active containers in every page
            DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayContainer contnr = contnrs[j];
            // A null entry ends the scan of this page's containers; later containers on the same
            // page are not visited.
            if (contnr == null) break;
            // Every container must pass the display-node check, otherwise a localized SLD error is
            // thrown and, through the catch below, nothing is saved.
            if (!CheckDisplayNodes(nso, contnr.Nodes))
              throw (new Exception(localizationResourceManager.GetString("SLD_error")));
            DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayCaption captn = contnr.Caption;
            DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode[] nodes = contnr.Nodes;
            System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode> ConductingEquipments = new System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode>();
            System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode> ConnectivityNodes = new System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode>();
            System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode> Texts = new System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode>();
            System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode> Measurands = new System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode>();
            System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode> StatusDisplays = new System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode>();
            // SkippedJunctionPoints is a class field, not a local, so it is replaced with an empty
            // list for each container before the helpers that share it run.
            SkippedJunctionPoints = new System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode>();
            for (int k = 0; k < nodes.Length; k++)
            {
              DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode dn = nodes[k];
              // Button, Led, Switch, Busbar and GenericJunction go to StatusDisplays, while
              // CircuitBreaker and Transformer are the conducting equipments. Every type not
              // listed, including Bay, Busbar1, Busbar2 and the Dplus types, falls to
              // ConnectivityNodes.
              switch (dn.GetTypeDescriptor().Type)
              {
                case DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Button:
                case DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Led:
                case DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Switch:
                case DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Busbar:
                case DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.GenericJunction:
                  StatusDisplays.Add(dn);
                  break;
                case DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Measurand:
                  Measurands.Add(dn);
                  break;
                case DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Text:
                  Texts.Add(dn);
                  break;
                case DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.CircuitBreaker:
                case DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Transformer:
                  ConductingEquipments.Add(dn);
                  break;
                default:
                  ConnectivityNodes.Add(dn);
                  break;
              }
            }

            // Junction-point completion receives the lists and the container by ref and runs
            // before the renaming and writing steps, which work on what it leaves behind.
            JunctionPointsComplementation(nso, ref xdoc_scl, ref ConductingEquipments, ref ConnectivityNodes, ref StatusDisplays, ref contnr);
            // The node array is read again so the comment clearing at the end works on the
            // container's nodes as they are after completion.
            nodes = contnr.Nodes;

            RenameDisplayNodes(ref xdoc_scl, ref ConnectivityNodes, ref StatusDisplays);
            WriteMeasurands(nso, ref xdoc_scl, ref xn_bay, ref Measurands);
            CopyLNodes(nso, ref xdoc_scl, ref xn_bay);
            // Written twice: first the circuit breakers and transformers, then the default-bucket
            // nodes, both as conducting-equipment elements. In both calls StatusDisplays fills the
            // helper's ConnectivityNodes parameter, so junction nodes it creates are added to
            // StatusDisplays and then reach WriteConnectivityNodes below.
            WriteConductingEquipments(nso, ref xdoc_scl, ref xn_bay, ref ConductingEquipments, ref StatusDisplays, ref contnr);
            WriteConductingEquipments(nso, ref xdoc_scl, ref xn_bay, ref ConnectivityNodes, ref StatusDisplays, ref contnr);

            WriteConnectivityNodes(ref xdoc_scl, ref xn_bay, ref StatusDisplays, ref idtype);
            WriteAnnotations(ref xdoc_scl, ref xn_bay, ref Texts, ref idtype);
            // Comments are cleared only after every writer has read the data kept in them, such as
            // the displayName and ConnectivityNode entries.
            ClearDisplayNodeComments(nodes);
            // ret turns true once one container was fully written. A display with no pages, or
            // with a null first container on each page, leaves it false and the file unsaved.
            ret = true;
          }
        }

        // Write SLD version info
        if (ret)
          WriteCom600sldInfo(ref xdoc_scl, ref idtype);

        // Write result back to SCL file and save to DB
        if (ret)
        {
          System.Xml.XmlTextWriter writer;
          // The document is written over the same file it was loaded from, in UTF-8;
          // WriteContentTo emits all of the document's children, including any declaration node.
          writer = new System.Xml.XmlTextWriter(sclFile, System.Text.Encoding.UTF8);
          xdoc_scl.WriteContentTo(writer);
          writer.Flush();
          writer.Close();

          // Storing happens only after the file has been written, through the
          // ConfigurationDataServer service tool and the GDE tool descriptor.
          if (store)
          {
            DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.IPCMConfigurationDataServer cds_dataServer_db = nso.Kernel.GetServiceTool("ConfigurationDataServer") as DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.IPCMConfigurationDataServer;
            cds_dataServer_db.Store(nso, nso.Kernel.GetToolDescriptorInstance("GDE"));
          }
        }
      }
      catch(Exception e)
      {
        // Every failure, including the PCMToolException raised for an unconnected symbol, is
        // rewrapped with only its message and the general error category. The original exception
        // type and stack trace are therefore not kept.
        throw new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException(e.Message,DRAVEVIO.PCM.Utility.Logging.Category.Gen_Error);
      }
      finally
      {
        // The local reference is dropped on every exit path, including the early return above.
        xdoc_scl= null;
      }
      return ret;
    }

    /// <summary>
    /// Turns each node in the given list into an SCL element and appends it to the bay at the end
    /// of its pass. The ConnectivityNodes parameter is the list that terminal writing reads and
    /// extends; the caller passes StatusDisplays here. A node whose signal path cannot be resolved
    /// stops the whole write with an error naming it.
    /// </summary>
    private void WriteConductingEquipments(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso,
        ref System.Xml.XmlDocument xdoc_scl, ref System.Xml.XmlNode xn_bay,
        ref System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode> ConductingEquipments,
        ref System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode> ConnectivityNodes,
        ref DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayContainer container)
    {
      foreach (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode ce in ConductingEquipments)
      {
        string PwrSupX_frmMu_cmp = "";
        string PwrSupX_frmMu_ns = "";
        string PwrSupX_frmMu_type = "";
        string PwrSupX_frmMu_fc = "";
        string PwrSupY_frmMu_cmp = "";
        string PwrSupY_frmMu_ns = "";
        string PwrSupY_frmMu_type = "";
        string PwrSupY_frmMu_fc = "";

        // The signal path supplies two sets of reference parts, X and Y. The Y ns part decides
        // below whether LNodes are written, and the X ns, type and fc parts decide the
        // earthing-switch symbol.
        if (!GetConnectedSignalPath(ref xdoc_scl, ce, out PwrSupX_frmMu_cmp, out PwrSupX_frmMu_ns, out PwrSupX_frmMu_type, out PwrSupX_frmMu_fc, out PwrSupY_frmMu_cmp, out PwrSupY_frmMu_type, out PwrSupY_frmMu_fc, out PwrSupY_frmMu_ns))
        {
          throw new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException(string.Format("{0} ", Dyn_ConPackUtilities.UnconnectedSymbolInGde) + ((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICDSObject)ce).Name, DRAVEVIO.PCM.Utility.Logging.Category.Gen_Error);
        }

        // Create XML node for conducting equipment
        System.Xml.XmlNode xn_ce = null;
        if (ce.GetTypeDescriptor().Type == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Transformer)
        {
          xn_ce = xdoc_scl.CreateElement(xn_bay.Prefix, "PowerTransformer", null);
        }
        else
        {
          xn_ce = xdoc_scl.CreateElement(xn_bay.Prefix, "ConductingEquipment", null);
        }

        System.Xml.XmlAttribute xattr_name = xdoc_scl.CreateAttribute("name");
        // The element name is the node's CustomerName, while the error above uses its Name.
        xattr_name.Value = ((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICDSObject)ce).CustomerName;
        xn_ce.Attributes.Append(xattr_name);

        System.Xml.XmlAttribute xattr_type = xdoc_scl.CreateAttribute("type");
        xattr_type.Value = Get61850NodeType(ce.GetTypeDescriptor().Type);
        xn_ce.Attributes.Append(xattr_type);

        //SCL Ed 2.0 modify 20110818 - handle virtual conducting equipment (dummy SLD truck)
        string virtual_supply="";
        // Only Bay-typed nodes can become virtual equipment. The XPath looks for any
        // ConductingEquipment in the common bay that already carries a virtual attribute, and the
        // attribute is added only when none is found. Equipment appended in earlier passes is part
        // of that search.
        if (ce.GetTypeDescriptor().Type == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Bay)
        {
          //virtual conducting equipment can exist only within Bay not VoltageLevel
          string strSubstnName, strVoltageLevelName, strBayName;
          // Common sld path is used for fetching bay node
          ReadCommonSldPath(ref xdoc_scl, out strSubstnName, out strVoltageLevelName, out strBayName);
          // Create SCL path for virtual conducting equipment
          string strCeXPath = "/SCL/Substation[@name='" + strSubstnName + "']/" + "VoltageLevel[@name='" + strVoltageLevelName + "']/" +
          "Bay[@name='" + strBayName + "']/ConductingEquipment[@virtual]";

          System.Xml.XmlNodeList nl_virt = XMLHandler.GetXPathNodes(xdoc_scl, strCeXPath);
          if (nl_virt.Count == 0)
          {
            xattr_name = xdoc_scl.CreateAttribute("virtual");
            virtual_supply = "true";
            xattr_name.Value = virtual_supply;
            xn_ce.Attributes.Append(xattr_name);
          }
        }

        // Add LNodes to conducting equipment
        System.Xml.XmlNode xn_lnode = null;
        System.Xml.XmlNode xn_lnode2 = null;
        System.Xml.XmlNode xn_lnode3 = null;

        // LNodes are written only when the Y reference has a non-empty ns part and the equipment
        // is not virtual.
        if (PwrSupY_frmMu_ns != "" && virtual_supply != "true")
        {
          // Common sld path is used for fetching bay node
          string strSubstnName, strVoltageLevelName, strBayName;
          ReadCommonSldPath(ref xdoc_scl, out strSubstnName, out strVoltageLevelName, out strBayName);

          // Busbar1 and Dplus1 get CILO and XCBR LNodes with instance 1 and CIRCUIT_BREAKER_3, and
          // Busbar2 and Dplus2 get the same classes with instance 2 and CIRCUIT_BREAKER_4. Each
          // new LNode is passed to RemoveBayLNode with the common bay names right after it is
          // written.
          if (ce.GetTypeDescriptor().Type == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Busbar1 ||
              ce.GetTypeDescriptor().Type == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Dplus1)
          {
            WriteLNode(ref xdoc_scl, ref xn_bay, ref xn_lnode2, PwrSupY_frmMu_ns,
                   "CTRL", "CB", "CILO", "1", CIRCUIT_BREAKER_3);
            WriteLNode(ref xdoc_scl, ref xn_bay, ref xn_lnode3, PwrSupY_frmMu_ns,
                   "CTRL", "CB", "XCBR", "1", CIRCUIT_BREAKER_3);
            RemoveBayLNode(ref xdoc_scl, ref xn_lnode2, strSubstnName, strVoltageLevelName, strBayName);
            RemoveBayLNode(ref xdoc_scl, ref xn_lnode3, strSubstnName, strVoltageLevelName, strBayName);
          }
          else if (ce.GetTypeDescriptor().Type == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Busbar2 ||
                  ce.GetTypeDescriptor().Type == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Dplus2)
          {
            WriteLNode(ref xdoc_scl, ref xn_bay, ref xn_lnode2, PwrSupY_frmMu_ns,
                   "CTRL", "CB", "CILO", "2", CIRCUIT_BREAKER_4);
            WriteLNode(ref xdoc_scl, ref xn_bay, ref xn_lnode3, PwrSupY_frmMu_ns,
                   "CTRL", "CB", "XCBR", "2", CIRCUIT_BREAKER_4);
            RemoveBayLNode(ref xdoc_scl, ref xn_lnode2, strSubstnName, strVoltageLevelName, strBayName);
            RemoveBayLNode(ref xdoc_scl, ref xn_lnode3, strSubstnName, strVoltageLevelName, strBayName);
          }

          //Modify 20110816: Only convert "original" SCL refs
          WriteLNode(ref xdoc_scl, ref xn_bay, ref xn_lnode, PwrSupY_frmMu_ns, PwrSupX_frmMu_cmp, PwrSupX_frmMu_ns, PwrSupX_frmMu_type, PwrSupX_frmMu_fc, PwrSupY_frmMu_cmp);
          // The general LNode built from both reference sets goes through the same bay-level
          // removal as the breaker LNodes.
          RemoveBayLNode(ref xdoc_scl, ref xn_lnode, strSubstnName, strVoltageLevelName, strBayName);
        }

        // Create Private element with SLD specidfic data
        System.Xml.XmlNode xn_private = xdoc_scl.CreateElement(xn_bay.Prefix, "Private", null);
        // The Private element's type attribute marks it as holding SLD layout data; its SLD
        // children all use the esld prefix and ESLD_NAMESPACE.
        xattr_type = xdoc_scl.CreateAttribute("type");
        xattr_type.Value = "DRAVEVIO SLD";
        xn_private.Attributes.Append(xattr_type);

        System.Xml.XmlNode xn_sldCoord = xdoc_scl.CreateElement("esld", "Coord", ESLD_NAMESPACE);

        System.Xml.XmlAttribute xattr_x = xdoc_scl.CreateAttribute("x");
        int x = ce.XPos;
        int y = ce.YPos;

        // Coordinates default to the node position; for Bay-typed nodes AdjustSclTruckPosition
        // overwrites both values with adjusted truck coordinates.
        if (ce.GetTypeDescriptor().Type == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Bay)
          AdjustSclTruckPosition(ce, ConnectivityNodes, out x, out y, TruckPositionAdjustment.writeToIed);

        xattr_x.Value = x.ToString();
        xn_sldCoord.Attributes.Append(xattr_x);
        System.Xml.XmlAttribute xattr_y = xdoc_scl.CreateAttribute("y");
        xattr_y.Value = y.ToString();
        xn_sldCoord.Attributes.Append(xattr_y);
        System.Xml.XmlAttribute xattr_dir = xdoc_scl.CreateAttribute("dir");
        xattr_dir.Value = Get61850SymbolOrientation(ce.SymbolOrientation);
        xn_sldCoord.Attributes.Append(xattr_dir);

        System.Xml.XmlNode xn_sldDisplay = xdoc_scl.CreateElement("esld", "Display", ESLD_NAMESPACE);

        System.Xml.XmlAttribute xattr_showName = xdoc_scl.CreateAttribute("displayName");
        // displayName defaults to true except for Bay, Busbar and Dplus1s nodes. A
        // displayName=false entry in the node's comment data forces false, but no entry can turn
        // it on for the excluded types.
        if (ce.GetTypeDescriptor().Type != DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Bay &&
           ce.GetTypeDescriptor().Type != DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Busbar &&
           ce.GetTypeDescriptor().Type != DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Dplus1s)
          xattr_showName.Value = "true";
        else
          xattr_showName.Value = "false";
        if (GetAdditionalDisplayNodeData(((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICDSObject)ce).Comment, "displayName") == "false") xattr_showName.Value = "false";
        xn_sldDisplay.Attributes.Append(xattr_showName);

        // Dplus1s nodes get no namePlacement attribute.
        if (ce.GetTypeDescriptor().Type != DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Dplus1s)
        {
          // Horizontal symbols with their label on the right are switched to the left. This
          // assigns the node's own LabelPosition, so the display node changes too, not only the
          // written attribute.
          if ((ce.SymbolOrientation == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMISymbolOrientation.Horizontal ||
              ce.SymbolOrientation == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMISymbolOrientation.HorizontalUpsideDown) &&
              ce.LabelPosition == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMILabelPosition.Right)
          {
            ce.LabelPosition = DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMILabelPosition.Left;
          }
          System.Xml.XmlAttribute xattr_namePos = xdoc_scl.CreateAttribute("namePlacement");
          xattr_namePos.Value = Get61850LabelPosition(ce.LabelPosition);
          xn_sldDisplay.Attributes.Append(xattr_namePos);
        }

        // additional for 10.4 stuff

        System.Xml.XmlNode xn_sldFeeder = null;

        // Dplus1s nodes also get a Feeder element marking them as outgoing feeders.
        if (ce.GetTypeDescriptor().Type == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Dplus1s)
        {
          xn_sldFeeder = xdoc_scl.CreateElement("esld", "Feeder", ESLD_NAMESPACE);
          xattr_type = xdoc_scl.CreateAttribute("type");
          xattr_type.Value = "outFeeder";
          xn_sldFeeder.Attributes.Append(xattr_type);
        }

        System.Xml.XmlNode xn_sldSymbol = null;
        string SymRef = "";
        // The joined X ns, type and fc parts are compared with EARTHING_SWITCH to pick the symbol.
        // A Bay-typed node gets Truck instead, which also overrides that match.
        string SymVal = PwrSupX_frmMu_ns + PwrSupX_frmMu_type + PwrSupX_frmMu_fc;
        if (SymVal == EARTHING_SWITCH)
          SymRef = "Earthing switch 1";
        //SCL Ed 2.0 modify 20110818 - Write truck reference (if exists)       dummy truck is not written to SCL
        if (ce.GetTypeDescriptor().Type == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Bay)
          SymRef = "Truck";

        if (SymRef != "")
        {
          xn_sldSymbol = xdoc_scl.CreateElement("esld", "Symbol", ESLD_NAMESPACE);
          xattr_name = xdoc_scl.CreateAttribute("name");
          xattr_name.Value = SymRef;
          xn_sldSymbol.Attributes.Append(xattr_name);
        }

        //SCL Ed 2.0 modify 20110818 - Write virtual truck
        System.Xml.XmlNode xn_SlaveTruck = null;
        // Virtual equipment names the fixed master Truck_11 through a SlaveTruck element.
        if (virtual_supply == "true")
        {
          xn_SlaveTruck = xdoc_scl.CreateElement("esld", "SlaveTruck", ESLD_NAMESPACE);
          xattr_name = xdoc_scl.CreateAttribute("master");
          xattr_name.Value = "Truck_11";
          xn_SlaveTruck.Attributes.Append(xattr_name);
        }

        // Finally add all to bay node
        if (xn_sldCoord != null)
          xn_private.AppendChild(xn_sldCoord);
        if (xn_sldFeeder != null)
          xn_private.AppendChild(xn_sldFeeder);
        // The Display element is left out for Bay-typed nodes, so trucks carry only coordinates,
        // the symbol and, when virtual, the slave reference.
        if (xn_sldDisplay != null && ce.GetTypeDescriptor().Type != DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Bay)
          xn_private.AppendChild(xn_sldDisplay);
        if (xn_sldSymbol != null && xn_sldSymbol.Attributes["name"] != null && xn_sldSymbol.Attributes["name"].Value != "")
          xn_private.AppendChild(xn_sldSymbol);
        if (xn_SlaveTruck != null)
          xn_private.AppendChild(xn_SlaveTruck);
        // Dplus1s nodes get only the Private element, and any LNodes built for them above are not
        // attached. Other nodes get Private, then the CILO, XCBR and general LNodes, in that
        // order.
        if (ce.GetTypeDescriptor().Type == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Dplus1s)
        {
          this.Xml_AppendChild(ref xdoc_scl, xn_ce, xn_private);
        }
        else
        {
          if (xn_private != null)
            this.Xml_AppendChild(ref xdoc_scl, xn_ce, xn_private);
          if (xn_lnode2 != null)
            this.Xml_AppendChild(ref xdoc_scl, xn_ce, xn_lnode2);
          if (xn_lnode3 != null)
            this.Xml_AppendChild(ref xdoc_scl, xn_ce, xn_lnode3);
          if (xn_lnode != null)
          {
            this.Xml_AppendChild(ref xdoc_scl, xn_ce, xn_lnode);
          }

          //For 10.4 , Transformer contains 2 winding also , so adding 2 more nodes of transfomerwinding
          if (ce.GetTypeDescriptor().Type == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.Transformer)
          {
            // Each transformer gets two fixed windings, W1 marked primary and W2 secondary. Each
            // winding has its own Private element holding a Winding entry, and both follow the
            // LNodes in the element.
            System.Xml.XmlNode xn_TranformerWinding = xdoc_scl.CreateElement(xn_bay.Prefix, "TransformerWinding", null);
            xattr_type = xdoc_scl.CreateAttribute("type");
            xattr_type.Value = "PTW";
            xn_TranformerWinding.Attributes.Append(xattr_type);
            xattr_name = xdoc_scl.CreateAttribute("name");
            xattr_name.Value = "W1";
            xn_TranformerWinding.Attributes.Append(xattr_name);
            System.Xml.XmlNode xn_private_TW = xdoc_scl.CreateElement(xn_bay.Prefix, "Private", null);
            xattr_type = xdoc_scl.CreateAttribute("type");
            xattr_type.Value = "DRAVEVIO SLD";
            xn_private_TW.Attributes.Append(xattr_type);
            System.Xml.XmlNode xn_sldWinding = xdoc_scl.CreateElement("esld", "Winding", ESLD_NAMESPACE);
            xattr_type = xdoc_scl.CreateAttribute("type");
            xattr_type.Value = "primary";
            xn_sldWinding.Attributes.Append(xattr_type);
            xn_private_TW.AppendChild(xn_sldWinding);
            this.Xml_AppendChild(ref xdoc_scl, xn_TranformerWinding, xn_private_TW);
            this.Xml_AppendChild(ref xdoc_scl, xn_ce, xn_TranformerWinding);

            //For 10.4 , Transformer contains 2 winding also , so adding 2 more nodes of transfomerwinding
            xn_TranformerWinding = xdoc_scl.CreateElement(xn_bay.Prefix, "TransformerWinding", null);
            xattr_type = xdoc_scl.CreateAttribute("type");
            xattr_type.Value = "PTW";
            xn_TranformerWinding.Attributes.Append(xattr_type);
            xattr_name = xdoc_scl.CreateAttribute("name");
            xattr_name.Value = "W2";
            xn_TranformerWinding.Attributes.Append(xattr_name);
            xn_private_TW = xdoc_scl.CreateElement(xn_bay.Prefix, "Private", null);
            xattr_type = xdoc_scl.CreateAttribute("type");
            xattr_type.Value = "DRAVEVIO SLD";
            xn_private_TW.Attributes.Append(xattr_type);
            xn_sldWinding = xdoc_scl.CreateElement("esld", "Winding", ESLD_NAMESPACE);
            xattr_type = xdoc_scl.CreateAttribute("type");
            xattr_type.Value = "secondary";
            xn_sldWinding.Attributes.Append(xattr_type);
            xn_private_TW.AppendChild(xn_sldWinding);
            this.Xml_AppendChild(ref xdoc_scl, xn_TranformerWinding, xn_private_TW);
            this.Xml_AppendChild(ref xdoc_scl, xn_ce, xn_TranformerWinding);
          }//Endif
        }//ENDELSE

        // Write terminal sub nodes
        WriteTerminalSubNodes(nso, ref xdoc_scl, ref xn_ce, ref ConductingEquipments, ref ConnectivityNodes, ce, ref container);
        // Finally add conducting equipment to bay node
        this.Xml_AppendChild(ref xdoc_scl, xn_bay, xn_ce);
      }
    }

    /// <summary>
    /// Adds terminal children for one equipment node in three passes. First, direct
    /// equipment-to-equipment links are split by a new junction node; then incoming links from
    /// connectivity nodes are written; then the equipment's own outgoing links. Terminals are
    /// written by Xml_WriteTerminalSubNode or, for via points, by
    /// WriteTerminalSubNodes_with_ViaPoints. Every call shares the bay path and one
    /// not-completely-split list, which starts empty for each equipment.
    /// </summary>
    private void WriteTerminalSubNodes(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso,
        ref System.Xml.XmlDocument xdoc_scl, ref System.Xml.XmlNode xn_condEquip,
        ref System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode> ConductingEquipments,
        ref System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode> ConnectivityNodes,
        DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode ce,
        ref DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayContainer container)
    {
      // Common sld path is used for fetching bay node
      string strSubstnName, strVoltageLevelName, strBayName;
      ReadCommonSldPath(ref xdoc_scl, out strSubstnName, out strVoltageLevelName, out strBayName);
      // For example, substation S1, voltage level VL1 and bay B1 give S1/VL1/B1, the prefix used
      // for terminal references.
      string strBayPath = strSubstnName + "/" + strVoltageLevelName + "/" + strBayName;

      // Write missing ConnectivityNode(s) caused by MultiLinks
      DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.IPCMConfigurationDataServer cds_dataServer_db = nso.Kernel.GetServiceTool("ConfigurationDataServer") as DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.IPCMConfigurationDataServer;
      System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode> ConnectivityNodes_NotCompletelySplit =
          new System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode>();
      // Only links whose destination is itself in the equipment list are split; links to
      // connectivity nodes are left for the passes below.
      for (int i = 0; i < ce.Links.Length; i++)
      {
        if (ConductingEquipments.Contains(ce.Links[i].Destination))
        {
          int mulX = ce.XPos;
          int mulY = ce.YPos;
          // The junction sits at the midpoint on each axis where the two positions differ.
          // Example: an equipment at (100, 40) linked to one at (100, 120) keeps x 100 and gets y
          // (40 + 120) / 2 = 80, using integer division.
          if (ce.XPos != ce.Links[i].Destination.XPos) mulX = Convert.ToInt32((ce.XPos + ce.Links[i].Destination.XPos) / 2);
          if (ce.YPos != ce.Links[i].Destination.YPos) mulY = Convert.ToInt32((ce.YPos + ce.Links[i].Destination.YPos) / 2);
          // The number counts both lists plus one, so 3 equipments and 5 connectivity nodes give
          // ConnectivityNode_9. That name is used as Name and CustomerName. The bay path plus the
          // name becomes Description, which the next pass reads as the terminal reference.
          int newConnNodeNo = Convert.ToInt32(ConductingEquipments.Count + ConnectivityNodes.Count + 1);
          string missingConnName = "ConnectivityNode_" + newConnNodeNo;
          // Common sld path is used for fetching bay node
          string missingConnXPath = strSubstnName + "/" + strVoltageLevelName + "/" + strBayName + "/" + missingConnName;
          // The junction is created in the display container as a GenericJunction, so it changes
          // the display as well as the SCL output.
          DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.IDisplayNodeType idt = cds_dataServer_db.GetCDSTypeSystem(nso).LookupDNodeTypeDescriptor(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMINodeType.GenericJunction);
          DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode dn = container.CreateNode(idt);
          // Caption ids come from the list size before the node is added: with 5 connectivity
          // nodes the caption gets 306 and the format and unit captions get 805.
          dn.Caption.CaptionId = 300 + ConnectivityNodes.Count + 1;
          dn.Caption.Text = "";
          dn.Caption.FontId = IedGdeFontIndex;
          dn.FormatCaption.CaptionId = 800 + ConnectivityNodes.Count;
          dn.UnitCaption.CaptionId = 800 + ConnectivityNodes.Count;
          dn.SymbolSize = 0;
          ((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICDSObject)dn).Name = missingConnName;
          ((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICDSObject)dn).CustomerName = missingConnName;
          ((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICDSObject)dn).Description = missingConnXPath;
          dn.XPos = mulX;
          dn.YPos = mulY;
          // Adding the junction to ConnectivityNodes lets the second pass below find it and write
          // its terminal for this equipment.
          ConnectivityNodes.Add(dn);
          // Create the new link
          int fixOffsetX = 0;
          int fixOffsetY = 0;
          // When the equipment lies before the junction along its symbol's axis, its link starts
          // 15 units further along that axis and the other equipment's link starts 15 units back.
          // Example: a vertical equipment at y 40 with the junction at 80 starts its link at y 55.
          if ((ce.SymbolOrientation == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMISymbolOrientation.Horizontal ||
              ce.SymbolOrientation == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMISymbolOrientation.HorizontalUpsideDown) &&
              ce.XPos < mulX) fixOffsetX = 15;
          if ((ce.SymbolOrientation == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMISymbolOrientation.Vertical ||
              ce.SymbolOrientation == DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.LHMISymbolOrientation.VerticalUpsideDown) &&
              ce.YPos < mulY) fixOffsetY = 15;
          // Both equipments are linked to the junction, and the direct link is then removed from
          // this equipment.
          ce.CreateLink(dn, ce.XPos + fixOffsetX, ce.YPos + fixOffsetY, dn.XPos, dn.YPos, 2);
          ce.Links[i].Destination.CreateLink(dn, ce.Links[i].Destination.XPos - fixOffsetX, ce.Links[i].Destination.YPos - fixOffsetY, dn.XPos, dn.YPos, 2);
          ce.RemoveLink(ce.Links[i].Destination);
        }
      }
      // Wrtie missing ConnectivityNode(s) caused by ViaPoints
      System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode> skippedViaPoints = new System.Collections.Generic.List<DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode>();
      // Second pass: every connectivity node that has a link back to this equipment, matched by
      // ObjectId, produces a terminal.
      foreach (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode cons in ConnectivityNodes)
      {
        foreach (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNodeLink links in cons.Links)
        {
          if (((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICDSObject)links.Destination).ObjectId == ((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICDSObject)ce).ObjectId)
          {
            // The reference is chosen in this order: a ConnectivityNode entry in the comment data
            // that names ConnectivityNode_, then the via-point walk for nodes whose Name contains
            // ViaPoint, else the node's Description.
            if (GetAdditionalDisplayNodeData(((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICDSObject)cons).Comment, "ConnectivityNode").Contains("ConnectivityNode_"))
            {
              // Create missing terminal subnode to conducting equipment
              DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode ce_dest = cons;
              string str_ce_ref = GetAdditionalDisplayNodeData(((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICDSObject)cons).Comment, "ConnectivityNode");
              Xml_WriteTerminalSubNode(ref xdoc_scl, ref xn_condEquip, ref ConductingEquipments, ref ConnectivityNodes_NotCompletelySplit,
                  ref ConnectivityNodes, strBayPath,
                  ce_dest, str_ce_ref, ce, skippedViaPoints);
            }
            else if (((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICDSObject)cons).Name.Contains("ViaPoint"))
            {
              // skippedViaPoints holds only the via points currently being walked. A node already
              // in it is not entered again, and it is removed once its walk returns, so the third
              // pass can reach it again.
              if (!skippedViaPoints.Contains(cons))
              {
                skippedViaPoints.Add(cons);
                WriteTerminalSubNodes_with_ViaPoints(ref xdoc_scl, ref ConnectivityNodes_NotCompletelySplit, ref xn_condEquip,
                    ref ConductingEquipments, ce, ref ConnectivityNodes, cons, strBayPath, skippedViaPoints);
                if (skippedViaPoints.Contains(cons))
                  skippedViaPoints.Remove(cons);
              }
            }
            else
            {
              // Create missing terminal subnode to conducting equipment
              DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode ce_dest = cons;
              string str_ce_ref = ((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICDSObject)cons).Description;

              Xml_WriteTerminalSubNode(ref xdoc_scl, ref xn_condEquip, ref ConductingEquipments, ref ConnectivityNodes_NotCompletelySplit,
                  ref ConnectivityNodes, strBayPath,
                  ce_dest, str_ce_ref, ce, skippedViaPoints);
            }
          }
        }
      }

      // Third pass: the equipment's outgoing links. Via-point destinations are recognised here by
      // Description, not Name, and use the same guard as above.
      for (int i = 0; i < ce.Links.Length; i++)
      {
        DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IDisplayNode ce_dest = ce.Links[i].Destination;
        string str_ce_ref = ((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.ICDSObject)ce_dest).Description;
        if (str_ce_ref.Contains("ViaPoint"))
        {
          if (!skippedViaPoints.Contains(ce.Links[i].Destination))
          {
            skippedViaPoints.Add(ce.Links[i].Destination);
            WriteTerminalSubNodes_with_ViaPoints(ref xdoc_scl, ref ConnectivityNodes_NotCompletelySplit, ref xn_condEquip,
                ref ConductingEquipments, ce, ref ConnectivityNodes, ce.Links[i].Destination, strBayPath, skippedViaPoints);
            if (skippedViaPoints.Contains(ce.Links[i].Destination))
              skippedViaPoints.Remove(ce.Links[i].Destination);
          }
          continue;
        }

        // Write incomplete MissingNode with no Dst connection
        if (!str_ce_ref.Contains("/"))
        {
          // A reference without a slash is replaced by the bay path plus the destination's caption
          // text, for example S1/VL1/B1/CN3 for caption CN3.
          str_ce_ref = strBayPath + "/" + ce.Links[i].Destination.Caption.Text; //Descripiton shows bay not actual node
        }
        if (str_ce_ref == "") return;

        // Create missing terminal subnode to conducting equipment
        Xml_WriteTerminalSubNode(ref xdoc_scl, ref xn_condEquip, ref ConductingEquipments, ref ConnectivityNodes_NotCompletelySplit,
            ref ConnectivityNodes, strBayPath,
            ce_dest, str_ce_ref, ce, skippedViaPoints);
      }
    }
  }
}
