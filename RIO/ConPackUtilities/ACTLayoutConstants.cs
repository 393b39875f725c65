/*
 * Defines the fixed names used when the ACT graphical layout is written as XML. ACTLayoutConstants
 * holds the element names, attribute names and the separator. ToolNames holds the tool descriptor
 * names used to find the ACT graphical editor through the kernel.
 */
#region NameSpace
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// Values the writer uses appear verbatim in the saved XML, so renaming a value changes the
    /// file format that is produced.
    /// </summary>
    public class ACTLayoutConstants
    {
        #region Public Constants

        #region Xml Nodes
        public const string GraphicalLayoutNode = "GraphicalLayout";
        public const string WorkSheetGroupNode = "WorkSheets";
        public const string WorkSheetNode = "WorkSheet";
        public const string PageNode = "Page";
        public const string LogicNode = "Logic";
        public const string CFBRootNode = "CompositeFunctionBlocks";
        public const string GlueLogicsNode = "GlueLogics";
        public const string GlueLogicNode = "GlueLogic";
        public const string CallNode = "Call";
        public const string HWChannelsNode = "HWChannels";
        public const string HWChannelNode = "HWChannel";
        public const string UserNotesNode = "UserNotes";
        public const string UserNoteNode = "UserNote";
        /// <summary>
        /// The connection list uses these short names: an Operations element holding one OP element
        /// per source and target pair.
        /// </summary>
        public const string ConnectionsGroupNode = "Operations";
        public const string ConnectionNode = "OP";
        #endregion

        #region Attributes
        public const string Name = "name";
        public const string IsDefault = "IsDefault";
        public const string Index = "index";
        public const string Guid = "guid";
        public const string GuidModule = "guidModule";
        public const string SymbolId = "SymId";
        public const string InstanceNumber = "instNum";
        public const string Text = "text";
        public const string XCoordinate = "x";
        public const string YCoordinate = "y";
        /// <summary>
        /// On each OP element, s holds the source signal name and t the target signal name, as read
        /// from the writer's connection dictionary.
        /// </summary>
        public const string SourceSignal = "s";
        public const string TargetSignal = "t";
        public const string VariableName = "variableName";
        public const string InputPinId = "I";
        public const string OutputPinId = "O";
        /// <summary>
        /// Joins block type, instance number and pin in qualified signal names, and separates the
        /// source and target halves of an OP element's SymId.
        /// </summary>
        public const string SignalSeparator = ".";
        public const string CompositeFunctionBlocks = "CompositeFunctionBlocks";
        public const string CompositeFunctionBlock = "CompositeFunctionBlock";
        public const string CFBTypeRootNode = "CompositeFBTypes";
        public const string CFBTypeFileNode = "CompositeFBFileNode";
        public const string CFBTypeFileName = "filename";
        public const string CFBTypeFileData = "filedata";
        public const string CFBTypeId = "typeId";
        public const string CFBLocked = "locked";
        public const string CFBInstanceId = "instanceId";
        public const string CFBUniqueKey = "uniquekey";
        public const string Alignment = "alignment";
        public const string Font = "font";
        public const string FontColour = "fontcolour";
        public const string StandardFontName = "stdfontname";
        #endregion

        #endregion
    }

    public class ToolNames
    {
        #region Public Constants
        /// <summary>
        /// ACTToolName is looked up first; ACTToolNameOld is used only when that lookup returns
        /// null.
        /// </summary>
        public const string ACTToolNameOld = "ACTMain";
        public const string ACTToolName = "ACTGraphicalLayoutReadWrite";
        public const string CDS = "ConfigurationDataServer"; 
        #endregion
    }
}
#endregion
