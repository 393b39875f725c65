/*
 * Builds a tree of named parameter menus, each holding an ordered list of child menus plus a
 * caption, a parent link and the name of a linked parameter.
 */
using System.Collections;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Utility;


namespace PST
{
	/// <summary>
	/// A named parameter menu holding its sub menus.
	/// </summary>
	public class ParameterMenu : IParameterMenu
	{
		public ParameterMenu( string name )
		{
			menuName = name;
		}

        private string linkedParameter;

		private string menuName = "";

		private string menuCaption = "";

		private ArrayList menuItems = new ArrayList();
	
		private IParameterMenu parent;

		/// <summary>
		/// Appends a child in call order; it does not set the child's Parent, so callers must link
		/// that themselves.
		/// </summary>
		public void addMenu( IParameterMenu newMenu )
		{
			if( menuItems == null )
			{
				menuItems = new ArrayList();
			}
			menuItems.Add( newMenu );

		}

		#region IParameterMenu Members

		public IParameterMenu[] Menus
		{
			get
			{
				// Returns a fresh array of the children in the order they were added, so changing
				// the array does not change the menu.
				return (IParameterMenu[])this.menuItems.ToArray( typeof(IParameterMenu) );
			}
		}

		public string Name
		{
			get
			{
				return menuName;
			}
		}

		public IParameterMenu Parent
		{
			// Null until a parent is assigned.
			get // may be null
			{
				try{ return this.parent; }
				catch{}
				return null;
			}
			set
			{
				this.parent = value;
			}
		}

        public string LinkedParameter
        {
            get
            {
                return linkedParameter;
            }
            set
            {
                linkedParameter = value;
            }           
        }
		#endregion

		#region IParameterMenu Members

		public string Caption
		{
			get
			{
                return this.menuCaption;
			}
			set
			{
                this.menuCaption = value;
			}
		}

		#endregion
	}
}
