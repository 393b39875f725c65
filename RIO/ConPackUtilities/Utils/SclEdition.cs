/*
 * Reads and compares the IEC 61850 SCL edition of a device. ReadIedSclEdition opens a
 * communication session and, when the device is online, fetches its RioConf.xml over FTP and maps
 * the root version attribute to an edition. SclEditionDifferenceCheck can refresh the stored IED
 * edition from that read. It then compares the result with the PCM-side edition and asks the user,
 * or logs, when they differ.
 */
using System;
using DRAVEVIO.PCM.PCMInterfaces;
using System.Windows.Forms;
using System.Xml.Linq;
using System.IO;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils
{
    public class SclEdition
    {

        public const string PCM_61850_SCL_EDITION_PROPERTY = "SclVersion";
        public const string IED_61850_SCL_EDITION = "IED_61850_SCL_EDITION";
        public const string PCM_61850_SCL_EDITION = "PCM_61850_SCL_EDITION";

        /// <summary>
        /// Aliases share values with the three base members, so None equals Unknown, Edition2003
        /// equals Edition1 and Edition2007 equals Edition2, and comparisons treat them as the same
        /// edition.
        /// </summary>
        public enum Scl61850Editions { Unknown, Edition1, Edition2, None = Unknown, Ed1 = Edition1, Edition2003 = Edition1, Edition2007 = Edition2 }
        public static readonly string[] Scl61850EditionDescriptions = new string[] { "Ed 1", "Ed 2" };
        /// <summary>
        /// Every alias maps to PCM or IED, so there are only two edition slots to get or set on an
        /// object.
        /// </summary>
        public enum Of { PCM, IED, Pcmt = PCM, Device = IED, Target = PCM, Ied = IED, Custom = PCM, Client = PCM, COM600ProjectModel = PCM, TransientAtConfigurationTool = PCM, Create = PCM, Config = PCM }

        /// <summary>
        /// Function to find the Scl edition from the device over the network, if the device is online
        /// </summary>
        /// <param name="nso">Current device object</param>
        /// <returns>False if the communication or reading the Scl edition from the device fails, otherwise True</returns>
        public static bool ReadIedSclEdition(IPCMNavigatorStructureObject nso, out Scl61850Editions iedSclEdition)
        {
            // Stays Unknown when the device is offline or its state is unknown, and true is still
            // returned in that case.
            iedSclEdition = Scl61850Editions.Unknown;
            bool result = true;
            CommunicationHelper com = new CommunicationHelper(nso);
            bool? isDeviceOnline;
            string defaultFilePath = @"C:\RioConf_Backup.xml";
            string fileName = Path.Combine(ConPackUtilitiesRIO.GetADFileDirectory(nso), "RioConf.xml");
            string username = ConPackUtilitiesRIO.FTP_USER_NAME;
            string password = ConPackUtilitiesRIO.FTP_PASSWORD;
            try
            {
                // A failure starting the session or checking the online state ends the session and
                // returns false.
                com.BeginSession(nso);
                isDeviceOnline = com.IsDeviceOnline(nso);
            }
            catch (Exception e)
            {
                com.EndSession();
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("CommunicationError: " + e.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                return false;
            }
            // isDeviceOnline is nullable, and null counts as not online.
            if (isDeviceOnline == true)
            {
                try
                {
                    if (com.OpenFTPConnection(nso, ref username, ref password, ConPackUtilitiesRIO.ConnPackDispatcher.Any, false))
                    {
                        // The device file is copied into the device's AD file directory and parsed
                        // from there.
                        if (com.ReadFileFromIED(nso, defaultFilePath, fileName, ConPackUtilitiesRIO.FTP_USER_NAME, ConPackUtilitiesRIO.FTP_PASSWORD, false))
                        {
                            XDocument doc = XDocument.Load(fileName);
                            XNamespace ns = (XNamespace)doc.Root.Name.NamespaceName;
                            // Root version 2003 gives Edition1 and 2007 gives Edition2. Any other
                            // value leaves Unknown, and a missing version attribute is treated as
                            // Edition1.
                            if (doc.Root.Attribute("version") != null)
                            {
                                if (doc.Root.Attribute("version").Value.Equals("2003"))
                                {
                                    iedSclEdition = Scl61850Editions.Edition1;
                                }
                                else if (doc.Root.Attribute("version").Value.Equals("2007"))
                                {
                                    iedSclEdition = Scl61850Editions.Edition2;
                                }
                            }
                            else
                            {
                                iedSclEdition = Scl61850Editions.Edition1;
                            }
                        }
                        else
                        {
                            // The read failed, so false is returned while the edition stays
                            // Unknown.
                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                catch (Exception ex)
                {
                    result = false;
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("ReadIedSclEdition: " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
                }
                finally
                {
                    // Runs on success and failure alike: it removes the backup file, closes FTP
                    // and ends the session.
                    if (File.Exists(defaultFilePath)) File.Delete(defaultFilePath);
                    if (com != null)
                    {
                        com.FTPClose();
                    }
                    com.EndSession();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false only when the editions differ, a dialog is shown and the user picks
        /// Cancel; in every other case it returns true.
        /// </summary>
        public static bool SclEditionDifferenceCheck(IPCMNavigatorStructureObject nso, ref string message, bool readEdition = true, bool showDialog = true)
        {
            SclEdition.Scl61850Editions pcmSclEdition = nso.GetSclEdition(SclEdition.Of.PCM);
            SclEdition.Scl61850Editions iedSclEdition = nso.GetSclEdition(SclEdition.Of.IED);

            // With readEdition, a successful read from an online device that disagrees with the
            // stored IED edition overwrites it before the comparison, so the check uses the
            // device's current value.
            if (readEdition)
            {
                using (CommunicationHelper com = new CommunicationHelper(nso))
                {
                    bool? isDeviceOnline = com.IsDeviceOnline(nso);
                    if (isDeviceOnline == true)
                    {
                        SclEdition.Scl61850Editions deviceSclEdition;
                        if (ReadIedSclEdition(nso, out deviceSclEdition))
                        {
                            if (deviceSclEdition != iedSclEdition)
                            {
                                nso.SetSclEdition(deviceSclEdition, SclEdition.Of.IED);
                                iedSclEdition = deviceSclEdition;
                            }
                        }
                    }
                }
            }

            if (iedSclEdition != pcmSclEdition)
            {
                if (showDialog)
                {
                    // OK continues, while Cancel is the default button, so pressing Enter aborts
                    // the caller's operation.
                    DialogResult result = MessageBox.Show(message + "\n" + "\n" +
                        ConPackUtilitiesRIO.localizationResourceManager.GetString("ied") + ":\t" + iedSclEdition + "\n" +
                        ConPackUtilitiesRIO.localizationResourceManager.GetString("pcm") + ":\t" + pcmSclEdition + "\n" + "\n" +
                        ConPackUtilitiesRIO.localizationResourceManager.GetString("wantToContinue"),
                        ConPackUtilitiesRIO.localizationResourceManager.GetString("DifferentSclEditions"), MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                    if (result == DialogResult.Cancel) return false; // <<<<<<<< RETURN
                }
                else
                {
                    // Without a dialog, the caller's message and both editions are logged as info,
                    // and the check still passes.
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(message, DRAVEVIO.PCM.Utility.Logging.Category.Info, "", nso.Caption);
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(
                        ConPackUtilitiesRIO.localizationResourceManager.GetString("ied") + ": " + iedSclEdition + "  " +
                        ConPackUtilitiesRIO.localizationResourceManager.GetString("pcm") + ": " + pcmSclEdition, DRAVEVIO.PCM.Utility.Logging.Category.Info,
                        "", nso.Caption);
                }
            }
            return true;
        }
    }
}
