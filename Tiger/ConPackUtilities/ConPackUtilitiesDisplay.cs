/*
 * Rebuilds an IED's local HMI display from the single-line diagram stored as private SLD data
 * inside the Substation section of an SCL file. ReadDisplayConfigurationFromFile drives the whole
 * run. It loads the connectable signal type ids, picks a font and a symbol library (reading device
 * parameters when the device is online), clears the display and normalises the SCL namespaces. It
 * then creates one page with one full-size container and fills it by reading conducting equipment,
 * connectivity nodes, measurement boxes and annotations, in that order. The first two readers
 * register their nodes in a hashtable keyed by slash-joined paths, which LinkSymbolsTogether uses
 * to turn terminal references into links, before all positions are shifted to be non-negative.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// The single-line diagram of an SCL file (Substation with its DRAVEVIO SLD privates) read into the IED's
    /// LHMI display: ported from the RIO counterpart ConPackUtilitiesRIO (ReadDisplayConfigurationFromFile and
    /// the members it calls), as the packages keep near-copies of each other. GDEDispatcher calls it.
    /// </summary>
    public partial class ConPackUtilities
    {
        /// <summary>
        /// Looks up localized message texts, such as the warnings for a missing substation section,
        /// missing function blocks or an offline device, from resources embedded in this assembly.
        /// </summary>
        internal static ResourceManager localizationResourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Dyn_ConPackUtilities", typeof(ConPackUtilities).Assembly);

        /// <summary>
        /// Type ids of the signals a display node may connect to; null means not loaded.
        /// GdeDispatcherInitialization fills it, SetConnectableObject searches it, and the finally
        /// block of ReadDisplayConfigurationFromFile sets it back to null, so every read reloads
        /// the file.
        /// </summary>
        private List<Guid> ConnectableDisplayNodeSignalIds = null;

        /// <summary>
        /// Outcome of the last ReadDisplayConfigurationFromFile call, copied in its finally block
        /// from the local flag, which becomes true only when the full build reached its end.
        /// </summary>
        private bool Result = false;

        /// <summary>
        /// Font id given to every caption created here; it is 1002 until GetFontId replaces it at
        /// the start of each read.
        /// </summary>
        private int IedGdeFontIndex = 1002;

        private const int MAX_GOOSERCV_MV = 20;

        /// <summary>
        /// Namespace bound to the esld prefix; Xml_AddNamespaces enforces it on the SCL root, and
        /// LinkSymbolsTogether declares it on the element copies it reparses.
        /// </summary>
        private const string ESLD_NAMESPACE = "http://www.dravevio.com/61850/2003/SCL_SLD";

        /// <summary>
        /// Default namespace that Xml_AddNamespaces adds to the SCL root or rewrites the existing
        /// one to.
        /// </summary>
        private const string XMLNS_NAMESPACE = "http://www.iec.ch/61850/2003/SCL";

        /// <summary>
        /// Works out the folder that holds the IED's application design file from the parent IED's
        /// properties: a revision string, a stored file location or config file name, and
        /// order-code version info. The revision starts as 3.0, is replaced by the ConPackRevision
        /// property when present, and then by the order-code version when that lookup succeeds;
        /// each failed lookup only posts a warning.
        /// </summary>
        public static string GetADFileDirectory(IPCMNavigatorStructureObject nso)
        {
            const string GROUP = TIGER_CONF;
            string adFilePath = "";
            IPCMNavigatorStructureObject ied = GetParentIEDNso(nso);
            string ied_type = ied.PCMObjectType.Name;

            try
            {
                object value = null;
                if (ied.Dso.HasProperty("IEDType"))
                {
                    value = ied.Dso.GetPropertyValue("IEDType");
                    ied_type = value.ToString();
                }
                else
                    new PCMToolMessage("Could not find IEDType for " + ied.Caption, Category.WARNING);

            }
            catch (Exception ex2)
            {
                new PCMToolMessage("Getting IEDType for " + ied.Caption + " failed. " + ex2.Message, Category.WARNING);
            }

            // Default revision, kept when neither the property nor the order-code info supplies
            // one.
            string ConPackRevision = "3.0";
            try
            {
                object value = null;
                if (ied.Dso.HasProperty("ConPackRevision"))
                {
                    value = ied.Dso.GetPropertyValue("ConPackRevision");
                    ConPackRevision = value.ToString();
                }
                else
                    new PCMToolMessage("Could not find ConnPack version for " + ied.Caption, Category.WARNING);
            }
            catch (Exception ex2)
            {
                new PCMToolMessage("Getting ConnPack version for " + ied.Caption + " failed. " + ex2.Message, Category.WARNING);
            }

            // Order-code info takes precedence over the ConPackRevision property; if this lookup
            // fails in any way, the property value or the default stays in place.
            try
            {
                OrderCodeVersionInfo orderCodeVersionInfo = GetOrderCodeVersionInfo(ied);
                ConPackRevision = orderCodeVersionInfo.ConPack_Version;
            }
            catch (Exception ex1)
            {
                new PCMToolMessage(string.Format("GetADFileDirectory : {0}", ex1.Message), Category.WARNING);
            }

            // A non-null ADFileLocation in the configuration property table is used when present;
            // otherwise the file is assumed to be in the description directory, under the config
            // file name or else the default design file name.
            if (ied.Dso.HasPropertyTable(GROUP) && ied.Dso.HasProperty("ADFileLocation", GROUP) && ied.Dso.GetPropertyValue("ADFileLocation", GROUP) != null)
            {
                adFilePath = ied.Dso.GetPropertyValue("ADFileLocation", GROUP).ToString();

                char[] charSeparators = new char[] { Path.DirectorySeparatorChar };

                string[] result;

                result = adFilePath.Split(charSeparators);

                // The second-to-last path segment is the file's parent folder, compared
                // case-insensitively with the revision. Example: a stored path ending in the
                // segments 2.1 and design.xml, with revision 3.0, differs, so only design.xml is
                // kept and re-rooted in the description directory; a matching folder keeps the
                // stored path unchanged.
                if (string.Compare(result[result.Length - 2], ConPackRevision, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    adFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Path.GetFileName(adFilePath));
                }
            }
            else
            {
                object ConfigFileName = null;
                if (ied.TryGetPropertyValue("ConfigFileName", out ConfigFileName))
                    adFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Convert.ToString(ConfigFileName));
                else
                    adFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Constants.DefaultApplicationDesignFile);
            }

            // Default answer: the folder of the resolved file path.
            string adFileDirectory = Path.GetDirectoryName(adFilePath);
            OrderCodeVersionInfo orderCodeVersionInfo2 = GetOrderCodeVersionInfo(nso);
            // With order-code info available, the returned folder is decided by whether the
            // resolved file exists. If it exists, its own folder is returned. If not, the folder
            // is an imported-design folder under the PCM data location, built from the IEDType
            // property (RE_615 when absent), the application-designs folder name and the
            // order-code ConPack version.
            if (orderCodeVersionInfo2 != null)
            {
                object ConfigFileName = null;
                if (ied.TryGetPropertyValue("ConfigFileName", out ConfigFileName) && Path.GetFileName(adFilePath).Equals(Convert.ToString(ConfigFileName)))
                    adFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo2.ConPack_Version), Convert.ToString(ConfigFileName));
                else
                    adFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo2.ConPack_Version), Path.GetFileName(adFilePath));
                if (!File.Exists((adFilePath)))
                {
                    string ied_Name = "RE_615";
                    if (ied.Dso.HasProperty("IEDType"))
                        ied_Name = ied.Dso.GetPropertyValue("IEDType").ToString();
                    adFileDirectory = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), ied_Name), Constants.ApplicationDesigns), orderCodeVersionInfo2.ConPack_Version));


                }
                else
                {
                    adFileDirectory = Path.GetDirectoryName(adFilePath);
                }

            }
            return adFileDirectory;
        }

        /// <summary>
        /// Initializes the Connectable Display Node Signal Ids.
        /// </summary>
        /// <param name="nso">Instance of PCMNavigatorStructureobject</param>
        private void GdeDispatcherInitialization(IPCMNavigatorStructureObject nso)
        {
            // Loads the list only while it is null, which is once per
            // ReadDisplayConfigurationFromFile call, because that method resets it afterwards.
            if (ConnectableDisplayNodeSignalIds == null)
            {
                ConnectableDisplayNodeSignalIds = new List<Guid>();

                // The ACT folder is in the package root of the IED (Tiger layout, see ConnPackRootDirectory).
                var assemblyPath = GetParentIEDNso(nso).ConnPackRootDirectory();

                string actPath = System.IO.Path.Combine(assemblyPath, "ACT");

                var xmlDoc = new XmlDocument();
                // Each NodeType element's child elements carry a TypeId attribute holding a GUID;
                // all of them are gathered into one flat list, whatever node type they belong to.
                xmlDoc.Load(System.IO.Path.Combine(actPath, "NodeTypeHash.xml"));
                XmlNodeList nodes = XMLHandler.GetXPathNodes(xmlDoc, "/NodeTypes/NodeType");

                foreach (XmlNode nodeType in nodes)
                {
                    // A child without TypeId, or with a malformed GUID, aborts only its NodeType:
                    // ids added before the failure stay, the remaining children are skipped, and
                    // an error message names that NodeType.
                    try
                    {
                        foreach (XmlNode nodeSignal in nodeType.ChildNodes)
                        {
                            ConnectableDisplayNodeSignalIds.Add(new Guid(nodeSignal.Attributes["TypeId"].Value));
                        }
                    }
                    catch
                    {
                        var errorMessage = new PCMToolMessage("NodeTypeHash.xml error: " + nodeType.Attributes["Name"].Value, Category.Error);
                    }
                }
            }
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
            bool result = false;
            IDisplay oldDisplay = null;
            List<IDisplayPage> oldPages = null;
            List<IDisplayContainer> oldContainers = null;
            // Maps a node's path string (its Description) to the display node; the equipment and
            // connectivity-node readers fill it, and LinkSymbolsTogether reads it.
            Hashtable displayNodePathTable = new Hashtable();
            List<IDisplayNode> oldDisplayNodes = null;
            List<IDisplayNode> oldAnnotations = null;

            IPCMConfigurationDataServer cds = null;
            IFunctionBlock[] functionBlocks = null;
            ArrayList functionBlocksArrayList = new ArrayList();

            // Must precede the readers, because every SetConnectableObject call they make searches
            // the list loaded here.
            GdeDispatcherInitialization(nso);
            
            try
            {                
                if (nso == null)
                {
                    throw new PCMToolException(String.Format("{0}", Dyn_ConPackUtilities.NSONotInitialized), Category.Error);
                }

                // create empty ADF directory
                string directory = GetADFileDirectory(nso);
                if (!System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }               

                // The font is chosen before any caption exists, since each caption copies
                // IedGdeFontIndex when it is created.
                IedGdeFontIndex = GetFontId(nso);

                oldDisplay = currentIED.LHMIDisplay;
                IDisplayType displayType = oldDisplay.GetTypeDescriptor();

                // The display argument is overwritten: all work goes to the IED's current LHMI
                // display, whose type gives the canvas and symbol sizes.
                display = oldDisplay;

                // Existing pages are cleared before anything else is read, so any early return
                // below leaves the display with no pages.
                RemoveAllPages(oldDisplay);

                List<PCMParameterDescription> symLibItems = new List<PCMParameterDescription>();
                List<string> symLibParameterNames = new List<string>();
                symLibParameterNames.Add("LD0.IHMI1.ESldSymFor.setVal"); // maybe this is IEC61850-6 dependent

                CommunicationHelper communicationHelper = new CommunicationHelper(nso);
                try
                {
                    communicationHelper.BeginSession(nso);
                    bool? isDeviceOnline = communicationHelper.IsDeviceOnline(nso);
                    // The IEC library is the default. It stays when the device is offline, when
                    // the read returns nothing or when any step throws; only a parameter value of
                    // 2 selects ANSI.
                    oldDisplay.SymbolLibrary = LHMISymbolLibrary.IEC61000;

                    if (isDeviceOnline == true)
                    {
                        symLibItems.AddRange(communicationHelper.ReadParameter(nso, symLibParameterNames, 5));

                        communicationHelper.EndSession();
                        if (symLibItems.Count > 0)
                        {
                            PCMParameterDescription d = symLibItems[0];
                            if (d.Value.ToString() == "2") oldDisplay.SymbolLibrary = LHMISymbolLibrary.ANSI;
                            else oldDisplay.SymbolLibrary = LHMISymbolLibrary.IEC61000;
                        }
                    }
                }
                catch (Exception e)
                {
                    new PCMToolMessage("Could not read LD0.IHMI1.ESldSymFor.setVal parameter value." +
                        e.Message, Category.Warning, "", nso.Caption, (object)this);
                }
                finally
                {
                    communicationHelper = null;
                }

                // The file is parsed whole; Xml_AddNamespaces may return a different document
                // object, so the variable is reassigned.
                XmlDocument xdoc_scl = new XmlDocument();
                xdoc_scl.Load(sclFile);
                xdoc_scl = Xml_AddNamespaces(ref xdoc_scl);  // See that namespaces are "correct" before starting to read the document

                // Create list of available functionblocks
                IApplication[] applications = currentIED.Applications;
                // Gathers the function blocks of every application into one array; with no
                // applications the array stays null.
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

                // Without function blocks no symbol can be connected, so a warning is posted and
                // true is returned, leaving the cleared display without pages.
                if (functionBlocks == null || functionBlocks.Length == 0)
                {
                    new PCMToolMessage(localizationResourceManager.GetString("cantConnectGdeSymbols"), Category.Warning);
                    return true;
                }

                // Create the single display page (page 0 = main page)
                cds = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;

                // Names of the first Substation, VoltageLevel and Bay joined by slashes, e.g.
                // S1/V1/B1; this prefixes the path keys of equipment and non-busbar connectivity
                // nodes so LinkSymbolsTogether can find them.
                string commonPath = ReadCommonSldPath(ref xdoc_scl); 

                oldPages = new List<IDisplayPage>();
                // Exactly one page is built, with id 1, created at GDE index 0, because noOfPages
                // is 1.
                int noOfPages = 1;
                for (int pageNo = 1; pageNo < noOfPages + 1; pageNo++)
                {
                    int GDEPageIndex = 0;
                    IDisplayPage page = oldDisplay.CreatePage(GDEPageIndex);
                    page.PageId = pageNo;
                    page.PageCaption.CaptionId = pageNo;
                    page.PageCaption.Text = "Display Page " + Convert.ToString(pageNo);
                    page.PageCaption.FontId = IedGdeFontIndex;

                    // Create single display canvas (page 0)
                    oldContainers = new List<IDisplayContainer>();
                    // Exactly one container, id 1, spanning the full display width and height from
                    // the origin.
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

                        // Passed by value, so the equipment reader and the connectivity-node
                        // reader each number their caption ids from 0 on their own.
                        int nodeNumber = 0;

                        // Equipment is read before connectivity nodes and links: both readers fill
                        // displayNodePathTable, and LinkSymbolsTogether only links symbols whose
                        // paths are in it.
                        ReadConductingEquipments(nso, cds, ref displayNodePathTable, nodeNumber, ref xdoc_scl,
                        ref  functionBlocks, ref displayContainer, ref displayType, commonPath);

                        ReadConnectivityNodes(nso, cds, ref displayNodePathTable, nodeNumber, ref xdoc_scl,
                         ref displayContainer, ref displayType, commonPath);

                        // Measurands and annotations take no part in the path table; their new
                        // node lists come back through the ref parameters.
                        ReadMeasurands(nso, cds, ref oldDisplayNodes, ref xdoc_scl, ref functionBlocks, ref displayContainer);

                        ReadAnnotations(nso, cds, ref oldAnnotations, ref xdoc_scl, ref displayContainer);

                        // Runs after every node exists, and adds its via points to the same
                        // container and table.
                        LinkSymbolsTogether(nso, cds, ref displayNodePathTable, ref xdoc_scl, commonPath, ref displayContainer);
                        
                        // Needs to be done after measurands and annotations since file does not work if there are negative positions.
                        AdjustDisplayNodePositions(ref displayContainer);

                        oldContainers.Add(displayContainer); // Add new container last
                    } // Container

                    oldPages.Add(page);
                } // Page

                // Reached only when every step succeeded; the finally block copies this value to
                // Result.
                result = true;
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a PCMToolException that keeps only the message text.
                throw new PCMToolException(e.Message, Category.Error);
            }
            finally
            {
                // Clearing the list forces the next read to reload the signal-type file.
                ConnectableDisplayNodeSignalIds = null;
                Result = result;
            }

            return result;
        }


        /// <summary>
        /// Creates one display node for each named ConductingEquipment or PowerTransformer in any
        /// bay. Symbol type, position, orientation and caption come from the element's SLD private
        /// data. The node is connected to signals through its LNodes and registered in
        /// displayNodePathTable under t_CommonPath/name, with /x/y appended for equipment named
        /// Out. A substation section without such elements only posts a warning.
        /// </summary>
        private void ReadConductingEquipments(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds, ref Hashtable displayNodePathTable,
            int nodeNumber, ref XmlDocument xdoc_scl, ref IFunctionBlock[] functionBlocks, ref IDisplayContainer container,
            ref IDisplayType displayType, string t_CommonPath)
        {
            IDisplayNode sldConductingEquipment;

            string description = "";
            // The union covers both element kinds in one pass; Xml_InstanciatePath relies on the
            // [@name] predicates here to rebuild each element's own path.
            string xPath = "/local:SCL/local:Substation[@name]/local:VoltageLevel[@name]/local:Bay[@name]/local:ConductingEquipment[@name]|/local:SCL/local:Substation[@name]/local:VoltageLevel[@name]/local:Bay[@name]/local:PowerTransformer[@name]";
            XmlNodeList xconductingEquipments = XMLHandler.GetXPathNodes(xdoc_scl, xPath);
            if (xconductingEquipments.Count == 0)
            { new PCMToolMessage(localizationResourceManager.GetString("noGDEdata"), Category.Warning); }

            // Coordinates already taken by an Out element, keyed /x/y, so Out elements that carry
            // several Coord entries each get a distinct coordinate and a distinct path key.
            List<string> usedOuts = new List<string>();

            foreach (XmlNode xce in xconductingEquipments)
            {
                string type = "";
                string ceName = "";
                string ceVirt = "";
                if (xce.Attributes["name"] != null) ceName = xce.Attributes["name"].Value;
                if (xce.Attributes["type"] != null) type = xce.Attributes["type"].Value;
                if (xce.Attributes["virtual"] != null) ceVirt = xce.Attributes["virtual"].Value;

                // Unmapped or missing type codes yield the value -1 cast to LHMINodeType.
                LHMINodeType nodeType = GetNodeType_from_61850(type);

                string styleName = "";
                String path = Xml_InstanciatePath(xce, xPath);
                String strTmp = path + "//local:Private[@type='DRAVEVIO SLD']/esld:Symbol";

                XmlNodeList sldSymbols = XMLHandler.GetXPathNodes(xdoc_scl, strTmp);
                if (sldSymbols.Count > 0)
                {
                    if (sldSymbols[0].Attributes["name"] != null) styleName = sldSymbols[0].Attributes["name"].Value.ToString();
                    // A symbol named truck, in any letter case, overrides the type mapped from the
                    // SCL code.
                    if (styleName.ToLower() == "truck") nodeType = LHMINodeType.DisconnectorDriveTruck;
                }

                IDisplayNodeType displayNodeType = cds.GetCDSTypeSystem(nso).LookupDNodeTypeDescriptor(nodeType);
                sldConductingEquipment = container.CreateNode(displayNodeType);

                // Path key, e.g. S1/V1/B1/Q0; LinkSymbolsTogether rebuilds the same string to find
                // this node.
                description = t_CommonPath + "/" + ceName;

                #region Locating
                int x = 0; int y = 0;

                // position the components.
                string sldDir = "";
                strTmp = path + "//local:Private[@type='DRAVEVIO SLD']/esld:Coord";

                XmlNodeList sldCoords = XMLHandler.GetXPathNodes(xdoc_scl, strTmp);
                // For equipment not named Out every Coord is read and the last one wins; a failed
                // parse leaves 0 because TryParse clears its out value.
                foreach (XmlNode xCoord in sldCoords)
                {
                    if (xCoord.Attributes["x"] != null) int.TryParse(xCoord.Attributes["x"].Value.ToString(), out x);
                    if (xCoord.Attributes["y"] != null) int.TryParse(xCoord.Attributes["y"].Value.ToString(), out y);
                    if (xCoord.Attributes["dir"] != null) sldDir = xCoord.Attributes["dir"].Value.ToString();
                    string key = "/" + x.ToString() + "/" + y.ToString();
                    // An Out element takes the first coordinate no earlier Out used and appends
                    // it, e.g. S1/V1/B1/Out/40/20. If all its coordinates are taken, the key stays
                    // without them and the last Coord's position applies.
                    if (ceName == "Out" && !usedOuts.Contains(key))
                    {
                        description = description + "/" + x.ToString() + "/" + y.ToString();
                        usedOuts.Add(key);
                        break;
                    }
                }

                sldConductingEquipment.XPos = x;
                sldConductingEquipment.YPos = y;
                sldConductingEquipment.SymbolOrientation = GetSymbolOrientation_from_61850(sldDir);

                bool showName = false;
                string namePlc = "";
                strTmp = path + "//local:Private[@type='DRAVEVIO SLD']/esld:Display";

                
                XmlNodeList sldDisplay = XMLHandler.GetXPathNodes(xdoc_scl, strTmp);
                if (sldDisplay.Count > 0)
                {
                    if (sldDisplay[0].Attributes["displayName"] != null) bool.TryParse(sldDisplay[0].Attributes["displayName"].Value.ToString(), out showName);
                    if (sldDisplay[0].Attributes["namePlacement"] != null) namePlc = sldDisplay[0].Attributes["namePlacement"].Value.ToString();
                }

                // The name is shown only when displayName parses as true, in any letter case; a
                // missing or unparsable attribute hides it.
                if (showName == false)
                    sldConductingEquipment.Caption.Text = "";
                else
                   sldConductingEquipment.Caption.Text = ceName;

                // namePlacement picks the side, East by default. The caption point is then
                // computed from the display type's character and symbol sizes, using an empty text
                // when the name is hidden.
                sldConductingEquipment.LabelPosition = GetLabelPosition_from_61850(namePlc);                
                GetLabelPositionXY(sldConductingEquipment.LabelPosition, new Point(sldConductingEquipment.XPos,
                    sldConductingEquipment.YPos), new Size(displayType.CharacterWidth, displayType.CharacterHeight),
                    displayType.SymbolSize, sldConductingEquipment.Caption.Text, out x, out y);

                sldConductingEquipment.Caption.XPos = x;
                sldConductingEquipment.Caption.YPos = y;

                // The format caption shares the caption's position.
                sldConductingEquipment.FormatCaption.XPos = sldConductingEquipment.Caption.XPos;
                sldConductingEquipment.FormatCaption.YPos = sldConductingEquipment.Caption.YPos;
                #endregion

                // Caption.CaptionId must be the same as IDisplayNode Caption.CaptionId otherwise
                // LHMI crashes.
                sldConductingEquipment.FormatCaption.CaptionId = 450 + nodeNumber;
                // Format and unit captions share id 450+n and the caption gets 50+n, where n is
                // nodeNumber. TabOrder 1000000 stands unless ConnectLNodes finds an LNode and sets
                // nodeNumber+1.
                sldConductingEquipment.UnitCaption.CaptionId = 450 + nodeNumber;
                sldConductingEquipment.TabOrder = 1000000;                            
                sldConductingEquipment.SymbolSize = 0;
                
                sldConductingEquipment.Caption.CaptionId = nodeNumber + 50;
                sldConductingEquipment.Caption.FontId = IedGdeFontIndex;
                (sldConductingEquipment as ICDSObject).Name = ceName;
                (sldConductingEquipment as ICDSObject).CustomerName = ceName;
                (sldConductingEquipment as ICDSObject).Description = description;

                // Connects the node to its controlling signals through the LNode children; this
                // does nothing when functionBlocks is null.
                ConnectLNodes(ref functionBlocks, ref sldConductingEquipment, ref xdoc_scl, xce, path, nodeNumber);                

                // A repeated path keeps the first node, so later equipment with the same key
                // cannot be reached by links.
                if (!displayNodePathTable.ContainsKey(description)) 
                    displayNodePathTable.Add(description, sldConductingEquipment);

                // The increment affects only later iterations of this loop.
                nodeNumber++;
            }
        }

        /// <summary>
        /// Creates a display node for each named ConnectivityNode. A plain point is Transparent, or
        /// GroundedNode when its name contains grounded in any letter case. One with esld:Busbar
        /// children becomes a BusbarNode, plus one further BusbarNode for each child, marking the
        /// busbar ends. Every node is registered in displayNodePathTable under its Description
        /// path.
        /// </summary>
        private void ReadConnectivityNodes(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds, ref Hashtable displayNodePathTable, Int32 nodeNumber, ref System.Xml.XmlDocument xdoc_scl, 
                                            ref IDisplayContainer container, ref IDisplayType displayType, String t_CommonPath) {
            String xpath = "/local:SCL/local:Substation[@name]/local:VoltageLevel[@name]/local:Bay[@name]/local:ConnectivityNode[@name]";
            System.Xml.XmlNodeList xnl = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
            List<IDisplayNode> newNodes = new List<IDisplayNode>();
            foreach (System.Xml.XmlNode xn in xnl) {

                String name = "";
                String pathName = "";
                if (xn.Attributes["name"] != null) name = xn.Attributes["name"].Value;
                if (xn.Attributes["pathName"] != null) pathName = xn.Attributes["pathName"].Value;

                LHMINodeType DisplayNodeType = LHMINodeType.Transparent;
                if (name.ToLower().Contains("grounded"))
                    DisplayNodeType = LHMINodeType.GroundedNode;

                String xpath_instance = Xml_InstanciatePath(xn, xpath);
                // Any element child of an esld:Busbar marks a busbar; the same query is repeated
                // below to enumerate the ends.
                String xpathSld = xpath_instance + "//local:Private[@type='DRAVEVIO SLD']/esld:Busbar/*";
                System.Xml.XmlNodeList xnl2 = XMLHandler.GetXPathNodes(xdoc_scl, xpathSld);
                String PathName = "";
                String Path = t_CommonPath + "/" + name;

                if (xnl2.Count > 0)
                {
                    // This is busbar
                    DisplayNodeType = LHMINodeType.BusbarNode;
                    // A busbar's key uses the bay path parsed from its own instance path, not the
                    // common path, so busbars in other bays get their own prefix.
                    PathName = ReadBusbarSldPath(ref xdoc_scl, xpath_instance);
                    Path = PathName + "/" + name;
                }
                int x = 0, y = 0;
                string DirStr = "";
                // Only the first Coord is used; missing or unparsable values give 0, and a missing
                // dir gives North.
                xpathSld = xpath_instance + "//local:Private[@type='DRAVEVIO SLD']/esld:Coord";
                xnl2 = XMLHandler.GetXPathNodes(xdoc_scl, xpathSld);
                //Create node
                if (xnl2.Count > 0)
                {
                    if (xnl2[0].Attributes["x"] != null) Int32.TryParse(xnl2[0].Attributes["x"].Value.ToString(), out x);
                    if (xnl2[0].Attributes["y"] != null) Int32.TryParse(xnl2[0].Attributes["y"].Value.ToString(), out y);
                    if (xnl2[0].Attributes["dir"] != null) DirStr = xnl2[0].Attributes["dir"].Value.ToString();
                    }

                IDisplayNodeType DisplayType = cds.GetCDSTypeSystem(nso).LookupDNodeTypeDescriptor(DisplayNodeType);
                IDisplayNode newNode = container.CreateNode(DisplayType);
                newNode.Caption.Text = "";
                // Caption ids are 300+n and format and unit ids 750+n, where n counts both the
                // node and its busbar ends.
                newNode.Caption.CaptionId = 300 + nodeNumber;
                newNode.Caption.FontId = IedGdeFontIndex;
                newNode.FormatCaption.CaptionId = 750 + nodeNumber;
                newNode.UnitCaption.CaptionId = 750 + nodeNumber;
                newNode.SymbolSize = 0;
                newNode.Name = name;
                newNode.CustomerName = name;
                newNode.Description = Path; // Is used as search ID
                newNode.XPos = x;
                newNode.YPos = y;
                newNode.SymbolOrientation = GetSymbolOrientation_from_61850(DirStr);
                // Create also BusbarEnd nodes for busbar
                xpathSld = xpath_instance + "//local:Private[@type='DRAVEVIO SLD']/esld:Busbar/*";
                xnl2 = XMLHandler.GetXPathNodes(xdoc_scl, xpathSld);
                if (!displayNodePathTable.ContainsKey(Path)) { displayNodePathTable.Add(Path, newNode); }
                newNodes.Add(newNode);
                nodeNumber++;
                // Busbar ends are numbered from 1: end 1 faces North and every later end faces
                // South. Keys have the form <bay path>/<name>_BusbarEnd_<k>, and
                // LinkSymbolsTogether looks up ends 1 and 2.
                int bend_cnt = 1;
                foreach (System.Xml.XmlNode xn2 in xnl2) {
                    // Create nodes
                    bool success;
                    int x2 = 0;
                    int y2 = 0;
                    if (xn2.Attributes["x"] != null) success = Int32.TryParse(xn2.Attributes["x"].Value.ToString(), out x2);
                    if (xn2.Attributes["y"] != null) success = Int32.TryParse(xn2.Attributes["y"].Value.ToString(), out y2);
                    // Positions are capped so the end symbol fits inside the display, e.g. width
                    // 240 and symbol size 16 turn x 250 into 224; values below 0 are left for
                    // AdjustDisplayNodePositions.
                    x2 = Math.Min(displayType.DisplayWidth - displayType.SymbolSize, x2);
                    y2 = Math.Min(displayType.DisplayHeight - displayType.SymbolSize, y2);

                    // Create new node
                    DisplayNodeType = LHMINodeType.BusbarNode;
                    DisplayType = cds.GetCDSTypeSystem(nso).LookupDNodeTypeDescriptor(DisplayNodeType);
                    newNode = container.CreateNode(DisplayType);
                    Path = PathName + "/" + name + "_BusbarEnd_" + bend_cnt.ToString();
                    newNode.Name = name + "_BusbarEnd_" + bend_cnt.ToString();
                    newNode.CustomerName = name;
                    newNode.SymbolSize = 0;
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
        /// Creates a MeasurementTextBox node for each esld:MeasurementTextBox with x and y in a
        /// bay's SLDBay private data. Each is connected to the signal named by its esld:Measurement
        /// child and gets its unit text and number format. Multiplier and unit codes are translated
        /// through enumerations in the application design file, with the fallbacks noted below. The
        /// caller's list is replaced by the new nodes.
        /// </summary>
        private void ReadMeasurands(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds, ref List<IDisplayNode> newMeasNodes, ref System.Xml.XmlDocument xdoc_scl, ref IFunctionBlock[] functionBlocks, ref IDisplayContainer container)
        {
            int measNodeNumber = 0;
            newMeasNodes = new List<IDisplayNode>();
            String xpath = "/local:SCL/local:Substation[@name]/local:VoltageLevel[@name]/local:Bay[@name]/local:Private[@type='DRAVEVIO SLD']/esld:SLDBay/esld:MeasurementTextBox[@x][@y]";
            System.Xml.XmlNodeList xnl = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
            System.Xml.XmlDocument xdoc2 = null;
            // Read Measured Values
            // Read AdditionalFiles document
            try
            {
                // Load failures are ignored; the translations below then run against the document
                // object that remains, and each of them is guarded.
                xdoc2 = new System.Xml.XmlDocument();
                xdoc2.Load(GetADFilePath(nso));
            }
            catch { }
            foreach (System.Xml.XmlNode xn in xnl) {
                IDisplayNodeType DisplayType = cds.GetCDSTypeSystem(nso).LookupDNodeTypeDescriptor(LHMINodeType.MeasurementTextBox);
                newMeasNodes.Add(container.CreateNode(DisplayType));

                bool success;
                int x = 0, y = 0;
                String DirStr = "";
                if (xn.Attributes["x"] != null) success = Int32.TryParse(xn.Attributes["x"].Value.ToString(), out x);
                if (xn.Attributes["y"] != null) success = Int32.TryParse(xn.Attributes["y"].Value.ToString(), out y);
                if (xn.Attributes["dir"] != null) DirStr = xn.Attributes["dir"].Value.ToString();
                // measNodeNumber equals the index of the node just added, since the list starts
                // empty here.
                newMeasNodes[measNodeNumber].XPos = x;
                newMeasNodes[measNodeNumber].YPos = y;
                newMeasNodes[measNodeNumber].SymbolOrientation = GetSymbolOrientation_from_61850(DirStr);
                newMeasNodes[measNodeNumber].SymbolSize = 0;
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
                if (xn2.Count > 0)
                {
                    // Signal name built from the measurement reference: ldInst, a dot,
                    // prefix+lnClass+lnInst, a dot, doName, a dot, daName. For example LD0, MMXU,
                    // 1, TotW and mag give LD0.MMXU1.TotW.mag. A missing attribute drops its text,
                    // and for ldInst, lnInst and doName the dot that follows it.
                    if (xn2[0].Attributes["ldInst"] != null) FcDa = xn2[0].Attributes["ldInst"].Value.ToString() + ".";
                    if (xn2[0].Attributes["prefix"] != null) FcDa = FcDa + xn2[0].Attributes["prefix"].Value.ToString();
                    if (xn2[0].Attributes["lnClass"] != null) FcDa = FcDa + xn2[0].Attributes["lnClass"].Value.ToString();
                    if (xn2[0].Attributes["lnInst"] != null) FcDa = FcDa + xn2[0].Attributes["lnInst"].Value.ToString() + ".";
                    if (xn2[0].Attributes["doName"] != null) FcDa = FcDa + xn2[0].Attributes["doName"].Value.ToString() + ".";
                    if (xn2[0].Attributes["daName"] != null) FcDa = FcDa + xn2[0].Attributes["daName"].Value.ToString();
                    // Read other info
                    if (xn2[0].Attributes["text"] != null) Text = xn2[0].Attributes["text"].Value.ToString();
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


                // Caption ids: unit 100+n, format 150+n, caption 200+n.
                newMeasNodes[measNodeNumber].UnitCaption.CaptionId = measNodeNumber + 100;
                // Unit text is the multiplier followed by the unit, e.g. k and W give kW.
                newMeasNodes[measNodeNumber].UnitCaption.Text = DisplayMultiplier + UnitPostFix;
                newMeasNodes[measNodeNumber].UnitCaption.FontId = IedGdeFontIndex;
                newMeasNodes[measNodeNumber].FormatCaption.XPos = x;
                newMeasNodes[measNodeNumber].FormatCaption.YPos = y;
                newMeasNodes[measNodeNumber].FormatCaption.CaptionId = measNodeNumber + 150;
                newMeasNodes[measNodeNumber].FormatCaption.FontId = IedGdeFontIndex;
                // C-style format, width 7 with the decimals attribute as precision, e.g. decimals
                // 2 gives %7.2f; without the attribute the precision is 0.
                newMeasNodes[measNodeNumber].FormatCaption.Text = "%7." + NumOfDec.ToString() + "f";
                newMeasNodes[measNodeNumber].Caption.CaptionId = measNodeNumber + 200;
                newMeasNodes[measNodeNumber].Caption.FontId = IedGdeFontIndex;
                newMeasNodes[measNodeNumber].Caption.Text = Text;
                newMeasNodes[measNodeNumber].ScaleFactor = 1;
                // Connecting posts an error message when no signal matches FcDa.
                if (functionBlocks != null) 
                    {
                    SetConnectableObject(functionBlocks, newMeasNodes[measNodeNumber], FcDa);
                    }
                measNodeNumber++;
                }
            xdoc2 = null;
            }

        /// <summary>
        /// Creates a TextBox node for each esld:Annotation directly under a bay. It copies the
        /// annotation's text, position and orientation (east when dir is absent) and uses the size
        /// attribute, default 12, as the node's SymbolSize. Caption ids are 250+n, format and unit
        /// ids 550+n. The caller's list is replaced by the new nodes.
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
                string DirStr = "east", Text = "", Family = "";
                int Size = 12;
                string Style = "", Color = "";
                if (xn.Attributes["text"] != null) Text = xn.Attributes["text"].Value;
                if (xn.Attributes["x"] != null) success = Int32.TryParse(xn.Attributes["x"].Value.ToString(), out x);
                if (xn.Attributes["y"] != null) success = Int32.TryParse(xn.Attributes["y"].Value.ToString(), out y);
                if (xn.Attributes["dir"] != null) DirStr = xn.Attributes["dir"].Value.ToString();
                if (xn.Attributes["family"] != null) Family = xn.Attributes["family"].Value;
                if (xn.Attributes["size"] != null) success = Int32.TryParse(xn.Attributes["size"].Value.ToString(), out Size);
                if (xn.Attributes["style"] != null) Style = xn.Attributes["style"].Value;
                if (xn.Attributes["color"] != null) Color = xn.Attributes["color"].Value;
                newAnnotations[AnnotationNumber].XPos = x;
                newAnnotations[AnnotationNumber].YPos = y;
                newAnnotations[AnnotationNumber].TabOrder = 1000000;
                newAnnotations[AnnotationNumber].SymbolOrientation = GetSymbolOrientation_from_61850(DirStr);
                newAnnotations[AnnotationNumber].SymbolSize = Size;
                newAnnotations[AnnotationNumber].Caption.CaptionId = AnnotationNumber + 250;
                newAnnotations[AnnotationNumber].Caption.FontId = IedGdeFontIndex;
                newAnnotations[AnnotationNumber].Caption.Text = Text;
                newAnnotations[AnnotationNumber].FormatCaption.CaptionId = AnnotationNumber + 550;
                newAnnotations[AnnotationNumber].UnitCaption.CaptionId = AnnotationNumber + 550;
                AnnotationNumber++;
                }
            }


        /// <summary>
        /// Finds the LNode elements that drive an equipment symbol and connects the display node to
        /// a matching output signal for each. A virtual equipment borrows LNodes instead. With a
        /// SlaveTruck master named, they come from that master. Otherwise they come from any
        /// equipment in the same bay whose SLD symbol is a truck.
        /// </summary>
        private void ConnectLNodes(ref IFunctionBlock[] functionBlocks, ref IDisplayNode newNode, ref System.Xml.XmlDocument xdoc_scl, System.Xml.XmlNode xnc, String xpath_instance, int nodeNumber) {
            if (functionBlocks == null)
                return;
            // This first query is replaced below whenever the element has a virtual attribute,
            // whatever its value.
            String xpath = xpath_instance + "/local:LNode | " + xpath_instance + "[@virtual='true']";
            System.Xml.XmlNodeList xLN = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
            // If this is virtual node (AddOnsLib), then check for SlaveTruck as it is linked to different LNode
            if (xnc.Attributes["virtual"] != null) {
                xpath = xpath_instance + "/local:Private[@type='DRAVEVIO SLD']/esld:SlaveTruck";
                xLN = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
                string master_node_name = "";
                if ((xLN.Count > 0) && (xLN[0].Attributes["master"] != null))
                    master_node_name = xLN[0].Attributes["master"].Value;
                if (master_node_name == "") {
                    // Basic truck that has LNode truck linked - see if there is DRAVEVIO SLD Truck
                    xpath = xpath_instance + "/local:LNode[attribute::* and ../local:Private[attribute::type='DRAVEVIO SLD']/esld:Symbol[attribute::Name='Truck']]";
                    try {
                        // Removes the first predicate after ConductingEquipment. For example
                        // ...ConductingEquipment[@name='Q1T']/local:LNode[...] becomes
                        // ...ConductingEquipment/local:LNode[...], so LNodes of any equipment in
                        // the bay with a Truck symbol match. String errors are swallowed, and the
                        // query is then used as built.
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
                        // Replaces the quoted equipment name with the master's, e.g. [@name='Q1T']
                        // with master Q1 becomes [@name='Q1'], so the master's LNodes are read.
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
                // Signal name: ldInst and a dot, then prefix, lnClass and lnInst, plus a data
                // suffix chosen by class; e.g. CTRL, CSWI and 1 give CTRL.CSWI1.Pos.stVal.
                if (xn.Attributes["ldInst"] != null) LN = xn.Attributes["ldInst"].Value.ToString() + ".";
                if (xn.Attributes["prefix"] != null) LN += xn.Attributes["prefix"].Value.ToString();
                if (xn.Attributes["lnClass"] != null)
                    {
                    Ld = xn.Attributes["lnClass"].Value.ToString();
                    LN += Ld;
                    }
                if (xn.Attributes["lnInst"] != null) LN += xn.Attributes["lnInst"].Value.ToString();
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
                // XCBR and CILO LNodes get their suffix but are not connected. Every other class,
                // including classes without a suffix, goes to SetConnectableObject, which posts an
                // error when nothing matches.
                if (Ld != "XCBR" && Ld != "CILO")
                    SetConnectableObject(functionBlocks, newNode, LN);
                }
            }

        /// <summary>
        /// Turns terminal references in the substation section into links between display nodes. It
        /// handles each equipment, transformer or connectivity node whose path key is in
        /// displayNodePathTable. Each child of such an element may link its node to the node named
        /// by the child's connectivityNode attribute, first routing through via points from
        /// esld:Via entries. A child holding Busbar data instead links the node to its first two
        /// busbar ends. Every link gets number 2.
        /// </summary>
        private void LinkSymbolsTogether(IPCMNavigatorStructureObject nso, IPCMConfigurationDataServer cds, ref Hashtable displayNodePathTable, ref System.Xml.XmlDocument xdoc_scl, String t_CommonPath, ref IDisplayContainer container) {
            String xpath = "/local:SCL/local:Substation/local:VoltageLevel/local:Bay/local:ConductingEquipment|" +
                "/local:SCL/local:Substation/local:VoltageLevel/local:Bay/local:PowerTransformer|" +
                "/local:SCL/local:Substation/local:VoltageLevel/local:Bay/local:ConnectivityNode";
            IDisplayNode DisplayNode1, DisplayNode2;

            System.Xml.XmlNodeList xnl = XMLHandler.GetXPathNodes(xdoc_scl, xpath);
            int linknumber = 2;
            foreach (System.Xml.XmlNode xnc in xnl) {
                String CNnodeName = "";
                String CNnodeType = "";
                String CNpathName = "";
                if (xnc.Attributes["name"] != null) CNnodeName = xnc.Attributes["name"].Value.ToString();
                if (xnc.Attributes["type"] != null) CNnodeType = xnc.Attributes["type"].Value.ToString();
                if (xnc.Attributes["pathName"] != null) CNpathName = xnc.Attributes["pathName"].Value.ToString();
                // The key is built the way the readers build it: common path plus name, or the
                // pathName attribute when one is given.
                string newNode1Path = t_CommonPath + "/" + CNnodeName;
                if (CNpathName != "") newNode1Path = CNpathName;
                // An Out element's key gets /x/y from each esld:Coord inside children that have a
                // type attribute, so it matches the key ReadConductingEquipments built from a
                // single coordinate.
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

                // Elements without a display node are skipped entirely.
                if (!displayNodePathTable.ContainsKey(newNode1Path)) { continue; }

                foreach (System.Xml.XmlNode xn in xnc.ChildNodes) {
                    System.Xml.XmlNode xnt = xn;
                    // In SCL, EquipmentContainer.PTR may not be connected even if some of its
                    // TransformerWindings have Terminal resources with connectivityNode set. For this case
                    // we must here dive one level deeper into the PTR's TransformerWindings to
                    // make sure we remember what that torn apart are linked to.
                    if (CNnodeType == "PTR" && xnt.Attributes["name"] != null) {
                        // Works on a standalone copy of the transformer so the query sees only its
                        // own windings; the winding's Terminal replaces the child only when
                        // exactly one exists.
                        System.Xml.XmlDocument xdocPtr = new System.Xml.XmlDocument();
                        xdocPtr.LoadXml(xnc.OuterXml);
                        String twNodeName = xnt.Attributes["name"].Value;
                        String xpath2 = "//local:PowerTransformer/local:TransformerWinding[@name='" + twNodeName + "']/local:Terminal";
                        System.Xml.XmlNodeList xntl = XMLHandler.GetXPathNodes(xdocPtr, xpath2);
                        if (xntl.Count == 1)
                            xnt = xntl[0].CloneNode(true);
                    }
                    // Each child starts from the element's own node; via creation below moves it
                    // along the chain.
                    DisplayNode1 = (IDisplayNode)displayNodePathTable[newNode1Path]; // Input / output symbol
                    // Check if there are ESLD vias in Terminal data and create new VIAs here
                    if ((xnc.OuterXml.Contains("esld:Via")) && (xnt.Attributes["connectivityNode"] != null)) {
                        // Create XML structure out of this ConnectivityNode item
                        System.Xml.XmlDocument xdocConNode = new System.Xml.XmlDocument();
                        // Via entries are read from a reparsed copy of this element, given an esld
                        // declaration on its root, and are taken from the Terminal with the same
                        // connectivityNode value.
                        xdocConNode.LoadXml(xnc.OuterXml);
                        System.Xml.XmlNode xnRootEsld = XMLHandler.GetXPathNodes(xdocConNode, "/*")[0];
                        System.Xml.XmlAttribute xa = xdocConNode.CreateAttribute("xmlns:esld");
                        xa.Value = ESLD_NAMESPACE;
                        xnRootEsld.Attributes.Append(xa);
                        string xpath2 = "//local:Terminal[@connectivityNode='" + xnt.Attributes["connectivityNode"].Value + "']/local:Private/esld:Line/esld:Via";
                        System.Xml.XmlNodeList xnl2 = XMLHandler.GetXPathNodes(xdocConNode, xpath2);
                        foreach (System.Xml.XmlNode xnVia in xnl2) { // Create each via point and change DisplayNode1 here
                            // Create new VIA display node
                            IDisplayNode newNodeVia = CreateViaPointDisplayNode(nso, cds, xnVia.Attributes["x"].Value, xnVia.Attributes["y"].Value, t_CommonPath, ref container, displayNodePathTable.Count);
                            // Link start offset: a non-Transparent source facing East or West
                            // starts 15 units to the right when the target lies further right. One
                            // facing North or South starts 15 units lower when the target lies
                            // further down. Transparent nodes, such as vias, link from their own
                            // point.
                            int ConX = 0; int ConY = 0;
                            if (DisplayNode1.GetTypeDescriptor().Type != LHMINodeType.Transparent) {
                                if (((DisplayNode1.SymbolOrientation == LHMISymbolOrientation.East) || (DisplayNode1.SymbolOrientation == LHMISymbolOrientation.West)) &&
                                    DisplayNode1.XPos < newNodeVia.XPos) ConX = 15;
                                if (((DisplayNode1.SymbolOrientation == LHMISymbolOrientation.North) || (DisplayNode1.SymbolOrientation == LHMISymbolOrientation.South)) &&
                                    DisplayNode1.YPos < newNodeVia.YPos) ConY = 15;
                                }
                            // Create connection between DisplayNode1 and newNodeVia
                            DisplayNode1.CreateLink(newNodeVia, DisplayNode1.XPos + ConX, DisplayNode1.YPos + ConY, newNodeVia.XPos, newNodeVia.YPos, linknumber);
                            // Vias are keyed by the name ViaPoint_<table count>; the count grows
                            // with each add and every path key contains a slash, so each via name
                            // is a new key.
                            displayNodePathTable.Add(newNodeVia.Name, newNodeVia); // Add it to list if it appears in other SLD
                            // Chaining: the next via or the final target links from this via, e.g.
                            // equipment to via A, A to via B, B to the connectivity node.
                            DisplayNode1 = newNodeVia;
                            }
                        }
                    // connectivityNode holds the target's full path key; an unknown key skips this
                    // child without a link.
                    if (xnt.Attributes["connectivityNode"] != null) {
                        // Xml has only one connection
                        String newNode2Path = xnt.Attributes["connectivityNode"].Value;
                        if (!displayNodePathTable.ContainsKey(newNode2Path)) { continue; }
                        DisplayNode2 = (IDisplayNode)displayNodePathTable[newNode2Path]; // Connecting to this symbol
                        // The same 15-unit offset rule as for vias, applied to the current source,
                        // which is the last via when vias were created. A Busbar source then skips
                        // the link when the target lies within 8 units on both axes and on its
                        // allowed side: for North not above, for South not below, for East not to
                        // the right, for West not to the left. Any other source always links.
                        int ConX = 0; int ConY = 0;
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
                            // For a child without connectivityNode, a Busbar element inside it
                            // links the node to ends 1 and 2 keyed <key>_BusbarEnd_1 and _2,
                            // without offsets. The Hashtable indexer yields null for a missing
                            // key, which skips that link.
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
        /// Creates a Transparent, captionless node at the parsed via position (0 for unparsable
        /// text), named ViaPoint_&lt;nodeNumber&gt;, with its Description set to the common path
        /// plus that name. Caption id is 350+n and format and unit ids are 650+n.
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
            Int32.TryParse(xpos, out x);
            Int32.TryParse(ypos, out y);
            VPnewNode.XPos = x;
            VPnewNode.YPos = y;
            VPnewNode.Caption.Text = "";
            VPnewNode.Caption.CaptionId = 350 + nodeNumber;
            VPnewNode.Caption.FontId = IedGdeFontIndex;
            VPnewNode.FormatCaption.CaptionId = 650 + nodeNumber;
            VPnewNode.UnitCaption.CaptionId = 650 + nodeNumber;
            VPnewNode.SymbolSize = 0;
            VPnewNode.Name = CustomerName;
            VPnewNode.Description = commonPath + "/" + CustomerName;
            VPnewNode.CustomerName = CustomerName;
            VPnewNode.Comment = "";
            return VPnewNode;
            }

        /// <summary>
        /// Joins the names of the first Substation, its first VoltageLevel and that level's first
        /// Bay with slashes, e.g. S1/V1/B1; each part without a name is left out, so a file naming
        /// only a substation gives S1.
        /// </summary>
        private String ReadCommonSldPath(ref System.Xml.XmlDocument xdoc_scl) {
            String returnPath = "";
            String subsPath = "";
            String voltPath = "";
            String bayPath = "";
            System.Xml.XmlNodeList xnl = XMLHandler.GetXPathNodes(xdoc_scl, "/SCL/Substation");
            if ((xnl.Count > 0) && (xnl[0].Attributes["name"] != null)) subsPath = xnl[0].Attributes["name"].Value;
            xnl = XMLHandler.GetXPathNodes(xdoc_scl, "/SCL/Substation[@name='" + subsPath + "']/VoltageLevel");
            if ((xnl.Count > 0) && (xnl[0].Attributes["name"] != null)) voltPath = xnl[0].Attributes["name"].Value;
            xnl = XMLHandler.GetXPathNodes(xdoc_scl, "/SCL/Substation[@name='" + subsPath + "']/VoltageLevel[@name='" + voltPath + "']/Bay");
            if ((xnl.Count > 0) && (xnl[0].Attributes["name"] != null)) bayPath = xnl[0].Attributes["name"].Value;
            if (subsPath != "") returnPath = subsPath;
            if (voltPath != "") returnPath = returnPath + "/" + voltPath;
            if (bayPath != "") returnPath = returnPath + "/" + bayPath;
            return returnPath;
            }


        /// <summary>
        /// Splits the common path back into its three names; absent parts come back as empty
        /// strings.
        /// </summary>
        private void ReadCommonSldPath(ref System.Xml.XmlDocument xdoc_scl, out string t_Substation, out string t_VoltageLevel, out string t_Bay) {
            String t_ReturnedPath = ReadCommonSldPath(ref xdoc_scl);
            String[] pathTokens = t_ReturnedPath.Split('/');
            t_Bay = t_VoltageLevel = t_Substation = "";
            if (pathTokens.Length > 0) t_Substation = pathTokens[0];
            if (pathTokens.Length > 1) t_VoltageLevel = pathTokens[1];
            if (pathTokens.Length > 2) t_Bay = pathTokens[2];
            }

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

      if (substationName != "") xpath = substationName;
      if (voltageLevelName != "") xpath = xpath + "/" + voltageLevelName;
      if (bayName != "") xpath = xpath + "/" + bayName;

      return xpath;
    }


    /// <summary>
    /// Clears the display before a rebuild by removing each page the display lists.
    /// </summary>
    private void RemoveAllPages(IDisplay currentDisplay)
    {
      foreach (IDisplayPage page in currentDisplay.Pages)
      {
        currentDisplay.RemovePage(page);
      }
    }


    /// <summary>
    /// Maps the three-letter SCL equipment type to an LHMI node type. The comparison is
    /// case-sensitive, and any other code, including an empty one, returns the value -1 cast to the
    /// enum.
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
          return (LHMINodeType)(-1);
      }
    }


    /// <summary>
    /// Accepts lower-case direction words only; anything else, including an empty string or a
    /// capitalised word, gives North.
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


    /// <summary>
    /// Uses the same words as the orientation mapping, but falls back to East, so a missing
    /// namePlacement puts the label to the right.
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


    /// <summary>
    /// Chooses the caption font. The language code comes from the device parameter
    /// LD0.IHMI1.Lang.setVal, or is 1 when it cannot be read. DisplayTypesHash.xml in the ACT
    /// folder maps languages to font ids for the Large display type. The result starts at 1002, is
    /// replaced by the file's DefaultFontID, and then by the FontID of the first font type that
    /// lists the language.
    /// </summary>
    private int GetFontId(IPCMNavigatorStructureObject nso)
    {
      int fontId = 1002;  // Use English as default language
      string languageId = "1";
      CommunicationHelper communicationHelper = new CommunicationHelper(nso);
      // The offline state is reported as information only.
      if (communicationHelper.IsDeviceOnline(nso) == false)
      {
        new PCMToolMessage(localizationResourceManager.GetString("notConnected"), Category.Information);
        communicationHelper = null;
      }
      List<PCMParameterDescription> pcmParameterDescriptions = new List<PCMParameterDescription>();
      List<string> readSignalname = new List<string>();
      readSignalname.Add("LD0.IHMI1.Lang.setVal");

      // Any failure while reading the parameter only posts an information message and keeps
      // language 1.
      try
      {
        communicationHelper.BeginSession(nso);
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
      // ACT is looked up in the folder of the assembly that defines the object type's runtime
      // class, or in that folder's grandparent when its parent is named PCMFrame, in any letter
      // case.
      String pluginPath = System.IO.Path.GetDirectoryName(Assembly.GetAssembly(nso.PCMObjectType.GetType()).Location);
      if (string.Compare(Directory.GetParent(pluginPath).Name, "PCMFrame", StringComparison.InvariantCultureIgnoreCase) == 0)
        pluginPath = Directory.GetParent(pluginPath).Parent.FullName;
      try
      {
        XmlDocument xdoc = new XmlDocument();
        xdoc.Load(System.IO.Path.Combine(System.IO.Path.Combine(pluginPath, "ACT"), "DisplayTypesHash.xml"));
        XmlNodeList listDisplayTypes = XMLHandler.GetXPathNodes(xdoc, "/DisplayTypes/DisplayType[@Name='Large']/DisplayFontTypes");
        // Only a single matching DisplayFontTypes element is used; zero or several keep 1002.
        if (listDisplayTypes.Count == 1)
        {
          if (listDisplayTypes[0].Attributes["DefaultFontID"] != null)
          {
            // An unparsable DefaultFontID sets 0, since TryParse writes its out value even on
            // failure.
            int.TryParse(listDisplayTypes[0].Attributes["DefaultFontID"].Value, out fontId);
          }
          foreach (XmlNode fontType in listDisplayTypes[0].ChildNodes)
          {
            if (fontType.Attributes["FontID"] != null)
            {
              bool breakOut = false;
              string currentFontId = fontType.Attributes["FontID"].Value;
              // Example: language 2 and a font type with FontID 1005 that contains an entry with
              // Id 2 give 1005, and the search stops at that first match. A language entry without
              // Id throws and ends the search with the font id found so far.
              foreach (XmlNode language in fontType.ChildNodes)
              {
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
        // Unprefixed elements get local:, while prefixed ones such as esld:SLDBay keep their own
        // qualified name.
        string nsPrefix = "local:";
        if (xn_w.Prefix != "") nsPrefix = xn_w.Prefix + ":";
        if (xn_w.Name.Contains(":")) nsPrefix = "";
        xn_path += "/" + nsPrefix + xn_w.Name;
        string attribute = nsPrefix + xn_w.Name;
        string[] attributes = new string[] { "" };
        string[] strings = new string[0];
        // Finds the first remaining step of xPath with the same element name; the lambda leaves
        // that step's split parts in strings.
        int i = xPathParts.FindIndex((string s) =>
        {
          strings = s.Split(new char[] { '[' });
          return strings[0] == attribute;
        });
        if (i >= 0)
        {
          int n = strings.GetLength(0) - 1;
          if (n > 0)
          {
            int t = 0;
            attributes = new string[n];
            for (int a = 0; a < n; a++)
            {
              int start = 1;
              int stop = 2;
              // Each predicate is cut to its inner text: @name] becomes name by dropping the @ and
              // the ], and one more character is dropped when the step ends a union with |. A
              // predicate containing a parenthesis keeps its leading text and only loses the
              // closing ].
              if (strings[a + 1].Contains("(")) { start = 0; stop = 1; }
              if (strings[a + 1].Contains("|")) stop++;
              attributes[t++] = strings[a + 1].Substring(start, strings[a + 1].Length - stop);
            }
          }
          // The used step is removed, so a later element of the same name matches the next step
          // that names it.
          xPathParts.RemoveAt(i);
        }
        foreach (XmlAttribute xa_w in xn_w.Attributes)
        {
          foreach (string a in attributes)
          {
            if (a.Contains("("))
            {
              strings = a.Split(new char[] { '@', ',' });
              // A function predicate is copied unchanged when the attribute named after its @ is
              // one of the element's attributes.
              if (strings.GetLength(0) > 1 && strings[1] == xa_w.Name) xn_path = xn_path + "[" + a + "]";
            }
            else
            {
              strings = a.Split(new char[] { '=' });
              if (strings[0] == xa_w.Name)
              {
                // A bare name gets the element's value, e.g. name gives [@name='Q0']; a predicate
                // containing = is copied unchanged, e.g. [@type='...']. Predicates follow the
                // element's attribute order.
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
    /// Connects displayNode to the first output signal, searching the blocks in order, that meets
    /// three conditions: it is flagged for display nodes, its type's internal name equals
    /// signalName exactly, and its type id is in ConnectableDisplayNodeSignalIds. That list must
    /// already be loaded. When no signal qualifies, it posts an error and returns false.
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
    /// Makes the SCL root declare the expected default and esld namespaces, adding missing
    /// declarations or rewriting differing ones by text replacement, and strips one further esld
    /// declaration string from the text. When declarations were only added in the DOM, the document
    /// is serialised and reparsed, because existing nodes keep the namespace they were parsed with.
    /// </summary>
    private XmlDocument Xml_AddNamespaces(ref XmlDocument xdoc)
    {
      // The root must be an SCL element reachable by /SCL; the first match is used.
      XmlNode xm_scl = XMLHandler.GetXPathNodes(xdoc, "/SCL")[0];
      XmlAttribute xa_new = null;
      bool changed = false;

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
          // Text replacement swaps every occurrence of the old namespace string in the document;
          // the root is then looked up again in the new document.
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
      // Replacing the whole declaration text with nothing removes it wherever it appears.
      xdoc = Xml_ChangeDocumentNamespace(xdoc, bad_esldNamespace, "");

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
    /// Replaces every occurrence of from_ns in the serialised document, not only in declarations,
    /// and parses the result. If the new text does not parse, an information message is posted and
    /// the unchanged document is returned.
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

        /// <summary>
        /// The display file takes no negative positions: all nodes of the container are moved
        /// right and down until the smallest x and y are 0.
        /// </summary>
        private void AdjustDisplayNodePositions(ref IDisplayContainer container)
        {
            IDisplayNode[] nodes = container.Nodes;
            if (nodes == null || nodes.Length == 0)
                return;
            // The shift is the magnitude of the most negative x among node and caption positions,
            // or 0 when none is negative. For example, a node at -12 and a caption at -20 give dx
            // 20. Format and unit caption positions do not enter the minimum.
            int dx = Math.Max(0, -nodes.Min(n => Math.Min(n.XPos, n.Caption.XPos)));
            int dy = Math.Max(0, -nodes.Min(n => Math.Min(n.YPos, n.Caption.YPos)));
            if (dx == 0 && dy == 0)
                return;
            foreach (IDisplayNode node in nodes)
            {
                node.XPos += dx;
                node.YPos += dy;
                // Distinct keeps a caption object that sits in more than one of the three slots
                // from being moved twice.
                foreach (IDisplayCaption caption in new[] { node.Caption, node.FormatCaption, node.UnitCaption }.Distinct())
                {
                    caption.XPos += dx;
                    caption.YPos += dy;
                }
            }
        }

        /// <summary>
        /// Position of a symbol's caption: above (North), below (South), right (East/Right) or left
        /// (West/Left) of the symbol, centred on the other axis, for a text of the given characters.
        /// </summary>
        private void GetLabelPositionXY(LHMILabelPosition labelPosition, Point symbolPosition, Size characterSize, int symbolSize, string text, out int x, out int y)
        {
            // Example: a symbol at (100,40) with size 16, characters 6 by 8 and text Q1 gives a
            // text width of 12 and a centred start of (102,44). East gives x 116, West x 88, North
            // y 32 and South y 56, and any other position keeps the centred point.
            int textWidth = (text ?? "").Length * characterSize.Width;
            x = symbolPosition.X + (symbolSize - textWidth) / 2;
            y = symbolPosition.Y + (symbolSize - characterSize.Height) / 2;
            switch (labelPosition)
            {
                case LHMILabelPosition.North:
                    y = symbolPosition.Y - characterSize.Height;
                    break;
                case LHMILabelPosition.South:
                    y = symbolPosition.Y + symbolSize;
                    break;
                case LHMILabelPosition.East:
                case LHMILabelPosition.Right:
                    x = symbolPosition.X + symbolSize;
                    break;
                case LHMILabelPosition.West:
                case LHMILabelPosition.Left:
                    x = symbolPosition.X - textWidth;
                    break;
            }
        }
    }
}
