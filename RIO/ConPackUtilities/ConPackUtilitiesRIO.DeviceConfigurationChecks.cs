/*
 * Reads device state around a configuration write by downloading a hardware-composition XML file
 * over FTP through CommunicationHelper and inspecting it. The DownloadHWComposFile overloads fetch
 * the file into the AD file directory; the callers parse it and then delete it in their finally
 * blocks. The History element's version and revision choose the format to read: per-element Err
 * attributes from 1.2 on, or the older per-character FileComposition text that IsValidFile
 * decodes. Other members keep a CRWONGOING flag on the parent IED's RIO_CONF property table, poll
 * the device after a write, and pick the language folder for the description files.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Forms;

using System.Resources;
using System.Threading;

using System.Xml.Linq;

using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.Localizer;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        /// <summary>
        /// Downloads the composition file and passes its path to the two-argument overload. It
        /// returns an empty string when the download reports failure. Exceptions create an error
        /// message and are rethrown, and the finally block deletes the temporary file in every
        /// case.
        /// </summary>
        public string GetOrderCodeFrmHWCompos(IPCMNavigatorStructureObject nso)
        {
            bool isDownLoaded = false;
            string str = string.Empty;
            string temp_FileLocation = string.Empty;
            
            try
            {
                // temp_FileLocation is assigned by the download even when it fails, so the finally
                // block below can always check for it and delete it.
                isDownLoaded = DownloadHWComposFile(nso, out temp_FileLocation);
                if (isDownLoaded)
                {
                    str = GetOrderCodeFrmHWCompos(nso, temp_FileLocation);
                }
                else
                    new PCMToolMessage(localizationResourceManager.GetString("ftpReadFailed"), Category.Error);
            }
            catch (Exception ex)
            {
                str = string.Empty;
                new PCMToolMessage("GetOrderCodeFrmHWCompos: " + ex, Category.Error);
                throw;
            }
            finally
            {
                // DoEvents runs after the delete, which lets the Windows Forms message loop
                // process pending UI messages after the blocking FTP work.
                if (File.Exists(temp_FileLocation)) File.Delete(temp_FileLocation);
                System.Windows.Forms.Application.DoEvents();
            }

            return str;
        }

        /// <summary>
        /// Follows the same download, parse and delete pattern as GetOrderCodeFrmHWCompos. If the
        /// download fails, the all-zero placeholder address is returned instead of an empty string.
        /// </summary>
        public string GetMacAddressFrmHWCompos(IPCMNavigatorStructureObject nso)
        {
            bool isDownLoaded = false;
            string str = "00-00-00-00-00-00";
            string temp_FileLocation = string.Empty;

            try
            {
                isDownLoaded = DownloadHWComposFile(nso, out temp_FileLocation);
                if (isDownLoaded)
                {
                    str = GetMacAddressFrmHWCompos(nso, temp_FileLocation);
                }
                else
                    new PCMToolMessage(localizationResourceManager.GetString("ftpReadFailed"), Category.Error);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("GetMacAddressFrmHWCompos: " + ex, Category.Error);
                throw;
            }
            finally
            {
                if (File.Exists(temp_FileLocation)) File.Delete(temp_FileLocation);
                System.Windows.Forms.Application.DoEvents();
            }

            return str;
        }

        /// <summary>
        /// Opens an FTP connection and reads the composition file into the AD file directory under
        /// the HWCOMPOSITION_FILE_IN_IED name. It returns true only when the connection and the
        /// read both succeed. The out path is set before any FTP work, so callers get a path to
        /// clean up even on failure. Exceptions are not propagated: they create an error message
        /// and return the flag's value at that point.
        /// </summary>
        public bool DownloadHWComposFile(IPCMNavigatorStructureObject nso, out string temp_FileLocation)
        {

            temp_FileLocation = "";

            //Get the communication Interface 
            CommunicationHelper commObj = new CommunicationHelper(nso);
            string user = "";
            string password = "";

            user = FTP_USER_NAME;
            password = FTP_PASSWORD;

            temp_FileLocation = GetADFileDirectory(nso);

            temp_FileLocation = Path.Combine(temp_FileLocation, HWCOMPOSITION_FILE_IN_IED);

            bool isFTPSucess = false;
            bool tempOldConfFileVersion = false;

            try
            {
                // user and password are passed by ref, so the connection call can replace the
                // default FTP credentials with the ones it actually used.
                isFTPSucess = commObj.OpenFTPConnection(
                    nso, ref user, ref password, ConPackUtilitiesRIO.ConnPackDispatcher.Any, false);
                if (isFTPSucess)
                {
                    // When the credentials that worked differ from the defaults, they are written
                    // to the Dso. The PD_IEDValue table is created first if it is missing, and the
                    // password flags and AuthenticationPassword are then set.
                    if (user != FTP_USER_NAME || password != FTP_PASSWORD)
                    {
                        if (!nso.Dso.HasPropertyTable("PD_IEDValue"))
                        {
                            nso.Dso.CreatePropertyTable("PD_IEDValue");
                        }

                        nso.Dso.SetPropertyValue("none", false);
                        nso.Dso.SetPropertyValue("password", true);
                        nso.Dso.SetPropertyValue("AuthenticationPassword", password);
                    }
                    // The read reuses the credentials that opened the connection and overwrites
                    // the success flag, so a good login followed by a failed read still returns
                    // false.
                    isFTPSucess = commObj.ReadHWComposFileFromIED(nso, temp_FileLocation, user, password, false);
                }
                else
                    new PCMToolMessage("FTP Authentication failed while downloading HWCompos.xml from IED", Category.Error);

                if (commObj.TempOldConfFileVersion)
                    tempOldConfFileVersion = true;

            }
            catch (Exception ex)
            {
                new PCMToolMessage("FTP ReadFailed. Message : " + ex.Message, Category.Error);
                return isFTPSucess;
            }
            finally
            {
                // The connection is closed in finally, so it is released on success, on failure
                // and after a caught exception alike.
                if (commObj != null)
                {
                    commObj.FTPClose();
                }
                commObj = null;
            }

            return isFTPSucess;

        }

        /// <summary>
        /// Works like the two-argument overload, with two additions: silentMode is passed through
        /// to the connection call, and passwordVal is tried first as the UMTPassword. passwordVal
        /// is only used when the Dso already has a UMTPassword property in PD_IEDValue.
        /// </summary>
        public bool DownloadHWComposFile(IPCMNavigatorStructureObject nso, out string temp_FileLocation, bool silentMode, string passwordVal)
        {

            temp_FileLocation = "";

            //Get the communication Interface 
            CommunicationHelper commObj = new CommunicationHelper(nso);
            string user = "";
            string password = "";

            user = FTP_USER_NAME;
            password = FTP_PASSWORD;

            string oldPasswordVal = String.Empty;

            temp_FileLocation = GetADFileDirectory(nso);

            temp_FileLocation = Path.Combine(temp_FileLocation, HWCOMPOSITION_FILE_IN_IED);

            bool isFTPSucess = false;
            bool tempOldConfFileVersion = false;

            try
            {

                // The stored UMTPassword is saved before passwordVal is written over it, so it can
                // be put back if the new value fails to connect.
                if (nso.Dso.HasProperty("UMTPassword", "PD_IEDValue"))
                {
                    oldPasswordVal = nso.Dso.GetPropertyValue("UMTPassword", "PD_IEDValue").ToString();
                    nso.Dso.SetPropertyValue("UMTPassword", "PD_IEDValue", passwordVal);
                }
                isFTPSucess = commObj.OpenFTPConnection(
                    nso, ref user, ref password, ConPackUtilitiesRIO.ConnPackDispatcher.Any, silentMode);
               
                // On a failed first attempt, the old UMTPassword is restored and the connection is
                // tried once more. If the property does not exist, this retry repeats the first
                // attempt unchanged. After a successful first attempt, passwordVal stays stored.
                if (!isFTPSucess) {
                    if (nso.Dso.HasProperty("UMTPassword", "PD_IEDValue"))
                    { 
                    nso.Dso.SetPropertyValue("UMTPassword", "PD_IEDValue", oldPasswordVal); 
                    }
                    isFTPSucess = commObj.OpenFTPConnection(
                    nso, ref user, ref password, ConPackUtilitiesRIO.ConnPackDispatcher.Any, silentMode);
                }

                if (isFTPSucess)
                {
                    if (user != FTP_USER_NAME || password != FTP_PASSWORD)
                    {
                        if (!nso.Dso.HasPropertyTable("PD_IEDValue"))
                        {
                            nso.Dso.CreatePropertyTable("PD_IEDValue");
                        }

                        nso.Dso.SetPropertyValue("none", false);
                        nso.Dso.SetPropertyValue("password", true);
                        nso.Dso.SetPropertyValue("AuthenticationPassword", password);
                    }
                    isFTPSucess = commObj.ReadHWComposFileFromIED(nso, temp_FileLocation, user, password, false);
                }
                else
                    new PCMToolMessage("FTP Authentication failed while downloading HWCompos.xml from IED", Category.Error);

                if (commObj.TempOldConfFileVersion)
                    tempOldConfFileVersion = true;

            }
            catch (Exception ex)
            {
                new PCMToolMessage("FTP ReadFailed. Message : " + ex.Message, Category.Error);
                return isFTPSucess;
            }
            finally
            {
                if (commObj != null)
                {
                    commObj.FTPClose();
                }
                commObj = null;
            }

            return isFTPSucess;

        }

        /// <summary>
        /// Returns true when the device reports every configuration file as accepted. All failures
        /// lead to false: an unparsable device version, a failed download, a missing History
        /// version or revision, or an XML error. Each failure also creates an error message. The
        /// downloaded file is always deleted.
        /// </summary>
        public bool IsConfigurationAcceptedByDevice(IPCMNavigatorStructureObject nso)
        {


            string temp_FileLocation = string.Empty;
            bool isSuccess = false;

            Version version = new Version(1, 0);

            XDocument doc = null;


            Version iedVersion = null;

            try
            {
                // GetIEDVersion must return text that Version.Parse accepts. Otherwise the
                // exception is caught below and the method returns false.
                iedVersion = Version.Parse(GetIEDVersion(nso));

                if(iedVersion > new Version(1,2))
                {
                    Thread.Sleep(10000);// Newer devices need some time until the file is ready.
                }

                isSuccess = DownloadHWComposFile(nso, out temp_FileLocation);
                if (isSuccess)
                {
                    doc = XDocument.Load(temp_FileLocation);

                    // Single throws unless the document contains exactly one History element, and
                    // that exception ends up in the catch block as false.
                    XElement historyNode = doc.Descendants("History").Single<XElement>();

                    if (historyNode != null &&
                        historyNode.Attribute("version") != null &&
                        historyNode.Attribute("revision") != null)
                    {
                        // The two attributes are joined into a dotted string. For example, version
                        // "1" and revision "2" give Version 1.2. Revision "10" gives 1.10, which
                        // is greater than 1.2 because the components are compared as numbers.
                        version = new Version(
                            historyNode.Attribute("version").Value + "." + historyNode.Attribute("revision").Value);

                        if (version >= new Version(1, 2))
                        {
                            // Every FileComposition child except UMTSettings and SPLSettings must
                            // carry Err "-". The first other value stops the loop with false. A
                            // child with no Err attribute throws, and the catch turns that into
                            // false.
                            var children = doc.Descendants("FileComposition").Single<XElement>().Elements().Where<XElement>(
                                child => child.Name != "UMTSettings" && child.Name != "SPLSettings");

                            isSuccess = true;

                            foreach (var child in children)
                            {
                                if (!child.Attribute("Err").Value.Equals("-", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    isSuccess = false;
                                    break;
                                }
                            }

                            if (isSuccess)
                            {
                                // Only versions strictly above 1.2 also check the SPLSettings
                                // children. An SPLSettings Err other than "-" sets the result to
                                // false.
                                if (version > new Version(1, 2))
                                {
                                    var splChildren = doc.Descendants("FileComposition").Single<XElement>().Elements().Where<XElement>(comp => comp.Name == "SPLSettings");

                                    foreach (var splComp in splChildren)
                                    {
                                        if (!splComp.Attribute("Err").Value.Equals("-", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            isSuccess = false;
                                            new PCMToolException("SplOper.xml file is not accepted by IED", Category.Error);
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Versions below 1.2 hold the status as characters in the
                            // FileComposition text, so positions 0 and 1 are decoded by
                            // IsValidFile. The && skips position 1 once position 0 fails.
                            isSuccess = IsValidFile(ref temp_FileLocation, 0) && IsValidFile(ref temp_FileLocation, 1);
                        }

                       
                    }
                    else
                        throw new PCMToolException(localizationResourceManager.GetString("ProblemOccuredHWComposFileVersion"),
                            Category.Error);
                }
                else
                    throw new PCMToolException("ProblemOccuredDownloadingHWCompos",
                        Category.Error);


            }
            catch (Exception ex)
            {
                isSuccess = false;
                new PCMToolMessage("IsConfigurationAcceptedByDevice: " + ex.Message, Category.Error);
            }
            finally
            {
                doc = null;
                if (File.Exists(temp_FileLocation)) File.Delete(temp_FileLocation);
            }

            return isSuccess;
        }

        /// <summary>
        /// Applies the same acceptance rules as IsConfigurationAcceptedByDevice to a file that has
        /// already been downloaded, without waiting or using FTP. The finally block deletes the
        /// file at hwComposFilePath, so callers must not expect it to exist after this call.
        /// </summary>
        public bool IsValidConfigurationAvaialbelInIED(string hwComposFilePath)
        {
            bool isSuccess = false;

            Version version = new Version(1, 0);

            XDocument doc = null;
          
            Version iedVersion = null;
            try
            {
                doc = XDocument.Load(hwComposFilePath);

                XElement historyNode = doc.Descendants("History").Single<XElement>();

                if (historyNode != null &&
                    historyNode.Attribute("version") != null &&
                    historyNode.Attribute("revision") != null)
                {
                    version = new Version(
                        historyNode.Attribute("version").Value + "." + historyNode.Attribute("revision").Value);

                    if (version >= new Version(1, 2))
                    {
                        var children = doc.Descendants("FileComposition").Single<XElement>().Elements().Where<XElement>(
                            child => child.Name != "UMTSettings" && child.Name !="SPLSettings");

                        isSuccess = true;

                        foreach (var child in children)
                        {
                            if (!child.Attribute("Err").Value.Equals("-", StringComparison.InvariantCultureIgnoreCase))
                            {
                                isSuccess = false;
                                break;
                            }
                        }

                        if (isSuccess)
                        {
                            if (version > new Version(1, 2))
                            {
                                var splChildren = doc.Descendants("FileComposition").Single<XElement>().Elements().Where<XElement>(comp => comp.Name == "SPLSettings");

                                foreach (var splComp in splChildren)
                                {
                                    if (!splComp.Attribute("Err").Value.Equals("-", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        isSuccess = false;
                                        new PCMToolException("SplOper.xml file is not accepted by IED", Category.Error);
                                    }
                                }
                            }
                        }

                    }

                    else
                    {
                        isSuccess = IsValidFile(ref hwComposFilePath, 0) && IsValidFile(ref hwComposFilePath, 1);
                    }
                }
                else
                    throw new PCMToolException(localizationResourceManager.GetString("ProblemOccuredHWComposFileVersion"),
                            Category.Error);
            }
            catch (Exception ex)
            {
                isSuccess = false;
                new PCMToolMessage("IsConfigurationAcceptedByDevice: " + ex.Message, Category.Error);
            }
            finally
            {
                doc = null;
                if (File.Exists(hwComposFilePath))
                    File.Delete(hwComposFilePath);
            }

            return isSuccess;
        }

        /// <summary>
        /// Decodes one status character of an old-format composition file. The character is taken
        /// from the FileComposition text at filePosition. For example, the text "-A" with position
        /// 1 gives "A": the file is not found, and the result is false. Only "-" gives true. A
        /// character outside the listed cases also gives false, but creates no message. The ref
        /// path is read and never changed.
        /// </summary>
        public bool IsValidFile(ref string tempFileLocation, int filePosition)
        {

            XmlDocument xDocCompos = null;
            string fileConfig = "";
            string fileName = "";
            bool mFlag = false;

            try
            {
                xDocCompos = new XmlDocument();
                xDocCompos.PreserveWhitespace = false;
                xDocCompos.Load(tempFileLocation);

            }
            catch
            {
                // Any load failure is replaced with a plain Exception that names the path, so the
                // original exception details are not passed on.
                throw new Exception("Could not load " + tempFileLocation);
            }

            XmlNode aNode = xDocCompos.SelectSingleNode("/IED/FileComposition");
            // If the node is missing, or its text is shorter than filePosition + 1, an exception
            // is thrown here and propagates to the caller.
            fileConfig = aNode.InnerText[filePosition].ToString();
            // filesAsInHWComposFile is indexed with the same position, so its order has to match
            // the character order in the FileComposition text.
            fileName = filesAsInHWComposFile[filePosition].ToString();

            switch (fileConfig)
            {
                case "-":
                    mFlag = true;
                    break;
                case "A":
                    mFlag = false;
                    new PCMToolMessage(fileName + localizationResourceManager.GetString("fileNotFoundError"),
                        Category.Error);
                    break;
                case "B":
                    mFlag = false;
                    new PCMToolMessage(localizationResourceManager.GetString("xmlSyntaxError_or_ParamError"),
                        Category.Error);
                    break;
                case "C":
                    mFlag = false;
                    new PCMToolMessage(localizationResourceManager.GetString("moduleMissMatchError"),
                        Category.Error);
                    break;
                case "X":
                    mFlag = false;
                    new PCMToolMessage(localizationResourceManager.GetString("fileStatusNotCheckedError"),
                        Category.Error);
                    break;
            }

            xDocCompos = null;
            return mFlag;
        }

        /// <summary>
        /// Returns true if any file status in the composition file is "C". It also returns true on
        /// any parse error or a missing version, so a failure counts as a mismatch. Unlike the
        /// acceptance checks, it leaves the file in place.
        /// </summary>
        public bool IsModuleMismatch(string hwComposFilePath)
        {

            bool isModuleMismatch = false;

            Version version = new Version(1, 0);

            XDocument doc = null;

            try
            {
                doc = XDocument.Load(hwComposFilePath);

                XElement historyNode = doc.Descendants("History").Single<XElement>();
                if (historyNode != null &&
                    historyNode.Attribute("version") != null &&
                    historyNode.Attribute("revision") != null)
                {
                    version = new Version(historyNode.Attribute("version").Value + "." + historyNode.Attribute("revision").Value);

                    if (version >= new Version(1, 2))
                    {
                        // Only UMTSettings is excluded here, so an SPLSettings child with Err "C"
                        // also counts as a mismatch.
                        var children = doc.Descendants("FileComposition").Single<XElement>().Elements().Where<XElement>(
                            child => child.Name != "UMTSettings");

                        foreach (var child in children)
                        {
                            if (child.Attribute("Err").Value.Equals("C", StringComparison.InvariantCultureIgnoreCase))
                            {
                                isModuleMismatch = true;
                                break;
                            }
                        }


                    }
                    else
                    {
                        XElement fileCompositionNode = doc.Descendants("FileComposition").Single<XElement>();

                        // Old-format files hold status characters, and only the first two
                        // positions are checked for "C". This mirrors the two IsValidFile calls in
                        // the acceptance checks.
                        if (fileCompositionNode.Value[0].ToString().Equals("C", StringComparison.InvariantCultureIgnoreCase) ||
                            fileCompositionNode.Value[1].ToString().Equals("C", StringComparison.InvariantCultureIgnoreCase))
                        {
                            isModuleMismatch = true;
                            new PCMToolMessage(localizationResourceManager.GetString("moduleMissMatchError"),
                                Category.Error);
                        }
                    }
                }
                else
                    throw new PCMToolException(localizationResourceManager.GetString("ProblemOccuredHWComposFileVersion"),
                        Category.Error);
            }
            catch (Exception ex)
            {
                isModuleMismatch = true;
                new PCMToolMessage("IsModuleMismatch: " + ex.Message, Category.Error);
            }
            finally
            {
                doc = null;
            }

            return isModuleMismatch;
        }

        /// <summary>
        /// Returns true only when nso is non-null, has an OrderCode property, and that stored value
        /// differs from orderCodeinIED, ignoring case. In every other case, including a missing
        /// property, it returns false.
        /// </summary>
        public bool IsOrderCodeMismatch(IPCMNavigatorStructureObject nso, string orderCodeinIED)
        {

            if (nso != null && nso.Dso.HasProperty("OrderCode"))
            {
                if (!orderCodeinIED.Equals(GetOrderCodePropertyValue(nso), StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Downloads the device configuration file and compares the iedName of its first
        /// ConnectedAP with the SCLTechnicalKey property, ignoring case. The true result covers a
        /// mismatch and also every failure: an FTP error, a missing file, or unreadable XML.
        /// iedName is set when it could be read.
        /// </summary>
        public bool IsTechnicalKeyMismatch(IPCMNavigatorStructureObject nso, out string iedName)
        {

            bool isSuccess = false;
            iedName = "";

            string user = FTP_USER_NAME;
            string password = FTP_PASSWORD;

            CommunicationHelper commObj = new CommunicationHelper(nso);

            string tempFile = "";

            tempFile = GetADFilePath(nso);
            // The temporary file goes in the folder of the AD file path, under the
            // CONFIG_FILE_IN_IED name.
            tempFile =
            Path.Combine(Path.GetDirectoryName(tempFile),
                        CONFIG_FILE_IN_IED);

            try
            {
                // The connection result is ignored. Success is decided only by the read that
                // follows, which returns false if the connection did not open.
                commObj.OpenFTPConnection(nso, ref user, ref password, ConPackUtilitiesRIO.ConnPackDispatcher.Any, false); 
                isSuccess = commObj.ReadFileFromIED(nso, tempFile, user, password, true);

            }
            catch (Exception ex)
            {
                new PCMToolMessage("FTP read failed. " + ex.Message, Category.Error);
            }
            finally
            {
                if (commObj != null)
                {
                    commObj.FTPClose();
                }
            }

            if (isSuccess)
            {
                try
                {
                    iedName =
                        XMLHandler.GetXPathNodes(tempFile, "/SCL/Communication/SubNetwork/ConnectedAP")
                            [0].Attributes["iedName"].Value;

                    // Equal names mean the device holds this object's configuration, so the method
                    // returns false. Any difference returns true.
                    if(String.Compare(iedName, nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString(), StringComparison.InvariantCultureIgnoreCase) != 0)
                        isSuccess = true;
                    else
                        isSuccess = false;
                }
                catch (Exception ex)
                {
                    new PCMToolMessage("Could not get iedName from " + tempFile + ". " + ex.Message, Category.Error);
                    isSuccess = true;
                }
            }
            else
            {
                isSuccess = true;
                new PCMToolMessage(localizationResourceManager.GetString("configFileNotFound"), Category.Error);
                // The temporary file is deleted only on this download-failure path. After a
                // successful read, it stays in place.
                if (File.Exists(tempFile)) File.Delete(tempFile);
            }

            return isSuccess;
        }

        /// <summary>
        /// Reads the CRWONGOING flag from the RIO_CONF table of the parent IED, not of nso itself.
        /// A missing table, missing property or null value counts as false. Boolean.Parse accepts
        /// "True" or "False" in any case and throws on any other text.
        /// </summary>
        public static bool IsCRWOngoing(IPCMNavigatorStructureObject nso) 
        {
            string pTableName = RIO_CONF;
            IPCMNavigatorStructureObject pOject = ConPackUtilitiesRIO.GetParentIEDNso(nso);

            bool isRioOngoing = false;

            if (pOject.Dso.HasPropertyTable(pTableName) &&
                pOject.Dso.HasProperty("CRWONGOING", pTableName) &&
                pOject.Dso.GetPropertyValue("CRWONGOING", pTableName) != null)
            {
                isRioOngoing = Boolean.Parse(pOject.Dso.GetPropertyValue("CRWONGOING", pTableName).ToString());
            }
            else
                isRioOngoing = false;

            return isRioOngoing;
        }

        /// <summary>
        /// Waits 20 seconds and then polls IsDeviceOnline, retrying up to ten times at 10-second
        /// intervals. That adds up to at most 120 seconds of sleeping. A null result from
        /// IsDeviceOnline is treated as offline. The UI thread is blocked during each sleep, and
        /// DoEvents runs between sleeps.
        /// </summary>
        public static bool IsIEDConnectedAfterWrite(IPCMNavigatorStructureObject nso)
        {

            CommunicationHelper commObj = null;

            bool? flag = false;

            int count = 0;

            try
            {

                commObj = new CommunicationHelper(nso);

                Thread.Sleep(20000);
                System.Windows.Forms.Application.DoEvents();

                flag = commObj.IsDeviceOnline(nso);

                // count++ < 10 compares first and increments afterwards, so the loop body runs at
                // most ten times. The message shows attempt numbers 1 to 10.
                while ((flag == null || flag == false) && count++ < 10)
                {

                    Thread.Sleep(10000);
                    System.Windows.Forms.Application.DoEvents();

                    new PCMToolMessage(string.Format(localizationResourceManager.GetString("checkingConection"), count.ToString()),
                        Category.Error);

                    flag = commObj.IsDeviceOnline(nso);
                }
            }
            catch (Exception ex)
            {
                flag = false;
                new PCMToolMessage("IsIEDConnectedAfterWrite: " + ex.Message, Category.Error);
            }
            finally
            {
                commObj.Dispose();
            }

            return (flag == null) ? false : (bool)flag;
          
        }  

        /// <summary>
        /// Creates the RIO_CONF table and the string-typed CRWONGOING property on the parent IED
        /// when they are missing, then stores "True" or "False". IsCRWOngoing can parse these
        /// values back. It returns true when the value was written.
        /// </summary>
        public static bool SetCRWOngoing(IPCMNavigatorStructureObject nso, bool isOngoing) 
        {
            string pTableName = RIO_CONF;
            IPCMNavigatorStructureObject pOject = ConPackUtilitiesRIO.GetParentIEDNso(nso);

            bool isRioOngoing = false;

            if (!pOject.Dso.HasPropertyTable(pTableName))
            {
                pOject.Dso.CreatePropertyTable(pTableName);
            }

            if (!pOject.Dso.HasProperty("CRWONGOING", pTableName))
            {
                pOject.Dso.CreatePropertySpec(new PropertySpec("CRWONGOING", typeof(string)), pTableName);
            }

            if (pOject.Dso.HasPropertyTable(pTableName) &&
                pOject.Dso.HasProperty("CRWONGOING", pTableName))
            {
                pOject.Dso.SetPropertyValue("CRWONGOING", pTableName, isOngoing.ToString());
                isRioOngoing = true;
            }
            else
                isRioOngoing = false;

            return isRioOngoing;
        }

        /// <summary>
        /// Picks a language folder name under the description-file directory. It starts with the
        /// defaults "3.0" and "RIO", then tries the stored ConPackRevision and IEDType. If
        /// GetOrderCodeVersionInfo succeeds, its ConPack_Version replaces the revision. The
        /// language comes from the localizer tool, with the user-management culture as a fallback.
        /// If the folder does not exist, the result is "EN".
        /// </summary>
        public static string GetLanguage(IPCMNavigatorStructureObject nso)
        {
            string language = "";
            string conPackRevision = "3.0";
            string iedType = "RIO";

            IPCMNavigatorStructureObject pOject = ConPackUtilitiesRIO.GetParentIEDNso(nso);
            try
            {
                Object prObject = null;

                if (pOject.Dso.HasProperty("ConPackRevision"))
                {
                    prObject = pOject.Dso.GetPropertyValue("ConPackRevision");
                    conPackRevision = prObject.ToString();
                }
                else
                    new PCMToolMessage("Could not find ConnPack version for " + pOject.Caption, Category.Error);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Getting ConnPack version for " + pOject.Caption + " failed. " + ex.Message, Category.Error);
            }
            try
            {
                Object prObject = null;
                if (pOject.Dso.HasProperty("IEDType"))
                {
                    prObject = pOject.Dso.GetPropertyValue("IEDType");
                    iedType = prObject.ToString();
                }
                else
                    new PCMToolMessage("Could not find IEDType for " + pOject.Caption, Category.Error);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Getting IEDType for " + pOject.Caption + " failed. " + ex.Message, Category.Error);
            }
            if (iedType == DEFAULT_IED_NAME1)
            {
                // Backward compatibility for RIO600 and ConnPack 1.1.
                if (String.Compare(conPackRevision, "1.1", StringComparison.InvariantCultureIgnoreCase) == 0)
                    conPackRevision = "1.0";
                if (String.Compare(conPackRevision, "2.5", StringComparison.InvariantCultureIgnoreCase) == 0)
                    conPackRevision = "2.0";
            }

            try
            {
              // When this call succeeds, its ConPack_Version overrides the revision chosen above,
              // including any compatibility mapping. If it throws, the earlier value is kept.
              OrderCodeVersionInfo orderCodeVersionInfo= GetOrderCodeVersionInfo(pOject);
              conPackRevision = orderCodeVersionInfo.ConPack_Version;
            }
            catch (Exception ex)
            {
              new PCMToolMessage(string.Format("GetLanguage : {0}",ex.Message), Category.Error);
            }

            try
            {
                IPCMUserManagement userManagment;
                try
                {
                    IIEDConfigurationLocalization iedLocaliztion = (IIEDConfigurationLocalization)pOject.Kernel.GetToolDescriptorInstance("Localizer");
                    PCMCultureInfo iedCulture = iedLocaliztion.GetCurrentIEDConfigurationCulture(pOject);
                    language = Map_to_InternalLanguageName(iedCulture.Culture);
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("GetLanguage : {0}", ex.Message), Category.Error);
                    language = "";
                }
                userManagment = (IPCMUserManagement)pOject.Kernel.GetToolDescriptorInstance("UMS");
                if (language == "") language = userManagment.GetCurrentCulture().Name;

                // If the language folder is missing both under the revision and under 1.0, the
                // first two characters of the user-management culture name are used instead. For
                // example, "de-DE" becomes "de".
                if (!System.IO.Directory.Exists(
                        Path.Combine(Path.Combine(Path.Combine(
                                ConPackUtilitiesRIO.GetDescriptionFileDirectory(pOject), conPackRevision), "Language Support"),
                            language)))
                {
                    if (!System.IO.Directory.Exists(
                            Path.Combine(Path.Combine(Path.Combine(
                                    ConPackUtilitiesRIO.GetDescriptionFileDirectory(pOject), "1.0"), "Language Support"),
                                language)))
                    {
                        language = userManagment.GetCurrentCulture().Name.Substring(0, 2);
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("GetLanguage : {0}", ex.Message), Category.Error);
            }

            // The final existence check looks only under the conPackRevision folder. A language
            // that exists only under 1.0 therefore still returns "EN", as does an empty language.
            if (language == "" || !System.IO.Directory.Exists(
                    Path.Combine(Path.Combine(Path.Combine(
                            ConPackUtilitiesRIO.GetDescriptionFileDirectory(pOject), conPackRevision), "Language Support"),
                        language)))
                return "EN";
            else
                return language;
        }

        /// <summary>
        /// Returns "EN" for any English culture, for example "en-GB" becomes "EN". Any other
        /// culture keeps its full name, for example "de-DE" stays "de-DE". A null cultureInfo
        /// throws inside the try, creates a message, and falls back to "EN".
        /// </summary>
        public static string Map_to_InternalLanguageName(System.Globalization.CultureInfo cultureInfo)
        {
          try
            {
              String[] s = cultureInfo.Name.Split('-');
              String ISOLanguage = s[0].ToUpperInvariant();
              switch (ISOLanguage)
                {
              case "EN":
                {
                  return ISOLanguage;
                }
                default:
                {
                  return cultureInfo.Name;
                }
              }
            }
          catch (Exception ex)
            {
              new PCMToolMessage(string.Format("Map_To_InternalLanguageName : {0}", ex.Message), Category.Error);
            }
          return "EN";
        }

        /// <summary>
        /// The reverse mapping, compared without case: "en" gives "en-US", "fr" gives "fr", and any
        /// other name is returned unchanged. A null input throws inside the try and returns
        /// "en-US".
        /// </summary>
        public static String Map_to_CultureInfoName(string internalLanguageName)
        {
          try
            {
              switch (internalLanguageName.ToUpperInvariant())
                {
              case "EN":
                {
                  return "en-US";
                }
              case "FR":
                {
                  return "fr";
                }
              default:
                {
                  return internalLanguageName;
                }
              }
            }
          catch (Exception ex)
            {
              new PCMToolMessage(string.Format("Map_to_CultureInfoName : {0}", ex.Message), Category.Error);
            }
          return "en-US";
        }
    }
}
