/*
 * Rebuilds an IED's graphical logic layout from an XML layout file. Its worksheets, pages,
 * function blocks, glue logic, hardware channels, texts, composite blocks and connections are
 * replayed into a graphical configuration editor; a separate entry point re-points placed hardware
 * channels to new channels. Each public entry point first calls InitializeReader, which obtains
 * the editor and builds lookup dictionaries from the configuration data server; layout elements
 * are placed only when they match an entry there. ReadHWChannels fills symbolIdList,
 * ReadConnectionsInfo reads it and RemoveUnConnectedChannels prunes it, so this order must be
 * kept. Both entry points end with StoreGraphicalConfiguration.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
    using DRAVEVIO.PCM.Tools.ACTInterfaces;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml;
    using System.Resources;
    using System.Reflection;
    using System.Linq;

    /// <summary>
    /// Reads the ACT Layout file.
    /// </summary>
    public class ACTLayoutReader : IDisposable
    {
        /// <summary>
        /// Signifies whether the 670/650 supports CFB's and their types or if it does support but no CFB's and CFB Types are present in the ACT file.
        /// </summary>
        private readonly bool isCFBSupported;
        /// <summary>
        /// ACT Configuration Editor object.
        /// </summary>
        IACTGraphicalConfigurationEditor configEditor = null;
        /// <summary>
        /// Structure Object for the IED.
        /// </summary>
        readonly IPCMNavigatorStructureObject nso = null;
        /// <summary>
        /// XMLDocument for the layout xml.
        /// </summary>
        readonly XmlDocument layoutDoc = null;
        /// <summary>
        /// CDS Functions dictionary.
        /// </summary>
        Dictionary<string, IFunctionBlock> cdsFunctions = null;
        /// <summary>
        /// CDS HW Channels dictionary.
        /// </summary>
        Dictionary<Guid, IChannel> cdsHWChannels = null;
        /// <summary>
        /// CDS Connections dictionary.
        /// </summary>
        Dictionary<string, List<string>> cdsConnections = null;
        /// <summary>
        /// CDS Source Signals dictionary.
        /// </summary>
        Dictionary<string, IConnectableObject> cdsSourceSignals = null;
        /// <summary>
        /// CDS Target signals dictionary.
        /// </summary>
        Dictionary<string, IConnectableObject> cdsTargetSignals = null;
        /// <summary>
        /// Symbol ID list.
        /// </summary>
        readonly Dictionary<int, Guid> symbolIdList = null;

        /// <summary>
        /// Added symbol ID list.
        /// </summary>
        readonly List<int> addedSymbolIds = new List<int>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ACTLayoutReader"/> class. 
        /// </summary>
        /// <param name="iedNso">Structure object of the IED</param>
        public ACTLayoutReader(IPCMNavigatorStructureObject iedNso)
        {
            // The IED structure object is kept for the instance's lifetime; InitializeReader
            // reaches the layout tool and the configuration data server through its Kernel, so a
            // null value fails there rather than here.
            this.nso = iedNso;
            // One XmlDocument is reused; each ReadACTLayout call reloads it with Load, which
            // replaces whatever content it held before.
            this.layoutDoc = new XmlDocument();
            // Maps each SymId read from a HWChannels element to the SymbolId the editor gave the
            // channel it created. Neither this map nor addedSymbolIds is cleared by
            // InitializeReader, so entries survive across calls on one instance.
            this.symbolIdList = new Dictionary<int, Guid>();
            // Computed once here into a readonly field, so this instance keeps the answer it got
            // at construction. It gates ReadCFBTypeInfo, ReadCFBInfo and the font-aware text path.
            this.isCFBSupported = ConPackUtilitiesRIO.IsCFBSupported(iedNso);
        }

        /// <summary>
        /// Reallocate HW channels.
        /// </summary>
        /// <param name="oldNewChannelMappings">Old and new mappings</param>
        public void ReallocateHWChannels(Dictionary<Guid, Dictionary<int, Dictionary<Guid, IChannel>>> oldNewChannelMappings)
        {
            // Rebuilds the editor and the CDS dictionaries, though only configEditor is used
            // below. No try/catch wraps this method, so a failure here or in ReAllocateChannel
            // reaches the caller and StoreGraphicalConfiguration is skipped.
            this.InitializeReader();

            // The mapping nests three levels: hardware structure object Guid, then the integer
            // symbol id of a placed channel, then old channel Guid to its replacement IChannel.
            foreach (KeyValuePair<Guid, Dictionary<int, Dictionary<Guid, IChannel>>> structureMappings in oldNewChannelMappings)
            {
                Guid structureHardwareObject = structureMappings.Key;
                foreach (KeyValuePair<int, Dictionary<Guid, IChannel>> channelMappings in structureMappings.Value)
                {
                    // The editor addresses placed channels by string symbol id; the invariant
                    // culture keeps, for example, 12 as "12" whatever the thread culture is.
                    string symbolId = channelMappings.Key.ToString(CultureInfo.InvariantCulture);
                    foreach (KeyValuePair<Guid, IChannel> channel in channelMappings.Value)
                    {
                        // ReAllocateChannel needs IACTGraphicalConfigurationEditor_v4. The cast
                        // below throws InvalidCastException if the editor lacks it, or the call
                        // throws NullReferenceException if no editor was obtained.
                        Guid oldChannel = channel.Key;
                        // A null replacement is skipped, so no ReAllocateChannel call is made for
                        // that old channel.
                        if (channel.Value == null)
                        {
                            continue;
                        }

                        ((IACTGraphicalConfigurationEditor_v4)this.configEditor).ReAllocateChannel(symbolId, structureHardwareObject, oldChannel, channel.Value);
                    }
                }
            }

            // Persists all reallocations at once, after every loop has finished.
            this.configEditor.StoreGraphicalConfiguration();
        }

        /// <summary>
        /// Reads the ACT layout xml.
        /// </summary>
        /// <param name="filePath">Path of the layout .ACT file</param>
        /// <returns>True if reading is successful else false</returns>
        public bool ReadACTLayout(string filePath)
        {
            try
            {
                // Initialization runs before the file check, so the editor and CDS dictionaries
                // are rebuilt even when the file is missing; an exception here lands in the catch
                // below and returns false.
                this.InitializeReader();
                if (File.Exists(filePath))
                {
                    this.layoutDoc.Load(filePath);
                }
                else
                {
                    // A missing file issues an error message and returns false before any
                    // worksheet is deleted or any editor change is made.
                    new PCMToolMessage(Dyn_ConPackUtilities.LayoutFileNotFound, DRAVEVIO.PCM.Utility.Logging.Category.ErrorMessage);
                    return false;
                }

                // Order matters: pages create the hardware channels that fill symbolIdList.
                // ReadConnectionsInfo then resolves SymId references against that map and records
                // which were used, and RemoveUnConnectedChannels deletes the rest.
                this.ReadWorkSheetsInfo();
                // Composite block types go to the editor only when the IED supports them, after
                // the pages holding CompositeFunctionBlocks were already processed above.
                if (isCFBSupported)
                    this.ReadCFBTypeInfo();
                this.ReadConnectionsInfo();
                this.RemoveUnConnectedChannels();

                // Reached only when every step succeeded. An exception from any step skips the
                // store, although editor calls made before it, such as worksheet deletions, were
                // already issued.
                this.configEditor.StoreGraphicalConfiguration();
                new PCMToolMessage("Imported sucessfully", DRAVEVIO.PCM.Utility.Logging.Category.Information);
                return true;
            }
            catch (Exception e)
            {
                // Any exception from the steps above ends here, including the ones they rethrow
                // after issuing their own messages. An error message is issued, the full exception
                // text follows as an information message, and false is returned.
                new PCMToolMessage(Dyn_ConPackUtilities.ACTFileReadError, DRAVEVIO.PCM.Utility.Logging.Category.ErrorMessage);
                new PCMToolMessage(e.ToString(),DRAVEVIO.PCM.Utility.Logging.Category.Information);
            }

            return false;
        }

        /// <summary>
        /// Remove not connected channels.
        /// </summary>
        private void RemoveUnConnectedChannels()
        {
            // Errors are reported but not rethrown, so a failure while deleting still lets
            // ReadACTLayout store the configuration and return true; deletion stops at the first
            // channel that fails.
            try
            {
                foreach (var symbolIdKeyValue in this.symbolIdList)
                {
                    // A channel placed with a SymId but never used as either end of a created
                    // connection is deleted through its editor SymbolId. Example: symbolIdList
                    // keys {5, 7, 9} and connections that used 5 and 7 delete only the channel
                    // mapped from 9. Channels placed without a SymId are never in the map and are
                    // never deleted here.
                    if (!this.addedSymbolIds.Contains(symbolIdKeyValue.Key))
                    {
                        this.configEditor.DeleteHardwareChannel(symbolIdKeyValue.Value);
                    }
                }
            }
            catch
            {
                new PCMToolMessage(Dyn_ConPackUtilities.RemoveNotConnectedChannelsError, DRAVEVIO.PCM.Utility.Logging.Category.ErrorMessage);
            }
        }

        /// <summary>
        /// Reads Connections Info.
        /// </summary>
        private void ReadConnectionsInfo()
        {
            try
            {
                XmlNode connections;
                // Only the first Operations element in the document is read. With none, no
                // connections are created and this call marks no SymId as used.
                if (this.layoutDoc.GetElementsByTagName("Operations").Count > 0)
                {
                    connections = this.layoutDoc.GetElementsByTagName("Operations")[0];
                }
                else
                {
                    return;
                }

                string source, target, variableName;
                string[] symbolIds;
                Guid sourceChannelId, targetChannelId;
                // Each child is expected to carry a variableName attribute. A missing one gives a
                // NullReferenceException that the per-connection catch reports and rethrows, which
                // aborts all remaining connections.
                foreach (XmlNode connection in connections)
                {
                    try
                    {
                        // Per-connection values are reset, so a connection without SymId uses
                        // Guid.Empty for both channel ids and marks nothing as used.
                        symbolIds = null;
                        sourceChannelId = new Guid();
                        targetChannelId = new Guid();
                        variableName = connection.Attributes["variableName"].Value;
                        if(connection.Attributes["SymId"] != null)
                        { 
                            // SymId holds source and target symbol ids separated by a dot.
                            // Example: "5.7" splits to ["5","7"], while ".7" leaves the source
                            // part empty so sourceChannelId stays Guid.Empty. A value without a
                            // dot has no second element and throws IndexOutOfRangeException on the
                            // target check; a non-numeric part throws FormatException.
                            symbolIds = connection.Attributes["SymId"].Value.Split(".".ToCharArray());
                            // A symbol id that ReadHWChannels never recorded leaves the matching
                            // channel id as Guid.Empty instead of failing.
                            if (!symbolIds[0].Equals(string.Empty) && this.symbolIdList.ContainsKey(int.Parse(symbolIds[0])))
                            {
                                sourceChannelId = this.symbolIdList[int.Parse(symbolIds[0])];
                            }

                            if (!symbolIds[1].Equals(string.Empty) && this.symbolIdList.ContainsKey(int.Parse(symbolIds[1])))
                            {
                                targetChannelId = this.symbolIdList[int.Parse(symbolIds[1])];
                            }
                        }

                        // An empty variableName skips the connection entirely, including the
                        // marking of its symbol ids.
                        if (!variableName.Equals(string.Empty))
                        {
                            source = connection.Attributes["s"].Value;
                            // The pair is created only if the configuration data server already
                            // has this source connected to this target. Layout connections that do
                            // not exist there are ignored without a message.
                            if (this.cdsConnections.ContainsKey(source))
                            {
                                target = connection.Attributes["t"].Value;
                                if (this.cdsConnections[source].Contains(target))
                                {
                                    // These dictionary lookups cannot miss. GetCDSConnections adds
                                    // every source key to cdsSourceSignals before it appears in
                                    // cdsConnections, and adds every listed target to
                                    // cdsTargetSignals.
                                    this.configEditor.CreateConnection(this.cdsSourceSignals[source], sourceChannelId, this.cdsTargetSignals[target], targetChannelId, variableName);
                                    // Symbol ids are marked used only after CreateConnection
                                    // returns, so a channel whose connections were all skipped is
                                    // deleted later by RemoveUnConnectedChannels.
                                    if (symbolIds != null)
                                    {
                                        if (!symbolIds[0].Equals(string.Empty) && this.symbolIdList.ContainsKey(int.Parse(symbolIds[0])))
                                        {
                                            this.addedSymbolIds.Add(int.Parse(symbolIds[0]));
                                        }

                                        if (!symbolIds[1].Equals(string.Empty) && this.symbolIdList.ContainsKey(int.Parse(symbolIds[1])))
                                        {
                                            this.addedSymbolIds.Add(int.Parse(symbolIds[1]));
                                        }
                                    }

                                    // The information message joins source, target, variable name
                                    // and both channel Guids with no separators between them.
                                    new PCMToolMessage(source + target + variableName + sourceChannelId.ToString() + targetChannelId.ToString(), DRAVEVIO.PCM.Utility.Logging.Category.Information);
                                }
                            }
                        }
                    }
                    catch
                    {
                        // The failing connection's XML is reported, then the exception goes to the
                        // outer catch, which reports again and rethrows to ReadACTLayout.
                        new PCMToolMessage(string.Format("Error occured while reading the connection {0} from the layout", connection.OuterXml), DRAVEVIO.PCM.Utility.Logging.Category.Information);
                        throw;
                    }
                }
            }
            catch
            {
                new PCMToolMessage("Error occured while reading the connections from the layout", DRAVEVIO.PCM.Utility.Logging.Category.Information);
                throw;
            }
        }

        /// <summary>
        /// Reads Worksheets info.
        /// </summary>
        private void ReadWorkSheetsInfo()
        {
            try
            {
                // GetElementsByTagName searches the whole document, so WorkSheet elements at any
                // depth are read, in document order.
                XmlNodeList wsnodes = this.layoutDoc.GetElementsByTagName("WorkSheet");
                // Every worksheet already in the editor is deleted before the layout's worksheets
                // are rebuilt, so the import replaces rather than merges. A null list means there
                // is nothing to delete.
                List<IACTGWorkSheet> existingWorkSheets = this.configEditor.GetWorksheets();
                if (existingWorkSheets != null)
                {
                    foreach (IACTGWorkSheet ws in existingWorkSheets)
                    {
                        this.configEditor.DeleteWorksheet(ws.Name);
                    }
                }

                foreach (XmlNode ws in wsnodes)
                {
                    this.ReadPagesInfo(ws);
                }
            }
            catch
            {
                new PCMToolMessage("Error occured while reading the Worksheets info", DRAVEVIO.PCM.Utility.Logging.Category.Information);
                throw;
            }
        }

        /// <summary>
        /// Reads Pages Info.
        /// </summary>
        /// <param name="workSheet">Present work sheet xml node.</param>
        private void ReadPagesInfo(XmlNode workSheet)
        {
            // Initialized before the try so the catch can name the worksheet; it stays empty if
            // the name attribute itself is missing.
            string workSheetName = string.Empty;
            try
            {
                workSheetName = workSheet.Attributes["name"].Value;
                foreach (XmlNode page in workSheet.ChildNodes)
                {
                    // Only direct children named Page are processed; other children of the
                    // worksheet are ignored.
                    if (page.Name.Equals("Page"))
                    {
                        // The index attribute becomes the page number passed to every element
                        // placed on this page. A non-numeric index throws FormatException, which
                        // aborts the whole import.
                        int pageNumber = int.Parse(page.Attributes["index"].Value);
                        // Createpage receives only the worksheet name, so one page is added per
                        // Page element, in document order, before its content is placed. Pages
                        // without content are still created.
                        this.configEditor.Createpage(workSheetName);
                        foreach (XmlNode pageinfo in page.ChildNodes)
                        {
                            // Child element names not listed here are ignored. Function blocks are
                            // placed by page number only, while the other kinds also receive the
                            // worksheet name.
                            switch (pageinfo.Name)
                            {
                                case "Logic":
                                    this.ReadFunctionBlocks(pageinfo, pageNumber);
                                    break;
                                case "CompositeFunctionBlocks":
                                    // Composite blocks on a page are skipped when the IED does not
                                    // support them.
                                    if (isCFBSupported)
                                        this.ReadCFBInfo(pageinfo, pageNumber, workSheetName);
                                    break;
                                case "GlueLogics":
                                    this.ReadGlueLogics(pageinfo, pageNumber, workSheetName);
                                    break;
                                case "HWChannels":
                                    this.ReadHWChannels(pageinfo, pageNumber, workSheetName);
                                    break;
                                case "UserNotes":
                                    this.ReadTextNodes(pageinfo, pageNumber, workSheetName);
                                    break;
                            }
                        }
                    }
                }
            }
            catch
            {
                new PCMToolMessage(string.Format("Error occured while reading the page information in Worksheet {0}", workSheetName), DRAVEVIO.PCM.Utility.Logging.Category.Information);
                throw;
            }
        }

        /// <summary>
        /// Function block list.
        /// </summary>
        /// <param name="functionBlocksList">List of function blocks.</param>
        /// <param name="pageNumber">Present page number.</param>
        private void ReadFunctionBlocks(XmlNode functionBlocksList, int pageNumber)
        {
            try
            {
                string fbName, instNo;
                double x, y;
                IFunctionBlock function;
                foreach (XmlNode functionBlock in functionBlocksList.ChildNodes)
                {
                    function = null;
                    // Both the name and instNum attributes are required; a missing one throws
                    // NullReferenceException.
                    fbName = functionBlock.Attributes["name"].Value;
                    instNo = functionBlock.Attributes["instNum"].Value;
                    // Lookup tries the plain name first. It falls back to name + "." + instNum
                    // when that match is missing or has a different instance number. Example: name
                    // "FB" with instNum "2" is not a key, so "FB.2" is tried; name "FB.2" with
                    // instNum "2" matches directly if that function's InstanceNumber is 2.
                    if (this.cdsFunctions.ContainsKey(fbName))
                    {
                        function = this.cdsFunctions[fbName];
                    }

                    if (function == null || !function.InstanceNumber.ToString(CultureInfo.InvariantCulture).Equals(instNo, StringComparison.InvariantCulture))
                    {
                        if (this.cdsFunctions.ContainsKey(fbName + "." + instNo))
                        {
                            function = this.cdsFunctions[fbName + "." + instNo];
                        }
                    }

                    // A block with no matching CDS function is skipped without a message.
                    if (function != null)
                    {
                        // Coordinates parse with the invariant culture and allow signs, decimal
                        // points, thousands separators, exponents and surrounding spaces. Example:
                        // " 1,234.5 " gives 1234.5 and "-2e1" gives -20. A failure reports a
                        // message and skips only this block.
                        if (double.TryParse(
                            functionBlock.Attributes["x"].Value,
                            NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
                            CultureInfo.InvariantCulture,
                            out x)
                            &&
                            double.TryParse(
                            functionBlock.Attributes["y"].Value,
                            NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
                            CultureInfo.InvariantCulture,
                            out y))
                        {
                            this.configEditor.CreateFunctionBlock(function, x, y, pageNumber);
                        }
                        else
                        {
                            new PCMToolMessage(string.Format(Dyn_ConPackUtilities.CoordinatesParsingFail, fbName), DRAVEVIO.PCM.Utility.Logging.Category.ErrorMessage);
                        }
                    }
                }
            }
            catch
            {
                new PCMToolMessage(string.Format("Error occured while reading the Functions info from Page {0}", pageNumber), DRAVEVIO.PCM.Utility.Logging.Category.Information);
                throw;
            }
        }

        /// <summary>
        /// Glue logic list.
        /// </summary>
        /// <param name="glueLogicsList">List of glue logics.</param>
        /// <param name="pageNumber">Present page number.</param>
        /// <param name="workSheetName">Work sheet name.</param>
        private void ReadGlueLogics(XmlNode glueLogicsList, int pageNumber, string workSheetName)
        {
            try
            {
                double x, y;
                List<IFunctionBlock> connectedFunctions;
                // Each glue logic is created with the CDS functions named by its children. Child
                // names with no CDS match are dropped, so the list passed to the editor may be
                // empty.
                foreach (XmlNode glueLogic in glueLogicsList.ChildNodes)
                {
                    // The same invariant coordinate rules apply as in ReadFunctionBlocks;
                    // unparsable coordinates issue a message and skip only this glue logic.
                    if (double.TryParse(
                            glueLogic.Attributes["x"].Value,
                            NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
                            CultureInfo.InvariantCulture,
                            out x)
                            &&
                            double.TryParse(
                            glueLogic.Attributes["y"].Value,
                            NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
                            CultureInfo.InvariantCulture,
                            out y))
                    {
                        connectedFunctions = new List<IFunctionBlock>();
                        foreach (XmlNode function in glueLogic.ChildNodes)
                        {
                            // The child name is matched as a whole key against cdsFunctions,
                            // without the instance-number fallback that ReadFunctionBlocks uses.
                            if (this.cdsFunctions.ContainsKey(function.Attributes["name"].Value))
                            {
                                connectedFunctions.Add(this.cdsFunctions[function.Attributes["name"].Value]);
                            }
                        }

                        this.configEditor.CreateGlueLogic(x, y, connectedFunctions, pageNumber, workSheetName);
                    }
                    else
                    {
                        new PCMToolMessage(string.Format(Dyn_ConPackUtilities.CoordinatesParsingForGlueLogicFailed, pageNumber), DRAVEVIO.PCM.Utility.Logging.Category.ErrorMessage);
                    }
                }
            }
            catch
            {
                new PCMToolMessage(string.Format("Error occured while reading the Glue Functions info from Page {0}", pageNumber), DRAVEVIO.PCM.Utility.Logging.Category.Information);
                throw;
            }
        }

        /// <summary>
        /// Hardware channel list.
        /// </summary>
        /// <param name="hwChannelsList">List of hardware channels.</param>
        /// <param name="pageNumber">Present page number.</param>
        /// <param name="workSheetName">Work sheet name.</param>
        private void ReadHWChannels(XmlNode hwChannelsList, int pageNumber, string workSheetName)
        {
            try
            {
                double x, y;
                Guid hwChannel;
                IACTGHardwareChannel channel;
                // Each child is one channel. Its guid attribute is matched to a CDS channel's type
                // object id, and unmatched guids are skipped without a message.
                foreach (XmlNode hwChannels in hwChannelsList.ChildNodes)
                {
                    if (double.TryParse(
                        hwChannels.Attributes["x"].Value,
                        NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
                        CultureInfo.InvariantCulture,
                        out x)
                        &&
                        double.TryParse(
                        hwChannels.Attributes["y"].Value,
                        NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
                        CultureInfo.InvariantCulture,
                        out y))
                    {
                        // new Guid throws FormatException on a malformed guid string, which aborts
                        // the whole import.
                        hwChannel = new Guid(hwChannels.Attributes["guid"].Value);
                        if (this.cdsHWChannels.ContainsKey(hwChannel))
                        {
                            // The editor returns the placed channel, whose SymbolId is recorded
                            // below so connections and RemoveUnConnectedChannels can refer to it.
                            channel = this.configEditor.CreateHardwareChannel(this.cdsHWChannels[hwChannel], x, y, pageNumber, workSheetName);
                            if (hwChannels.Attributes["SymId"] != null)
                            {
                                // If several channels carry the same SymId, only the first is
                                // recorded. The later ones are still placed, but no connection can
                                // be linked to them and RemoveUnConnectedChannels cannot delete
                                // them.
                                if (!this.symbolIdList.ContainsKey(int.Parse(hwChannels.Attributes["SymId"].Value)))
                                {
                                    this.symbolIdList.Add(int.Parse(hwChannels.Attributes["SymId"].Value), channel.SymbolId);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The name attribute is read only on this failure path, so it is required
                        // only when the coordinates fail to parse.
                        new PCMToolMessage(string.Format(Dyn_ConPackUtilities.CoOrdinatesParsingForHwChannelFailed, hwChannels.Attributes["name"].Value, pageNumber, workSheetName), DRAVEVIO.PCM.Utility.Logging.Category.ErrorMessage);
                    }
                }
            }
            catch
            {
                new PCMToolMessage(string.Format("Error occured while reading the HW Channels info from Page {0}", pageNumber), DRAVEVIO.PCM.Utility.Logging.Category.Information);
                throw;
            }
        }

        /// <summary>
        /// Text nodes list.
        /// </summary>
        /// <param name="textsList">List of text nodes.</param>
        /// <param name="pageNumber">Present page number.</param>
        /// <param name="workSheetName">Work sheet name.</param>
        private void ReadTextNodes(XmlNode textsList, int pageNumber, string workSheetName)
        {
            try
            {
                double x, y;
                // Each child is one user note carrying text and coordinates.
                foreach (XmlNode textnode in textsList.ChildNodes)
                {
                    if (double.TryParse(
                        textnode.Attributes["x"].Value,
                        NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
                        CultureInfo.InvariantCulture,
                        out x)
                        &&
                        double.TryParse(
                        textnode.Attributes["y"].Value,
                        NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
                        CultureInfo.InvariantCulture,
                        out y))
                    {
                        // The font-aware path needs both CFB support and a font attribute.
                        // Otherwise only the text is created and any font attributes are ignored.
                        if (isCFBSupported && textnode.Attributes["font"] != null)
                        {
                            this.CreateTextNodeWithFontProperties(textnode, pageNumber, workSheetName, x, y);
                        }
                        else
                        {
                            this.configEditor.CreateText(textnode.Attributes["text"].Value, x, y, pageNumber, workSheetName);
                        }
                    }
                    else
                    {
                        // The text attribute must exist even on this failure path; without it the
                        // message itself throws NullReferenceException.
                        new PCMToolMessage(string.Format(Dyn_ConPackUtilities.CoOrdinatesParsingForTextFailed, textnode.Attributes["text"].Value, pageNumber, workSheetName), DRAVEVIO.PCM.Utility.Logging.Category.ErrorMessage);
                    }
                }
            }
            catch
            {
                new PCMToolMessage(string.Format("Error occured while reading the Texts info from Page {0}", pageNumber), DRAVEVIO.PCM.Utility.Logging.Category.Information);
                throw;
            }
        }

        /// <summary>
        /// Create text node with font properties.
        /// </summary>
        /// <param name="textNode">Present text node xml.</param>
        /// <param name="pageNumber">Present page number.</param>
        /// <param name="workSheetName">Work sheet name.</param>
        /// <param name="x">X co-ordinate value.</param>
        /// <param name="y">Y co-ordinate value.</param>
        private void CreateTextNodeWithFontProperties(XmlNode textNode, int pageNumber, string workSheetName, double x, double y)
        {
            // This local shadows the field. If the editor does not implement
            // IACTGraphicalConfigurationEditor_v3, nothing is created for this text and no message
            // is issued.
            IACTGraphicalConfigurationEditor_v3 configEditor = this.configEditor as IACTGraphicalConfigurationEditor_v3;
            if (configEditor != null)
            {
                // Once font is present, alignment, fontcolour and stdfontname are required too. A
                // missing one throws NullReferenceException, which ReadTextNodes reports and
                // rethrows.
                configEditor.CreateText(
                    textNode.Attributes["text"].Value,
                    x,
                    y,
                    pageNumber,
                    workSheetName,
                    textNode.Attributes["font"].Value,
                    textNode.Attributes["alignment"].Value,
                    textNode.Attributes["fontcolour"].Value,
                    textNode.Attributes["stdfontname"].Value);
            }
        }

        /// <summary>
        /// Intialises ACT reader.
        /// </summary>
        private void InitializeReader()
        {
            try
            {
                // The ACTGraphicalLayoutReadWrite tool is preferred; ACTMain is used only when the
                // first lookup returns null.
                var actTool = this.nso.Kernel.GetToolDescriptorInstance("ACTGraphicalLayoutReadWrite") ?? this.nso.Kernel.GetToolDescriptorInstance("ACTMain");
                IACTGConfigurationEditorBrocker configEditorBroker = actTool as IACTGConfigurationEditorBrocker;
                // If the tool is not a broker, configEditor keeps its previous value, which is
                // null on a fresh instance, and later editor calls fail with
                // NullReferenceException.
                if (configEditorBroker != null)
                {
                    this.configEditor = configEditorBroker.GetGraphicalConfigurationEditor(this.nso);
                }

                // Order is required: GetCDSConnections walks cdsFunctions and cdsHWChannels, so
                // both must be rebuilt before it runs.
                this.cdsFunctions = this.GetCDSFunctions();
                this.cdsHWChannels = this.GetHWChannels();
                this.cdsConnections = this.GetCDSConnections();
            }
            catch
            {
                new PCMToolMessage("Error occured while initializing the reader", DRAVEVIO.PCM.Utility.Logging.Category.Information);
                throw;
            }
        }

        /// <summary>
        /// Reads CDS Connections.
        /// </summary>
        /// <returns>Source and target signals.</returns>
        private Dictionary<string, List<string>> GetCDSConnections() // Contains source and target signal
        {
            // Besides the returned map, this rebuilds cdsSourceSignals and cdsTargetSignals keyed
            // by the same strings. That lets ReadConnectionsInfo turn a layout s/t attribute pair
            // back into connectable objects.
            Dictionary<string, List<string>> connections = new Dictionary<string, List<string>>();
            this.cdsSourceSignals = new Dictionary<string, IConnectableObject>();
            this.cdsTargetSignals = new Dictionary<string, IConnectableObject>();
            try
            {
                string fromSignal, toSignal;
                foreach (var cdsFunction in this.cdsFunctions.Values)
                {
                    // Only source signals that are IConnectableObject and report a connection are
                    // recorded.
                    foreach (var functionSourceSig in cdsFunction.GetSignals(Direction.Source))
                    {
                        toSignal = null;
                        IConnectableObject sourceSignal = functionSourceSig as IConnectableObject;
                        if (sourceSignal == null || !sourceSignal.IsConnected())
                        {
                            continue;
                        }

                        // A type name without a dot expands to block type, instance number, then
                        // "O" plus the signal name. Example: block type "FB", instance 3 and
                        // signal "SIG" give "FB.3.OSIG". A name already containing a dot is used
                        // as it stands.
                        if (!functionSourceSig.GetTypeDescriptor().InternalTypeName.Contains("."))
                        {
                            fromSignal = functionSourceSig.FBlock.GetTypeDescriptor().InternalTypeName + "." + functionSourceSig.FBlock.InstanceNumber + ".O" + functionSourceSig.GetTypeDescriptor().InternalTypeName;
                        }
                        else
                        {
                            fromSignal = functionSourceSig.GetTypeDescriptor().InternalTypeName;
                        }

                        // The first object seen for a key is kept; later signals with the same key
                        // reuse it.
                        if (!this.cdsSourceSignals.ContainsKey(fromSignal))
                        {
                            this.cdsSourceSignals.Add(fromSignal, sourceSignal);
                        }

                        // A target that is a signal gets the same key format with "I" in place of
                        // "O", for example "FB.4.ISIG". A target that is a channel uses the
                        // channel's type name.
                        foreach (IConnectableObject signal in sourceSignal.GetTargetObjects())
                        {
                            var signalObject = signal as ISignal;
                            if (signalObject != null)
                            {
                                if (!signalObject.GetTypeDescriptor().InternalTypeName.Contains("."))
                                {
                                    toSignal = signalObject.FBlock.GetTypeDescriptor().InternalTypeName + "." + signalObject.FBlock.InstanceNumber + ".I" + signalObject.GetTypeDescriptor().InternalTypeName;
                                }
                                else
                                {
                                    toSignal = signalObject.GetTypeDescriptor().InternalTypeName;
                                }
                            }
                            else
                            {
                                var channel = signal as IChannel;
                                if (channel != null)
                                    toSignal = channel.GetTypeDescriptor().InternalTypeName;
                            }

                            if (string.IsNullOrEmpty(toSignal))
                            {
                                continue;
                            }

                            if (!connections.ContainsKey(fromSignal))
                            {
                                connections.Add(fromSignal, new List<string>());
                            }

                            // A target list can hold the same string more than once;
                            // ReadConnectionsInfo only checks it with Contains.
                            connections[fromSignal].Add(toSignal);

                            if (!this.cdsTargetSignals.ContainsKey(toSignal))
                            {
                                this.cdsTargetSignals.Add(toSignal, signal);
                            }
                        }
                    }
                }

                // Hardware channels are collected as sources too, keyed by their type name, so
                // channel-to-function connections can also be matched.
                foreach (var channel in this.cdsHWChannels.Values)
                {
                    toSignal = null;
                    IConnectableObject channelSource = channel as IConnectableObject;
                    if (channelSource == null || !channelSource.IsConnected())
                    {
                        continue;
                    }

                    // A connected channel that returns no target list is skipped before anything
                    // is added for it.
                    if (channelSource.GetTargetObjects() == null)
                    {
                        continue;
                    }

                    fromSignal = channel.GetTypeDescriptor().InternalTypeName;
                    if (!this.cdsSourceSignals.ContainsKey(fromSignal))
                    {
                        this.cdsSourceSignals.Add(fromSignal, channel as IConnectableObject);
                    }

                    foreach (IConnectableObject signal in channelSource.GetTargetObjects())
                    {
                        var signalObject = signal as ISignal;
                        if (signalObject != null)
                        {
                            if (!signalObject.GetTypeDescriptor().InternalTypeName.Contains("."))
                            {
                                toSignal = signalObject.FBlock.GetTypeDescriptor().InternalTypeName + "." + signalObject.FBlock.InstanceNumber + ".I" + signalObject.GetTypeDescriptor().InternalTypeName;
                            }
                            else
                            {
                                toSignal = signalObject.GetTypeDescriptor().InternalTypeName;
                            }
                        }
                        else
                        {
                            var channelObject = signal as IChannel;
                            if (channelObject != null)
                                toSignal = channelObject.GetTypeDescriptor().InternalTypeName;
                        }

                        if (string.IsNullOrEmpty(toSignal))
                        {
                            continue;
                        }

                        if (!this.cdsTargetSignals.ContainsKey(toSignal))
                        {
                            this.cdsTargetSignals.Add(toSignal, signal);
                        }

                        if (!connections.ContainsKey(fromSignal))
                        {
                            connections.Add(fromSignal, new List<string>());
                        }

                        connections[fromSignal].Add(toSignal);
                    }
                }
            }
            catch
            {
                new PCMToolMessage("Error occured while reading the connections in CDS", DRAVEVIO.PCM.Utility.Logging.Category.Information);
                throw;
            }

            return connections;
        }

        /// <summary>
        /// Reads the CDS hardware channels.
        /// </summary>
        /// <returns>CDS hardware channels</returns>
        private Dictionary<Guid, IChannel> GetHWChannels()
        {
            // Channels are keyed by type object id, which is what HWChannels elements in the
            // layout carry in their guid attribute.
            Dictionary<Guid, IChannel> hwChannels = new Dictionary<Guid, IChannel>();
            try
            {
                var cdsIED = this.GetIIEDFromNso();
                foreach (var module in cdsIED.Housing.HardwareModules)
                {
                    // Both source and target channels of every hardware module are collected; when
                    // two channels share a type object id, the first one wins.
                    foreach (var channel in module.GetChannels(Direction.Source | Direction.Target))
                    {
                        if (!hwChannels.ContainsKey(channel.GetTypeDescriptor().TypeObjectId))
                        {
                            hwChannels.Add(channel.GetTypeDescriptor().TypeObjectId, channel);
                        }
                    }
                }
            }
            catch
            {
                new PCMToolMessage("Error occured while reading the HW Channels in CDS", DRAVEVIO.PCM.Utility.Logging.Category.Information);
                throw;
            }

            return hwChannels;
        }

        /// <summary>
        /// Reads the CDS functions.
        /// </summary>
        /// <returns>Function blocks list</returns>
        private Dictionary<string, IFunctionBlock> GetCDSFunctions()
        {
            // Keys follow the same name-and-instance format that Logic elements are matched
            // against in ReadFunctionBlocks and that GetCDSConnections walks.
            Dictionary<string, IFunctionBlock> functions = new Dictionary<string, IFunctionBlock>();
            try
            {
                var cdsIED = this.GetIIEDFromNso();
                IFunctionBlock[] fns;
                string strFns;
                int instNum;
                foreach (IApplication application in cdsIED.Applications)
                {
                    fns = cdsIED.GetFunctions(application);
                    foreach (var function in fns)
                    {
                        // System functions and functions without the VisibleAlias flag are
                        // excluded, so the layout can never place them.
                        if (!function.GetTypeDescriptor().IsSystemFunction && ((function.Visibility & FunctionVisibility.VisibleAlias) == FunctionVisibility.VisibleAlias))
                        {
                            // Example: type "FB" with instance 2 gives "FB.2". A type name already
                            // containing a dot is kept, and ".InstanceNumber" is appended only
                            // when ConPackUtilitiesRIO.GetFbInstNo of that name differs from the
                            // function's InstanceNumber.
                            if (!function.GetTypeDescriptor().InternalTypeName.Contains("."))
                            {
                                strFns = function.GetTypeDescriptor().InternalTypeName + "." + function.InstanceNumber;
                            }
                            else
                            {
                                strFns = function.GetTypeDescriptor().InternalTypeName;
                                instNum = ConPackUtilitiesRIO.GetFbInstNo(strFns);
                                if (!instNum.Equals(function.InstanceNumber))
                                {
                                    strFns = strFns + "." + function.InstanceNumber.ToString(CultureInfo.InvariantCulture);
                                }
                            }

                            // On a key collision, including across applications, the first
                            // function found is kept.
                            if (!functions.ContainsKey(strFns))
                            {
                                functions.Add(strFns, function);
                            }
                        }
                    }
                }
            }
            catch
            {
                new PCMToolMessage("Error occured while reading the functions in CDS", DRAVEVIO.PCM.Utility.Logging.Category.Information);
                throw;
            }

            return functions;
        }

        /// <summary>
        /// Converts the structure obj to IIED object.
        /// </summary>
        /// <returns>IIED object</returns>
        private IIED GetIIEDFromNso()
        {
            IIED cdsIED;
            try
            {
                // A missing ConfigurationDataServer service, or one that is not
                // IPCMConfigurationDataServer, raises NullReferenceException with a localized
                // message. That exception is reported and rethrown like any other failure here.
                var cds = this.nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
                if (cds == null)
                    throw new NullReferenceException(Dyn_ConPackUtilities.CDSNotInitialized);
                cdsIED = cds.GetRootIEDObject(this.nso);
            }
            catch
            {
                new PCMToolMessage("Error occured while fetching IIED object from nso", DRAVEVIO.PCM.Utility.Logging.Category.Information);
                throw;
            }

            return cdsIED;
        }

        /// <summary>
        /// Reads CFB info.
        /// </summary>
        /// <param name="cfbList">CFB info list.</param>
        /// <param name="pageNumber">Present page number.</param>
        /// <param name="worksheetName">Work sheet name.</param>
        private void ReadCFBInfo(XmlNode cfbList, int pageNumber, string worksheetName)
        {
            try
            {
                double x, y;
                foreach (XmlNode cfbNode in cfbList.ChildNodes)
                {
                    // Only CompositeFunctionBlock children are read. Unlike the other element
                    // kinds, unparsable coordinates skip the block without a message.
                    if (cfbNode.Name.Equals("CompositeFunctionBlock"))
                    {
                        // typeId and uniquekey must be valid Guid strings. Each block is created
                        // with an empty function list, and the cast needs the editor to implement
                        // IACTGraphicalConfigurationEditor_v2.
                        if (double.TryParse(
                            cfbNode.Attributes["x"].Value,
                            NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
                            CultureInfo.InvariantCulture,
                            out x)
                            &&
                            double.TryParse(
                            cfbNode.Attributes["y"].Value,
                            NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
                            CultureInfo.InvariantCulture,
                            out y))
                        {
                            ((IACTGraphicalConfigurationEditor_v2)this.configEditor).CreateCompositeFunctionBlocks(x, y, new Guid(cfbNode.Attributes["typeId"].Value), new Guid(cfbNode.Attributes["uniquekey"].Value), new List<IFunctionBlock>(), pageNumber, worksheetName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // ResManager.GetString returns null for an unknown key, in which case only the
                // exception message is reported; the exception is still rethrown.
                new PCMToolMessage(ResManager.GetString("CFB_Err_ReadCFBInfo") + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.ErrorMessage);
                throw;
            }
        }

        /// <summary>
        /// Reads CFB Types info.
        /// </summary>
        private void ReadCFBTypeInfo()
        {
            try
            {
                Dictionary<string, string> cfbTypes = new Dictionary<string, string>();
                // Only the first CompositeFBTypes element is read, mapping filename to filedata; a
                // repeated filename makes Dictionary.Add throw ArgumentException.
                XmlNodeList cfbTypeList = this.layoutDoc.GetElementsByTagName("CompositeFBTypes");
                // With no CompositeFBTypes element, an empty dictionary is still passed on; the
                // cast needs the editor to implement IACTGraphicalConfigurationEditor_v2.
                if (cfbTypeList.Count > 0)
                {
                    foreach (XmlNode cfbType in cfbTypeList[0].ChildNodes)
                    {
                        cfbTypes.Add(cfbType.Attributes["filename"].Value, cfbType.Attributes["filedata"].Value);
                    }
                }
                ((IACTGraphicalConfigurationEditor_v2)this.configEditor).SetAllCompositeFunctionBlockTypes(cfbTypes);
            }
            catch (Exception ex)
            {
                new PCMToolMessage(ResManager.GetString("CFB_Err_ReadCFBType") + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.ErrorMessage);
                throw;
            }
        }
        #region ResourceManager

        /// <summary>
        /// To get localized strings. 
        /// Object is initialized only once when any localized string is accessed.
        /// </summary>
        static readonly ResourceManager ResManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Dyn_ConPackUtilities", Assembly.GetExecutingAssembly());

        #endregion ResourceManager

        #region Dispose

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // Only the editor reference is dropped; the CDS dictionaries, symbol id collections
            // and loaded document remain. A later public call gets a new editor through
            // InitializeReader.
            this.configEditor = null;
        }

        #endregion Dispose
    }
}
