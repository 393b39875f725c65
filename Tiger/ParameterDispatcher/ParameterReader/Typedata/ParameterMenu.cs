/*
 * Builds a tree of parameter menu nodes, where each node keeps a reference to its parent and a
 * list of its children in the order they were added. Adding a child sets that child's parent to
 * this node when the child is a ParameterMenu. Children are returned only as array copies, so
 * callers change the tree through the add and remove methods.
 */
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace ParameterDispatcher.ParameterReader.Typedata
{
    internal class ParameterMenu : IParameterMenu
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterMenu"/> class.
        /// </summary>
        /// <param name="parent">Parent menu item.</param>
        public ParameterMenu(IParameterMenu parent = null)
        {
            Parent = parent;
        }

        private readonly List<IParameterMenu> _menus = new List<IParameterMenu>(); 

        public string Caption { get; set; }

        public string LinkedParameter { get; set; }

        /// <summary>
        /// Each get returns a new array, so changes to the returned array do not affect the
        /// internal list.
        /// </summary>
        public IParameterMenu[] Menus
        {
            get
            {
                return _menus.ToArray();
            }
        }

        public string Name { get; set; }

        public IParameterMenu Parent { get; set; }




        public void AddChildMenu(IParameterMenu item)
        {
            if (item == null)
            {
                throw new System.ArgumentNullException("item");
            }

            // Only a ParameterMenu instance has its Parent set here; an item of another
            // IParameterMenu type is added with its Parent left unchanged.
            if (!ReferenceEquals(item.Parent, this))
            {
                var parameterMenu = item as ParameterMenu;
                if (parameterMenu != null)
                {
                    parameterMenu.Parent = this;
                }
            }

            // Duplicates are not checked, so adding the same item twice lists it twice.
            _menus.Add(item);
        }

        public void AddChildMenus(IEnumerable<IParameterMenu> menus)
        {
            if (menus == null)
            {
                throw new System.ArgumentNullException("menus");
            }

            foreach (var parameterMenu in menus)
            {
                AddChildMenu(parameterMenu);
            }
        }

        public void RemoveMenu(IParameterMenu item)
        {
            if (item == null)
            {
                throw new System.ArgumentNullException("item");
            }
            // Removes only the first matching entry, does nothing if the item is not listed, and
            // leaves the removed item's Parent unchanged.
            _menus.Remove(item);
        }

        public void RemoveChildMenus()
        {
            // The removed children keep their Parent references.
            _menus.Clear();
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(LinkedParameter))
            {
                return Name;
            }

            // For example, Name "Main" with LinkedParameter "P1" gives "Main -> P1".
            return string.Format("{0} -> {1}", Name, LinkedParameter);
        }
    }
}
