namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model.Utils
{
    /// <summary>
    /// A category level a function block is shown under; an empty name is no level.
    /// </summary>
    public class CategoryContainer
    {
        public CategoryContainer(string name, int sortIndex)
        {
            Name = name;
            SortIndex = sortIndex;
        }

        public string Name { get; private set; }
        public int SortIndex { get; private set; }
    }
}
