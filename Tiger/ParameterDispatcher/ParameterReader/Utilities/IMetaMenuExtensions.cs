/*
 * Walks a menu tree lazily in depth-first pre-order, with each menu before its children;
 * Descendants leaves out the start menu and DescendantsAndSelf includes it. A null start yields
 * nothing, and a null child is skipped along with its subtree.
 */
using System.Collections.Generic;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.Utilities
{
    internal static class IMetaMenuExtensions
    {
        public static IEnumerable<IMetaMenu> Descendants(this IMetaMenu menu)
        {
            if (menu != null)
            {
                foreach (var childMenu in menu.ChildMenus)
                {
                    if (childMenu != null)
                    {
                        yield return childMenu;
                        // A child's whole subtree comes before its next sibling: for A with
                        // children B (holding C) and D, A.Descendants() yields B, C, D.
                        foreach (var menuDescendant in childMenu.Descendants())
                        {
                            yield return menuDescendant;
                        }
                    }
                }
            }
        }

        public static IEnumerable<IMetaMenu> DescendantsAndSelf(this IMetaMenu menu)
        {
            if (menu != null)
            {
                yield return menu;

                foreach (var childMenu in menu.ChildMenus)
                {
                    if (childMenu != null)
                    {
                        foreach (var menuDescendantsAndSelf in childMenu.DescendantsAndSelf())
                        {
                            yield return menuDescendantsAndSelf;
                        }
                    }
                }
            }
        }
    }
}
