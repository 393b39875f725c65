namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.Utilities
{
    /// <summary>
    /// Names of the tool's property table on the IED and of its save status property.
    /// </summary>
    internal static class ToolConstants
    {
        public const string ToolName = "XhmiEventFilteringTool";
        public const string SaveStatusProperty = "SaveStatus";
    }
}
