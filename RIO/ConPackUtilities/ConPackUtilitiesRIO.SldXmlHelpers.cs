/*
 * Converts single-line-diagram data between the IED's LHMI display model and IEC 61850 SCL XML.
 * Enumeration helpers map equipment types, symbol orientations and label positions to and from
 * their SCL strings. Small helpers store extra per-node values in a DisplayNodeData XML string.
 * UpdateSldToSclDataServer drives the round trip: it exports the current configuration to a
 * temporary SCL file, copies each named Substation's content from the existing file into it, then
 * imports and stores the result. Several XML helpers rebuild nodes or whole documents from text,
 * so XmlNode references taken before a call may no longer belong to the document afterwards.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
  public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
  {
    /// <summary>
    /// Builds a slash-separated Substation/VoltageLevel/Bay name path from an instance XPath by
    /// cutting out the quoted value after each step's name predicate; the SCL document itself is
    /// not read. Each value ends at the first "']" after its start.
    /// </summary>
    private string ReadBusbarSldPath(ref XmlDocument xdoc_scl, string xpath_instance)
    {
      string xpath = "";
      string substationName = "";
      string voltageLevelName = "";
      string bayName = "";

      // lets take substationName
      int i = xpath_instance.IndexOf("Substation[@name='") + 18;
      substationName = xpath_instance.Substring(i, xpath_instance.IndexOf("']", i) - i);

      // lets take voltageLevelName
      i = xpath_instance.IndexOf("VoltageLevel[@name='") + MAX_GOOSERCV_MV;
      voltageLevelName = xpath_instance.Substring(i, xpath_instance.IndexOf("']", i) - i);

      // lets take bayName
      i = xpath_instance.IndexOf("Bay[@name='") + 11;
      bayName = xpath_instance.Substring(i, xpath_instance.IndexOf("']", i) - i);

      // Empty names are left out of the join: names S1, V1 and B1 give "S1/V1/B1", an empty bay
      // gives "S1/V1", and an empty substation gives "/V1/B1".
      if (substationName != "") xpath = substationName;
      if (voltageLevelName != "") xpath = xpath + "/" + voltageLevelName;
      if (bayName != "") xpath = xpath + "/" + bayName;

      return xpath;
    }

    /// <summary>
    /// Reports whether a point lies within 4 pixels, on both axes, of a point already in the list;
    /// the first match ends the scan.
    /// </summary>
    private bool IsDuplicateJunctionPoint(List<IDisplayNode> junctionPoints, int i_xpos, int i_ypos)
    {
      // Check for duplicated (overlapping) junction points.
      // Use tolerance of 5 pixels.
      if ((i_xpos == 0 && i_ypos == 0) || i_xpos < 0 || i_ypos < 0)
      {
        // The origin and negative coordinates are never treated as duplicates, so such points are
        // always kept.
        return false;
      }
      foreach (IDisplayNode junctionPoint in junctionPoints)
      {
        // The test is strict on each axis: against an existing point at (100,100), the point
        // (104,97) is a duplicate but (105,100) is not.
        if (Math.Abs(junctionPoint.XPos - i_xpos) < 5 && Math.Abs(junctionPoint.YPos - i_ypos) < 5)
        {
          PCMToolMessage message = new PCMToolMessage("Skipping duplicate junction point at: (" + i_xpos.ToString() + ", " + i_ypos.ToString() + ")", Category.Information);
          return true;
        }
      }

      return false;
    }

    private void RemoveAllPages(IDisplay currentDisplay)
    {
      foreach (IDisplayPage page in currentDisplay.Pages)
      {
        currentDisplay.RemovePage(page);
      }
    }

    private void ClearDisplayNodeComments(IDisplayNode[] DisplayNodes)
    {
      foreach (IDisplayNode node in DisplayNodes)
      {
        node.Comment = "";
      }
    }

    /// <summary>
    /// Maps an SCL ConductingEquipment type code to the LHMI node type. Matching is exact and
    /// case-sensitive, so "cbr" is not recognised.
    /// </summary>
    private LHMINodeType GetNodeType_from_61850(string Type_61850)
    {
      switch (Type_61850)
      {
        case "CBR":
          return LHMINodeType.CB;
        case "IFL":
          return LHMINodeType.GroundedLine;
        case "CAP":
          return LHMINodeType.Capacitor;
        case "CTR":
          return LHMINodeType.Ctr;
        case "PTW":
          return LHMINodeType.Winding;
        case "FUS":
          return LHMINodeType.HVFuses;
        case "GEN":
          return LHMINodeType.Generator;
        case "DIS":
          return LHMINodeType.Isolator;
        case "MOT":
          return LHMINodeType.Motor;
        case "REA":
          return LHMINodeType.Reactor;
        case "VTR":
          return LHMINodeType.Vtr;
        case "PTR":
          return LHMINodeType.Transformer;
        default:
          // Unknown codes, including null, yield -1 cast to LHMINodeType, so callers have to check
          // for that value.
          return (LHMINodeType)(-1);
      }
    }

    /// <summary>
    /// Maps an LHMI node type to its SCL type code, with "" for types that have none. Several types
    /// share a code, so this is not the inverse of GetNodeType_from_61850: Busbar gives "IFL",
    /// which maps back to GroundedLine.
    /// </summary>
    private string Get61850NodeType(LHMINodeType nodeType)
    {
      switch (nodeType)
      {
        case LHMINodeType.Error:
        case LHMINodeType.None:
          return "";
        case LHMINodeType.Busbar:
        case LHMINodeType.Line:
          return "IFL";
        case LHMINodeType.Feeder:
        case LHMINodeType.Cable:
        case LHMINodeType.GroundedLine:
          return "IFL";
        case LHMINodeType.Isolator:
          return "DIS";
        case LHMINodeType.CB:
          return "CBR";
        case LHMINodeType.Ctr:
          return "CTR";
        case LHMINodeType.Vtr:
          return "VTR";
        case LHMINodeType.Capacitor:
          return "CAP";
        case LHMINodeType.DcCapacitor:
        case LHMINodeType.FixedCapacitor:
          return "";
        case LHMINodeType.Generator:
          return "GEN";
        case LHMINodeType.GroundingTransformer:
        case LHMINodeType.NonVll:
        case LHMINodeType.Rectifier:
        case LHMINodeType.RectifierInverter:
          return "";
        case LHMINodeType.Reactor:
          return "REA";
        case LHMINodeType.Motor:
          return "MOT";
        case LHMINodeType.Transformer:
        case LHMINodeType.TransformerArbitraryTaps:
          return "PTR";
        case LHMINodeType.Winding:
          return "PTW";
        case LHMINodeType.WindingArbitraryTaps:
          return "PTW";
        case LHMINodeType.WindingResistance:
          return "";
        case LHMINodeType.DependentSwitch:
          return "DIS";
        case LHMINodeType.FilterCircuit:
          return "PTR";
        case LHMINodeType.Shield:
          return "";
        case LHMINodeType.DisconnectingSwitch:
          return "DIS";
        case LHMINodeType.CircuitBreaker:
          return "CBR";
        case LHMINodeType.EarthingSwitch:
          return "DIS";
        case LHMINodeType.HVFuses:
          return "FUS";
        case LHMINodeType.ThreeWindingA:
        case LHMINodeType.ThreeWindingB:
        case LHMINodeType.ThreeWindingC:
          return "";
        case LHMINodeType.ArmatureDcSide:
          return "DIS";
        case LHMINodeType.LoadBreakSwitch:
          return "DIS";
        case LHMINodeType.RecloserWithCB:
          return "CBR";
        case LHMINodeType.AutoTransformerCommonWinding:
          return "CBR";
        case LHMINodeType.DcPolarization:
        case LHMINodeType.DemagnetizingDC:
        case LHMINodeType.AutoTransformerSeriesWinding:
        case LHMINodeType.Gravity:
        case LHMINodeType.RemanentMagnetismDC:
          return "";
        case LHMINodeType.M3tPrimary:
          return "PTW";
        case LHMINodeType.M3tSecondary:
        default:
          return "";
      }
    }

    /// <summary>
    /// Unrecognised or differently cased text falls back to North. The reverse mapping below uses
    /// the same lowercase names, so the four named orientations survive a round trip.
    /// </summary>
    private LHMISymbolOrientation GetSymbolOrientation_from_61850(string Orientation_61850)
    {
      switch (Orientation_61850)
      {
        case "north":
          return LHMISymbolOrientation.North;
        case "east":
          return LHMISymbolOrientation.East;
        case "south":
          return LHMISymbolOrientation.South;
        case "west":
          return LHMISymbolOrientation.West;
        default:
          return LHMISymbolOrientation.North;
      }
    }

    private string Get61850SymbolOrientation(LHMISymbolOrientation Orientation)
    {
      switch (Orientation)
      {
        case LHMISymbolOrientation.North:
          return "north";
        case LHMISymbolOrientation.East:
          return "east";
        case LHMISymbolOrientation.South:
          return "south";
        case LHMISymbolOrientation.West:
          return "west";
        default:
          return "north";
      }
    }

    /// <summary>
    /// Uses the same scheme as the orientations, but the fallback in both directions is East.
    /// </summary>
    private LHMILabelPosition GetLabelPosition_from_61850(string Position_61850)
    {
      switch (Position_61850)
      {
        case "north":
          return LHMILabelPosition.North;
        case "east":
          return LHMILabelPosition.East;
        case "south":
          return LHMILabelPosition.South;
        case "west":
          return LHMILabelPosition.West;
        default:
          return LHMILabelPosition.East;
      }
    }
    private string Get61850LabelPosition(LHMILabelPosition Position)
    {
      switch (Position)
      {
        case LHMILabelPosition.North:
          return "north";
        case LHMILabelPosition.East:
          return "east";
        case LHMILabelPosition.South:
          return "south";
        case LHMILabelPosition.West:
          return "west";
        default:
          return "east";
      }
    }
    /// <summary>
    /// Returns true as soon as any display node on any page of the IED's LHMI display resolves to a
    /// connected signal path in the SCL document. It returns false when none does or when any step
    /// throws.
    /// </summary>
    private bool Is_Gde_AnyDisplayNode(IPCMNavigatorStructureObject nso, ref XmlDocument xdoc_scl)
    {
      try
      {
        string orderCodeIED = GetOrderCodeIED(nso);
        string OrderCodeVersion = GetOrderCodeVersion(nso);
        if (OrderCodeVersion.Length > 1)
          OrderCodeVersion = OrderCodeVersion.Substring(OrderCodeVersion.Length - 1);

        IPCMConfigurationDataServer CDS = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
        IIED iedObject = CDS.GetRootIEDObject(nso);

        IDisplayPage[] pages = iedObject.LHMIDisplay.Pages;

        foreach (IDisplayPage page in pages)
        {
          IDisplayContainer[] containers = page.Containers;

          for (int i = 0; i < containers.Length; i++)
          {
            if (containers[i] == null)
            {
              // A null entry ends the scan of the current page's containers; later pages are still
              // checked.
              break;
            }

            IDisplayNode[] aNodes = containers[i].Nodes;
            for (int l = 0; l < aNodes.Length; l++)
            {
              string connectedSignalName;
              string app;
              string ldInst;
              string prefix;
              string lnClass;
              string lnInst;
              string doName;
              string doType;
              // Only the boolean result is used here; the out values are discarded.
              if (GetConnectedSignalPath(ref xdoc_scl, aNodes[l], out connectedSignalName, out app, out ldInst, out prefix, out lnClass, out lnInst, out doName, out doType))
              {
                return true;
              }
            }
          }
        }

        CDS = null;
        iedObject = null;
      }
      catch
      {
        return false;
      }

      return false;
    }
    /// <summary>
    /// Links are compared by reference and checked in both directions, so a link stored on either
    /// node counts.
    /// </summary>
    private bool Is_DisplayNodesLinked(IDisplayNode dn1, IDisplayNode dn2)
    {
      foreach (IDisplayNodeLink link1 in dn1.Links)
        if (link1.Destination == dn2)
          return true;
      foreach (IDisplayNodeLink link2 in dn2.Links)
        if (link2.Destination == dn1)
          return true;
      return false;
    }


    /// <summary>
    /// Sets one child element of the DisplayNodeData XML to carry value in its value attribute and
    /// returns the new XML text, replacing any existing element of that name. Any failure returns
    /// the input unchanged.
    /// </summary>
    private string AddAdditionalDisplayNodeData(string xml_DisplayNodeData, string node, string value)
    {
      try
      {
        XmlDocument xdoc_IedData = new XmlDocument();
        // A null or empty string starts from an empty DisplayNodeData root, so the first value
        // stored produces a root with a single child element.
        if (xml_DisplayNodeData == null || xml_DisplayNodeData == "")
          xml_DisplayNodeData = "<DisplayNodeData/>";

        xdoc_IedData.LoadXml(xml_DisplayNodeData);

        // Get any existing nodes - These must be deleted first
        XmlNodeList xnl_Nodes = XMLHandler.GetXPathNodes(xdoc_IedData, node);
        // Matches are copied to a list first so that no node is removed while the query result is
        // still being enumerated.
        List<XmlNode> xnl_RemoveNodes = new List<XmlNode>();
        XmlNode xn_removeNode = null;
        foreach (XmlNode xn in xnl_Nodes)
        {
          xnl_RemoveNodes.Add(xn);
        }
        foreach (XmlNode xn in xnl_RemoveNodes)
        {
          xn_removeNode = xn.ParentNode;
          xn_removeNode.RemoveChild(xn);
        }

        // Now create new node
        XmlNode xn_newNode = xdoc_IedData.CreateElement("", node, null);
        XmlAttribute xa_newNode = xdoc_IedData.CreateAttribute("value");
        xa_newNode.Value = value;
        xn_newNode.Attributes.Append(xa_newNode);
        // The new element goes under the document's first child, which is the DisplayNodeData root
        // when the text has no declaration or other leading node.
        Xml_AppendChild(ref xdoc_IedData, xdoc_IedData.FirstChild, xn_newNode);

        return xdoc_IedData.OuterXml;
      }
      catch
      {
        return xml_DisplayNodeData;
      }
    }

    /// <summary>
    /// Reads the value attribute of the first /DisplayNodeData/&lt;node&gt; element. An empty or
    /// unparsable input, a missing element and a missing attribute all give "".
    /// </summary>
    private string GetAdditionalDisplayNodeData(string xml_DisplayNodeData, string node)
    {
      if (xml_DisplayNodeData == null || xml_DisplayNodeData == "")
        return "";

      try
      {
        XmlDocument xdoc_IedData = new XmlDocument();
        xdoc_IedData.LoadXml(xml_DisplayNodeData);

        XmlNodeList xnlist = XMLHandler.GetXPathNodes(xdoc_IedData, "/DisplayNodeData/" + node);
        if (xnlist.Count > 0)
          if (xnlist[0].Attributes["value"] != null)
            return xnlist[0].Attributes["value"].Value;
      }
      catch
      { }

      return "";
    }

    /// <summary>
    /// Chooses the LHMI font for the IED's language: it reads the language id from the device, then
    /// looks it up in the Large display's font table in DisplayTypesHash.xml. Failures are reported
    /// as information messages and keep the best value found so far, starting from font 1002 with
    /// language "1".
    /// </summary>
    private int GetFontId(IPCMNavigatorStructureObject nso)
    {
      int fontId = 1002;  // Use English as default language
      string languageId = "1";
      CommunicationHelper communicationHelper = new CommunicationHelper(nso);
      if (communicationHelper.IsDeviceOnline(nso) == false)
      {
        new PCMToolMessage(localizationResourceManager.GetString("notConnected"), Category.Information);
        communicationHelper = null;
      }
      List<PCMParameterDescription> pcmParameterDescriptions = new List<PCMParameterDescription>();
      List<string> readSignalname = new List<string>();
      readSignalname.Add("LD0.IHMI1.Lang.setVal");

      try
      {
        communicationHelper.BeginSession(nso);
        // Only the first returned parameter is used, converted to text so it can be compared with
        // the Id attributes in the font table.
        pcmParameterDescriptions.AddRange(communicationHelper.ReadParameter(nso, readSignalname, 5));
        if (pcmParameterDescriptions.Count > 0)
        {
          languageId = pcmParameterDescriptions[0].Value.ToString();
        }
      }
      catch (Exception e)
      {
        new PCMToolMessage("Could not read IED language parameter value. " + e.Message, Category.Information, "", nso.Caption, this);
      }
      finally
      {
        communicationHelper = null;
      }
      // The font table is located relative to the object type's assembly. When the assembly
      // folder's parent is named PCMFrame, the search starts two levels above the assembly folder.
      String pluginPath = System.IO.Path.GetDirectoryName(Assembly.GetAssembly(nso.PCMObjectType.GetType()).Location);
      if (string.Compare(Directory.GetParent(pluginPath).Name, "PCMFrame", StringComparison.InvariantCultureIgnoreCase) == 0)
        pluginPath = Directory.GetParent(pluginPath).Parent.FullName;
      try
      {
        XmlDocument xdoc = new XmlDocument();
        xdoc.Load(System.IO.Path.Combine(System.IO.Path.Combine(pluginPath, "ACT"), "DisplayTypesHash.xml"));
        XmlNodeList listDisplayTypes = XMLHandler.GetXPathNodes(xdoc, "/DisplayTypes/DisplayType[@Name='Large']/DisplayFontTypes");
        // Exactly one Large DisplayFontTypes entry is required; otherwise the default 1002 is
        // returned.
        if (listDisplayTypes.Count == 1)
        {
          if (listDisplayTypes[0].Attributes["DefaultFontID"] != null)
          {
            // A DefaultFontID that is not a number sets fontId to 0, because int.TryParse writes 0
            // on failure.
            int.TryParse(listDisplayTypes[0].Attributes["DefaultFontID"].Value, out fontId);
          }
          foreach (XmlNode fontType in listDisplayTypes[0].ChildNodes)
          {
            if (fontType.Attributes["FontID"] != null)
            {
              bool breakOut = false;
              string currentFontId = fontType.Attributes["FontID"].Value;
              foreach (XmlNode language in fontType.ChildNodes)
              {
                // The first font type that lists the language wins. A language element without an
                // Id attribute throws, which ends the lookup through the catch below and keeps the
                // font id found so far.
                if (language.Attributes["Id"].Value == languageId)
                {
                  int.TryParse(currentFontId, out fontId);
                  breakOut = true;
                  break;
                }
              }
              if (breakOut)
              {
                break;
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        new PCMToolMessage("Could not read font id from DisplayTypesHash.xml. " + e.Message, Category.Information, "", nso.Caption, this);
      }
      return fontId;
    }

    private string Xml_InstanciatePath(XmlNode xn, string xPath)
    {
      // return an absolute path using all attributes known for xn inside the original xPath
      XmlNodeList xn_list = ((XmlElement)xn).SelectNodes("ancestor-or-self::*");
      List<string> xPathParts = new List<string>(xPath.Split('/'));
      string xn_path = "";
      foreach (XmlNode xn_w in xn_list)
      {
        string nsPrefix = "local:";
        if (xn_w.Prefix != "") nsPrefix = xn_w.Prefix + ":";
        // Elements without a prefix are written with the local: prefix; prefixed elements keep
        // their qualified name as is.
        if (xn_w.Name.Contains(":")) nsPrefix = "";
        xn_path += "/" + nsPrefix + xn_w.Name;
        string attribute = nsPrefix + xn_w.Name;
        string[] attributes = new string[] { "" };
        string[] strings = new string[0];
        // FindIndex stops at the first step whose name before '[' matches, so strings is left
        // holding that step split at each '['. For "local:Substation[@name]", that is
        // "local:Substation" and "@name]".
        int i = xPathParts.FindIndex((string s) =>
        {
          strings = s.Split(new char[] { '[' });
          return strings[0] == attribute;
        });
        if (i >= 0)
        {
          // Each predicate piece loses its leading '@' and trailing ']': "@name]" becomes "name",
          // and "@name='S1']" becomes "name='S1'". A piece containing '(' keeps its first
          // character and loses one trailing character.
          int n = strings.GetLength(0) - 1;
          if (n > 0)
          {
            int t = 0;
            attributes = new string[n];
            for (int a = 0; a < n; a++)
            {
              int start = 1;
              int stop = 2;
              if (strings[a + 1].Contains("(")) { start = 0; stop = 1; }
              if (strings[a + 1].Contains("|")) stop++;
              attributes[t++] = strings[a + 1].Substring(start, strings[a + 1].Length - stop);
            }
          }
          // Removing the matched step lets a later element with the same name match the next step
          // of that name.
          xPathParts.RemoveAt(i);
        }
        foreach (XmlAttribute xa_w in xn_w.Attributes)
        {
          foreach (string a in attributes)
          {
            // A function predicate is copied whole when its first argument after '@' names an
            // attribute of this element.
            if (a.Contains("("))
            {
              strings = a.Split(new char[] { '@', ',' });
              if (strings.GetLength(0) > 1 && strings[1] == xa_w.Name) xn_path = xn_path + "[" + a + "]";
            }
            else
            {
              strings = a.Split(new char[] { '=' });
              if (strings[0] == xa_w.Name)
              {
                // A bare attribute name takes this element's actual value; a predicate containing
                // '=' is copied with the value it already gives.
                if (strings.GetLength(0) == 1)
                  xn_path = xn_path + "[@" + a + "='" + xa_w.Value.ToString() + "']";
                else
                  xn_path = xn_path + "[@" + a + "]";
              }
            }
          }
        }
      }
      return xn_path;
    }

    /// <summary>
    /// Connects the display node to the first qualifying output signal across all function blocks.
    /// A signal qualifies when it is visible to display nodes, has the given internal type name and
    /// has a type id in ConnectableDisplayNodeSignalIds. Returns false, with an error message, when
    /// none qualifies.
    /// </summary>
    private bool SetConnectableObject(IFunctionBlock[] fbBlocks, IDisplayNode displayNode, string signalName)
    {
      bool returnvalue = false;
      foreach (IFunctionBlock fb in fbBlocks)
      {
        foreach (ISignal signal in fb.GetSignals(Direction.Output))
        {
          if ((signal.Visibility & SignalVisibility.DisplayNode) != 0)
          {
            if (signal.GetTypeDescriptor().InternalTypeName == signalName)
            {
              if (ConnectableDisplayNodeSignalIds.Contains(signal.GetTypeDescriptor().TypeObjectId))
              {
                IConnectableObject dn = (IConnectableObject)displayNode;
                dn.Connect((IConnectableObject)signal);
                returnvalue = true;
                break;
              }
            }
          }
        }
        if (returnvalue)
        {
          break;
        }
      }
      if (!returnvalue)
      {
        new PCMToolMessage(string.Format("{0}", Dyn_ConPackUtilities.UnableToConnectDisplayNode), Category.Error);
      }
      return returnvalue;
    }


    /// <summary>
    /// Refreshes the configuration while keeping the diagram. The current data is exported to a
    /// temporary file beside sclFileName, each named Substation there gets its inner XML from
    /// sclFileName, and the merged file is imported and stored. Returns false when the export,
    /// load, merge, write or store fails.
    /// </summary>
    public bool UpdateSldToSclDataServer(IPCMNavigatorStructureObject nso, string sclFileName, bool progressDlg)
    {
      // For "plant.scd", the temporary file is "plant_exported.scd" in the same folder.
      string tmpSclFile = Path.Combine(Path.GetDirectoryName(sclFileName), Path.GetFileNameWithoutExtension(sclFileName) + "_exported" + Path.GetExtension(sclFileName));
      bool b = false;

      try
      {
        b = ExportFile(nso, tmpSclFile, progressDlg);
      }
      catch
      {
        return false;
      }

      if (b)
      {
        XmlDocument xmlDoc_new = new XmlDocument();
        XmlDocument xmlDoc_old = new XmlDocument();
        // The old document drops insignificant whitespace while the exported one keeps it, so
        // copied Substation content loses its original indentation.
        xmlDoc_old.PreserveWhitespace = false;
        xmlDoc_new.PreserveWhitespace = true;
        try
        {
          xmlDoc_old.Load(sclFileName);
          xmlDoc_new.Load(tmpSclFile);
        }
        catch
        {
          xmlDoc_new = null;
          xmlDoc_old = null;
          System.IO.File.Delete(tmpSclFile);
          return false;
        }
        try
        {
          // import SLD from old SCL into new SCL
          string xpath = "/local:SCL/local:Substation[@name]";
          // Each old Substation is located in the new document through its concrete name path. A
          // Substation with no match, or with more than one, is left as exported.
          XmlNodeList xn_list = XMLHandler.GetXPathNodes(xmlDoc_old, xpath);
          foreach (XmlNode xn in xn_list)
          {
            string s_oldPath = Xml_InstanciatePath(xn, xpath);
            XmlNodeList xn_oldList = XMLHandler.GetXPathNodes(xmlDoc_new, s_oldPath);
            if (xn_oldList.Count == 1)
            {
              // The whole content of the matching Substation is replaced, so anything the export
              // put under it is overwritten by the old content.
              xn_oldList[0].InnerXml = xn.InnerXml;
            }
          }
          // The merged document is written back over the temporary file and then imported from
          // there.
          XmlTextWriter xmlWriter = new XmlTextWriter(tmpSclFile, Encoding.UTF8);
          xmlDoc_new.WriteContentTo(xmlWriter);
          xmlWriter.Flush();
          xmlWriter.Close();
          b = ImportFile(nso, tmpSclFile, progressDlg);
          IPCMSCLDataServer SCLDS = (IPCMSCLDataServer)nso.Kernel.GetServiceTool("SCLDataServer");
          SCLDS.Store(nso);
        }
        catch { b = false; }
        finally
        {
          xmlDoc_new = null;
          xmlDoc_old = null;
          // The temporary file is removed whether the merge, import and store succeed or throw.
          System.IO.File.Delete(tmpSclFile);
        }
      }


      return b;
    }


    /// <summary>
    /// Inserts a copy of xn as the last child of xn_parent by rebuilding the parent's inner XML as
    /// text. The copy keeps xn's prefix, local name, content and all attributes except one
    /// literally named xmlns. Because the parent's content is re-parsed, its existing children are
    /// replaced by new node objects, and xn itself is never inserted.
    /// </summary>
    private void Xml_AppendChild(ref XmlDocument xdoc, XmlNode xn_parent, XmlNode xn)
    {
      // This function exists because xn_parent.AppendChild(xn) does not give valid xnl
      try
      {
        XmlNode xn_new = xdoc.CreateElement(xn.Prefix, xn.LocalName, null);
        XmlAttribute xa_new = null;
        foreach (XmlAttribute xa in xn.Attributes)
        {
          if (String.Compare(xa.LocalName, "xmlns", StringComparison.InvariantCultureIgnoreCase) != 0)
          {
            xa_new = xdoc.CreateAttribute(xa.LocalName);
            xa_new.Value = xa.Value;
            if (xa_new != null)
              xn_new.Attributes.Append(xa_new);
          }
        }
        xn_new.InnerXml = xn.InnerXml;

        xn_parent.InnerXml = xn_parent.InnerXml + xn_new.OuterXml;

      }
      catch (Exception ex)
      {
        throw new Exception(string.Format("{0}: ", Dyn_ConPackUtilities.FailedToAddXmlNode) + ex.Message);
      }
    }

    /// <summary>
    /// Makes the same copy as Xml_AppendChild, but places it before the parent's existing content.
    /// </summary>
    private void Xml_PrependChild(ref XmlDocument xdoc, XmlNode xn_parent, XmlNode xn)
    {
      // This function exists because xn_parent.AppendChild(xn) does not give valid xnl
      try
      {
        XmlNode xn_new = xdoc.CreateElement(xn.Prefix, xn.LocalName, null);
        XmlAttribute xa_new = null;
        foreach (XmlAttribute xa in xn.Attributes)
        {
          if (String.Compare(xa.LocalName, "xmlns", StringComparison.InvariantCultureIgnoreCase) != 0)
          {
            xa_new = xdoc.CreateAttribute(xa.LocalName);
            xa_new.Value = xa.Value;
            if (xa_new != null)
              xn_new.Attributes.Append(xa_new);
          }
        }
        xn_new.InnerXml = xn.InnerXml;

        xn_parent.InnerXml = xn_new.OuterXml + xn_parent.InnerXml;

      }
      catch (Exception ex)
      {
        throw new Exception(string.Format("{0}: ", Dyn_ConPackUtilities.FailedToAddXmlNode) + ex.Message);
      }
    }

    /// <summary>
    /// Removes nodes selected from xdoc and returns the parent of the last node removed, or null
    /// when nothing was removed. With removeAll, the nodes matching xpath are removed. Otherwise
    /// only those children of the xpath nodes that are diagram elements are removed:
    /// ConductingEquipment, ConnectivityNode, LNode, esld:Annotation, or a Private whose type
    /// attribute marks it as SLD data.
    /// </summary>
    private XmlNode XmlRemoveNodes(ref XmlDocument xdoc, string xpath, bool removeAll)
    {
      string xpath1 = "/*";
      if (removeAll) xpath1 = "";

      XmlNodeList xnl_Nodes = XMLHandler.GetXPathNodes(xdoc, xpath + xpath1);
      List<XmlNode> xnl_RemoveNodes = new List<XmlNode>();
      XmlNode parentNode = null;
      foreach (XmlNode xn in xnl_Nodes)
      {
        if (removeAll || xn.Name == "ConductingEquipment" || xn.Name == "ConnectivityNode" || xn.Name == "LNode" || xn.Name == "esld:Annotation"
          || (xn.Name == "Private" && xn.Attributes["type"] != null && xn.Attributes["type"].Value == "DRAVEVIO SLD"))
        {
          xnl_RemoveNodes.Add(xn);
        }
      }
      foreach (XmlNode xn in xnl_RemoveNodes)
      {
        parentNode = xn.ParentNode;
        parentNode.RemoveChild(xn);
      }
      return parentNode;
    }


    /// <summary>
    /// Clears the previous diagram from the SCL document in two passes, using the Substation,
    /// VoltageLevel and Bay names read by ReadCommonSldPath. Returns the parent of the last diagram
    /// element removed from the named bay, or null.
    /// </summary>
    private XmlNode XmlRemoveOldSldDataNodes(ref XmlDocument xdoc_scl)
    {
      string substationName, voltageLevelName, bayName;

      // Read old Sld path to get correct Substation name etc. Then remove old data in CCL file
      ReadCommonSldPath(ref xdoc_scl, out substationName, out voltageLevelName, out bayName);
      // The first path finds busbar markers in any bay of the voltage level; the second finds
      // every child of the named bay.
      string[] xpaths = new string[] {"/local:SCL/local:Substation[@name='" + substationName + "']/local:VoltageLevel[@name='" + voltageLevelName + "']/local:Bay/local:ConnectivityNode/local:Private[@type='DRAVEVIO SLD']/esld:Busbar",
                                      "/local:SCL/local:Substation[@name='" + substationName + "']/local:VoltageLevel[@name='" + voltageLevelName + "']/local:Bay[@name='" + bayName + "']/*"};

      XmlNode parentNode = null;

      for (int counter = 0; counter < xpaths.Length; counter++)
      {
        XmlNodeList xnl_Nodes = null;
        try
        {
          xnl_Nodes = XMLHandler.GetXPathNodes(xdoc_scl, xpaths[counter]);
        }
        catch
        {
          //No need for exception handler. Just continue.
          continue;
        }
        List<XmlNode> xnl_RemoveNodes = new List<XmlNode>();
        XmlNode xn_removeNode = null;
        foreach (XmlNode xn in xnl_Nodes)
        {
          // Unlike XmlRemoveNodes, this pass also removes PowerTransformer elements.
          if (xn.Name == "ConductingEquipment" || xn.Name == "PowerTransformer" || xn.Name == "ConnectivityNode" || xn.Name == "LNode" || xn.Name == "esld:Annotation"
                      || (xn.Name == "Private" && xn.Attributes["type"] != null && xn.Attributes["type"].Value == "DRAVEVIO SLD"))
          {
            xnl_RemoveNodes.Add(xn);
            parentNode = xn.ParentNode;
          }
          else if (xn.Name == "esld:Busbar")
          {
            // A busbar sits in a Private inside a ConnectivityNode inside a Bay, so the whole
            // enclosing Bay is removed for each busbar found.
            xnl_RemoveNodes.Add(xn.ParentNode.ParentNode.ParentNode);
          }

        }
        foreach (XmlNode xn in xnl_RemoveNodes)
        {
          xn_removeNode = xn.ParentNode;
          xn_removeNode.RemoveChild(xn);
        }

      }
      return parentNode;
    }

    /// <summary>
    /// Removes the top-level Private that marks SLD data and returns the SCL root it was under.
    /// When there is none, the SCL root is returned directly; a failing query returns null.
    /// </summary>
    private XmlNode XmlRemoveOldCom600sldPrivate(ref XmlDocument xdoc_scl)
    {
      string xpath = "/local:SCL/local:Private[@type='DRAVEVIO SLD']";
      XmlNode parentNode = null;
      XmlNodeList xnl_Nodes = null;
      try
      {
        xnl_Nodes = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
        if (xnl_Nodes.Count == 0)
        {
          xnl_Nodes = XMLHandler.GetXPathNodes(xdoc_scl, "/local:SCL");
          return xnl_Nodes[0];
        }
        parentNode = xnl_Nodes[0].ParentNode;
      }
      catch
      {
        return null;
      }
      List<XmlNode> xnl_RemoveNodes = new List<XmlNode>();
      foreach (XmlNode xn in xnl_Nodes)
      {
        xnl_RemoveNodes.Add(xn);
      }
      foreach (XmlNode xn in xnl_RemoveNodes)
      {
        parentNode.RemoveChild(xn);
      }
      return parentNode;
    }

    /// <summary>
    /// Makes the SCL root declare XMLNS_NAMESPACE as the default namespace and ESLD_NAMESPACE for
    /// the esld prefix. Returns the document to use afterwards, which may be a new object.
    /// </summary>
    private XmlDocument Xml_AddNamespaces(ref XmlDocument xdoc)
    {
      XmlNode xm_scl = XMLHandler.GetXPathNodes(xdoc, "/SCL")[0];
      XmlAttribute xa_new = null;
      bool changed = false;

      // A missing declaration is added. A different one is replaced by rewriting the document
      // text, after which the root is looked up again in the new document.
      if (xm_scl.Attributes["xmlns"] == null)
      {
        xa_new = xdoc.CreateAttribute("xmlns");
        xa_new.Value = XMLNS_NAMESPACE;
        // Add as first attribute for SCD schema validation compliance
        xm_scl.Attributes.Prepend(xa_new);
        changed = true;
      }
      else
      {
        if (xm_scl.Attributes["xmlns"].Value != XMLNS_NAMESPACE)
        {
          xdoc = Xml_ChangeDocumentNamespace(xdoc, xm_scl.Attributes["xmlns"].Value, XMLNS_NAMESPACE);
          xm_scl = XMLHandler.GetXPathNodes(xdoc, "/SCL")[0];
        }
      }

      if (xm_scl.Attributes["xmlns:esld"] == null)
      {
        xa_new = xdoc.CreateAttribute("xmlns:esld");
        xa_new.Value = ESLD_NAMESPACE;
        xm_scl.Attributes.Append(xa_new);
        changed = true;
      }
      else
      {
        if (xm_scl.Attributes["xmlns:esld"].Value != ESLD_NAMESPACE)
        {
          xdoc = Xml_ChangeDocumentNamespace(xdoc, xm_scl.Attributes["xmlns:esld"].Value, ESLD_NAMESPACE);
        }
      }

      // Remove bad namespaces
      string bad_esldNamespace = "xmlns:esld=\"http://www.dravevio.com/61850/2006/SCL_SLD\"";
      // This declaration text is deleted wherever it appears in the serialized document.
      xdoc = Xml_ChangeDocumentNamespace(xdoc, bad_esldNamespace, "");

      // After attributes were added, the document is re-parsed from its text so that the new
      // declarations apply to the elements, whose namespaces are fixed when they are created.
      if (changed)
      {
        XmlDocument temp_xdoc = new XmlDocument();
        temp_xdoc.LoadXml(xdoc.OuterXml);
        xdoc = null;
        return temp_xdoc;
      }
      else
        return xdoc;
    }

    /// <summary>
    /// Returns a new document parsed from xdoc's text, with every occurrence of from_ns replaced by
    /// to_ns, including occurrences outside namespace declarations. If the result does not parse,
    /// or from_ns is empty (which makes string.Replace throw), a message is created and the
    /// original document is returned.
    /// </summary>
    private XmlDocument Xml_ChangeDocumentNamespace(XmlDocument xdoc, string from_ns, string to_ns)
    {
      try
      {
        XmlDocument xdoc_new = new XmlDocument();
        xdoc_new.LoadXml(xdoc.OuterXml.Replace(from_ns, to_ns));
        xdoc = null;
        return xdoc_new;
      }
      catch
      {
        new PCMToolMessage("Could not change namespace: " + from_ns + " -> " + to_ns, Category.Information);
        return xdoc;
      }
    }
  }

}
