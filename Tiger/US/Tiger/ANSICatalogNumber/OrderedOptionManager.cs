/*
 * Builds two parallel stacks of combo-box controls inside a group box, an offline set and an
 * online set, each with one control per relay type field and per catalog option of the current
 * relay. Setting Relay hides the online options, rebuilds both lists, stacks them vertically and
 * adds them to the group box, then clears the online controls' display and refreshes the offline
 * ones. Offline set to true shows the online set and hides the offline set; false does the
 * reverse. ReadOnly and DisplayUnavailableOptionsInMessageBox are stored and pushed to every
 * control, then reapplied after each rebuild. When a field changes, RelayCodeChanged joins the
 * offline values to pick the matching relay.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber;
using System.Windows.Forms;
using System.Drawing;

namespace DRAVEVIO.PCM.US.Tiger.ANSICatalogNumber
{
	public class OrderedOptionManager : OptionManager
	{

		#region Data Members
		/// <summary>
		/// Vertical gap in pixels between stacked controls; the initial X and Y give the top-left
		/// of the first control in each stack.
		/// </summary>
		private const int CONTROL_SEPERATION = 3;
		private const int INITIAL_POSITION_X = 6;
		private const int INITIAL_POSITION_Y = 14;

		private GroupBox _displayArea;
		/// <summary>
		/// Both lists are filled in the same order, so index i in each refers to the same field or
		/// option.
		/// </summary>
		private List<ComboBoxOptionControl> _offlineControlList = new List<ComboBoxOptionControl>();
		private List<ComboBoxOptionControl> _onlineControlList = new List<ComboBoxOptionControl>();
		/// <summary>
		/// Kept in fields so that controls created by a later rebuild receive the same settings.
		/// </summary>
		private Boolean _readOnly = false;
		private Boolean _offline = true;
		private RelayType _relay = null;
		bool _bDisplayUnavailableOptionsInMessageBox = false;
		#endregion

		#region Constructors
		public OrderedOptionManager( GroupBox displayArea )
		{
			_displayArea = displayArea;
		}
		#endregion

		#region Display Control Manager Iface
		public override bool ReadOnly
		{
			get { return _readOnly; }
			set
			{
				_readOnly = value;
				foreach ( ComboBoxOptionControl control in _offlineControlList )
				{
					control.ReadOnly = value;
				}
				foreach ( ComboBoxOptionControl control in _onlineControlList )
				{
					control.ReadOnly = value;
				}
			}
		}

		/// <summary>
		/// Description : This is to show hide offline and online tabs
		/// </summary>
		public override bool Offline
		{
			get { return _offline; }
			set
			{
				_offline = value;
				foreach ( ComboBoxOptionControl control in _offlineControlList )
				{
					control.Visible = !value;
				}
				foreach ( ComboBoxOptionControl control in _onlineControlList )
				{
					control.Visible = value;
				}
			}
		}

		/// <summary>
		/// Gets or Sets the Relay .
		/// </summary>
		internal override RelayType Relay
		{
			get { return _relay; }
			set
			{
				// Online options stay hidden across the rebuild; the new online controls are also
				// created with DisplayOption off.
				EnableDisplayOfOnlineOptions( false );
				_relay = value;
				AddControls();
				UpdateOrderingNumber();
			}
		}
		#endregion

		#region Operations
		internal override void WizardPageEntered()
		{
			base.WizardPageEntered();

			// Online options become visible only once the wizard page is entered.
			EnableDisplayOfOnlineOptions( true );
			UpdateOrderingNumber();
        }
		
		private void EnableDisplayOfOnlineOptions( bool enable )
		{
			foreach ( ComboBoxOptionControl comboControl in _onlineControlList )
			{
				comboControl.DisplayOption = enable;
			}
		}

		private void UpdateOrderingNumber()
		{
			foreach ( ComboBoxOptionControl control in _onlineControlList )
			{
				control.ClearDisplay();
			}

			foreach ( ComboBoxOptionControl control in _offlineControlList )
			{
				control.UpdateDisplay();
			}
		}
		#endregion		

		/// <summary>
		/// Called when a relay type field changes: the relay whose basic type matches the shown
		/// fields becomes the current one.
		/// </summary>
		internal override void RelayCodeChanged()
		{
			System.Text.StringBuilder matchString = new System.Text.StringBuilder();
			foreach ( ComboBoxOptionControl control in _offlineControlList )
			{
				matchString.Append( control.Value );
			}
			// The first relay whose basic type matches the joined string wins and the search
			// stops; if none matches, the current relay is kept. Example: offline values "A" and
			// "12" are matched as "A12".
			foreach ( RelayType relay in RelayList )
			{
				if ( relay.IsMatchOfBasicRelayType( matchString.ToString() ) )
				{
					// Assigning Relay rebuilds every control, so it is skipped when the match is
					// already current, and the notification fires only on a real change.
					if ( Relay != relay )
					{
						Relay = relay;
						NotifyOrderingCodeChanged( relay.CatalogNumber );
					}
					break;
				}
			}
		}

		#region Display Control (List )handling
		private void AddControls()
		{
			// Also empties the group box, so a null relay leaves the display area blank.
			Clear();
			if ( _relay != null )
			{
				PopulateOrderingCodeFieldList();
				SetControlLocations();
				foreach ( ComboBoxOptionControl control in _offlineControlList )
				{
					_displayArea.Controls.Add( control );
				}
				foreach ( ComboBoxOptionControl control in _onlineControlList )
				{
					_displayArea.Controls.Add( control );
				}
			}
		}

		private void Clear()
		{
			_offlineControlList.Clear();
			_onlineControlList.Clear();
			_displayArea.Controls.Clear();
		}

		private void SetControlLocationForList( List<ComboBoxOptionControl> controls )
		{
			Point currentLocation = new Point( INITIAL_POSITION_X, INITIAL_POSITION_Y );
			int counter = 0;
			foreach ( ComboBoxOptionControl control in controls )
			{
				// Tab order follows list order from 0 in each list. Example: with 21-pixel-high
				// controls, Y runs 14, 38, 62.
				control.TabIndex = counter++;
				control.Location = currentLocation;
				int distance = CONTROL_SEPERATION;
				currentLocation = new Point( currentLocation.X, currentLocation.Y + control.Height + distance );
			}
		}

		private void SetControlLocations()
		{
			SortControlList( _offlineControlList );
			SortControlList( _onlineControlList );
			// Both stacks start at the same origin and occupy the same positions.
			SetControlLocationForList( _offlineControlList );
			SetControlLocationForList( _onlineControlList );
		}

		private void SortControlList( List<ComboBoxOptionControl> _offlineControlList )
		{
		}

		/// <summary>
		/// Populates the ordering code list with the information from the current relay and its options.
		/// </summary>
		private void PopulateOrderingCodeFieldList()
		{
			foreach ( RelayTypeField relayField in _relay.RelayTypeFields )
			{
				_offlineControlList.Add( new RelayTypeComboBoxOptionControl( this, _relay, relayField ) );
				_onlineControlList.Add( new RelayTypeComboBoxOptionControl( this, _relay, relayField, true ) );
			}

			foreach ( CatalogNumberOption relayOption in _relay.Options )
			{
				_offlineControlList.Add( new OptionComboBoxOptionControl( _relay, relayOption ) );
				_onlineControlList.Add( new OptionComboBoxOptionControl( _relay, relayOption, true ) );
			}

			// New online controls start hidden, matching the state set before the rebuild.
			foreach (ComboBoxOptionControl control in _onlineControlList )
			{
				control.DisplayOption = false;
			}

			// apply the readOnly and message box settings to the dropdowns.
			ReadOnly = _readOnly;
			DisplayUnavailableOptionsInMessageBox = _bDisplayUnavailableOptionsInMessageBox;
		}
		#endregion

		internal override bool DisplayUnavailableOptionsInMessageBox
		{
			get
			{
				return _bDisplayUnavailableOptionsInMessageBox;
			}
			set
			{
				// Stored first so the value survives a rebuild, then applied to every existing
				// control.
				_bDisplayUnavailableOptionsInMessageBox = value;
				foreach (ComboBoxOptionControl control in _offlineControlList)
				{
					control.DisplayUnavailableOptionsInMessageBox = value;
				}
				foreach (ComboBoxOptionControl control in _onlineControlList)
				{
					control.DisplayUnavailableOptionsInMessageBox = value;
				}
			}
		}
	}
}
