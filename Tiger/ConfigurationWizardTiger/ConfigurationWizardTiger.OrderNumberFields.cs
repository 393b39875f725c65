/*
 * Moves a product order code between the wizard's input controls and the clipboard. Pasting clears
 * every text box, combo and info label, reads a string from the clipboard, clears the product type
 * codes held on the shared ConPackUtilities.OrderNumber, then runs ProcessXML and
 * SetOrderNumberToFields. A failed parse, or a 611-series code of the wrong length or rejected by
 * IsValidOrderCodeFor611, loads DefaultOrderCode instead, usually after a warning.
 * SetOrderNumberToFields loads the string into OrderNumber before the text boxes, combos and
 * labels are filled, because the combos read their indexes back from OrderNumber. Copying joins
 * the text boxes into one string, and SetValidOrderCode swaps characters that fail the option
 * checks for the first allowed value.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Forms;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.Utility.Exceptions;
using System.Reflection;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.Utility.PlatformEventLogging; 


namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
	public partial class ConfigurationWizardTiger : WizardDialog, IPCMConfigurationWizard , DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.IProgressReportingDispatcher
    {
        /// <summary>
        /// Empties every order-code info label through ClearLabelText. For 611-series object types
        /// it also blanks the description labels on rex611OrderCodePage, which are set directly and
        /// not through ControlUtils.SafeInvoke.
        /// </summary>
        private void ClearOrderNumberInfoLabels()
        {
            ClearLabelText(lblMountingInfo);
            ClearLabelText(lblStandardInfo);
            ClearLabelText(lblMainAppInfo);
            ClearLabelText(lblFunctionalAppInfo);
            ClearLabelText(lblAIOInfo);
            ClearLabelText(lblBIOInfo);
            ClearLabelText(lblCommSerialInfo);
            ClearLabelText(lblCommEthernetInfo);
            ClearLabelText(lblCommProtocolInfo);
            ClearLabelText(lblLanguageInfo);
            ClearLabelText(lblFrontPanelInfo);
            ClearLabelText(lblOption_1Info);
            ClearLabelText(lblOption_2Info);
            ClearLabelText(lblPowerSupplyInfo);
            ClearLabelText(lblVersionInfo);

            // The 611 test here uses EndsWith, while OrderNumberPasteEvent and
            // GetOrderNumberFromFields use Contains, so a type name that only contains
            // IED_611_SERIES takes the general path here.
            if (nso.PCMObjectType.Name.EndsWith(IED_611_SERIES))
            {
                rex611OrderCodePage.labelCaseDescription.Text = "";
                rex611OrderCodePage.labelStandardDescription.Text = "";
                rex611OrderCodePage.labelConfigurationDescription.Text = "";
                rex611OrderCodePage.labelAIMIoDescription.Text = "";
                rex611OrderCodePage.labelCommModuleDescription.Text = "";
                rex611OrderCodePage.labelComProtocolDescription.Text = "";
                rex611OrderCodePage.labelLanguageDescription.Text = "";
                rex611OrderCodePage.labelOption1Description.Text = "";
                rex611OrderCodePage.labelOption2Description.Text = "";
                rex611OrderCodePage.labelPowerSupplyDescription.Text = "";
                rex611OrderCodePage.labelVersionDescription.Text = "";
            }
        }

        /// <summary>
        /// Sets the label's text through ControlUtils.SafeInvoke. It passes false as the last
        /// argument, where FocusAndSetText and SetComboBoxIndex pass true.
        /// </summary>
        private void ClearLabelText(Label label)
        {
            ControlUtils.SafeInvoke(label, delegate { label.Text = string.Empty; }, false);
        }

        /// <summary>
        /// Handles a paste of a whole order code. Clears the fields, reads the clipboard text,
        /// checks it with ProcessXML and loads it. If the inner steps throw, or a 611-series code
        /// fails the length or IsValidOrderCodeFor611 check, the form falls back to
        /// DefaultOrderCode. The outer catch covers failures in clearing or in clipboard access,
        /// logs them and also loads the default.
        /// </summary>
        private void OrderNumberPasteEvent() 
        {
            // Set only by the inner catch, so that the 611 checks below are skipped once the
            // default code is already loaded.
            bool IsExceptionThrown = false;
            try
            {
                // Clear Fields First
                ClearOrderNumberTextFields();
                // The combos and info labels are cleared as well as the text boxes, so a paste
                // that fails early does not leave a mix of old and new fields.
                ClearOrderNumberCombos();
                ClearOrderNumberInfoLabels();

                // Get the copied Order Number from the Clipboard
                IDataObject IData = Clipboard.GetDataObject();
                // Stays empty when the clipboard holds no string data. If ProcessXML accepts the
                // empty string, SetOrderNumberToFields then rejects it as shorter than
                // ORDER_CODE_LENGTH and shows the warning.
                string orderString = "";
                if (IData.GetDataPresent(DataFormats.StringFormat))
                {
                    orderString = ((string)(IData.GetData(DataFormats.StringFormat)));
                }

                // Drops any product type codes held on the shared OrderNumber from an earlier code
                // before ProcessXML parses the new one.
                DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.l_ProductTypeCodes = null;
                //Check for the Valid Order Number Before Setting
                try
                {
                    // ProcessXML runs first, so a string it rejects never reaches the fields. If
                    // SetOrderNumberToFields throws partway through, some controls may already
                    // hold new values, and the catch then overwrites them with DefaultOrderCode.
                    ProcessXML(orderString);
                    SetOrderNumberToFields(orderString);
                }
                catch 
                {
                    // This bare catch takes any exception from either call. The user sees the
                    // invalid-number warning, with the title formatted from iedType, before the
                    // default code is loaded.
                    MessageBox.Show(this, Dyn_WizardUITexts.invalidNumber,
                                    string.Format(Dyn_WizardUITexts.objectTypeWizard, iedType), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    SetOrderNumberToFields(DefaultOrderCode);
                    IsExceptionThrown = true;   
                }
                if (!IsExceptionThrown)
                {
                    // For 611 types, any length other than ORDER_CODE_LENGTH loads the default
                    // here without a second message. A shorter code has already shown a warning
                    // inside SetOrderNumberToFields. A longer code was accepted there and is now
                    // silently replaced. The else-if can only be reached with exactly
                    // ORDER_CODE_LENGTH characters, where IsValidOrderCodeFor611 decides.
                    if (nso.PCMObjectType.Name.Contains(IED_611_SERIES) && orderString.Length != ConPackUtilities.ORDER_CODE_LENGTH)
                        SetOrderNumberToFields(DefaultOrderCode);
                    else if (nso.PCMObjectType.Name.Contains(IED_611_SERIES) && orderString.Length >= ConPackUtilities.ORDER_CODE_LENGTH &&  !IsValidOrderCodeFor611())
                    {
                        // Shown when a correctly sized 611 code fails IsValidOrderCodeFor611. The
                        // fields are then reset to DefaultOrderCode.
                        MessageBox.Show(this, Dyn_WizardUITexts.invalidNumber,
                                    string.Format(Dyn_WizardUITexts.objectTypeWizard, iedType), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        SetOrderNumberToFields(DefaultOrderCode);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the failure as a PCMToolMessage in the PlatformTrace category, then warns
                // the user and loads the default code. An exception thrown by this last
                // SetOrderNumberToFields call is not caught in this method.
                new PCMToolMessage("611: Error while pasting order code may be due to invalid order code. " + ex.Message, Categories.PlatformTrace);
                MessageBox.Show(this, Dyn_WizardUITexts.invalidNumber,
                                    string.Format(Dyn_WizardUITexts.objectTypeWizard, iedType), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                SetOrderNumberToFields(DefaultOrderCode);
            }
        }

        /// <summary>
        /// Puts the order code built by GetOrderNumberFromFields on the clipboard as string data. A
        /// failure is only logged, and the user gets no message.
        /// </summary>
        private void txtCopyStripMenuItem_click(Object sender, EventArgs e)
        {
            try {
            Clipboard.SetData(DataFormats.StringFormat, GetOrderNumberFromFields());
            } catch (Exception ex) {
                new PCMToolMessage("Error while copying the order code. " + ex.Message, Categories.PlatformTrace);
            }
        }

        /// <summary>
        /// The text-box paste menu item shares its whole logic with OrderNumberPasteEvent.
        /// </summary>
        private void txtPasteStripMenuItem_click(Object sender, EventArgs e) 
        {
            OrderNumberPasteEvent();
        }

        /// <summary>
        /// Copies the text of the control that opened the context menu. The control is found
        /// through the menu item's parent ToolStrip: the owner of its Controls collection is cast
        /// to ContextMenuStrip, and its SourceControl is the clicked control. If any link in that
        /// chain is null, nothing is copied. A failed cast lands in the catch and is only logged.
        /// </summary>
        private void cmbCopyStripMenuItem_click(Object sender, EventArgs e) {
            try {
                // Get ComboBox that containing the ContextMenuStrip which includes this Item
                ToolStrip TS = null;
                Control Ctrl = null;
                if (sender != null)
                    TS = ((ToolStripMenuItem)sender).GetCurrentParent();
                if (TS != null && TS.Controls != null && TS.Controls.Owner != null)
                    Ctrl = ((ContextMenuStrip)TS.Controls.Owner).SourceControl;
                // Copy from ComboBox
                if (Ctrl != null)
                    Clipboard.SetData(DataFormats.StringFormat, Ctrl.Text);
            } catch (Exception ex) {
                new PCMToolMessage("Error while copying the combox box content. " + ex.Message, Categories.PlatformTrace);
            }
        }

        /// <summary>
        /// Pastes clipboard text into the combo box that opened the context menu. The combo is
        /// found the same way as in cmbCopyStripMenuItem_click.
        /// </summary>
        private void cmbPasteStripMenuItem_click(Object sender, EventArgs e) 
        {
             try 
             {
                // Get ComboBox that containing the ContextMenuStrip which includes this Item
                 ToolStrip TS=null;
                 Control Ctrl=null;
                 if (sender != null)
                     TS=((ToolStripMenuItem)sender).GetCurrentParent();
                 if (TS != null && TS.Controls != null && TS.Controls.Owner != null)
                     Ctrl = ((ContextMenuStrip)TS.Controls.Owner).SourceControl;
                    
                    // The text is applied only when it exactly equals one of the combo's Items, so
                    // values outside the list are ignored. For example, with Items "A" and "B", a
                    // clipboard "a" changes nothing, because string equality is case-sensitive.
                    // The hard cast to ComboBox throws for any other control type, and the catch
                    // only logs it.
                    if (Ctrl!=null)
                    {
                        // Get the copied From Clipboard
                        IDataObject IData = Clipboard.GetDataObject();

                        // Check if it has a valid Data
                        if (IData.GetData(DataFormats.StringFormat) != null)
                        {
                            // Check if its a valid entry for this combobox
                            if (((ComboBox) Ctrl).Items.Contains(((string)
                                (IData.GetData(DataFormats.StringFormat)))))
                            {
                                // The clipboard is read again here rather than kept from the check
                                // above, so the two reads are separate clipboard calls.
                                Ctrl.Text = ((string) (IData.GetData(DataFormats.StringFormat)));
                            }
                        }
                    }
             } catch (Exception ex) {
                // Any failure, such as no clipboard data object or a wrong control type, is only
                // logged. The combo keeps its old value.
                new PCMToolMessage("Error while pasting the combox box content. " + ex.Message, Categories.PlatformTrace);
             }
        }

        /// <summary>
        /// Rebuilds the order code by joining text box contents with no separators. A box holding
        /// text of the wrong length therefore shifts every later field. For 611 types, checked with
        /// Contains, it reads the boxes on rex611OrderCodePage, starting with txtProduct and
        /// leaving out main app, BIO, serial communication and front panel.
        /// </summary>
        private string GetOrderNumberFromFields()
        {
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                return  rex611OrderCodePage.txtProduct.Text +
                      rex611OrderCodePage.txtMounting.Text +
                       rex611OrderCodePage.txtStandard.Text +
                    rex611OrderCodePage.txtFunctionalApp.Text +
                     rex611OrderCodePage.txtAIO.Text +
                   rex611OrderCodePage.txtCommEthernet.Text +
                   rex611OrderCodePage.txtCommProtocol.Text +
                       rex611OrderCodePage.txtLanguage.Text +
                       rex611OrderCodePage.txtOption_1.Text +
                       rex611OrderCodePage.txtOption_2.Text +
                       rex611OrderCodePage.txtPowerSupply.Text +
                       rex611OrderCodePage.txtVersion.Text;
            }

                // The order of the boxes mirrors the general layout used by
                // SetOrderNumberToTextBoxes. Mounting, standard, main app and functional app are
                // positions 0 to 3. AIO is 4 to 5 and BIO is 6 to 7, two characters each. Serial
                // is 8, Ethernet 9, protocol 10, language 11, front panel 12, options 13 and 14,
                // and power supply 15. Version follows last.
                return   txtMounting.Text +
                         txtStandard.Text +
                         txtMainApp.Text +
                         txtFunctionalApp.Text +
                         txtAIO.Text +
                         txtBIO.Text +
                         txtCommSerial.Text +
                         txtCommEthernet.Text +
                         txtCommProtocol.Text +
                         txtLanguage.Text +
                         txtFrontPanel.Text +
                         txtOption_1.Text +
                         txtOption_2.Text +
                         txtPowerSupply.Text +
                         txtVersion.Text;
        }

        /// <summary>
        /// Loads a full order code into the shared OrderNumber and then into every control. The
        /// order matters: SetOrderNumberToComboBoxes reads its indexes from OrderNumber's
        /// properties, not from the string, so OrderNumber.Set must run before it.
        /// </summary>
        private void SetOrderNumberToFields(string OrderNumberStr)
        {
            // Accepts any length of ORDER_CODE_LENGTH or more; only shorter strings are rejected.
            // Longer strings are passed on whole.
            if (!(OrderNumberStr.Length < ConPackUtilities.ORDER_CODE_LENGTH))
            {
                    // Update Order Number Info
                    DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Set(OrderNumberStr);

                    // Set Text Fields
                    SetOrderNumberToTextBoxes(OrderNumberStr);

                    // Set Combos
                    SetOrderNumberToComboBoxes();

                    // Set info labels
                    SetOrderNumberToInfoLabels();
            }
            else
            {
                // A short code changes nothing on the form, and OrderNumber is not updated. The
                // user only sees the invalid-number warning.
                MessageBox.Show(this, Dyn_WizardUITexts.invalidNumber,
                                string.Format(Dyn_WizardUITexts.objectTypeWizard, iedType), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        //this function is to check whether it is a valid order code if not sets default order code
        private string SetValidOrderCode(string orderNumber)
        {
            // Repairs a code of at least 16 characters one field at a time; shorter input makes
            // Substring throw ArgumentOutOfRangeException. Each candidate value is read from the
            // unchanged input orderNumber. The key it is checked against comes from the builder,
            // so a parent field already replaced with a default drives the check of its
            // dependants. Every Remove/Insert pair depends on the inserted default having the same
            // length as the span removed, or the fixed indexes used later would shift.
            StringBuilder orderNumbeStrBuilder = new StringBuilder(orderNumber);

            // When CheckFieldValidity returns true for the functional app character at position 3,
            // that character is replaced with the first entry of asFunctionalApps.
            if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.FunctionalApp, orderNumber.Substring(3, 1)))
            {
                orderNumbeStrBuilder.Remove(3, 1);
                orderNumbeStrBuilder.Insert(3, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asFunctionalApps[0].ToString());
            }

            //Check for Dependencies First

            //AIO after FunctionalApp-Module
            if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.aiosOptions[0].GetFactor()[0].Equals(OrderNumber.FieldType.FunctionalApp))
            {
                // Runs only when the AIO options list names the functional app as its first
                // factor. Example: if builder position 3 holds X, the AIO values allowed for X are
                // fetched. If input characters 4 to 5 are not among them, they become asAios[0].
                if (!DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.aiosOptions, OrderNumber.FieldType.AIO, (orderNumbeStrBuilder[3]).ToString()).Contains(orderNumber.Substring(4, 2)))
                {
                    orderNumbeStrBuilder.Remove(4, 2);
                    orderNumbeStrBuilder.Insert(4, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asAios[0]);
                }

                //BIO after AIO
                if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.biosOptions[0].GetFactor()[0].Equals(OrderNumber.FieldType.AIO))
                {
                    // Reached only when BIO depends on AIO. The key is the two possibly repaired
                    // AIO characters at builder positions 4 and 5, and the candidate is input
                    // characters 6 to 7.
                    if (!DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.biosOptions, OrderNumber.FieldType.BIO, (orderNumbeStrBuilder[4].ToString() + orderNumbeStrBuilder[5].ToString())).Contains(orderNumber.Substring(6, 2)))
                    {
                        orderNumbeStrBuilder.Remove(6, 2);
                        orderNumbeStrBuilder.Insert(6, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asBios[0]);
                    }
                }


                //Options_1 after AIO
                if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.opt1Options[0].GetFactor()[0].Equals(OrderNumber.FieldType.AIO))
                {
                    // Option 1 at position 13 is checked against the two AIO characters when its
                    // first factor is AIO. The later check against the functional app cannot also
                    // run, because GetFactor()[0] cannot match both field types.
                    if (!DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.opt1Options, OrderNumber.FieldType.Option_1, (orderNumbeStrBuilder[4].ToString() + orderNumbeStrBuilder[5].ToString())).Contains(orderNumber.Substring(13, 1)))
                    {
                        orderNumbeStrBuilder.Remove(13, 1);
                        orderNumbeStrBuilder.Insert(13, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asOptions_1[0]);
                    }
                }
            }

            //BIO after FunctionalApp- Mordule
            if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.biosOptions[0].GetFactor()[0].Equals(OrderNumber.FieldType.FunctionalApp))
            {
                // The BIO check keyed on the functional app. It excludes the AIO-keyed one above,
                // since only one first factor can match.
                if (!DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.biosOptions, OrderNumber.FieldType.BIO, (orderNumbeStrBuilder[3]).ToString()).Contains(orderNumber.Substring(6, 2)))
                {
                    orderNumbeStrBuilder.Remove(6, 2);
                    orderNumbeStrBuilder.Insert(6, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asBios[0]);
                }
            }

            //CommSerial after FunctionalApp-Module
            if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.commSerialOptions[0].GetFactor()[0].Equals(OrderNumber.FieldType.FunctionalApp))
            {
                // Serial communication at position 8 is checked against the functional app
                // character. When the Ethernet field depends on serial, Ethernet is then checked
                // against the repaired serial value.
                if (!DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.commSerialOptions, OrderNumber.FieldType.CommSerial, (orderNumbeStrBuilder[3]).ToString()).Contains(orderNumber.Substring(8, 1)))
                {
                    orderNumbeStrBuilder.Remove(8, 1);
                    orderNumbeStrBuilder.Insert(8, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asCommSerials[0]);
                }

                //CommEthernet after CommSerial
                if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.commEthernetOptions[0].GetFactor()[0].Equals(OrderNumber.FieldType.CommSerial))
                {
                    // Ethernet at position 9 is keyed on builder position 8, which may already
                    // have been reset to asCommSerials[0] just above.
                    if (!DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.commEthernetOptions, OrderNumber.FieldType.CommEthernet, (orderNumbeStrBuilder[8]).ToString()).Contains(orderNumber.Substring(9, 1)))
                    {
                        orderNumbeStrBuilder.Remove(9, 1);
                        orderNumbeStrBuilder.Insert(9, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asCommEthernets[0]);
                    }
                }
            }

            //CommEthernet after FunctionalApp-Module
            if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.commEthernetOptions[0].GetFactor()[0].Equals(OrderNumber.FieldType.FunctionalApp))
            {
                // The mirror of the serial-first branch: Ethernet is checked against the
                // functional app first. Serial follows when its first factor is Ethernet. For a
                // given set of option lists, at most one of the two chains decides each field.
                if (!DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.commEthernetOptions, OrderNumber.FieldType.CommEthernet, (orderNumbeStrBuilder[3]).ToString()).Contains(orderNumber.Substring(9, 1)))
                {
                    orderNumbeStrBuilder.Remove(9, 1);
                    orderNumbeStrBuilder.Insert(9, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asCommEthernets[0]);
                }

                //CommSerial after CommEthernet
                if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.commSerialOptions[0].GetFactor()[0].Equals(OrderNumber.FieldType.CommEthernet))
                {
                    // Serial is keyed on the possibly repaired Ethernet character at builder
                    // position 9.
                    if (!DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.commSerialOptions, OrderNumber.FieldType.CommSerial, (orderNumbeStrBuilder[9]).ToString()).Contains(orderNumber.Substring(8, 1)))
                    {
                        orderNumbeStrBuilder.Remove(8, 1);
                        orderNumbeStrBuilder.Insert(8, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asCommSerials[0]);
                    }
                }

            }

            //CommProtocol
            if (!DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.commProtocolOptions, OrderNumber.FieldType.CommProtocol, (orderNumbeStrBuilder[8]).ToString() + orderNumbeStrBuilder[9].ToString()).Contains(orderNumber.Substring(10, 1)))
            {
                // The protocol check has no factor test and always runs. It is keyed on both
                // communication characters, positions 8 and 9, after any repairs above. The
                // candidate is input position 10.
                orderNumbeStrBuilder.Remove(10, 1);
                orderNumbeStrBuilder.Insert(10, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asCommProtocols[0]);
            }

            //Options_1

            //Options_1 after FunctionalApp- Module

            if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.opt1Options[0].GetFactor()[0].Equals(OrderNumber.FieldType.FunctionalApp))
            {
                // Runs only when option 1's first factor is the functional app. It therefore never
                // repeats the AIO-keyed check above.
                if (!DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.opt1Options, OrderNumber.FieldType.Option_1, (orderNumbeStrBuilder[3]).ToString()).Contains(orderNumber.Substring(13, 1)))
                {
                    orderNumbeStrBuilder.Remove(13, 1);
                    orderNumbeStrBuilder.Insert(13, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asOptions_1[0]);
                }
            }
            
            //Options_2
            //Options_2 after FunctionalApp- Module
            if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.opt2Options[0].GetFactor()[0].Equals(OrderNumber.FieldType.FunctionalApp))
            {
                // Option 2 at position 14 is checked only against the functional app character,
                // and only when that is its first factor.
                if (!DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.GetValidDependentOptions(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.opt2Options, OrderNumber.FieldType.Option_2, (orderNumbeStrBuilder[3]).ToString()).Contains(orderNumber.Substring(14, 1)))
                {
                    orderNumbeStrBuilder.Remove(14, 1);
                    orderNumbeStrBuilder.Insert(14, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asOptions_2[0]);
                }
            }

            //Language
            if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.Language, orderNumber.Substring(11, 1)))
            {
                // Language at position 11, like front panel and power supply below, is tested on
                // its own with CheckFieldValidity. When the call returns true, the character
                // becomes the first entry of its list.
                orderNumbeStrBuilder.Remove(11, 1);
                orderNumbeStrBuilder.Insert(11, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asLanguages[0]);
            }

            //Front Panel
            if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.FrontPanel, orderNumber.Substring(12, 1)))
            {
                orderNumbeStrBuilder.Remove(12, 1);
                orderNumbeStrBuilder.Insert(12, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asFrontPanels[0]);
            }

            //Power supply
            if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.CheckFieldValidity(OrderNumber.FieldType.PowerSupply, orderNumber.Substring(15, 1)))
            {
                orderNumbeStrBuilder.Remove(15, 1);
                orderNumbeStrBuilder.Insert(15, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.asPowerSupplies[0]);
            }

            // The repaired code is returned. Only the parameter is reassigned, so the caller's
            // string is left unchanged.
            orderNumber = orderNumbeStrBuilder.ToString();
            return orderNumber;
        }

        /// <summary>
        /// Splits a code into the text boxes by fixed character positions. For 611 types, checked
        /// with EndsWith, characters 6 to 15 go one each into this form's own text boxes, not those
        /// on rex611OrderCodePage. Positions 0 to 5 are not shown there. Both branches take two
        /// characters at VER_INFO_LOC for the version, so the string must reach VER_INFO_LOC plus
        /// 2.
        /// </summary>
        private void SetOrderNumberToTextBoxes(string OrderNumberStr)
        {
            if (nso.PCMObjectType.Name.EndsWith(IED_611_SERIES))
            {
                FocusAndSetText(txtMounting, OrderNumberStr [6].ToString() );
                FocusAndSetText(txtStandard, OrderNumberStr [7].ToString() );
                FocusAndSetText(txtFunctionalApp, OrderNumberStr[8].ToString());
                FocusAndSetText(txtAIO, OrderNumberStr [9].ToString() );
                FocusAndSetText(txtCommEthernet, OrderNumberStr [10].ToString() );
                FocusAndSetText(txtCommProtocol, OrderNumberStr [11].ToString() );
                FocusAndSetText(txtLanguage, OrderNumberStr [12].ToString() );
                FocusAndSetText(txtOption_1, OrderNumberStr [13].ToString() );
                FocusAndSetText(txtOption_2, OrderNumberStr [14].ToString() );
                FocusAndSetText(txtPowerSupply, OrderNumberStr [15].ToString() );
                FocusAndSetText(txtVersion, OrderNumberStr.Substring(ConPackUtilities.VER_INFO_LOC, 2));
            }
            else
            {
                FocusAndSetText(txtMounting, OrderNumberStr[0].ToString());
                FocusAndSetText(txtStandard, OrderNumberStr[1].ToString());
                FocusAndSetText(txtMainApp, OrderNumberStr[2].ToString());
                FocusAndSetText(txtFunctionalApp, OrderNumberStr[3].ToString());
                // AIO and BIO each take two characters, positions 4 to 5 and 6 to 7. This is why
                // the single-character fields resume at position 8.
                FocusAndSetText(txtAIO, OrderNumberStr.Substring(4, 2));
                FocusAndSetText(txtBIO, OrderNumberStr.Substring(6, 2));
                FocusAndSetText(txtCommEthernet, OrderNumberStr[9].ToString());
                FocusAndSetText(txtCommSerial, OrderNumberStr[8].ToString());
                FocusAndSetText(txtCommProtocol, OrderNumberStr[10].ToString());
                FocusAndSetText(txtLanguage, OrderNumberStr[11].ToString());
                FocusAndSetText(txtFrontPanel, OrderNumberStr[12].ToString());
                FocusAndSetText(txtOption_1, OrderNumberStr[13].ToString());
                FocusAndSetText(txtOption_2, OrderNumberStr[14].ToString());
                FocusAndSetText(txtPowerSupply, OrderNumberStr[15].ToString());
                FocusAndSetText(txtVersion, OrderNumberStr.Substring(ConPackUtilities.VER_INFO_LOC, 2));
            }
        }

        /// <summary>
        /// Focuses the box and sets its text in one marshalled delegate. Because each box is
        /// focused in turn, the one set last, txtVersion, keeps the focus if focusing succeeds.
        /// </summary>
        private void FocusAndSetText(WTextBox textBox, string text)
	    {
	        ControlUtils.SafeInvoke(textBox, 
                    delegate
                        {
                            textBox.Focus();
                            textBox.Text = text;
                        }, 
                    true
                    );
	    }

        /// <summary>
        /// Selects each combo from the field indexes held on the shared OrderNumber, so
        /// OrderNumber.Set must already have run. The 611 branch skips the main app, BIO, serial
        /// and front panel combos.
        /// </summary>
        private void SetOrderNumberToComboBoxes()
        {
            if (nso.PCMObjectType.Name.EndsWith(IED_611_SERIES))
            {
                SetComboBoxIndex(cmbMounting, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Mounting);
                SetComboBoxIndex(cmbStandard, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Standard);
                SetComboBoxIndex(cmbFunctionalApp, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.FunctionalApp);
                SetComboBoxIndex(cmbAIO, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.AIO);
                SetComboBoxIndex(cmbCommEthernet, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.CommEthernet);
                SetComboBoxIndex(cmbCommProtocol, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.CommProtocol);
                SetComboBoxIndex(cmbLanguage, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Language);
                SetComboBoxIndex(cmbOption_1, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Option_1);
                SetComboBoxIndex(cmbOption_2, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Option_2);
                SetComboBoxIndex(cmbPowerSupply, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.PowerSupply);
                SetComboBoxIndex(cmbVersion, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Version);
            }
            else
            {
                SetComboBoxIndex(cmbMounting, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Mounting);
                SetComboBoxIndex(cmbStandard, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Standard);
                SetComboBoxIndex(cmbMainApp, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.MainApp);
                SetComboBoxIndex(cmbFunctionalApp, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.FunctionalApp);
                SetComboBoxIndex(cmbAIO, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.AIO);
                SetComboBoxIndex(cmbBIO, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.BIO);
                SetComboBoxIndex(cmbCommSerial, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.CommSerial);
                SetComboBoxIndex(cmbCommEthernet, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.CommEthernet);
                SetComboBoxIndex(cmbCommProtocol, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.CommProtocol);
                SetComboBoxIndex(cmbLanguage, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Language);
                SetComboBoxIndex(cmbFrontPanel, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.FrontPanel);
                SetComboBoxIndex(cmbOption_1, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Option_1);
                SetComboBoxIndex(cmbOption_2, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Option_2);
                SetComboBoxIndex(cmbPowerSupply, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.PowerSupply);
                SetComboBoxIndex(cmbVersion, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Version);
            }
        }

        /// <summary>
        /// A standard ComboBox accepts -1, which clears the selection, up to Items.Count - 1. Any
        /// other value makes the SelectedIndex setter throw ArgumentOutOfRangeException.
        /// </summary>
        private void SetComboBoxIndex(ComboBox comboBox, int index)
		{
            ControlUtils.SafeInvoke(comboBox, delegate { comboBox.SelectedIndex = index; }, true);
		}

    }
}
