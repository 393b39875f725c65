/*
 * Provides GZip file compression and decompression, reads the order code and MAC address from a
 * hardware composition XML file, and fills the configuration data server from a pre-configured
 * device file. The two GZip entry points open both files, wrap one side in a GZipStream and let
 * GZipRun copy bytes across; every caught exception is reported as a failure message and rethrown.
 * The two PopulateCDSWithPreConfiguration overloads run the same fixed sequence: make a temporary
 * copy of the input file, collect the needed block types, prune the file, split data sets by IED
 * version, then create hardware modules and function blocks and read the application into the
 * store. The second overload adds progress reports, runs the PCM import on a UI synchronization
 * context and can read an ACT layout file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Resources;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using System.CodeDom;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
	{
		#region GZIP Compression/Decompression Methods

		/// <summary>
		/// Writes fileName + ".gz" next to the source, so "a.xml" becomes "a.xml.gz", and an
		/// existing file of that name is overwritten by File.Create. The out name is set before
		/// either file is opened, so it is set even when opening fails. Callers get true or an
		/// exception, because every catch rethrows.
		/// </summary>
		public static bool GZipCompress(string fileName, out string fileNameAsCompressed)
		{
			bool zipResult = false;
			Stream input = null;
			Stream output = null;

			try
			{
                fileNameAsCompressed = fileName + ".gz";
				input = File.OpenRead(fileName);
				output = File.Create(fileNameAsCompressed);
				// The GZipStream must be disposed before the result is set, because disposing it
				// writes the last compressed block and the GZip footer. The finally block then
				// closes both raw streams.
				using (System.IO.Compression.GZipStream zip = new System.IO.Compression.GZipStream(output, System.IO.Compression.CompressionMode.Compress)) { GZipRun(input, zip); }
				zipResult = true;
			}
			catch (InvalidDataException eID)
			{
				// The catch order matters. FileNotFoundException, PathTooLongException and
				// DirectoryNotFoundException derive from IOException, so they must come before the
				// IOException catch or they would never be reached.
				new PCMToolMessage("GZip error: The file being read contains invalid data.", Category.Failure);
				throw eID;
			}
			catch (FileNotFoundException eFNFD)
			{
				new PCMToolMessage("GZip error: The file specified was not found.", Category.Failure);
				throw eFNFD;
			}

			catch (ArgumentException eArgE)
			{
				new PCMToolMessage("GZip error: The file path is a zero-length string, contains only white space, or contains one or more invalid characters.", Category.Failure);
				throw eArgE;
			}
			catch (PathTooLongException ePTLE)
			{
				new PCMToolMessage("GZip error: The specified path, file name, or both exceed the system-defined maximum length. For example, on Windows-based platforms, paths must be less than 248 characters, and file names must be less than 260 characters.", Category.Failure);
				throw ePTLE;
			}
			catch (DirectoryNotFoundException eDNFE)
			{
				new PCMToolMessage("GZip error: The specified path is invalid, such as being on an unmapped drive.", Category.Failure);
				throw eDNFE;
			}
			catch (IOException eIOE)
			{
				new PCMToolMessage("GZip error: An I/O error occurred while opening the file.", Category.Failure);
				throw eIOE;
			}
			catch (UnauthorizedAccessException eUAE)
			{
				new PCMToolMessage("GZip error: Path specified a file that is read-only, the path is a directory, or caller does not have the required permissions.", Category.Failure);
				throw eUAE;
			}
			catch (IndexOutOfRangeException ex)
			{
				new PCMToolMessage("GZip error: You must provide parameters for MyGZip.", Category.Failure);
				throw ex;
			}
			catch (Exception ex)
			{
				new PCMToolMessage("GZip error: " + ex.Message, Category.Failure);
				throw ex;
			}
			finally
			{
				// This cleanup runs on success and on failure. If the failure happened before a
				// stream was assigned, that stream is still null and is skipped.
				if (input != null) input.Close();
				if (output != null) output.Close();
			}
			return zipResult;
		}

		/// <summary>
		/// Takes the output name from the input name by removing a trailing ".gz", ".zip", ".GZ" or
		/// ".ZIP", so "data.gz" gives "data". Other suffixes, including mixed case such as ".Gz",
		/// give fileName + "_decompressed". The data is always read as GZip, whatever the suffix.
		/// </summary>
		public static bool GZipDecompress(string fileName, out string fileNameAsDeCompressed)
		{
			bool unZipResult = false;
			Stream input = null;
			Stream output = null;

			try
			{
                if (fileName.EndsWith(".gz") || fileName.EndsWith(".zip") || fileName.EndsWith(".GZ") || fileName.EndsWith(".ZIP"))
				{
                    // Each check runs only while index is still below 1, so the first matching
                    // suffix wins. An index of 0 means the name is only the suffix, such as ".gz";
                    // in that case there is no stem to keep and the "_decompressed" form is used.
                    int index = fileName.EndsWith(".gz") ? fileName.LastIndexOf(".gz") : -1;
                    if (index < 1 && fileName.EndsWith(".zip")) index = fileName.LastIndexOf(".zip");
                    if (index < 1 && fileName.EndsWith(".GZ")) index = fileName.LastIndexOf(".GZ");
                    if (index < 1 && fileName.EndsWith(".ZIP")) index = fileName.LastIndexOf(".ZIP");
                    if (index > 0) fileNameAsDeCompressed = fileName.Substring(0, index);
                    else fileNameAsDeCompressed = fileName + "_decompressed";
                }
                else fileNameAsDeCompressed = fileName + "_decompressed";

                input = File.OpenRead(fileName);
				output = File.Create(fileNameAsDeCompressed);
				// Here the GZipStream wraps the input, so decompressed bytes are read from it and
				// written plainly to output. Corrupt GZip data shows up here as
				// InvalidDataException.
				using (System.IO.Compression.GZipStream unzip = new System.IO.Compression.GZipStream(input, System.IO.Compression.CompressionMode.Decompress)) { GZipRun(unzip, output); }
				unZipResult = true;
			}
			catch (InvalidDataException eID)
			{
				new PCMToolMessage("GZip error: The file being read contains invalid data.", Category.Failure);
				throw eID;
			}
			catch (FileNotFoundException eFNFD)
			{
				new PCMToolMessage("GZip error: The file specified was not found.", Category.Failure);
				throw eFNFD;
			}
			catch (ArgumentException eArgE)
			{
				new PCMToolMessage("GZip error: The file path is a zero-length string, contains only white space, or contains one or more invalid characters.", Category.Failure);
				throw eArgE;
			}
			catch (PathTooLongException ePTLE)
			{
				new PCMToolMessage("GZip error: The specified path, file name, or both exceed the system-defined maximum length. For example, on Windows-based platforms, paths must be less than 248 characters, and file names must be less than 260 characters.", Category.Failure);
				throw ePTLE;
			}
			catch (DirectoryNotFoundException eDNFE)
			{
				new PCMToolMessage("GZip error: The specified path is invalid, such as being on an unmapped drive.", Category.Failure);
				throw eDNFE;
			}
			catch (IOException eIOE)
			{
				new PCMToolMessage("GZip error: An I/O error occurred while opening the file.", Category.Failure);
				throw eIOE;
			}
			catch (UnauthorizedAccessException eUAE)
			{
				new PCMToolMessage("GZip error: Path specified a file that is read-only, the path is a directory, or caller does not have the required permissions.", Category.Failure);
				throw eUAE;
			}
			catch (IndexOutOfRangeException ex)
			{
				new PCMToolMessage("GZip error: You must provide parameters for GZIP.", Category.Failure);
				throw ex;
			}

			catch (Exception ex)
			{
				new PCMToolMessage("GZip error: " + ex.Message, Category.Failure);
				throw ex;
			}
			finally
			{
				if (input != null) input.Close();
				if (output != null) output.Close();
			}
			return unZipResult;
		}

		/// <summary>
		/// Copies until Read returns 0, which marks the end of the stream, using a 4096-byte
		/// buffer. Only the i bytes actually read are written, so a short last chunk is not padded
		/// with old buffer contents.
		/// </summary>
		private static void GZipRun(System.IO.Stream input, System.IO.Stream output)
		{
			byte[] b = new byte[4096];
			int i;
			while ((i = input.Read(b, 0, b.Length)) != 0)
			{
				output.Write(b, 0, i);
			}
		}

		#endregion

        /// <summary>
        /// Builds the order code by joining the inner text of each /IED/HWComposition/Position node
        /// in document order. Any value of exactly five characters is cut to its first three, so
        /// "ABCDE" followed by "12" gives "ABC12". If the file does not exist, a localized failure
        /// message is posted and an empty string is returned. Load or XPath errors are reported and
        /// rethrown.
        /// </summary>
        public string GetOrderCodeFrmHWCompos(IPCMNavigatorStructureObject nso, string hwComposFile)
        {
            XmlDocument document = null;
            XmlNodeList nodeList = null;
            StringBuilder strbld = null;
            string nodeInnerText = string.Empty;
            string xpath = string.Empty;
            string orderCode = string.Empty;

            try
            {
                if (File.Exists(hwComposFile))
                {
                    document = new XmlDocument();
                    document.PreserveWhitespace = false;
                    document.Load(hwComposFile);
                    xpath = "/IED/HWComposition/Position";
                    nodeList = document.SelectNodes(xpath);
                    strbld = new StringBuilder();
                    foreach (XmlNode node in nodeList)
                    {
                        nodeInnerText = node.InnerText;
                        // Only values of length five are cut; values of every other length are
                        // appended whole.
                        if (nodeInnerText.Length == 5)
                            nodeInnerText = nodeInnerText.Substring(0, 3);
                        strbld.Append(nodeInnerText);   
                    }
                    orderCode = strbld.ToString();
                }
                else
                {
                    //279158: ConPackUtilities - Yes Option throws error if .HWComposition.xml file is not found - 3U#4
                    new PCMToolMessage(localizationResourceManager.GetString("getOrderCodeFrmHWComposFailure"), Category.Failure);
                }

            }
            catch (Exception ex)
            {
                orderCode = string.Empty;
                new PCMToolMessage("GetOrderCodeFrmHWCompos: " + ex.Message, Category.Failure);
                throw ex;
            }
            finally
            {
                // Runs on success and on failure, letting the UI process pending window messages
                // while the XML work holds the calling thread.
                Application.DoEvents();
            }

            return orderCode;
        }

        //Start :  279263 [ConPackUtilities - DA project not created from same IED after switching from an other IED].
        public static bool IsValidMAC(string macAddress)
        {
            string mac;
            bool isValid = false;
            if (macAddress.Length <= 17)
            {
                Regex regexMAC = new Regex("([0-9a-fA-F][0-9a-fA-F]-){5}([0-9a-fA-F][0-9a-fA-F])", RegexOptions.IgnoreCase);
                Match mtchMAC = regexMAC.Match(macAddress);
                // When nothing matches, Groups[0].Value is an empty string, so its length of 0
                // leads to false.
                mac = mtchMAC.Groups[0].Value;

                if (mac.Length == 17)
                {
                    isValid = true;
                }
            }

            return isValid;

        }

        /// <summary>
        /// Returns the text of the first /IED/GeneralInfo/P element whose name attribute is
        /// MAC-Address, with dots turned into hyphens, so "00.1A.2B.3C.4D.5E" becomes
        /// "00-1A-2B-3C-4D-5E". It falls back to "00-00-00-00-00-00" if the file is missing or the
        /// value fails IsValidMAC, and in both cases it posts a failure message.
        /// </summary>
        public string GetMacAddressFrmHWCompos(IPCMNavigatorStructureObject nso, string hwComposFile)
        {
            XmlDocument document = null;
            XmlNodeList nodeList = null;
            StringBuilder strbld = null;
            string nodeInnerText = string.Empty;
            string xpath = string.Empty;
            string macaddress = "00-00-00-00-00-00";

            try
            {
                if (File.Exists(hwComposFile))
                {
                    document = new XmlDocument();
                    document.PreserveWhitespace = false;
                    document.Load(hwComposFile);
                    xpath = "/IED/GeneralInfo/P[@name='MAC-Address']";
                    nodeList = document.SelectNodes(xpath);
                    strbld = new StringBuilder();
                    // The loop stops at the first matching node, so later MAC-Address entries are
                    // ignored. If there are no matches, the default all-zero value stays and still
                    // passes validation.
                    foreach (XmlNode node in nodeList)
                    {
                        nodeInnerText = node.InnerText;
                        if (nodeInnerText !=null)
                        {
                            macaddress = node.InnerText.ToString();
                            break;
                        }

                    }
                    // The replace happens before validation, because IsValidMAC accepts only the
                    // hyphen form.
                    macaddress = macaddress.Replace(".", "-");

                    //Start :279663: Modbus TCP IED-7SJ63 error while creating modbus slave channels : Changes to handle invalid MAC Address.
                    if (!IsValidMAC(macaddress))
                    {
                        macaddress = "00-00-00-00-00-00";
                        new PCMToolMessage("getMacAddressFrmHWComposFailure: Invalid Mac Address ", Category.Failure);
                    }
                    //End :279663.
                }
                else
                {
                    new PCMToolMessage(localizationResourceManager.GetString("getMacAddressFrmHWComposFailure"), Category.Failure);
                }

            }
            catch (Exception ex)
            {
                macaddress = "00-00-00-00-00-00";
                new PCMToolMessage("GetMacAddressFrmHWCompos: " + ex.Message, Category.Failure);
                throw ex;
            }
            finally
            {
                Application.DoEvents();
            }

            return macaddress;
        }
		//End : 279263.
		
        #region Init CDS with Factory Configuration

        public bool PopulateCDSWithPreConfiguration(IPCMNavigatorStructureObject nso, List<string> blockNames, string housingName, string fileLocation, IApplication targetApp, bool store, bool useExtrefs)
        {
            IIED hwMods;
            IApplication fncsApp;

            string adFileLocation = "";
            string deviceFileLocation = "";
            string adFilePath = null;

            // Holds each block type once, in first-seen order: the caller's names first, then the
            // PDS mandatory functions, then the related logical nodes added by
            // AddRelatedLNsToFBList.
            List<string> blockTypesUsed = new List<string>();

            // For determining the correct FB order in the CDS structure:
            Dictionary<string, int> fbOrderList = new Dictionary<string, int>();
            Dictionary<string, int> wrkShtOrderList = new Dictionary<string, int>();

            // For determining the correct desc container:
            Dictionary<string, string> descCntList = new Dictionary<string, string>();

            // For SMT:
            Dictionary<string, int> fbInputOrderList = new Dictionary<string, int>();
            Dictionary<string, int> fbOutputOrderList = new Dictionary<string, int>();
            List<string> finalCells = new List<string>();
            Dictionary<string, string> finalCellDescs = new Dictionary<string, string>();

            List<string> mandatoryFunctionsOfPDS = new List<string>();

            this._kernelVersion = nso.Kernel.PCMFrameVersion;

            foreach (string blockItem in blockNames)
            {
                if (!blockTypesUsed.Contains(blockItem))
                {
                    blockTypesUsed.Add(blockItem);
                }
            }

            try
            {
                //If provided, adjusted file path received in {file location}. 
                //Save temporarily, use and remove if possible
                if (fileLocation != null)
                {
                    // Drops the last four characters, which are taken to be an extension, and adds
                    // "_temp.xml", so "C:\cfg\dev.xml" gives "C:\cfg\dev_temp.xml". fileLocation
                    // therefore needs at least four characters. Any old temp file is deleted
                    // first, because File.Copy without overwrite throws when the target exists.
                    adFilePath = fileLocation.Substring(0, fileLocation.Length - 4) + "_temp.xml";
                    if (File.Exists(adFilePath)) File.Delete(adFilePath);
                    File.Copy(fileLocation, adFilePath);
                }
                if (adFilePath == null)
                {
                    adFileLocation = GetADFilePath(nso);
                }
                else
                {
                    adFileLocation = adFilePath;
                }


                //Get desc containers from the CID/IID/SCD file of the IED
                string configLocation = adFileLocation;
                // The Substation children are captured before pruning so they can be put back into
                // the device file later. While CRW is ongoing they are taken from the current
                // device file instead of the AD file.
                if (IsCRWOngoing(nso)) configLocation = GetDeviceFilePath(nso);
                XmlDocument xmlDescConts = Xml_GetSclData(configLocation, "//Substation/*");

                //Get mandatory functions from PDS
                mandatoryFunctionsOfPDS = GetMandatoryFunctionsFromPDS(nso);
                foreach (string pdsBlockItem in mandatoryFunctionsOfPDS)
                {
                    if (!blockTypesUsed.Contains(pdsBlockItem))
                    {
                        blockTypesUsed.Add(pdsBlockItem);
                    }
                }
                //Get corresponding logical nodes from PDS
                AddRelatedLNsToFBList(nso, ref blockTypesUsed);

                //Since .ADFILE.XML file history adds another version to the container even if it was exist,
                //Cannot clean the .ADFILE.XML from nsos but we have to take the .ADFILE.XML from the correct history! 
                GetADFilePath(nso);
                // deviceFileLocation is only known after this call, and every later file step
                // works on it.
                PruneADFile(nso, adFileLocation, blockTypesUsed, out deviceFileLocation);

                //Split dataset by modules and remove the dataset from the temprary ad file
                Version iedVersion = Version.Parse(GetIEDVersion(nso));
                if (iedVersion == new Version(1, 2))
                {
                    SplitDSsByModules(nso, deviceFileLocation, blockTypesUsed);
                    RemoveDataSetsFrmTmpTypeDataFiles(adFileLocation);
                    RemoveDataSetsFrmTmpTypeDataFiles(fileLocation);
                }
                if (iedVersion > new Version(1, 2))
                {
                    string configurationFilePath = GetConfigurationFilePath(nso);
                    DataSetSplitter dataSetSplitter = new DataSetSplitter();
                    dataSetSplitter.CurrentIEDVersion = GetIEDVersion(nso);
                    dataSetSplitter.SplitDataSets(nso, GetLNFDMappingsFromPDS(nso), configurationFilePath, deviceFileLocation, DEFAULT_IED_NAME);
                   
                    RemoveDataSetsFrmTmpTypeDataFiles(adFileLocation);
                    RemoveDataSetsFrmTmpTypeDataFiles(fileLocation);
                    
                    //Create Signal definition file.
                    StructuredDSValidator structDSValidator = new StructuredDSValidator();
                    structDSValidator.CreateSignalsFile(nso, deviceFileLocation, DEFAULT_IED_NAME);
                }



                //If requested, switch the current device configuration to the one configured.
                SetDeviceFilePath(nso, deviceFileLocation);
                // The device file path is switched before the optional import, so the import and
                // later lookups see the pruned file.
                if (store) ImportToPCM(nso, deviceFileLocation);

                //Create HW modules IEDORGRP
                if (store || IsCRWOngoing(nso))
                {
                    hwMods = this.CreateHWModules(nso, blockTypesUsed, housingName,
                                                  "Large");
                }
                else
                {
                    IPCMConfigurationDataServer CDSCommunication = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
                    hwMods = CDSCommunication.GetRootIEDObject(nso);
                }

                // Replaces the Substation children of the pruned device file with those captured
                // at the start, then saves the file in place. When nothing was captured, the file
                // is loaded and saved again unchanged.
                if (IsGDEAvailable(nso))
                {
                    //Restore the desc containers from the CID/IID/SCD file of the IED
                    XmlDocument deviceFile = new XmlDocument();
                    deviceFile.Load(deviceFileLocation);
                    if (xmlDescConts != null)
                        Xml_ReplaceSclData(ref deviceFile, xmlDescConts, "//Substation/*", null);

                    deviceFile.Save(deviceFileLocation);
                    deviceFile = null;
                    xmlDescConts = null;
                }

                //Create function blocks and data bindings
                //function names

                List<string> conversionList = GetConversionFunctions(GetADFilePath(nso));
                // Fills the order and description maps from the original fileLocation, not the
                // temp copy. CreateFunctions then uses those maps to place function blocks,
                // worksheets and SMT inputs and outputs.
                FillFunctionInfoFromFile(fileLocation, ref fbOrderList, ref wrkShtOrderList, ref descCntList, ref fbInputOrderList, ref fbOutputOrderList, ref finalCells, ref finalCellDescs);

                fncsApp = CreateFunctions(nso, blockTypesUsed, housingName, targetApp,
                                          conversionList, fbOrderList,
                                          wrkShtOrderList, descCntList, fbInputOrderList,
                                          fbOutputOrderList, finalCells, finalCellDescs);

                ReadApplicationFromIEDToCDS(adFileLocation, hwMods, fncsApp, true, useExtrefs, nso, conversionList);

                try
                {
                    // Removing the temp copy is best effort. A failure here is reported but does
                    // not stop the store or the true result. When no temp file was made,
                    // adFilePath is null and File.Exists returns false.
                    if (File.Exists(adFilePath)) File.Delete(adFilePath);
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(String.Format("PopulateCDSWithPreConfiguration : {0}", ex.Message), Category.Failure);
                }

                if (store) StoreCDS(nso);

                RecordModificationTime(nso);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Populating CDS in ConPackUtilities failed. " + ex.Message, Category.Failure);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Follows the same sequence as the overload above, with three differences. It reports
        /// progress as step n of 11 through OnReportProgressEvent. It passes fileLocation rather
        /// than the configuration file path to DataSetSplitter. After storing, it reads the ACT
        /// layout file when that path is given and exists.
        /// </summary>
        public bool PopulateCDSWithPreConfiguration(IPCMNavigatorStructureObject nso, List<string> blockNames, string housingName, string fileLocation, string actLayoutFilePath, IApplication targetApp, bool store, bool useExtrefs, System.Threading.SynchronizationContext uiThreadContext)
        {
            IIED hwMods;
            IApplication fncsApp;

            string adFileLocation = "";
            string deviceFileLocation = "";
            string adFilePath = null;

            List<string> blockTypesUsed = new List<string>();

            // For determining the correct FB order in the CDS structure:
            Dictionary<string, int> fbOrderList = new Dictionary<string, int>();
            Dictionary<string, int> wrkShtOrderList = new Dictionary<string, int>();

            // For determining the correct desc container:
            Dictionary<string, string> descCntList = new Dictionary<string, string>();

            // For SMT:
            Dictionary<string, int> fbInputOrderList = new Dictionary<string, int>();
            Dictionary<string, int> fbOutputOrderList = new Dictionary<string, int>();
            List<string> finalCells = new List<string>();
            Dictionary<string, string> finalCellDescs = new Dictionary<string, string>();

            List<string> mandatoryFunctionsOfPDS = new List<string>();

            bool result = false;

            this._kernelVersion = nso.Kernel.PCMFrameVersion;

            foreach (string blockItem in blockNames)
            {
                if (!blockTypesUsed.Contains(blockItem))
                {
                    blockTypesUsed.Add(blockItem);
                }
            }

            // Step 1 is reported before the try, so a listener sees it even when the run fails at
            // once. A failure stops the reports without a final 11 of 11.
            OnReportProgressEvent(1, 11);

            try
            {
                //If provided, adjusted file path received in {file location}. 
                //Save temporarily, use and remove if possible
                if (fileLocation != null)
                {
                    adFilePath = fileLocation.Substring(0, fileLocation.Length - 4) + "_temp.xml";
                    if (File.Exists(adFilePath)) File.Delete(adFilePath);
                    File.Copy(fileLocation, adFilePath);
                }
                if (adFilePath == null)
                {
                    adFileLocation = GetADFilePath(nso);
                }
                else
                {
                    adFileLocation = adFilePath;
                }


                //Get desc containers from the CID/IID/SCD file of the IED
                string configLocation = adFileLocation;
                if (IsCRWOngoing(nso)) configLocation = GetDeviceFilePath(nso);
                XmlDocument xmlDescConts = Xml_GetSclData(configLocation, "//Substation/*");

                OnReportProgressEvent(2, 11);

                //Get mandatory functions from PDS
                mandatoryFunctionsOfPDS = GetMandatoryFunctionsFromPDS(nso);
                foreach (string pdsBlockItem in mandatoryFunctionsOfPDS)
                {
                    if (!blockTypesUsed.Contains(pdsBlockItem))
                    {
                        blockTypesUsed.Add(pdsBlockItem);
                    }
                }
                //Get corresponding logical nodes from PDS
                AddRelatedLNsToFBList(nso, ref blockTypesUsed);

                //Since .ADFILE.XML file history adds another version to the container even if it was exist,
                //Cannot clean the .ADFILE.XML from nsos but we have to take the .ADFILE.XML from the correct history! 
                GetADFilePath(nso);
                OnReportProgressEvent(3, 11);
                PruneADFile(nso, adFileLocation, blockTypesUsed, out deviceFileLocation);

                OnReportProgressEvent(4, 11);

                //Split dataset by modules and remove the dataset from the temprary ad file
                Version iedVersion = Version.Parse(GetIEDVersion(nso));
                if (iedVersion == new Version(1, 2))
                {
                    SplitDSsByModules(nso, deviceFileLocation, blockTypesUsed);
                    RemoveDataSetsFrmTmpTypeDataFiles(adFileLocation);
                    RemoveDataSetsFrmTmpTypeDataFiles(fileLocation);
                }
                if (iedVersion > new Version(1, 2))
                {
                    DataSetSplitter dataSetSplitter = new DataSetSplitter();
                    dataSetSplitter.CurrentIEDVersion = GetIEDVersion(nso);
                    dataSetSplitter.SplitDataSets(nso, GetLNFDMappingsFromPDS(nso), fileLocation, deviceFileLocation, DEFAULT_IED_NAME);

                    RemoveDataSetsFrmTmpTypeDataFiles(adFileLocation);
                    RemoveDataSetsFrmTmpTypeDataFiles(fileLocation);

                    //Create Signal definition file.
                    StructuredDSValidator structDSValidator = new StructuredDSValidator();
                    structDSValidator.CreateSignalsFile(nso, deviceFileLocation, DEFAULT_IED_NAME);
                }

                OnReportProgressEvent(5, 11);

                //If requested, switch the current device configuration to the one configured.
                SetDeviceFilePath(nso, deviceFileLocation);
                if (store)
                {
                    // Send blocks until ImportToPCM has run on the thread that owns
                    // uiThreadContext. This keeps the import ordered before hardware module
                    // creation. If the context is null while store is true, the call throws and
                    // the method returns false.
                    uiThreadContext.Send(
                        delegate (object state)
                        {
                            ImportToPCM(nso, deviceFileLocation);
                        }, null);
                }

                OnReportProgressEvent(6, 11);

                //Create HW modules IEDORGRP
                if (store || IsCRWOngoing(nso))
                {
                    hwMods = this.CreateHWModules(nso, blockTypesUsed, housingName,
                                                  "Large");
                }
                else
                {
                    IPCMConfigurationDataServer CDSCommunication = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
                    hwMods = CDSCommunication.GetRootIEDObject(nso);
                }

                OnReportProgressEvent(7, 11);

                if (IsGDEAvailable(nso))
                {
                    //Restore the desc containers from the CID/IID/SCD file of the IED
                    XmlDocument deviceFile = new XmlDocument();
                    deviceFile.Load(deviceFileLocation);
                    if (xmlDescConts != null)
                        Xml_ReplaceSclData(ref deviceFile, xmlDescConts, "//Substation/*", null);

                    deviceFile.Save(deviceFileLocation);
                    deviceFile = null;
                    xmlDescConts = null;
                }

                OnReportProgressEvent(8, 11);

                //Create function blocks and data bindings
                //function names

                List<string> conversionList = GetConversionFunctions(GetADFilePath(nso));

                OnReportProgressEvent(9, 11);

                FillFunctionInfoFromFile(fileLocation, ref fbOrderList, ref wrkShtOrderList, ref descCntList, ref fbInputOrderList, ref fbOutputOrderList, ref finalCells, ref finalCellDescs);

                fncsApp = CreateFunctions(nso, blockTypesUsed, housingName, targetApp,
                                          conversionList, fbOrderList,
                                          wrkShtOrderList, descCntList, fbInputOrderList,
                                          fbOutputOrderList, finalCells, finalCellDescs);

                OnReportProgressEvent(10, 11);

                ReadApplicationFromIEDToCDS(adFileLocation, hwMods, fncsApp, true, useExtrefs, nso, conversionList);

                try
                {
                    if (File.Exists(adFilePath)) File.Delete(adFilePath);
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(String.Format("PopulateCDSWithPreConfiguration : {0}", ex.Message), Category.Failure);
                }

                if (store) StoreCDS(nso);

                // The layout reader is disposed right after reading. The layout is read only after
                // StoreCDS, so it applies to the stored data.
                if (!string.IsNullOrEmpty(actLayoutFilePath) && File.Exists(actLayoutFilePath))
                {
                    using (ACTLayoutReader actReader = new ACTLayoutReader(nso))
                    {
                        result = actReader.ReadACTLayout(actLayoutFilePath);
                    }
                }

                RecordModificationTime(nso);

                OnReportProgressEvent(11, 11);

                // Success is reported once every step above completes without throwing, whatever
                // ReadACTLayout returned.
                result = true;
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Populating CDS in ConPackUtilities failed. " + ex.Message, Category.Failure);
                return false;
            }

            return result;
        }

        /// <summary>
        /// Adds to newBlockNames each FD attribute value found on the children of /SCL/IED/Private
        /// elements of type tACT, when it contains a dot and is not already listed. "Mod1.FB2" is
        /// added; "FB2" is not. Loading the document happens outside the try, so a missing or
        /// malformed file throws to the caller. Errors while walking the nodes only post an
        /// "Invalid XML" message, and names added before the error stay in the list.
        /// </summary>
        private void AddSystemFunctions(ref List<string> newBlockNames, string logicFileLocation)
        {
            XmlDocument document = new XmlDocument();
            document.Load(logicFileLocation);

            //Linked List configurations
            string xpath = "/SCL/IED/Private[@type = 'tACT']";
            string blockItem = "";

            try
            {
                foreach (XmlNode intertaskBlock in XMLHandler.GetXPathNodes(document, xpath))
                {
                    foreach (XmlNode block in intertaskBlock.ChildNodes)
                    {
                        if (block.Attributes["FD"] != null)
                        {
                            blockItem = block.Attributes["FD"].Value;
                            if (blockItem.Contains("."))
                            {
                                if (!newBlockNames.Contains(blockItem))
                                {
                                    newBlockNames.Add(blockItem);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Invalid XML. " + ex.Message, Category.Failure);
            }
        }
		
		#region Write the functions to CDS

        /// <summary>
        /// Sets the order only on worksheets that also implement IWorksheet_v2; others are returned
        /// unchanged. The order comes from wrkShtOrderList under worksheetInfo.Key, so a missing
        /// key throws KeyNotFoundException. The same worksheet instance is returned, which allows
        /// the call to be chained.
        /// </summary>
        private IWorksheet SetWorkSheetOrder(IWorksheet worksheet, Dictionary<string, int> wrkShtOrderList, KeyValuePair<string,int> worksheetInfo)
        {
           if(worksheet is IWorksheet_v2)
           {
               CastWorkSheetTo_v2(worksheet).WorksheetOrder = wrkShtOrderList[worksheetInfo.Key];
           }

           return worksheet;
        }
        #endregion
		
        #endregion

    }
}
