/*
 * Enables the order-number combo boxes of the RIO wizard dialog, based on how many choices each
 * list under ConPackUtilitiesRIO.OrderNumber holds and on what the neighbouring boxes already
 * show. A box is opened for input, with the normal window background, only when its list holds
 * more than one entry. The power supply and the ten positions form chains: each box depends on the
 * text of the box before it, and each position's hardware and software boxes depend on that
 * position's own text. Where a hardware or software box cannot be chosen from, the code binds its
 * list and shows the first entry, or writes NotConfigStr when the parent position is empty. The
 * outcome depends on the Text of the combos at the moment of the call, so they must already hold
 * their current selections; an exception stops all later steps and is turned into a warning
 * message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.PCM.RIO.CustomizedOrderCodePages;
using Crownwood.DotNetMagic.Forms;

using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.Utility.Exceptions;

using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    public partial class ConfigurationWizardRIO : WizardDialog, IPCMConfigurationWizard, IProgressReportingDispatcher
    {
        /// <summary>
        /// Visits the combo boxes in a fixed order, from the power supplies through position 10. It
        /// only ever sets Enabled to true, never to false, so a box enabled by an earlier call
        /// stays enabled whatever this call finds. The common gate is a list count greater than
        /// one, because a list with zero or one entry leaves nothing to pick. Text tests use the
        /// invariant culture and ignore case, so a Text that differs from NotConfigStr only in
        /// letter case still counts as NotConfigStr. Example: asPosition1 with three entries
        /// enables cmbPosition1 regardless of every other box.
        /// </summary>
        private void EnableOrderNumberFields()
        {
            // All steps share this one try block. The first exception, for instance Items[0] on an
            // empty bound list, skips every step after it, so the boxes further down keep whatever
            // state they had before the call.
            try
            {
                // The second power supply box is gated by the first. If asPowerSupply2 has two
                // entries and cmbPowerSupply1 shows anything other than NotConfigStr, it opens; if
                // cmbPowerSupply1 shows NotConfigStr, it is left as it was. This test runs before
                // cmbPowerSupply1 itself is enabled below, and it reads only the first box's text,
                // not whether that box is enabled.
                if ((ConPackUtilitiesRIO.OrderNumber.asPowerSupply2.Count > 1) && !cmbPowerSupply1.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Setting BackColor to SystemColors.Window together with Enabled gives the box
                    // the ordinary editable look. The fill-in branches further down set only
                    // Enabled and leave the background colour as it was.
                    cmbPowerSupply2.Enabled = true;
                    cmbPowerSupply2.BackColor = SystemColors.Window;
                }
                // The hardware part of the second power supply looks at cmbPowerSupply2's text,
                // not at cmbPowerSupply1. If the second supply shows NotConfigStr, its hardware
                // box is not opened even when asHWPowerSupply2 has several entries.
                if ((ConPackUtilitiesRIO.OrderNumber.asHWPowerSupply2.Count > 1) && !cmbPowerSupply2.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPowerSupply2.Enabled = true;
                    cmbHWPowerSupply2.BackColor = SystemColors.Window;
                }
                // The first power supply and its hardware box have no parent box to check. Each
                // opens only on its own list holding at least two entries; with exactly one entry,
                // the box keeps its previous enabled state and colour.
                if (ConPackUtilitiesRIO.OrderNumber.asPowerSupply1.Count > 1)
                {
                    cmbPowerSupply1.Enabled = true;
                    cmbPowerSupply1.BackColor = SystemColors.Window;
                }
                if (ConPackUtilitiesRIO.OrderNumber.asHWPowerSupply1.Count > 1)
                {
                    cmbHWPowerSupply1.Enabled = true;
                    cmbHWPowerSupply1.BackColor = SystemColors.Window;
                }
                // The communication-module box and its hardware and software parts are decided
                // independently. None of the three reads another box's text, so a module box
                // showing NotConfigStr does not stop its hardware or software box from opening.
                if (ConPackUtilitiesRIO.OrderNumber.asCommunicationModule.Count > 1)
                {
                    cmbComMod.Enabled = true;
                    cmbComMod.BackColor = SystemColors.Window;
                }
                if (ConPackUtilitiesRIO.OrderNumber.asHWCommunicationModule.Count > 1)
                {
                    cmbHWComMod.Enabled = true;
                    cmbHWComMod.BackColor = SystemColors.Window;
                }
                if (ConPackUtilitiesRIO.OrderNumber.asSWCommunicationModule.Count > 1)
                {
                    cmbSWComMod.Enabled = true;
                    cmbSWComMod.BackColor = SystemColors.Window;
                }
                // Position 1 heads the chain of ten positions and needs only a list with more than
                // one entry. Positions 2 to 10 additionally require the previous position's text
                // to differ from NotConfigStr.
                if (ConPackUtilitiesRIO.OrderNumber.asPosition1.Count > 1)
                {
                    cmbPosition1.Enabled = true;
                    cmbPosition1.BackColor = SystemColors.Window;
                }
                // Each position's hardware and software boxes follow a three-way choice. If the
                // list has several entries and the position's text is not NotConfigStr, the box
                // opens. Otherwise, if the position holds some other non-empty text, the list is
                // bound and its first entry is shown. If the position's text is empty, the box is
                // given NotConfigStr. A position showing exactly NotConfigStr matches none of the
                // branches, so the box is left untouched.
                if (ConPackUtilitiesRIO.OrderNumber.asHWPosition1.Count > 1 && !cmbPosition1.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition1.Enabled = true;
                    cmbHWPosition1.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition1.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition1.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    // This branch is reached only when cmbPosition1 holds non-empty text other
                    // than NotConfigStr, so the first test must have failed on the count:
                    // asHWPosition1 holds at most one entry. Binding it as DataSource replaces
                    // whatever items the box had with that list.
                    cmbHWPosition1.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition1;
                    // WinForms looks up DisplayMember and ValueMember by property name on the
                    // bound items. These strings must therefore stay in step with the property
                    // names of the item type whose Name is read two lines below.
                    cmbHWPosition1.DisplayMember = "name";
                    cmbHWPosition1.ValueMember = "value";
                    // Items[0] is read after binding, so it is the first element of asHWPosition1.
                    // An empty list makes this access throw and ends the method through the catch.
                    // If the item is not an OrderDisplayValuePair, the as-cast yields null and
                    // reading .Name throws the same way.
                    cmbHWPosition1.Text = (cmbHWPosition1.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbHWPosition1.Items.Count > 1)
                    {
                        cmbHWPosition1.Enabled = true;
                    }
                }
                else if (cmbPosition1.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    // An empty position text means nothing has been chosen for that position, and
                    // its hardware box receives the NotConfigStr text. Assigning Text does not
                    // change Enabled, so the box keeps whatever enabled state it had.
                    cmbHWPosition1.Text = NotConfigStr;
                }
                // The software box of position 1 repeats the hardware logic using asSWPosition1
                // and is decided separately. For example, a hardware list with four entries and a
                // software list with one entry give one opened box and one filled-in box for the
                // same position.
                if (ConPackUtilitiesRIO.OrderNumber.asSWPosition1.Count > 1 && !cmbPosition1.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition1.Enabled = true;
                    cmbSWPosition1.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition1.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition1.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition1.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition1;
                    cmbSWPosition1.DisplayMember = "name";
                    cmbSWPosition1.ValueMember = "value";
                    // As with the hardware box, the text comes from the first bound item. On
                    // success, the software box shows the single available entry without the user
                    // choosing it.
                    cmbSWPosition1.Text = (cmbSWPosition1.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbSWPosition1.Items.Count > 1)
                    {
                        cmbSWPosition1.Enabled = true;
                    }
                }
                else if (cmbPosition1.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    // With cmbPosition1 empty, the software box also shows NotConfigStr. Both
                    // sub-boxes of a blank position therefore end up with the same text.
                    cmbSWPosition1.Text = NotConfigStr;
                }
                // From here on, each position N from 2 to 10 opens only when position N-1's text
                // is not NotConfigStr. Only that box's text is tested, not whether it is enabled:
                // a disabled cmbPosition1 with empty text still lets cmbPosition2 open. Example:
                // cmbPosition1 shows NotConfigStr and asPosition2 has five entries, so
                // cmbPosition2 stays as it was.
                if (ConPackUtilitiesRIO.OrderNumber.asPosition2.Count > 1 && !cmbPosition1.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition2.Enabled = true;
                    cmbPosition2.BackColor = SystemColors.Window;
                }
                // The gate now switches from the previous position to this position's own text.
                // cmbHWPosition2 looks at cmbPosition2, just as cmbHWPosition1 looked at
                // cmbPosition1.
                if (ConPackUtilitiesRIO.OrderNumber.asHWPosition2.Count > 1 && !cmbPosition2.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition2.Enabled = true;
                    cmbHWPosition2.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition2.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition2.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    // This is the same fill-in as for position 1. asHWPosition2 is bound, its
                    // first entry's Name becomes the text, and the box is enabled only if more
                    // than one item is bound.
                    cmbHWPosition2.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition2;
                    cmbHWPosition2.DisplayMember = "name";
                    cmbHWPosition2.ValueMember = "value";
                    cmbHWPosition2.Text = (cmbHWPosition2.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbHWPosition2.Items.Count > 1)
                    {
                        cmbHWPosition2.Enabled = true;
                    }
                }
                else if (cmbPosition2.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Example: cmbPosition2 with empty text sets cmbHWPosition2 to NotConfigStr.
                    // If cmbPosition2 shows NotConfigStr instead, none of the three branches runs
                    // and the hardware box keeps its text and state.
                    cmbHWPosition2.Text = NotConfigStr;
                }
                // The software box of position 2 uses asSWPosition2 and the same parent text as
                // the hardware box, so both sub-boxes are judged against one value of
                // cmbPosition2.
                if (ConPackUtilitiesRIO.OrderNumber.asSWPosition2.Count > 1 && !cmbPosition2.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition2.Enabled = true;
                    cmbSWPosition2.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition2.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition2.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition2.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition2;
                    cmbSWPosition2.DisplayMember = "name";
                    cmbSWPosition2.ValueMember = "value";
                    // An empty asSWPosition2 throws here, so position 3 onward would not be
                    // processed in this call.
                    cmbSWPosition2.Text = (cmbSWPosition2.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbSWPosition2.Items.Count > 1)
                    {
                        cmbSWPosition2.Enabled = true;
                    }
                }
                else if (cmbPosition2.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition2.Text = NotConfigStr;
                }
                // Position 3 opens when asPosition3 has two or more entries and cmbPosition2's
                // text is not NotConfigStr. Example: cmbPosition2 shows a selected entry and
                // asPosition3 has 3 entries, so cmbPosition3 opens with the window background.
                if (ConPackUtilitiesRIO.OrderNumber.asPosition3.Count > 1 && !cmbPosition2.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition3.Enabled = true;
                    cmbPosition3.BackColor = SystemColors.Window;
                }
                // The hardware box of position 3 reads cmbPosition3's text as it stands now.
                // Enabling cmbPosition3 just above does not change that text, so the result does
                // not depend on the step before.
                if (ConPackUtilitiesRIO.OrderNumber.asHWPosition3.Count > 1 && !cmbPosition3.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition3.Enabled = true;
                    cmbHWPosition3.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition3.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition3.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    // This branch is reached with a position 3 choice present and at most one
                    // hardware entry, and it binds asHWPosition3 so the box shows that entry.
                    cmbHWPosition3.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition3;
                    cmbHWPosition3.DisplayMember = "name";
                    cmbHWPosition3.ValueMember = "value";
                    cmbHWPosition3.Text = (cmbHWPosition3.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbHWPosition3.Items.Count > 1)
                    {
                        cmbHWPosition3.Enabled = true;
                    }
                }
                else if (cmbPosition3.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    // A blank cmbPosition3 gives its hardware box the NotConfigStr text while
                    // leaving its Enabled setting untouched.
                    cmbHWPosition3.Text = NotConfigStr;
                }
                // The software box of position 3 follows the same three-way choice, using
                // asSWPosition3 and cmbPosition3's text.
                if (ConPackUtilitiesRIO.OrderNumber.asSWPosition3.Count > 1 && !cmbPosition3.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition3.Enabled = true;
                    cmbSWPosition3.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition3.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition3.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition3.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition3;
                    cmbSWPosition3.DisplayMember = "name";
                    cmbSWPosition3.ValueMember = "value";
                    cmbSWPosition3.Text = (cmbSWPosition3.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbSWPosition3.Items.Count > 1)
                    {
                        cmbSWPosition3.Enabled = true;
                    }
                }
                else if (cmbPosition3.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition3.Text = NotConfigStr;
                }
                // Position 4 is gated by cmbPosition3's text in the same way, so NotConfigStr
                // chosen at position 3 holds back position 4 in this call.
                if (ConPackUtilitiesRIO.OrderNumber.asPosition4.Count > 1 && !cmbPosition3.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition4.Enabled = true;
                    cmbPosition4.BackColor = SystemColors.Window;
                }
                // The hardware box of position 4 looks at cmbPosition4 itself; with two hardware
                // entries and a chosen position 4, it opens.
                if (ConPackUtilitiesRIO.OrderNumber.asHWPosition4.Count > 1 && !cmbPosition4.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition4.Enabled = true;
                    cmbHWPosition4.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition4.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition4.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition4.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition4;
                    cmbHWPosition4.DisplayMember = "name";
                    cmbHWPosition4.ValueMember = "value";
                    // The first bound entry supplies the shown text. If the list is empty, the
                    // throw here leaves positions 4 to 10 partly or wholly unprocessed.
                    cmbHWPosition4.Text = (cmbHWPosition4.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbHWPosition4.Items.Count > 1)
                    {
                        cmbHWPosition4.Enabled = true;
                    }
                }
                else if (cmbPosition4.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition4.Text = NotConfigStr;
                }
                // The software box of position 4 uses asSWPosition4. The same parent text,
                // cmbPosition4, drives both of its sub-boxes.
                if (ConPackUtilitiesRIO.OrderNumber.asSWPosition4.Count > 1 && !cmbPosition4.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition4.Enabled = true;
                    cmbSWPosition4.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition4.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition4.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition4.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition4;
                    cmbSWPosition4.DisplayMember = "name";
                    cmbSWPosition4.ValueMember = "value";
                    cmbSWPosition4.Text = (cmbSWPosition4.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbSWPosition4.Items.Count > 1)
                    {
                        cmbSWPosition4.Enabled = true;
                    }
                }
                else if (cmbPosition4.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition4.Text = NotConfigStr;
                }
                // Position 5 depends on cmbPosition4's text and on asPosition5 holding more than
                // one entry.
                if (ConPackUtilitiesRIO.OrderNumber.asPosition5.Count > 1 && !cmbPosition4.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition5.Enabled = true;
                    cmbPosition5.BackColor = SystemColors.Window;
                }
                // The hardware box of position 5 follows the same three-way choice, gated by
                // cmbPosition5's own text.
                if (ConPackUtilitiesRIO.OrderNumber.asHWPosition5.Count > 1 && !cmbPosition5.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition5.Enabled = true;
                    cmbHWPosition5.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition5.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition5.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition5.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition5;
                    cmbHWPosition5.DisplayMember = "name";
                    cmbHWPosition5.ValueMember = "value";
                    // The bound asHWPosition5 must hold at least one entry for this first-item
                    // read to succeed.
                    cmbHWPosition5.Text = (cmbHWPosition5.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbHWPosition5.Items.Count > 1)
                    {
                        cmbHWPosition5.Enabled = true;
                    }
                }
                else if (cmbPosition5.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition5.Text = NotConfigStr;
                }
                // The software box of position 5 uses asSWPosition5. An empty position 5 text ends
                // in NotConfigStr, and a NotConfigStr text leaves the box alone.
                if (ConPackUtilitiesRIO.OrderNumber.asSWPosition5.Count > 1 && !cmbPosition5.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition5.Enabled = true;
                    cmbSWPosition5.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition5.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition5.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition5.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition5;
                    cmbSWPosition5.DisplayMember = "name";
                    cmbSWPosition5.ValueMember = "value";
                    cmbSWPosition5.Text = (cmbSWPosition5.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbSWPosition5.Items.Count > 1)
                    {
                        cmbSWPosition5.Enabled = true;
                    }
                }
                else if (cmbPosition5.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition5.Text = NotConfigStr;
                }
                // Position 6 is gated by cmbPosition5's text, continuing the chain of one position
                // to the next.
                if (ConPackUtilitiesRIO.OrderNumber.asPosition6.Count > 1 && !cmbPosition5.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition6.Enabled = true;
                    cmbPosition6.BackColor = SystemColors.Window;
                }
                // The hardware box of position 6 is judged against cmbPosition6's text and the
                // size of asHWPosition6.
                if (ConPackUtilitiesRIO.OrderNumber.asHWPosition6.Count > 1 && !cmbPosition6.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition6.Enabled = true;
                    cmbHWPosition6.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition6.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition6.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition6.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition6;
                    cmbHWPosition6.DisplayMember = "name";
                    cmbHWPosition6.ValueMember = "value";
                    cmbHWPosition6.Text = (cmbHWPosition6.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbHWPosition6.Items.Count > 1)
                    {
                        cmbHWPosition6.Enabled = true;
                    }
                }
                else if (cmbPosition6.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition6.Text = NotConfigStr;
                }
                // The software box of position 6 follows the same pattern, using asSWPosition6.
                if (ConPackUtilitiesRIO.OrderNumber.asSWPosition6.Count > 1 && !cmbPosition6.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition6.Enabled = true;
                    cmbSWPosition6.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition6.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition6.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition6.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition6;
                    cmbSWPosition6.DisplayMember = "name";
                    cmbSWPosition6.ValueMember = "value";
                    // The text comes from the bound first item. After that, Enabled is decided by
                    // how many items are now bound to the box.
                    cmbSWPosition6.Text = (cmbSWPosition6.Items[0] as OrderDisplayValuePair).Name;
                    if (cmbSWPosition6.Items.Count > 1)
                    {
                        cmbSWPosition6.Enabled = true;
                    }
                }
                else if (cmbPosition6.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition6.Text = NotConfigStr;
                }
                // Position 7 opens only if cmbPosition6's text is not NotConfigStr and asPosition7
                // offers at least two entries.
                if (ConPackUtilitiesRIO.OrderNumber.asPosition7.Count > 1 && !cmbPosition6.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition7.Enabled = true;
                    cmbPosition7.BackColor = SystemColors.Window;
                }
                // The hardware box of position 7 follows the same pattern, gated by cmbPosition7's
                // text.
                if (ConPackUtilitiesRIO.OrderNumber.asHWPosition7.Count > 1 && !cmbPosition7.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition7.Enabled = true;
                    cmbHWPosition7.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition7.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition7.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition7.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition7;
                    cmbHWPosition7.DisplayMember = "name";
                    cmbHWPosition7.ValueMember = "value";
                    cmbHWPosition7.Text = (cmbHWPosition7.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbHWPosition7.Items.Count > 1)
                    {
                        cmbHWPosition7.Enabled = true;
                    }
                }
                else if (cmbPosition7.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition7.Text = NotConfigStr;
                }
                // The software box of position 7 uses asSWPosition7 with the same parent text.
                if (ConPackUtilitiesRIO.OrderNumber.asSWPosition7.Count > 1 && !cmbPosition7.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition7.Enabled = true;
                    cmbSWPosition7.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition7.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition7.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition7.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition7;
                    cmbSWPosition7.DisplayMember = "name";
                    cmbSWPosition7.ValueMember = "value";
                    cmbSWPosition7.Text = (cmbSWPosition7.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbSWPosition7.Items.Count > 1)
                    {
                        cmbSWPosition7.Enabled = true;
                    }
                }
                else if (cmbPosition7.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition7.Text = NotConfigStr;
                }
                // Position 8 depends on cmbPosition7's text in the same way.
                if (ConPackUtilitiesRIO.OrderNumber.asPosition8.Count > 1 && !cmbPosition7.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition8.Enabled = true;
                    cmbPosition8.BackColor = SystemColors.Window;
                }
                // The hardware box of position 8 opens with two or more entries in asHWPosition8
                // and a cmbPosition8 text other than NotConfigStr.
                if (ConPackUtilitiesRIO.OrderNumber.asHWPosition8.Count > 1 && !cmbPosition8.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition8.Enabled = true;
                    cmbHWPosition8.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition8.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition8.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition8.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition8;
                    cmbHWPosition8.DisplayMember = "name";
                    cmbHWPosition8.ValueMember = "value";
                    cmbHWPosition8.Text = (cmbHWPosition8.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbHWPosition8.Items.Count > 1)
                    {
                        cmbHWPosition8.Enabled = true;
                    }
                }
                else if (cmbPosition8.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition8.Text = NotConfigStr;
                }
                // The software box of position 8 uses asSWPosition8 and the same three-way choice.
                if (ConPackUtilitiesRIO.OrderNumber.asSWPosition8.Count > 1 && !cmbPosition8.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition8.Enabled = true;
                    cmbSWPosition8.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition8.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition8.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition8.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition8;
                    cmbSWPosition8.DisplayMember = "name";
                    cmbSWPosition8.ValueMember = "value";
                    cmbSWPosition8.Text = (cmbSWPosition8.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbSWPosition8.Items.Count > 1)
                    {
                        cmbSWPosition8.Enabled = true;
                    }
                }
                else if (cmbPosition8.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition8.Text = NotConfigStr;
                }
                // Position 9 depends on cmbPosition8's text.
                if (ConPackUtilitiesRIO.OrderNumber.asPosition9.Count > 1 && !cmbPosition8.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition9.Enabled = true;
                    cmbPosition9.BackColor = SystemColors.Window;
                }
                // The hardware box of position 9 is checked against cmbPosition9 and
                // asHWPosition9.
                if (ConPackUtilitiesRIO.OrderNumber.asHWPosition9.Count > 1 && !cmbPosition9.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition9.Enabled = true;
                    cmbHWPosition9.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition9.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition9.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition9.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition9;
                    cmbHWPosition9.DisplayMember = "name";
                    cmbHWPosition9.ValueMember = "value";
                    cmbHWPosition9.Text = (cmbHWPosition9.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbHWPosition9.Items.Count > 1)
                    {
                        cmbHWPosition9.Enabled = true;
                    }
                }
                else if (cmbPosition9.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition9.Text = NotConfigStr;
                }
                // The software box of position 9 is checked against cmbPosition9 and
                // asSWPosition9.
                if (ConPackUtilitiesRIO.OrderNumber.asSWPosition9.Count > 1 && !cmbPosition9.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition9.Enabled = true;
                    cmbSWPosition9.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition9.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition9.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition9.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition9;
                    cmbSWPosition9.DisplayMember = "name";
                    cmbSWPosition9.ValueMember = "value";
                    cmbSWPosition9.Text = (cmbSWPosition9.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbSWPosition9.Items.Count > 1)
                    {
                        cmbSWPosition9.Enabled = true;
                    }
                }
                else if (cmbPosition9.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition9.Text = NotConfigStr;
                }
                // Position 10 is the last link of the chain, and its gate reads cmbPosition9.
                // Within this method, cmbPosition10's text is read only by its own hardware and
                // software boxes below.
                if (ConPackUtilitiesRIO.OrderNumber.asPosition10.Count > 1 && !cmbPosition9.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbPosition10.Enabled = true;
                    cmbPosition10.BackColor = SystemColors.Window;
                }
                // The hardware box of position 10 follows the same three-way choice as every
                // earlier position.
                if (ConPackUtilitiesRIO.OrderNumber.asHWPosition10.Count > 1 && !cmbPosition10.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition10.Enabled = true;
                    cmbHWPosition10.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition10.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition10.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition10.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition10;
                    cmbHWPosition10.DisplayMember = "name";
                    cmbHWPosition10.ValueMember = "value";
                    cmbHWPosition10.Text = (cmbHWPosition10.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbHWPosition10.Items.Count > 1)
                    {
                        cmbHWPosition10.Enabled = true;
                    }
                }
                else if (cmbPosition10.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbHWPosition10.Text = NotConfigStr;
                }
                // The software box of position 10 is the final box handled, using asSWPosition10.
                if (ConPackUtilitiesRIO.OrderNumber.asSWPosition10.Count > 1 && !cmbPosition10.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                {
                    cmbSWPosition10.Enabled = true;
                    cmbSWPosition10.BackColor = SystemColors.Window;
                }
                else if (!cmbPosition10.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase) && !cmbPosition10.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Binding replaces the box's items with asSWPosition10. The first of those
                    // items then provides the displayed text.
                    cmbSWPosition10.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition10;
                    cmbSWPosition10.DisplayMember = "name";
                    cmbSWPosition10.ValueMember = "value";
                    cmbSWPosition10.Text = (cmbSWPosition10.Items[0] as OrderDisplayValuePair).Name;

                    if (cmbSWPosition10.Items.Count > 1)
                    {
                        cmbSWPosition10.Enabled = true;
                    }
                }
                else if (cmbPosition10.Text.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    // This is the last step inside the try: an empty cmbPosition10 gives its
                    // software box the NotConfigStr text, and the method then returns normally.
                    cmbSWPosition10.Text = NotConfigStr;
                }
            }
            catch (Exception e)
            {
                // Any exception from the steps above lands here and is wrapped in a PCMToolMessage
                // with category WARNING, its text prefixed with the method name. The exception is
                // not rethrown, so the caller continues with whichever boxes were updated before
                // the failure.
                DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage message =
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("EnableOrderNumberFields:" + e.Message,
                        Category.WARNING);
            }
        }
    }
}
