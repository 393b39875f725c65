#region Using Declarations
using Crownwood.DotNetMagic.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.IO;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.RIO;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.Utility.Logging;
using System.Xml;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.Utility.Exceptions;
using System.Runtime.InteropServices;
using System.Linq;

#endregion

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    /// <summary>
    /// Configuration Wizard provides IED Order Number configuration support and allows the user 
    /// to configure Communication and other settings for RIO configured IED's in the PACT Toolkit. 
    /// The basis I/O cards and order variants displayed in the Configuration Wizard are created 
    /// as Data Structures, such as the TH_I401 card inside RES670_TCP.
    /// The Configuration Wizard returns new Order Code string and the SW and HW attribute updates 
    /// to the existing data structures. New Data structures are also created in some cases.
    /// </summary>
    [Guid("C24B2DF0-B766-4df5-95F7-5AF29BA02C70")]
    public partial class ConfigurationWizardRIO : WizardDialog, IPCMConfigurationWizard, IProgressReportingDispatcher
    {
        /// <summary>
        /// Deletes only the cached LN instance value files in this IED's GUID folder. Other cache
        /// files in that folder are kept. A missing folder means there is nothing to delete.
        /// </summary>
        void ClearSclLnInstanceValCacheFiles()
        {
            // In SCLDataCache folder we store all imported LN
            // cache content, for each IED objects
            string sCachePath = Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation,
                "FIConPackImportedCID"),
                "SclTemp");

            // The folder is keyed by the current object's GUID, so clearing the cache for one IED
            // never touches another IED's folder.
            sCachePath = Path.Combine(sCachePath, nso.GuidValue.ToString());

            // Check for directory existance
            if (Directory.Exists(sCachePath))
            {
                // Get the  LnInstVal Xml cache files, which is present inside the IED GUID folder. 
                // Where GUID corrosponds to IED on which the ConfigWizard is called.
                var sFilesArray = Directory.GetFiles(sCachePath).Where(e => e.Contains("GetLNInstanceValSCL"));

                // Iterate and remove each File
                foreach (string sFile in sFilesArray)
                {
                    // If one file fails to delete, a message is logged and the loop goes on to the
                    // rest. No exception leaves this method.
                    try
                    {
                        File.Delete(sFile);
                    }
                    catch (Exception)
                    {
                        // Log the failure Message.
                        new PCMToolMessage(string.Format("{0}", resourceManager.GetString("SCLInstanceFileDeleteFailed")),
                            Category.Information);

                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Model/Product code changed. Update the HW modules under 
        /// the selected IED. This is done by comparing the child nodes
        /// present under ied.Housing and removing nodes that dont have 
        /// a function associated with them.
        /// </summary>
        private void UpdateHWModulesFromCUT(IIED ied
            , string t_HousingName
            , List<string> l_ProductTypeCodeFunctions)
        {
            // The t_HousingName parameter is not used. The housing name is read from ied.Housing
            // instead. A failure is only logged as information, so the wizard carries on.
            try
            {
                // On Scan, IED housing and accordingly the HW modules 
                // under it are updated. So Housing modules will 
                // have to updated according to the ScannedObject Housing
                conpackUtilities.UpdateHWModules(nso,
                    ied.Housing.Name,
                   l_ProductTypeCodeFunctions);
            }
            catch (Exception exc)
            {
                new PCMToolMessage(exc.Message.Trim(), Category.Information);
            }
        }


        // outs a collection of NSOs that are instances of function blocks 
        public void GetFBNsos(IPCMNavigatorStructureObject rootNso)
        {
            // Results are added to the shared fbNSOCollection field. Nothing clears the field
            // here, so results from earlier calls stay in it.
            try
            {
                foreach (IPCMNavigatorStructureObject childNso in rootNso.GetAllNodesOnObject())
                {
                    // function block data structure object type
                    if ((int)childNso.Dso.DataStructureObjectType == 1040)
                    {
                        fbNSOCollection.Add(childNso);
                    }
                    // The recursion goes down the whole subtree. GetAllNodesOnObject is called
                    // twice for each child, once for the loop and once for this check.
                    if (childNso.GetAllNodesOnObject().Length > 0)
                    {
                        // its a recccursive fn. This call will once again loop through the current 
                        // loop nso for child nsos. 
                        GetFBNsos(childNso);
                    }
                }
            }
            catch (Exception exc)
            {
                // A failure during the traversal is raised again only while the IsCRWOngoing check
                // holds. Otherwise it is dropped and the collection keeps whatever was gathered
                // before the failure.
                if (ConPackUtilitiesRIO.IsCRWOngoing(nso))
                {
                    throw new PCMToolException(exc.Message, Category.Information);
                }
            }
        }

        /// <summary>
        /// Begin communication. This member is called when user enters Online config options
        /// </summary>
        private bool RebootIED()
        {
            // Nullable so three outcomes can be told apart: true means rebooted, false means a
            // known failure, and null means the reboot call returned no answer. Null gets its own
            // message below.
            bool? reBootStatus = true;
            bool? isIEDOnline = false;
            CommunicationHelper commHelper = new CommunicationHelper(nso);
            new PCMToolMessage("REBOOT sequence: Calling Beginsession", Category.SystemInfo);
            // A session must be open before the online check or the reboot. Every path out of this
            // method ends the session once and drops the helper.
            try
            {
                commHelper.BeginSession(nso);

                isIEDOnline = commHelper.IsDeviceOnline(nso);
            }
            catch (Exception exception)
            {
                // The session may be half open when this exception is raised, so it is closed
                // before the error is shown. The method then returns early and skips the status
                // text and log lines at the end.
                commHelper.EndSession();
                commHelper = null;

                reBootStatus = false;

                MessageBox.Show(exception.Message, resourceManager.GetString("CommunicationError"),
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Error);

                return false;
            }

            // Compared with "== true" because isIEDOnline is a nullable bool. A null result from
            // IsDeviceOnline takes the offline branch, the same as false.
            if (isIEDOnline == true)
            {

                // onGoingOperation only ever has text appended, so the progress text builds up:
                // "rebooting" now, then "ready" or "failed" further down.
                onGoingOperation += resourceManager.GetString("rebooting");

                // The wait cursor covers the blocking reboot call. It is put back to Arrow after
                // the result messages, on both success and failure.
                Cursor.Current = Cursors.WaitCursor;
                Cursor.Show();
                try
                {
                    // The second argument is passed to the reboot call exactly as written here.
                    reBootStatus = commHelper.RebootDevice(nso, 40);
                }
                catch (Exception ex)
                {
                    reBootStatus = false;
                    new PCMToolMessage("Rebooting device failed: " + ex.Message, Category.SystemInfo);
                    MessageBox.Show(resourceManager.GetString("rebootFailed"),
                                        resourceManager.GetString("btn_Scan.Text"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // The session is ended in finally, so it closes whether the reboot returns or
                    // throws, and it closes before any result dialog is shown.
                    commHelper.EndSession();
                    commHelper = null;
                }

                // After an exception, reBootStatus is already false, so the user sees two dialogs:
                // "rebootFailed" from the catch block and then "iedDidNotReboot" here.
                if (reBootStatus == false)
                {
                    MessageBox.Show(resourceManager.GetString("iedDidNotReboot"),
                        resourceManager.GetString("btn_Scan.Text"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                else if (reBootStatus == null)
                {
                    MessageBox.Show(resourceManager.GetString("rebootFailed"),
                        resourceManager.GetString("btn_Scan.Text"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                Cursor.Current = Cursors.Arrow;
                Cursor.Show();
            }
            else
            {
                // The device did not report online. The session opened above is closed here,
                // because the finally block only runs on the online path.
                commHelper.EndSession();
                commHelper = null;
                reBootStatus = false;
                MessageBox.Show(resourceManager.GetString("CommunicationError"), resourceManager.GetString("commError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (reBootStatus == true)
            {
                onGoingOperation += resourceManager.GetString("ready");
            }
            else
            {
                onGoingOperation += resourceManager.GetString("failed");
            }

            // Pumps pending window messages so the updated status text is drawn before the method
            // returns.
            Application.DoEvents();

            // Only a definite true counts as success. Both false and null are logged as a failed
            // reboot.
            if (reBootStatus == true)
            {
                new PCMToolMessage("REBOOT sequence: IED rebooted succesfully", Category.SystemInfo);
                return true;
            }
            else
            {
                new PCMToolMessage("REBOOT sequence: IED reboot failed.", Category.SystemInfo);
                return false;
            }
        }

        /// <summary>
        /// Executes when user clicks on test communication. It reads the basic identification 
        /// parameters and compares the values with the factory default values 
        /// (from IED xml and IED_CID xml).
        /// Displays result based on comparison.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void testCommButton_Click(object sender, EventArgs e)
        {
            ReadIdentificationParameters();
        }

        /// <summary>
        /// Handles the CheckedChanged event of the OnlineRadioButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnlineRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The sender is cast to RadioButton, so this handler must only be wired to a radio
            // button.
            ChangeOnlineOffline(((RadioButton)sender).Checked);

            // Outside the composition update tool, going online clears the stored order code, and
            // going offline restores it from _strOrderCodeTemp.
            if (!IsFromCompositionUpdateTool())
            {
                if (nso.Dso.HasProperty("OrderCode"))
                {
                    if (onlinePathSelected)
                    {
                        ConPackUtilitiesRIO.SetOrderCodePropertyValue(nso, string.Empty);
                    }
                    else
                    {
                        ConPackUtilitiesRIO.SetOrderCodePropertyValue(nso, _strOrderCodeTemp);
                    }
                }
                else new PCMToolMessage(resourceManager.GetString("orderCodeDoesNotExist"), Category.SystemInfo);
            }
            else // called from the composition update tool, we need to call the ordecode generation method only once
                _IsOrderCodeGeneratedOnce = false;
        }

        /// <summary>
        /// Only a single key is matched, and only against an item whose whole text is that
        /// uppercase character. Handled is always set to true, so typed characters never reach the
        /// box's text. This makes the combo box a one-key selector, and the same pattern is
        /// repeated for every slot box below.
        /// </summary>
        private void cmbPowerSupply_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = ((ComboBox)sender).FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            // FindStringExact returns -1 when nothing matches. In that case the key is simply
            // ignored and the selection stays as it was.
            if (index >= 0)
            {
                ((ComboBox)sender).SelectedIndex = index;
                ((ComboBox)sender).SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbPosition1_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbPosition1.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbPosition1.SelectedIndex = index;
                cmbPosition1.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbPosition2_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbPosition2.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbPosition2.SelectedIndex = index;
                cmbPosition2.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbPosition3_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbPosition3.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbPosition3.SelectedIndex = index;
                cmbPosition3.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbPosition4_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbPosition4.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbPosition4.SelectedIndex = index;
                cmbPosition4.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbPosition5_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbPosition5.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbPosition5.SelectedIndex = index;
                cmbPosition5.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbPosition6_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbPosition6.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbPosition6.SelectedIndex = index;
                cmbPosition6.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbPosition7_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbPosition7.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbPosition7.SelectedIndex = index;
                cmbPosition7.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbPosition8_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbPosition8.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbPosition8.SelectedIndex = index;
                cmbPosition8.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbPosition9_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbPosition9.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbPosition9.SelectedIndex = index;
                cmbPosition9.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbPosition10_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbPosition10.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbPosition10.SelectedIndex = index;
                cmbPosition10.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbComMod_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbComMod.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbComMod.SelectedIndex = index;
                cmbComMod.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbHWPowerSupply_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = ((ComboBox)sender).FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                ((ComboBox)sender).SelectedIndex = index;
                ((ComboBox)sender).SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbHWPosition1_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbHWPosition1.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbHWPosition1.SelectedIndex = index;
                cmbHWPosition1.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbHWPosition2_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbHWPosition2.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbHWPosition2.SelectedIndex = index;
                cmbHWPosition2.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbHWPosition3_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbHWPosition3.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbHWPosition3.SelectedIndex = index;
                cmbHWPosition3.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbHWPosition4_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbHWPosition4.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbHWPosition4.SelectedIndex = index;
                cmbHWPosition4.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbHWPosition5_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbHWPosition5.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbHWPosition5.SelectedIndex = index;
                cmbHWPosition5.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbHWPosition6_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbHWPosition6.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbHWPosition6.SelectedIndex = index;
                cmbHWPosition6.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbHWPosition7_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbHWPosition7.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbHWPosition7.SelectedIndex = index;
                cmbHWPosition7.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbHWPosition8_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbHWPosition8.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbHWPosition8.SelectedIndex = index;
                cmbHWPosition8.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbHWPosition9_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbHWPosition9.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbHWPosition9.SelectedIndex = index;
                cmbHWPosition9.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbHWPosition10_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbHWPosition10.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbHWPosition10.SelectedIndex = index;
                cmbHWPosition10.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbHWComMod_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbHWComMod.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbHWComMod.SelectedIndex = index;
                cmbHWComMod.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbSWPowerSupply_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = ((ComboBox)sender).FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                ((ComboBox)sender).SelectedIndex = index;
                ((ComboBox)sender).SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbSWPosition1_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbSWPosition1.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbSWPosition1.SelectedIndex = index;
                cmbSWPosition1.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbSWPosition2_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbSWPosition2.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbSWPosition2.SelectedIndex = index;
                cmbSWPosition2.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbSWPosition3_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbSWPosition3.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbSWPosition3.SelectedIndex = index;
                cmbSWPosition3.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbSWPosition4_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbSWPosition4.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbSWPosition4.SelectedIndex = index;
                cmbSWPosition4.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbSWPosition5_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbSWPosition5.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbSWPosition5.SelectedIndex = index;
                cmbSWPosition5.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbSWPosition6_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbSWPosition6.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbSWPosition6.SelectedIndex = index;
                cmbSWPosition6.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbSWPosition7_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbSWPosition7.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbSWPosition7.SelectedIndex = index;
                cmbSWPosition7.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbSWPosition8_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbSWPosition8.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbSWPosition8.SelectedIndex = index;
                cmbSWPosition8.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbSWPosition9_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbSWPosition9.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbSWPosition9.SelectedIndex = index;
                cmbSWPosition9.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbSWPosition10_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbSWPosition10.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbSWPosition10.SelectedIndex = index;
                cmbSWPosition10.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        private void cmbSWComMod_KeyPress(object sender, KeyPressEventArgs e)
        {
            //if we find the character selected in the form on
            //the list, select the item with that character.
            int index = cmbSWComMod.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
            if (index >= 0)
            {
                cmbSWComMod.SelectedIndex = index;
                cmbSWComMod.SelectAll();
            }
            //notify parent to ignore event
            e.Handled = true;
        }

        /// <summary>
        /// Start of cmbPowerSupply2 section
        /// </summary>
        private void cmbPowerSupply2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any exception is logged and not rethrown. The finally block still updates the
            // Generate and Next buttons, so their state follows even a failed update.
            try
            {
                // When called from the composition update tool, only the hardware box is
                // re-enabled. The communication module software box is left alone.
                if (IsFromCompositionUpdateTool())
                {
                    enabledControlList = new List<System.Windows.Forms.ComboBox>()
                        { 
                        cmbHWPowerSupply2, 
                        };
                }
                else
                {
                    enabledControlList = new List<System.Windows.Forms.ComboBox>()
                        { 
                        cmbHWPowerSupply2, 
                        cmbSWComMod,
                        };
                }               

                FilterisedOptions(ref cmbPowerSupply2,
                    ref cmbHWPowerSupply2,
                    ref cmbSWPowerSupply2,
                    "PowerSupply2HW", "PowerSupply2SW", ref ConPackUtilitiesRIO.OrderNumber.asPowerSupplyRule);

                // The rule check runs after the options are refiltered, because it judges the new
                // selection.
                CheckRuleValidity(OrderNumber.FieldType.PowerSupply2, ref cmbPowerSupply2);

                // These are copied from the fields that FilterisedOptions has just set. They are
                // null when power supply 2 is "not configured".
                ConPackUtilitiesRIO.OrderNumber.asHWPowerSupply2 = this.asHwCollection;
                ConPackUtilitiesRIO.OrderNumber.asSWPowerSupply2 = this.asSwCollection;

                if (!(cmbPowerSupply2.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase)))
                {
                    EnabledComboBoxs(ref enabledControlList);
                }
                else
                {
                    cmbPowerSupply2.BackColor = System.Drawing.SystemColors.Window;
                    // The communication module software box is taken out of the list so it is not
                    // disabled along with the hardware box. Only cmbHWPowerSupply2 is disabled.
                    enabledControlList.Remove(cmbSWComMod);
                    DisabledComboBoxes(ref enabledControlList);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("cmbPowerSupply2_SelectedIndexChanged: " + ex.Message, Category.SystemInfo);
            }
            finally
            {
                SetGenerateAndNextButtonEnabledProperty();
            }
        }


        /// <summary>
        /// Left empty. Power supply 1 changes trigger no filtering here.
        /// </summary>
        private void cmbPowerSupply1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sets the combo boxes to be display the details of the selected hardware.
        /// </summary>
        /// <param name="cmbBox">The selected ComboBox</param>
        /// <param name="hwComboBox">The corresponding hardware combobox.</param>
        /// <param name="swComboBox">The corresponding software combobox.</param>
        /// <param name="hardwareString">
        /// The hardware string e.g. 'Postion1HW'.
        /// </param>
        /// <param name="softwareString">
        /// The software string e.g. 'Postion1SW'.
        /// </param>
        /// <param name="rulesList">
        /// The rules list e.g. asPositionRule.
        /// </param>
        private void FilterisedOptions(ref ComboBox cmbBox, ref ComboBox hwComboBox, ref ComboBox swComboBox, string hardwareString, string softwareString, ref ArrayList rulesList)
        {
            ArrayList al = new ArrayList();
            asHwCollection = null;
            asSwCollection = null;

            // Every selected item is cast to OrderDisplayValuePair, so each of these combo boxes
            // must be bound to that type. A null SelectedItem makes this line throw.
            if (!((OrderDisplayValuePair)cmbBox.SelectedItem).Name.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase))
            {
                // The hardware list is built from the value of the chosen main option. The result
                // is also kept in asHwCollection so the caller can copy it into the matching
                // OrderNumber fields.
                asHwCollection = ConPackUtilitiesRIO.OrderNumber.ProcessHWVersionOptions(((OrderDisplayValuePair)cmbBox.SelectedItem).Value, hardwareString, ref rulesList);
                // Setting DataSource before DisplayMember and ValueMember, in WinForms, selects
                // the first item right away. The software lookup below reads that selection.
                hwComboBox.DataSource = asHwCollection;
                hwComboBox.DisplayMember = "name";
                hwComboBox.ValueMember = "value";

                // The software options depend on the hardware item that is selected now, so this
                // must run after the hardware box is rebound. On a new binding, that is the first
                // hardware entry.
                asSwCollection = ConPackUtilitiesRIO.OrderNumber.ProcessSWVersionOptions(((OrderDisplayValuePair)(hwComboBox.SelectedItem)).Value, softwareString, ref rulesList);

                swComboBox.DataSource = asSwCollection;
                swComboBox.DisplayMember = "name";
                swComboBox.ValueMember = "value";
            }
            else
            {
                // Unbinding first lets the boxes show the "not configured" text instead of a bound
                // item. asHwCollection and asSwCollection stay null, so the caller stores null for
                // this slot.
                hwComboBox.DataSource = null;
                swComboBox.DataSource = null;
                cmbBox.Text = NotConfigStr;
                hwComboBox.Text = NotConfigStr;
                swComboBox.Text = NotConfigStr;
            }
        }

        private void cmbPosition1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IsFromCompositionUpdateTool())
            {
                enabledControlList = new List<ComboBox>() 
                         { cmbHWPosition1, cmbSWPosition1
                         , cmbPosition2
                         };
            }
            else
            {
                enabledControlList = new List<ComboBox>() 
                         { cmbHWPosition1, cmbSWPosition1, 
                           cmbPosition2, 
                           cmbSWComMod
                         };
            }

            // Clearing position 1 disables every later position and its hardware and software
            // boxes. This suggests positions are filled in order, and a later slot is only usable
            // while position 1 is configured.
            disabledControlList = new List<ComboBox>() 
                         { cmbHWPosition1, cmbSWPosition1,
                           cmbPosition2, cmbHWPosition2, cmbSWPosition2, 
                           cmbPosition3, cmbHWPosition3, cmbSWPosition3, 
                           cmbPosition4, cmbHWPosition4, cmbSWPosition4, 
                           cmbPosition5, cmbHWPosition5, cmbSWPosition5, 
                           cmbPosition6, cmbHWPosition6, cmbSWPosition6, 
                           cmbPosition7, cmbHWPosition7, cmbSWPosition7, 
                           cmbPosition8, cmbHWPosition8, cmbSWPosition8, 
                           cmbPosition9, cmbHWPosition9, cmbSWPosition9, 
                           cmbPosition10, cmbHWPosition10, cmbSWPosition10
                         };

            // The hardware and software strings spell "Postion" as shown. They are passed as keys,
            // so they must keep that exact spelling.
            FilterisedOptions(ref cmbPosition1, ref cmbHWPosition1, ref cmbSWPosition1,
                "Postion1HW", "Postion1SW", ref ConPackUtilitiesRIO.OrderNumber.asPositionRule);

            CheckRuleValidity(OrderNumber.FieldType.Position1, ref cmbPosition1);

            // The collections come from the FilterisedOptions call just above. They are null when
            // position 1 is "not configured".
            ConPackUtilitiesRIO.OrderNumber.asHWPosition1 = this.asHwCollection;
            ConPackUtilitiesRIO.OrderNumber.asSWPosition1 = this.asSwCollection;

            if (!(cmbPosition1.Text.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase)))
            {
                EnabledComboBoxs(ref enabledControlList);
            }
            else
            {
                cmbPosition1.BackColor = System.Drawing.SystemColors.Window;

                DisabledComboBoxes(ref disabledControlList);
            }
            if (!IsFromCompositionUpdateTool())
            {
                // While any combo box is marked invalid, order code generation stays blocked. The
                // communication module box is only locked when position 1 itself is configured.
                if (InvalidCmbBoxExist())
                {
                    if(!cmbPosition1.Text.Equals(NotConfigStr,
                StringComparison.InvariantCultureIgnoreCase)) 
                    cmbSWComMod.Enabled = false;
                    btnOrderCodeGenerate.Enabled = false;
                }
                else
                {
                    // The communication module box is only enabled when there is a real choice,
                    // meaning more than one item. This is the same rule EnabledComboBoxs uses.
                    if (cmbSWComMod.Items.Count > 1)
                    {
                        cmbSWComMod.Enabled = true;
                    }
                    if (!cmbPosition1.Text.Equals(NotConfigStr,
                            StringComparison.InvariantCultureIgnoreCase))
                    {
                        btnOrderCodeGenerate.Enabled = true;
                    }
                    else
                    {
                        btnOrderCodeGenerate.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// DisabledCombo boxs and set default text to "Not configured"
        /// </summary>
        /// <param name="controlList">Reference to the list containing the combos boxes that should be disabled.</param>
        private void DisabledComboBoxes(ref List<ComboBox> controlList)
        {
            // Each box gets the "not configured" text and the Control back colour. The data
            // binding is not changed, so the items stay behind the text.
            foreach (ComboBox cmbBox in controlList)
            {
                cmbBox.Enabled = false;
                cmbBox.Text = NotConfigStr;
                cmbBox.BackColor = System.Drawing.SystemColors.Control;
            }
        }

        /// <summary>
        /// Enabled combo boxes
        /// </summary>
        /// <param name="controlList">Reference to the list containing the combos boxes that should be 
        /// enabled.</param>
        private void EnabledComboBoxs(ref List<ComboBox> controlList)
        {
            foreach (ComboBox cmbBox in controlList)
            {
                // Null entries in the list are skipped.
                if (cmbBox != null)
                {
                    //First disable; then it resets the control (forces update)
                    //this resolved bug #12022 where changes in a lower
                    //level wouldn't be reflected on upper levels
                    cmbBox.Enabled = false;
                    // Every box starts out disabled with the Control colour. Only boxes with more
                    // than one item are switched back on, so a box with a single fixed option
                    // stays read-only and greyed.
                    cmbBox.BackColor = System.Drawing.SystemColors.Control;
                    if (cmbBox.Items != null)
                    {
                        //need to check count. When only one possible option (value disabled)
                        //the control should not be enabled
                        if (cmbBox.Items.Count > 1)
                        {
                            cmbBox.Enabled = true;
                            cmbBox.BackColor = System.Drawing.SystemColors.Window;
                        }
                    }
                }
            }
        }
    }
}
