/*
 * Handles the page navigation events of the RIO configuration wizard. Each page's Enter handler
 * sizes or centres the form, sets captions and help keywords, and sets the Back, Next and Finish
 * button states, while the Back, Finish and Cancel handlers undo or clean up state on the shared
 * nso object. OrderCodePage_Enter removes its own subscription when it ends, and the Back handler
 * adds it again when leaving the finish page. The hardware and software combo box handlers are
 * detached at the start of that method and attached again at its end, so the combos can be filled
 * in code without firing them. The finish page shows a text summary that GetSummary builds from
 * GetSummaryData and the power supply and communication module combos.
 */
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using PCMINTERFACES = DRAVEVIO.PCM.PCMInterfaces;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using static DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    /// <summary>
    /// RIO configuration Wizard class. This class is used to display the dynamic user interface for configuration training tool
    /// </summary>
    public partial class ConfigurationWizardRIO : WizardDialog, IPCMConfigurationWizard, IDisposable, IProgressReportingDispatcher
    {
        #region Events

        /// <summary>
        /// Back option in page left side panel click. Available for every page
        /// Checks the index of the selected page and based on which enables or disables the help provider button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wizardControl_BackClick(object sender, CancelEventArgs e)
        {
            // The sender must be a WizardControl, because the cast throws InvalidCastException for
            // any other type; the SelectedIndex at this point is still the page being left.
            WizardControl clickedControl = (WizardControl)sender;
            // Help for the page being left is cleared here, and the page that is entered next sets
            // its own help through SetWizardControlHelp in its Enter handler.
            UnsetWizardControlHelp();
            // Next is shown and enabled again because FinishPage_Enter hides it and
            // TestCommunicationPage_Enter disables it, and going back from either page must allow
            // moving forward again.
            parentWizard.ShowNextButton = Status.Yes;
            parentWizard.EnableNextButton = Status.Yes;
            if (clickedControl != null)
            {
                // Leaving the finish page adds OrderCodePage_Enter back, because that handler
                // unsubscribes itself at the end of each run and would otherwise not run when the
                // order code page is reached again; the flag records that the page was reached
                // through Back.
                if (clickedControl.FindForm().Text.Contains(resourceManager.GetString("FinishPage.CaptionTitle")))
                {
                    orderCodePage.Enter += new EventHandler(OrderCodePage_Enter);
                    isOrderCodePageEnteredFromBack = true;
                }

                // Going back from the order code page while it shows the offline caption removes
                // one OrderCodePage_Enter subscription, so a subscription added earlier does not
                // fire when that page is entered again.
                if (clickedControl.FindForm().Text.Contains(resourceManager.GetString("OrderCodePage.CaptionTitle_Sel")))
                {
                    orderCodePage.Enter -= new EventHandler(OrderCodePage_Enter);
                }
            }
            // Back from the last page hides Finish again, since FinishPage_Enter is the only
            // handler here that shows it.
            if (clickedControl.SelectedIndex == clickedControl.WizardPages.Count - 1)
            {
                this.parentWizard.ShowFinishButton = Status.No;
            }
            // Go back to the pages which are imported from IED
            if ((!(clickedControl.SelectedIndex > 1 && importedWizardPages != null))
                || (clickedControl.SelectedIndex > importedWizardPages.GetLength(0)))
            {
                // This runs when the index is 0 or 1, when there are no imported pages, or when
                // the index lies beyond the imported pages. For example, with 3 imported pages,
                // index 5 jumps to the popped index while index 2 keeps the control's default
                // step. It relies on backIndex holding the index to return to, and setting
                // e.Cancel stops the control from also stepping back by itself.
                clickedControl.SelectedIndex = (int)backIndex.Pop();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Finish button click event, clears the order number and performs other clean up activities
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wizardControl_FinishClick(Object sender, EventArgs e)
        {
            // Finishing makes the wizard's edits permanent by clearing the undo list kept for nso.
            conpackUtilities.ClearUndoList(nso);
            
            // InitOrderCode is reset to empty only when nso already has that property; the read
            // value in obj is not used.
            object obj = string.Empty;
            if (nso.TryGetPropertyValue("InitOrderCode", ref obj))
                nso.SetPropertyValue("InitOrderCode", typeof(string), string.Empty);

            // The stored IED user name and password are removed from the table and properties
            // named by these fields.
            conpackUtilities.RemoveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp);

            // The reminder to set the IED name is shown only on the offline path, and only when
            // the DataModelVersion attribute is not BayObjBased, compared without regard to case.
            if (!onlinePathSelected &&
                !string.Equals(nso.GetAttribute("DataModelVersion"), PCMINTERFACES.DataModelVersion.BayObjBased.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                // Program IDs containing COM600 get their own message, shown without a caption.
                if (progProID.Contains("COM600"))
                {
                    MessageBox.Show(resourceManager.GetString("setIEDNameForCOM600Communication"));
                }
                else
                {
                    MessageBox.Show(resourceManager.GetString("setIEDNameForCommunication"), resourceManager.GetString("setIEDNameForCommunicationCaption"));
                }
            }
            // Help is cleared last, after the message boxes have been closed.
            UnsetWizardControlHelp();

        }

        /// <summary>
        /// Cancel button click event, sends a signal to the communication toolbox for cancelling the ConfigurationWizard. 
        /// Restores the old order code and compose code from property set
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wizardControl_CancelClick(Object sender, EventArgs e)
        {
            // The old order code is restored only when the wizard was started from the composition
            // update tool and no default configuration is being generated. It is also skipped when
            // the stored old code is empty or equals the current one, and the compose code is then
            // recomputed from the restored order code.
            if (IsFromCompositionUpdateTool() && !_isGenerateDefConfig)
            {
                string oldOrderCode = GetOldOrderCodeProperty(nso);
                if (!string.IsNullOrEmpty(oldOrderCode))
                {
                    if (!ConPackUtilitiesRIO.GetOrderCode(nso).Equals(oldOrderCode))
                    {
                        ConPackUtilitiesRIO.SetOrderCodePropertyValue(nso, oldOrderCode);
                        ConPackUtilitiesRIO.SetComposeCodePropertyValue(nso);
                    }
                }
            }
                UnsetWizardControlHelp();
                // The cancel flag is set on every path, whether or not an order code was restored.
                ConfGenerationCancelOperation = true;
        }

        /// <summary>
        /// OnlineOffline page entered event
        /// To plot the page in center of the screen and for setting other properties
        /// The order code reading from the IED depends on Online and Offline selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnlineOfflinePage_Enter(object sender, EventArgs e)
        {
            // extraSize covers the left and right frame borders. extraHeight adds the caption, the
            // top and bottom borders, the taller of the wizard picture and header panel, the
            // header margin, and the trailer panel with its margin. For example, with 8 px
            // borders, a 23 px caption, a 60 px picture, a 50 px header, a 6 px header margin, a
            // 40 px trailer and a 6 px trailer margin, extraHeight is 23+16+60+6+40+6 = 151.
            int extraSize = 2 * SystemInformation.FrameBorderSize.Width;
            int extraHeight = SystemInformation.CaptionHeight
                   + 2 * SystemInformation.FrameBorderSize.Height
                   + Math.Max(this.parentWizard.Picture.Height, this.WizardControl.HeaderPanel.Height)
                   + this.WizardControl.HeaderPanel.Margin.Vertical
                    + this.parentWizard.TrailerPanel.Height
                   + this.parentWizard.TrailerPanel.Margin.Vertical;

            // The width is at least 440; for a group box at X=20 that is 380 wide with 8 px
            // borders, 20+380+16 = 416, so 440 is used.
            int newWidth = Math.Max(440, this.configurationModeGroupBox.Location.X + this.configurationModeGroupBox.Size.Width + extraSize);
            // The height is at least 450; a group box at Y=100 that is 250 high with extraHeight
            // 151 gives 501, which is kept.
            int newHeight = Math.Max(450, this.configurationModeGroupBox.Location.Y + this.configurationModeGroupBox.Size.Height + extraHeight);
            ((WizardPage)sender).FindForm().SuspendLayout();
            ((WizardPage)sender).FindForm().Size = new System.Drawing.Size(newWidth, newHeight);
            ((WizardPage)sender).FindForm().ClientSize = new System.Drawing.Size(newWidth - 2 * SystemInformation.FrameBorderSize.Width, newHeight - SystemInformation.CaptionHeight - 2 * SystemInformation.FrameBorderSize.Height);
            // The parent wizard only grows here, because each dimension takes the larger of the
            // new size and its current size, so entering this page never shrinks a wizard that a
            // larger page has widened.
            Size oldFormSize = this.parentWizard.Size;
            this.parentWizard.Size = new Size(Math.Max(newWidth, oldFormSize.Width), Math.Max(newHeight, oldFormSize.Height));
            // The client size is grown the same way, from the new outer size minus the caption and
            // both borders.
            oldFormSize = this.parentWizard.ClientSize;
            this.parentWizard.ClientSize = new Size(Math.Max(newWidth - 2 * SystemInformation.FrameBorderSize.Width, oldFormSize.Width), Math.Max(newHeight - SystemInformation.CaptionHeight - 2 * SystemInformation.FrameBorderSize.Height, oldFormSize.Height));

            ((WizardPage)sender).FindForm().ResumeLayout();

            // The relay image is set on each page entry, the same as in the other Enter handlers.
            SetWizardRelayImage();
            try
            {
                // For the COM600 kernel product, the offline path is forced and both radio buttons
                // are disabled so the user cannot switch to online.
                if (string.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    offlineRadioButton.Checked = true;
                    ChangeOnlineOffline(false);
                    onlineRadioButton.Enabled = false;
                    offlineRadioButton.Enabled = false;
                }
                else
                {
                    // For other products, the choice already shown on the radio buttons is applied
                    // again, so returning to this page keeps the earlier selection.
                    ChangeOnlineOffline(onlineRadioButton.Checked);
                }
            }
            catch
            {
            }

            // Back is disabled because this handler treats the page as the wizard's starting page.
            parentWizard.EnableBackButton = Status.No;
            parentWizard.EnableNextButton = Status.Yes;
            SetWizardControlHelp(helpProvider1.HelpNamespace, helpProvider1.GetHelpNavigator(onlineOfflinePage), helpProvider1.GetHelpKeyword(onlineOfflinePage));
        }

        /// <summary>
        /// Order code page entered event
        /// To plot the page in center of the screen and for displaying the order number if already configured in the IED
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OrderCodePage_Enter(object sender, EventArgs e)
        {
            // The combo handlers are detached before the page is filled in code, so that
            // OrderCodePageInit and ClearOrderNumberCombos do not trigger them; they are attached
            // again near the end of this method.
            RemoveHwSwComboBoxSICEvents(SynchronizationContext.Current);
            string moduleComposition = string.Empty;
            SetWizardRelayImage();
            parentWizard.EnableBackButton = Status.Yes;
            SetWizardControlHelp(helpProvider1.HelpNamespace, helpProvider1.GetHelpNavigator(orderCodePage), helpProvider1.GetHelpKeyword(orderCodePage));
            int extraSize = 0;
            // Unlike the other pages, no caption or border height is added here. The extra height
            // is three times the group box bottom padding plus 1, plus the header and trailer
            // heights and margins, and extraSize stays 0.
            int extraHeight = 3 * grpOrdNumFields.Padding.Bottom + 1
                    + Math.Max(this.parentWizard.Picture.Height, this.WizardControl.HeaderPanel.Height)
                   + this.WizardControl.HeaderPanel.Margin.Vertical
                    + this.parentWizard.TrailerPanel.Height
                   + this.parentWizard.TrailerPanel.Margin.Vertical;

            ((WizardPage)sender).FindForm().SuspendLayout();
            // The form is first sized to the order number group box, and then its client area is
            // enlarged by extraHeight.
            int newWidth = grpOrdNumFields.Width;
            int newHeight = grpOrdNumFields.Height;
            ((WizardPage)sender).FindForm().Size = new System.Drawing.Size(newWidth, newHeight);
            ((WizardPage)sender).FindForm().ClientSize = new System.Drawing.Size(newWidth + extraSize, newHeight + extraHeight);
            // The form is centred in the working area, at half the area size minus half the form
            // size; for example, a 1920x1040 area and a 600x700 form give the position (660, 170).
            int screenXPos = SystemInformation.WorkingArea.Size.Width / 2 - ((WizardPage)sender).FindForm().Size.Width / 2;
            int screenYPos = SystemInformation.WorkingArea.Size.Height / 2 - ((WizardPage)sender).FindForm().Size.Height / 2;
            ((WizardPage)sender).FindForm().Location = new Point(screenXPos, screenYPos);
            ((WizardPage)sender).FindForm().ResumeLayout();
            // The defaults are an empty order code and an offline-configured flag of true; the
            // flag keeps true only on the online path when nso holds no order code.
            string orderCodeFromNso = "";
            bool isOfflineConfigured = true;
            try
            {
                // When nso already holds an order code, a trimmed copy is kept in
                // _strOrderCodeTemp and Next is enabled at once.
                orderCodeFromNso = ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso);
                if (!string.IsNullOrEmpty(orderCodeFromNso))
                {
                    _strOrderCodeTemp = orderCodeFromNso.Trim();
                    isOfflineConfigured = false;
                    parentWizard.EnableNextButton = Status.Yes;
                }
            }
            catch
            {
            }
            // On the online path the generic captions and the online help keyword are used. The
            // generate button is labelled for scanning and enabled, but it is hidden.
            if (onlinePathSelected)
            {
                orderCodePage.CaptionTitle = resourceManager.GetString("OrderCodePage.CaptionTitle_Gen");
                orderCodePage.SubTitle = resourceManager.GetString("OrderCodePage.SubTitle_Gen");
                helpProvider1.SetHelpKeyword(orderCodePage, resourceManager.GetString("OrderCodePage.Online.help"));
                btnOrderCodeGenerate.Visible = false;
                btnOrderCodeGenerate.Enabled = true;
                btnOrderCodeGenerate.Text = resourceManager.GetString("btn_Scan.Text");
            }
            else
            {
                // On the offline path the selection captions are used, and the button is labelled
                // for generating but is hidden and disabled. The offline-configured flag is forced
                // to false whatever nso holds.
                orderCodePage.CaptionTitle = resourceManager.GetString("OrderCodePage.CaptionTitle_Sel");
                orderCodePage.SubTitle = resourceManager.GetString("OrderCodePage.SubTitle_Sel");
                helpProvider1.SetHelpKeyword(orderCodePage, resourceManager.GetString("OrderCodePage.Offline.help"));
                btnOrderCodeGenerate.Text = resourceManager.GetString("btn_Generate.Text");
                btnOrderCodeGenerate.Visible = false;
                btnOrderCodeGenerate.Enabled = false;
                isOfflineConfigured = false;
            }

            // The stored order code, the flag and the current UI context are passed to
            // OrderCodePageInit, which fills the order code combos.
            OrderCodePageInit(orderCodeFromNso, isOfflineConfigured, SynchronizationContext.Current);

            // The module composition joined with "-" is used only to count the I/O channels shown
            // in the label below.
            moduleComposition = GetModuleComposition("-");
            // The order code version of this wizard is copied to the static ConPackUtilitiesRIO,
            // so the static helpers use the same version.
            ConPackUtilitiesRIO.OrderCodeVersion = OrderCodeVersion;

            lblConfiguredChannel.Text = resourceManager.GetString("lblConfiguredChannel.Text") + GetNumberofIOChannels(moduleComposition).ToString();

            // The stored order code is read again at this point. Generate is disabled and Next
            // enabled when nso holds a code, the code read at the start is not the fixed pattern
            // compared here, and the wizard was not started from the composition update tool.
            if (!string.IsNullOrEmpty(ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso)) &&
                !orderCodeFromNso.Equals("---AA-LAG------------------------------", StringComparison.InvariantCultureIgnoreCase) &&
                !IsFromCompositionUpdateTool())
            {
                btnOrderCodeGenerate.Enabled = false;
                parentWizard.EnableNextButton = Status.Yes;
            }
            else if (IsFromCompositionUpdateTool() && onlinePathSelected)
            {
                // From the composition update tool on the online path, a code that was already
                // generated once is kept; otherwise the combos are cleared and the channel count
                // is shown as 0.
                if (_IsOrderCodeGeneratedOnce)
                {
                    btnOrderCodeGenerate.Enabled = false;
                    parentWizard.EnableNextButton = Status.Yes;
                }
                else
                {
                    ClearOrderNumberCombos(SynchronizationContext.Current);
                    lblConfiguredChannel.Text = resourceManager.GetString("lblConfiguredChannel.Text") + " 0";
                }
            }
            else if (IsFromCompositionUpdateTool() && offlinePathSelected)
            {
                // From the composition update tool on the offline path, the software communication
                // module combo and Generate are locked.
                cmbSWComMod.Enabled = false;
                btnOrderCodeGenerate.Enabled = false;
            }
            if (onlinePathSelected)
            {
                // On the online path the OnlineOrderCodeRead event is raised at once with this
                // handler's own sender and arguments.
                OnlineOrderCodeRead.Invoke(sender, e);
            }
            
            // The handler removes its own subscription, so later entries to the page skip it until
            // wizardControl_BackClick adds it again when leaving the finish page.
            orderCodePage.Enter -= new EventHandler(OrderCodePage_Enter);

            // The handlers are attached again only after all changes made in code above, so only
            // later user selections reach them.
            AddHwSwComboBoxSICEvents(SynchronizationContext.Current);
            if (cmbSWComMod.SelectedItem != null)
            {
                // The software communication module value selected now is saved in
                // strPrevValueOFSWCombo.
                strPrevValueOFSWCombo = ((OrderDisplayValuePair)cmbSWComMod.SelectedItem).Value;
            }

            if (!onlinePathSelected || IsFromCompositionUpdateTool())
            {
                // When offline, or when started from the composition update tool, the Generate and
                // Next states are worked out again from the current combo selections.
                SetGenerateAndNextButtonEnabledProperty();
            }

        }

        #region "AddHwSwComboBoxSICEvents"

        /// <summary>
        /// exceute in UI Thread - Adds OrderCodePage significant events (SIC) to particular UIControl on the UI Thread
        /// </summary>
        private void AddHwSwComboBoxSICEvents(SynchronizationContext uiThreadContext)
        {
            try
            {
                // Send blocks until the delegate has run on the context's thread. Any exception,
                // including one from a null context, is logged as two PCMToolMessage entries and
                // is not thrown. Calling this twice without RemoveHwSwComboBoxSICEvents in between
                // would subscribe each handler twice, so calls must be paired with that method.
                uiThreadContext.Send(state =>
                {
                    // All ten software position combos share one handler, the two power supply
                    // combos and the hardware communication module combo share another, and each
                    // hardware position combo has its own handler.
                    cmbSWPosition1.SelectedIndexChanged += new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition2.SelectedIndexChanged += new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition3.SelectedIndexChanged += new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition4.SelectedIndexChanged += new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition5.SelectedIndexChanged += new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition6.SelectedIndexChanged += new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition7.SelectedIndexChanged += new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition8.SelectedIndexChanged += new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition9.SelectedIndexChanged += new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition10.SelectedIndexChanged += new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbHWPowerSupply2.SelectedIndexChanged += HwComboBox_SelectedIndexChanged;
                    cmbHWPowerSupply1.SelectedIndexChanged += HwComboBox_SelectedIndexChanged;
                    cmbHWComMod.SelectedIndexChanged += HwComboBox_SelectedIndexChanged;
                    cmbHWPosition1.SelectedIndexChanged += cmbHWPosition1_SelectedIndexChanged;
                    cmbHWPosition2.SelectedIndexChanged += cmbHWPosition2_SelectedIndexChanged;
                    cmbHWPosition3.SelectedIndexChanged += cmbHWPosition3_SelectedIndexChanged;
                    cmbHWPosition4.SelectedIndexChanged += cmbHWPosition4_SelectedIndexChanged;
                    cmbHWPosition5.SelectedIndexChanged += cmbHWPosition5_SelectedIndexChanged;
                    cmbHWPosition6.SelectedIndexChanged += cmbHWPosition6_SelectedIndexChanged;
                    cmbHWPosition7.SelectedIndexChanged += cmbHWPosition7_SelectedIndexChanged;
                    cmbHWPosition8.SelectedIndexChanged += cmbHWPosition8_SelectedIndexChanged;
                    cmbHWPosition9.SelectedIndexChanged += cmbHWPosition9_SelectedIndexChanged;
                    cmbHWPosition10.SelectedIndexChanged += cmbHWPosition10_SelectedIndexChanged;

                }, null);
            }
            catch (Exception e)
            {
                // The stack trace is logged first, followed by the localized message for the
                // failed subscription.
                new PCMToolMessage(e.StackTrace.ToString(), Category.Exception);
                new PCMToolMessage(resourceManager.GetString("UnableToSubscribeSelectedIndexEvent"), Category.Exception);
            }
        }
        #endregion

        #region "RemoveOCPSignificantEvents"

        /// <summary>
        /// Executes in UI Thread - Removes OrderCodePage significant events from UIControl on the UI thread
        /// </summary>
        private void RemoveHwSwComboBoxSICEvents(SynchronizationContext uiThreadContext)
        {
            try
            {
                // The same Send pattern and logging are used as in AddHwSwComboBoxSICEvents.
                uiThreadContext.Send(state =>
                {
                    // Removing with a new delegate instance works because delegate equality
                    // compares the target and the method, and removing a handler that is not
                    // subscribed does nothing, so this is harmless on the first entry.
                    cmbSWPosition1.SelectedIndexChanged -= new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition2.SelectedIndexChanged -= new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition3.SelectedIndexChanged -= new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition4.SelectedIndexChanged -= new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition5.SelectedIndexChanged -= new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition6.SelectedIndexChanged -= new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition7.SelectedIndexChanged -= new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition8.SelectedIndexChanged -= new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition9.SelectedIndexChanged -= new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbSWPosition10.SelectedIndexChanged -= new System.EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbHWPowerSupply2.SelectedIndexChanged -= HwComboBox_SelectedIndexChanged;
                    cmbHWPowerSupply1.SelectedIndexChanged -= HwComboBox_SelectedIndexChanged;
                    cmbHWComMod.SelectedIndexChanged -= HwComboBox_SelectedIndexChanged;
                    cmbHWPosition1.SelectedIndexChanged -= cmbHWPosition1_SelectedIndexChanged;
                    cmbHWPosition2.SelectedIndexChanged -= cmbHWPosition2_SelectedIndexChanged;
                    cmbHWPosition3.SelectedIndexChanged -= cmbHWPosition3_SelectedIndexChanged;
                    cmbHWPosition4.SelectedIndexChanged -= cmbHWPosition4_SelectedIndexChanged;
                    cmbHWPosition5.SelectedIndexChanged -= cmbHWPosition5_SelectedIndexChanged;
                    cmbHWPosition6.SelectedIndexChanged -= cmbHWPosition6_SelectedIndexChanged;
                    cmbHWPosition7.SelectedIndexChanged -= cmbHWPosition7_SelectedIndexChanged;
                    cmbHWPosition8.SelectedIndexChanged -= cmbHWPosition8_SelectedIndexChanged;
                    cmbHWPosition9.SelectedIndexChanged -= cmbHWPosition9_SelectedIndexChanged;
                    cmbHWPosition10.SelectedIndexChanged -= cmbHWPosition10_SelectedIndexChanged;
                }, null);
            }
            catch (Exception e)
            {
                new PCMToolMessage(e.StackTrace.ToString(), Category.Exception);
                // Only the localized message differs from the subscribe case.
                new PCMToolMessage(resourceManager.GetString("UnableToUnsubscribeSelectedIndexEvent"), Category.Exception);
            }
        }
        #endregion

        /// <summary>
        /// Generate Configuration page entered event
        /// To plot the page in center of the screen and for labelling the buttons depending on the protocol selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GenerateConfPage_Enter(object sender, EventArgs e)
        {
            /* Instead of layouting manually, by means of this it is easier to ensure having the same layout on different tools */
            ((WizardPage)sender).FindForm().Size = new Size(440, 450);
            // Protocols starting with IEC61850 get scan or import labels depending on the path,
            // and all other protocols get generate labels.
            if (GetProtocol(nso).StartsWith("IEC61850"))
            {
                if (onlinePathSelected)
                {
                    generateButton.Text = resourceManager.GetString("scan");
                    generateLabel.Text = resourceManager.GetString("scanFromGateway");
                }
                else
                {
                    generateButton.Text = resourceManager.GetString("import");
                    generateLabel.Text = resourceManager.GetString("importCID");
                }
            }
            else
            {
                generateButton.Text = resourceManager.GetString("generate");
                generateLabel.Text = resourceManager.GetString("generateConf");
            }
            // On the online path the button is disabled and groupBox1 is hidden; on the offline
            // path both are available.
            if (onlinePathSelected )
            {
                generateButton.Enabled = false;
                groupBox1.Visible = false;
            }
            else
            {
                generateButton.Enabled = true;
                groupBox1.Visible = true;
            }

            // The relay image and this page's help are applied after the labels have been set.
            SetWizardRelayImage();
            SetWizardControlHelp(helpProvider1.HelpNamespace, helpProvider1.GetHelpNavigator(generateConfPage), helpProvider1.GetHelpKeyword(generateConfPage));
        }

        /// <summary>
        /// Test Communication page entered event
        /// To plot the page in center of the screen and for setting Next button to disabled until communication is established
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TestCommunicationPage_Enter(object sender, EventArgs e)
        {
            /* Instead of layouting manually, by means of this it is easier to ensure having the same layout on different tools */
            ((WizardPage)sender).FindForm().Size = new Size(440, 450);
            // The previous test result is cleared, and Next stays disabled from here because this
            // handler does not enable it again.
            testResultLabel.Text = "";
            parentWizard.EnableNextButton = Status.No;

            // The relay image and this page's help are set the same way as on the other pages.
            SetWizardRelayImage();
            SetWizardControlHelp(helpProvider1.HelpNamespace, helpProvider1.GetHelpNavigator(testCommunicationPage), helpProvider1.GetHelpKeyword(testCommunicationPage));
        }


        /// <summary>
        /// Sets the page content depending on the configured stack
        /// </summary>
        /// <returns> Returns the selected stack</returns>
        private string GetSummary()
        {
            // The summary is built line by line with "\r\n" separators and starts with the power
            // supply and communication module lines; the local strings below hold the parts before
            // they are appended.
            string strPowerSupply = string.Empty;
            string strComMod = string.Empty;

            string strDigInputModule = string.Empty;
            string strdDigInputChannel = string.Empty;
            string strDigOutputModule = string.Empty;
            string strdDigOutputChannel = string.Empty;

            string strAINModule = string.Empty;
            string strdAINChannel = string.Empty;
            string strAOutModule = string.Empty;
            string strAOutChannel = string.Empty;

            string strSIM8FModule = string.Empty;
            string strSIM4FModule = string.Empty;

            string strSCMModule = string.Empty;
            string strSCMChannel = string.Empty;

            SummaryData objSummaryData = null;

            StringBuilder summary = new StringBuilder();
            string strSummary = string.Empty;
            string strCount = string.Empty;
            try
            {
                // GetSummaryData supplies the module and channel counts; when it returns null,
                // only the first two lines are produced.
                objSummaryData = GetSummaryData();

                // The single power supply text is used only when the second supply combo has a
                // selection whose name equals CommonConstants.NotConfigStr; when it has no
                // selection, the double power supply text is shown.
                if (cmbPowerSupply2.SelectedItem !=null && ((OrderDisplayValuePair)cmbPowerSupply2.SelectedItem).Name.Equals(CommonConstants.NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
                    strPowerSupply = resourceManager.GetString("lblPowerSupply.Text") + resourceManager.GetString("singlePowerSupply") + "\r\n";
                else
                    strPowerSupply = resourceManager.GetString("lblPowerSupply.Text") + resourceManager.GetString("doublePowerSupply") + "\r\n";

                // This cast expects cmbComMod to have a selected item, because a null selection
                // throws and sends control to the catch block.
                strComMod = resourceManager.GetString("lblLECMVersion.Text") + " : " + ((OrderDisplayValuePair)cmbComMod.SelectedItem).Name + "\r\n";
                summary.Append(strPowerSupply + strComMod);
                // A module group is added only when its module count is above zero. For example, 2
                // digital input modules with 32 channels append a line break, the module text with
                // 2, another line break and the channel text with 32.
                if (objSummaryData != null)
                {
                    if (objSummaryData.DigitalInputModules > 0)
                    {
                        strDigInputModule = "\r\n" + resourceManager.GetString("digitalInputModules") + objSummaryData.DigitalInputModules + "\r\n";
                        strCount = resourceManager.GetString("digitalInputChannels") + objSummaryData.DigitalInputChannels;
                        summary.Append(strDigInputModule + strCount);
                    }

                    if (objSummaryData.DigitalOutputModules > 0)
                    {
                        strDigOutputModule = "\r\n" + resourceManager.GetString("digitalOutputModules") + objSummaryData.DigitalOutputModules + "\r\n";
                        strCount = resourceManager.GetString("digitalOutputChannels") + objSummaryData.DigitalOutputChannels;
                        summary.Append(strDigOutputModule + strCount);
                    }

                    if (objSummaryData.RTDModules > 0)
                    {
                        strAINModule = "\r\n" + resourceManager.GetString("rtdModules") + objSummaryData.RTDModules + "\r\n";
                        strCount = resourceManager.GetString("rtdmAinChannels") + objSummaryData.RTDmAinChannels;
                        summary.Append(strAINModule + strCount);
                    }

                    if (objSummaryData.AnalogOutputModules > 0)
                    {
                        strAOutModule = "\r\n" + resourceManager.GetString("analogOutputModules") + objSummaryData.AnalogOutputModules + "\r\n";
                        strCount = resourceManager.GetString("mAoutChannels") + objSummaryData.mAoutChannels;
                        summary.Append(strAOutModule + strCount);
                    }

                    // The SIM8F and SIM4F groups add only a module count line, with no channel
                    // line.
                    if (objSummaryData.SIM8FModules > 0)
                    {
                        strSIM8FModule = "\r\n" + resourceManager.GetString("sim8fModules") + objSummaryData.SIM8FModules;
                        summary.Append(strSIM8FModule);
                    }

                    if (objSummaryData.SIM4FMODULES > 0)
                    {
                        strSIM4FModule = "\r\n" + resourceManager.GetString("sim4fModules") + objSummaryData.SIM4FMODULES;
                        summary.Append(strSIM4FModule);
                    }

                    if (objSummaryData.SCMModules > 0)
                    {
                        strSCMModule = "\r\n" + resourceManager.GetString("scmModules") + objSummaryData.SCMModules + "\r\n";
                        strCount = resourceManager.GetString("scmChannels") + objSummaryData.SCMChannels;
                        summary.Append(strSCMModule + strCount);
                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure the builder is set to null, and Convert.ToString of a null object
                // returns an empty string, so the finish page then shows an empty summary.
                summary = null;
                new PCMToolMessage("GetSummary: " + ex.Message, Category.Exception);
                new PCMToolMessage(resourceManager.GetString("errorWhileGettingStackInfo"), Category.Warning);
            }
            // The result is either the full text or an empty string, and it is never null.
            return Convert.ToString(summary);

        }

        /// <summary>
        /// Finish page entered event
        /// To plot the page in center of the screen and displays the configured hardware settings 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FinishPage_Enter(object sender, EventArgs e)
        {
            // The helper is declared outside the try block so that the finally block can dispose
            // it.
            ConPackUtilities.CommunicationHelper objCommunicationHelper = null;

            // Here extraSize is 6 plus one border width, and the height sum is the same as in
            // OnlineOfflinePage_Enter.
            int extraSize = 6 + SystemInformation.FrameBorderSize.Width;
            int extraHeight = SystemInformation.CaptionHeight
                   + 2 * SystemInformation.FrameBorderSize.Height
                   + Math.Max(this.parentWizard.Picture.Height, this.WizardControl.HeaderPanel.Height)
                   + this.WizardControl.HeaderPanel.Margin.Vertical
                   + this.parentWizard.TrailerPanel.Height
                   + this.parentWizard.TrailerPanel.Margin.Vertical;

            // The size follows the bottom right corner of txtOrderNumber, with minimums of 440
            // wide and 500 high.
            int newWidth = Math.Max(440, this.txtOrderNumber.Location.X + this.txtOrderNumber.Size.Width + extraSize);
            int newHeight = Math.Max(500, this.txtOrderNumber.Location.Y + this.txtOrderNumber.Size.Height + extraHeight);
            ((WizardPage)sender).FindForm().SuspendLayout();
            ((WizardPage)sender).FindForm().Size = new System.Drawing.Size(newWidth, newHeight);
            ((WizardPage)sender).FindForm().ClientSize = new System.Drawing.Size(newWidth - 5, newHeight);
            // As on the online/offline page, the parent wizard only grows.
            Size oldFormSize = this.parentWizard.Size;
            this.parentWizard.Size = new Size(Math.Max(newWidth, oldFormSize.Width), Math.Max(newHeight, oldFormSize.Height));
            oldFormSize = this.parentWizard.ClientSize;
            // The client height subtracts the caption plus 3, which is a different reduction from
            // the one used in OnlineOfflinePage_Enter.
            this.parentWizard.ClientSize = new Size(Math.Max(newWidth - 5, oldFormSize.Width), Math.Max(newHeight - SystemInformation.CaptionHeight - 3, oldFormSize.Height));
            ((WizardPage)sender).FindForm().ResumeLayout();

            // Only Finish is left visible, and wizardControl_BackClick shows Next again and hides
            // Finish when leaving the last page.
            parentWizard.ShowFinishButton = Status.Yes;
            parentWizard.ShowBackButton = Status.No;
            parentWizard.ShowNextButton = Status.No;
            SetWizardRelayImage();
            SetWizardControlHelp(helpProvider1.HelpNamespace, helpProvider1.GetHelpNavigator(finishPage), helpProvider1.GetHelpKeyword(finishPage));

            // The IED type is shown with a leading space only when it is not empty; the version
            // also requires the IEDVersion property to exist.
            if (iedNso.Dso.GetPropertyValue("IEDType").ToString() != "")
                txtIedType.Text = " " + iedNso.Dso.GetPropertyValue("IEDType").ToString();

            if (iedNso.Dso.HasProperty("IEDVersion") && iedNso.Dso.GetPropertyValue("IEDVersion").ToString() != "")
                txtIedVersion.Text = " " + iedNso.Dso.GetPropertyValue("IEDVersion").ToString();

            // The IP address is read only for products other than COM600, and a failure is logged
            // without stopping the page.
            if (string.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                try
                {
                    objCommunicationHelper = new ConPackUtilities.CommunicationHelper(nso);
                    if (objCommunicationHelper != null)
                        txtIpAddress.Text = " " + objCommunicationHelper.GetIPAddress(nso);
                }
                catch (Exception)
                {
                    new PCMToolMessage(resourceManager.GetString("unableToUpdateIPAddress"), Category.Exception);
                }
                finally
                {
                    // The null-conditional call covers a constructor that threw before the helper
                    // was assigned.
                    objCommunicationHelper?.Dispose();
                }
            }

            // The summary goes into the multiline txtOrderNumber box, whose position also set the
            // form size above.
            txtOrderNumber.Text = GetSummary();
        }
		#endregion // Events
	}
}
