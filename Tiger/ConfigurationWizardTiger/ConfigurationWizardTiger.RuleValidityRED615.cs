/*
 * Checks the RED615 order-code selections in the wizard's combo boxes against the rule sets in
 * ConPackUtilities.OrderNumber, and marks each box valid or invalid. One method runs a fixed chain
 * of switches on the given field type. It first picks two lookup arguments. It then tests the
 * functional-application, communication, software and language rules on concatenated combo texts,
 * keeping each closest-valid suggestion in its own local string. A later switch compares slices of
 * those suggestions with the other boxes, so it must run after every rule switch. Last, it sets
 * the generate button by whether a matching option-set configuration is found, and the next button
 * by IsValidRules_RED615.
 */
using System;
using System.Windows.Forms;
using DRAVEVIO.FI.CustomizedOrderCodePages;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using Crownwood.DotNetMagic.Forms;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.Utility;
using System.Linq;

namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    public partial class ConfigurationWizardTiger : WizardDialog, IPCMConfigurationWizard, IDisposable, IProgressReportingDispatcher
    {
        /// <summary>
        /// Re-runs every rule that involves the given field type and updates the valid/invalid
        /// marks on the related combo and text box pairs. The closest-valid suggestions drive marks
        /// on the boxes other than the one for the given type. Afterwards it refreshes the generate
        /// and next buttons. The work is spread over successive switch statements, and each one
        /// adds only the cases it handles.
        /// </summary>
        private void CheckRuleValidity_RED615(OrderNumber.FieldType type, ref ComboBox cmbCtrl, ref WTextBox txtCtrl)
        {
            // Reused for each rule: it is overwritten with the concatenated texts of the boxes
            // that the current rule covers before each validity check.
            String s = "";
            // Suggestion from the functional-application rule. Each suggestion string starts
            // empty, and the later length checks treat an empty or odd-length string as no
            // suggestion, so a rule that did not run leaves no marks.
            String temp = "";
            String temp2 = "";
            // temp3 holds the communication suggestion, temp4 the software suggestion and temp5
            // the language suggestion. Each is filled only in its own rule switch.
            String temp3 = "";
            String temp4 = "";
            String temp5 = "";
            // Def_File and no_fields are passed as the first two arguments to the GetClosestValid*
            // lookups. They are set per type below, and the software rule adjusts them later.
            int Def_File; 
            int no_fields;
            // Picks the lookup arguments for the given type. For example, Measuring gives 1 and 2,
            // ControlProt gives 3 and 2, and DocumentLocHMIAndLanguage gives 6 and 1. Any type not
            // listed falls to the default of 0 and 0. No later rule switch has a case for such a
            // type, so only the closing button logic runs.
            switch (type)
            {
                case OrderNumber.FieldType.FSS:
                    Def_File = 0;
                    no_fields = 1;
                    break;
                case OrderNumber.FieldType.Measuring:
                    Def_File = 1;
                    no_fields = 2;
                    break;
                case OrderNumber.FieldType.ControlProt:
                    Def_File = 3;
                    no_fields = 2;
                    break;
                case OrderNumber.FieldType.Mounting:
                    Def_File = 0;
                    no_fields = 1;
                    break;
                case OrderNumber.FieldType.CommSerial:
                    Def_File = 1;
                    no_fields = 1;
                    break;
                case OrderNumber.FieldType.CommEthernet:
                    Def_File = 2;
                    no_fields = 1;
                    break;
                case OrderNumber.FieldType.CommProtocol:
                    Def_File = 3;
                    no_fields = 1;
                    break;
                case OrderNumber.FieldType.DocumentMainAppAndLanguage:
                    Def_File = 0;
                    no_fields = 1;
                    break;
                case OrderNumber.FieldType.Standard:
                    Def_File = 0;
                    no_fields = 1;
                    break;
                case OrderNumber.FieldType.Language:
                    Def_File = 1;
                    no_fields = 1;
                    break;
                case OrderNumber.FieldType.DocumentControlProtAndLanguage:
                    Def_File = 3;
                    no_fields = 1;
                    break;
                case OrderNumber.FieldType.DocumentLocHMIAndLanguage:
                    Def_File = 6;
                    no_fields = 1;
                    break;
                default:
                    Def_File = 0;
                    no_fields = 0;
                    break;
            }
            // Functional-application rule for the five types that touch the FunctionalApp, AIO,
            // BIO, Option_1 or Option_2 boxes.
            switch (type)
            {
                case OrderNumber.FieldType.FSS:
                case OrderNumber.FieldType.Measuring:
                case OrderNumber.FieldType.ControlProt:
                case OrderNumber.FieldType.DocumentControlProtAndLanguage:
                case OrderNumber.FieldType.DocumentLocHMIAndLanguage:
                    // For DocumentControlProtAndLanguage the lookup argument becomes 5 for this
                    // rule only. It is set back to 3 before the software rule below.
                    if (type == OrderNumber.FieldType.DocumentControlProtAndLanguage)
                        Def_File = 5;
                    //Functional Application with AIO, BIO, Option_1, Option_2
                    s = cmbFunctionalApp.Text + cmbAIO.Text + cmbBIO.Text + cmbOption_1.Text + cmbOption_2.Text;
                    //Functional Application with AIO, BIO, Option_1, Option_2 Rule
                    if (ConPackUtilities.OrderNumber.IsValidFunctionalApp(s) == false)
                    {
                        // Asks for the nearest valid combination to the current selection. An
                        // empty result means none was found, which the check a few lines down uses
                        // to flag the box for the current type.
                        temp = ConPackUtilities.OrderNumber.GetClosestValidFunctionalAppRule(Def_File, no_fields, s);
                    }
                    else
                    {
                        // A valid combination marks all five boxes valid, which clears any invalid
                        // mark an earlier call left on them.
                        IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        IndicateValid(ref cmbAIO, ref txtAIO);
                        IndicateValid(ref cmbBIO, ref txtBIO);
                        IndicateValid(ref cmbOption_1, ref txtOption_1);
                        IndicateValid(ref cmbOption_2, ref txtOption_2);
                    }
                    // With no suggestion and an invalid combination, only the box that belongs to
                    // the current type is marked invalid. The other four keep whatever mark they
                    // had.
                    if ((temp == "") && (ConPackUtilities.OrderNumber.IsValidFunctionalApp(s) == false))
                    {
                        if (type == OrderNumber.FieldType.FSS)
                            IndicateInvalid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        if (type == OrderNumber.FieldType.Measuring)
                            IndicateInvalid(ref cmbAIO, ref txtAIO);
                        if (type == OrderNumber.FieldType.ControlProt)
                            IndicateInvalid(ref cmbBIO, ref txtBIO);
                        if (type == OrderNumber.FieldType.DocumentControlProtAndLanguage)
                            IndicateInvalid(ref cmbOption_1, ref txtOption_1);
                        if (type == OrderNumber.FieldType.DocumentLocHMIAndLanguage)
                            IndicateInvalid(ref cmbOption_2, ref txtOption_2);
                    }

                    // For FSS the software rule is also checked here, but this step can only mark
                    // its boxes valid. Invalid software combinations are handled by the later
                    // software switch.
                    if (type == OrderNumber.FieldType.FSS)
                    {
                        // Same composition as the software string built in the later switch
                        // (FunctionalApp, CommSerial, CommEthernet, Option_1), so the positions of
                        // the software suggestion line up with these boxes.
                        s = cmbFunctionalApp.Text + cmbCommSerial.Text + cmbCommEthernet.Text + cmbOption_1.Text;
                        //Software Rule
                        if (ConPackUtilities.OrderNumber.IsValidSoftware(s))
                        {
                            IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                            IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                            IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                            IndicateValid(ref cmbOption_1, ref txtOption_1);
                        }
                    }
                    break;
            }

            // Communication rule for the four communication-related types.
            switch (type)
            {
                case OrderNumber.FieldType.Mounting:
                case OrderNumber.FieldType.CommSerial:
                case OrderNumber.FieldType.CommEthernet:
                case OrderNumber.FieldType.CommProtocol:
                    // The order of these boxes (Mounting, CommSerial, CommEthernet, CommProtocol)
                    // sets the meaning of positions 0 to 3 in temp3, which the final switch reads.
                    s = cmbMounting.Text + cmbCommSerial.Text + cmbCommEthernet.Text + cmbCommProtocol.Text;
                    //Communication
                    if (ConPackUtilities.OrderNumber.IsValidCommunication(s) == false)
                    {
                        // Mounting uses 0 and 1, CommSerial 1 and 1, CommEthernet 2 and 1, and
                        // CommProtocol 3 and 1 as lookup arguments here.
                        temp3 = ConPackUtilities.OrderNumber.GetClosestValidCommRule(Def_File, no_fields, s);
                    }
                    else
                    {
                        // A valid communication combination marks all four communication boxes
                        // valid.
                        IndicateValid(ref cmbMounting, ref txtMounting);
                        IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                        IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                        IndicateValid(ref cmbCommProtocol, ref txtCommProtocol);
                    }
                    // With no suggestion, only the box matching the current type is flagged
                    // invalid.
                    if ((temp3 == "") && (ConPackUtilities.OrderNumber.IsValidCommunication(s) == false))
                    {
                        if (type == OrderNumber.FieldType.Mounting)
                            IndicateInvalid(ref cmbMounting, ref txtMounting);
                        if (type == OrderNumber.FieldType.CommSerial)
                            IndicateInvalid(ref cmbCommSerial, ref txtCommSerial);
                        if (type == OrderNumber.FieldType.CommEthernet)
                            IndicateInvalid(ref cmbCommEthernet, ref txtCommEthernet);
                        if (type == OrderNumber.FieldType.CommProtocol)
                            IndicateInvalid(ref cmbCommProtocol, ref txtCommProtocol);
                    }
                    break;
            }
            // Software rule. Besides the functional-application types it also covers CommSerial
            // and CommEthernet, because those boxes form part of the software string.
            switch (type)
            {
                //Communication or Functional Application with Software, after Communication rule to avoid invalid combination
                case OrderNumber.FieldType.FSS:
                case OrderNumber.FieldType.Measuring:
                case OrderNumber.FieldType.ControlProt:
                case OrderNumber.FieldType.CommSerial:
                case OrderNumber.FieldType.CommEthernet:
                case OrderNumber.FieldType.DocumentControlProtAndLanguage:
                case OrderNumber.FieldType.DocumentLocHMIAndLanguage:
                    // Undoes the value of 5 set for the functional-application rule, so that this
                    // type looks up software rules with 3.
                    if (type == OrderNumber.FieldType.DocumentControlProtAndLanguage)
                        Def_File = 3;
                    // The functional-application combination is tested again. The software rule is
                    // only evaluated when it is valid, so no software suggestion is built on top
                    // of an invalid application choice.
                    s = cmbFunctionalApp.Text + cmbAIO.Text + cmbBIO.Text + cmbOption_1.Text + cmbOption_2.Text;
                    //Functional Application Rule
                    if (ConPackUtilities.OrderNumber.IsValidFunctionalApp(s) == true)
                    {
                        // Overwrites s with the software composition. temp4 positions 0 to 3 then
                        // map to FunctionalApp, CommSerial, CommEthernet and Option_1.
                        s = cmbFunctionalApp.Text + cmbCommSerial.Text + cmbCommEthernet.Text + cmbOption_1.Text;
                        //Software Rule                     
                        if (ConPackUtilities.OrderNumber.IsValidSoftware(s) == false)
                        {
                            // The software lookup always uses 1 here, even for Measuring and
                            // ControlProt, which were set to 2 above.
                            no_fields = 1;
                            // Caps the lookup argument at 3. For example,
                            // DocumentLocHMIAndLanguage (6) becomes 3 and ControlProt (3) stays 3.
                            // Types with 0 to 2 keep their value.
                            Def_File = Math.Min(Def_File, 3);
                            temp4 = ConPackUtilities.OrderNumber.GetClosestValidSoftwareRule(Def_File, no_fields, s);
                        }
                        else
                        {
                            // A valid software combination marks its four boxes valid.
                            IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                            IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                            IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                            IndicateValid(ref cmbOption_1, ref txtOption_1);
                        }
                        // With no suggestion, only FSS, CommSerial, CommEthernet and
                        // DocumentControlProtAndLanguage flag their own box. Measuring,
                        // ControlProt and DocumentLocHMIAndLanguage get no invalid mark from this
                        // step.
                        if ((temp4 == "") && (ConPackUtilities.OrderNumber.IsValidSoftware(s) == false))
                        {
                            if (type == OrderNumber.FieldType.FSS)
                                IndicateInvalid(ref cmbFunctionalApp, ref txtFunctionalApp);
                            if (type == OrderNumber.FieldType.CommSerial)
                                IndicateInvalid(ref cmbCommSerial, ref txtCommSerial);
                            if (type == OrderNumber.FieldType.CommEthernet)
                                IndicateInvalid(ref cmbCommEthernet, ref txtCommEthernet);
                            if (type == OrderNumber.FieldType.DocumentControlProtAndLanguage)
                                IndicateInvalid(ref cmbOption_1, ref txtOption_1);
                        }
                    }
                    break;
            }
            //Documentation: Standard and Language
            switch (type)
            {
                // Language rule for the Standard and Language boxes.
                case OrderNumber.FieldType.Standard:
                case OrderNumber.FieldType.Language:
                    s = cmbStandard.Text + cmbLanguage.Text;
                    //Language Rule
                    if (ConPackUtilities.OrderNumber.IsValidLanguage(s) == false)
                    {
                        // Standard looks up with 0 and 1, and Language with 1 and 1.
                        temp5 = ConPackUtilities.OrderNumber.GetClosestValidLanguageRule(Def_File, no_fields, s);
                    }
                    else
                    {
                        // A valid pair marks both boxes valid.
                        IndicateValid(ref cmbStandard, ref txtStandard);
                        IndicateValid(ref cmbLanguage, ref txtLanguage);
                    }
                    // With no suggestion, only the box for the current type is flagged invalid.
                    if ((temp5 == "") && (ConPackUtilities.OrderNumber.IsValidLanguage(s) == false))
                    {
                        if (type == OrderNumber.FieldType.Standard)
                            IndicateInvalid(ref cmbStandard, ref txtStandard);
                        if (type == OrderNumber.FieldType.Language)
                            IndicateInvalid(ref cmbLanguage, ref txtLanguage);
                    }
                    break;
            }
            // Applies the stored suggestions to the boxes other than the one for the given type.
            // Each box is marked valid or invalid by whether IsMatch accepts the matching slice of
            // the suggestion. The length checks keep the Substring and index reads in range and
            // skip empty suggestions.
            switch (type)
            {
                case OrderNumber.FieldType.FSS:
                    // A 7-character functional-application suggestion is split as one character
                    // for FunctionalApp, two for AIO, two for BIO, then one each for Option_1 and
                    // Option_2. For example, "ABCDEFG" gives "A", "BC", "DE", "F" and "G". FSS
                    // skips the FunctionalApp slice because that is its own box.
                    if (temp.Length == 7)
                    {
                        // Substring(1, 2) is the AIO slice: "BC" in the example above.
                        if (IsMatch(temp.Substring(1, 2), cmbAIO.Text) == false)
                            IndicateInvalid(ref cmbAIO, ref txtAIO);
                        else
                            IndicateValid(ref cmbAIO, ref txtAIO);
                        // Substring(3, 2) is the BIO slice.
                        if (IsMatch(temp.Substring(3, 2), cmbBIO.Text) == false)
                            IndicateInvalid(ref cmbBIO, ref txtBIO);
                        else
                            IndicateValid(ref cmbBIO, ref txtBIO);
                        // Index 5 is the Option_1 slice, and index 6 below is the Option_2 slice.
                        if (IsMatch(temp.Substring(5, 1), cmbOption_1.Text) == false)
                            IndicateInvalid(ref cmbOption_1, ref txtOption_1);
                        else
                            IndicateValid(ref cmbOption_1, ref txtOption_1);
                        if (IsMatch(temp.Substring(6, 1), cmbOption_2.Text) == false)
                            IndicateInvalid(ref cmbOption_2, ref txtOption_2);
                        else
                            IndicateValid(ref cmbOption_2, ref txtOption_2);
                    }
                    // The software suggestion has one character each for FunctionalApp,
                    // CommSerial, CommEthernet and Option_1. FSS compares only positions 1 to 3.
                    if (temp4.Length == 4)
                    {
                        if (IsMatch(temp4[1].ToString(), cmbCommSerial.Text) == false)
                            IndicateInvalid(ref cmbCommSerial, ref txtCommSerial);
                        else
                            IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                        if (IsMatch(temp4[2].ToString(), cmbCommEthernet.Text) == false)
                            IndicateInvalid(ref cmbCommEthernet, ref txtCommEthernet);
                        else
                            IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                        if (IsMatch(temp4[3].ToString(), cmbOption_1.Text) == false)
                            IndicateInvalid(ref cmbOption_1, ref txtOption_1);
                        else
                            IndicateValid(ref cmbOption_1, ref txtOption_1);
                    }
                    if (temp2.Length == 2)
                    {
                        if (IsMatch(temp2[0].ToString(), cmbFrontPanel.Text) == false)
                            IndicateInvalid(ref cmbFrontPanel, ref txtFrontPanel);
                        else
                            IndicateValid(ref cmbFrontPanel, ref txtFrontPanel);
                        if (IsMatch(temp2[1].ToString(), cmbLanguage.Text) == false)
                            IndicateInvalid(ref cmbLanguage, ref txtLanguage);
                        else
                            IndicateValid(ref cmbLanguage, ref txtLanguage);
                    }
                    break;
                // Measuring skips the AIO slice (positions 1 and 2) of the functional-application
                // suggestion, because that is its own box.
                case OrderNumber.FieldType.Measuring:
                    // Compares FunctionalApp, BIO, Option_1 and Option_2 against the suggestion.
                    if (temp.Length == 7)
                    {
                        if (IsMatch(temp.Substring(0, 1), cmbFunctionalApp.Text) == false)
                            IndicateInvalid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        else
                            IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        if (IsMatch(temp.Substring(3, 2), cmbBIO.Text) == false)
                            IndicateInvalid(ref cmbBIO, ref txtBIO);
                        else
                            IndicateValid(ref cmbBIO, ref txtBIO);
                        if (IsMatch(temp.Substring(5, 1), cmbOption_1.Text) == false)
                            IndicateInvalid(ref cmbOption_1, ref txtOption_1);
                        else
                            IndicateValid(ref cmbOption_1, ref txtOption_1);
                        if (IsMatch(temp.Substring(6, 1), cmbOption_2.Text) == false)
                            IndicateInvalid(ref cmbOption_2, ref txtOption_2);
                        else
                            IndicateValid(ref cmbOption_2, ref txtOption_2);
                    }
                    // Here all four software positions are compared, including FunctionalApp. A
                    // box can therefore be marked first by the functional-application suggestion
                    // and then again by the software one, and the later mark wins.
                    if (temp4.Length == 4)
                    {
                        if (IsMatch(temp4[0].ToString(), cmbFunctionalApp.Text) == false)
                            IndicateInvalid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        else
                            IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        if (IsMatch(temp4[1].ToString(), cmbCommSerial.Text) == false)
                            IndicateInvalid(ref cmbCommSerial, ref txtCommSerial);
                        else
                            IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                        if (IsMatch(temp4[2].ToString(), cmbCommEthernet.Text) == false)
                            IndicateInvalid(ref cmbCommEthernet, ref txtCommEthernet);
                        else
                            IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                        if (IsMatch(temp4[3].ToString(), cmbOption_1.Text) == false)
                            IndicateInvalid(ref cmbOption_1, ref txtOption_1);
                        else
                            IndicateValid(ref cmbOption_1, ref txtOption_1);
                    }
                    break;
                // ControlProt skips the BIO slice (positions 3 and 4).
                case OrderNumber.FieldType.ControlProt:
                    // Compares FunctionalApp, AIO, Option_1 and Option_2.
                    if (temp.Length == 7)
                    {
                        if (IsMatch(temp.Substring(0, 1), cmbFunctionalApp.Text) == false)
                            IndicateInvalid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        else
                            IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        if (IsMatch(temp.Substring(1, 2), cmbAIO.Text) == false)
                            IndicateInvalid(ref cmbAIO, ref txtAIO);
                        else
                            IndicateValid(ref cmbAIO, ref txtAIO);
                        if (IsMatch(temp.Substring(5, 1), cmbOption_1.Text) == false)
                            IndicateInvalid(ref cmbOption_1, ref txtOption_1);
                        else
                            IndicateValid(ref cmbOption_1, ref txtOption_1);
                        if (IsMatch(temp.Substring(6, 1), cmbOption_2.Text) == false)
                            IndicateInvalid(ref cmbOption_2, ref txtOption_2);
                        else
                            IndicateValid(ref cmbOption_2, ref txtOption_2);
                    }
                    // All four software positions are compared, as for Measuring.
                    if (temp4.Length == 4)
                    {
                        if (IsMatch(temp4[0].ToString(), cmbFunctionalApp.Text) == false)
                            IndicateInvalid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        else
                            IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        if (IsMatch(temp4[1].ToString(), cmbCommSerial.Text) == false)
                            IndicateInvalid(ref cmbCommSerial, ref txtCommSerial);
                        else
                            IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                        if (IsMatch(temp4[2].ToString(), cmbCommEthernet.Text) == false)
                            IndicateInvalid(ref cmbCommEthernet, ref txtCommEthernet);
                        else
                            IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                        if (IsMatch(temp4[3].ToString(), cmbOption_1.Text) == false)
                            IndicateInvalid(ref cmbOption_1, ref txtOption_1);
                        else
                            IndicateValid(ref cmbOption_1, ref txtOption_1);
                    }
                    break;
                // DocumentLocHMIAndLanguage skips the Option_2 slice (position 6).
                case OrderNumber.FieldType.DocumentLocHMIAndLanguage:
                    // Compares FunctionalApp, AIO, BIO and Option_1.
                    if (temp.Length == 7)
                    {
                        if (IsMatch(temp.Substring(0, 1), cmbFunctionalApp.Text) == false)
                            IndicateInvalid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        else
                            IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        if (IsMatch(temp.Substring(1, 2), cmbAIO.Text) == false)
                            IndicateInvalid(ref cmbAIO, ref txtAIO);
                        else
                            IndicateValid(ref cmbAIO, ref txtAIO);
                        if (IsMatch(temp.Substring(3, 2), cmbBIO.Text) == false)
                            IndicateInvalid(ref cmbBIO, ref txtBIO);
                        else
                            IndicateValid(ref cmbBIO, ref txtBIO);
                        if (IsMatch(temp.Substring(5, 1), cmbOption_1.Text) == false)
                            IndicateInvalid(ref cmbOption_1, ref txtOption_1);
                        else
                            IndicateValid(ref cmbOption_1, ref txtOption_1);

                    }
                    // All four software positions are compared.
                    if (temp4.Length == 4)
                    {
                        if (IsMatch(temp4[0].ToString(), cmbFunctionalApp.Text) == false)
                            IndicateInvalid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        else
                            IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        if (IsMatch(temp4[1].ToString(), cmbCommSerial.Text) == false)
                            IndicateInvalid(ref cmbCommSerial, ref txtCommSerial);
                        else
                            IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                        if (IsMatch(temp4[2].ToString(), cmbCommEthernet.Text) == false)
                            IndicateInvalid(ref cmbCommEthernet, ref txtCommEthernet);
                        else
                            IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                        if (IsMatch(temp4[3].ToString(), cmbOption_1.Text) == false)
                            IndicateInvalid(ref cmbOption_1, ref txtOption_1);
                        else
                            IndicateValid(ref cmbOption_1, ref txtOption_1);
                    }
                    break;
                // DocumentControlProtAndLanguage skips the Option_1 slice, position 5 of a
                // 7-character suggestion.
                case OrderNumber.FieldType.DocumentControlProtAndLanguage:
                    // Compares FunctionalApp, AIO, BIO and Option_2.
                    if (temp.Length == 7)
                    {
                        if (IsMatch(temp.Substring(0, 1), cmbFunctionalApp.Text) == false)
                            IndicateInvalid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        else
                            IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        if (IsMatch(temp.Substring(1, 2), cmbAIO.Text) == false)
                            IndicateInvalid(ref cmbAIO, ref txtAIO);
                        else
                            IndicateValid(ref cmbAIO, ref txtAIO);
                        if (IsMatch(temp.Substring(3, 2), cmbBIO.Text) == false)
                            IndicateInvalid(ref cmbBIO, ref txtBIO);
                        else
                            IndicateValid(ref cmbBIO, ref txtBIO);
                        // Position 6 is Option_2; position 5 is left alone.
                        if (IsMatch(temp.Substring(6, 1), cmbOption_2.Text) == false)
                            IndicateInvalid(ref cmbOption_2, ref txtOption_2);
                        else
                            IndicateValid(ref cmbOption_2, ref txtOption_2);
                    }
                    // A 6-character suggestion is also accepted here. Only its first five
                    // characters are compared (FunctionalApp, AIO and BIO), so Option_1 and
                    // Option_2 keep their marks.
                    if (temp.Length == 6)
                    {
                        if (IsMatch(temp.Substring(0, 1), cmbFunctionalApp.Text) == false)
                            IndicateInvalid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        else
                            IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        if (IsMatch(temp.Substring(1, 2), cmbAIO.Text) == false)
                            IndicateInvalid(ref cmbAIO, ref txtAIO);
                        else
                            IndicateValid(ref cmbAIO, ref txtAIO);
                        if (IsMatch(temp.Substring(3, 2), cmbBIO.Text) == false)
                            IndicateInvalid(ref cmbBIO, ref txtBIO);
                        else
                            IndicateValid(ref cmbBIO, ref txtBIO);
                    }
                    // Only software positions 0 to 2 are compared. Position 3, Option_1, is this
                    // type's own box.
                    if (temp4.Length == 4)
                    {
                        if (IsMatch(temp4[0].ToString(), cmbFunctionalApp.Text) == false)
                            IndicateInvalid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        else
                            IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        if (IsMatch(temp4[1].ToString(), cmbCommSerial.Text) == false)
                            IndicateInvalid(ref cmbCommSerial, ref txtCommSerial);
                        else
                            IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                        if (IsMatch(temp4[2].ToString(), cmbCommEthernet.Text) == false)
                            IndicateInvalid(ref cmbCommEthernet, ref txtCommEthernet);
                        else
                            IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                    }
                    if (temp4.Length == 0 && temp3.Length == 4)
                    {                        
                        if (IsMatch(temp3[0].ToString(), cmbMounting.Text) == false)
                            IndicateInvalid(ref cmbMounting, ref txtMounting);
                        else
                            IndicateValid(ref cmbMounting, ref txtMounting);
                        if (IsMatch(temp3[1].ToString(), cmbCommSerial.Text) == false)
                            IndicateInvalid(ref cmbCommSerial, ref txtCommSerial);
                        else
                            IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                        if (IsMatch(temp3[2].ToString(), cmbCommEthernet.Text) == false)
                            IndicateInvalid(ref cmbCommEthernet, ref txtCommEthernet);
                        else
                            IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                        if (IsMatch(temp3[3].ToString(), cmbCommProtocol.Text) == false)
                            IndicateInvalid(ref cmbCommProtocol, ref txtCommProtocol);
                        else
                            IndicateValid(ref cmbCommProtocol, ref txtCommProtocol);                        
                    }
                    break;
                // Mounting skips position 0 of the communication suggestion and compares
                // CommSerial, CommEthernet and CommProtocol.
                case OrderNumber.FieldType.Mounting:                    
                    // temp3 positions 0 to 3 map to Mounting, CommSerial, CommEthernet and
                    // CommProtocol, as built for the communication rule.
                    if (temp3.Length == 4)
                    {
                        if (IsMatch(temp3[1].ToString(), cmbCommSerial.Text) == false)
                            IndicateInvalid(ref cmbCommSerial, ref txtCommSerial);
                        else
                            IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                        if (IsMatch(temp3[2].ToString(), cmbCommEthernet.Text) == false)
                            IndicateInvalid(ref cmbCommEthernet, ref txtCommEthernet);
                        else
                            IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                        if (IsMatch(temp3[3].ToString(), cmbCommProtocol.Text) == false)
                            IndicateInvalid(ref cmbCommProtocol, ref txtCommProtocol);
                        else
                            IndicateValid(ref cmbCommProtocol, ref txtCommProtocol);
                    }
                    if (temp4.Length == 4)
                    {
                        if (IsMatch(temp4[1].ToString(), cmbCommSerial.Text) == false)
                            IndicateInvalid(ref cmbCommSerial, ref txtCommSerial);
                        else
                            IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                        if (IsMatch(temp4[2].ToString(), cmbCommEthernet.Text) == false)
                            IndicateInvalid(ref cmbCommEthernet, ref txtCommEthernet);
                        else
                            IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                        if (IsMatch(temp4[3].ToString(), cmbOption_1.Text) == false)
                            IndicateInvalid(ref cmbOption_1, ref txtOption_1);
                        else
                            IndicateValid(ref cmbOption_1, ref txtOption_1);
                    }
                    break;
                // CommSerial skips position 1 in both the communication and the software
                // suggestion, because that is its own box.
                case OrderNumber.FieldType.CommSerial:
                    // Compares Mounting, CommEthernet and CommProtocol.
                    if (temp3.Length == 4)
                    {
                        if (IsMatch(temp3[0].ToString(), cmbMounting.Text) == false)
                            IndicateInvalid(ref cmbMounting, ref txtMounting);
                        else
                            IndicateValid(ref cmbMounting, ref txtMounting);                        
                        if (IsMatch(temp3[2].ToString(), cmbCommEthernet.Text) == false)
                            IndicateInvalid(ref cmbCommEthernet, ref txtCommEthernet);
                        else
                            IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                        if (IsMatch(temp3[3].ToString(), cmbCommProtocol.Text) == false)
                            IndicateInvalid(ref cmbCommProtocol, ref txtCommProtocol);
                        else
                            IndicateValid(ref cmbCommProtocol, ref txtCommProtocol);
                    }
                    // Compares FunctionalApp, CommEthernet and Option_1 from the software
                    // suggestion.
                    if (temp4.Length == 4)
                    {
                        if (IsMatch(temp4[0].ToString(), cmbFunctionalApp.Text) == false)
                            IndicateInvalid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        else
                            IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        if (IsMatch(temp4[2].ToString(), cmbCommEthernet.Text) == false)
                            IndicateInvalid(ref cmbCommEthernet, ref txtCommEthernet);
                        else
                            IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                        if (IsMatch(temp4[3].ToString(), cmbOption_1.Text) == false)
                            IndicateInvalid(ref cmbOption_1, ref txtOption_1);
                        else
                            IndicateValid(ref cmbOption_1, ref txtOption_1);
                    }
                    break;
                // CommEthernet skips position 2 in both suggestions.
                case OrderNumber.FieldType.CommEthernet:
                    // Compares Mounting, CommSerial and CommProtocol.
                    if (temp3.Length == 4)
                    {
                        if (IsMatch(temp3[0].ToString(), cmbMounting.Text) == false)
                            IndicateInvalid(ref cmbMounting, ref txtMounting);
                        else
                            IndicateValid(ref cmbMounting, ref txtMounting);
                        if (IsMatch(temp3[1].ToString(), cmbCommSerial.Text) == false)
                            IndicateInvalid(ref cmbCommSerial, ref txtCommSerial);
                        else
                            IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                        if (IsMatch(temp3[3].ToString(), cmbCommProtocol.Text) == false)
                            IndicateInvalid(ref cmbCommProtocol, ref txtCommProtocol);
                        else
                            IndicateValid(ref cmbCommProtocol, ref txtCommProtocol);
                    }
                    // Compares FunctionalApp, CommSerial and Option_1 from the software
                    // suggestion.
                    if (temp4.Length == 4)
                    {
                        if (IsMatch(temp4[0].ToString(), cmbFunctionalApp.Text) == false)
                            IndicateInvalid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        else
                            IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        if (IsMatch(temp4[1].ToString(), cmbCommSerial.Text) == false)
                            IndicateInvalid(ref cmbCommSerial, ref txtCommSerial);
                        else
                            IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                        if (IsMatch(temp4[3].ToString(), cmbOption_1.Text) == false)
                            IndicateInvalid(ref cmbOption_1, ref txtOption_1);
                        else
                            IndicateValid(ref cmbOption_1, ref txtOption_1);
                    }
                    break;
                // CommProtocol skips position 3 of the communication suggestion.
                case OrderNumber.FieldType.CommProtocol:
                    // Compares Mounting, CommSerial and CommEthernet.
                    if (temp3.Length == 4)
                    {
                        if (IsMatch(temp3[0].ToString(), cmbMounting.Text) == false)
                            IndicateInvalid(ref cmbMounting, ref txtMounting);
                        else
                            IndicateValid(ref cmbMounting, ref txtMounting);
                        if (IsMatch(temp3[1].ToString(), cmbCommSerial.Text) == false)
                            IndicateInvalid(ref cmbCommSerial, ref txtCommSerial);
                        else
                            IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                        if (IsMatch(temp3[2].ToString(), cmbCommEthernet.Text) == false)
                            IndicateInvalid(ref cmbCommEthernet, ref txtCommEthernet);
                        else
                            IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                    }
                    if (temp3.Length == 0 && temp4.Length == 4)
                    {
                        if (IsMatch(temp4[0].ToString(), cmbFunctionalApp.Text) == false)
                            IndicateInvalid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        else
                            IndicateValid(ref cmbFunctionalApp, ref txtFunctionalApp);
                        if (IsMatch(temp4[1].ToString(), cmbCommSerial.Text) == false)
                            IndicateInvalid(ref cmbCommSerial, ref txtCommSerial);
                        else
                            IndicateValid(ref cmbCommSerial, ref txtCommSerial);
                        if (IsMatch(temp4[2].ToString(), cmbCommEthernet.Text) == false)
                            IndicateInvalid(ref cmbCommEthernet, ref txtCommEthernet);
                        else
                            IndicateValid(ref cmbCommEthernet, ref txtCommEthernet);
                        if (IsMatch(temp4[3].ToString(), cmbOption_1.Text) == false)
                            IndicateInvalid(ref cmbOption_1, ref txtOption_1);
                        else
                            IndicateValid(ref cmbOption_1, ref txtOption_1);
                    }                    
                    break;
                case OrderNumber.FieldType.DocumentMainAppAndLanguage:
                    if (temp2.Length == 2)
                    {
                        if (IsMatch(temp2[0].ToString(), cmbFrontPanel.Text) == false)
                            IndicateInvalid(ref cmbFrontPanel, ref txtFrontPanel);
                        else
                            IndicateValid(ref cmbFrontPanel, ref txtFrontPanel);
                        if (IsMatch(temp2[1].ToString(), cmbLanguage.Text) == false)
                            IndicateInvalid(ref cmbLanguage, ref txtLanguage);
                        else
                            IndicateValid(ref cmbLanguage, ref txtLanguage);
                    }
                    break;
            }

            // The generate button is turned off first. It is turned back on only when the fields
            // are valid and a configuration is found below.
            EnableOrDisableGenerateButton611(false);
            // The configuration lookup runs only when IsValidOrderNumberFields reports the fields
            // as valid.
            if (IsValidOrderNumberFields())
            {
                // Stays null when neither lookup path finds a configuration. The null then leads
                // to the "not found" message.
                OptionSetConfiguration oScfg = null;
                // Uses one of two lookup paths, chosen by whether l_ProductTypeCodes is loaded.
                if (ConPackUtilities.OrderNumber.l_ProductTypeCodes != null)
                {
                    // Builds the product-type code, reports it as a Normal-category message, and
                    // uses it to look up the options configuration.
                    String ProductType = ConPackUtilities.OrderNumber.FormProductTypeCode();
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(ProductType, DRAVEVIO.PCM.Utility.Logging.Category.Normal);
                    oScfg = ConPackUtilities.OrderNumber.GetValidOptionsConfiguration(ProductType);
                }
                else
                {
                    // Without product-type codes, the configuration is looked up from nso and the
                    // current order number returned by OrderNumber.Get().
                    oScfg = ConPackUtilities.OrderNumber.GetConfiguration_of_OrderCode(nso, ConPackUtilities.OrderNumber.Get());
                }
                // Only a found configuration turns the generate button back on.
                if (oScfg != null)
                {
                    EnableOrDisableGenerateButton611(true);
                    // Reports the result in the form "Configuration: <Name>  (<Description>)",
                    // with the description trimmed.
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Configuration: " + oScfg.Name + "  (" + oScfg.Description.Trim() + ")", DRAVEVIO.PCM.Utility.Logging.Category.Normal);
                }
                else
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Configuration not found", DRAVEVIO.PCM.Utility.Logging.Category.Normal);
            }
            // The next button follows IsValidRules_RED615 and is updated on every call, whatever
            // the outcome of the configuration lookup.
            EnableDisableNextButton(IsValidRules_RED615());
        }
    }
}
