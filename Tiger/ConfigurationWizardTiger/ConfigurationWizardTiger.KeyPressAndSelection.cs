/*
 * Handles typing and selection events for the wizard's order-code fields, keeping the on-screen
 * combos, text boxes and the shared option state in ConPackUtilities.OrderNumber in step. Typed
 * power-supply and version codes are matched against the OrderNumber option lists to select the
 * matching combo entry, then upper-cased and checked with CheckFieldValidity. Key presses on the
 * combos select an item whose whole text is the typed character, and every key is swallowed. A
 * selection change stores the chosen index in OrderNumber, shows the resulting code and its
 * description, validates it and, for object types whose name contains IED_611_SERIES, copies the
 * value onto the matching combo of rex611OrderCodePage. Standard and Ethernet selections also
 * re-read and narrow the language or protocol lists, so each option list, its description list and
 * the combos filled from them must stay index-aligned.
 */
namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Resources;

	using Crownwood.DotNetMagic.Forms;

	using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
	using DRAVEVIO.PCM.PCMInterfaces;
	using DRAVEVIO.PCM.PCMConfigurationWizard;
	using DRAVEVIO.FI.ConfigurationWizardTiger.Utility;

	public partial class ConfigurationWizardTiger : WizardDialog, IPCMConfigurationWizard, IProgressReportingDispatcher
	{
		/// <summary>
		/// Maps a typed power-supply code onto the combo selection, then normalises and validates
		/// the text; the 611 series uses the combo and text box on rex611OrderCodePage instead of
		/// this form's own controls.
		/// </summary>
		private void txtPowerSupply_TextChanged(object sender, System.EventArgs e)
		{
            // Any object type whose name does not contain IED_611_SERIES takes this branch and
            // works on cmbPowerSupply and txtPowerSupply.
            if (!nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                // Runs only when the combo holds exactly as many items as asPowerSupplies, so list
                // position i can be used directly as combo index i; a combo filled from another
                // list, or not yet filled, is left alone.
                if (cmbPowerSupply.Items.Count == ConPackUtilities.OrderNumber.asPowerSupplies.Count)
                {
                    // Plain string equality, which is case-sensitive, and with no break, so if two
                    // entries match, the later index wins; text matching no entry leaves the
                    // selection unchanged.
                    for (int i = 0; i < ConPackUtilities.OrderNumber.asPowerSupplies.Count; i++)
                        if (((TextBox)sender).Text == (string)ConPackUtilities.OrderNumber.asPowerSupplies[i])
                            cmbPowerSupply.SelectedIndex = i;

                    // Reassigning Text inside its own TextChanged handler re-enters this method
                    // whenever upper-casing changes the text, so typing "a" runs a second pass
                    // that compares "A"; an upper-case list entry is only matched on that pass.
                    // SelectAll then selects the whole field so the next keystroke replaces it.
                    txtPowerSupply.Text = txtPowerSupply.Text.ToUpperInvariant();
                    txtPowerSupply.SelectAll();
                    // The returned validity flag is not used in this branch, unlike the 611
                    // branch, which colours the field from it.
                    CheckFieldValidity(OrderNumber.FieldType.PowerSupply, txtPowerSupply.Text);
                }
            }
            else // for 611
            {
                // While onlinePathSelected is true, the 611 text box changes nothing: no combo
                // sync, no upper-casing and no validation.
                if (!onlinePathSelected)
                {
                    if (rex611OrderCodePage.comboBoxPowerSupply.Items.Count == ConPackUtilities.OrderNumber.asPowerSupplies.Count)
                    {
                        for (int i = 0; i < ConPackUtilities.OrderNumber.asPowerSupplies.Count; i++)
                            if (((TextBox)sender).Text == (string)ConPackUtilities.OrderNumber.asPowerSupplies[i])
                                rex611OrderCodePage.comboBoxPowerSupply.SelectedIndex = i;

                        rex611OrderCodePage.txtPowerSupply.Text = rex611OrderCodePage.txtPowerSupply.Text.ToUpperInvariant();
                        rex611OrderCodePage.txtPowerSupply.SelectAll();
                        // An invalid code turns the 611 field yellow; a valid one restores the
                        // normal window background, so the colour always reflects the latest
                        // check.
                        if (!CheckFieldValidity(OrderNumber.FieldType.PowerSupply, rex611OrderCodePage.txtPowerSupply.Text))
                        {
                            rex611OrderCodePage.txtPowerSupply.BackColor = System.Drawing.Color.Yellow;
                        }
                        else
                        {
                            rex611OrderCodePage.txtPowerSupply.BackColor = System.Drawing.SystemColors.Window;
                        }
                    }
                }
            }
		}
		/// <summary>
		/// Works like the power-supply handler but against asVersions and the version controls,
		/// with one extra colour rule for the 611 page.
		/// </summary>
		private void txtVersion_TextChanged(object sender, System.EventArgs e)
		{
            if (!nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                if (cmbVersion.Items.Count == ConPackUtilities.OrderNumber.asVersions.Count)
                {
                    for (int i = 0; i < ConPackUtilities.OrderNumber.asVersions.Count; i++)
                        if (((TextBox)sender).Text == (string)ConPackUtilities.OrderNumber.asVersions[i])
                            cmbVersion.SelectedIndex = i;

                    txtVersion.Text = txtVersion.Text.ToUpperInvariant();
                    txtVersion.SelectAll();
                    CheckFieldValidity(OrderNumber.FieldType.Version, txtVersion.Text);
                }
            }
            else // for 611
            {
                if (!onlinePathSelected)
                {
                    if (rex611OrderCodePage.comboBoxVersion.Items.Count == ConPackUtilities.OrderNumber.asVersions.Count)
                    {
                        for (int i = 0; i < ConPackUtilities.OrderNumber.asVersions.Count; i++)
                            if (((TextBox)sender).Text == (string)ConPackUtilities.OrderNumber.asVersions[i])
                                rex611OrderCodePage.comboBoxVersion.SelectedIndex = i;

                        rex611OrderCodePage.txtVersion.Text = rex611OrderCodePage.txtVersion.Text.ToUpperInvariant();
                        rex611OrderCodePage.txtVersion.SelectAll();
                        // Invalid versions are marked yellow, as for power supply.
                        if (!CheckFieldValidity(OrderNumber.FieldType.Version, rex611OrderCodePage.txtVersion.Text))
                        {
                            rex611OrderCodePage.txtVersion.BackColor = System.Drawing.Color.Yellow;
                        }
                        else
                        {
                            // When the 611 version combo offers exactly one item, a valid field
                            // gets the Control background instead of Window, so a version with no
                            // alternative looks like a fixed field.
                            if (rex611OrderCodePage.comboBoxVersion.Items.Count != 1)
                                rex611OrderCodePage.txtVersion.BackColor = System.Drawing.SystemColors.Window;

                            else
                                rex611OrderCodePage.txtVersion.BackColor = System.Drawing.SystemColors.Control;
                        }
                    }
                }
            }
		}
		
		/// <summary>
		/// Lets a single key choose an item: the key character is upper-cased and looked up as a
		/// whole item text, so pressing "b" selects an item whose text is exactly "B", while an
		/// item such as "BA" is never reached this way. The same pattern repeats for each combo
		/// below.
		/// </summary>
		private void cmbEdition2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbEdition2.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbEdition2.SelectedIndex = index;
				cmbEdition2.SelectAll();				
			}
			// Set on every key, found or not, so typed characters never reach the combo's own text
			// or built-in search; a key that matches nothing is simply ignored.
			e.Handled = true;
		}
		private void cmbMounting_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbMounting.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbMounting.SelectedIndex = index;
				cmbMounting.SelectAll();				
			}
			e.Handled = true;
		}
		private void cmbStandard_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbStandard.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbStandard.SelectedIndex = index;
				cmbStandard.SelectAll();				
			}
			e.Handled = true;
		}
		private void cmbMainApp_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbMainApp.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbMainApp.SelectedIndex = index;
				cmbMainApp.SelectAll();				
			}
			e.Handled = true;
		}
		private void cmbFunctionalApp_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbFunctionalApp.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbFunctionalApp.SelectedIndex = index;
				cmbFunctionalApp.SelectAll();				
			}
			e.Handled = true;
		}
		private void cmbAIO_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbAIO.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbAIO.SelectedIndex = index;
				cmbAIO.SelectAll();				
			}
			e.Handled = true;
		}
		private void cmbBIO_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbBIO.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbBIO.SelectedIndex = index;
				cmbBIO.SelectAll();				
			}
			e.Handled = true;
		}
		private void cmbCommSerial_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbCommSerial.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbCommSerial.SelectedIndex = index;
				cmbCommSerial.SelectAll();				
			}
			e.Handled = true;
		}
		private void cmbCommEthernet_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbCommEthernet.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbCommEthernet.SelectedIndex = index;
				cmbCommEthernet.SelectAll();				
			}
			e.Handled = true;
		}
		private void cmbCommProtocol_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbCommProtocol.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbCommProtocol.SelectedIndex = index;
				cmbCommProtocol.SelectAll();				
			}
			e.Handled = true;
		}
		private void cmbLanguage_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbLanguage.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbLanguage.SelectedIndex = index;
				cmbLanguage.SelectAll();				
			}
			e.Handled = true;
		}
		private void cmbFrontPanel_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbFrontPanel.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbFrontPanel.SelectedIndex = index;
				cmbFrontPanel.SelectAll();				
			}
			e.Handled = true;
		}
		private void cmbOption_1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbOption_1.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbOption_1.SelectedIndex = index;
				cmbOption_1.SelectAll();				
			}
			e.Handled = true;
		}
		private void cmbOption_2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbOption_2.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbOption_2.SelectedIndex = index;
				cmbOption_2.SelectAll();				
			}
			e.Handled = true;
		}
		/// <summary>
		/// Same single-key selection as the handlers above, for the power-supply combo.
		/// </summary>
		private void cmbPowerSupply_KeyPressed(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbPowerSupply.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbPowerSupply.SelectedIndex = index;
				cmbPowerSupply.SelectAll();				
			}
			e.Handled = true;
		}
		private void cmbVersion_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int index = cmbVersion.FindStringExact(e.KeyChar.ToString().ToUpperInvariant());
			if(index >= 0)
			{
				cmbVersion.SelectedIndex = index;
				cmbVersion.SelectAll();				
			}
			e.Handled = true;
		}
 
		/// <summary>
		/// Passes the selected item's text to EditionSelectionHelper together with nso; it needs an
		/// item to be selected, since SelectedItem is null when SelectedIndex is -1.
		/// </summary>
		private void cmbEdition2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EditionSelectionHelper.SetSelectedEdition(nso, ((ComboBox)sender).SelectedItem.ToString());
		}
		/// <summary>
		/// Selection handlers from here on share one flow: store the index in OrderNumber, show the
		/// derived code in the read-only text box and as the upper-cased combo text, show the
		/// description, then validate.
		/// </summary>
		private void cmbMounting_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ConPackUtilities.OrderNumber.Mounting = ((ComboBox)sender).SelectedIndex;
			txtMounting.Text = ConPackUtilities.OrderNumber.GetMounting();
			cmbMounting.Text = txtMounting.Text.ToUpperInvariant();
			// The same SelectedIndex indexes asMountingDescriptions, so the combo items must be in
			// the same order as the description list; remove_tabs strips tabs from the description
			// before it is shown.
			lblMountingInfo.Text = remove_tabs(ConPackUtilities.OrderNumber.asMountingDescriptions[((ComboBox)sender).SelectedIndex].ToString());
            CheckFieldValidity(OrderNumber.FieldType.Mounting, cmbMounting.Text);
            // Mirrors the upper-cased mounting code onto the 611 case combo, keeping both pages
            // showing the same value.
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                rex611OrderCodePage.comboBoxCase.Text = cmbMounting.Text;
		}
		/// <summary>
		/// Besides the usual store, display and validate steps, the 611 path rebuilds the language
		/// choices, because the allowed languages depend on the standard code.
		/// </summary>
		private void cmbStandard_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ConPackUtilities.OrderNumber.Standard = ((ComboBox)sender).SelectedIndex;
			txtStandard.Text = ConPackUtilities.OrderNumber.GetStandard();
			cmbStandard.Text = txtStandard.Text.ToUpperInvariant();
			lblStandardInfo.Text = remove_tabs(ConPackUtilities.OrderNumber.asStandardDescriptions[((ComboBox)sender).SelectedIndex].ToString());
            CheckFieldValidity(OrderNumber.FieldType.Standard, cmbStandard.Text);
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {                
                rex611OrderCodePage.comboBoxStandard.Text = cmbStandard.Text;// for 611
                //We need to set the selections again for Languages because it contains special logic based on the value of the standard.
                ConPackUtilities.OrderNumber.asLanguages = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Xml_ReadOrderCode_Options("Languages", nso);
                ConPackUtilities.OrderNumber.asLanguageDescriptions = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderNumber.Xml_ReadOrderCode_Descriptions("Languages", nso);

                // The lists were just re-read from the XML for nso, and the trimming below removes
                // entries from them in place, so re-reading each time is what brings back the full
                // language set after leaving standard "C".
                rex611OrderCodePage.comboBoxLanguage.Items.Clear();                
                rex611OrderCodePage.comboBoxLanguage.Items.AddRange(ConPackUtilities.OrderNumber.asLanguages.ToArray());

                
                        // Standard "C" narrows the languages to one, but only when exactly eight
                        // options were read; with any other count both combos keep the full list
                        // and cmbLanguage is not touched.
                        if (rex611OrderCodePage.comboBoxStandard.Text.Equals("C"))
                        {
                                if (ConPackUtilities.OrderNumber.asLanguages.Count == 8)
                                {
                                    // Trace over an eight-entry list o0..o7: removing at 0, 2, 3,
                                    // 4, 1, 1, 1 deletes o0, o3, o5, o7, o2, o4 and o6 in turn,
                                    // leaving only o1, the second entry read.
                                    ConPackUtilities.OrderNumber.asLanguages.RemoveAt(0);
                                    ConPackUtilities.OrderNumber.asLanguages.RemoveAt(2);
                                    ConPackUtilities.OrderNumber.asLanguages.RemoveAt(3);
                                    ConPackUtilities.OrderNumber.asLanguages.RemoveAt(4);
                                    ConPackUtilities.OrderNumber.asLanguages.RemoveAt(1);
                                    ConPackUtilities.OrderNumber.asLanguages.RemoveAt(1);
                                    ConPackUtilities.OrderNumber.asLanguages.RemoveAt(1);

                                    // The same removal sequence on the descriptions keeps entry 0
                                    // of both lists describing the same language.
                                    ConPackUtilities.OrderNumber.asLanguageDescriptions.RemoveAt(0);
                                    ConPackUtilities.OrderNumber.asLanguageDescriptions.RemoveAt(2);
                                    ConPackUtilities.OrderNumber.asLanguageDescriptions.RemoveAt(3);
                                    ConPackUtilities.OrderNumber.asLanguageDescriptions.RemoveAt(4);
                                    ConPackUtilities.OrderNumber.asLanguageDescriptions.RemoveAt(1);
                                    ConPackUtilities.OrderNumber.asLanguageDescriptions.RemoveAt(1);
                                    ConPackUtilities.OrderNumber.asLanguageDescriptions.RemoveAt(1);
                                    
                                    // Both language combos are refilled with just the remaining
                                    // entry, and index 0 is selected on this form's combo.
                                    cmbLanguage.Items.Clear();
                                    cmbLanguage.Items.Add(ConPackUtilities.OrderNumber.asLanguages[0]);
                                    rex611OrderCodePage.comboBoxLanguage.Items.Clear();
                                    rex611OrderCodePage.comboBoxLanguage.Items.Add(ConPackUtilities.OrderNumber.asLanguages[0]);
                                    cmbLanguage.SelectedIndex = 0;
                                }
                        }
                        else
                        {
                            // For any other standard, both combos get the full list again while
                            // the language chosen before is kept when it is still offered.
                            rex611OrderCodePage.comboBoxLanguage.Items.Clear();
                            rex611OrderCodePage.comboBoxLanguage.Items.AddRange(ConPackUtilities.OrderNumber.asLanguages.ToArray());
                            string language = cmbLanguage.Text;
                            cmbLanguage.Items.Clear();
                            cmbLanguage.Items.AddRange(ConPackUtilities.OrderNumber.asLanguages.ToArray());
                            // FindStringExact returns -1 when the old language is not in the new
                            // list, and Math.Max turns that into 0, selecting the first option;
                            // this needs at least one language to have been read.
                            cmbLanguage.SelectedIndex = Math.Max(0, cmbLanguage.FindStringExact(language));
                        }
            }
                
		}
		/// <summary>
		/// Plain store, display and validate flow with no 611 mirroring.
		/// </summary>
		private void cmbMainApp_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ConPackUtilities.OrderNumber.MainApp = ((ComboBox)sender).SelectedIndex;
			txtMainApp.Text = ConPackUtilities.OrderNumber.GetMainApp();
			cmbMainApp.Text = txtMainApp.Text.ToUpperInvariant();
			lblMainAppInfo.Text = remove_tabs(ConPackUtilities.OrderNumber.asMainAppDescriptions[((ComboBox)sender).SelectedIndex].ToString());
            CheckFieldValidity(OrderNumber.FieldType.MainApp, cmbMainApp.Text);
		}       

		/// <summary>
		/// Same flow; on the 611 page the functional application code is copied to the
		/// configuration combo.
		/// </summary>
		private void cmbFunctionalApp_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ConPackUtilities.OrderNumber.FunctionalApp = ((ComboBox)sender).SelectedIndex;
			txtFunctionalApp.Text = ConPackUtilities.OrderNumber.GetFunctionalApp();
			cmbFunctionalApp.Text = txtFunctionalApp.Text.ToUpperInvariant();
			lblFunctionalAppInfo.Text = remove_tabs(ConPackUtilities.OrderNumber.asFunctionalAppDescriptions[((ComboBox)sender).SelectedIndex].ToString());
            CheckFieldValidity(OrderNumber.FieldType.FunctionalApp, cmbFunctionalApp.Text);
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                rex611OrderCodePage.comboBoxConfiguration.Text = cmbFunctionalApp.Text;// for 611
		}       
		/// <summary>
		/// Same flow; on the 611 page the analog I/O code is copied to comboBoxAIMIo.
		/// </summary>
		private void cmbAIO_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ConPackUtilities.OrderNumber.AIO = ((ComboBox)sender).SelectedIndex;
			txtAIO.Text = ConPackUtilities.OrderNumber.GetAio();
			cmbAIO.Text = txtAIO.Text.ToUpperInvariant();
			lblAIOInfo.Text = remove_tabs(ConPackUtilities.OrderNumber.asAioDescriptions[((ComboBox)sender).SelectedIndex].ToString());
            CheckFieldValidity(OrderNumber.FieldType.AIO, cmbAIO.Text);
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                rex611OrderCodePage.comboBoxAIMIo.Text = cmbAIO.Text;// for 611

		}
		/// <summary>
		/// Plain flow with no 611 mirroring.
		/// </summary>
		private void cmbBIO_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ConPackUtilities.OrderNumber.BIO = ((ComboBox)sender).SelectedIndex;
			txtBIO.Text = ConPackUtilities.OrderNumber.GetBio();
			cmbBIO.Text = txtBIO.Text.ToUpperInvariant();
			lblBIOInfo.Text = remove_tabs(ConPackUtilities.OrderNumber.asBioDescriptions[((ComboBox)sender).SelectedIndex].ToString());
            CheckFieldValidity(OrderNumber.FieldType.BIO, cmbBIO.Text);
		}

		private void cmbCommSerial_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ConPackUtilities.OrderNumber.CommSerial = ((ComboBox)sender).SelectedIndex;
			txtCommSerial.Text = ConPackUtilities.OrderNumber.GetCommSerial();
			cmbCommSerial.Text = txtCommSerial.Text.ToUpperInvariant();
            // The description label is updated only when the order code version is "1G"; under any
            // other version it keeps whatever text it had.
            if (ConPackUtilities.OrderCodeVersion.Equals("1G"))
            {                
                lblCommSerialInfo.Text = remove_tabs(ConPackUtilities.OrderNumber.asCommSerialDescriptions[((ComboBox)sender).SelectedIndex].ToString());
            }
            CheckFieldValidity(OrderNumber.FieldType.CommSerial, cmbCommSerial.Text);
		}
		/// <summary>
		/// Besides the usual flow, the selected Ethernet code decides which communication protocols
		/// the 611 page may offer.
		/// </summary>
		private void cmbCommEthernet_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ConPackUtilities.OrderNumber.CommEthernet = ((ComboBox)sender).SelectedIndex;
			txtCommEthernet.Text = ConPackUtilities.OrderNumber.GetCommEthernet();
			cmbCommEthernet.Text = txtCommEthernet.Text.ToUpperInvariant();
            if (ConPackUtilities.OrderCodeVersion.Equals("1G"))
            {                
                lblCommEthernetInfo.Text = remove_tabs(ConPackUtilities.OrderNumber.asCommEthernetDescriptions[((ComboBox)sender).SelectedIndex].ToString());
            }
            CheckFieldValidity(OrderNumber.FieldType.CommEthernet, cmbCommEthernet.Text);
            //for 611
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
            {
                rex611OrderCodePage.comboBoxCommModule.Text = cmbCommEthernet.Text;

                // Protocol options and descriptions are re-read from the XML before any trimming,
                // because the cases below remove entries from these shared lists in place.
                ConPackUtilities.OrderNumber.asCommProtocols = ConPackUtilities.OrderNumber.Xml_ReadOrderCode_Options("CommProtocols", nso);
                ConPackUtilities.OrderNumber.asCommProtocolDescriptions = ConPackUtilities.OrderNumber.Xml_ReadOrderCode_Descriptions("CommProtocols", nso);

                rex611OrderCodePage.comboBoxComProtocol.Items.Clear();            
                rex611OrderCodePage.comboBoxComProtocol.Items.AddRange(ConPackUtilities.OrderNumber.asCommProtocols.ToArray());

                //now remove certain protocols depending on the selected comm module
                if (rex611OrderCodePage.comboBoxCommModule.Text.Equals("N"))
                {
                    // Module "N" drops the second protocol, but only when more than one was read,
                    // so a single-protocol list is left as read.
                    if(ConPackUtilities.OrderNumber.asCommProtocols.Count > 1)
                    {                                        
                        ConPackUtilities.OrderNumber.asCommProtocols.RemoveAt(1);
                        ConPackUtilities.OrderNumber.asCommProtocolDescriptions.RemoveAt(1);
                        cmbCommProtocol.Items.Clear();
                        // Only entry 0 goes back into the combos, even if removing index 1 still
                        // left more than one protocol in the list.
                        cmbCommProtocol.Items.Add(ConPackUtilities.OrderNumber.asCommProtocols[0]);
                        rex611OrderCodePage.comboBoxComProtocol.Items.Clear();
                        rex611OrderCodePage.comboBoxComProtocol.Items.Add(ConPackUtilities.OrderNumber.asCommProtocols[0]);
                        // Index 0 of the combo now matches index 0 of the trimmed option and
                        // description lists, which is why the descriptions are trimmed in step:
                        // the protocol selection handler below reads asCommProtocolDescriptions at
                        // the selected index.
                        cmbCommProtocol.SelectedIndex = 0;
                    }
                }
                else if (rex611OrderCodePage.comboBoxCommModule.Text.Equals("C"))
                {
                    // Module "C" drops the first protocol, so the original second entry becomes
                    // the only choice.
                    if (ConPackUtilities.OrderNumber.asCommProtocols.Count > 1)
                    {                                        
                        ConPackUtilities.OrderNumber.asCommProtocols.RemoveAt(0);
                        ConPackUtilities.OrderNumber.asCommProtocolDescriptions.RemoveAt(0);
                        cmbCommProtocol.Items.Clear();
                        cmbCommProtocol.Items.Add(ConPackUtilities.OrderNumber.asCommProtocols[0]);
                        rex611OrderCodePage.comboBoxComProtocol.Items.Clear();
                        rex611OrderCodePage.comboBoxComProtocol.Items.Add(ConPackUtilities.OrderNumber.asCommProtocols[0]);
                        cmbCommProtocol.SelectedIndex = 0;
                    }
                }
                else
                {
                    // Any other module restores the full protocol list in both combos and keeps
                    // the current protocol when it is still offered.
                    ConPackUtilities.OrderNumber.asCommProtocols = ConPackUtilities.OrderNumber.Xml_ReadOrderCode_Options("CommProtocols", nso);
                    ConPackUtilities.OrderNumber.asCommProtocolDescriptions = ConPackUtilities.OrderNumber.Xml_ReadOrderCode_Descriptions("CommProtocols", nso);

                    rex611OrderCodePage.comboBoxComProtocol.Items.Clear();
                    rex611OrderCodePage.comboBoxComProtocol.Items.AddRange(ConPackUtilities.OrderNumber.asCommProtocols.ToArray());
                    string protocol = cmbCommProtocol.Text;
                    cmbCommProtocol.Items.Clear();
                    cmbCommProtocol.Items.AddRange(ConPackUtilities.OrderNumber.asCommProtocols.ToArray());
                    // As with languages, a protocol missing from the new list gives -1, which
                    // Math.Max turns into 0, the first protocol; the list must not be empty.
                    cmbCommProtocol.SelectedIndex = Math.Max(0, cmbCommProtocol.FindStringExact(protocol));
                }
            }
		}
		/// <summary>
		/// Same flow, with the description label always updated; on the 611 page the protocol code
		/// is copied to comboBoxComProtocol.
		/// </summary>
		private void cmbCommProtocol_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ConPackUtilities.OrderNumber.CommProtocol = ((ComboBox)sender).SelectedIndex;
			txtCommProtocol.Text = ConPackUtilities.OrderNumber.GetCommProtocol();
			cmbCommProtocol.Text = txtCommProtocol.Text.ToUpperInvariant();
			lblCommProtocolInfo.Text = remove_tabs(ConPackUtilities.OrderNumber.asCommProtocolDescriptions[((ComboBox)sender).SelectedIndex].ToString());
            CheckFieldValidity(OrderNumber.FieldType.CommProtocol, cmbCommProtocol.Text);
            if (nso.PCMObjectType.Name.Contains(IED_611_SERIES))
                rex611OrderCodePage.comboBoxComProtocol.Text = cmbCommProtocol.Text;// for 611
		} 
	}
}
