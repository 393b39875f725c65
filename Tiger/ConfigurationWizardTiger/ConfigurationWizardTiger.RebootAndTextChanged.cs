/*
 * Reboots the device behind the shared nso object through a CommunicationHelper session, and keeps
 * the order-code text boxes in step with their combo boxes. RebootIED opens a session, checks that
 * the device is online, and runs the reboot while a timer drives a ProgressIndication stored in
 * the progress field. It closes the session on every path and clears the helper and progress
 * afterwards. Each TextChanged handler looks the typed text up in a ConPackUtilities.OrderNumber
 * list, selects the combo entry at the same index, upper-cases the text and validates it. For
 * object types whose name contains IED_611_SERIES, several handlers work on the
 * rex611OrderCodePage controls instead, and only while onlinePathSelected is false; they colour
 * the box by the validation result.
 */
namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    using Crownwood.DotNetMagic.Forms;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Security;
    using System.Threading;
    using System.Windows.Forms;
    using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
    using DRAVEVIO.FI.REx611OrderCodePage;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;
    using DRAVEVIO.PCM.PCMInterfaces;

    public partial class ConfigurationWizardTiger : WizardDialog, DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizard, IProgressReportingDispatcher
    {
        #region WizardMethods

        /// <summary>
        /// Returns true only when the device was reported online and RebootDevice then returned
        /// true. Every other outcome shows a message box and returns false. The session is ended on
        /// each path before the method returns.
        /// </summary>
        private bool RebootIED()
        {
            // Requires a valid connection configuration
            // Method returns false if no valid connection could be established or device fails to reboot

            // Reboot would fail after begin session but before heartbeat was succesfully started at least once!
            // Therefore we need to start the session in any case and then restart the heartbeat again if connection is there.

            // First check if communication can be established
            bool? portConnected = true;   // assume connection succeeded
            // rebootSucceed first holds the online check and is then reused for the reboot result.
            // Because it is nullable, a null result from RebootDevice reaches its own message
            // branch below.
            bool? rebootSucceed = false;  // assume reboot fails

            // The helper is built for nso and is passed the same object on every call below.
            CommunicationHelper communicationHelper = new CommunicationHelper(nso);

            PCMToolMessage message = new PCMToolMessage("REBOOT sequence: Calling Beginsession", Category.Debug);

            // If BeginSession or IsDeviceOnline throws, the catch ends the session, shows the
            // exception text and returns false straight away, skipping the Application.DoEvents
            // call further down.
            try
            {
                // This would throw exception only if setting of communication parameters fail
                communicationHelper.BeginSession(nso);

                // Check if communication can be established
                rebootSucceed = communicationHelper.IsDeviceOnline(nso, CommunicationHelper.CommunicationProtocol.Unknown);
            }
            catch (Exception ex)
            {
                // EndSession runs even though BeginSession may have failed, so a session opened
                // before the failure is not left open.
                communicationHelper.EndSession();
                communicationHelper = null;
                portConnected = false;
                MessageBox.Show(ex.Message, Dyn_WizardUITexts.CommunicationError, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            // A lifted comparison on bool?: both false and null go to the else branch, so only an
            // explicit true proceeds to the reboot.
            if (rebootSucceed == true)
            {
                // The cast to Form throws InvalidCastException if parentWizard is not a Form. That
                // exception is outside any try and would leave the session open.
                ProgressDialog dialog = new ProgressDialog((Form)parentWizard);
                progress = new ProgressIndication(ref dialog, 10, String.Format(Dyn_WizardUITexts.rebootingDeviceCaption, iedType), Dyn_WizardUITexts.rebootingDeviceHeaderPleaseWait, Dyn_WizardUITexts.rebootingDevice);

                // dueTime 0 and period 1000 make UpdateIndication run at once and then about once
                // a second on a thread-pool thread, not on the UI thread, until t is disposed.
                TimerCallback callback = new TimerCallback(progress.UpdateIndication);
                System.Threading.Timer t = new System.Threading.Timer(callback, null, 0, 1000);
                // The wait cursor is set before the blocking RebootDevice call and is set back to
                // Arrow after the progress indication exits.
                Cursor.Current = Cursors.WaitCursor;
                Cursor.Show();
                try
                {                    
                    // The result replaces the online flag, so from here on rebootSucceed reflects
                    // only the reboot. It may be true, false or null.
                    rebootSucceed = communicationHelper.RebootDevice(nso, 180);
                }
                catch (Exception ex)
                {
                    // After an exception the result is false, so the check below also shows
                    // iedDidNotReboot. The user then sees two error boxes in a row: rebootFailed,
                    // then iedDidNotReboot.
                    rebootSucceed = false;
                    new PCMToolMessage("Rebooting device failed: " + ex.Message, Category.Debug);
                    MessageBox.Show(Dyn_WizardUITexts.rebootFailed, Dyn_WizardUITexts.btn_Scan_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // The finally block closes the session whether RebootDevice returned or threw,
                    // before any result message is shown.
                    communicationHelper.EndSession();
                    communicationHelper = null;
                }

                // false and null get different texts, and true shows nothing here.
                if (rebootSucceed == false)
                {
                    MessageBox.Show(Dyn_WizardUITexts.iedDidNotReboot, Dyn_WizardUITexts.btn_Scan_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (rebootSucceed == null)
                {
                    MessageBox.Show(Dyn_WizardUITexts.rebootFailed, Dyn_WizardUITexts.btn_Scan_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // The timer is disposed before ExitIndication so that no new UpdateIndication
                // ticks are scheduled while the indication is torn down.
                t.Dispose();
                callback = null;
                // Any exception from ExitIndication is swallowed, so the cursor is still restored
                // and the method still returns a result.
                try
                {
                    progress.ExitIndication();
                }
                catch
                {
                }
                Cursor.Current = Cursors.Arrow;
                Cursor.Show();
                // Clearing the field after exit leaves no stale indication for the next reboot.
                progress = null;
            }
            else
            {
                // The device was not online, so the session is closed here and the result is
                // forced to false. This also turns a null online result into false.
                communicationHelper.EndSession();
                communicationHelper = null;
                rebootSucceed = false;
                MessageBox.Show(Dyn_WizardUITexts.CommunicationError, Dyn_WizardUITexts.commError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // needed also here after beginsession is finished or otherwise we may get error about firewall rule
            // when calling scanning coming right after this or selecting from unit explorer
            Application.DoEvents();

            // Only an explicit true counts as success; the message objects are created with the
            // Debug category in both branches.
            if (rebootSucceed == true)
            {
                message = new PCMToolMessage("REBOOT sequence: IED rebooted succesfully", Category.Debug);
                return true;
            }
            else
            {
                message = new PCMToolMessage("REBOOT sequence: IED reboot failed.", Category.Debug);
                return false;
            }
        }

        #endregion

        #region Events
        #region Misc events
        /// <summary>
        /// Passes the new checked state of the radio button that raised the event, so both checking
        /// and unchecking reach ChangeOnlineOffline.
        /// </summary>
        private void OnlineRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            ChangeOnlineOffline(((RadioButton)sender).Checked);
        }

        /// <summary>
        /// Does nothing until cmbMounting holds exactly as many items as asMountings, so an index
        /// in the list can be used as a combo index. The comparison is exact and case-sensitive.
        /// With no match the selection stays unchanged, and because the loop does not stop early,
        /// the last matching index wins.
        /// </summary>
        private void txtMounting_TextChanged(object sender, EventArgs e)
        {
            if (cmbMounting.Items.Count == ConPackUtilities.OrderNumber.asMountings.Count)
            {
                for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asMountings.Count; index++)
                {
                    if (((TextBox)sender).Text ==
                        (string)ConPackUtilities.OrderNumber.asMountings[index])
                    {
                        this.cmbMounting.SelectedIndex = index;
                    }
                }

                // When the case changes, this assignment raises TextChanged again with the
                // upper-cased text. That second pass does the lookup: if the list holds "A",
                // typing "a" first finds nothing, then re-enters with "A" and selects that index.
                txtMounting.Text = txtMounting.Text.ToUpperInvariant();
                // Selecting the whole text means the next keystroke replaces the field instead of
                // appending to it. The instance CheckFieldValidity result is ignored here.
                txtMounting.SelectAll();
                CheckFieldValidity(OrderNumber.FieldType.Mounting,
                              txtMounting.Text);
            }
        }

        /// <summary>
        /// Same pattern as the mounting field, applied to the standard field against asStandards
        /// and cmbStandard. It is not gated on the 611 series.
        /// </summary>
        private void txtStandard_TextChanged(object sender, EventArgs e)
        {
            if (cmbStandard.Items.Count == ConPackUtilities.OrderNumber.asStandards.Count)
            {
                for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asStandards.Count; index++)
                {
                    if (((TextBox)sender).Text ==
                        (string)ConPackUtilities.OrderNumber.asStandards[index])
                    {
                        this.cmbStandard.SelectedIndex = index;
                    }
                }

                txtStandard.Text = txtStandard.Text.ToUpperInvariant();
                txtStandard.SelectAll();
                CheckFieldValidity(OrderNumber.FieldType.Standard,
                              txtStandard.Text);
            }
        }

        /// <summary>
        /// Same pattern for the main application field against asMainApps and cmbMainApp. It runs
        /// for every object type.
        /// </summary>
        private void txtMainApp_TextChanged(object sender, EventArgs e)
        {
            if (cmbMainApp.Items.Count == ConPackUtilities.OrderNumber.asMainApps.Count)
            {
                for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asMainApps.Count; index++)
                {
                    if (((TextBox)sender).Text ==
                        (string)ConPackUtilities.OrderNumber.asMainApps[index])
                    {
                        this.cmbMainApp.SelectedIndex = index;
                    }
                }

                txtMainApp.Text = txtMainApp.Text.ToUpperInvariant();
                txtMainApp.SelectAll();
                CheckFieldValidity(OrderNumber.FieldType.MainApplication,
                              txtMainApp.Text);
            }
        }
        /// <summary>
        /// Same lookup as the mounting field, but the static OrderNumber.CheckFieldValidity is also
        /// run on the text before it is upper-cased.
        /// </summary>
        private void txtFunctionalApp_TextChanged(object sender, EventArgs e)
        {
            if(cmbFunctionalApp.Items.Count == ConPackUtilities.OrderNumber.asFunctionalApps.Count)
            {
                for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asFunctionalApps.Count; index++)
                {
                    if (((TextBox)sender).Text ==
                        (string)ConPackUtilities.OrderNumber.asFunctionalApps[index])
                    {
                        this.cmbFunctionalApp.SelectedIndex = index;
                    }
                }
                // When the raw text fails the static check it is selected, but it is then selected
                // again after upper-casing regardless of the result. The instance check runs last,
                // on the upper-cased text.
                if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.FunctionalApplication, this.txtFunctionalApp.Text) == false)
                    txtFunctionalApp.SelectAll();
                txtFunctionalApp.Text = txtFunctionalApp.Text.ToUpperInvariant();
                txtFunctionalApp.SelectAll();
                CheckFieldValidity(OrderNumber.FieldType.FunctionalApplication, txtFunctionalApp.Text);
            }
        }

        /// <summary>
        /// Non-611 types use the main form's cmbAIO and txtAIO. 611 types use the order-code page's
        /// controls, and only on the offline path.
        /// </summary>
        private void txtAIO_TextChanged(object sender, EventArgs e)
        {
            if (!this.nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                if (this.cmbAIO.Items.Count == ConPackUtilities.OrderNumber.asAios.Count)
                {
                    for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asAios.Count; index++)
                    {
                        if (((TextBox)sender).Text ==
                            (string)ConPackUtilities.OrderNumber.asAios[index])
                        {
                            this.cmbAIO.SelectedIndex = index;
                        }
                    }

                    // The static check runs on the text as typed; if it fails, the whole text is
                    // selected, which moves SelectionStart to 0.
                    if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.AIO,
                                         this.txtAIO.Text) == false)
                        txtAIO.SelectAll();
                    // Assigning Text resets the caret, so its position is saved and restored
                    // around the upper-casing. For example, valid "ab" with the caret at 2 becomes
                    // "AB" with the caret still at 2; after a failed check s is 0.
                    int s = this.txtAIO.SelectionStart;
                    txtAIO.Text = txtAIO.Text.ToUpperInvariant();
                    this.txtAIO.SelectionStart = s;
                    CheckFieldValidity(OrderNumber.FieldType.AIO,
                                  txtAIO.Text);
                }
            }
            else
            {
                // On the online path nothing happens for 611 types. The lookup still compares the
                // sender's text, but the upper-casing and colouring below act on
                // rex611OrderCodePage.txtAIO.
                if (this.onlinePathSelected == false)
                {
                    if(this.rex611OrderCodePage.comboBoxAIMIo.Items.Count == ConPackUtilities.OrderNumber.asAios.Count)
                    {
                        for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asAios.Count; index++)
                        {
                            if (((TextBox)sender).Text ==
                                (string)ConPackUtilities.OrderNumber.asAios[index])
                            {
                                this.rex611OrderCodePage.comboBoxAIMIo.SelectedIndex = index;
                            }
                        }
                        int s = this.rex611OrderCodePage.txtAIO.SelectionStart;
                        this.rex611OrderCodePage.txtAIO.Text = this.rex611OrderCodePage.txtAIO.Text.ToUpperInvariant();
                        this.rex611OrderCodePage.txtAIO.SelectionStart = s;
                        // This static check runs after upper-casing, unlike the non-611 branch, so
                        // lower-case input that only fails because of its case is not selected
                        // here.
                        if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.AIO,
                                         this.rex611OrderCodePage.txtAIO.Text) == false)
                            this.rex611OrderCodePage.txtAIO.SelectAll();
                        // Yellow marks text that fails the instance check; a passing value resets
                        // to the normal window colour.
                        if (this.CheckFieldValidity(OrderNumber.FieldType.AIO, this.rex611OrderCodePage.txtAIO.Text) == false)
                        {
                            this.rex611OrderCodePage.txtAIO.BackColor = Color.Yellow;
                        }
                        else
                        {
                            this.rex611OrderCodePage.txtAIO.BackColor = SystemColors.Window;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Only non-611 types are handled; for 611 types the BIO text is neither looked up nor
        /// validated here. Invalid text is selected before the caret is saved, as in the AIO
        /// handler.
        /// </summary>
        private void txtBIO_TextChanged(object sender, EventArgs e)
        {
            if (!this.nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                if (this.cmbBIO.Items.Count == ConPackUtilities.OrderNumber.asBios.Count)
                {
                    for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asBios.Count; index++)
                    {
                        if (((TextBox)sender).Text ==
                            (string)ConPackUtilities.OrderNumber.asBios[index])
                        {
                            this.cmbBIO.SelectedIndex = index;
                        }
                    }
                    if (ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.BIO,
                                         this.txtBIO.Text) == false) txtBIO.SelectAll();
                    int s = this.txtBIO.SelectionStart;
                    txtBIO.Text = txtBIO.Text.ToUpperInvariant();
                    this.txtBIO.SelectionStart = s;
                    CheckFieldValidity(OrderNumber.FieldType.BIO,
                                  txtBIO.Text);
                }
            }
        }

        /// <summary>
        /// For 611 types this handler does nothing. Otherwise it follows the select-all pattern of
        /// the mounting field against asCommSerials.
        /// </summary>
        private void txtCommSerial_TextChanged(object sender, EventArgs e)
        {
            if (!this.nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                if (this.cmbCommSerial.Items.Count == ConPackUtilities.OrderNumber.asCommSerials.Count)
                {
                    for (Int32 index = 0;
                         index < ConPackUtilities.OrderNumber.asCommSerials.Count;
                         index++)
                    {
                        if (((TextBox)sender).Text ==
                            (string)ConPackUtilities.OrderNumber.asCommSerials[index])
                        {
                            this.cmbCommSerial.SelectedIndex = index;
                        }
                    }

                    txtCommSerial.Text = txtCommSerial.Text.ToUpperInvariant();
                    txtCommSerial.SelectAll();
                    CheckFieldValidity(OrderNumber.FieldType.CommunicationSerial,
                                  txtCommSerial.Text);
                }
            }
        }

        /// <summary>
        /// Non-611 types use cmbCommEthernet. 611 types, offline only, use comboBoxCommModule and
        /// the page's txtCommEthernet, which is coloured yellow when invalid.
        /// </summary>
        private void txtCommEthernet_TextChanged(object sender, EventArgs e)
        {
            if (!this.nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                if (this.cmbCommEthernet.Items.Count == ConPackUtilities.OrderNumber.asCommEthernets.Count)
                {
                    for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asCommEthernets.Count; index++)
                    {
                        if (((TextBox)sender).Text ==
                            (string)ConPackUtilities.OrderNumber.asCommEthernets[index])
                        {
                            this.cmbCommEthernet.SelectedIndex = index;
                        }
                    }

                    txtCommEthernet.Text =
                        txtCommEthernet.Text.ToUpperInvariant();
                    txtCommEthernet.SelectAll();
                    CheckFieldValidity(
                        OrderNumber.FieldType.CommunicationEthernet,
                        txtCommEthernet.Text);
                }
            }
            else
            {
                if (this.onlinePathSelected == false)
                {
                    // Both branches index the same asCommEthernets list, so the page's
                    // comboBoxCommModule must hold exactly that many items before anything is
                    // updated.
                    if(this.rex611OrderCodePage.comboBoxCommModule.Items.Count == ConPackUtilities.OrderNumber.asCommEthernets.Count)
                    {
                        for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asCommEthernets.Count; index++)
                        {
                            if (((TextBox)sender).Text ==
                                (string)ConPackUtilities.OrderNumber.asCommEthernets[index])
                            {
                                this.rex611OrderCodePage.comboBoxCommModule.SelectedIndex = index;
                            }
                        }

                        this.rex611OrderCodePage.txtCommEthernet.Text =
                            this.rex611OrderCodePage.txtCommEthernet.Text.ToUpperInvariant();
                        this.rex611OrderCodePage.txtCommEthernet.SelectAll();
                        if (this.CheckFieldValidity(OrderNumber.FieldType.CommunicationEthernet,
                                             this.rex611OrderCodePage.txtCommEthernet.Text) == false)
                        {
                            this.rex611OrderCodePage.txtCommEthernet.BackColor = Color.Yellow;
                        }
                        else
                        {
                            this.rex611OrderCodePage.txtCommEthernet.BackColor = SystemColors.Window;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same two-branch structure as the Ethernet handler, applied to asCommProtocols with
        /// cmbCommProtocol or the page's comboBoxComProtocol.
        /// </summary>
        private void txtCommProtocol_TextChanged(object sender, EventArgs e)
        {
            if (!this.nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                if (this.cmbCommProtocol.Items.Count == ConPackUtilities.OrderNumber.asCommProtocols.Count)
                {
                    for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asCommProtocols.Count; index++)
                    {
                        if (((TextBox)sender).Text ==
                            (string)ConPackUtilities.OrderNumber.asCommProtocols[index])
                        {
                            this.cmbCommProtocol.SelectedIndex = index;
                        }
                    }

                    txtCommProtocol.Text =
                        txtCommProtocol.Text.ToUpperInvariant();
                    txtCommProtocol.SelectAll();
                    CheckFieldValidity(OrderNumber.FieldType.CommunicationProtocol,
                                  txtCommProtocol.Text);
                }
            }
            else
            {
                if (this.onlinePathSelected == false)
                {
                    // The count guard keeps a partly filled comboBoxComProtocol from receiving an
                    // index that only fits the full list.
                    if (this.rex611OrderCodePage.comboBoxComProtocol.Items.Count == ConPackUtilities.OrderNumber.asCommProtocols.Count)
                    {
                        for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asCommProtocols.Count; index++)
                        {
                            if (((TextBox)sender).Text ==
                                (string)ConPackUtilities.OrderNumber.asCommProtocols[index])
                            {
                                this.rex611OrderCodePage.comboBoxComProtocol.SelectedIndex = index;
                            }
                        }

                        this.rex611OrderCodePage.txtCommProtocol.Text =
                            this.rex611OrderCodePage.txtCommProtocol.Text.ToUpperInvariant();
                        this.rex611OrderCodePage.txtCommProtocol.SelectAll();
                        if (this.CheckFieldValidity(OrderNumber.FieldType.CommunicationProtocol,
                                             this.rex611OrderCodePage.txtCommProtocol.Text) == false)
                        {
                            this.rex611OrderCodePage.txtCommProtocol.BackColor = Color.Yellow;
                        }
                        else
                        {
                            this.rex611OrderCodePage.txtCommProtocol.BackColor = SystemColors.Window;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same two-branch structure for the language field, using asLanguages with cmbLanguage or
        /// the page's comboBoxLanguage.
        /// </summary>
        private void txtLanguage_TextChanged(object sender, EventArgs e)
        {
            if (!this.nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                if (this.cmbLanguage.Items.Count == ConPackUtilities.OrderNumber.asLanguages.Count)
                {
                    for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asLanguages.Count; index++)
                    {
                        if (((TextBox)sender).Text ==
                            (string)ConPackUtilities.OrderNumber.asLanguages[index])
                        {
                            this.cmbLanguage.SelectedIndex = index;
                        }
                    }

                    txtLanguage.Text = txtLanguage.Text.ToUpperInvariant();
                    txtLanguage.SelectAll();
                    CheckFieldValidity(OrderNumber.FieldType.Language,
                                  txtLanguage.Text);
                }
            }
            else
            {
                if (this.onlinePathSelected == false)
                {
                    if (this.rex611OrderCodePage.comboBoxLanguage.Items.Count == ConPackUtilities.OrderNumber.asLanguages.Count)
                    {
                        for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asLanguages.Count; index++)
                        {
                            if (((TextBox)sender).Text ==
                                (string)ConPackUtilities.OrderNumber.asLanguages[index])
                            {
                                this.rex611OrderCodePage.comboBoxLanguage.SelectedIndex = index;
                            }
                        }

                        this.rex611OrderCodePage.txtLanguage.Text =
                            this.rex611OrderCodePage.txtLanguage.Text.ToUpperInvariant();
                        this.rex611OrderCodePage.txtLanguage.SelectAll();
                        if (this.CheckFieldValidity(OrderNumber.FieldType.Language,
                                             this.rex611OrderCodePage.txtLanguage.Text) == false)
                        {
                            this.rex611OrderCodePage.txtLanguage.BackColor = Color.Yellow;
                        }
                        else
                        {
                            this.rex611OrderCodePage.txtLanguage.BackColor = SystemColors.Window;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only non-611 types are handled; for 611 types the front panel text is left untouched.
        /// </summary>
        private void txtFrontPanel_TextChanged(object sender, EventArgs e)
        {
            if (!this.nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                if (this.cmbFrontPanel.Items.Count == ConPackUtilities.OrderNumber.asFrontPanels.Count)
                {
                    for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asFrontPanels.Count; index++)
                    {
                        if (((TextBox)sender).Text ==
                            (string)ConPackUtilities.OrderNumber.asFrontPanels[index])
                        {
                            this.cmbFrontPanel.SelectedIndex = index;
                        }
                    }

                    txtFrontPanel.Text =
                        txtFrontPanel.Text.ToUpperInvariant();
                    txtFrontPanel.SelectAll();
                    CheckFieldValidity(OrderNumber.FieldType.FrontPanel,
                                  txtFrontPanel.Text);
                }
            }
        }

        /// <summary>
        /// Same structure as the other two-branch handlers, with one addition: on the 611 page a
        /// valid value is drawn with the Control colour when comboBoxOption1 has exactly one item,
        /// and with the Window colour otherwise.
        /// </summary>
        private void txtOption_1_TextChanged(object sender, EventArgs e)
        {
            if (!this.nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                if (this.cmbOption_1.Items.Count == ConPackUtilities.OrderNumber.asOptions_1.Count)
                {
                    for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asOptions_1.Count; index++)
                    {
                        if (((TextBox)sender).Text ==
                            (string)ConPackUtilities.OrderNumber.asOptions_1[index])
                        {
                            this.cmbOption_1.SelectedIndex = index;
                        }
                    }

                    txtOption_1.Text = txtOption_1.Text.ToUpperInvariant();
                    txtOption_1.SelectAll();
                    CheckFieldValidity(OrderNumber.FieldType.Option_1,
                                  txtOption_1.Text);
                }
            }
            else
            {
                if (this.onlinePathSelected == false)
                {
                    if(this.rex611OrderCodePage.comboBoxOption1.Items.Count == ConPackUtilities.OrderNumber.asOptions_1.Count)
                    {
                        for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asOptions_1.Count; index++)
                        {
                            if (((TextBox)sender).Text ==
                                (string)ConPackUtilities.OrderNumber.asOptions_1[index])
                            {
                                this.rex611OrderCodePage.comboBoxOption1.SelectedIndex = index;
                            }
                        }

                        this.rex611OrderCodePage.txtOption_1.Text =
                            this.rex611OrderCodePage.txtOption_1.Text.ToUpperInvariant();
                        this.rex611OrderCodePage.txtOption_1.SelectAll();
                        if (this.CheckFieldValidity(OrderNumber.FieldType.Option_1,
                                             this.rex611OrderCodePage.txtOption_1.Text) == false)
                        {
                            this.rex611OrderCodePage.txtOption_1.BackColor = Color.Yellow;
                        }
                        else
                        {
                            // Items.Count of 1 means the combo offers a single choice; zero or
                            // several items both give the Window colour.
                            if (this.rex611OrderCodePage.comboBoxOption1.Items.Count != 1)
                            {
                                this.rex611OrderCodePage.txtOption_1.BackColor = SystemColors.Window;
                            }
                            else
                            {
                                this.rex611OrderCodePage.txtOption_1.BackColor = SystemColors.Control;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like the option 1 handler, but on the 611 online path the page's txtOption_2 is also set
        /// to the Control colour instead of being left as it is.
        /// </summary>
        private void txtOption_2_TextChanged(object sender, EventArgs e)
        {
            if (!this.nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                if (this.cmbOption_2.Items.Count == ConPackUtilities.OrderNumber.asOptions_2.Count)
                {
                    for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asOptions_2.Count; index++)
                    {
                        if (((TextBox)sender).Text ==
                            (string)ConPackUtilities.OrderNumber.asOptions_2[index])
                        {
                            this.cmbOption_2.SelectedIndex = index;
                        }
                    }

                    txtOption_2.Text = txtOption_2.Text.ToUpperInvariant();
                    txtOption_2.SelectAll();
                    CheckFieldValidity(OrderNumber.FieldType.Option_2,
                                  txtOption_2.Text);
                }
            }
            else
            {
                if (this.onlinePathSelected == false)
                {
                    if(this.rex611OrderCodePage.comboBoxOption2.Items.Count == ConPackUtilities.OrderNumber.asOptions_2.Count)
                    {
                        for (Int32 index = 0; index < ConPackUtilities.OrderNumber.asOptions_2.Count; index++)
                        {
                            if (((TextBox)sender).Text ==
                                (string)ConPackUtilities.OrderNumber.asOptions_2[index])
                            {
                                this.rex611OrderCodePage.comboBoxOption2.SelectedIndex = index;
                            }
                        }

                        this.rex611OrderCodePage.txtOption_2.Text =
                            this.rex611OrderCodePage.txtOption_2.Text.ToUpperInvariant();
                        this.rex611OrderCodePage.txtOption_2.SelectAll();
                        if (this.CheckFieldValidity(OrderNumber.FieldType.Option_2,
                                             this.rex611OrderCodePage.txtOption_2.Text) == false)
                        {
                            this.rex611OrderCodePage.txtOption_2.BackColor = Color.Yellow;
                        }
                        else
                        {
                            // As for option 1, a valid value gets the Control colour only when
                            // comboBoxOption2 holds exactly one item.
                            if (this.rex611OrderCodePage.comboBoxOption2.Items.Count != 1)
                            {
                                this.rex611OrderCodePage.txtOption_2.BackColor = SystemColors.Window;
                            }
                            else
                            {
                                this.rex611OrderCodePage.txtOption_2.BackColor = SystemColors.Control;
                            }
                        }
                    }
                }
                else
                {
                    // On the online path no lookup or validation runs; only the background is set.
                    this.rex611OrderCodePage.txtOption_2.BackColor = SystemColors.Control;
                }
            }
        }

        #endregion
        #endregion
    }
}
