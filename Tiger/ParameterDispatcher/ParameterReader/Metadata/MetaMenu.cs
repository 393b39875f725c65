/*
 * Builds a menu tree: each node keeps its children in the order AddChildMenu receives them and
 * exposes them read-only through IMetaMenu.
 */
using System.Collections.Generic;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Metadata
{
    public class MetaMenu : IMetaMenu
    {
        private readonly List<IMetaMenu> _childMenus = new List<IMetaMenu>();

        public string NameId { get; set; }
        public string Name { get; set; }
        public string Link { get; set; }
        /// <summary>
        /// MenuType is not part of IMetaMenu.
        /// </summary>
        public string MenuType { get; set; }
        public IEnumerable<IMetaMenu> ChildMenus { get { return _childMenus; } }

        public void AddChildMenu(MetaMenu menu)
        {
            _childMenus.Add(menu);
        }
    }
}
