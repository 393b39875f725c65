/*
 * Copies the stored indices in ConPackUtilitiesRIO.OrderNumber into the wizard's combo boxes.
 * There is one group of three boxes per slot: the two power supplies, the communication module and
 * positions one to ten. In each group the plain box always receives its index, while the HW and SW
 * boxes receive theirs only when it is not -1 and otherwise get NotConfigStr as their Text. Both
 * overloads make the same assignments in the same order, between a call to
 * RemoveModuleTypeSICEvents before and AddModuleTypeSICEvents after. The second overload runs the
 * assignments through a SynchronizationContext, while the two event calls stay on the caller's
 * thread.
 */
using System.Windows.Forms;
using Crownwood.DotNetMagic.Forms;
using System.Diagnostics.CodeAnalysis;
using DRAVEVIO.PCM;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using System.Threading;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
	public partial class ConfigurationWizardRIO : WizardDialog, IPCMConfigurationWizard, IProgressReportingDispatcher
    {
        /// <summary>
        /// Writes all 39 boxes (13 slots times plain, HW and SW) directly on the current thread, so
        /// it has to be called from the thread that owns the form's controls. Callers on another
        /// thread use the overload that takes a SynchronizationContext. Each assignment reads one
        /// OrderNumber field and writes one box, so no step depends on a value produced by an
        /// earlier step.
        /// </summary>
        private void SetOrderNumberToComboBoxes()
        {
            // Setting SelectedIndex raises the combo's SelectedIndexChanged event. All assignments
            // below sit between this call and AddModuleTypeSICEvents, so whatever these calls
            // detach and reattach is not in place while the boxes are being filled from stored
            // data.
            this.RemoveModuleTypeSICEvents();

            // The plain box takes its index with no check. A value of -1 clears the selection, and
            // any value below -1 or at or past the item count makes the ComboBox throw
            // ArgumentOutOfRangeException. For example, with four items, 3 selects the last item
            // and 4 throws.
            this.cmbPowerSupply2.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.PowerSupply2;
            // For the HW and SW boxes, -1 marks the value as not configured. Instead of clearing
            // the selection through index -1, the box is given NotConfigStr as its Text. For
            // example, HWPowerSupply2 = 1 selects the second item, while -1 takes the else branch.
            if (ConPackUtilitiesRIO.OrderNumber.HWPowerSupply2 != -1)
            {
                this.cmbHWPowerSupply2.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPowerSupply2;
            }
            else
            {
                // Only Text is assigned on this branch. The stored value itself is not changed, so
                // OrderNumber still holds -1 for this slot after the box is filled.
                this.cmbHWPowerSupply2.Text = NotConfigStr;
            }
            // The SW value is tested on its own, apart from HW. A slot can therefore end up with a
            // selected hardware entry beside NotConfigStr for software, or the reverse.
            if (ConPackUtilitiesRIO.OrderNumber.SWPowerSupply2 != -1)
            {
                this.cmbSWPowerSupply2.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPowerSupply2;
            }
            else
            {
                this.cmbSWPowerSupply2.Text = NotConfigStr;
            }
            // Power supply 1 is filled after power supply 2. Since each assignment stands alone,
            // this order does not affect the final state of the boxes; it only decides the
            // sequence in which any handler still attached sees the changes.
            this.cmbPowerSupply1.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.PowerSupply1;
            if (ConPackUtilitiesRIO.OrderNumber.HWPowerSupply1 != -1)
            {
                this.cmbHWPowerSupply1.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPowerSupply1;
            }
            else
            {
                this.cmbHWPowerSupply1.Text = NotConfigStr;
            }
            if (ConPackUtilitiesRIO.OrderNumber.SWPowerSupply1 != -1)
            {
                this.cmbSWPowerSupply1.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPowerSupply1;
            }
            else
            {
                this.cmbSWPowerSupply1.Text = NotConfigStr;
            }
            // The communication module follows the same three-box pattern, but under shortened box
            // names (cmbComMod, cmbHWComMod, cmbSWComMod) that differ from its OrderNumber field
            // names. When a slot is added or renamed, the box names and the three OrderNumber
            // fields must be matched by hand in both overloads.
            this.cmbComMod.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.CommunicationModule;
            if (ConPackUtilitiesRIO.OrderNumber.HWCommunicationModule != -1)
            {
                this.cmbHWComMod.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWCommunicationModule;
            }
            else
            {
                this.cmbHWComMod.Text = NotConfigStr;
            }
            if (ConPackUtilitiesRIO.OrderNumber.SWCommunicationModule != -1)
            {
                this.cmbSWComMod.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWCommunicationModule;
            }
            else
            {
                this.cmbSWComMod.Text = NotConfigStr;
            }
            // Positions 1 to 10 follow, each with the same triple. PositionN feeds cmbPositionN,
            // HWPositionN feeds cmbHWPositionN and SWPositionN feeds cmbSWPositionN, with the -1
            // rule applied only to the HW and SW values.
            this.cmbPosition1.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position1;
            if (ConPackUtilitiesRIO.OrderNumber.HWPosition1 != -1)
            {
                this.cmbHWPosition1.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition1;
            }
            else
            {
                this.cmbHWPosition1.Text = NotConfigStr;
            }
            if (ConPackUtilitiesRIO.OrderNumber.SWPosition1 != -1)
            {
                this.cmbSWPosition1.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition1;
            }
            else
            {
                this.cmbSWPosition1.Text = NotConfigStr;
            }
            // Position 2 repeats the position 1 steps. A plain index of -1 here simply leaves
            // cmbPosition2 with no selection, because only the HW and SW boxes have the
            // NotConfigStr fallback.
            this.cmbPosition2.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position2;
            if (ConPackUtilitiesRIO.OrderNumber.HWPosition2 != -1)
            {
                this.cmbHWPosition2.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition2;
            }
            else
            {
                this.cmbHWPosition2.Text = NotConfigStr;
            }
            if (ConPackUtilitiesRIO.OrderNumber.SWPosition2 != -1)
            {
                this.cmbSWPosition2.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition2;
            }
            else
            {
                this.cmbSWPosition2.Text = NotConfigStr;
            }
            this.cmbPosition3.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position3;
            if (ConPackUtilitiesRIO.OrderNumber.HWPosition3 != -1)
            {
                this.cmbHWPosition3.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition3;
            }
            else
            {
                this.cmbHWPosition3.Text = NotConfigStr;
            }
            if (ConPackUtilitiesRIO.OrderNumber.SWPosition3 != -1)
            {
                this.cmbSWPosition3.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition3;
            }
            else
            {
                this.cmbSWPosition3.Text = NotConfigStr;
            }
            this.cmbPosition4.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position4;
            if (ConPackUtilitiesRIO.OrderNumber.HWPosition4 != -1)
            {
                this.cmbHWPosition4.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition4;
            }
            else
            {
                this.cmbHWPosition4.Text = NotConfigStr;
            }
            if (ConPackUtilitiesRIO.OrderNumber.SWPosition4 != -1)
            {
                this.cmbSWPosition4.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition4;
            }
            else
            {
                this.cmbSWPosition4.Text = NotConfigStr;
            }
            this.cmbPosition5.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position5;
            if (ConPackUtilitiesRIO.OrderNumber.HWPosition5 != -1)
            {
                this.cmbHWPosition5.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition5;
            }
            else
            {
                this.cmbHWPosition5.Text = NotConfigStr;
            }
            if (ConPackUtilitiesRIO.OrderNumber.SWPosition5 != -1)
            {
                this.cmbSWPosition5.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition5;
            }
            else
            {
                this.cmbSWPosition5.Text = NotConfigStr;
            }
            this.cmbPosition6.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position6;
            if (ConPackUtilitiesRIO.OrderNumber.HWPosition6 != -1)
            {
                this.cmbHWPosition6.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition6;
            }
            else
            {
                this.cmbHWPosition6.Text = NotConfigStr;
            }
            if (ConPackUtilitiesRIO.OrderNumber.SWPosition6 != -1)
            {
                this.cmbSWPosition6.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition6;
            }
            else
            {
                this.cmbSWPosition6.Text = NotConfigStr;
            }
            this.cmbPosition7.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position7;
            if (ConPackUtilitiesRIO.OrderNumber.HWPosition7 != -1)
            {
                this.cmbHWPosition7.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition7;
            }
            else
            {
                this.cmbHWPosition7.Text = NotConfigStr;
            }
            if (ConPackUtilitiesRIO.OrderNumber.SWPosition7 != -1)
            {
                this.cmbSWPosition7.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition7;
            }
            else
            {
                this.cmbSWPosition7.Text = NotConfigStr;
            }
            this.cmbPosition8.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position8;
            if (ConPackUtilitiesRIO.OrderNumber.HWPosition8 != -1)
            {
                this.cmbHWPosition8.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition8;
            }
            else
            {
                this.cmbHWPosition8.Text = NotConfigStr;
            }
            if (ConPackUtilitiesRIO.OrderNumber.SWPosition8 != -1)
            {
                this.cmbSWPosition8.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition8;
            }
            else
            {
                this.cmbSWPosition8.Text = NotConfigStr;
            }
            this.cmbPosition9.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position9;
            if (ConPackUtilitiesRIO.OrderNumber.HWPosition9 != -1)
            {
                this.cmbHWPosition9.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition9;
            }
            else
            {
                this.cmbHWPosition9.Text = NotConfigStr;
            }
            if (ConPackUtilitiesRIO.OrderNumber.SWPosition9 != -1)
            {
                this.cmbSWPosition9.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition9;
            }
            else
            {
                this.cmbSWPosition9.Text = NotConfigStr;
            }
            // Position 10 is the last of the 13 slots. After its SW box is written, every one of
            // the 39 boxes has either a selected index or the NotConfigStr text.
            this.cmbPosition10.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position10;
            if (ConPackUtilitiesRIO.OrderNumber.HWPosition10 != -1)
            {
                this.cmbHWPosition10.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition10;
            }
            else
            {
                this.cmbHWPosition10.Text = NotConfigStr;
            }
            if (ConPackUtilitiesRIO.OrderNumber.SWPosition10 != -1)
            {
                this.cmbSWPosition10.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition10;
            }
            else
            {
                this.cmbSWPosition10.Text = NotConfigStr;
            }

            // This runs only after every assignment above has finished. An exception from any
            // assignment, such as an out-of-range index, leaves the method before this line.
            this.AddModuleTypeSICEvents();
        }

        // SetOrderNumberToComboBoxes() overloaded method that sets the combo boxes on the UI thread
        private void SetOrderNumberToComboBoxes(SynchronizationContext uiThreadContext)
        {
            // This call runs on the caller's thread, outside the Send block, and before any box is
            // touched. uiThreadContext must not be null; a null context fails at the Send call
            // below, after this call has already run.
            RemoveModuleTypeSICEvents();

            // Send waits until the delegate has run on the context's thread, so every box is
            // filled before AddModuleTypeSICEvents is reached. An asynchronous Post would return
            // at once and let that call run before the boxes change. The lambda uses the captured
            // this and the static OrderNumber, so it passes null as the unused state argument.
            uiThreadContext.Send(state =>
            {
                // These are the same assignments, in the same order and with the same -1 rule, as
                // in the parameterless overload. Any change to a slot, box name or fallback must
                // be made in both bodies to keep them in step.
                this.cmbPowerSupply2.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.PowerSupply2;
                if (ConPackUtilitiesRIO.OrderNumber.HWPowerSupply2 != -1)
                {
                    this.cmbHWPowerSupply2.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPowerSupply2;
                }
                else
                {
                    this.cmbHWPowerSupply2.Text = NotConfigStr;
                }
                if (ConPackUtilitiesRIO.OrderNumber.SWPowerSupply2 != -1)
                {
                    this.cmbSWPowerSupply2.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPowerSupply2;
                }
                else
                {
                    this.cmbSWPowerSupply2.Text = NotConfigStr;
                }
                this.cmbPowerSupply1.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.PowerSupply1;
                if (ConPackUtilitiesRIO.OrderNumber.HWPowerSupply1 != -1)
                {
                    this.cmbHWPowerSupply1.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPowerSupply1;
                }
                else
                {
                    this.cmbHWPowerSupply1.Text = NotConfigStr;
                }
                if (ConPackUtilitiesRIO.OrderNumber.SWPowerSupply1 != -1)
                {
                    this.cmbSWPowerSupply1.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPowerSupply1;
                }
                else
                {
                    this.cmbSWPowerSupply1.Text = NotConfigStr;
                }
                this.cmbComMod.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.CommunicationModule;
                if (ConPackUtilitiesRIO.OrderNumber.HWCommunicationModule != -1)
                {
                    this.cmbHWComMod.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWCommunicationModule;
                }
                else
                {
                    this.cmbHWComMod.Text = NotConfigStr;
                }
                if (ConPackUtilitiesRIO.OrderNumber.SWCommunicationModule != -1)
                {
                    this.cmbSWComMod.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWCommunicationModule;
                }
                else
                {
                    this.cmbSWComMod.Text = NotConfigStr;
                }
                // Position 1 inside the delegate is handled as in the other overload. The plain
                // index is assigned unchecked, and the HW and SW values fall back to NotConfigStr
                // when they are -1.
                this.cmbPosition1.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position1;
                if (ConPackUtilitiesRIO.OrderNumber.HWPosition1 != -1)
                {
                    this.cmbHWPosition1.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition1;
                }
                else
                {
                    this.cmbHWPosition1.Text = NotConfigStr;
                }
                if (ConPackUtilitiesRIO.OrderNumber.SWPosition1 != -1)
                {
                    this.cmbSWPosition1.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition1;
                }
                else
                {
                    this.cmbSWPosition1.Text = NotConfigStr;
                }
                this.cmbPosition2.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position2;
                if (ConPackUtilitiesRIO.OrderNumber.HWPosition2 != -1)
                {
                    this.cmbHWPosition2.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition2;
                }
                else
                {
                    this.cmbHWPosition2.Text = NotConfigStr;
                }
                if (ConPackUtilitiesRIO.OrderNumber.SWPosition2 != -1)
                {
                    this.cmbSWPosition2.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition2;
                }
                else
                {
                    this.cmbSWPosition2.Text = NotConfigStr;
                }
                this.cmbPosition3.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position3;
                if (ConPackUtilitiesRIO.OrderNumber.HWPosition3 != -1)
                {
                    this.cmbHWPosition3.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition3;
                }
                else
                {
                    this.cmbHWPosition3.Text = NotConfigStr;
                }
                if (ConPackUtilitiesRIO.OrderNumber.SWPosition3 != -1)
                {
                    this.cmbSWPosition3.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition3;
                }
                else
                {
                    this.cmbSWPosition3.Text = NotConfigStr;
                }
                this.cmbPosition4.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position4;
                if (ConPackUtilitiesRIO.OrderNumber.HWPosition4 != -1)
                {
                    this.cmbHWPosition4.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition4;
                }
                else
                {
                    this.cmbHWPosition4.Text = NotConfigStr;
                }
                if (ConPackUtilitiesRIO.OrderNumber.SWPosition4 != -1)
                {
                    this.cmbSWPosition4.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition4;
                }
                else
                {
                    this.cmbSWPosition4.Text = NotConfigStr;
                }
                this.cmbPosition5.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position5;
                if (ConPackUtilitiesRIO.OrderNumber.HWPosition5 != -1)
                {
                    this.cmbHWPosition5.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition5;
                }
                else
                {
                    this.cmbHWPosition5.Text = NotConfigStr;
                }
                if (ConPackUtilitiesRIO.OrderNumber.SWPosition5 != -1)
                {
                    this.cmbSWPosition5.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition5;
                }
                else
                {
                    this.cmbSWPosition5.Text = NotConfigStr;
                }
                this.cmbPosition6.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position6;
                if (ConPackUtilitiesRIO.OrderNumber.HWPosition6 != -1)
                {
                    this.cmbHWPosition6.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition6;
                }
                else
                {
                    this.cmbHWPosition6.Text = NotConfigStr;
                }
                if (ConPackUtilitiesRIO.OrderNumber.SWPosition6 != -1)
                {
                    this.cmbSWPosition6.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition6;
                }
                else
                {
                    this.cmbSWPosition6.Text = NotConfigStr;
                }
                this.cmbPosition7.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position7;
                if (ConPackUtilitiesRIO.OrderNumber.HWPosition7 != -1)
                {
                    this.cmbHWPosition7.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition7;
                }
                else
                {
                    this.cmbHWPosition7.Text = NotConfigStr;
                }
                if (ConPackUtilitiesRIO.OrderNumber.SWPosition7 != -1)
                {
                    this.cmbSWPosition7.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition7;
                }
                else
                {
                    this.cmbSWPosition7.Text = NotConfigStr;
                }
                this.cmbPosition8.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position8;
                if (ConPackUtilitiesRIO.OrderNumber.HWPosition8 != -1)
                {
                    this.cmbHWPosition8.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition8;
                }
                else
                {
                    this.cmbHWPosition8.Text = NotConfigStr;
                }
                if (ConPackUtilitiesRIO.OrderNumber.SWPosition8 != -1)
                {
                    this.cmbSWPosition8.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition8;
                }
                else
                {
                    this.cmbSWPosition8.Text = NotConfigStr;
                }
                this.cmbPosition9.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position9;
                if (ConPackUtilitiesRIO.OrderNumber.HWPosition9 != -1)
                {
                    this.cmbHWPosition9.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition9;
                }
                else
                {
                    this.cmbHWPosition9.Text = NotConfigStr;
                }
                if (ConPackUtilitiesRIO.OrderNumber.SWPosition9 != -1)
                {
                    this.cmbSWPosition9.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition9;
                }
                else
                {
                    this.cmbSWPosition9.Text = NotConfigStr;
                }
                // Position 10 is the last assignment in the delegate. When it completes, the
                // delegate returns and Send hands control back to the calling thread.
                this.cmbPosition10.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.Position10;
                if (ConPackUtilitiesRIO.OrderNumber.HWPosition10 != -1)
                {
                    this.cmbHWPosition10.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.HWPosition10;
                }
                else
                {
                    this.cmbHWPosition10.Text = NotConfigStr;
                }
                if (ConPackUtilitiesRIO.OrderNumber.SWPosition10 != -1)
                {
                    this.cmbSWPosition10.SelectedIndex = ConPackUtilitiesRIO.OrderNumber.SWPosition10;
                }
                else
                {
                    this.cmbSWPosition10.Text = NotConfigStr;
                }
                
            }, null);

            // This runs on the caller's thread after Send has returned, so reattachment happens
            // only once the context's thread has finished all 39 assignments.
            this.AddModuleTypeSICEvents();
        }
    } // End class ConfigurationWizardRIO : WizardDialog
} // End namespace 
