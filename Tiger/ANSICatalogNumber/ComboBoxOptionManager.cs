/*
 * Builds one combo-box control for each catalog-number field and option of the current relay type,
 * and places them in a scrolling panel inside the given group box. It also keeps the box and panel
 * sized to the parent form. Setting Relay clears and rebuilds the controls, copies the current
 * read-only and message-box flags onto them, then asks each to refresh its display. When a value
 * changes, RelayCodeChanged joins every control's value into one string and picks the first relay
 * type in RelayList that matches it. If that relay differs from the current one, the manager
 * switches to it and raises the ordering-code notification, so RelayList must be assigned before
 * that call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// this class is the combobox implementation of the interface between the control and the order code control
    /// </summary>
    public class ComboBoxOptionManager : OptionManager
    {
        /// <summary>
        /// Vertical gap in pixels between stacked option controls; SetControlLocations adds it
        /// after each control's height.
        /// </summary>
        private const int CONTROL_SEPERATION = 3;
        private const int INITIAL_POSITION_X = 6;
        private const int INITIAL_POSITION_Y = 4;

        private GroupBox m_optionsGroupBox;
        private Panel m_optionsPanel;

        /// <summary>
        /// Null until Relay is set; while it is null, AddControls leaves the panel empty.
        /// </summary>
        private RelayType m_relay = null;

        /// <summary>
        /// Holds the controls in display order: field controls first, then option controls.
        /// RelayCodeChanged concatenates their values in this same order.
        /// </summary>
        private List<ComboBoxOptionControl> m_controlList = new List<ComboBoxOptionControl>();

        /// <summary>
        /// Both flags are stored here as well as pushed to the controls, because AddControls copies
        /// them onto each new control after every rebuild.
        /// </summary>
        private bool m_bReadOnly = false;
        private bool m_bDisplayUnavailableOptionsInMessageBox = false;
        /// <summary>
        /// create manager
        /// </summary>
        /// <param name="p_optionGroupBox">control that manager will use to display info</param>
        public ComboBoxOptionManager(GroupBox p_optionGroupBox)
        {
            m_optionsGroupBox = p_optionGroupBox;
            m_optionsPanel = new Panel();
            m_optionsPanel.AutoScroll = true;
            m_optionsPanel.VerticalScroll.Enabled = true;
            m_optionsPanel.VerticalScroll.Visible = true;
            m_optionsPanel.HorizontalScroll.Enabled = true;
            m_optionsPanel.HorizontalScroll.Visible = true;

            // Dynamic resizing to current resolution
            float dpiY;
            float scale;
            using (System.Drawing.Graphics graphics = m_optionsGroupBox.CreateGraphics())
            {
                dpiY = graphics.DpiY;
                // Dividing a 96-DPI pixel offset by scale converts it to the current resolution;
                // at 144 DPI scale is about 0.667, so 232 / scale is 348.
                scale = 96f / dpiY;
            }
            // On every resize the group box and panel are sized from the parent form. This handler
            // calls FindForm, so the group box must already sit on a form by then.
            p_optionGroupBox.Resize += new EventHandler((s, a) =>
            {
                Form parent = m_optionsGroupBox.FindForm();
                // Division binds before subtraction, so this is the form height minus the scaled
                // 232, not the whole difference scaled.
                float height = parent.Height - 232 / scale;
                m_optionsGroupBox.Height = (int)height;
                m_optionsGroupBox.Width = parent.Width - 14;

                // The panel is 16 scaled pixels shorter and 16 pixels narrower than the group box.
                height = parent.Height - 248 / scale;
                m_optionsPanel.Size = new Size(parent.Width - 30, (int)height);
                
                // Every child control is stretched to the panel width less 36 pixels.
                foreach (Control c in m_optionsPanel.Controls)
                    c.Width = m_optionsPanel.Width - 36;
            });

            // The panel starts 10 pixels lower than the start position the controls use inside the
            // panel.
            m_optionsPanel.Location = new Point(INITIAL_POSITION_X, INITIAL_POSITION_Y + 10);
            m_optionsGroupBox.Controls.Add(m_optionsPanel);
        }

        internal override RelayType Relay
        {
            get
            {
                return m_relay;
            }
            set
            {
                // AddControls must run before UpdateOrderingNumber, since the refresh reaches only
                // controls already in m_controlList.
                m_relay = value;
                AddControls();
                UpdateOrderingNumber();
            }
        }

        public override bool ReadOnly
        {
            get
            {
                return m_bReadOnly;
            }
            set
            {
                m_bReadOnly = value;

                // Change Read-Only attribute on all cbOptions
                foreach (ComboBoxOptionControl cControlToChange in m_controlList)
                {
                    cControlToChange.ReadOnly = value;
                }
            }
        }
        /// <summary>
        /// Offline is an alias of ReadOnly, so writing it also pushes the flag to every control.
        /// </summary>
        public override bool Offline
        {
            get
            {
                return ReadOnly;
            }
            set
            {
                ReadOnly = value;
            }
        }
        internal override bool DisplayUnavailableOptionsInMessageBox
        {
            get
            {
                return m_bDisplayUnavailableOptionsInMessageBox;
            }
            set
            {
                m_bDisplayUnavailableOptionsInMessageBox = value;

                // Change message box attribute on all cbOptions
                foreach (ComboBoxOptionControl cControlToChange in m_controlList)
                {
                    cControlToChange.DisplayUnavailableOptionsInMessageBox = value;
                }
            }
        }
        /// <summary>
        /// call when an option code changes, to set new basic relay type
        /// </summary>
        internal override void RelayCodeChanged()
        {
            StringBuilder sbMatchString = new StringBuilder();

            foreach (ComboBoxOptionControl control in m_controlList)
            {
                sbMatchString.Append(control.Value);
            }

            string sMatchString = sbMatchString.ToString();
            // Only the first matching relay type is used; if none matches, the current relay and
            // its controls stay as they are.
            foreach (RelayType rt in RelayList)
            {
                if (rt.IsMatchOfBasicRelayType(sMatchString))
                {
                    // Reassigning the same relay would rebuild every control, so the switch and
                    // the notification happen only on a real change.
                    if (Relay != rt)
                    {
                        Relay = rt;
                        NotifyOrderingCodeChanged(rt.CatalogNumber);
                    }
                    break;
                }
            }
        }

        private void UpdateOrderingNumber()
        {
            // update display so that each control matches ordering number
            foreach (ComboBoxOptionControl control in m_controlList)
            {
                control.UpdateDisplay();
            }
        }

        private void AddControls()
        {
            // Clearing first removes the previous relay's controls from both the list and the
            // panel, so a rebuild never duplicates them.
            Clear();
            if (m_relay != null)
            {
                PopulateOrderingCodeFieldList();
                SetControlLocations();

                // add to form
                foreach (ComboBoxOptionControl control in m_controlList)
                {
                    // The ReadOnly and DisplayUnavailableOptionsInMessageBox setters reach only
                    // controls already in the list, so new controls get the current flags here.
                    control.ReadOnly = m_bReadOnly;
                    control.DisplayUnavailableOptionsInMessageBox = m_bDisplayUnavailableOptionsInMessageBox;
                    m_optionsPanel.Controls.Add(control);
                }
            }
        }

        private void Clear()
        {
            m_controlList.Clear();
            m_optionsPanel.Controls.Clear();
        }

        // temporary location to set the correct position of each control
        private void SetControlLocations()
        {
            if (m_controlList.Count > 0)
            {
                Point nextLocation = new Point(INITIAL_POSITION_X, INITIAL_POSITION_Y);

                int tabIndex = 0;
                int controlDistance;

                foreach (ComboBoxOptionControl control in m_controlList)
                {
                    // Tab order follows list order starting at 0, and each control sits below the
                    // previous one; with 21-pixel-high controls they land at Y 4, 28 and 52.
                    control.TabIndex = tabIndex++;
                    control.Location = nextLocation;
                    controlDistance = CONTROL_SEPERATION;
                    nextLocation = new Point(nextLocation.X, nextLocation.Y + control.Height + controlDistance);
                }
            }
        }

        /// <summary>
        /// create the controls for the catalog number fields and options
        /// </summary>
        private void PopulateOrderingCodeFieldList()
        {
            // display catalog number with any 'fixed' catalog number fields
            foreach (RelayTypeField field in this.m_relay.RelayTypeFields)
            {
                // Only field controls receive the manager reference; option controls get just the
                // relay and the option.
                m_controlList.Add(new RelayTypeComboBoxOptionControl(this, m_relay, field));
            }

            // display options that have only one code, and therefore no need for changing
            foreach (CatalogNumberOption option in this.m_relay.Options)
            {
                // The two-argument constructor marks the control fixed when the option is a
                // CatalogNumberOptionFixed.
                m_controlList.Add(new OptionComboBoxOptionControl(this.m_relay, option));
            }
        }
    }
}
