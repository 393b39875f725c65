namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model
{
    internal enum DatabaseType
    {
        /// <summary>
        /// Zero value, so an unassigned DatabaseType field defaults to None.
        /// </summary>
        None = 0,

        XmlToByte = 1,
    }
}
