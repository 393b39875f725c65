/*
 * Fills the RIO wizard's order-code combo boxes from the order tables, limits how many SIM8F
 * sensor modules may be chosen, loads the wizard picture, resolves the protocol and IED name for
 * an object, forwards help settings to the parent wizard and performs an online import.
 * PopulateOrderCodeControls detaches selection handlers, then binds each list in one synchronous
 * call on the UI context, leaving a slot's HW and SW lists empty where the order code has '-'.
 * SetWizardRelayImage falls back to SetDRAVEVIOLogo when the IED picture cannot be loaded.
 * OnlineImport downloads two files over FTP, loads one into an XmlDocument, adds client
 * references, saves it and passes its path to the object type's ImportConfigurationFromWizard
 * through reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Resources;
using PCMInterfaces=DRAVEVIO.PCM.PCMInterfaces;
using PCMConfigurationWizard = DRAVEVIO.PCM.PCMConfigurationWizard;
using System.Threading;
using Utility = DRAVEVIO.PCM.Utility;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using CommServer=DRAVEVIO.PCM.Communication;
using System.Linq;

/// <summary>
/// Implemantation of the RIO IEDConfiguration package wizard.<br></br>
/// All the Controles available on the RIO IED are placed on the main Form which is
/// derived from <see cref="Crownwood.DotNetMagic.Forms.WizardDialog"/> class.
/// </summary>

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard 
{
    public partial class ConfigurationWizardRIO : Crownwood.DotNetMagic.Forms.WizardDialog
                                                 ,PCMConfigurationWizard.IPCMConfigurationWizard
                                                 ,DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.IProgressReportingDispatcher
    {
        // 
        //  METHODS
        #region METHODS (Private and public methods)

        /// <summary>
        /// Populates the Order Code Comboboxes with values available from the IED Order Table.
        /// </summary>
        /// <remarks>The values populated are the defalt values. The values could however 
        /// change depending on the previous selections done by the user. This has been taken care
        /// for via a seperate method.</remarks>
        private void PopulateOrderCodeControls(ref string orderCode, SynchronizationContext uiThreadContext)
        {
            // All work sits inside this try, including the delegate run on the UI thread, because
            // Send runs that delegate before returning and an exception from it reaches this
            // catch; a short or malformed order code therefore ends in the invalidOrderCode
            // message rather than reaching the caller.
            try
            {
                // The ref parameter is copied into a local because C# does not allow an anonymous
                // delegate, such as the one passed to Send below, to capture a ref parameter; the
                // method only reads the copy, so the caller's orderCode is never changed.
                string ordercode = orderCode;
                ClearOrderNumberCombos(uiThreadContext);

                RemoveHwSwComboBoxSICEvents(uiThreadContext);
                // The per-position HW handlers are removed before any DataSource changes because
                // binding a list can raise SelectedIndexChanged, and these handlers would then run
                // against partly filled combos. Removing a handler that is not attached does
                // nothing, so repeating the removals inside the delegate causes no error.
                cmbHWPosition1.SelectedIndexChanged -= new EventHandler(cmbHWPosition1_SelectedIndexChanged);
                cmbHWPosition2.SelectedIndexChanged -= new EventHandler(cmbHWPosition2_SelectedIndexChanged);
                cmbHWPosition3.SelectedIndexChanged -= new EventHandler(cmbHWPosition3_SelectedIndexChanged);
                cmbHWPosition4.SelectedIndexChanged -= new EventHandler(cmbHWPosition4_SelectedIndexChanged);
                cmbHWPosition5.SelectedIndexChanged -= new EventHandler(cmbHWPosition5_SelectedIndexChanged);
                cmbHWPosition6.SelectedIndexChanged -= new EventHandler(cmbHWPosition6_SelectedIndexChanged);
                cmbHWPosition7.SelectedIndexChanged -= new EventHandler(cmbHWPosition7_SelectedIndexChanged);
                cmbHWPosition8.SelectedIndexChanged -= new EventHandler(cmbHWPosition8_SelectedIndexChanged);
                cmbHWPosition9.SelectedIndexChanged -= new EventHandler(cmbHWPosition9_SelectedIndexChanged);
                cmbHWPosition10.SelectedIndexChanged -= new EventHandler(cmbHWPosition10_SelectedIndexChanged);

                // Send blocks until the delegate has run on the thread that owns the controls, so
                // every binding happens on the UI thread and the method continues only after the
                // combos are populated. DisplayMember "name" and ValueMember "value" must name
                // properties of the items held in the OrderNumber tables.
                uiThreadContext.Send(delegate
                {
                    cmbHWPowerSupply2.SelectedIndexChanged -= new EventHandler(HwComboBox_SelectedIndexChanged);
                    cmbPowerSupply2.DataSource = ConPackUtilitiesRIO.OrderNumber.asPowerSupply2;
                    cmbPowerSupply2.DisplayMember = "name";
                    cmbPowerSupply2.ValueMember = "value";
                    // Character 0 of the order code controls the second power supply: with '-'
                    // there, cmbPowerSupply2 still gets its full list, but the HW and SW lists are
                    // unbound and offer nothing. With the built-in default code, for example, the
                    // first character is '-', so both are cleared.
                    if (!ordercode.Substring(0,1).Equals("-",StringComparison.InvariantCultureIgnoreCase))
                    {
                        cmbHWPowerSupply2.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPowerSupply2;
                        cmbHWPowerSupply2.DisplayMember = "name";
                        cmbHWPowerSupply2.ValueMember = "value";
                        cmbSWPowerSupply2.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPowerSupply2;
                        cmbSWPowerSupply2.DisplayMember = "name";
                        cmbSWPowerSupply2.ValueMember = "value";
                    }
                    else
                    {
                        cmbHWPowerSupply2.DataSource = null;
                        cmbSWPowerSupply2.DataSource = null;
                    }

                    // The first power supply has no '-' check, so its main, HW and SW lists are
                    // bound whatever the order code contains.
                    cmbHWPowerSupply1.SelectedIndexChanged -= new EventHandler(HwComboBox_SelectedIndexChanged);
                    cmbPowerSupply1.DataSource = ConPackUtilitiesRIO.OrderNumber.asPowerSupply1;
                    cmbPowerSupply1.DisplayMember = "name";
                    cmbPowerSupply1.ValueMember = "value";

                    cmbHWPowerSupply1.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPowerSupply1;
                    cmbHWPowerSupply1.DisplayMember = "name";
                    cmbHWPowerSupply1.ValueMember = "value";

                    cmbSWPowerSupply1.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPowerSupply1;
                    cmbSWPowerSupply1.DisplayMember = "name";
                    cmbSWPowerSupply1.ValueMember = "value";

                    // Both handlers are removed from cmbHWComMod before binding, so neither runs
                    // while its DataSource is being replaced.
                    cmbHWComMod.SelectedIndexChanged -= new EventHandler(HwComboBox_SelectedIndexChanged);
                    cmbComMod.DataSource = ConPackUtilitiesRIO.OrderNumber.asCommunicationModule;
                    cmbComMod.DisplayMember = "name";
                    cmbComMod.ValueMember = "value";
                    cmbHWComMod.SelectedIndexChanged -= new EventHandler(cmbHWComMod_SelectedIndexChanged);
                    cmbHWComMod.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWCommunicationModule;
                    cmbHWComMod.DisplayMember = "name";
                    cmbHWComMod.ValueMember = "value";
                    // Only cmbHWComMod_SelectedIndexChanged is attached again in this method; the
                    // HwComboBox, SwComboBox and per-position handlers removed here are still
                    // detached when it returns.
                    cmbHWComMod.SelectedIndexChanged += new EventHandler(cmbHWComMod_SelectedIndexChanged);
                    cmbSWComMod.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWCommunicationModule;
                    cmbSWComMod.DisplayMember = "name";
                    cmbSWComMod.ValueMember = "value";

                    #region Position1
                    // Each of the ten position blocks follows the same pattern: detach handlers,
                    // bind the main cmbPositionN list, then bind or clear the HW and SW lists
                    // depending on one order-code character. The indices checked step by three
                    // from 9 to 36, so position N reads character 6 + 3 × N, e.g. position 4 reads
                    // index 18.
                    cmbSWPosition1.SelectedIndexChanged -= new EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbHWPosition1.SelectedIndexChanged -= new EventHandler(cmbHWPosition1_SelectedIndexChanged);
                    cmbPosition1.DataSource = ConPackUtilitiesRIO.OrderNumber.asPosition1;
                    cmbPosition1.DisplayMember = "name";
                    cmbPosition1.ValueMember = "value";

                    // With the built-in default code the character at index 9 is '-', so
                    // cmbHWPosition1 and cmbSWPosition1 are left without data, while cmbPosition1
                    // still receives its list.
                    if (!ordercode.Substring(9, 1).Equals("-",StringComparison.InvariantCultureIgnoreCase))
                    {
                        cmbHWPosition1.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition1;
                        cmbHWPosition1.DisplayMember = "name";
                        cmbHWPosition1.ValueMember = "value";

                        cmbSWPosition1.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition1;
                        cmbSWPosition1.DisplayMember = "name";
                        cmbSWPosition1.ValueMember = "value";
                    }
                    else
                    {
                        cmbHWPosition1.DataSource = null;
                        cmbSWPosition1.DataSource = null;
                    }
                    #endregion

                    #region Posistion2
                    cmbSWPosition2.SelectedIndexChanged -= new EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbHWPosition2.SelectedIndexChanged -= new EventHandler(cmbHWPosition2_SelectedIndexChanged);
                    cmbPosition2.DataSource = ConPackUtilitiesRIO.OrderNumber.asPosition2;
                    cmbPosition2.DisplayMember = "name";
                    cmbPosition2.ValueMember = "value";
                    if (!ordercode.Substring(12, 1).Equals("-",StringComparison.InvariantCultureIgnoreCase))
                    {
                        cmbHWPosition2.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition2;
                        cmbHWPosition2.DisplayMember = "name";
                        cmbHWPosition2.ValueMember = "value";

                        cmbSWPosition2.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition2;
                        cmbSWPosition2.DisplayMember = "name";
                        cmbSWPosition2.ValueMember = "value";
                    }
                    else
                    {
                        cmbHWPosition2.DataSource = null;
                        cmbSWPosition2.DataSource = null;
                    }
                    #endregion

                    #region Position3
                    cmbSWPosition3.SelectedIndexChanged -= new EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbHWPosition3.SelectedIndexChanged -= new EventHandler(cmbHWPosition3_SelectedIndexChanged);
                    cmbPosition3.DataSource = ConPackUtilitiesRIO.OrderNumber.asPosition3;
                    cmbPosition3.DisplayMember = "name";
                    cmbPosition3.ValueMember = "value";
                    if (!ordercode.Substring(15, 1).Equals("-",StringComparison.InvariantCultureIgnoreCase))
                    {
                        cmbHWPosition3.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition3;
                        cmbHWPosition3.DisplayMember = "name";
                        cmbHWPosition3.ValueMember = "value";

                        cmbSWPosition3.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition3;
                        cmbSWPosition3.DisplayMember = "name";
                        cmbSWPosition3.ValueMember = "value";

                    }
                    else
                    {
                        cmbHWPosition3.DataSource = null;
                        cmbSWPosition3.DataSource = null;
                    }
                    #endregion

                    #region Position4
                    cmbSWPosition4.SelectedIndexChanged -= new EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbHWPosition4.SelectedIndexChanged -= new EventHandler(cmbHWPosition4_SelectedIndexChanged);
                    cmbPosition4.DataSource = ConPackUtilitiesRIO.OrderNumber.asPosition4;
                    cmbPosition4.DisplayMember = "name";
                    cmbPosition4.ValueMember = "value";
                    if (!ordercode.Substring(18, 1).Equals("-",StringComparison.InvariantCultureIgnoreCase))
                    {
                        cmbHWPosition4.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition4;
                        cmbHWPosition4.DisplayMember = "name";
                        cmbHWPosition4.ValueMember = "value";

                        cmbSWPosition4.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition4;
                        cmbSWPosition4.DisplayMember = "name";
                        cmbSWPosition4.ValueMember = "value";
                    }
                    else
                    {
                        cmbHWPosition4.DataSource = null;
                        cmbSWPosition4.DataSource = null;
                    }
                    #endregion

                    #region Position5
                    cmbSWPosition5.SelectedIndexChanged -= new EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbHWPosition5.SelectedIndexChanged -= new EventHandler(cmbHWPosition5_SelectedIndexChanged);
                    cmbPosition5.DataSource = ConPackUtilitiesRIO.OrderNumber.asPosition5;
                    cmbPosition5.DisplayMember = "name";
                    cmbPosition5.ValueMember = "value";
                    if (!ordercode.Substring(21, 1).Equals("-",StringComparison.InvariantCultureIgnoreCase))
                    {
                        cmbHWPosition5.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition5;
                        cmbHWPosition5.DisplayMember = "name";
                        cmbHWPosition5.ValueMember = "value";

                        cmbSWPosition5.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition5;
                        cmbSWPosition5.DisplayMember = "name";
                        cmbSWPosition5.ValueMember = "value";
                    }
                    else
                    {
                        cmbHWPosition5.DataSource = null;
                        cmbSWPosition5.DataSource = null;
                    }
                    #endregion

                    #region Position6
                    cmbSWPosition6.SelectedIndexChanged -= new EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbHWPosition6.SelectedIndexChanged -= new EventHandler(cmbHWPosition6_SelectedIndexChanged);
                    cmbPosition6.DataSource = ConPackUtilitiesRIO.OrderNumber.asPosition6;
                    cmbPosition6.DisplayMember = "name";
                    cmbPosition6.ValueMember = "value";
                    if (!ordercode.Substring(24, 1).Equals("-",StringComparison.InvariantCultureIgnoreCase))
                    {
                        cmbHWPosition6.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition6;
                        cmbHWPosition6.DisplayMember = "name";
                        cmbHWPosition6.ValueMember = "value";

                        cmbSWPosition6.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition6;
                        cmbSWPosition6.DisplayMember = "name";
                        cmbSWPosition6.ValueMember = "value";
                    }
                    else
                    {
                        cmbHWPosition6.DataSource = null;
                        cmbSWPosition6.DataSource = null;
                    }
                    #endregion

                    #region Position7
                    cmbSWPosition7.SelectedIndexChanged -= new EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbHWPosition7.SelectedIndexChanged -= new EventHandler(cmbHWPosition7_SelectedIndexChanged);
                    cmbPosition7.DataSource = ConPackUtilitiesRIO.OrderNumber.asPosition7;
                    cmbPosition7.DisplayMember = "name";
                    cmbPosition7.ValueMember = "value";
                    if (!ordercode.Substring(27, 1).Equals("-",StringComparison.InvariantCultureIgnoreCase))
                    {
                        cmbHWPosition7.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition7;
                        cmbHWPosition7.DisplayMember = "name";
                        cmbHWPosition7.ValueMember = "value";

                        cmbSWPosition7.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition7;
                        cmbSWPosition7.DisplayMember = "name";
                        cmbSWPosition7.ValueMember = "value";
                    }
                    else
                    {
                        cmbHWPosition7.DataSource = null;
                        cmbSWPosition7.DataSource = null;
                    }
                    #endregion

                    #region Position8
                    cmbSWPosition8.SelectedIndexChanged -= new EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbHWPosition8.SelectedIndexChanged -= new EventHandler(cmbHWPosition8_SelectedIndexChanged);
                    cmbPosition8.DataSource = ConPackUtilitiesRIO.OrderNumber.asPosition8;
                    cmbPosition8.DisplayMember = "name";
                    cmbPosition8.ValueMember = "value";
                    if (!ordercode.Substring(30, 1).Equals("-",StringComparison.InvariantCultureIgnoreCase))
                    {
                        cmbHWPosition8.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition8;
                        cmbHWPosition8.DisplayMember = "name";
                        cmbHWPosition8.ValueMember = "value";

                        cmbSWPosition8.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition8;
                        cmbSWPosition8.DisplayMember = "name";
                        cmbSWPosition8.ValueMember = "value";
                    }
                    else
                    {
                        cmbHWPosition8.DataSource = null;
                        cmbSWPosition8.DataSource = null;
                    }
                    #endregion

                    #region Position9
                    cmbSWPosition9.SelectedIndexChanged -= new EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbHWPosition9.SelectedIndexChanged -= new EventHandler(cmbHWPosition9_SelectedIndexChanged);
                    cmbPosition9.DataSource = ConPackUtilitiesRIO.OrderNumber.asPosition9;
                    cmbPosition9.DisplayMember = "name";
                    cmbPosition9.ValueMember = "value";
                    if (!ordercode.Substring(33, 1).Equals("-",StringComparison.InvariantCultureIgnoreCase))
                    {
                        cmbHWPosition9.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition9;
                        cmbHWPosition9.DisplayMember = "name";
                        cmbHWPosition9.ValueMember = "value";

                        cmbSWPosition9.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition9;
                        cmbSWPosition9.DisplayMember = "name";
                        cmbSWPosition9.ValueMember = "value";
                    }
                    else
                    {
                        cmbHWPosition9.DataSource = null;
                        cmbSWPosition9.DataSource = null;
                    }
                    #endregion

                    #region Position10
                    cmbSWPosition10.SelectedIndexChanged -= new EventHandler(SwComboBox_SelectedIndexChanged);
                    cmbHWPosition10.SelectedIndexChanged -= new EventHandler(cmbHWPosition10_SelectedIndexChanged);
                    cmbPosition10.DataSource = ConPackUtilitiesRIO.OrderNumber.asPosition10;
                    cmbPosition10.DisplayMember = "name";
                    cmbPosition10.ValueMember = "value";
                    // Index 36 is the highest character read, so the order code must be at least
                    // 37 characters long. A shorter code, including an empty one, makes Substring
                    // throw ArgumentOutOfRangeException at the first index past its end; the
                    // combos bound before that point keep their new lists.
                    if (!ordercode.Substring(36, 1).Equals("-",StringComparison.InvariantCultureIgnoreCase))
                    {
                        cmbHWPosition10.DataSource = ConPackUtilitiesRIO.OrderNumber.asHWPosition10;
                        cmbHWPosition10.DisplayMember = "name";
                        cmbHWPosition10.ValueMember = "value";

                        cmbSWPosition10.DataSource = ConPackUtilitiesRIO.OrderNumber.asSWPosition10;
                        cmbSWPosition10.DisplayMember = "name";
                        cmbSWPosition10.ValueMember = "value";
                    }
                    else
                    {
                        cmbHWPosition10.DataSource = null;
                        cmbSWPosition10.DataSource = null;
                    }
                    #endregion
                },null);

            }
            catch (Exception ex)
            {
                // The resource text and the exception message are reported together, and the
                // method returns with the combos in whatever state they had reached.
                new Utility.Exceptions.PCMToolMessage(resourceManager.GetString("invalidOrderCode") + ex.Message, Utility.Logging.Category.Exception);
                return;
            }
            
        }

        /// <summary>
        /// Handle sensor modules version compatibility
        /// Allow max 2 SIM8F , add invalid for the rest 
        /// </summary>
        private void HandleSensorModlsVerCompatibility()
        {
            // Counts the SIM8F selections that have been accepted so far; it never rises above 2.
            int sensorCount = 0;
            List<ComboBox> allSWCombos = new List<ComboBox>(NO_OF_POSITIONS)
            {
                cmbPosition1,cmbPosition2,cmbPosition3,cmbPosition4,cmbPosition5,
                cmbPosition6,cmbPosition7,cmbPosition8,cmbPosition9,cmbPosition10
            };
            bool invalidInput = false;
            foreach (ComboBox combBox in allSWCombos)
            {
                // Main position lists with nothing selected are skipped, so an empty slot never
                // counts towards the limit.
                if (combBox.SelectedValue != null)
                {
                    // SelectedItem is cast to OrderDisplayValuePair, so the main position lists
                    // must hold items of that type; the module name is compared without regard to
                    // case.
                    if (string.Equals("SIM8F", ((OrderDisplayValuePair)combBox.SelectedItem).Name,
                    StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Once two SIM8F modules are accepted, each further one has its text
                        // replaced with INVALID_STRING and is highlighted yellow; the decrement
                        // cancels the increment below, so the count stays at 2. For example, SIM8F
                        // in positions 2, 5, 6 and 9 keeps 2 and 5 and marks 6 and 9 invalid.
                        if (sensorCount == 2)
                        {
                            combBox.Text = INVALID_STRING;
                            combBox.BackColor = Color.Yellow;
                            invalidInput = true;
                            sensorCount--;
                        }
                        sensorCount++;
                    }
                }
            }
            // One invalid slot is enough to disable the communication module list and the wizard's
            // Next button; this method does not enable them again when the selection later becomes
            // valid.
            if (invalidInput)
            {
                cmbSWComMod.Enabled = false;
                parentWizard.EnableNextButton = Crownwood.DotNetMagic.Controls.Status.No;
            }
        }
        /// <summary>
        /// Only the default IED name gets the built-in order code; any other type gets an empty
        /// string, which fails at the first Substring call if passed to PopulateOrderCodeControls.
        /// </summary>
        private string GetDefaultOrderCode(string iedType)
        {
            if (iedType == DefaultIedName)
            {
                return "---AA-LAG------------------------------";
            }
            else
                return "";
        }

        /// <summary>
        /// Places the logo on the wizard, if and when required.
        /// </summary>
        /// <remarks>If the file is not found there is no effect on the 
        /// logic of the program. Just the required logo picture is not
        /// loaded.</remarks>
        private void SetDRAVEVIOLogo()
        {
            // The logo folder is found by dropping the last two segments of
            // connectivityPackagePath. For example, "C:\A\B\ConPack\RIO" splits into five parts
            // and joins the first three back into "C:\A\B".
            string dir = Path.DirectorySeparatorChar.ToString();
            char[] ch_arr = dir.ToCharArray();
            string[] str_split = null;
            str_split = connectivityPackagePath.Split(ch_arr);
            string ConPackDir = "";
            // A trailing separator adds an empty final segment, so "C:\A\B\" splits into four
            // parts and yields "C:\A". A path with only one segment gives Join a negative count
            // and throws here, outside the try below.
            if (str_split.Length !=0)
                ConPackDir = string.Join(dir,str_split,0,str_split.Length-2);
            
            try
            {
                // The image is loaded from "FI IED Common\Configuration Wizard" under the trimmed
                // folder and reduced to a 64 by 32 thumbnail for the wizard picture.
                Image img = Image.FromFile(Path.Combine(ConPackDir, "FI IED Common", "Configuration Wizard", "dravevio_logo.gif"));
                parentWizard.Picture = img.GetThumbnailImage(64, 32, null, IntPtr.Zero);
            }
            catch
            {
                // Any failure, such as a missing or unreadable file, is reported only at
                // Information level and leaves the current picture in place.
                new Utility.Exceptions.PCMToolMessage(resourceManager.GetString("wizPicNotFound"), Utility.Logging.Category.Information);
            }
        }

        /// <summary>
        /// Sets the picture of the IED on the WithPicture control placed on the Form
        /// at run time, if such a picture exists. If not it only return the DRAVEVIOLogo.
        /// </summary>
        private void SetWizardRelayImage()
        {
            // The picture file name comes from DefaultIedName, not from the current object, so
            // every IED type loads the same image.
            string iedType = DefaultIedName;
            try
            {
                Image img = Image.FromFile(Path.Combine(connectivityPackagePath, iedType + ".jpg"));
                // The thumbnail takes the size of the picture already on the wizard; if no picture
                // is set, this line throws and the catch loads the logo instead.
                Size rect = parentWizard.Picture.Size;
                parentWizard.Picture = img.GetThumbnailImage(rect.Width, rect.Height, null, IntPtr.Zero);
            }
            catch
            {
                // Every failure, whether the file is missing, the format is unreadable or no
                // picture is set, falls back to the logo.
                SetDRAVEVIOLogo();
            }
        }

        /// <summary>
        /// Fill the fields used for identification of the IED.
        /// </summary>
        /// <param name="onlineSelected">Specifies if the user wants to go 
        /// online or not</param>
        private void ChangeOnlineOffline(bool onlineSelected)
        {
            onlinePathSelected = onlineSelected;
        }

        /// <summary>
        /// Gets the protocol from the Communication structure object
        /// </summary>
        private string GetProtocol(PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            PCMInterfaces.IPCMNavigatorStructureObject protoNso = null;
            string protocol = "";

            // When the LAN structure is not active, the object is first mapped into the LAN
            // structure so its protocol can be read from the communication hierarchy.
            if (!nso.Kernel.Navigator.ActiveStructure.
                    Equals(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.DSTLAN))
            {
                PCMInterfaces.IPCMNavigatorStructure[] nStructures = nso.Kernel.Navigator.GetStructures();
                PCMInterfaces.IPCMNavigatorStructure LANStr = null;
                // Takes the first structure of LAN type; LANStr stays null if there is none.
                foreach(PCMInterfaces.IPCMNavigatorStructure tempStr in nStructures)
                {
                    if (tempStr.StructureType.Equals(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.DSTLAN))
                    {
                        LANStr = tempStr;
                        break;
                    }
                }
                try
                {
                    // An object not registered in the LAN structure gets "IEC61850" at once. If
                    // LANStr is null or the cast or lookup throws, the catch returns the same
                    // value.
                    if (((DRAVEVIO.PCM.Data.DataStructureObject)nso.Dso).DataStructureTypeCollection.Contains(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.DSTLAN))
                        protoNso = LANStr.GetObject(nso.Dso);
                    else
                        return "IEC61850";
                }
                catch
                {
                    return "IEC61850";
                }
            }
            else
                    protoNso = nso;
            

            // Walks up the parents from the LAN object until one carries a ProtocolName property;
            // the climb stops at the project node. An empty string is returned when neither is
            // found or when GetObject returned null.
            while (protoNso != null)
            {
                if (protoNso.Dso.DataStructureObjectType.
                    Equals(DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.PCMProject))
                    break;

                if (protoNso.Dso.HasProperty("ProtocolName"))
                {
                    // The property value is cast to string, so a non-string ProtocolName throws
                    // InvalidCastException out of this method.
                    protocol = (string)protoNso.Dso.GetPropertyValue("ProtocolName");
                    break;
                }
                protoNso = protoNso.GetParent();
            }

            return protocol;
        }

        /// <summary>
        /// Gets the IEDName entered in SCL, if one is available. 
        /// </summary>
        /// <param name="filePath">Path to SCL</param>
        /// <returns>IEDName</returns>
        private string GetIEDNameFromSCL(string filePath)
        {
            XmlTextReader sclDoc = new XmlTextReader(filePath);
            // Setting XmlResolver to null stops the reader from fetching any external DTD or
            // entity the SCL file refers to.
            sclDoc.XmlResolver = null;
            string iedName = "";
            try
            {
                while (sclDoc.Read())
                {
                    // End tags have the same LocalName but no attributes, so only an opening IED
                    // element with attributes is taken. The first such element wins, and
                    // GetAttribute gives null if it has attributes but no name.
                    if (sclDoc.LocalName == "IED")
                    {
                        if (sclDoc.HasAttributes)
                        {
                            iedName = sclDoc.GetAttribute("name");
                            break;
                        }
                    }
                }
            }
            catch { }
            // Read errors are swallowed by the empty catch, so a missing or malformed file returns
            // the empty name, or whatever was found before the error.
            sclDoc.Close();
            return iedName;
        }
 

        /// <summary>
        /// Sets the custom Help associated for the controls (if present) on the 
        /// FormWizard level. 
        /// </summary>
        /// <param name="helpFile">Path to the HelpFile</param>
        /// <param name="helpNavigator">specifies any overriden functionality of launching help</param>
        /// <param name="helpKeyword">Help keyword used to locate help topics in help collection</param>
        private void SetWizardControlHelp(string helpFile, HelpNavigator helpNavigator, string helpKeyword)
        {
            // Help is set through reflection on the parent wizard's runtime type and only when
            // both methods are public on that type; otherwise the call quietly does nothing.
            Type ty = parentWizard.GetType();
            if (null != ty.GetMethod("UnsetWizardControlHelp") && null != ty.GetMethod("SetWizardControlHelp"))
            {
                // DeclaredOnly means InvokeMember looks only at members declared on the runtime
                // type itself, not those it inherits from a base class.
                BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod;
                object[] args = new object[] { helpFile, helpNavigator, helpKeyword };
                // The previous help settings are cleared first so that the new file, navigator and
                // keyword replace them rather than being combined with them.
                ty.InvokeMember("UnsetWizardControlHelp", flags, null, parentWizard, null);
                ty.InvokeMember("SetWizardControlHelp", flags, null, parentWizard, args);
            }
            
        }
        /// <summary>
        /// Unsets the Help Filename, Keyword and Navigator already set using the SetWizardControlHelp for the given control.
        /// </summary>
        /// <remarks>Does not unset the help. To unset help use IPCWizardControl.UnsetControlHelp method</remarks>
        private void UnsetWizardControlHelp()
		{
			Type ty = parentWizard.GetType();
			// Like SetWizardControlHelp, this does nothing when the parent wizard's type has no
			// public UnsetWizardControlHelp method.
			if (null != ty.GetMethod("UnsetWizardControlHelp"))
			{
				BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod;
                ty.InvokeMember("UnsetWizardControlHelp", flags, null, parentWizard, null);
			}
		}

        /// <summary>
        /// Imports configuration in the Kernel
        /// </summary>
        /// <returns>True if configuration information are retrieved
        /// false if not.</returns>
        private bool OnlineImport()
        {
            #region Set Up File

            //defines the configuration file to write the network information
            string confFile = "";
            string menuFile = "";
            string readmeFile = "";

            // The three working files go into an FIConPackImportedCID folder under the kernel's
            // data location, or beside the executing assembly when PCMDataLocation is empty. The
            // downloaded device files use the menu and readme paths, and the combined result is
            // saved to confFile.
            if (nso.Kernel.PCMDataLocation != "")
            {
                confFile = Path.Combine(
                 Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"),
                 "ADFile.xml");

                menuFile = Path.Combine(
                    Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"),
                    "deviceFile.xml");
                
                readmeFile = Path.Combine(
                    Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"),
                    "menuFile.xml");
            }
            else
            {
                confFile = Path.Combine(
                  Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "FIConPackImportedCID"),
                  "ADFile.xml");

                menuFile = Path.Combine(
                    Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "FIConPackImportedCID"),
                    "deviceFile.xml");
                
                readmeFile = Path.Combine(
                    Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "FIConPackImportedCID"),
                    "menuFile.xml");
            }
            #endregion
            
            string systemName = "";
            string userName = "ENGINEER";
            string pwd = "<PASSWORD>";
            // The user name and password are passed by ref, so OpenFTPConnection can replace them,
            // for example with values the user enters.
            CommunicationHelper ch = new CommunicationHelper(nso);
            // If the connection cannot be opened, the import ends with false before any file is
            // downloaded or written.
            if(!ch.OpenFTPConnection(nso,ref userName, ref pwd, ConPackUtilitiesRIO.ConnPackDispatcher.Import,false))
                return false;
            try
            {
                // Both downloads and the close share one try; if either download fails, the
                // warning is shown, Cleanup runs and nothing is imported.
                ch.FTPDownload("menu.xml", menuFile);
                ch.FTPDownload("readme.txt", readmeFile);
                ch.FTPClose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(resourceManager.GetString("getConfFailed") + "\n" + ex.Message, resourceManager.GetString("readConf"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ch.Cleanup();
                return false;
            }
            
            XmlDocument res = new XmlDocument();
            
            // The document loaded from the downloaded menu file is the base of the saved
            // configuration.
            res = CombineDocuments(menuFile, readmeFile);
            // Client references for this object are added to the document by reference before it
            // is written to confFile.
            conpackUtilities.AddClientReferencesToFile(ref res, nso);
            //Save the final file.
            res.Save(confFile);
            /***************************/
            /*Call the Configuration Scan for Online Import*/
            try
            {
                //Calling scan method to communicate with device
                if (nso != null)
                {
                    System.Type exeType = nso.PCMObjectType.GetType();
                    if (exeType != null)
                    {
                        // ImportConfigurationFromWizard is found by name on the object type's
                        // runtime type and receives the navigator object and the path of the saved
                        // file; its result is not inspected, so true means only that the call did
                        // not throw.
                        exeType.InvokeMember(
                            "ImportConfigurationFromWizard",
                            BindingFlags.InvokeMethod,
                            null,
                            nso.PCMObjectType,
                            new Object[] { nso, confFile }
                            );
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed import is logged under the Configuration category and returns false,
                // but the file saved above stays on disk.
                new Utility.Exceptions.PCMToolMessage(resourceManager.GetString("importScanFailure") + " " + ex.Message,Utility.Logging.Category.Configuration);
                return false;
            }
            /***************************/
            return true;
        }

        /// <summary>
        /// Loads the file at the first path into a new XmlDocument and returns it; a missing or
        /// malformed file throws XmlException or an IO exception to the caller.
        /// </summary>
        private XmlDocument CombineDocuments(string confFile, string menuFile)
        {
            XmlDocument doc1 = new XmlDocument();
            doc1.Load(confFile);
            return doc1;
        }
        #endregion
    }
}
