/*
 * Writes the graphical ACT layout of one navigator object to an XML file: worksheets and their
 * pages, and on each page function blocks, composite blocks, glue logic, hardware channels and
 * user notes. It then writes a connection list and, when composite function blocks are supported,
 * their type files. WriteACTLayout runs the steps in a fixed order: InitializeWriter fetches the
 * graphical configuration editor and creates the root element, and the worksheet pass writes page
 * content and numbers channel symbols. The worksheet pass also collects connections into shared
 * dictionaries, which WriteConnectionsInfo then emits. State lives in the instance, so symbol
 * numbers and connections accumulate across the whole document, and any failure ends as a false
 * result.
 */
#region Imports
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using System.Resources;
using System.Reflection; 
#endregion


#region NameSpace
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// Each instance builds a single document. InitializeWriter appends the root element, and
    /// XmlDocument accepts only one document element, so a second WriteACTLayout call on the same
    /// instance fails at that step and returns false. Use a new writer for each file.
    /// </summary>
    public class ACTLayoutWriter
    {
        #region Private Fields
        /// <summary>
        /// The next number handed to a hardware channel symbol GUID. It starts at 1, which keeps
        /// assigned numbers distinct from the 0 that connectionSymbolIdList uses for an unset slot.
        /// </summary>
        private int symbolId;
        /// <summary>
        /// Computed once in the constructor. When false, the per-page composite block sections, the
        /// composite type section and the extra text attributes are skipped, and the editor is
        /// never cast to the _v2 interface.
        /// </summary>
        private readonly bool isCFBSupported;
        /// <summary>
        /// Looks up the localized messages used on the composite block error paths, by resource
        /// key.
        /// </summary>
        private static readonly System.Resources.ResourceManager ResManager = new System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Dyn_ConPackUtilities", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Assigned in InitializeWriter only when the tool found is an
        /// IACTGConfigurationEditorBrocker. Otherwise it stays null, the first writing step that
        /// uses it throws, and WriteACTLayout reports false.
        /// </summary>
        private IACTGraphicalConfigurationEditor configEditor = null;
        private readonly IPCMNavigatorStructureObject nso = null;
        private readonly XmlDocument layoutDoc = null;
        /// <summary>
        /// Keyed first by source signal name and then by target signal name, with the input
        /// variable name (possibly empty) as the value. GetConnections fills it and
        /// WriteConnectionsInfo writes it out; a repeated pair keeps the last variable name.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> connections = null;
        /// <summary>
        /// Maps each hardware channel symbol GUID to a small sequential number. The map is shared
        /// across all pages and worksheets, so a GUID gets the same number in channel and
        /// connection SymId attributes.
        /// </summary>
        private readonly Dictionary<Guid, int> symbolIdList = null;
        /// <summary>
        /// Keyed by the source name concatenated with the target name. Each value is a two-element
        /// list of [source channel symbol number, target channel symbol number], where 0 means no
        /// number is known.
        /// </summary>
        private readonly Dictionary<string, List<int>> connectionSymbolIdList = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Only prepares empty state; no editor lookup and no XML happen until WriteACTLayout runs.
        /// </summary>
        public ACTLayoutWriter(IPCMNavigatorStructureObject iedNso)
        {
            this.nso = iedNso;
            this.layoutDoc = new XmlDocument();
            this.connections = new Dictionary<string, Dictionary<string, string>>();
            this.symbolIdList = new Dictionary<Guid, int>();
            this.connectionSymbolIdList = new Dictionary<string, List<int>>();
            this.isCFBSupported = ConPackUtilitiesRIO.IsCFBSupported(iedNso);
            this.symbolId = 1;
        } 
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the ACT layout
        /// </summary>
        /// <param name="filePath">file path to write the layout</param>
        /// <returns>True if the layout was written, otherwise false</returns>
        public bool WriteACTLayout(string filePath)
        {
            try
            {
                // Order matters. The root must exist before later steps find it by tag name, and
                // the worksheet pass must run before WriteConnectionsInfo because it numbers
                // channel symbols and fills both connection dictionaries.
                InitializeWriter();
                WriteWorkSheetsInfo();
                WriteConnectionsInfo();
                if (this.isCFBSupported)
                {
                    WriteCFBTypeInfo();
                }

                // Nothing is written to disk unless every earlier step succeeded, so a failure
                // before this point leaves any existing file at filePath as it was.
                layoutDoc.Save(filePath);
                return true;
            }
            catch (Exception ex)
            {
                // The private steps rethrow after logging, so an exception from any of them ends
                // up here and becomes a false result; the full exception text goes to the debug
                // category.
                new PCMToolMessage("Error occured while Writing the layout", Category.Exception);
                new PCMToolMessage(ex.ToString(), Category.Debug);
                return false;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Method to write connections information
        /// </summary>
        private void WriteConnectionsInfo()
        {
            try
            {
                // Operations is appended to the root after WorkSheets, so in the saved file it
                // follows the worksheet section.
                XmlNode connectionsNode = this.layoutDoc.CreateElement(ACTLayoutConstants.ConnectionsGroupNode);
                this.layoutDoc.GetElementsByTagName(ACTLayoutConstants.GraphicalLayoutNode)[0].AppendChild(connectionsNode);

                XmlElement childNode;
                string sId = string.Empty;
                // GetConnections keys the outer dictionary by source and the inner one by target.
                // Despite the loop variable names, targetSignal holds the source name and
                // sourceSignal the target name, so s receives the source and t the target.
                foreach (string targetSignal in this.connections.Keys)
                {
                    foreach (string sourceSignal in this.connections[targetSignal].Keys)
                    {
                        sId = string.Empty;
                        childNode = this.layoutDoc.CreateElement(ACTLayoutConstants.ConnectionNode);
                        childNode.SetAttribute(ACTLayoutConstants.SourceSignal, targetSignal);
                        childNode.SetAttribute(ACTLayoutConstants.TargetSignal, sourceSignal);
                        childNode.SetAttribute(ACTLayoutConstants.VariableName, this.connections[targetSignal][sourceSignal]);
                        // Only pairs present in connections are visited, so symbol entries
                        // recorded for pairs with no connections entry are never written. SymId is
                        // the source number, a period, then the target number, with a zero side
                        // left blank: [3,5] gives "3.5", [3,0] gives "3." and [0,5] gives ".5".
                        if (this.connectionSymbolIdList.ContainsKey(targetSignal + sourceSignal))
                        {
                            if (this.connectionSymbolIdList[targetSignal + sourceSignal][0] > 0)
                            {
                                sId = this.connectionSymbolIdList[targetSignal + sourceSignal][0].ToString(CultureInfo.InvariantCulture);
                            }

                            sId += ACTLayoutConstants.SignalSeparator;
                            if (this.connectionSymbolIdList[targetSignal + sourceSignal][1] > 0)
                            {
                                sId += this.connectionSymbolIdList[targetSignal + sourceSignal][1].ToString(CultureInfo.InvariantCulture);
                            }
                            childNode.SetAttribute(ACTLayoutConstants.SymbolId, sId);
                        }

                        connectionsNode.AppendChild(childNode);
                    }
                }
            }
            catch
            {
                new PCMToolMessage("Error occured while writing connections", Category.Debug);
                throw;
            }
        }

        /// <summary>
        /// Method to write worksheets information
        /// </summary>
        private void WriteWorkSheetsInfo()
        {
            try
            {
                // This relies on InitializeWriter having appended the GraphicalLayout root.
                // Without it, the [0] lookup yields null and AppendChild throws.
                XmlNode workSheetGrpNode = this.layoutDoc.CreateElement(ACTLayoutConstants.WorkSheetGroupNode);
                this.layoutDoc.GetElementsByTagName(ACTLayoutConstants.GraphicalLayoutNode)[0].AppendChild(workSheetGrpNode);

                XmlElement childNode;
                List<IACTGWorkSheet> worksheetList = configEditor.GetWorksheets();
                foreach (IACTGWorkSheet worksheet in worksheetList)
                {
                    childNode = this.layoutDoc.CreateElement(ACTLayoutConstants.WorkSheetNode);
                    childNode.SetAttribute(ACTLayoutConstants.Name, worksheet.Name);
                    // A bool formatted this way yields "True" or "False".
                    childNode.SetAttribute(ACTLayoutConstants.IsDefault, worksheet.Isdefault.ToString(CultureInfo.InvariantCulture));
                    WritePagesInfo(worksheet, childNode);
                    workSheetGrpNode.AppendChild(childNode);
                }
            }
            catch
            {
                new PCMToolMessage("Error occured while writing the worksheet info", Category.Debug);
                throw;
            }
        }

        /// <summary>
        /// Method to write pages info
        /// </summary>
        /// <param name="workSheet">Reference to worksheet</param>
        /// <param name="workSheetNode">Reference to workshest node</param>
        private void WritePagesInfo(IACTGWorkSheet workSheet, XmlNode workSheetNode)
        {
            try
            {
                XmlElement childNode;
                List<IACTGPage> PageList = configEditor.GetPages(workSheet);
                foreach (IACTGPage page in PageList)
                {
                    childNode = this.layoutDoc.CreateElement(ACTLayoutConstants.PageNode);
                    childNode.SetAttribute(ACTLayoutConstants.Index, page.PageNumber.ToString(CultureInfo.InvariantCulture));
                    // Each page gets its sections in a fixed order: Logic, CompositeFunctionBlocks
                    // when supported, GlueLogics, HWChannels, then UserNotes. Every section
                    // element is created even when it has no entries.
                    WriteFunctionsInfo(page, childNode);

                    if (this.isCFBSupported)
                    {
                        WriteCFBInfo(page, childNode);
                    }

                    WriteGlueFunctionsInfo(page, childNode);
                    WriteHWChannelsInfo(page, childNode);
                    WriteUserNotesInfo(page, childNode);
                    workSheetNode.AppendChild(childNode);
                }

                // Connections are collected in a second pass, after every page of this worksheet
                // has had its HW channels numbered. Channel symbol GUIDs on these pages are
                // therefore already in symbolIdList, and a GUID not yet numbered leaves its slot
                // at 0.
                foreach (IACTGPage page in PageList)
                {
                    GetConnections(page);
                }
            }
            catch
            {
                new PCMToolMessage(string.Format("Error occured while creating pages in worksheet {0}", workSheet.Name), Category.Debug);
                throw;
            }
        }

        /// <summary>
        /// Method to write functions information
        /// </summary>
        /// <param name="page">Reference to page</param>
        /// <param name="pageNode">Reference to page node</param>
        private void WriteFunctionsInfo(IACTGPage page, XmlNode pageNode)
        {
            try
            {
                XmlNode logicNode = this.layoutDoc.CreateElement(ACTLayoutConstants.LogicNode);
                pageNode.AppendChild(logicNode);

                XmlElement childNode;
                List<IACTGFunctionblock> functionBlockList = configEditor.GetFunctionBlocks(page);
                string name;
                int instNum;
                foreach (IACTGFunctionblock functionBlock in functionBlockList)
                {
                    childNode = this.layoutDoc.CreateElement(ACTLayoutConstants.CallNode);
                    instNum = 0;
                    // A type name without a period gets the instance number appended, so type Ctl
                    // with instance 2 becomes "Ctl.2". A name that already contains a period is
                    // used unchanged.
                    if (!functionBlock.CdsFunctionBlock.GetTypeDescriptor().InternalTypeName.Contains("."))
                    {
                        name = functionBlock.CdsFunctionBlock.GetTypeDescriptor().InternalTypeName + "." + functionBlock.CdsFunctionBlock.InstanceNumber;
                    }
                    else
                    {
                        name = functionBlock.CdsFunctionBlock.GetTypeDescriptor().InternalTypeName;
                    }

                    childNode.SetAttribute(ACTLayoutConstants.Name, name);
                    childNode.SetAttribute(ACTLayoutConstants.Guid, functionBlock.CdsFunctionBlock.GetTypeDescriptor().TypeObjectId.ToString());
                    // instNum ends as whatever the last assignment left. For each creation rule's
                    // PID instances, a match with the block's instance number sets that number and
                    // stops that rule's list, a non-match sets the number just seen, and a later
                    // rule can assign again. Example: block instance 3 with one rule listing 1, 3,
                    // 5 gives 3, a list of 1, 2 gives 2, and no rules or empty lists leave 0.
                    foreach (IFBCreationRule fBCreationRule in functionBlock.CdsFunctionBlock.GetTypeDescriptor().GetCreationRules())
                    {
                        foreach (PIDFnInstance pIDFnInstance in fBCreationRule.GetPIDInstanceList())
                        {
                            if (pIDFnInstance.InstanceNumber == functionBlock.CdsFunctionBlock.InstanceNumber)
                            {
                                instNum = functionBlock.CdsFunctionBlock.InstanceNumber;
                                break;
                            }

                            instNum = pIDFnInstance.InstanceNumber;
                        }
                    }

                    childNode.SetAttribute(ACTLayoutConstants.InstanceNumber, instNum.ToString(CultureInfo.InvariantCulture));
                    childNode.SetAttribute(ACTLayoutConstants.XCoordinate, functionBlock.X.ToString(CultureInfo.InvariantCulture));
                    childNode.SetAttribute(ACTLayoutConstants.YCoordinate, functionBlock.Y.ToString(CultureInfo.InvariantCulture));
                    logicNode.AppendChild(childNode);
                }
            }
            catch
            {
                new PCMToolMessage(string.Format("Error occured while fetching the functions in page {0} of worksheet {1}", page.PageNumber, page.WorkSheet.Name), Category.Debug);
                throw;
            }
        }

        /// <summary>
        /// Method to write glue functions information
        /// </summary>
        /// <param name="page">Reference to page</param>
        /// <param name="pageNode">Reference to page node</param>
        private void WriteGlueFunctionsInfo(IACTGPage page, XmlNode pageNode)
        {
            try
            {
                XmlNode glueLogicsNode = this.layoutDoc.CreateElement(ACTLayoutConstants.GlueLogicsNode);
                pageNode.AppendChild(glueLogicsNode);

                XmlElement childNode, callNode;
                List<IACTGGluelogicblock> glueLogicblockList = configEditor.GetGluelogicBlocks(page);
                string name;
                foreach (IACTGGluelogicblock glueLogicblock in glueLogicblockList)
                {
                    // Each glue block becomes a GlueLogic element carrying its position, with one
                    // Call child for every function block inside it.
                    childNode = this.layoutDoc.CreateElement(ACTLayoutConstants.GlueLogicNode);
                    childNode.SetAttribute(ACTLayoutConstants.XCoordinate, glueLogicblock.X.ToString(CultureInfo.InvariantCulture));
                    childNode.SetAttribute(ACTLayoutConstants.YCoordinate, glueLogicblock.Y.ToString(CultureInfo.InvariantCulture));

                    foreach (IFunctionBlock localVariable in glueLogicblock.GluelogicFb)
                    {
                        callNode = this.layoutDoc.CreateElement(ACTLayoutConstants.CallNode);
                        // Unlike WriteFunctionsInfo, the instance number is appended
                        // unconditionally, even when the type name already contains a period.
                        name = localVariable.GetTypeDescriptor().InternalTypeName + "." + localVariable.InstanceNumber;
                        callNode.SetAttribute(ACTLayoutConstants.Name, name);
                        callNode.SetAttribute(ACTLayoutConstants.Guid, localVariable.GetTypeDescriptor().TypeObjectId.ToString());
                        callNode.SetAttribute(ACTLayoutConstants.InstanceNumber, localVariable.InstanceNumber.ToString(CultureInfo.InvariantCulture));
                        // Each Call repeats the enclosing glue block's coordinates rather than
                        // having a position of its own. These two attributes are formatted with
                        // the en-US culture, while the other coordinates use the invariant
                        // culture.
                        callNode.SetAttribute(ACTLayoutConstants.XCoordinate, glueLogicblock.X.ToString(new CultureInfo("en-US")));
                        callNode.SetAttribute(ACTLayoutConstants.YCoordinate, glueLogicblock.Y.ToString(new CultureInfo("en-US")));
                        childNode.AppendChild(callNode);
                    }

                    glueLogicsNode.AppendChild(childNode);
                }
            }
            catch
            {
                new PCMToolMessage(string.Format("Error occured while fetching the glue functions in page {0} of worksheet {1}", page.PageNumber, page.WorkSheet.Name), Category.Debug);
                throw;
            }
        }

        /// <summary>
        /// Method to write HW channels information
        /// </summary>
        /// <param name="page">Reference to page</param>
        /// <param name="pageNode">Reference to page node</param>
        private void WriteHWChannelsInfo(IACTGPage page, XmlNode pageNode)
        {
            try
            {
                XmlElement childNode = this.layoutDoc.CreateElement(ACTLayoutConstants.HWChannelsNode);
                pageNode.AppendChild(childNode);

                XmlElement channelNode;
                List<IACTGHardwareChannel> hardwareChannelList = configEditor.GetHardwareChannels(page);
                foreach (IACTGHardwareChannel hardwareChannel in hardwareChannelList)
                {
                    channelNode = this.layoutDoc.CreateElement(ACTLayoutConstants.HWChannelNode);
                    // The name comes from the channel type descriptor's Name, while channel signal
                    // names in GetSignalName use InternalTypeName.
                    channelNode.SetAttribute(ACTLayoutConstants.Name, hardwareChannel.CdsChannel.GetTypeDescriptor().Name);
                    channelNode.SetAttribute(ACTLayoutConstants.Guid, hardwareChannel.CdsChannel.GetTypeDescriptor().TypeObjectId.ToString());
                    // guidModule identifies the type of the hardware module the channel belongs
                    // to, not the channel itself.
                    channelNode.SetAttribute(ACTLayoutConstants.GuidModule, hardwareChannel.CdsChannel.HWModule.GetTypeDescriptor().TypeObjectId.ToString());
                    channelNode.SetAttribute(ACTLayoutConstants.XCoordinate, hardwareChannel.X.ToString(CultureInfo.InvariantCulture));
                    channelNode.SetAttribute(ACTLayoutConstants.YCoordinate, hardwareChannel.Y.ToString(CultureInfo.InvariantCulture));
                    // The first time a symbol GUID is seen it takes the next sequential number,
                    // and later channels with the same GUID reuse it. For example, GUIDs A, B, A
                    // on successive channels get SymId 1, 2, 1. The counter is never reset, so
                    // numbering runs across all pages and worksheets.
                    if (!symbolIdList.ContainsKey(hardwareChannel.SymbolId))
                    {
                        symbolIdList.Add(hardwareChannel.SymbolId, symbolId);
                        symbolId++;
                    }

                    channelNode.SetAttribute(ACTLayoutConstants.SymbolId, symbolIdList[hardwareChannel.SymbolId].ToString(CultureInfo.InvariantCulture));
                    childNode.AppendChild(channelNode);
                }
            }
            catch
            {
                new PCMToolMessage(string.Format("Error occured while fetching the HW Channels in page {0} of worksheet {1}", page.PageNumber, page.WorkSheet.Name), Category.Debug);
                throw;
            }
        }

        /// <summary>
        /// Method to write user notes information
        /// </summary>
        /// <param name="page">Reference to page</param>
        /// <param name="pageNode">Reference to page node</param>
        private void WriteUserNotesInfo(IACTGPage page, XmlNode pageNode)
        {
            try
            {
                XmlElement childNode = this.layoutDoc.CreateElement(ACTLayoutConstants.UserNotesNode);
                pageNode.AppendChild(childNode);

                XmlElement noteNode;
                List<IACTGText> actTextList = configEditor.GetACTTexts(page);
                foreach (IACTGText text in actTextList)
                {
                    noteNode = this.layoutDoc.CreateElement(ACTLayoutConstants.UserNoteNode);
                    noteNode.SetAttribute(ACTLayoutConstants.Text, text.Text);
                    noteNode.SetAttribute(ACTLayoutConstants.XCoordinate, text.X.ToString(CultureInfo.InvariantCulture));
                    noteNode.SetAttribute(ACTLayoutConstants.YCoordinate, text.Y.ToString(CultureInfo.InvariantCulture));

                    // The font attributes are added only when composite blocks are supported and,
                    // inside WriteTextV3AdditionalInfo, only when the text implements
                    // IACTGText_v2.
                    if (this.isCFBSupported)
                    {
                        WriteTextV3AdditionalInfo(text, noteNode);
                    }

                    childNode.AppendChild(noteNode);
                }
            }
            catch
            {
                new PCMToolMessage(string.Format("Error occured while fetching the user notes in page {0} of worksheet {1}", page.PageNumber, page.WorkSheet.Name), Category.Debug);
                throw;
            }
        }

        /// <summary>
        /// Write Additional Text Info  
        /// </summary>
        /// <param name="actText">Act Text</param>
        /// <param name="textNode">XMl element</param>
        private void WriteTextV3AdditionalInfo(DRAVEVIO.PCM.Tools.ACTInterfaces.IACTGText actText, XmlElement textNode)
        {
            // The as-cast yields null for texts lacking the _v2 interface. Those texts return
            // without error, keeping only text and coordinates.
            var actTextV3 = actText as IACTGText_v2;

            if (actTextV3 == null)
            {
                return;
            }
            
            textNode.SetAttribute(ACTLayoutConstants.Font, actTextV3.Font);
            textNode.SetAttribute(ACTLayoutConstants.Alignment, actTextV3.Alignment);
            textNode.SetAttribute(ACTLayoutConstants.FontColour, actTextV3.FontColor);
            textNode.SetAttribute(ACTLayoutConstants.StandardFontName, actTextV3.StandardFontName);
        }

        /// <summary>
        /// Method to iterate the connections
        /// </summary>
        /// <param name="page">Reference to page</param>
        private void GetConnections(IACTGPage page)
        {
            try
            {
                List<IACTGConnection> connectionList = configEditor.GetConnections(page);
                string targetSignalName, sourceSignalName, variableName;
                bool isTargetSignalChannel, isSourceSignalChannel;
                foreach (IACTGConnection connection in connectionList)
                {
                    // Two shapes are handled. When the target side is connected, the target pin
                    // and the first of its source objects form a pair that goes into connections,
                    // along with any symbol numbers. When only the source side is connected,
                    // nothing goes into connections and only source channel symbol numbers are
                    // recorded for each of its targets.
                    if (connection.TargetObject != null && connection.TargetObject.IsConnected())
                    {
                        variableName = connection.InputVariable != null ? connection.InputVariable.Name : string.Empty;
                        targetSignalName = GetSignalName(connection.TargetObject, Direction.Input, out isTargetSignalChannel);
                        // Only the first source object of the target is used to name the source
                        // side.
                        sourceSignalName = GetSignalName(connection.TargetObject.GetSourceObjects()[0], Direction.Output, out isSourceSignalChannel);
                        if (!connections.ContainsKey(sourceSignalName))
                        {
                            connections.Add(sourceSignalName, new Dictionary<string, string>());
                        }

                        if (!connections[sourceSignalName].ContainsKey(targetSignalName))
                        {
                            connections[sourceSignalName].Add(targetSignalName, string.Empty);
                        }

                        // Set after the entry is ensured, so a repeated pair overwrites the
                        // earlier variable name.
                        connections[sourceSignalName][targetSignalName] = variableName;
                        // The source symbol number is recorded only when there is no input
                        // variable name, while the target symbol number below is recorded
                        // regardless. Both first ensure a [0, 0] entry, so a slot stays 0 when its
                        // GUID has no number in symbolIdList.
                        if (connection.SourceChannelSymbolId != Guid.Empty && variableName.Equals(string.Empty))
                        {
                            if (!connectionSymbolIdList.ContainsKey(sourceSignalName + targetSignalName))
                            {
                                connectionSymbolIdList.Add(sourceSignalName + targetSignalName, new List<int>());
                                connectionSymbolIdList[sourceSignalName + targetSignalName].Add(0);
                                connectionSymbolIdList[sourceSignalName + targetSignalName].Add(0);
                            }

                            if (symbolIdList.ContainsKey(connection.SourceChannelSymbolId))
                            {
                                connectionSymbolIdList[sourceSignalName + targetSignalName][0] = symbolIdList[connection.SourceChannelSymbolId];
                            }
                        }

                        if (connection.TargetChannelSymbolId != Guid.Empty)
                        {
                            if (!connectionSymbolIdList.ContainsKey(sourceSignalName + targetSignalName))
                            {
                                connectionSymbolIdList.Add(sourceSignalName + targetSignalName, new List<int>());
                                connectionSymbolIdList[sourceSignalName + targetSignalName].Add(0);
                                connectionSymbolIdList[sourceSignalName + targetSignalName].Add(0);
                            }

                            if (symbolIdList.ContainsKey(connection.TargetChannelSymbolId))
                            {
                                connectionSymbolIdList[sourceSignalName + targetSignalName][1] = symbolIdList[connection.TargetChannelSymbolId];
                            }
                        }
                    }
                    else if (connection.SourceObject != null && connection.SourceObject.IsConnected())
                    {
                        sourceSignalName = GetSignalName(connection.SourceObject, Direction.Output, out isSourceSignalChannel);
                        // This branch records only a source channel symbol, and only when the
                        // source is a hardware channel with a symbol GUID and an output variable.
                        if (isSourceSignalChannel && connection.SourceChannelSymbolId != Guid.Empty && connection.OutputVariable != null)
                        {
                            // Every target of the source object is paired with it under the same
                            // key form as the first branch. Here the slot is set only while it is
                            // still 0, so a number already stored for the pair is kept.
                            foreach (IConnectableObject targetSignal in connection.SourceObject.GetTargetObjects())
                            {
                                targetSignalName = GetSignalName(targetSignal, Direction.Input, out isTargetSignalChannel);
                                if (!connectionSymbolIdList.ContainsKey(sourceSignalName + targetSignalName))
                                {
                                    connectionSymbolIdList.Add(sourceSignalName + targetSignalName, new List<int>());
                                    connectionSymbolIdList[sourceSignalName + targetSignalName].Add(0);
                                    connectionSymbolIdList[sourceSignalName + targetSignalName].Add(0);
                                }

                                if (symbolIdList.ContainsKey(connection.SourceChannelSymbolId))
                                {
                                    if (connectionSymbolIdList[sourceSignalName + targetSignalName][0] == 0)
                                    {
                                        connectionSymbolIdList[sourceSignalName + targetSignalName][0] = symbolIdList[connection.SourceChannelSymbolId];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                new PCMToolMessage(string.Format("Error occured while fetching the connections in page {0} of worksheet {1}", page.PageNumber, page.WorkSheet.Name), Category.Debug);
                throw;
            }
        }

        /// <summary>
        /// Method to get the signal name
        /// </summary>
        /// <param name="connObj">Reference to connectable object</param>
        /// <param name="dir">Direction</param>
        /// <param name="isChannel">out bool for is channel</param>
        /// <returns>signal name</returns>
        private string GetSignalName(IConnectableObject connObj, Direction dir, out bool isChannel)
        {
            string signalname = string.Empty;
            try
            {
                isChannel = false;
                // Channels are named by their type's internal name and flagged as channels, and
                // signals are named through their function block. Any other object yields an empty
                // name with isChannel false.
                if (connObj is IChannel)
                {
                    signalname = (connObj as IChannel).GetTypeDescriptor().InternalTypeName;
                    isChannel = true;
                }
                else
                {
                    string periodDenotes;
                    if (connObj is ISignal signal)
                    {
                        if (!signal.GetTypeDescriptor().InternalTypeName.Contains("."))
                        {
                            periodDenotes = dir == Direction.Output ? ACTLayoutConstants.OutputPinId : ACTLayoutConstants.InputPinId;
                            signalname = signal.FBlock.GetTypeDescriptor().InternalTypeName + ACTLayoutConstants.SignalSeparator + signal.FBlock.InstanceNumber + ACTLayoutConstants.SignalSeparator + periodDenotes + signal.GetTypeDescriptor().InternalTypeName;
                        }
                        else
                        {
                            signalname = signal.GetTypeDescriptor().InternalTypeName;
                        }
                    }
                }

                return signalname;
            }
            catch
            {
                // The catch only derives a readable name for the debug message from the object's
                // Name and then rethrows. isChannel need not be set on this path because the
                // method exits by throwing.
                if (connObj is IChannel)
                {
                    signalname = (connObj as IChannel).Name;
                }
                else if (connObj is ISignal)
                {
                    signalname = (connObj as ISignal).Name;
                }

                new PCMToolMessage(string.Format("Error occured while fetching the signal name for {0}", signalname), Category.Debug);
                throw;
            }
        }

        /// <summary>
        /// Method to initialize the ACT Graphical configuration editor
        /// </summary>
        private void InitializeWriter()
        {
            try
            {
                // The current tool name is tried first; the older name is tried only when the
                // first lookup returns null.
                IPCMTool tool = nso.Kernel.GetToolDescriptorInstance(ToolNames.ACTToolName) ?? nso.Kernel.GetToolDescriptorInstance(ToolNames.ACTToolNameOld);
                // Only a tool implementing IACTGConfigurationEditorBrocker can supply the editor
                // for this navigator object. Any other result leaves configEditor null without
                // raising an error here.
                if (tool is IACTGConfigurationEditorBrocker)
                {
                    this.configEditor = ((IACTGConfigurationEditorBrocker)tool).GetGraphicalConfigurationEditor(this.nso);
                }

                // This root must exist before the other steps run, since they find it with
                // GetElementsByTagName and append their sections to it.
                XmlElement actGraphicalLayout = this.layoutDoc.CreateElement(ACTLayoutConstants.GraphicalLayoutNode);
                this.layoutDoc.AppendChild(actGraphicalLayout);
            }
            catch
            {
                new PCMToolMessage("Error occured while initializing the writer", Category.Debug);
                throw;
            }
        }

        /// <summary>
        /// Write CFB Type
        /// </summary>
        private void WriteCFBTypeInfo()
        {
            try
            {
                XmlNode cfbTypeRootNode;
                XmlElement cfbFileNode;
                // The cast relies on the editor implementing the _v2 interface; if it does not,
                // the InvalidCastException is logged and rethrown like any other failure. Keys are
                // file names and values are file data, each stored as an attribute.
                Dictionary<string, string> cfbTypeFileDatablocks =
                    ((IACTGraphicalConfigurationEditor_v2)configEditor).GetAllCompositFunctionBlockTypes();
                // With no type files, the CompositeFBTypes element is left out entirely, unlike
                // the per-page sections, which are always created.
                if (cfbTypeFileDatablocks == null || cfbTypeFileDatablocks.Count == 0)
                {
                    return;
                }

                cfbTypeRootNode = this.layoutDoc.CreateElement(ACTLayoutConstants.CFBTypeRootNode);

                // Appended to the root after WorkSheets and Operations, so it comes last in the
                // saved file.
                this.layoutDoc.GetElementsByTagName(ACTLayoutConstants.GraphicalLayoutNode)[0]
                    .AppendChild(cfbTypeRootNode);

                foreach (KeyValuePair<string, string> typeData in cfbTypeFileDatablocks)
                {
                    cfbFileNode = this.layoutDoc.CreateElement(ACTLayoutConstants.CFBTypeFileNode);
                    cfbFileNode.SetAttribute(ACTLayoutConstants.CFBTypeFileName, typeData.Key);
                    cfbFileNode.SetAttribute(ACTLayoutConstants.CFBTypeFileData, typeData.Value);
                    cfbTypeRootNode.AppendChild(cfbFileNode);
                }
            }
            catch (Exception exception)
            {
                // The exception message is appended to the localized text and logged in the
                // exception category, then the exception continues up to WriteACTLayout.
                new PCMToolMessage(
                    string.Format(ResManager.GetString("CFB_Err_WriteCFBType") + exception.Message),
                    category: Category.Exception);
                throw;
            }
        }

        /// <summary>
        /// Write CFB
        /// </summary>
        /// <param name="page">Reference to page</param>
        /// <param name="pageNode">Reference to page node</param>
        private void WriteCFBInfo(IACTGPage page, XmlNode pageNode)
        {
            try
            {
                // Created for every page when composite blocks are supported, even if the page
                // holds none.
                XmlNode cfbRootNode = this.layoutDoc.CreateElement(ACTLayoutConstants.CFBRootNode);
                pageNode.AppendChild(cfbRootNode);

                XmlElement cfbNode;
                List<IACTGCompositeFunctionBlock> cfbList =
                    ((IACTGraphicalConfigurationEditor_v2)configEditor).GetCompositeFunctionBlocks(page);
                foreach (IACTGCompositeFunctionBlock cfb in cfbList)
                {
                    cfbNode = layoutDoc.CreateElement(ACTLayoutConstants.CompositeFunctionBlock);
                    cfbNode.SetAttribute(ACTLayoutConstants.Name, cfb.CdsCompositeFunctionBlock.Name);
                    cfbNode.SetAttribute(ACTLayoutConstants.CFBTypeId, cfb.TypeId.ToString());
                    cfbNode.SetAttribute(ACTLayoutConstants.CFBUniqueKey, cfb.UniqueId.ToString());
                    cfbNode.SetAttribute(ACTLayoutConstants.XCoordinate, cfb.X.ToString(CultureInfo.InvariantCulture));
                    cfbNode.SetAttribute(ACTLayoutConstants.YCoordinate, cfb.Y.ToString(CultureInfo.InvariantCulture));
                    cfbRootNode.AppendChild(cfbNode);
                }
            }
            catch (Exception exception)
            {
                // The resource text is combined with the exception message first, then formatted
                // with the page number and worksheet name as arguments.
                new PCMToolMessage(
                    string.Format(ResManager.GetString("CFB_Err_WriteCFBInfo") + exception.Message, page.PageNumber,
                        page.WorkSheet.Name), category: Category.Exception);
                throw;
            }
        } 
        #endregion
    }
}
#endregion
