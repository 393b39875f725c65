using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher
{
    /// <summary>
    /// This implements the ISCLDispatcher interface
    /// This interface has functions to read and write SCL for SAB600
    /// </summary>
    public class SCLDispatcherRIO : ISCLDispatcher
    {
        private const string CONFIG_REMOTEFILE = "RioConf.xml";
        private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher.Dyn_FIObjectTypeCommon", System.Reflection.Assembly.GetExecutingAssembly());
        private const string REMOTE_FILE_PATH = @"C:\IOParams_Backup.xml";
        private const string IOParam_FILE_NAME = "IOParams.xml";
        /// <summary>
        /// The property is used where TMax or TMIN are not configured in PCM600 at the time of reading
        /// </summary>
        private const string TMIN = "100";
        private const string TMAX = "60000";


        /// <summary>
        ///  transmission type is distinguish writing current page or whole confirmation
        /// </summary>
        private SCLTransmissionType transmissionType;
        /// <summary>
        /// Constructor
        /// </summary>
        public SCLDispatcherRIO()
        {
        }

        ~SCLDispatcherRIO()
        {
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Create temp folder in the PCM data location for creating temporary files
        /// <param name="nso">NNavigatorStructureObject</param>
        /// </summary>
        /// <returns>Created fodler path </returns>
        private String CreateTempDirectory(IPCMNavigatorStructureObject nso)
        {
            string newDirectory = Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackSclTemp");
            if (!Directory.Exists(newDirectory))
            {
                try
                {
                    Directory.CreateDirectory(newDirectory);
                }
                catch (Exception e)
                {
                    PCMToolMessage errMsg = new PCMToolMessage(resourceManager.GetString("cantCreateDirectory") + " FIConPackSclTemp" + e.Message, Category.FatalException);
                    return "";
                }
            }
            newDirectory = Path.Combine(newDirectory, nso.GuidValue.ToString());
            if (!Directory.Exists(newDirectory))
            {
                try
                {
                    Directory.CreateDirectory(newDirectory);
                }
                catch (Exception e)
                {
                    PCMToolMessage errMsg = new PCMToolMessage(resourceManager.GetString("cantCreateDirectory") + " FIConPackSclTemp\\" + nso.GuidValue.ToString() + ". " + e.Message, Category.FatalException);
                    return "";
                }
            }
            return newDirectory;
        }

        /// <summary>
        /// This event is used to update read/write progress to UI
        /// </summary>
        public event SCLTransmissionStatusEventHandler OnSCLTransmissionProgress;

        /// <summary>
        /// call the event to refresh the progress bar and state
        /// </summary>
        /// <param name="iPercent">the precent of progress</param>
        private void Progress(int iPercent, SCLTransmissionType TransmissionType)
        {
            if (OnSCLTransmissionProgress != null)
            {
                OnSCLTransmissionProgress(this, new SCLTransmissionStatusEventArgs(iPercent, TransmissionType));
            }
        }

        /// <summary>
        /// call Progress to set message
        /// </summary>
        /// <param name="e">UpdateEventEventArgs type value to complete update message</param>
        private void commHelper_OnUpdateEvent(UpdateEventEventArgs e)
        {
            // Failure is reported as 100% as well, so the bar always closes out at the end of a
            // transfer.
            if (e.Status == UpdateEventEventArgs.UpdateStatus.Completed ||
                e.Status == UpdateEventEventArgs.UpdateStatus.Failed)
                Progress(100, this.transmissionType);
            else
                Progress(e.Percentage, this.transmissionType);/// refresh percentage
            // Pumps the UI message loop so the progress bar repaints while the transfer runs on
            // this thread.
            Application.DoEvents();
        }

        /// <summary>
        /// Gets the Default Dataset details from PCM.
        /// Updates the GS CB's Tmin, Tmin with the Values fetched from PCM.
        /// </summary>
        /// <param name="sourcFilePath"> the configuration file path where the elements will be updated</param>
        /// <param name="nso"> Navigator structure object</param>
        void UpdateTminAndTmaxforDefaultDatasets(string sourceFilePath, IPCMNavigatorStructureObject nso)
        {
            try
            {
                string selectedIedTechnicalKey = string.Empty;
                XmlNode selectedIEDLogicalDevice = null;

                //1. Get the IED SCL technicalKey
                if (!nso.Dso.HasProperty("SCLTechnicalKey"))
                    return;

                selectedIedTechnicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

                if (string.IsNullOrEmpty(selectedIedTechnicalKey))
                    return;

                //Get the required Dataset and GoCB which are present in SCL file
                Dictionary<string, List<string>> defaultDataSetData = new Dictionary<string, List<string>>();
                Dictionary<string, List<string>> tobeChangedList = new Dictionary<string, List<string>>();

                //Get the Default DatasetInformation
                const string PORPERTPAGE = "RIO_CONF";
                List<string> MinMaxTimeDefaultValues = new List<string>();
                XmlDocument xDoc = new XmlDocument();
                xDoc.PreserveWhitespace = false;
                xDoc.Load(sourceFilePath);
                string basePath = string.Empty;

                // Devices with more than two PWRRDIR modules take the fixed TMIN/TMAX defaults for
                // every GSE of this IED; others take per-dataset limits from the RIO_CONF property
                // page.
                if (!IsMoreThan2SIM8FModulesExists(nso))
                {
                    // old arhitecture fetches tmin,tmax values from property page

                    if (!nso.Dso.HasProperty("DefaultDataSets", PORPERTPAGE))
                        return;

                    defaultDataSetData = (Dictionary<string, List<string>>)nso.Dso.GetPropertyValue("DefaultDataSets", PORPERTPAGE);

                    if (defaultDataSetData == null || !(defaultDataSetData.Count > 0))
                        return;

                    foreach (KeyValuePair<string, List<string>> keyPair in defaultDataSetData)
                    {
                        // The XPath is built by concatenation, so a technical key or dataset name
                        // containing a single quote breaks the expression.
                        basePath = @"/SCL/IED[@name = '" + selectedIedTechnicalKey + "']/AccessPoint/Server/LDevice/LN0/GSEControl[@datSet='" + keyPair.Key + "']";

                        XmlNodeList tempLNode = XMLHandler.GetXPathNodes(xDoc, basePath);

                        // Add GOCB to the to be Changed List if it is
                        if (tempLNode == null || !(tempLNode.Count > 0))
                            continue;

                        if (tempLNode[0] == null || tempLNode[0].Attributes["name"] == null)
                        {
                            continue;
                        }

                        // Dictionary.Add throws on a duplicate control-block name; the outer catch
                        // then reports the failure and nothing is saved.
                        tobeChangedList.Add(tempLNode[0].Attributes["name"].Value.ToString(), keyPair.Value);
                    }
                }
                else
                {
                    // new arhitecture scl files contain MinTime and MaxTime attribute in SCL file, so the
                    // property page is not used here

                    string dataSet = string.Empty;
                    string gsName = string.Empty;

                    basePath = @"/SCL/Communication/SubNetwork[@type = '8-MMS']/ConnectedAP";

                    foreach (XmlNode connectedAPNode in XMLHandler.GetXPathNodes(xDoc, basePath))
                    {
                        if (connectedAPNode.FirstChild == null || connectedAPNode.FirstChild.ChildNodes == null)
                            continue;

                        // A ConnectedAP without an iedName attribute throws here, ending the
                        // update through the outer catch.
                        if (string.Compare(connectedAPNode.Attributes["iedName"].Value, selectedIedTechnicalKey, StringComparison.InvariantCultureIgnoreCase) != 0)
                            continue;

                        foreach (XmlNode gseNode in connectedAPNode.ChildNodes)
                        {
                            if (string.Compare(gseNode.LocalName, "GSE", StringComparison.InvariantCultureIgnoreCase) != 0)
                                continue;

                            //Get gseNode name
                            if (gseNode.Attributes["cbName"] != null)
                                tobeChangedList.Add(gseNode.Attributes["cbName"].Value, new List<string>() { TMIN, TMAX });

                        }




                    }

                }



                if (tobeChangedList == null || !(tobeChangedList.Count > 0))
                    return;

                //Get the Device
                basePath = @"/SCL/Communication/SubNetwork[@type = '8-MMS']/ConnectedAP";

                foreach (XmlNode connectedAPNode in XMLHandler.GetXPathNodes(xDoc, basePath))
                {
                    if (connectedAPNode.FirstChild == null || connectedAPNode.FirstChild.ChildNodes == null)
                        continue;

                    if (string.Compare(connectedAPNode.Attributes["iedName"].Value, selectedIedTechnicalKey, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        continue;
                    }

                    // If several ConnectedAP elements match, the last one wins.
                    selectedIEDLogicalDevice = connectedAPNode;
                }

                if (selectedIEDLogicalDevice == null)
                    return;

                string minTime = string.Empty;
                string maxTime = string.Empty;

                //Picks the GOCB which are having wrong MinTime and Max Time Values
                Dictionary<string, List<string>> tobeChangedGSELlist = new Dictionary<string, List<string>>();

                foreach (XmlNode gseNode in selectedIEDLogicalDevice.ChildNodes)
                {

                    if (string.Compare(gseNode.LocalName, "GSE", StringComparison.InvariantCultureIgnoreCase) != 0)
                        continue;

                    // An empty key means this GSE either is not in the candidate list or already
                    // has both times in range.
                    KeyValuePair<string, List<string>> tempKeyPair = GetChangeRequiredGSENode(tobeChangedList, gseNode);

                    if (string.IsNullOrEmpty(tempKeyPair.Key) || tempKeyPair.Value == null || !(tempKeyPair.Value.Count > 0))
                        continue;

                    tobeChangedGSELlist.Add(tempKeyPair.Key, tempKeyPair.Value);
                }

                if (tobeChangedGSELlist == null || !(tobeChangedGSELlist.Count > 0))
                    return;


                //Update the IED configuration with new MinTime and Max time info
                bool isAnyUpdated = false;
                string gcbName = string.Empty;
                string tempMessage = string.Empty;
                string displayMsg = string.Empty;

                //First Popup the message to User asking the Valuses
                foreach (XmlNode gseNode in selectedIEDLogicalDevice.ChildNodes)
                {
                    if (string.Compare(gseNode.LocalName, "GSE", StringComparison.InvariantCultureIgnoreCase) != 0)
                        continue;

                    // Accessing cbName without a null check throws for a GSE lacking it; such a
                    // GSE was already skipped when building the list, but reaches this line.
                    gcbName = gseNode.Attributes["cbName"].Value;
                    if (!tobeChangedGSELlist.ContainsKey(gcbName))
                        continue;

                    minTime = tobeChangedGSELlist[gcbName][0];
                    maxTime = tobeChangedGSELlist[gcbName][1];

                    //Collects the MinTime and Max Time values for the message
                    displayMsg += this.ReplaceTminAndTmaxForGCB(minTime, maxTime, gseNode, true);
                }

                // Declining leaves the file as CreateTargetFile produced it; no limits are
                // changed.
                if (!ConfirmToReplaceMinTimeAndMaxTime(tobeChangedGSELlist, displayMsg))
                    return;


                //Update the values for GCBs
                foreach (XmlNode gseNode in selectedIEDLogicalDevice.ChildNodes)
                {
                    if (string.Compare(gseNode.LocalName, "GSE", StringComparison.InvariantCultureIgnoreCase) != 0)
                        continue;

                    gcbName = gseNode.Attributes["cbName"].Value;
                    if (!tobeChangedGSELlist.ContainsKey(gcbName))
                        continue;

                    minTime = tobeChangedGSELlist[gcbName][0];
                    maxTime = tobeChangedGSELlist[gcbName][1];

                    //Writes the MinTime and Max Time to the File
                    ReplaceTminAndTmaxForGCB(minTime, maxTime, gseNode, false);
                    isAnyUpdated = true;
                }

                // The file is saved only when at least one GSE was processed in the write pass.
                if (isAnyUpdated)
                    xDoc.Save(sourceFilePath);

                // This information message is raised whenever the write pass completes, whether or
                // not the values actually changed.
                PCMToolMessage errMsg = new PCMToolMessage(SCLDispatcherRIO.resourceManager.GetString("gcbUpdateInfo"), Category.Information);
            }
            catch (Exception ex)
            {
                PCMToolMessage errMsg = new PCMToolMessage("UpdateTminAndTmaxforDefaultDatasets Failed." + ex.Message, Category.FatalException);
            }
        }

        /// <summary>
        /// This Prompts a consent form to the user
        /// </summary>
        /// <param name="tobeChangedList"></param>
        /// <param name="dispMsg"></param>
        /// <returns></returns>
        private bool ConfirmToReplaceMinTimeAndMaxTime(Dictionary<string, List<string>> tobeChangedList, string dispMsg)
        {
            //GSE_CB1_LLN0$GO$gcb1 : MinTime >= 70 & MaxTime >=60
            bool retValue = false;

            if (tobeChangedList == null || !(tobeChangedList.Count > 0))
                return retValue;

            string displayMsg = string.Empty;

            displayMsg = string.Format("{0} \r\n", SCLDispatcherRIO.resourceManager.GetString("GoosePerformance"));

            // Each list entry is expected to hold at least two items, minimum at index 0 and
            // maximum at index 1; a shorter list throws here.
            foreach (KeyValuePair<string, List<string>> temp in tobeChangedList)            
            {
                displayMsg += temp.Key + " : MinTime >= " + temp.Value[0] + " & MaxTime >= " + temp.Value[1] + " \r\n";
            }

            displayMsg = displayMsg + string.Format("\n{0} \n\n", SCLDispatcherRIO.resourceManager.GetString("ValuesWritableToIed")) + dispMsg;


            displayMsg += string.Format("\n{0} ", SCLDispatcherRIO.resourceManager.GetString("IsAcceptableValues"));

            if (!string.IsNullOrEmpty(displayMsg))
            {
                //Displaying a message box
                NativeWindow currentWindow = null;
                DialogResult result;

                try
                {
                    System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                    // MainWindowHandle is zero when the process has no main window; the dialog
                    // then falls back to the ownerless overload below.
                    currentWindow = NativeWindow.FromHandle(currentProcess.MainWindowHandle);
                }
                catch (Exception ex)
                {
                    PCMToolMessage errMsg = new PCMToolMessage("Error while getting WIndow Handle." + ex.Message, Category.FatalException);
                    currentWindow = null;
                }

                // Display the confirmation dialog
                if (currentWindow != null)
                    result = MessageBox.Show(currentWindow, displayMsg, "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                else
                    result = MessageBox.Show(displayMsg, "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question);


                retValue = result == DialogResult.Yes;
                currentWindow = null;
            }

            return retValue;
        }

        /// <summary>
        /// Returns the GSE node's name and its required values when its MinTime or MaxTime has to be changed
        /// </summary>
        /// <param name="gcbSetCollection"></param>
        /// <param name="GSENode"></param>
        private KeyValuePair<string, List<string>> GetChangeRequiredGSENode(Dictionary<string, List<string>> gcbSetCollection, XmlNode GSENode)
        {
            string maxTime = string.Empty;
            string minTime = string.Empty;
            string minValue = string.Empty;
            string MaxValue = string.Empty;

            KeyValuePair<string, List<string>> retValue = new KeyValuePair<string, List<string>>();

            if (GSENode.Attributes != null && GSENode.Attributes.Count > 0)
            {
                if (GSENode.Attributes["cbName"] != null)
                {
                    string designationName = GSENode.Attributes["cbName"].Value;



                    if (gcbSetCollection.ContainsKey(designationName))
                    {
                        try
                        {
                            minTime = gcbSetCollection[designationName][0];
                            maxTime = gcbSetCollection[designationName][1];

                            foreach (XmlNode tempNode in GSENode.ChildNodes)
                            {
                                if (string.Compare(tempNode.LocalName, "MinTime", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    minValue = tempNode.InnerXml;
                                if (string.Compare(tempNode.LocalName, "MaxTime", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    MaxValue = tempNode.InnerXml;

                            }

                            // The GSE is returned as needing change if either its MinTime or its
                            // MaxTime fails its own range check.
                            if (!AreValuesUnderExpectedRange(minTime, maxTime, minValue, true) || !AreValuesUnderExpectedRange(minTime, maxTime, MaxValue, false))
                            {
                                retValue = new KeyValuePair<string, List<string>>(designationName, gcbSetCollection[designationName]);
                            }
                        }
                        catch (Exception e)
                        {
                            PCMToolMessage errMsg = new PCMToolMessage("Getting MinTime and MaxTime failed. " + e.Message, Category.FatalException);
                        }
                    }

                }
            }

            return retValue;
        }

        /// <summary>
        /// returns boolean to know whether the 2 values are under required range and in required order
        /// </summary>
        /// <param name="minTime"></param>
        /// <param name="maxTime"></param>
        /// <param name="pcmTime"></param>
        /// <param name="isMinTime"></param>
        /// <returns></returns>
        private bool AreValuesUnderExpectedRange(string minTime, string maxTime, string pcmTime, bool isMinTime)
        {
            try
            {
                // Any empty input counts as in range, so a GSE without a MinTime or MaxTime child
                // is never flagged for change.
                if (string.IsNullOrEmpty(minTime) || string.IsNullOrEmpty(maxTime) || string.IsNullOrEmpty(pcmTime))
                {
                    return true;
                }


                if (isMinTime)
                {
                    // A MinTime value passes only when it is at least the required minimum and
                    // strictly below the required maximum; with required 100/60000, a MinTime of
                    // 100 passes, 99 fails and 60000 fails.
                    return int.Parse(pcmTime) >= int.Parse(minTime) && int.Parse(pcmTime) < int.Parse(maxTime);
                }
                else
                {
                    // A MaxTime value passes only when it is strictly above the required minimum
                    // and at least the required maximum; with required 100/60000, 60000 passes and
                    // 59999 fails.
                    return int.Parse(pcmTime) > int.Parse(minTime) && int.Parse(pcmTime) >= int.Parse(maxTime);
                }

            }
            catch (Exception E)
            {
                PCMToolMessage errMsg = new PCMToolMessage("Checking for Tmin and Tmax has failed. " + E.Message, Category.FatalException);
                // A value that cannot be parsed as an integer (or overflows int) is treated as in
                // range, so such a GSE is left unchanged rather than overwritten.
                return true;
            }
        }

        /// <summary>
        /// Replaces the TMax and TMIn Value to the Xml
        /// </summary>
        /// <param name="minTime"></param>
        /// <param name="maxTime"></param>
        /// <param name="GSENode"></param>
        /// <returns></returns>
        private string ReplaceTminAndTmaxForGCB(string minTime, string maxTime, XmlNode GSENode, bool isForMessage)
        {
            string message = string.Empty;
            bool isUpdateRequired = false;

            foreach (XmlNode tempNode in GSENode.ChildNodes)
            {
                if (string.Compare(tempNode.LocalName, "MinTime", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // Here "true" means the current value already passes, so the node is
                    // overwritten only when the check fails and only on the non-message pass.
                    isUpdateRequired = AreValuesUnderExpectedRange(minTime, maxTime, tempNode.InnerXml, true);

                    //Write the selected values
                    if (!isUpdateRequired && !isForMessage)
                        tempNode.InnerXml = minTime;

                    // The cbName and MinTime text are appended only when a MinTime child exists,
                    // so a GSE without it yields a line starting with " & MaxTime = ".
                    message += GSENode.Attributes["cbName"].Value + " : MinTime = ";
                    // The message shows the value that will be in the file after writing: the
                    // current one when it passes, otherwise the required one.
                    message += isUpdateRequired ? tempNode.InnerXml : minTime;
                }

                if (string.Compare(tempNode.LocalName, "MaxTime", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    isUpdateRequired = AreValuesUnderExpectedRange(minTime, maxTime, tempNode.InnerXml, false);

                    //Write the selected values
                    if (!isUpdateRequired && !isForMessage)
                        tempNode.InnerXml = maxTime;

                    message += " & MaxTime = ";
                    message += isUpdateRequired ? tempNode.InnerXml : maxTime;
                    message += "\r\n";
                }
            }

            return message;
        }

        /// <summary>
        /// Writes SCL information to the IED
        /// </summary>
        /// <param name="nso">Selected NNavigatorStructureObject</param>
        /// <param name="sclFile">Configuration file info</param>
        public void WriteIEDSCL(IPCMNavigatorStructureObject nso, FileInfo sclFile)
        {
            bool isOperationSuccess = true;

            CommunicationHelper ch = new CommunicationHelper(nso);
            ConPackUtilitiesRIO conpackutils = new ConPackUtilitiesRIO();
            StructuredDSValidator stuctDSVal = new StructuredDSValidator();
            string aTempSCLFilePath = "";

            //Values required while creating the signal At start
            bool? _isDeviceOnline = false;
            string desiredIP = string.Empty;
            //to write the sclfile in the device
            string userName = ConPackUtilitiesRIO.FTP_USER_NAME;
            string password = ConPackUtilitiesRIO.FTP_PASSWORD;

            try
            {
                // With input "conf.xml" in dir D this yields "D\conf_.xml": the extension's dot
                // follows the underscore.
                aTempSCLFilePath = Path.Combine(sclFile.DirectoryName, Path.GetFileNameWithoutExtension(sclFile.FullName)) + "_" + sclFile.Extension;

                // When the derived path equals the device file path, a GUID-named copy is used
                // instead so the device file is not deleted and overwritten below.
                if (string.Compare(aTempSCLFilePath, ConPackUtilitiesRIO.GetADFilePath(nso), StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    aTempSCLFilePath = Path.Combine(Path.GetDirectoryName(aTempSCLFilePath), nso.GuidValue.ToString() + ".xml");
                    File.Copy(ConPackUtilitiesRIO.GetADFilePath(nso), aTempSCLFilePath);
                    ConPackUtilitiesRIO.SetDeviceFilePath(nso, aTempSCLFilePath);
                }

                // The existing target is removed first; CopyTo with overwrite already permits
                // replacement, so this only matters if overwrite fails on a locked or read-only
                // file.
                if (File.Exists(aTempSCLFilePath))
                    File.Delete(aTempSCLFilePath);

                sclFile.CopyTo(aTempSCLFilePath, true);

            }
            catch (Exception e)
            {
                PCMToolMessage errMsg = new PCMToolMessage(string.Format(@"WriteIEDSCL : {0}", e.Message), Category.FatalException);
            }

            _isDeviceOnline = ch.IsDeviceOnline(nso);

            // An offline device does not stop writing: the connection helper is dropped and local
            // file preparation continues.
            if (_isDeviceOnline != true)
            {
                PCMToolMessage notConnErrMsg = new PCMToolMessage(resourceManager.GetString("notConnected"), Category.FatalException);
                ch = null;
            }

            // Always has to create and write the signals file. Even if the device is offline
            if (!string.IsNullOrEmpty(aTempSCLFilePath))
            {
                // The signals file is created even when the device is offline, as long as a target
                // path was derived.
                stuctDSVal.CreateSignalsFile(nso, aTempSCLFilePath, nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString());
            }


            //Create the SNTP setting in the SCL at first always.
            //Because as a default for the user we are keeping the 10.58.*.165 as the PCM's specific IP. This will get written in the SCL file

            //Values those has to be taken from the Nso when IED is online. or taken from SCD if the IED is not online
            string eTimeSource = "10.58.125.165";
            string inIEDIP = "192.168.2.165";
            string gateway = "";
            string EtherentIPIED = "192.168.2.10";
            string subNet = "";
            string defaultUserName = ConPackUtilitiesRIO.FTP_USER_NAME;
            string defaultPassword = ConPackUtilitiesRIO.FTP_PASSWORD;

            if (_isDeviceOnline == true && !ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(nso))
            {
                try
                {
                    XmlDocument IOParamsXml = new XmlDocument();
                    isOperationSuccess = ch.OpenFTPConnection(nso, ref userName, ref password, ConPackUtilitiesRIO.ConnPackDispatcher.CONPACK_IEC61850_Confguration, false);

                    if (isOperationSuccess)
                    {
                        //ReadDefaultIOParamsFileFromIED
                        desiredIP = Path.Combine(ConPackUtilitiesRIO.GetADFileDirectory(nso), IOParam_FILE_NAME);
                        if (File.Exists(desiredIP))
                            File.Delete(desiredIP);

                        // The device's IO parameter file is fetched to a local copy so its network
                        // and SNTP settings override the defaults above.
                        isOperationSuccess = ch.ReadFileFromIED(nso, REMOTE_FILE_PATH, desiredIP, userName, password, false);

                        // ch is not null here because the online check passed, so the connection
                        // is always closed after a read attempt.
                        if (ch != null)
                        {
                            ch.FTPClose();
                        }
                    }

                    if (isOperationSuccess)
                    {
                        IOParamsXml.Load(desiredIP);
                        IOParamsXml.PreserveWhitespace = false;

                        foreach (XmlNode GeneralPosNode in XMLHandler.GetXPathNodes(IOParamsXml, @"/IED/Position[@id = '0' and @type = 'General']"))
                        {
                            foreach (XmlNode refNode in GeneralPosNode.ChildNodes)
                            {
                                // A child without a name attribute throws here; the catch below
                                // then leaves the remaining defaults in place.
                                if (string.Compare(refNode.Attributes["name"].Value, "eIp", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    EtherentIPIED = refNode.InnerText;
                                }

                                if (string.Compare(refNode.Attributes["name"].Value, "eIpSubNet", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    subNet = refNode.InnerText;
                                }

                                if (string.Compare(refNode.Attributes["name"].Value, "eIpGateWay", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    gateway = refNode.InnerText;
                                }

                                if (string.Compare(refNode.Attributes["name"].Value, "eIpSNTPpri", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    eTimeSource = refNode.InnerText;
                                }

                                if (string.Compare(refNode.Attributes["name"].Value, "eIpSNTPsec", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // The secondary SNTP address read from the device is held in
                                    // inIEDIP and later passed to CreateTargetFile in that
                                    // position.
                                    inIEDIP = refNode.InnerText;
                                }
                            }

                        }
                    }

                }
                catch (Exception ee)
                {
                    PCMToolMessage errMsg = new PCMToolMessage("Could not read SNTP parameter values. " + ee.Message, Category.FatalException, "", nso.Caption, this);
                }
                finally
                {
                }
            }


            //write IED configuration after reading the SCLFile.
            // Write the configuration  file to the IED.
            transmissionType = SCLTransmissionType.Write;
            Progress(0, this.transmissionType);///page 00%

            // to check IED compactibilty for Structured Data sets

            Version iedVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));

            //Applies the Software Version
            if (iedVersion > new Version(1, 2))
            {
                try
                {
                    StructuredDSValidator strDSValidator = new StructuredDSValidator();
                    isOperationSuccess = strDSValidator.IsDataSetHavingStructuredData(nso, sclFile.FullName);
                }
                catch (Exception ex)
                {
                    PCMToolMessage errMsg = new PCMToolMessage(SCLDispatcherRIO.resourceManager.GetString("chkForStructuredDS") + ex.Message, Category.FatalException);
                    isOperationSuccess = false;
                    throw new Exception(resourceManager.GetString("sclWriteFailed"));
                }

                // A true result means structured datasets were found, which devices above 1.2
                // reject, so the write is aborted.
                if (isOperationSuccess)
                {
                    PCMToolMessage errMsg = new PCMToolMessage(resourceManager.GetString("err_StructuredDS"), Category.Exception);
                    throw new Exception(resourceManager.GetString("sclWriteFailed"));
                }
            }

            try
            {
                //Concrete SI & pointlist IED Supports upto V1.1 IED's supports value with quality in one file. Also, IED 16.1 supports value with quality.
                //Later version doesn't.
                if (iedVersion >= new Version(1, 2))
                    conpackutils.AddQualityBitPosToInternalAddress(nso, sclFile.FullName); //Adds Quality BitPositions which are missing in the SCl files

                //Validates the files for 16 level FB and creates a target file
                conpackutils.CreateTargetFile(sclFile.FullName, aTempSCLFilePath, nso, eTimeSource, inIEDIP, gateway, EtherentIPIED, subNet);

                //Update TMin and TMax values for the Default Data sets which is configured in the IED
                if (iedVersion >= new Version(1, 5))
                    UpdateTminAndTmaxforDefaultDatasets(aTempSCLFilePath, nso);

                try
                {
                    // ch is null when the device was offline, so this throws and is reported by
                    // the inner catch without failing the write.
                    string strDeviceIP = ch.GetIPAddress(nso);
                    conpackutils.UpdateIEDLNTypes(nso, aTempSCLFilePath, strDeviceIP);

                }
                catch (Exception Ei)
                {
                    PCMToolMessage errMsg = new PCMToolMessage("Failed to UpdateIEDLNTypes : " + Ei.Message, Category.FatalException);

                }

            }
            catch (Exception e)
            {
                PCMToolMessage errMsg = new PCMToolMessage(resourceManager.GetString("sclWriteFailed") + string.Format(". Exception Message : {0}", e.Message), Category.FatalException);
                throw new Exception(resourceManager.GetString("sclWriteFailed"));
            }
            finally
            {
                // Update the configFilePath
                ConPackUtilitiesRIO.SetSCLFilePath(nso, aTempSCLFilePath);

                ch = null;

                Progress(100, this.transmissionType);
            }
        }

        /// <summary>
        /// Reads Configuration File from the IED
        /// </summary>
        /// <param name="nso">Selected NNavigatorStructureObject</param>
        /// <returns>Configuration files where the configuration file has to be stored with converted extension</returns>
        public FileInfo ReadIEDSCL(IPCMNavigatorStructureObject nso)
        {
            bool? isDeviceOnline = false;
            bool segmentSuccess = false;

            System.IO.FileInfo aFileInfoTemp = null;
            
            long totalTime = System.DateTime.Now.Ticks; // to log the consumed time for reading from the device
            long startTime = System.DateTime.Now.Ticks;
            try
            {
                // CreateTempDirectory returns an empty string on failure, so the file would then
                // be a GUID name relative to the working directory.
                aFileInfoTemp = new System.IO.FileInfo(Path.Combine(this.CreateTempDirectory(nso), Guid.NewGuid().ToString()));
            }
            catch (Exception e)
            {
                PCMToolMessage errMsg = new PCMToolMessage(string.Format(@"ReadIEDSCL : {0}", e.Message), Category.FatalException);
                return null;
            }

            new PCMToolMessage(@"TIME CONSUMPTION: SCLDispatcherRIO is starting read functionslity.", Category.FatalException);



            string userName = ConPackUtilitiesRIO.FTP_USER_NAME;
            string password = ConPackUtilitiesRIO.FTP_PASSWORD;

            // Create CommunicationHelper with Nso =>ch
            CommunicationHelper ch = new CommunicationHelper(nso);

            // Ping the device wheather the device is connected or not
            isDeviceOnline = ch.IsDeviceOnline(nso);

            try
            {
                // Reading requires a connected device; the local-copy branch below is unreachable
                // because of this throw.
                if (isDeviceOnline != true)
                {
                    PCMToolMessage notConnErrMsg = new PCMToolMessage(resourceManager.GetString("notConnected"), Category.FatalException);
                    ch = null;
                    throw new Exception(resourceManager.GetString("notConnected"));
                }

                transmissionType = SCLTransmissionType.Read;
                Progress(0, this.transmissionType);///page 00%

                if (isDeviceOnline == true)
                    ch.OnUpdateEvent += new CommunicationHelper.UpdateEventHandler(commHelper_OnUpdateEvent);

                if (isDeviceOnline == true)
                {
                    segmentSuccess = ch.OpenFTPConnection(nso, ref userName, ref password, ConPackUtilitiesRIO.ConnPackDispatcher.CONPACK_IEC61850_Confguration, false);

                    if (segmentSuccess)
                    {
                        // Only this result decides success; a failed FTP open also leaves
                        // segmentSuccess false.
                        segmentSuccess = ch.ReadFileFromIED(nso, aFileInfoTemp.FullName, userName, password, false);
                        if (ch != null)
                        {
                            ch.FTPClose();
                        }
                    }
                }
                else
                {
                    try
                    {
                        System.IO.File.Copy(ConPackUtilitiesRIO.GetConfigurationFilePath(nso), aFileInfoTemp.FullName, true);
                    }
                    catch (Exception e)
                    {
                        PCMToolMessage errMsg = new PCMToolMessage(string.Format(@"ReadIEDSCL : {0}", e.Message), Category.FatalException);
                    }
                }




                totalTime = System.DateTime.Now.Ticks - startTime;
                // Ticks are 100-nanosecond units, so dividing by 10,000 gives milliseconds;
                // 25,000,000 ticks is 2,500 ms.
                totalTime = totalTime / 10000; // time consumption in ms we need this check to see where the tool busy for how much ammount of time
                startTime = System.DateTime.Now.Ticks;

                new PCMToolMessage(@"TIME CONSUMPTION: Reading file from device is ready. Took " + totalTime + "ms.", Category.FatalException);

                //Wheather it is read from the device or else taken from the local disk we have to validate and complete the SCL file
                ConPackUtilitiesRIO conpackutils;
                conpackutils = new ConPackUtilitiesRIO();

                if (segmentSuccess)
                {

                    string IPString = "";
#pragma warning disable 168
                    IPString = ch.GetIPAddress(nso);

                    //Verifies the mandatory parameters in the SCL file and validates the same
                    conpackutils.ComplementFileFromIed(nso, aFileInfoTemp.FullName, IPString);
                }
                else
                {
                    throw new Exception(resourceManager.GetString("sclReadFailed"));
                }
            }
            catch (Exception e)
            {
                PCMToolMessage errMsg = new PCMToolMessage(resourceManager.GetString("sclReadFailed") + e.Message, Category.FatalException);
                
            }
            finally
            {
                // Update the configFilePath
                DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.SetSCLFilePath(nso, aFileInfoTemp.FullName);
                ch = null;
            }
            totalTime = System.DateTime.Now.Ticks - startTime;
            totalTime = totalTime / 10000; // time consumption in ms we need this check to see where the tool busy for how much ammount of time
            new PCMToolMessage(@"TIME CONSUMPTION: Complementing SCL file is ready. Took " + totalTime + "ms.", Category.FatalException);

            // Null signals a failed read to the caller; errors are reported through tool messages,
            // not exceptions.
            if (segmentSuccess)
                return aFileInfoTemp;
            else
                return null;
        }

        public IEDSCLFileType GetFileType()
        {
            return IEDSCLFileType.XML;
        }

        /// <summary>
        /// Checks wheater the Given Device has more than 2 PWRRDIR modules.
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        private bool IsMoreThan2SIM8FModulesExists(IPCMNavigatorStructureObject nso)
        {
            //<Type, count>
            Dictionary<string, int> modulesInformation = null;
            // The result stays false when the property is absent, which selects the property-page
            // path.
            bool retValue = false; //The tool should not modify anything

            modulesInformation = new Dictionary<string, int>();

            //Get the Modules Information
            if (nso.Dso.HasProperty("ModulesInformation"))
                modulesInformation = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesInformation");

            //Get the PWRRDIR modules information
            int countPWRINDIRSIM8Fn = modulesInformation.Count(mod => mod.Key.Contains("PWRRDIR"));


            if (countPWRINDIRSIM8Fn > 2)
                retValue = true;

            return retValue;
        }
    }
}
