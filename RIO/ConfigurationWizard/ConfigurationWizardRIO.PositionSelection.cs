/*
 * Drives the cascading selection of order-code positions 2 to 10 and of the communication module
 * on the RIO configuration wizard page. Each position handler filters its hardware and software
 * version combos against OrderNumber.asPositionRule and checks rule validity. It then stores the
 * asHwCollection and asSwCollection fields on ConPackUtilitiesRIO.OrderNumber, and either opens
 * the next position or closes this position's versions and every later position when NotConfigStr
 * is chosen. Positions showing INVALID_STRING hold back the Generate button, the Next button and
 * the communication module software combo through InvalidCmbBoxExist, which also paints them
 * yellow. Changing the communication module software version calls OrderCodePageInit with the
 * order code built from the fields, marks positions left blank as invalid, and re-attaches the
 * HW/SW combo events at the end. The enabledControlList and disabledControlList fields are shared
 * by all handlers and are rebuilt on each call before use.
 */
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.Utility;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using Crownwood.DotNetMagic.Forms;
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.PCM.PCMInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    /// <summary>
    /// Launches the wizard based on the instructions in xml.
    /// </summary>
    public partial class ConfigurationWizardRIO : WizardDialog, IPCMConfigurationWizard, IDisposable, IProgressReportingDispatcher
    {

        #region Position 2 Event 

        //Description : position2 drop down change event
        //Parameter   :  
        //              
        //Do's        :  
        //              Calls assortment filter methods 
        //              Enables or disables position 2 and its subsequent positions
        //Don'ts      :  None
        private void cmbPosition2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When IsFromCompositionUpdateTool is true, cmbSWComMod is kept out of the enable list
            // and the button check at the end is skipped, so this handler leaves that combo and
            // the Generate button untouched.
            if (IsFromCompositionUpdateTool())
            {
                // Three combos open up: this position's hardware and software version combos and
                // the next position (3), whose own versions stay closed until position 3 itself is
                // chosen.
                enabledControlList = new List<ComboBox>() { cmbHWPosition2, cmbSWPosition2, cmbPosition3 };
            }
            else
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition2, cmbSWPosition2, cmbPosition3, cmbSWComMod };
            }
            
            // The close list holds this position's two version combos plus the main, HW and SW
            // combos of every later position, 2 + 3 × 8 = 26 in all. cmbPosition2 itself is not in
            // it, so the user can still pick another value.
            disabledControlList = new List<ComboBox>() {cmbHWPosition2, cmbSWPosition2, cmbPosition3, cmbHWPosition3, cmbSWPosition3, cmbPosition4, cmbHWPosition4, cmbSWPosition4, cmbPosition5, cmbHWPosition5, cmbSWPosition5, cmbPosition6, cmbHWPosition6, cmbSWPosition6, cmbPosition7, cmbHWPosition7, cmbSWPosition7, cmbPosition8, cmbHWPosition8, cmbSWPosition8, cmbPosition9, cmbHWPosition9, cmbSWPosition9, cmbPosition10, cmbHWPosition10, cmbSWPosition10 };   
            // The rule names passed here pick the HW and SW filters for position 2. The combos and
            // the shared rule array are passed by ref, so the callee may replace them.
            FilterisedOptions(ref cmbPosition2, ref cmbHWPosition2, ref cmbSWPosition2, "Postion2HW", "Postion2SW", ref ConPackUtilitiesRIO.OrderNumber.asPositionRule);
            // This runs after filtering, so the rule check sees the options that are left after
            // filtering.
            CheckRuleValidity(OrderNumber.FieldType.Position2, ref cmbPosition2);

            // asHwCollection and asSwCollection are read right after the two calls above, so they
            // hold whatever those calls left in them. Moving these assignments before the calls
            // would store the previous position's collections.
            ConPackUtilitiesRIO.OrderNumber.asHWPosition2 = asHwCollection;
            ConPackUtilitiesRIO.OrderNumber.asSWPosition2 = asSwCollection;

            // The comparison ignores case. Any text other than NotConfigStr counts as a choice and
            // opens the next position.
            if (!cmbPosition2.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
            {
                EnabledComboBoxs(ref enabledControlList);
            }
            else
            {
                // color back to normal
                cmbPosition2.BackColor = SystemColors.Window;
                // Clearing position 2 closes everything after it, so no later position can keep a
                // value that depends on an unselected earlier one.
                DisabledComboBoxes(ref disabledControlList);
            }

            if (!IsFromCompositionUpdateTool())
            {
                // InvalidCmbBoxExist is not a pure check. When it returns true it has already set
                // Next to No and painted the invalid positions yellow.
                if (InvalidCmbBoxExist())
                {
                    cmbSWComMod.Enabled = false;
                    btnOrderCodeGenerate.Enabled = false;
                }
                else
                {
                    // A software version list with only one item offers no choice. In that case
                    // the combo's enabled state is left as it was, while Generate is still
                    // enabled.
                    if (cmbSWComMod.Items.Count > 1)
                    {
                        cmbSWComMod.Enabled = true;
                    }
                    btnOrderCodeGenerate.Enabled = true;
                }
            }
        }



        #endregion

        #region Position 3 Events

        //Description : position3 drop down change event
        //Parameter   :  
        //              
        //Do's        :  
        //              Calls assortment filter methods 
        //              Enables or disables position 3 and its subsequent positions
        //Don'ts      :  None
        private void cmbPosition3_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The same pattern as position 2, shifted by one: in the composition update tool
            // cmbSWComMod is left out and the final button check is skipped.
            if (IsFromCompositionUpdateTool())
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition3, cmbSWPosition3, cmbPosition4 };
            }
            else
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition3, cmbSWPosition3, cmbPosition4, cmbSWComMod };
            }

            // 2 version combos for position 3 plus 3 combos for each of positions 4 to 10 give 2 +
            // 3 × 7 = 23 controls closed when position 3 is not configured.
            disabledControlList = new List<ComboBox>() { cmbHWPosition3, cmbSWPosition3, cmbPosition4, cmbHWPosition4, cmbSWPosition4, cmbPosition5, cmbHWPosition5, cmbSWPosition5, cmbPosition6, cmbHWPosition6, cmbSWPosition6, cmbPosition7, cmbHWPosition7, cmbSWPosition7, cmbPosition8, cmbHWPosition8, cmbSWPosition8, cmbPosition9, cmbHWPosition9, cmbSWPosition9, cmbPosition10, cmbHWPosition10, cmbSWPosition10 };
            // This is filtered against the same shared asPositionRule array as every other
            // position, so choices made at earlier positions can narrow what is offered here.
            FilterisedOptions(ref cmbPosition3, ref cmbHWPosition3, ref cmbSWPosition3, "Postion3HW", "Postion3SW", ref ConPackUtilitiesRIO.OrderNumber.asPositionRule);
            CheckRuleValidity(OrderNumber.FieldType.Position3, ref cmbPosition3);

            // This must follow FilterisedOptions and CheckRuleValidity, because the shared
            // collections are only read, not rebuilt, here.
            ConPackUtilitiesRIO.OrderNumber.asHWPosition3 = asHwCollection;
            ConPackUtilitiesRIO.OrderNumber.asSWPosition3 = asSwCollection;

            if (!cmbPosition3.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
            {
                EnabledComboBoxs(ref enabledControlList);
            }
            else
            {
                // color back to normal
                cmbPosition3.BackColor = SystemColors.Window;
                DisabledComboBoxes(ref disabledControlList);
            }

            if (!IsFromCompositionUpdateTool())
            {
                // This check covers all ten positions, not just position 3, so an invalid value
                // further down still keeps Generate off.
                if (InvalidCmbBoxExist())
                {
                    cmbSWComMod.Enabled = false;
                    btnOrderCodeGenerate.Enabled = false;
                }
                else
                {
                    if (cmbSWComMod.Items.Count > 1)
                    {
                        cmbSWComMod.Enabled = true;
                    }
                    btnOrderCodeGenerate.Enabled = true;
                }
            }
        }


        #endregion

        #region Position 4 Event
        //Description : position4 drop down change event
        //Parameter   :  
        //              
        //Do's        :  
        //              Calls assortment filter methods 
        //              Enables or disables position 4 and its subsequent positions
        //Don'ts      :  None
        private void cmbPosition4_SelectedIndexChanged(object sender, EventArgs e)
        {
            // For position 4 the enable list opens its HW and SW versions and position 5.
            if (IsFromCompositionUpdateTool())
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition4, cmbSWPosition4, cmbPosition5 };
            }
            else
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition4, cmbSWPosition4, cmbPosition5, cmbSWComMod };
            }

            // There are 2 + 3 × 6 = 20 controls here: position 4's versions and all combos of
            // positions 5 to 10.
            disabledControlList = new List<ComboBox>() { cmbHWPosition4, cmbSWPosition4, cmbPosition5, cmbHWPosition5, cmbSWPosition5, cmbPosition6, cmbHWPosition6, cmbSWPosition6, cmbPosition7, cmbHWPosition7, cmbSWPosition7, cmbPosition8, cmbHWPosition8, cmbSWPosition8, cmbPosition9, cmbHWPosition9, cmbSWPosition9, cmbPosition10, cmbHWPosition10, cmbSWPosition10 };
            FilterisedOptions(ref cmbPosition4, ref cmbHWPosition4, ref cmbSWPosition4, "Postion4HW", "Postion4SW", ref ConPackUtilitiesRIO.OrderNumber.asPositionRule);
            // The FieldType argument has to match the combo passed with it. Pairing Position4 with
            // another combo would check the wrong field.
            CheckRuleValidity(OrderNumber.FieldType.Position4, ref cmbPosition4);

            // Stores position 4's version collections in the OrderNumber slots for that position,
            // where later order-code steps can read them.
            ConPackUtilitiesRIO.OrderNumber.asHWPosition4 = asHwCollection;
            ConPackUtilitiesRIO.OrderNumber.asSWPosition4 = asSwCollection;

            if (!cmbPosition4.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
            {
                EnabledComboBoxs(ref enabledControlList);
            }
            else
            {
                // color back to normal
                cmbPosition4.BackColor = SystemColors.Window;
                DisabledComboBoxes(ref disabledControlList);
            }

            if (!IsFromCompositionUpdateTool())
            {
                // Generate and cmbSWComMod are only re-enabled when no position from 1 to 10 shows
                // INVALID_STRING.
                if (InvalidCmbBoxExist())
                {
                    cmbSWComMod.Enabled = false;
                    btnOrderCodeGenerate.Enabled = false;
                }
                else
                {
                    if (cmbSWComMod.Items.Count > 1)
                    {
                        cmbSWComMod.Enabled = true;
                    }
                    btnOrderCodeGenerate.Enabled = true;
                }
            }
        }

        #endregion

        #region Position 5 Events

        //Description : position5 drop down change event
        //Parameter   :  
        //              
        //Do's        :  
        //              Calls assortment filter methods 
        //              Enables or disables position 5 and its subsequent positions
        //Don'ts      :  None
        private void cmbPosition5_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Position 5 follows the same cascade. In composition update mode only its versions
            // and position 6 open.
            if (IsFromCompositionUpdateTool())
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition5, cmbSWPosition5, cmbPosition6 };
            }
            else
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition5, cmbSWPosition5, cmbPosition6, cmbSWComMod };
            }

            // There are 2 + 3 × 5 = 17 controls closed when position 5 is set to NotConfigStr.
            disabledControlList = new List<ComboBox>() { cmbHWPosition5, cmbSWPosition5, cmbPosition6, cmbHWPosition6, cmbSWPosition6, cmbPosition7, cmbHWPosition7, cmbSWPosition7, cmbPosition8, cmbHWPosition8, cmbSWPosition8, cmbPosition9, cmbHWPosition9, cmbSWPosition9, cmbPosition10, cmbHWPosition10, cmbSWPosition10 };
            FilterisedOptions(ref cmbPosition5, ref cmbHWPosition5, ref cmbSWPosition5, "Postion5HW", "Postion5SW", ref ConPackUtilitiesRIO.OrderNumber.asPositionRule);
            CheckRuleValidity(OrderNumber.FieldType.Position5, ref cmbPosition5);

            // The HW and SW collections for position 5 are overwritten on every change, so they
            // reflect the latest selection only.
            ConPackUtilitiesRIO.OrderNumber.asHWPosition5 = asHwCollection;
            ConPackUtilitiesRIO.OrderNumber.asSWPosition5 = asSwCollection;

            if (!cmbPosition5.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
            {
                EnabledComboBoxs(ref enabledControlList);
            }
            else
            {
                // color back to normal
                cmbPosition5.BackColor = SystemColors.Window;
                DisabledComboBoxes(ref disabledControlList);
            }

            if (!IsFromCompositionUpdateTool())
            {
                if (InvalidCmbBoxExist())
                {
                    cmbSWComMod.Enabled = false;
                    btnOrderCodeGenerate.Enabled = false;
                }
                else
                {
                    // With two or more items there is a real software version choice, so the combo
                    // is opened for the user.
                    if (cmbSWComMod.Items.Count > 1)
                    {
                        cmbSWComMod.Enabled = true;
                    }
                    btnOrderCodeGenerate.Enabled = true;
                }
            }
        }

        #endregion

        #region Position 6 Event
        //Description : position6 drop down change event
        //Parameter   :  
        //              
        //Do's        :  
        //              Calls assortment filter methods 
        //              Enables or disables position 6 and its subsequent positions
        //Don'ts      :  None
        private void cmbPosition6_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Position 6 opens its own versions and position 7 when it holds a configured value.
            if (IsFromCompositionUpdateTool())
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition6, cmbSWPosition6, cmbPosition7 };
            }
            else
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition6, cmbSWPosition6, cmbPosition7, cmbSWComMod };
            }

            // There are 2 + 3 × 4 = 14 controls: position 6's versions and the main, HW and SW
            // combos of positions 7 to 10.
            disabledControlList = new List<ComboBox>() { cmbHWPosition6, cmbSWPosition6, cmbPosition7, cmbHWPosition7, cmbSWPosition7, cmbPosition8, cmbHWPosition8, cmbSWPosition8, cmbPosition9, cmbHWPosition9, cmbSWPosition9, cmbPosition10, cmbHWPosition10, cmbSWPosition10 };
            FilterisedOptions(ref cmbPosition6, ref cmbHWPosition6, ref cmbSWPosition6, "Postion6HW", "Postion6SW", ref ConPackUtilitiesRIO.OrderNumber.asPositionRule);
            CheckRuleValidity(OrderNumber.FieldType.Position6, ref cmbPosition6);

            // This assignment order (HW, then SW) mirrors the other positions and has no
            // dependency between the two lines.
            ConPackUtilitiesRIO.OrderNumber.asHWPosition6 = asHwCollection;
            ConPackUtilitiesRIO.OrderNumber.asSWPosition6 = asSwCollection;

            if (!cmbPosition6.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
            {
                EnabledComboBoxs(ref enabledControlList);
            }
            else
            {
                // color back to normal
                cmbPosition6.BackColor = SystemColors.Window;
                DisabledComboBoxes(ref disabledControlList);
            }

            if (!IsFromCompositionUpdateTool())
            {
                // If any position is invalid, the communication module software combo is locked so
                // the order code cannot be rebuilt from an invalid state.
                if (InvalidCmbBoxExist())
                {
                    cmbSWComMod.Enabled = false;
                    btnOrderCodeGenerate.Enabled = false;
                }
                else
                {
                    if (cmbSWComMod.Items.Count > 1)
                    {
                        cmbSWComMod.Enabled = true;
                    }
                    btnOrderCodeGenerate.Enabled = true;
                }
            }
        }

        #endregion

        #region Position 7 Event
        //Description : position7 drop down change event
        //Parameter   :  
        //              
        //Do's        :  
        //              Calls assortment filter methods 
        //              Enables or disables position 7 and its subsequent positions
        //Don'ts      :  None
        private void cmbPosition7_SelectedIndexChanged(object sender, EventArgs e)
        {
            // For position 7 the enable list is its two version combos, position 8 and, outside
            // the composition update tool, cmbSWComMod.
            if (IsFromCompositionUpdateTool())
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition7, cmbSWPosition7, cmbPosition8 };
            }
            else
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition7, cmbSWPosition7, cmbPosition8, cmbSWComMod };
            }

            // For example, choosing NotConfigStr at position 7 closes 2 + 3 × 3 = 11 combos,
            // positions 8 to 10 among them.
            disabledControlList = new List<ComboBox>() { cmbHWPosition7, cmbSWPosition7, cmbPosition8, cmbHWPosition8, cmbSWPosition8, cmbPosition9, cmbHWPosition9, cmbSWPosition9, cmbPosition10, cmbHWPosition10, cmbSWPosition10 };

            // Rule names follow the pattern "Postion" + number + "HW"/"SW", as for every other
            // position, and must match the names the filter expects.
            FilterisedOptions(ref cmbPosition7, ref cmbHWPosition7, ref cmbSWPosition7, "Postion7HW", "Postion7SW", ref ConPackUtilitiesRIO.OrderNumber.asPositionRule);
            CheckRuleValidity(OrderNumber.FieldType.Position7, ref cmbPosition7);

            ConPackUtilitiesRIO.OrderNumber.asHWPosition7 = asHwCollection;
            ConPackUtilitiesRIO.OrderNumber.asSWPosition7 = asSwCollection;

            if (!cmbPosition7.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
            {
                EnabledComboBoxs(ref enabledControlList);
            }
            else
            {
                // color back to normal
                cmbPosition7.BackColor = SystemColors.Window;
                // Only position 7's versions and later positions are closed; positions 1 to 6 keep
                // their state.
                DisabledComboBoxes(ref disabledControlList);
            }

            if (!IsFromCompositionUpdateTool())
            {
                if (InvalidCmbBoxExist())
                {
                    cmbSWComMod.Enabled = false;
                    btnOrderCodeGenerate.Enabled = false;
                }
                else
                {
                    if (cmbSWComMod.Items.Count > 1)
                    {
                        cmbSWComMod.Enabled = true;
                    }
                    btnOrderCodeGenerate.Enabled = true;
                }
            }
        }
        #endregion

        #region Position 8 Events
        //Description : position8 drop down change event
        //Parameter   :  
        //              
        //Do's        :  
        //              Calls assortment filter methods 
        //              Enables or disables position 8 and its subsequent positions
        //Don'ts      :  None
        private void cmbPosition8_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Position 8 opens its versions and position 9 when configured.
            if (IsFromCompositionUpdateTool())
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition8, cmbSWPosition8, cmbPosition9 };
            }
            else
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition8, cmbSWPosition8, cmbPosition9, cmbSWComMod };
            }

            // 2 + 3 × 2 = 8 combos are closed: position 8's versions and everything for positions
            // 9 and 10.
            disabledControlList = new List<ComboBox>() { cmbHWPosition8, cmbSWPosition8, cmbPosition9, cmbHWPosition9, cmbSWPosition9, cmbPosition10, cmbHWPosition10, cmbSWPosition10 };
            FilterisedOptions(ref cmbPosition8, ref cmbHWPosition8, ref cmbSWPosition8, "Postion8HW", "Postion8SW", ref ConPackUtilitiesRIO.OrderNumber.asPositionRule);
            CheckRuleValidity(OrderNumber.FieldType.Position8, ref cmbPosition8);

            // Stores position 8's filtered collections for use when the order code is built.
            ConPackUtilitiesRIO.OrderNumber.asHWPosition8 = asHwCollection;
            ConPackUtilitiesRIO.OrderNumber.asSWPosition8 = asSwCollection;

            if (!cmbPosition8.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
            {
                EnabledComboBoxs(ref enabledControlList);
            }
            else
            {
                // color back to normal
                cmbPosition8.BackColor = SystemColors.Window;
                DisabledComboBoxes(ref disabledControlList);
            }

            if (!IsFromCompositionUpdateTool())
            {
                // The same gate as in the other handlers is repeated here so the buttons reflect
                // the new state right after this position changes.
                if (InvalidCmbBoxExist())
                {
                    cmbSWComMod.Enabled = false;
                    btnOrderCodeGenerate.Enabled = false;
                }
                else
                {
                    if (cmbSWComMod.Items.Count > 1)
                    {
                        cmbSWComMod.Enabled = true;
                    }
                    btnOrderCodeGenerate.Enabled = true;
                }
            }
        }


        #endregion

        #region Position 9 Events
        //Description : position9 drop down change event
        //Parameter   :  
        //              
        //Do's        :  
        //              Calls assortment filter methods 
        //              Enables or disables position 9 and its subsequent positions
        //Don'ts      :  None
        private void cmbPosition9_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Position 9 opens its versions and the last position, 10.
            if (IsFromCompositionUpdateTool())
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition9, cmbSWPosition9, cmbPosition10 };
            }
            else
            {
                enabledControlList = new List<ComboBox>() { cmbHWPosition9, cmbSWPosition9, cmbPosition10, cmbSWComMod };
            }

            // Only 2 + 3 × 1 = 5 combos remain to close: position 9's versions and position 10
            // with its versions.
            disabledControlList = new List<ComboBox>() { cmbHWPosition9, cmbSWPosition9, cmbPosition10, cmbHWPosition10, cmbSWPosition10 };
            FilterisedOptions(ref cmbPosition9, ref cmbHWPosition9, ref cmbSWPosition9, "Postion9HW", "Postion9SW", ref ConPackUtilitiesRIO.OrderNumber.asPositionRule);
            CheckRuleValidity(OrderNumber.FieldType.Position9, ref cmbPosition9);

            // Stores position 9's filtered collections.
            ConPackUtilitiesRIO.OrderNumber.asHWPosition9 = asHwCollection;
            ConPackUtilitiesRIO.OrderNumber.asSWPosition9 = asSwCollection;

            if (!cmbPosition9.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
            {
                EnabledComboBoxs(ref enabledControlList);
            }
            else
            {
                // color back to normal
                cmbPosition9.BackColor = SystemColors.Window;
                DisabledComboBoxes(ref disabledControlList);
            }

            if (!IsFromCompositionUpdateTool())
            {
                // If nothing is invalid, Generate is re-enabled even when later positions are
                // still unconfigured.
                if (InvalidCmbBoxExist())
                {
                    cmbSWComMod.Enabled = false;
                    btnOrderCodeGenerate.Enabled = false;
                }
                else
                {
                    if (cmbSWComMod.Items.Count > 1)
                    {
                        cmbSWComMod.Enabled = true;
                    }
                    btnOrderCodeGenerate.Enabled = true;
                }
            }
        }

        #endregion

        #region Position 10 Events

        //Description : position 10 drop down change event
        //Parameter   :  
        //              
        //Do's        :  
        //              Calls assortment filter methods 
        //              Enables or disables the versions of position 10
        //Don'ts      :  None
        private void cmbPosition10_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Position 10 is the last one, so there is no next position to open: only its own
            // versions and, outside the composition update tool, cmbSWComMod.
            if (IsFromCompositionUpdateTool())
                enabledControlList = new List<ComboBox>() { cmbHWPosition10, cmbSWPosition10 };
            else
                enabledControlList = new List<ComboBox>() { cmbHWPosition10, cmbSWPosition10, cmbSWComMod };

            // With no later positions, the close list is just position 10's two version combos.
            disabledControlList = new List<ComboBox>() { cmbHWPosition10, cmbSWPosition10 };
            // This is filtered against the same shared rule array as positions 2 to 9.
            FilterisedOptions(ref cmbPosition10, ref cmbHWPosition10, ref cmbSWPosition10, "Postion10HW", "Postion10SW", ref ConPackUtilitiesRIO.OrderNumber.asPositionRule);
            CheckRuleValidity(OrderNumber.FieldType.Position10, ref cmbPosition10);

            // Stores position 10's filtered HW and SW collections.
            ConPackUtilitiesRIO.OrderNumber.asHWPosition10 = asHwCollection;
            ConPackUtilitiesRIO.OrderNumber.asSWPosition10 = asSwCollection;

            if (!cmbPosition10.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
            {
                EnabledComboBoxs(ref enabledControlList);
            }
            else
            {
                // color back to normal
                cmbPosition10.BackColor = SystemColors.Window;
                DisabledComboBoxes(ref disabledControlList);
            }

            if (!IsFromCompositionUpdateTool())
            {
                // As in the other handlers, this final check covers all ten positions.
                if (InvalidCmbBoxExist())
                {
                    cmbSWComMod.Enabled = false;
                    btnOrderCodeGenerate.Enabled = false;
                }
                else
                {
                    if (cmbSWComMod.Items.Count > 1)
                    {
                        cmbSWComMod.Enabled = true;
                    }
                    btnOrderCodeGenerate.Enabled = true;
                }
            }
        }
        #endregion

        #region CMB Events
        //Description : communication module drop down change event
        //Parameter   :  
        //              
        //Do's        :  
        //              Reads the maximum IO channels of the selected module
        //              Calls assortment filter methods 
        //              Reselects the software version after filtering
        //Don'ts      :  None
        private void cmbComMod_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The value is read from the selected item of cmbSWComMod, not cmbComMod. If
                // nothing is selected, the cast yields null and reading Value throws into the
                // catch below.
                string value = ((OrderDisplayValuePair)cmbSWComMod.SelectedItem).Value;
                // The software version handler is detached so that the changes made to cmbSWComMod
                // below, including the SelectedValue assignment, do not trigger its
                // OrderCodePageInit rebuild.
                this.cmbSWComMod.SelectedIndexChanged -= new System.EventHandler(this.cmbSWComMod_SelectedIndexChanged);

                // For example, a value of A1 gives
                // //ProductTypeCode/Configurations/Configuration[@CommunicationModule='A1']/IOModules.
                xPath = @"//ProductTypeCode/Configurations/Configuration[@CommunicationModule='" + value + "']/IOModules";
                xNode = ConPackUtilitiesRIO.OrderNumber.Get_ProductTypeCodePage_XmlDoc().SelectSingleNode(xPath);
                // If no configuration matches the value, maxIo keeps whatever it held before.
                if (xNode != null)
                {
                    // A missing or non-numeric maxChannels attribute throws here. The catch then
                    // shows a failure message, and filtering is skipped for this change.
                    maxIo = int.Parse(xNode.Attributes["maxChannels"].Value.ToString());
                }

                // The communication module is filtered with its own rule array, asCommModRule, and
                // not the position rule array.
                FilterisedOptions(ref cmbComMod, ref cmbHWComMod, ref cmbSWComMod, "CommunicationModuleHW", "CommunicationModuleSW", ref ConPackUtilitiesRIO.OrderNumber.asCommModRule);
                CheckRuleValidity(OrderNumber.FieldType.CommunicationModule, ref cmbComMod);

                // Stores the communication module's HW and SW collections in OrderNumber after
                // filtering and the rule check, as the position handlers do for their positions.
                ConPackUtilitiesRIO.OrderNumber.asHWCommunicationModule = asHwCollection;
                ConPackUtilitiesRIO.OrderNumber.asSWCommunicationModule = asSwCollection;

                cmbSWComMod.SelectedValue = value; // Reselect the same value after updating the combo.
                // The handler is attached again only after the reselection above, so that
                // restoring the value does not start a rebuild.
                this.cmbSWComMod.SelectedIndexChanged += new System.EventHandler(this.cmbSWComMod_SelectedIndexChanged);
            }
            catch (Exception ex) { new PCMToolMessage("cmbComMod_SelectedIndexChanged : " + ex.Message, Category.Failure); }
            finally{ SetGenerateAndNextButtonEnabledProperty(); }
        }


        //Description : communication module software version drop down change event
        //Parameter   :  
        //              
        //Do's        :  
        //              Call OrderCodePageInit function for regenerating the options 
        //              in the ordercode
        //              filling the comboboxes with new assorted options
        //Don'ts      :  None
        //Modified On :  11-Dec-2009
        private void cmbSWComMod_SelectedIndexChanged(object sender, EventArgs e)
        {
            string currentCommMod = string.Empty;
            string currentCommModFromOrderCode = string.Empty;
            string currentSWCommMod = string.Empty;
            string value = string.Empty;
            try
            {
                // In online editing mode the whole rebuild is skipped, and only the event
                // re-attachment in finally takes place.
                if (!onlinePathSelected) // Not in online editing mode
                {
                    // This reads the OrderCode property currently stored on the object, not the
                    // code shown in the fields.
                    currentCommMod = nso.Dso.GetPropertyValue("OrderCode").ToString();
                    // The character is only taken when the stored code has exactly
                    // ORDER_CODE_LENGTH characters, which keeps Substring(8, 1) within range.
                    if (!currentCommMod.Equals(string.Empty, StringComparison.InvariantCultureIgnoreCase) && currentCommMod.Length == ConPackUtilitiesRIO.ORDER_CODE_LENGTH)
                    {
                        // Takes the single character at index 8, which is the ninth character of
                        // the stored code.
                        currentCommModFromOrderCode = currentCommMod.Substring(8, 1);
                    }
                    value = ((OrderDisplayValuePair)cmbSWComMod.SelectedItem).Value;
                    // The order code is built from the current combo values, so it includes the
                    // newly selected software version.
                    String orderCode = this.GetOrderCodeFromFields();

                    // OrderCodePageInit is passed false and the current synchronization context,
                    // so the page is refilled from the built code on this thread's context.
                    OrderCodePageInit( orderCode, false, SynchronizationContext.Current );

                    // After the refill, any position whose text came back blank is marked invalid.
                    // Position 1 is included although it has no handler here.
                    CheckCmbBoxValue(cmbPosition1);
                    CheckCmbBoxValue(cmbPosition2);
                    CheckCmbBoxValue(cmbPosition3);
                    CheckCmbBoxValue(cmbPosition4);
                    CheckCmbBoxValue(cmbPosition5);
                    CheckCmbBoxValue(cmbPosition6);
                    CheckCmbBoxValue(cmbPosition7);
                    CheckCmbBoxValue(cmbPosition8);
                    CheckCmbBoxValue(cmbPosition9);
                    CheckCmbBoxValue(cmbPosition10);
                    
                    // InvalidCmbBoxExist must run after the CheckCmbBoxValue calls, because those
                    // calls are what put INVALID_STRING into blank positions.
                    if (!InvalidCmbBoxExist())
                    {
                        // With nothing invalid, Generate and Next are only enabled once position 1
                        // has a configured value. Otherwise the buttons are left as they were.
                        if (!cmbPosition1.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                        {
                            btnOrderCodeGenerate.Enabled = true;
                            parentWizard.EnableNextButton = Status.Yes;
                        }
                    }
                    else
                    {
                        // Next is turned off explicitly when the first position itself is invalid.
                        if (cmbPosition1.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase))
                        {
                            parentWizard.EnableNextButton = Status.No;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Two messages are raised: the technical exception text, followed by the localized
                // UnableToUpdateCompositionPage text from the resource manager.
                new PCMToolMessage("cmbSWComMod_SelectedIndexChanged: " + ex.Message, Category.Failure);
                new PCMToolMessage( resourceManager.GetString("UnableToUpdateCompositionPage"), Category.Failure );
            }
            finally {
                // This is in finally, so the HW/SW combo events are attached again even after a
                // failure or in online mode.
                AddHwSwComboBoxSICEvents(SynchronizationContext.Current);
            }
            
        }

        /// <summary>
        /// Turns a blank position into a visible invalid one: it opens the combo so the user can
        /// fix it, sets INVALID_STRING, paints it yellow, and locks the communication module
        /// software combo and Generate. Non-blank combos are left unchanged.
        /// </summary>
        private void CheckCmbBoxValue(ComboBox cmbBox)
        {
            if (cmbBox.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
            {
                cmbBox.Enabled = true;
                // Writing INVALID_STRING into Text is what lets InvalidCmbBoxExist find this combo
                // later, because that method compares Text only.
                cmbBox.Text = INVALID_STRING;
                cmbBox.BackColor = Color.Yellow;
                cmbSWComMod.Enabled = false;
                btnOrderCodeGenerate.Enabled = false;
            }
        }




        /// <summary>
        /// Returns true if any of positions 1 to 10 shows INVALID_STRING, ignoring case. Before
        /// returning true it sets Next to No and, for each invalid position, paints it yellow and
        /// disables Generate. On false it changes nothing.
        /// </summary>
        private bool InvalidCmbBoxExist()
        {
            if (cmbPosition1.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase) ||
                cmbPosition2.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase) ||
                cmbPosition3.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase) ||
                cmbPosition4.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase) ||
                cmbPosition5.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase) ||
                cmbPosition6.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase) ||
                cmbPosition7.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase) ||
                cmbPosition8.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase) ||
                cmbPosition9.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase) ||
                cmbPosition10.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase))
            {
                // Next is turned off as soon as a single invalid position is found.
                parentWizard.EnableNextButton = Status.No;
                // Each position is checked on its own, so two invalid positions, for example 3 and
                // 7, both turn yellow.
                if (cmbPosition1.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition1.BackColor = Color.Yellow;
                    btnOrderCodeGenerate.Enabled = false;
                }
                if (cmbPosition2.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition2.BackColor = Color.Yellow;
                    btnOrderCodeGenerate.Enabled = false;
                }
                if (cmbPosition3.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition3.BackColor = Color.Yellow;
                    btnOrderCodeGenerate.Enabled = false;
                }
                if (cmbPosition4.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition4.BackColor = Color.Yellow;
                    btnOrderCodeGenerate.Enabled = false;
                }
                if (cmbPosition5.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition5.BackColor = Color.Yellow;
                    btnOrderCodeGenerate.Enabled = false;
                }
                if (cmbPosition6.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition6.BackColor = Color.Yellow;
                    btnOrderCodeGenerate.Enabled = false;
                }
                if (cmbPosition7.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition7.BackColor = Color.Yellow;
                    btnOrderCodeGenerate.Enabled = false;
                }
                if (cmbPosition8.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition8.BackColor = Color.Yellow;
                    btnOrderCodeGenerate.Enabled = false;
                }
                if (cmbPosition9.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition9.BackColor = Color.Yellow;
                    btnOrderCodeGenerate.Enabled = false;
                }
                if (cmbPosition10.Text.Equals(INVALID_STRING, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition10.BackColor = Color.Yellow;
                    btnOrderCodeGenerate.Enabled = false;
                }

                // Callers rely on the side effects above having already been applied when this
                // returns true.
                return true;
            }
            else
                return false;
        }
        #endregion

        #region SW Position  SIC events
        /// <summary>
        /// Shared handler for the software version combos. Each change only recomputes whether
        /// Generate and Next may be enabled, with no filtering.
        /// </summary>
        private void SwComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetGenerateAndNextButtonEnabledProperty();
        }
        #endregion
    }
}
