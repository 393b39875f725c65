/*
 * Enumerates a ParameterMenu tree lazily in depth-first pre-order, with DescendantsAndSelf putting
 * the start menu first. Each child in Menus is cast to ParameterMenu, so a child of any other type
 * throws InvalidCastException.
 */
using System.Collections.Generic;
using ParameterDispatcher.ParameterReader.Typedata;

namespace ParameterDispatcher.ParameterReader.Utilities
{
    internal static class ParameterMenuExtensions
    {
        public static IEnumerable<ParameterMenu> Descendants(this ParameterMenu menu)
        {
            if (menu != null)
            {
                foreach (var childMenu in menu.Menus)
                {
                    // A null child passes the cast, is yielded as null and adds no descendants,
                    // unlike the IMetaMenu walk, which skips nulls.
                    var cm = (ParameterMenu) childMenu;
                    yield return cm;
                    foreach (var menuDescendant in cm.Descendants())
                    {
                        yield return menuDescendant;
                    }
                }
            }
        }

        public static IEnumerable<ParameterMenu> DescendantsAndSelf(this ParameterMenu menu)
        {
            if (menu != null)
            {
                yield return menu;

                foreach (var menuDescendant in menu.Descendants())
                {
                    yield return menuDescendant;
                }
            }
        }
    }
}
