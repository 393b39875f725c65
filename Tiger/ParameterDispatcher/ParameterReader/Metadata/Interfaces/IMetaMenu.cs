using System.Collections.Generic;

namespace ParameterDispatcher.ParameterReader.Metadata.Interfaces
{
    /// <summary>
    /// A commonSA:Menu element and its child menus.
    /// </summary>
    public interface IMetaMenu
    {
        string NameId { get; }
        string Name { get; }
        string Link { get; }
        IEnumerable<IMetaMenu> ChildMenus { get; }
    }
}
