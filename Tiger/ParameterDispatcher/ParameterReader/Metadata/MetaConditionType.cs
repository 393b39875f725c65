/*
 * The two kinds a MetaCondition's Type can report.
 */
namespace ParameterDispatcher.ParameterReader.Metadata
{
    public enum MetaConditionType
    {
        Leaf,
        Node
    }
}
