/*
 * Wizard logic for Tiger IEDs. The largest routine reads the IED's SCL configuration over FTP into
 * a temporary file and works out its IEC 61850 edition. If the IED still has a default name, it
 * can rewrite that name to the project's technical key, write the file back and reboot the IED;
 * otherwise it adopts the IED's name as the key. The wizard handlers move between pages using
 * per-page offset tables plus a stack of visited indices. Finish and Cancel detach every handler
 * and release the wizard controls, so they end the dialog's usable life.
 */
using System;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.FI.ConfigurationWizardTiger.Utility;
using DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using System.Xml;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using Crownwood.DotNetMagic.Forms;

namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    /// <summary>
    /// This class provides the implementation of the Configuration Wizard for Tiger IEDs. 
    /// </summary>
    public partial class ConfigurationWizardTiger : WizardDialog, IPCMConfigurationWizard, IDisposable, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.IProgressReportingDispatcher
    {
        #region private methods
        /// <summary>
        /// Returns true when the SCL file was read and the IED name and technical key were
        /// reconciled. The same method is detached from m_ANSIWizardManager.IedNameSet in
        /// UnregisterAllEvents. The CommunicationHelper created here is local, and the finally
        /// block at the end always ends its session. The early returns inside do not reach that
        /// cleanup.
        /// </summary>
        private bool SetSCLTechnicalKey_Click(IPCMNavigatorStructureObject nso)
        {
            DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.CommunicationHelper communicationHelper = new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.CommunicationHelper(nso);

            // The handler is removed again in the cleanup block, so each call adds exactly one
            // subscription and takes it away before it normally returns.
            communicationHelper.OnUpdateEvent += new EventHandler<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.UpdateEventEventArgs>(commHelper_OnUpdateEvent);

            string tempFilePath = "";
            string ied_name = "";
            string Username = "ADMINISTRATOR";
            string Password = "<password>";

            //  read xml from IED, modify inst and anyLN inst's and write it back
            tempFilePath = Path.GetTempFileName();
            bool res = false;
            bool isRef615 = false;
            try
            {
                // open connection
                res = communicationHelper.OpenFTPConnection(nso, ref Username, ref Password, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.ConnPackDispatcher.UserInterface, false);
                if (res)
                {
                    communicationHelper.FTPClose();

                    res = communicationHelper.ReadFileFromIED(nso, tempFilePath, Username, Password, false);

                    // TempOldConfFileVersion marks the older file layout. isRef615 later selects
                    // the WriteFileToIED overload that also takes a fixed local path.
                    if (communicationHelper.TempOldConfFileVersion == true)
                    {
                        isRef615 = true;
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("FTP read failed. " + ex.Message, Category.exception);
                res = false; // read failed
            }

            // On a failed connect or read, the user is warned and told to set up communication,
            // and any open notice form is closed. The method then skips straight to cleanup and
            // returns false.
            if (!res)
            {
                new PCMToolMessage(Dyn_WizardUITexts.setIEDNameFailure, Category.event_warning);
                new PCMToolMessage(Dyn_WizardUITexts.establishCommunication, Category.edit);

                if (m_ANSIWizardManager != null)
                {
                    m_ANSIWizardManager.EndNoticeForm(true);
                }
            }
            if (res)
            {
                // isFactoryIed is a field. It is only ever set to true here, never cleared, and it
                // later suppresses the edition mismatch dialog.
                if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.CheckForInitialCrwWriteNeeded(tempFilePath))
                {
                    isFactoryIed = true;
                }



                // The IED's edition starts as edition1. It becomes edition2 only when the root SCL
                // element has version "2007". A missing or different version keeps edition1.
                SclEdition.Scl61850Editions newSCLEdition = SclEdition.Scl61850Editions.edition1;

                try
                {
                    XmlNodeList metaNodes = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.XMLHandler.GetXPathNodes(tempFilePath, "/SCL");
                    if (metaNodes[0].Attributes["version"] != null)
                    {
                        string sclVersion = metaNodes[0].Attributes["version"].Value;
                        if (sclVersion == "2007")
                        {
                            newSCLEdition = SclEdition.Scl61850Editions.edition2;
                        }
                    }
                    nso.SetSclEdition(newSCLEdition, SclEdition.Of.IED);
                }
                catch (Exception ex)
                {
                    // Any failure while reading the root or storing the edition leaves the edition
                    // unknown. An unknown edition disables the mismatch check just below.
                    newSCLEdition = SclEdition.Scl61850Editions.unknown;
                    new PCMToolMessage("Could get set scl edition: " + ex.Message, Category.exception);
                }

                SclEdition.Scl61850Editions pcmSCLEdition = nso.GetSclEdition(SclEdition.Of.PCM);

                // The check runs only when both editions are known and differ, for example IED
                // edition2 against project edition1.
                if (pcmSCLEdition != SclEdition.Scl61850Editions.unknown && newSCLEdition != SclEdition.Scl61850Editions.unknown && newSCLEdition != pcmSCLEdition)
                {
                    if (!isFactoryIed)
                    {
                        // Storing the dialog method in the field lets the OrderCode page hand it
                        // to the configuration selection page later. Factory IEDs never get it.
                        showSclEditionMissmatchDialog = ShowSclEditionMissmatchDlg;
                    }

                    // The method gives up only when neither this file's parameter test nor
                    // EditionSelectionHelper allows choosing an edition. In that case it shows a
                    // warning naming both editions and returns false.
                    if (!IsEditionSelectionPossible(tempFilePath) && !EditionSelectionHelper.IsEditionSelectionPossible(nso.IsSAB600(), nso.Kernel.PCMFrameVersion, pcmSCLEdition))
                    {
                        string newSCLString = newSCLEdition.Equals(SclEdition.Scl61850Editions.edition1) ? Dyn_WizardUITexts.Edition_1 : Dyn_WizardUITexts.Edition_2;
                        string pcmSCLString = pcmSCLEdition.Equals(SclEdition.Scl61850Editions.edition1) ? Dyn_WizardUITexts.Edition_1 : Dyn_WizardUITexts.Edition_2;

                        MessageBox.Show(Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyText_2 + "\n\n" + Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgIed + " " + newSCLString + "\n" + Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgPcm + " " + pcmSCLString,
                                        Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgHeader,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning,
                                        MessageBoxDefaultButton.Button1);
                        return false;
                    }
                }
                // get node for IED name
                try
                {
                    // The name comes from the first ConnectedAP in the Communication section. If
                    // the read fails, ied_name stays empty, and an empty name can never match the
                    // default names below.
                    ied_name = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.XMLHandler.GetXPathNodes(tempFilePath, "/SCL/Communication/SubNetwork/ConnectedAP")[0].Attributes["iedName"].Value;
                    res = true;
                }
                catch (Exception ex)
                {
                    new PCMToolMessage("Could not get Technical Key from " + nso.Caption + ".xml. " + ex.Message, Category.exception);
                    res = false;
                }
                // If the temp file ied name is the default IED name. Then ask if the user wants to modify it to match the SCL Technical key.

                if (((string.Compare(ied_name, DEFAULT_IED_NAME, StringComparison.InvariantCultureIgnoreCase) == 0) || (string.Compare(ied_name, DEFAULT_IED_NAME2, StringComparison.InvariantCultureIgnoreCase) == 0)) && nso.Dso.HasProperty("SCLTechnicalKey"))
                {
                    // The YES/NO prompt is shown only when the IED still carries one of the two
                    // default names (compared ignoring case) and the object has an SCLTechnicalKey
                    // property. Answering No makes the method return false.
                    DialogResult dr = MessageBox.Show(string.Format(Dyn_WizardUITexts.questionRebootIED, DEFAULT_IED_NAME2, nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString()), Dyn_WizardUITexts.Reboot, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                    if (dr == DialogResult.Yes)
                    {
                        // The project's key is saved here, because the key is overwritten below
                        // and restored once the reboot is done.
                        string sclTechKeyOld = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                        string ipAddressNow = "";
                        try
                        {
                            try
                            {
                                // An exception from creating the wrapper is ignored. The null
                                // reference that results is then caught by the guarded IP lookup.
                                if (communicationWrapper == null)
                                {
                                    communicationWrapper = new PCMCommunicationWrapper();
                                }
                            }
                            catch
                            {
                            }

                            try
                            {
                                ipAddressNow = communicationWrapper.GetSelectedIPAddress(nso);
                            }
                            catch
                            {
                                new PCMToolMessage("Getting active IP address from communication wrapper failed.", Category.exception);
                            }
                            // The IP address is taken from the communication wrapper first, then
                            // from the object's "IP" property. If neither gives one, the user is
                            // warned and the method returns false.
                            if (string.IsNullOrEmpty(ipAddressNow))
                            {
                                if (nso.Dso.HasProperty("IP"))
                                    ipAddressNow = (string)nso.Dso.GetPropertyValue("IP");
                                else
                                {
                                    MessageBox.Show(Dyn_WizardUITexts.unknownIP, Dyn_WizardUITexts.readConf, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    return false;
                                }
                            }
                        }
                        catch
                        {
                        }
                        string sntp1, sntp2, ipGw, ipAddress, ipSubnet;
                        sntp1 = "";
                        sntp2 = "";
                        ipGw = "";
                        // The address starts from a fixed default, which is kept if the parameter
                        // read below fails or returns nothing.
                        ipAddress = "192.168.2.10";
                        ipSubnet = "";
                        List<PCMParameterDescription> pcmParameterDescriptions = new List<PCMParameterDescription>();
                        List<string> parameters = new List<string>();

                        try
                        {
                            // For now the key takes the name found in the IED's file and the OPC
                            // server is restarted. The session and parameter read that follow
                            // therefore use the IED's current name. The saved key is put back
                            // after the reboot.
                            if (nso.Dso.HasProperty("SCLTechnicalKey"))
                                nso.Dso.SetPropertyValue("SCLTechnicalKey", ied_name);

                            try
                            {
                                communicationHelper.RestartOPCServer(nso);
                            }
                            catch
                            {
                            }
                        }
                        catch
                        {
                        }

                        SetUpMMSCommunication(nso, communicationHelper, Username, Password);

                        // While the editions differ, the AD file paths are cleared, the data type
                        // template cache is unloaded and the project edition is switched to the
                        // IED's. This lets parameter names and templates resolve for the IED's
                        // edition. The finally block below restores the project edition the same
                        // way.
                        if (newSCLEdition != pcmSCLEdition)
                        {
                            DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.SetADFilePath(nso, string.Empty);
                            DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.SetADModulesFilePath(nso, string.Empty);

                            DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.DataTypeTemplates.UnloadCache(nso);
                            nso.SetSclEdition(newSCLEdition, SclEdition.Of.PCM);
                        }

                        // If the file holds the old RsDev control attribute, OrderCodeVersion is
                        // set from GetPreEd2IEDVersion with "1G" before the parameter names are
                        // built.
                        if (IsOldIedTypeParametersUsed(tempFilePath))
                        {
                            DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderCodeVersion = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetPreEd2IEDVersion(nso, "1G");
                        }

                        // The order of these five names matters. The values are read back by
                        // position: 0 SNTP primary, 1 SNTP secondary, 2 gateway, 3 IP address, 4
                        // subnet.
                        IParameterNames pn = ParameterNamesFactory.GetParameterNamesInstance(nso, SclEdition.Of.IED);
                        parameters.Add(pn.SNTPPrimaryIPAddress);
                        parameters.Add(pn.SNTPSecondaryIPAddress);
                        parameters.Add(pn.IPGateway);
                        parameters.Add(pn.IPAddress);
                        parameters.Add(pn.IPSubnet);

                        try
                        {
                            try
                            {
                                communicationHelper.BeginSession(nso);
                                communicationWrapper.Timeout = 10000;

                                pcmParameterDescriptions.AddRange(communicationHelper.ReadParameter(nso, parameters, 5));

                                // Values are copied only when the read returned something.
                                // Otherwise sntp1, sntp2, ipGw and ipSubnet stay empty and
                                // ipAddress keeps its default.
                                if (pcmParameterDescriptions.Count > 0)
                                {
                                    // Read values
                                    sntp1 = pcmParameterDescriptions[0].Value.ToString();
                                    sntp2 = pcmParameterDescriptions[1].Value.ToString();
                                    ipGw = pcmParameterDescriptions[2].Value.ToString();
                                    ipAddress = pcmParameterDescriptions[3].Value.ToString();
                                    ipSubnet = pcmParameterDescriptions[4].Value.ToString();
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed read ends the session and logs the error with the
                                // object's caption. It does not stop the rename: the key change
                                // and the write below still run with whatever values were
                                // collected.
                                communicationHelper.EndSession();
                                new PCMToolMessage("Could not read SNTP parameter values. " + ex.Message, Category.exception, "", nso.Caption, this);
                            }
                        }
                        finally
                        {
                            // This runs whether or not the read succeeded, so the project edition
                            // is always restored to pcmSCLEdition before the file is rewritten.
                            if (newSCLEdition != pcmSCLEdition)
                            {
                                DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.SetADFilePath(nso, string.Empty);
                                DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.SetADModulesFilePath(nso, string.Empty);

                                DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.DataTypeTemplates.UnloadCache(nso);
                                nso.SetSclEdition(pcmSCLEdition, SclEdition.Of.PCM);
                            }
                        }

                        // The temporary file is rewritten to go from the IED's current name to the
                        // saved project key, together with the active IP address and the network
                        // values read above.
                        conpackUtilities.ChangeSCLTechnicalKey(tempFilePath, ied_name, sclTechKeyOld, ipAddressNow, sntp1, sntp2, ipGw, ipAddress, ipSubnet);

                        try
                        {
                            // The REF615 variant passes an extra fixed local path along with the
                            // temporary file. Every other IED gets only the temporary file.
                            if (isRef615)
                            {
                                // Temporary workaround for REF615 to handle ang/old SCL files
                                res = communicationHelper.WriteFileToIED(nso, @"C:\REF615.xml", tempFilePath, Username, Password, false);
                            }
                            else
                            {
                                res = communicationHelper.WriteFileToIED(nso, tempFilePath, Username, Password, false);
                            }
                        }
                        catch (Exception ex)
                        {
                            new PCMToolMessage("FTP read failed. " + ex.Message, Category.exception);
                            res = false; // read failed
                        }

                        if (!res)
                        {
                            new PCMToolMessage(Dyn_WizardUITexts.setIEDNameFailure, Category.event_warning);
                            new PCMToolMessage(Dyn_WizardUITexts.establishCommunication, Category.edit);
                        }

                        // The same old-parameter test is repeated after the write, so
                        // OrderCodeVersion again reflects the file's parameter set.
                        if (IsOldIedTypeParametersUsed(tempFilePath))
                        {
                            DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.OrderCodeVersion = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetPreEd2IEDVersion(nso, "1G");
                        }

                        //  -      IED restart

                        res = RebootIED() && res;

                        // Check if ied OPC name should be changged to project OPC name

                        if (!string.IsNullOrEmpty(sclTechKeyOld))
                        {
                            if (nso.Dso.HasProperty("SCLTechnicalKey"))
                            {
                                nso.Dso.SetPropertyValue("SCLTechnicalKey", sclTechKeyOld);
                                new PCMToolMessage("Changed SCLTechnicalKey to: " + sclTechKeyOld, Category.exception);

                                try
                                {
                                    communicationHelper.RestartOPCServer(nso);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    else
                        return false;
                }
                else
                {
                    // The IED name is not a default one. A non-empty name read from the IED
                    // becomes the technical key as it is.
                    if (!string.IsNullOrEmpty(ied_name))
                    {
                        if (nso.Dso.HasProperty("SCLTechnicalKey"))
                            nso.Dso.SetPropertyValue("SCLTechnicalKey", ied_name);                        
                    }
                    if (nso.Dso.HasProperty("SCLTechnicalKey"))
                    {
                        // Reading the key back and comparing it case-sensitively confirms that the
                        // property took the new value. With an empty ied_name, the check passes
                        // only if the key itself is empty.
                        if (string.Compare(nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString(), ied_name, StringComparison.InvariantCulture) == 0)
                        {
                            new PCMToolMessage(Dyn_WizardUITexts.sclTechKeyChangeOk, Category.exception);

                            try
                            {
                                communicationHelper.RestartOPCServer(nso);
                            }
                            catch
                            {
                            }
                            // Only on a matching key is the OPC server restarted and MMS
                            // communication set up with the FTP credentials.
                            SetUpMMSCommunication(nso, communicationHelper, Username, Password);
                        }
                        else
                        {
                            // A mismatch is reported as a rename failure, pointing at a second IED
                            // with the same name, and the method returns false.
                            new PCMToolMessage(Dyn_WizardUITexts.setIEDNameFailure, Category.event_warning);
                            new PCMToolMessage(Dyn_WizardUITexts.twoWithSameIEDName, Category.edit);
                            new PCMToolMessage(Dyn_WizardUITexts.establishCommunication, Category.edit);
                            res = false;
                        }
                    }
                }
            }
            // Cleanup operations

            try
            {
                // remove temp file
                try
                {
                    // Exceptions while deleting the file or detaching the handler are ignored. The
                    // finally block still ends the session.
                    if (File.Exists(tempFilePath))
                    {
                        File.Delete(tempFilePath);
                    }
                    communicationHelper.OnUpdateEvent -= new EventHandler<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.UpdateEventEventArgs>(commHelper_OnUpdateEvent);
                }
                catch
                {
                }
            }
            finally
            {
                communicationHelper.EndSession();
                communicationHelper = null;
                // DoEvents lets pending window messages run before control returns to the wizard.
                Application.DoEvents();
            }

            return res;
        }

        /// <summary>
        /// Receives status updates from the CommunicationHelper created in
        /// SetSCLTechnicalKey_Click. It takes no action for Done, Fail or any other status.
        /// </summary>
        private void commHelper_OnUpdateEvent(object sender, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.UpdateEventEventArgs e)
        {
            if (e.Status == DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.UpdateEventEventArgs.UpdateStatus.Done)
            {
            }
            else
                if (e.Status == DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.UpdateEventEventArgs.UpdateStatus.Fail)
                {
                    return;
                }
        }
        #endregion

        /// <summary>
        /// Walks up the navigator tree from the given object to the nearest LDDevice and returns
        /// the object itself if it already is one. It returns null when it reaches the top, reaches
        /// the ProjectData node, or hits any exception.
        /// </summary>
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            IPCMNavigatorStructureObject parentNso = selectedNso;
            try
            {
                while (parentNso.Dso.DataStructureObjectType != DataStructureObjectType.LDDevice)
                {
                    parentNso = parentNso.GetParent();
                    if (parentNso == null || parentNso.Dso.DataStructureObjectType == DataStructureObjectType.ProjectData)
                    {
                        parentNso = null;
                        break;
                    }
                }
            }
            catch
            {
                parentNso = null;
            }
            return parentNso;
        }

        /// <summary>
        /// The version letter is the second character of the order code version, for example "2G"
        /// gives "G", which is supported. Versions with letter A to E, such as "1C", and the exact
        /// code "XG" count as edition 1 only. A one-character code is tested whole, so "D" is not
        /// supported. Null or empty is never supported.
        /// </summary>
        private bool IsEdition2_Supported(string orderCodeVersion)
        {
            if (string.IsNullOrEmpty(orderCodeVersion))
                return false;

            string versionLetter = orderCodeVersion.Length > 1 ? orderCodeVersion.Substring(1, 1) : orderCodeVersion;

            if (versionLetter.Equals("A", StringComparison.InvariantCultureIgnoreCase) ||
                versionLetter.Equals("B", StringComparison.InvariantCultureIgnoreCase) ||
                versionLetter.Equals("C", StringComparison.InvariantCultureIgnoreCase) ||
                versionLetter.Equals("D", StringComparison.InvariantCultureIgnoreCase) ||
                versionLetter.Equals("E", StringComparison.InvariantCultureIgnoreCase) ||
                orderCodeVersion.Equals("XG", StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Looks for the control value of LPHD1's RsDev Oper in logical device LD0. The XPath joins
        /// prefix, lnClass and inst, so an LN with an empty prefix, class LPHD and inst 1 matches.
        /// Any match means the older parameter set is used.
        /// </summary>
        private bool IsOldIedTypeParametersUsed(string sclFilePath)
        {
            string xpathToTestRetval = "//LDevice[@inst='LD0']/LN[concat(@prefix, @lnClass, @inst)='LPHD1']/DOI[@name='RsDev']/SDI[@name='Oper']/DAI[@name='ctlVal']";

            XmlNodeList nodes = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.XMLHandler.GetXPathNodes(sclFilePath, xpathToTestRetval);
            return nodes.Count > 0 ? true : false;
        }

        /// <summary>
        /// Edition selection is considered possible exactly when the old RsDev control attribute is
        /// absent from the file.
        /// </summary>
        private bool IsEditionSelectionPossible(string sclFilePath)
        {
            return !IsOldIedTypeParametersUsed(sclFilePath);
        }

        /// <summary>
        /// Both editions are turned into display text, and every value other than edition1, unknown
        /// included, reads as Edition 2. No dialog appears when the two texts are equal. This
        /// method is only stored as a delegate and passed on to the configuration selection page.
        /// </summary>
        private void ShowSclEditionMissmatchDlg(IPCMNavigatorStructureObject nso)
        {
            SclEdition.Scl61850Editions sclIed = nso.GetSclEdition(SclEdition.Of.IED);
            SclEdition.Scl61850Editions sclPCM = nso.GetSclEdition(SclEdition.Of.PCM);

            string mismatchIed = sclIed.Equals(SclEdition.Scl61850Editions.edition1) ? Dyn_WizardUITexts.Edition_1 : Dyn_WizardUITexts.Edition_2;
            string mismatchPcm = sclPCM.Equals(SclEdition.Scl61850Editions.edition1) ? Dyn_WizardUITexts.Edition_1 : Dyn_WizardUITexts.Edition_2;

            if (mismatchIed.Equals(mismatchPcm, StringComparison.InvariantCultureIgnoreCase))
                return;

            MessageBox.Show(Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyText + "\n\n" + Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgIed + " " + mismatchIed + "\n" + Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgPcm + " " + mismatchPcm,
                            Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgHeader,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information,
                            MessageBoxDefaultButton.Button1);
        }
        #region IDisposable Members

        /// <summary>
        /// Only drops references to the object, the wizards and the communication wrapper; it
        /// disposes none of them.
        /// </summary>
        void IDisposable.Dispose()
        {
            nso = null;
            communicationWizard = null;
            communicationWrapper = null;
            parentWizard = null;
        }

        #endregion

        #region Wizard events
        /// <summary>
        /// Moving forward uses offset tables indexed by the current page. The target is the current
        /// index plus the offset plus one. Pages handled by the imported wizard are left to the
        /// control itself. Any other move is done by hand: the current index is pushed onto
        /// BackIndex and the default step is cancelled.
        /// </summary>
        private void wizardControl_NextClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The local wizardControl is the sender. The page lookups below use
            // base.WizardControl, and the offset tables are indexed by the field
            // this.wizardControl.
            WizardControl wizardControl = (WizardControl)sender;
            UnsetWizardControlHelp();
            try
            {
                if (base.WizardControl.WizardPages[wizardControl.SelectedIndex] == configSelectionPage.wizardPageConfigurationSelection)
                {
                    if (configSelectionPage.rdbExampleConfig.Checked)
                    {
                        // If generating the example configuration fails, the wizard jumps by the
                        // current page's online offset without pushing the current page onto
                        // BackIndex. It then cancels the default step and returns, skipping the
                        // normal navigation below.
                        if (!GenerateOnConfigurationSelection(sender, e))
                        {
                            parentWizard.EnableNextButton = Status.Yes;
                            wizardControl.SelectedIndex += WizardPageOnlineOffsetValues[this.wizardControl.SelectedIndex];
                            e.Cancel = true;
                            return;
                        }

                        // After a successful example generation, both paths skip one extra page
                        // when leaving the page two after the communication pages.
                        WizardPageOfflineOffsetValues[numOfCommunicationWizardPages + 2] = 1;
                        WizardPageOnlineOffsetValues[numOfCommunicationWizardPages + 2] = 1;
                    }
                }
                else if (base.WizardControl.WizardPages[wizardControl.SelectedIndex] == EditionSelectionPage)
                {
                    if (!GenerateOnConfigurationSelection(sender, e))
                    {
                        parentWizard.EnableNextButton = Status.Yes;
                        wizardControl.SelectedIndex += WizardPageOnlineOffsetValues[this.wizardControl.SelectedIndex];
                        e.Cancel = true;
                        return;
                    }
                }
                else if (base.WizardControl.WizardPages[wizardControl.SelectedIndex] == OrderCodePage)
                {
                    string orderCodeVersion = string.Empty;
                    
                    try
                    {
                        // The version text is read through ControlUtils.SafeInvoke. A failure
                        // leaves it empty, and an empty version counts as not supporting edition
                        // 2.
                        ControlUtils.SafeInvoke(((Control)OrderCodePage).Controls["txtVersion"], () => { orderCodeVersion = txtVersion.Text; }, true);
                    }
                    catch { }
                    if (!IsEdition2_Supported(orderCodeVersion))
                    {
                        // Without edition 2 support, the order code from the page fields is stored
                        // and the configuration is generated at once. Both offsets for the page
                        // after the communication pages then skip two extra pages.
                        nso.Dso.SetPropertyValue("OrderCode", GetOrderNumberFromFields());

                        if (!GenerateOnConfigurationSelection(sender, e))
                        {
                            parentWizard.EnableNextButton = Status.Yes;
                            wizardControl.SelectedIndex += WizardPageOnlineOffsetValues[this.wizardControl.SelectedIndex];
                            e.Cancel = true;
                            return;
                        }
                        WizardPageOfflineOffsetValues[numOfCommunicationWizardPages + 1] = 2;
                        WizardPageOnlineOffsetValues[numOfCommunicationWizardPages + 1] = 2;
                    }
                    else
                    {
                        // With edition 2 support, the config selection page gets the mismatch
                        // dialog delegate stored by SetSCLTechnicalKey_Click; it may be null.
                        configSelectionPage.ShowSclEditionMissmatchDialog = showSclEditionMissmatchDialog;
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolException(ex.Message, Category.failure_warning);
            }

            if (onlinePathSelected)
            {
                // For example, index 3 with offset 2 gives page 6. If 6 lies between 2 and the
                // number of imported pages, the control advances normally. Otherwise 3 is pushed
                // and the index is set to 6 by hand.
                int pageIndex = this.wizardControl.SelectedIndex + WizardPageOnlineOffsetValues[this.wizardControl.SelectedIndex] + 1;
                if (pageIndex > 1 && importedWizardPages != null && pageIndex <= importedWizardPages.GetLength(0))
                {
                }
                else
                {
                    BackIndex.Push(this.wizardControl.SelectedIndex);
                    wizardControl.SelectedIndex += WizardPageOnlineOffsetValues[this.wizardControl.SelectedIndex] + 1;
                    e.Cancel = true;
                }
            }
            else
            {
                int pageIndex = this.wizardControl.SelectedIndex + WizardPageOfflineOffsetValues[this.wizardControl.SelectedIndex] + 1;

                if (pageIndex > 1 && importedWizardPages != null && pageIndex <= importedWizardPages.GetLength(0))
                {
                }
                else
                {
                    BackIndex.Push(this.wizardControl.SelectedIndex);
                    wizardControl.SelectedIndex += WizardPageOfflineOffsetValues[wizardControl.SelectedIndex] + 1;
                    e.Cancel = true;
                }
            }
            parentWizard.ShowBackButton = Status.Yes;
            parentWizard.EnableBackButton = Status.Yes;
            parentWizard.EnableCancelButton = Status.Yes;

            // Once the wizard has been reached from the finish page, Back is turned off after
            // every Next.
            if (_FromFinishPage)
            {
                parentWizard.EnableBackButton = Status.No;
            }
        }

        /// <summary>
        /// Mirrors NextClick. Pages in the imported range step back normally, and every other page
        /// returns to the index last pushed by NextClick.
        /// </summary>
        private void wizardControl_BackClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WizardControl wizardControl = (WizardControl)sender;
            UnsetWizardControlHelp();
            // Leaving the last page hides Finish. Leaving the configuration selection page resets
            // the choice to the factory configuration.
            if (wizardControl.SelectedIndex == wizardControl.WizardPages.Count - 1)
            {
                parentWizard.ShowFinishButton = Status.No;
            }
            else if (base.WizardControl.WizardPages[wizardControl.SelectedIndex] == configSelectionPage.wizardPageConfigurationSelection)
            {
                ControlUtils.SafeInvoke(configSelectionPage.rdbExampleConfig, () => { configSelectionPage.rdbExampleConfig.Checked = false; }, false);
                ControlUtils.SafeInvoke(configSelectionPage.rdbFactoryConfig, () => { configSelectionPage.rdbFactoryConfig.Checked = true; }, false);
            }

            if (wizardControl.SelectedIndex > 1 && importedWizardPages != null && wizardControl.SelectedIndex <= importedWizardPages.GetLength(0))
            {
            }
            else
            {
                // Pop relies on NextClick having pushed an index for every manual forward move.
                wizardControl.SelectedIndex = (int)BackIndex.Pop();
                e.Cancel = true;
            }

            parentWizard.ShowNextButton = Status.Yes;
            parentWizard.EnableNextButton = Status.Yes;
        }

        private void wizardControl_FinishClick(object sender, System.EventArgs e)
        {
            // On the offline path the user is reminded to set the IED name for communication, with
            // a separate text when the kernel product is COM600.
            if (!onlinePathSelected)
            {
                if(string.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    MessageBox.Show(Dyn_WizardUITexts.setIEDNameForCOM600Communication);
                }
                else
                {
                    MessageBox.Show(Dyn_WizardUITexts.setIEDNameForCommunication, Dyn_WizardUITexts.setIEDNameForCommunicationCaption);
                }
            }

            UnsetWizardControlHelp();
            UnregisterAllEvents();
        }

        /// <summary>
        /// Detaches the four wizard handlers before parentWizard is cleared, because the detaching
        /// needs that reference. It then clears and disposes the wizard control and, if it is a
        /// CommunicationConfigWizard, the communication wizard. Finally it unhooks the ANSI catalog
        /// manager, including its IedNameSet link to SetSCLTechnicalKey_Click.
        /// </summary>
        private void UnregisterAllEvents()
        {
            parentWizard.NextClick -= new System.ComponentModel.CancelEventHandler(wizardControl_NextClick);
            parentWizard.BackClick -= new System.ComponentModel.CancelEventHandler(wizardControl_BackClick);
            parentWizard.FinishClick -= new System.EventHandler(wizardControl_FinishClick);
            parentWizard.CancelClick -= new System.EventHandler(wizardControl_CancelClick);

            parentWizard = null;
            wizardControl.WizardPages.Clear();
            wizardControl.Dispose();
            wizardControl = null;


            if (communicationWizard != null && communicationWizard is DRAVEVIO.PCM.Communication.CommunicationConfigWizard)
            {
                var temp = communicationWizard as DRAVEVIO.PCM.Communication.CommunicationConfigWizard;
                temp.WizardControl.WizardPages.Clear();
                temp.WizardControl.Dispose();
                temp.Dispose();
                communicationWizard = null;
            }
            else
            {
                communicationWizard = null;
            }
            importedWizardPages = null;
            wizardPages = null;

            if (m_ANSIWizardManager != null)
            {
                m_ANSIWizardManager.CatalogNumberUpdatedEvent -= new ANSICatalogNumberWizardPageManager.CatalogNumberUpdated(m_ANSIWizardManager_CatalogNumberUpdatedEvent);
                m_ANSIWizardManager.IedNameSet -= new ANSICatalogNumberWizardPageManager.SetIedNameDelegate(SetSCLTechnicalKey_Click);
                m_ANSIWizardManager.ParentWizardControl = null;
                m_ANSIWizardManager.UnRegisterEventsFromANSIWizardpage();
                m_ANSIWizardManager = null;
            }
        }

        /// <summary>
        /// Cancelling after choosing the example configuration deletes the temporary object created
        /// for it, if one exists. It then releases the wizard like Finish does and raises
        /// ConfGenerationCancelOperation.
        /// </summary>
        private void wizardControl_CancelClick(object sender, EventArgs e)
        {
            if (configSelectionPage.rdbExampleConfig.Checked)
            {
                if (tempPcmiNSO != null)
                {
                    DeleteTempNso(ref tempPcmiNSO);
                }
            }
            UnsetWizardControlHelp();
            UnregisterAllEvents();
            ConfGenerationCancelOperation = true;
        }
        #endregion
    }
}
