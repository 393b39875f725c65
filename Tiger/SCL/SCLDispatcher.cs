/*
 * Reads and writes a device's SCL configuration through a communication helper and reports
 * transfer progress through an event. The write path copies the incoming SCL file to a working
 * target, reads network and time-sync parameters from an online device, and hands them to
 * ConPackUtilities to finish the target file. The read path fetches the file from the device, or
 * copies the stored configuration file when offline, then complements, prunes or strips foreign
 * bays, and adds client references. Both paths set the shared transmission type before raising
 * progress, so the update handler reports the right direction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Resources;
using System.Windows.Forms;
using System.Xml;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;


namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL
{
    /// <summary>
    /// Implements ISCLDispatcher; each public operation records the resulting SCL file path on the
    /// device object in its finally block, whether or not the transfer succeeded.
    /// </summary>
    public class SCLDispatcher : ISCLDispatcher
    {
        #region private fields
        /// <summary>
        /// Localized message texts are looked up here by key, such as "notConnected" or
        /// "sclReadFailed".
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL.Dyn_FIObjectTypeCommon", System.Reflection.Assembly.GetExecutingAssembly());
        /// <summary>
        /// Shared by both transfers and the update handler; each transfer sets it before its first
        /// progress call so events carry Read or Write.
        /// </summary>
        private SCLTransmissionType transmissionType;
        #endregion

        #region privatemethods

        /// <summary>
        /// Builds a per-device folder of the form PCMDataLocation\FIConPackSclTemp\&lt;device
        /// guid&gt;, creating each level if needed, and returns an empty string if either level
        /// cannot be created.
        /// </summary>
        private string CreateTempDirectory(IPCMNavigatorStructureObject nso)
        {
            string tempDirectory = Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackSclTemp");
            if (!Directory.Exists(tempDirectory))
            {
                try
                {
                    Directory.CreateDirectory(tempDirectory);
                }
                catch (Exception ex)
                {
                    // The message object is created only for the effect of its constructor; the
                    // variable is not used afterwards.
                    PCMToolMessage myMsg = new PCMToolMessage(ResourceManager.GetString("cantCreateDirectory") + " " + "FIConPackSclTemp" + ex.Message);
                    return "";
                }
            }
            tempDirectory = Path.Combine(tempDirectory, nso.GuidValue.ToString());
            if (!Directory.Exists(tempDirectory))
            {
                try
                {
                    Directory.CreateDirectory(tempDirectory);
                }
                catch (Exception ex)
                {
                    PCMToolMessage myMsg = new PCMToolMessage(ResourceManager.GetString("cantCreateDirectory") + " " + "FIConPackSclTemp\\" + nso.GuidValue.ToString() + ". " + ex.Message);
                    return "";
                }
            }

            return tempDirectory;

        }

        /// <summary>
        /// Raises the progress event only when a handler is attached; the percentage is passed
        /// through unchanged.
        /// </summary>
        private void Progress(int iPercent, SCLTransmissionType transType)
        {
            if (OnSCLTransmissionProgress != null)
            {
                OnSCLTransmissionProgress(this, new SCLTransmissionStatusEventArgs(iPercent,transType));
            }
        }

        /// <summary>
        /// UploadCompleted and UploadMaintained both force 100 percent, so a finished transfer
        /// always shows complete even if its last reported percentage was lower.
        /// </summary>
        private void commHelper_OnUpdateEvent(object sender, UpdateEventEventArgs e)
        {
            if (e.Status == UpdateEventEventArgs.UpdateStatus.UploadCompleted || e.Status == UpdateEventEventArgs.UpdateStatus.UploadMaintained)
                Progress(100, transmissionType);
            else
            Progress(e.Percentage,transmissionType);
            // Lets the Windows Forms message loop process pending messages, such as repaints of a
            // progress display, while the transfer is still running.
            Application.DoEvents();

        }
        #endregion

        #region ISCLDispatcher Members

        /// <summary>
        /// This method complements the received SCL configuration with Device Information
        /// and writes the same to the device
        /// </summary>
        /// <param name="nso">Device's NSO</param>
        /// <param name="sclFile">SCL config file received from PAC</param>
        public void WriteIEDSCL(IPCMNavigatorStructureObject nso, FileInfo sclFile)
        {
            
            CommunicationHelper commHelper = new CommunicationHelper(nso);
            ConPackUtilities.ConPackUtilities conpackutilities = new ConPackUtilities.ConPackUtilities();
            string targetPath = "";

            //Check the source file name and target file name, if both are same copies the source file, and will work on the copied file
            try
            {
                // The target sits next to the source with an underscore before the extension; for
                // example C:\cfg\dev.scd gives C:\cfg\dev_.scd, since Extension includes the dot.
                targetPath = Path.Combine(sclFile.DirectoryName,Path.GetFileNameWithoutExtension(sclFile.FullName))+"_"+sclFile.Extension;
                // Case-insensitive match against the device's AD file; if they match, the target
                // moves to <device guid>.xml in the same folder and the device file path points
                // there, so the AD file itself is not deleted and overwritten below.
                if (0 == String.Compare(targetPath, ConPackUtilities.ConPackUtilities.GetADFilePath(nso), StringComparison.InvariantCultureIgnoreCase))
                {
                    targetPath = Path.Combine(Path.GetDirectoryName(targetPath), nso.GuidValue.ToString() + @".xml");
                    File.Copy(ConPackUtilities.ConPackUtilities.GetADFilePath(nso), targetPath);
                    ConPackUtilities.ConPackUtilities.SetDeviceFilePath(nso, targetPath);
                }

                // An existing target is deleted first, then the source is copied over it.
                if (File.Exists(targetPath))
                    File.Delete(targetPath);
                sclFile.CopyTo(targetPath, true);
            }
            catch
            {
                // Any failure in the path handling is only reported; the write continues with
                // whatever target path was set.
                PCMToolMessage myMsg1 = new PCMToolMessage("Error when getting the target file path during writing of SCL information to IED");
            }


            // A null result is treated the same as false: the device counts as offline.
            bool? isOnline = commHelper.IsDeviceOnline(nso, CommunicationHelper.CommunicationProtocol.OPC);

            if (!(isOnline == true))
            {
                PCMToolMessage myMsg = new PCMToolMessage(ResourceManager.GetString("notConnected"));
                // Clearing the helper makes the parameter-reading block below skip, so the default
                // network values stay in use.
                commHelper = null;
            }
            // Defaults used when the device is offline or when reading its parameters fails.
            string ipIed = "10.58.125.165";
            string ipGateway = "192.168.2.165";
            string ipSubnet = "";
            string ipMasterIp = "192.168.2.10";
            string testVlanId = "";

            if (isOnline == true && commHelper != null)
            {
                List<PCMParameterDescription> readValues = new List<PCMParameterDescription>();
                List<string> sntpParameters = new List<string>();

                // When the user's preferred edition differs from the object's, the object edition
                // is switched temporarily, with AD paths cleared and the type template cache
                // unloaded, so parameter names resolve for the preferred edition; the finally
                // block switches it back.
                SclEdition.Scl61850Editions oldcclEdition = nso.GetSclEdition(SclEdition.Of.CT);//object setting
                SclEdition.Scl61850Editions preferredSclEdition = nso.GetSclEdition(SclEdition.Of.IED);//user setting

                if (preferredSclEdition != oldcclEdition)
                {
                    ConPackUtilities.ConPackUtilities.SetADFilePath(nso, "");
                    ConPackUtilities.ConPackUtilities.SetADModulesFilePath(nso, "");
                    ConPackUtilities.ConPackUtilities.DataTypeTemplates.UnloadCache(nso);//for UE9HCI310179
                    nso.SetSclEdition(preferredSclEdition, SclEdition.Of.CT);
                }

                // Parameter names depend on the SCL edition, which is why the edition switch must
                // happen first.
                var parameterNames = ParameterNamesFactory.GetParameterNamesInstance(nso, SclEdition.Of.IED);

                // Five names are requested, and the result is read by index 0 to 4; a shorter
                // result makes the indexing throw, which the catch below reports.
                sntpParameters.Add(parameterNames.SNTPPrimaryIPAddress);
                sntpParameters.Add(parameterNames.SNTPSecondaryIPAddress);
                sntpParameters.Add(parameterNames.IPGateway);
                sntpParameters.Add(parameterNames.IPAddress);
                sntpParameters.Add(parameterNames.IPSubnet);

                try
                {
                    // BeginSession is paired with EndSession in the finally block, so the session
                    // is closed even when reading fails.
                    commHelper.BeginSession(nso);
                    readValues.AddRange(commHelper.ReadParameter(nso, sntpParameters, (int)CommunicationHelper.LDeviceArea.LDOMAIN));
                    if (readValues.Count > 0)
                    {
                        ipIed = readValues[0].Value.ToString();
                        ipGateway = readValues[1].Value.ToString();
                        ipSubnet = readValues[2].Value.ToString();
                        ipMasterIp = readValues[3].Value.ToString();
                        testVlanId = readValues[4].Value.ToString();

                    }
                }
                catch (Exception ex)
                {
                    PCMToolMessage myMsg = new PCMToolMessage("Could not read SNTP parameter values. " + ex.Message, Category.error, "", nso.Caption, this);

                }
                finally
                {
                    commHelper.EndSession();
                    // Mirrors the earlier switch: AD paths are cleared again and the object
                    // edition is restored to its saved value.
                    if (preferredSclEdition != oldcclEdition)
                    {
                        ConPackUtilities.ConPackUtilities.SetADFilePath(nso, "");
                        ConPackUtilities.ConPackUtilities.SetADModulesFilePath(nso, "");//for UE9HCI310179
                        nso.SetSclEdition(oldcclEdition, SclEdition.Of.CT);
                    }
                }
            }

            transmissionType = SCLTransmissionType.Write;
            Progress(0, transmissionType);
            try
            {

                // Sampled value external references are updated from the original source file into
                // the target copy before the target is completed.
                SampledValueSupport smpexts = new SampledValueSupport(nso);
                smpexts.UpdateSMVExtRefs(sclFile.FullName, targetPath);

                // Input and output are the same target path, so the file is completed in place
                // with the credentials and network values gathered above.
                conpackutilities.CreateTargetFile(targetPath, targetPath, nso, "ADMINISTRATOR", "PASSWORD_PLACEHOLDER", ipIed, ipGateway, ipSubnet, ipMasterIp, testVlanId); 
            }
            catch
            {
                // The failure is reported and rethrown; the finally block still records the target
                // path and reports 100 percent.
                PCMToolMessage myMsg = new PCMToolMessage(ResourceManager.GetString("sclWriteFailed"));
                throw;
            }
            finally
            {
                ConPackUtilities.ConPackUtilities.SetSCLFilePath(nso, targetPath);
                Progress(100, transmissionType);
            }

        }


        /// <summary>
        /// This method reads the IED SCL data
        /// </summary>
        /// <param name="nso">Device's NSO</param>
        /// <returns>Complemented and Pruned (File size reduction) scl data from device</returns>
        public FileInfo ReadIEDSCL(IPCMNavigatorStructureObject nso)
        {
            // Starts as true, so the offline path succeeds unless a later step clears it.
            bool sclReadStatus = true;
            FileInfo zippedFile;
            // Ticks are 100 ns, so dividing a difference by 10,000 gives milliseconds; for example
            // 25,000,000 ticks becomes 2,500 ms.
            long counter = DateTime.Now.Ticks;
            try
            {
                // The temporary file gets a fresh guid name without an extension; any failure here
                // returns null before any device access.
                zippedFile = new FileInfo(Path.Combine(CreateTempDirectory(nso), Guid.NewGuid().ToString()));
            }
            catch
            {
                return null;
            }
            
            PCMToolMessage myMsg2 = new PCMToolMessage("TIME CONSUMPTION: SCLDispatcher is starting read functionslity.");
            CommunicationHelper commHelper = new CommunicationHelper(nso);
            bool? isOnline = commHelper.IsDeviceOnline(nso, CommunicationHelper.CommunicationProtocol.OPC);

            if (!(isOnline == true))
            {
                PCMToolMessage myMsg = new PCMToolMessage(ResourceManager.GetString("notConnected"));

            }

            transmissionType = SCLTransmissionType.Read;
            Progress(0, transmissionType);
            if (isOnline == true)
                commHelper.OnUpdateEvent += new EventHandler<UpdateEventEventArgs>(commHelper_OnUpdateEvent);
            try
            {
                
                 if (isOnline == true)
                 {
                     sclReadStatus = commHelper.ReadFileFromIED(nso, zippedFile.FullName, "ADMINISTRATOR", "PASSWORD_PLACEHOLDER",false);
                 }
                 else
                 {
                     try
                     {
                         // A copy failure is only reported; loading the missing file later then
                         // throws into the outer catch, which marks the read as failed.
                         File.Copy(ConPackUtilities.ConPackUtilities.GetConfigurationFilePath(nso),zippedFile.FullName,true);
                     }
                     catch
                     {
                         PCMToolMessage myMsg1 = new PCMToolMessage("Could not copt the Configuration file to SCL File location passed by PCM");
                     }

                 }

                long Duration = DateTime.Now.Ticks;
                Duration -= counter;
                Duration /= 10000;
                // The counter is restarted so the second timing message covers only the
                // complementing steps.
                counter = DateTime.Now.Ticks;
                myMsg2 = new PCMToolMessage("TIME CONSUMPTION: Reading file from device is ready. Took " + Duration + "ms.");
                
                ConPackUtilities.ConPackUtilities conpackutilities = new ConPackUtilities.ConPackUtilities();
               
                // Complementing with the device's IP address happens only when the file was read
                // successfully.
                if (sclReadStatus)
                {
                    string ipAddress = commHelper.GetIPAddress(nso);
                    conpackutilities.ComplementFileFromIed(nso, zippedFile.FullName, ipAddress);
                }

                // Pruning runs only when the single line diagram is not kept in a separate file;
                // PruneSLD returns the document to save through its out parameter, replacing the
                // one loaded here.
                if (sclReadStatus && !ConPackUtilities.ConPackUtilities.IsGdeSldInSeparateFile(nso))//seperate single line file should not be pruned TC#181
                {
                    try
                    {
                        XmlDocument document = new XmlDocument();
                        document.Load(zippedFile.FullName);
                        List<string> lns = conpackutilities.GetLnsunderIedAccesspointofScd(zippedFile.FullName);
                        sclReadStatus = conpackutilities.PruneSLD(nso,zippedFile.FullName, lns, out document);
                        // Saving through the namespace cleanup writer overwrites the same file
                        // with the pruned document.
                        using (StreamWriter stWriter = new StreamWriter(zippedFile.FullName))
                        using (XmlNameSpaceCleanUpWriter xWriter = new XmlNameSpaceCleanUpWriter(stWriter))
                        {
                            document.Save(xWriter);
                        }
                    }
                    catch
                    {
                        PCMToolMessage myMsg1 = new PCMToolMessage("Could not add default SLD or save the SCL file");
                    }

                }
                else
                {
                    //Removing all foregn bays references from file, the data from file is loaded and then saved after removing references
                    XmlDocument document = new XmlDocument();
                    // This branch also runs when the read failed, and it has no inner try, so a
                    // load or save failure here goes to the outer catch.
                    document.Load(zippedFile.FullName);
                    conpackutilities.XmlRemoveForeignBays(nso, ref document);
                    using (StreamWriter stWriter = new StreamWriter(zippedFile.FullName))
                    using (XmlNameSpaceCleanUpWriter xWriter = new XmlNameSpaceCleanUpWriter(stWriter))
                    {
                        document.Save(xWriter);
                    }
                }

                //Attaching Device Client References
                try
                {
                    XmlDocument document = new XmlDocument();
                    // The file is reloaded from disk because the previous step saved its changes
                    // there.
                    document.Load(zippedFile.FullName);
                    // The client reference result is combined with any earlier status, so an
                    // earlier failure is kept when this step succeeds.
                    sclReadStatus &= conpackutilities.AddClientReferencesToFile(ref document, nso);
                    conpackutilities.RemovetACTSection(ref document);
                    // A ctlModel update failure is only reported and does not change the read
                    // status.
                    if(!conpackutilities.UpdateCtlModel(ref document, nso))
                    {
                        PCMToolMessage myMsg1 = new PCMToolMessage("Reading ctlModel to PCM/SCLDS failed."); 
                    }
                    // Saved with a plain Save, not through the cleanup writer used above.
                    document.Save(zippedFile.FullName);
                }
                catch (Exception ex)
                {
                    PCMToolMessage myMsg1 = new PCMToolMessage("Attaching Client references failed. " + ex.Message);
                    sclReadStatus = false;
                }
                
            }
            catch (Exception ex)
            {
                // A failure here marks the read as failed, so no file is returned.
                PCMToolMessage myMsg = new PCMToolMessage(ResourceManager.GetString("sclReadFailed") + ex.Message);
                sclReadStatus = false;
                
            }
            finally
            {
                // The SCL path is recorded even when the read failed, and the helper is disposed
                // on every path after the temporary file was created.
                ConPackUtilities.ConPackUtilities.SetSCLFilePath(nso, zippedFile.FullName);
                commHelper.Dispose();
                commHelper = null;
            }
            long Durationa = DateTime.Now.Ticks;
            Durationa -= counter;
            Durationa /= 10000;
            myMsg2 = new PCMToolMessage("TIME CONSUMPTION: Complementing SCL file is ready. Took " + Durationa + "ms.");
            // A file is returned only when every status-bearing step succeeded; otherwise the
            // caller gets null.
            if(sclReadStatus)
                return zippedFile;
            else
                return null;
        } // End ReadIEDSCL    
              

        /// <summary>
        /// This method return the supported Scl File Types
        /// </summary>
        /// <returns>Supported SCL File</returns>
        public IEDSCLFileType GetFileType()
        {
            // This dispatcher always reports the configured SCD type.
            return IEDSCLFileType.ConfigSCD;
        }
        #endregion

        #region ISCLDispatcher Members

        /// <summary>
        /// Raised through Progress with a percentage and the current transmission type.
        /// </summary>
        public event SCLTransmissionStatusEventHandler OnSCLTransmissionProgress; 

        #endregion
    }
}
