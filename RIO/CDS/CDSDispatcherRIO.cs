using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
	/// <summary>
	/// Represents an RIO dispacher for CDS activities.
	/// </summary>
	public class CDSDispatcherRIO : IPCMConfigurationDispatcher
	{
		#region Constants
		private const string ACT_DESC_PATH = "ACT";
		private const string ACT_FILE_NAME = "ACTTypes.xml";
		private const string ACT_DEFAULT_NAME = "Default.xml";
		private string _typeDefPath = null;
		private string _basicConfFilePath = null;
		private string _deviceConfFilePath = null;
		private string _deviceSpecConfFilePath = null;
		public const string APPLICATION_DESIGNS_PATH = "Application Designs";
		#endregion

		#region Private fields
		private static ResourceManager localizationResourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.CDSDispatcher.Dyn_CSDDispatcher", Assembly.GetExecutingAssembly());
		#endregion Private fields

		#region IPCMConfigurationDispatcher Members

		/// <summary>
		/// Compiles the application to a configuration file.
		/// </summary>
		/// <param name="appl">The application to compile.</param>
		/// <param name="currentIED">The current internal electronic device.</param>
		/// <returns>Returns true if successful else throws. Parameter currentIED must not be null.</returns>
		public bool CompileApplication(IApplication appl, IIED currentIED)
		{
			throw new Exception(localizationResourceManager.GetString("MethodNotImplemented"));
		}

		/// <summary>
		/// Reads the configuration of the application in the internal electronic device.
		/// </summary>
		/// <param name="emptyApp">The application to read.</param>
		/// <param name="currentIED">The current device.</param>
		/// <returns>Returns true if successful otherwise false.</returns>
		public bool ReadApplicationFromIED(ref IApplication emptyApp, ref IIED currentIED)
		{
			throw new Exception(localizationResourceManager.GetString("MethodNotImplemented"));
		}

		/// <summary>
		/// Reads the configuration of the display in the internal electronic device.
		/// </summary>
		/// <param name="display">The display to read.</param>
		/// <param name="currentIED">The current device.</param>
		/// <returns>Returns true if successful otherwise false.</returns>
		public bool ReadDisplayConfigurationFromIED(ref IDisplay display, ref IIED currentIED)
		{
			throw new Exception(localizationResourceManager.GetString("MethodNotImplemented"));
		}

		/// <summary>
		/// Reads the configuration for the hardware modules of the internal electronic device.
		/// </summary>
		/// <param name="currentIED">The IED</param>
		/// <returns>Returns true if succsessful otherwise false.</returns>
		public bool ReadHWModuleConfigurationFromIED(ref IIED currentIED)
		{
			throw new Exception(localizationResourceManager.GetString("MethodNotImplemented"));
		}

		/// <summary>
		/// Writes the application to the internal electronic device.
		/// </summary>
		/// <param name="appl">The application to write.</param>
		/// <param name="currentIED">The current device.</param>
		/// <returns>Returns true if successful otherwise false.</returns>
		public bool WriteApplicationToIED(IApplication appl, IIED currentIED)
		{
			throw new Exception(localizationResourceManager.GetString("MethodNotImplemented"));
		}

		/// <summary>
		/// Writes the configuration of the display to the internal electronic device.
		/// </summary>
		/// <param name="display">The display to write to.</param>
		/// <param name="currentIED">The current device.</param>
		/// <returns>Returns true if successful otherwise false.</returns>
		public bool WriteDisplayConfigurationToIED(IDisplay display, IIED currentIED)
		{
			throw new Exception(localizationResourceManager.GetString("MethodNotImplemented"));
		}

		/// <summary>
		/// Reads the configuration of the application in the internal electronic device.
		/// </summary>
		/// <param name="IEDnso">The navigator structure object of the IED.</param>
		/// <param name="emptyApp">The application to read.</param>
		/// <returns>Returns true if successful otherwise false.</returns>
		public bool ReadApplicationFromIED(IPCMNavigatorStructureObject IEDnso, IApplication emptyApp)
		{
			bool result = false;
			OpenFileDialog openFileDialog = new OpenFileDialog();
			string localIEDActPresent = string.Empty;
			string userName = ConPackUtilitiesRIO.FTP_USER_NAME;
			string password = ConPackUtilitiesRIO.FTP_PASSWORD;
			CommunicationHelper comm = new CommunicationHelper(IEDnso);
			string localIEDDescFile = string.Empty;
			try
			{
				localIEDDescFile = ConPackUtilitiesRIO.GetADFilePath(IEDnso);
				// The local copy is named from the device GUID and the parent station caption, so
				// each device in each station gets its own file next to the AD file.
				localIEDDescFile = Path.Combine(Path.GetDirectoryName(localIEDDescFile), IEDnso.GuidValue.ToString() + "_" + ConPackUtilitiesRIO.GetParentNso(IEDnso, DataStructureObjectType.Station).Caption + ".xml");
				// Old copies are removed first so that the File.Exists check further down only
				// sees a file produced by this read.
				if (File.Exists(localIEDDescFile))
					File.Delete(localIEDDescFile);
				// configsum.xml in the same folder is also removed here, as in
				// HasIEDConfigurationChanged.
				string configSumFile = Path.Combine(Directory.GetParent(localIEDDescFile).FullName, "configsum.xml");
				if (File.Exists(configSumFile))
					File.Delete(configSumFile);
				bool successRead = false;
				long startTicks = DateTime.Now.Ticks;//Tick count for debug messages.
				new PCMToolMessage("TIME CONSUMPTION: Starting to read file from device in CSD dispatcher.", Category.Caching);//Begin debug print
				try
				{
					if (comm.IsDeviceOnline(IEDnso) == true)
					{
						result = comm.OpenFTPConnection(IEDnso, ref userName, ref password, ConPackUtilitiesRIO.ConnPackDispatcher.CDSDispatcher, false);
						if (result)
						{
							result = comm.ReadFileFromIED(IEDnso, localIEDDescFile, userName, password, false);
						}
						// Marks that an online attempt was made even if the FTP open or file read
						// returned false; result carries the actual outcome.
						successRead = true;
					}
					else
					{
						result = false;
					}
				}
				catch (Exception ex)
				{
					new PCMToolMessage("FTP read failed. " + ex.Message, Category.Caching);
					result = false;
				}
				finally
				{
					// FTPClose runs whether the read succeeded or threw, so the connection is not
					// left open.
					if (comm != null)
					{
						comm.FTPClose();
					}
				}
				long endTicks = (DateTime.Now.Ticks - startTicks) / TimeSpan.TicksPerMillisecond;//Calculate in milliseconds.
				new PCMToolMessage("TIME CONSUMPTION: Reading file from device ready. Took " + endTicks + "ms.", Category.Caching);//End debug print
				// The manual file pick is offered only in debug mode; outside it a failed read
				// just returns false.
				if (!result && IEDnso.Kernel.DebugModeEnabled)
				{
					new PCMToolMessage(localizationResourceManager.GetString("readFailed"), Category.Error);
					new PCMToolMessage(localizationResourceManager.GetString("commInstructions"), Category.Information);//Automatic read from SMT failed, initiate manual procedure.
					MessageBox.Show(localizationResourceManager.GetString("SMTFileManually"), localizationResourceManager.GetString("readConf"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					openFileDialog.CheckFileExists = true; 
					openFileDialog.CheckPathExists = true;
					openFileDialog.Title = localizationResourceManager.GetString("readDevSpec");
					openFileDialog.Filter = "Device AD file (*.xml)|*.xml";
					openFileDialog.ShowHelp = true;
					if (openFileDialog.ShowDialog() == DialogResult.OK)
					{
						localIEDActPresent = openFileDialog.FileName;
						// Overwrites the per-device local file so the parsing below treats a
						// picked file the same as one read over FTP.
						File.Copy(localIEDActPresent, localIEDDescFile, true);
						result = true;
						ConPackUtilitiesRIO manipulator = new ConPackUtilitiesRIO();
						string frontPortIP = "";
						frontPortIP = comm.GetIPAddress(IEDnso);
						string adfile = ConPackUtilitiesRIO.GetADFilePath(IEDnso);
						// If the stored AD file path no longer points to a file, it is reset to
						// pc00_complete.xml in the description file directory.
						if (!File.Exists(adfile))
							ConPackUtilitiesRIO.SetADFilePath(IEDnso, Path.Combine(ConPackUtilitiesRIO.GetDescriptionFileDirectory(IEDnso), "pc00_complete.xml"));
					}
					else
						throw new Exception(localizationResourceManager.GetString("readingConfFileFailed"));//No file to be read chosen, exit function.
				}
				if (File.Exists(localIEDDescFile))
				{
					ConPackUtilitiesRIO manipulator = new ConPackUtilitiesRIO();
					List<string> tempstr = new List<string>();
					// Fallback type name used when the object type name cannot be read.
					string ied_type = "REF615";
					try {
						ied_type = IEDnso.PCMObjectType.Name;
					}
					catch { }
					// If device has a tACT block, then the device has ACT available to read and the file (AD or SCL) is parsed through.
					tempstr = manipulator.GetDeviceBlockNamesFromtACTPrivate(localIEDDescFile);
					// Only parses the file into the application when it holds at least one
					// non-empty tACT block name and the FTP read or manual pick left result true;
					// otherwise the application is left untouched.
					if ((tempstr != null) && (tempstr.Count > 0 && !String.Equals(tempstr[0], string.Empty)) && result)
					{
						result = manipulator.ReadConfigurationFromtACTToCDS(IEDnso, ied_type, localIEDDescFile, emptyApp);
						ConPackUtilitiesRIO.SetDeviceFilePath(IEDnso, localIEDDescFile);
					}
					if (successRead)
					{
						// Set only after a real online read, so a file picked by hand does not
						// mark the device configuration as current.
						emptyApp.IED.LastModification = DateTime.Now;//Set change detection time to now, so new ACT is read on next selection instead of prompting for update
					}
					new PCMToolMessage("TIME CONSUMPTION: SMT will now store CDS data. Next job ready message signals when store is ready.", Category.Caching);
				}//else disconnect or not succesfull read with smt
			}
			catch (Exception ex)
			{
				new PCMToolMessage(ex.Message, Category.Caching);
				// Logs the message and rethrows the original exception so callers still see the
				// failure.
				throw;
			}
			return result;
		}

		/// <summary>
		/// Reads the configuration of the display in the internal electronic device.
		/// </summary>
		/// <param name="IEDnso">The navigator structure object of the IED.</param>
		/// <param name="display">The display to read.</param>
		/// <param name="currentIED">The current device.</param>
		/// <returns>Returns true if successful otherwise false.</returns>
		public bool ReadDisplayConfigurationFromIED(IPCMNavigatorStructureObject IEDnso, IDisplay display, IIED currentIED)
		{
			bool result = false;
			bool success = true;
			String filePath = ConPackUtilitiesRIO.GetDeviceFilePath(IEDnso);
			string userName = "";
			string password = "";
			if (IEDnso == null)
				throw new PCMToolException(localizationResourceManager.GetString("nsoNull"), Category.Critical);
			ConPackUtilitiesRIO manipulator = new ConPackUtilitiesRIO();
			CommunicationHelper comm = new CommunicationHelper(IEDnso);
			List<string> content = new List<string>();

			// The classic read runs only when no CRW operation is ongoing; during CRW only the FTP
			// connection is opened.
			if (!ConPackUtilitiesRIO.IsCRWOngoing(IEDnso))
			{
				#region Clasic mode HMI read
				// Offline in debug mode lets the user pick a local file; offline outside debug
				// mode throws; online reads over FTP.
				if (comm.IsDeviceOnline(IEDnso) == false && IEDnso.Kernel.DebugModeEnabled)
				{
					try
					{
						// Call OpenFileDialog with initial folder
						OpenFileDialog openFileDialog = new OpenFileDialog();
						openFileDialog.InitialDirectory = "C:\\PCMDataBases\\FIConPackImportedCID";
						openFileDialog.Title = localizationResourceManager.GetString("ReadSLDFileFromRE_615Relay");
						openFileDialog.Filter = string.Format("gz {0} (*.gz)|*.gz|xml files (*.xml)|*.xml|All files (*.*)|*.*", localizationResourceManager.GetString("Files"));
						openFileDialog.FilterIndex = 1;
						openFileDialog.RestoreDirectory = true;

						// Return user selected filepath
						if (openFileDialog.ShowDialog() == DialogResult.OK)
						{
							filePath = openFileDialog.FileName;
							result = true;

							// Extract given zip file
							string extractedFileName = null;
							// Only files ending exactly in .gz are decompressed; any other pick is
							// used as it is.
							if (Path.GetExtension(openFileDialog.FileName) == ".gz")
							{
								result = ConPackUtilitiesRIO.GZipDecompress(filePath, out extractedFileName);
							}
							else
							{
								extractedFileName = openFileDialog.FileName;
							}

							// Check if extraction was successfull and stop if not
							if (result)
							{
								filePath = extractedFileName;
							}
							else
							{
								MessageBox.Show(String.Format("{0}: ", localizationResourceManager.GetString("UnzipFailed")) + openFileDialog.FileName + ".", localizationResourceManager.GetString("InvalidGzFile"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
						}
					}
					catch (Exception ex)
					{
						throw new PCMToolException(ex.Message);
					}
				}
				else if (comm.IsDeviceOnline(IEDnso) == false)
					throw new PCMToolException(localizationResourceManager.GetString("deviceOffline"), Category.Error);//Not valid IED
				else
				{
					result = comm.OpenFTPConnection(IEDnso, ref userName, ref password, ConPackUtilitiesRIO.ConnPackDispatcher.HMIDispatcher, false);
					// A failed FTP open returns false at once without reading or closing.
					if (!result)
						return result;
					filePath = Path.Combine(ConPackUtilitiesRIO.GetADFileDirectory(IEDnso), "tempRE_615.xml");
					// The read outcome goes into success; result stays true from the open, so the
					// close below always runs before the failure check.
					success = comm.ReadFileFromIED(IEDnso, filePath, userName, password, false);
					if (result)
					{
						if (comm != null)
						{
							comm.FTPClose();
						}
					}
					if (!success)
					{
						comm = null;
						throw new PCMToolException(localizationResourceManager.GetString("readingDispConfFailed"), Category.Error);
					}
				}
				#endregion Classic mode HMI read
			}
			else
			{
				#region ConPackRIO mode HMI read
				success = comm.OpenFTPConnection(IEDnso, ref userName, ref password, ConPackUtilitiesRIO.ConnPackDispatcher.CDSDispatcher, false);
				#endregion ConPackRIO mode HMI read
			}
			comm = null;
			manipulator = null;
			return result;
		}

		/// <summary>
		/// Write the configuration of the display to the internal electronic device.
		/// </summary>
		/// <param name="IEDnso">The navigator structure object of the IED.</param>
		/// <param name="display">The display to write to.</param>
		/// <param name="currentIED">The current device.</param>
		/// <returns>Returns true if successful otherwise false.</returns>
		public bool WriteDisplayConfigurationToIED(IPCMNavigatorStructureObject IEDnso, IDisplay display, IIED currentIED)
		{
			ConPackUtilitiesRIO manipulator = new ConPackUtilitiesRIO();
			//Delegate function directly as long as this drag-n-drop entry point remains
			bool res = manipulator.DoWriteDisplayConfigurationToIED(IEDnso, display, currentIED, false);
			manipulator = null;
			return res;
		}

		/// <summary>
		/// Reads the configuration for the hardware modules of the internal electronic device.
		/// </summary>
		/// <param name="IEDnso">The IED nso.</param>
		/// <param name="currentIED">The IED</param>
		/// <returns>Returns true if succsessful otherwise false.</returns>
		public bool ReadHWModuleConfigurationFromIED(IPCMNavigatorStructureObject IEDnso, IIED currentIED)
		{
			throw new Exception(localizationResourceManager.GetString("MethodNotImplemented"));
		}

		/// <summary>
		/// Writes the application to an output file to be imported to the internal electronic device.
		/// </summary>
		/// <param name="IEDnso">The IED nso.</param>
		/// <param name="appl">The application to write.</param>
		/// <param name="currentIED">The current device.</param>
		/// <returns>Returns true if successful otherwise false.</returns>
		public bool WriteApplicationToIED(IPCMNavigatorStructureObject IEDnso, IApplication appl, IIED currentIED)
		{
			bool success = false;
			string currentTargetFilePath = string.Empty;
			currentTargetFilePath = ConPackUtilitiesRIO.GetSCLFilePath(IEDnso);
			CommunicationHelper communication = new CommunicationHelper(IEDnso);
			ConPackUtilitiesRIO cfgUtils = new ConPackUtilitiesRIO();
			
			// If file does not exist, copy a new file there from current IED settings, to be modified for application write functions
			if (!File.Exists(currentTargetFilePath))
			{
				File.Copy(ConPackUtilitiesRIO.GetADFilePath(IEDnso), currentTargetFilePath);
			}
			bool? isDevOnline = communication.IsDeviceOnline(IEDnso);
			// SNTP parmeters are read from the target device to setup SCD with right connection params.
			string primSNTPServerPath = "10.58.125.165";
			string secSNTPServerPath = "192.168.2.165";
			string gatewayAddressPath = "";
			string rearPortIPPath = "192.168.2.10";
			string subnetPath = "";
			//Read additional network configuration from device (sntp and gw)
			string userName = ConPackUtilitiesRIO.FTP_USER_NAME;
			string password = ConPackUtilitiesRIO.FTP_PASSWORD;
			string ioParamsPath = string.Empty;
			// Network values are read from the device only when it is online and configuration
			// writes to local disk are not allowed.
			if ((isDevOnline == true) && !ConPackUtilitiesRIO.AllowConfigurationWriteToLocalDisk(IEDnso))
			{
				try
				{
					XmlDocument ioParamsDoc = new XmlDocument();
					success = communication.OpenFTPConnection(IEDnso, ref userName, ref password, ConPackUtilitiesRIO.ConnPackDispatcher.CDSDispatcher, false);
					if (success)
					{
						ioParamsPath = Path.Combine(ConPackUtilitiesRIO.GetADFileDirectory(IEDnso), "IOParams.xml");
						if (File.Exists(ioParamsPath))
							File.Delete(ioParamsPath);
						// Each setting node in the General position 0 is matched by its name
						// attribute without regard to case; a node without a name attribute throws
						// and falls into the catch below.
						success = communication.ReadFileFromIED(IEDnso, "C:\\IOParams_Backup.xml", ioParamsPath, userName, password, false);
						if (communication != null)
						{
							communication.FTPClose();
						}

						if (success)
						{
							ioParamsDoc.Load(ioParamsPath);
							ioParamsDoc.PreserveWhitespace = false;
							// eIpGateway, eIp, eIpSubNet, eIpSNTPpri, eIpSNTPsec
							 //Fetch existing values from the main position
							foreach (XmlNode paramsMainPositionNode in XMLHandler.GetXPathNodes(ioParamsDoc, "/IED/Position[@id = '0' and @type = 'General']"))
							{
								//Find all the setting nodes
								foreach (XmlNode paramsValueNode in paramsMainPositionNode.ChildNodes)
								{
									//Find the rear port IP value node
									if (String.Compare(paramsValueNode.Attributes["name"].Value, "eIp", StringComparison.InvariantCultureIgnoreCase) == 0)
									{
										rearPortIPPath = paramsValueNode.InnerText;
									}
									//Find the subnet value node
									if (String.Compare(paramsValueNode.Attributes["name"].Value, "eIpSubNet", StringComparison.InvariantCultureIgnoreCase) == 0)
									{
										subnetPath = paramsValueNode.InnerText;
									}
									//Find the gateway value node
									if (String.Compare(paramsValueNode.Attributes["name"].Value, "eIpGateWay", StringComparison.InvariantCultureIgnoreCase) == 0)
									{
										gatewayAddressPath = paramsValueNode.InnerText;
									}
									//Find the main sntp server value node
									if (String.Compare(paramsValueNode.Attributes["name"].Value, "eIpSNTPpri", StringComparison.InvariantCultureIgnoreCase) == 0)
									{
										primSNTPServerPath = paramsValueNode.InnerText;
									}
									//Find the backup sntp server value node
									if (String.Compare(paramsValueNode.Attributes["name"].Value, "eIpSNTPsec", StringComparison.InvariantCultureIgnoreCase) == 0)
									{
										secSNTPServerPath = paramsValueNode.InnerText;
									}
								}
							}
						}

					}
				}
				catch (Exception e)
				{
					// A failed read of the network values is only logged; the write carries on
					// with the defaults.
					new PCMToolMessage("Could not read SNTP parameter values. " + e.Message, Category.Caching, "", IEDnso.Caption, this);
				}
			} // else use locally existing values, for those values not found, use whatever defaults exist early in the logic

			//Explicitly update sclTechnicalKey in the template if it does not match the correct struct (otherwise broken references pop after first export).
			try
			{
				// Get IEDNames from SCL file and change them if there is a mismatch.
				string iedName = "BAY1";
				try
				{
					// The IED name is taken from the first ConnectedAP; if none can be read, BAY1
					// is kept.
					iedName = XMLHandler.GetXPathNodes(currentTargetFilePath, "/SCL/Communication/SubNetwork/ConnectedAP")[0].Attributes["iedName"].Value;
				}
				catch (Exception E)
				{
					new PCMToolMessage("Could not get iedName from RIO01_Complete.xml. "  + E.Message, Category.Caching);
				}
				string sclTechnicalKey = string.Empty;
				if (IEDnso.Dso.HasProperty("SCLTechnicalKey"))
				{
					sclTechnicalKey = IEDnso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
				}
				// The SCL technical key and network values are rewritten only when the IED name in
				// the file differs from the stored key; an empty stored key always counts as
				// different unless the name is empty too.
				if (String.Compare(iedName, sclTechnicalKey, StringComparison.InvariantCulture) != 0)
				{
					string devIp = string.Empty;
					devIp = communication.GetIPAddress(IEDnso);
					// For this particular address the device's IP property, when present, is used
					// instead.
					if (String.Compare(devIp, "192.168.0.254", StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						if (IEDnso.Dso.HasProperty("IP"))
							devIp = IEDnso.Dso.GetPropertyValue("IP").ToString();
					}

					if (!cfgUtils.ChangeSCLTechnicalKey(currentTargetFilePath, iedName, sclTechnicalKey, devIp, primSNTPServerPath, secSNTPServerPath, gatewayAddressPath, rearPortIPPath, subnetPath))
						throw new Exception(localizationResourceManager.GetString("FailedToGetIEDFromSCL"));
				}
			}
			catch (Exception E)
			{
				new PCMToolMessage("Could not change the IEDNames in target file. " + E.Message, Category.Caching);
				// Rethrows as a plain Exception with the same message, so the original exception
				// type and stack are not passed on.
				throw new Exception(E.Message);
			}

			try
			{
				string adFilePath = ConPackUtilitiesRIO.GetADFilePath(IEDnso);

				XmlDocument generateDoc = new XmlDocument();
				generateDoc.Load(currentTargetFilePath);

				// Strips every tACT:OP element under the tACT private blocks and saves before the
				// write helpers run, so they start from a template without those elements.
				XmlNodeList adActNodes = XMLHandler.GetXPathNodes(generateDoc, "/SCL/IED/Private[@type='tACT']");
				foreach (XmlNode node in adActNodes)
				{
					if (node.HasChildNodes)
					{
						foreach (XmlNode childNode in node.ChildNodes)
						{
							// Iterates backwards because RemoveChild shrinks ChildNodes; going
							// forwards would skip the node that slides into the removed slot.
							for (int i = childNode.ChildNodes.Count - 1; i >= 0; i--)
							{
								XmlNode subChildNode = childNode.ChildNodes[i];
								if (string.Equals(subChildNode.Name, "tACT:OP"))
									childNode.RemoveChild(subChildNode);
							}
						}
					}
				}
				generateDoc.Save(currentTargetFilePath);

				// With ACT available the application is written as logic, and in debug mode also
				// as external references, whose result replaces the first; without ACT only
				// external references are written.
				if (ConPackUtilitiesRIO.IsACTAvailable(IEDnso))
				{
					success = cfgUtils.WriteAppToFileAsLogics(IEDnso, currentIED, appl, adFilePath, currentTargetFilePath);
					if (IEDnso.Kernel.DebugModeEnabled)
					{
						//If debug mode is on then the external references are also added in the SCD so that we could have part of the app which is in external device in the same SCD.
						success = cfgUtils.WriteAppToFileAsExtRefs(IEDnso, currentIED, appl, adFilePath, currentTargetFilePath);
					}
				}
				else
				{
					//Write the external references
					success = cfgUtils.WriteAppToFileAsExtRefs(IEDnso, currentIED, appl, adFilePath, currentTargetFilePath);
				}
				// Generate a target file with the right headers and other parameters including the SNTP servers and network settings read in earlier.
				cfgUtils.CreateTargetFile(currentTargetFilePath, currentTargetFilePath, IEDnso, primSNTPServerPath, secSNTPServerPath, gatewayAddressPath, rearPortIPPath, subnetPath);
			}
			catch (Exception)
			{
				new PCMToolMessage("Could not create and attach the configuration to the config file", Category.Caching);
				throw;
			}

			// Any online state other than false, including null, counts as success here regardless
			// of the write results.
			isDevOnline = communication.IsDeviceOnline(IEDnso);
			if (isDevOnline != false)
				success = true;

			communication = null;
			// In debug mode the user may accept a failed write; the method then reports the saved
			// file path and returns true.
			if (!success && IEDnso.Kernel.DebugModeEnabled)
			{
				//If debugmode is on we want to still write the file although the write to device fails.	
				if (MessageBox.Show(localizationResourceManager.GetString("WriteToIEDFail"), localizationResourceManager.GetString("WriteFailed"), MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					MessageBox.Show(String.Format("{0} ",localizationResourceManager.GetString("ACTFileSavedTo")) + currentTargetFilePath);
					return true;
				}
			}
			return success;
		}

		/// <summary>
		/// Reads network values through a parameter session rather than FTP; out values keep their
		/// defaults when offline, when the read fails or when it returns nothing.
		/// </summary>
		private void PrepareConfigWrite(IPCMNavigatorStructureObject IEDnso, out string subnet, out string rearPortIP, out string primSNTPServer, out string gatewayAddress, out string secSNTPServer)
		{
            CommunicationHelper communication = new CommunicationHelper(IEDnso);
            bool onlineFlag = false;
            bool? isDevOnline = communication.IsDeviceOnline(IEDnso);
            if (isDevOnline == true)
                onlineFlag = true;
            //Use whatever is already setup for sntp and gw (  effectively the server and routes we want to use in order to access the ied)
            primSNTPServer = string.Empty;
            secSNTPServer = string.Empty;
            gatewayAddress = string.Empty;
            rearPortIP = "192.168.2.10";
            subnet = string.Empty;
            if (onlineFlag)
            {
                List<PCMParameterDescription> paramsRetrived = new List<PCMParameterDescription>();
                List<string> parameterNames = new List<string>();
                parameterNames.Add("LD0.LLN0.NamPlt.eIpSNTPpri");
                parameterNames.Add("LD0.LLN0.NamPlt.eIpSNTPsec");
                parameterNames.Add("LD0.LLN0.NamPlt.eIpGateWay");
                parameterNames.Add("LD0.LLN0.NamPlt.eIp");
                parameterNames.Add("LD0.LLN0.NamPlt.eIpSubNet");

                communication.BeginSession(IEDnso);
                try
                {
                    // The five values are taken by position, so the order of parameterNames above
                    // must stay SNTP primary, SNTP secondary, gateway, IP, subnet; reordering the
                    // names silently swaps the network settings.
                    paramsRetrived.AddRange(communication.ReadParameter(IEDnso, parameterNames, 5));//Parameter read has long timeout
                    if (paramsRetrived.Count > 0)
                    {
                        primSNTPServer = paramsRetrived[0].Value.ToString();
                        secSNTPServer = paramsRetrived[1].Value.ToString();
                        gatewayAddress = paramsRetrived[2].Value.ToString();
                        rearPortIP = paramsRetrived[3].Value.ToString();
                        subnet = paramsRetrived[4].Value.ToString();
                    }
                }
                catch (Exception ex)
                {
                    new PCMToolMessage("Could not read SNTP parameter values. " + ex.Message, Category.Caching, "", IEDnso.Caption, this);
                }
                finally
                {
                    // The session is ended and the helper disposed whether or not the read threw.
                    communication.EndSession();
                    communication.Dispose();
                }
            }
		}

		/// <summary>
		/// Reads the path which the AD file is located.
		/// </summary>
		/// <param name="nso">The node of the device</param>
		/// <returns>The string path for the file</returns>
		private string GetLocation(IPCMNavigatorStructureObject nso)
		{
			string result = "";
			string prefix = "";
			try
			{
				// Uses the first three characters of the type name as a prefix, or the whole name
				// for types starting with Tig; a name shorter than three characters throws and
				// leaves the prefix empty.
				prefix = nso.PCMObjectType.Name.Substring(0, 3);
				if (nso.PCMObjectType.Name.StartsWith("Tig"))
					prefix = nso.PCMObjectType.Name;
			}
			catch { }
			try
			{
				if (nso != null)
				{
					// Also fills the cached path fields as a side effect; any exception leaves
					// them partly set and returns an empty string.
					_typeDefPath = Path.Combine(GetConPackRootDirectory(nso), ACT_DESC_PATH);
					_basicConfFilePath = Path.Combine(Path.Combine(GetConPackRootDirectory(nso), ACT_DESC_PATH), prefix + ACT_DEFAULT_NAME);
					result = Path.Combine(Path.Combine(GetConPackRootDirectory(nso), ACT_DESC_PATH), prefix + ACT_FILE_NAME);
					_deviceConfFilePath = ConPackUtilitiesRIO.GetADFilePath(nso);
					_deviceSpecConfFilePath = ConPackUtilitiesRIO.GetDeviceFilePath(nso);
				}
			}
			catch { }
			return result;
		}

		private string GetDescriptionFileDirectory(IPCMNavigatorStructureObject nso)
		{
			string conPackRootDirStr = "";
			string adFileDir = "";
			try
			{
				conPackRootDirStr = nso.Kernel.GetObjectTypeDescriptorInstance(GetParentIEDNso(nso).PCMObjectType.Name).GetType().Assembly.Location.ToString();
				//The App-OTD structure is [x]\PCMFrame\CD_assemblies, so the GetParent 2 times to get to [x].
				conPackRootDirStr = Directory.GetParent(conPackRootDirStr).Parent.Parent.FullName;
				//[x]\ConPackRIO\Application Designs
				adFileDir = Path.Combine(conPackRootDirStr, APPLICATION_DESIGNS_PATH);
			}
			catch { }
			return adFileDir;
		}

		/// <summary>
		/// Finds the IED parent for current node.
		/// </summary>
		/// <param name="selectedNso">The selected node.</param>
		/// <returns>Parent IED node if exist else null.</returns>
		private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
		{
			IPCMNavigatorStructureObject parentIEDNso = selectedNso;
			try
			{
			// Walks up until an IED node is found; reaching the station or the tree root returns
			// null instead.
			while (parentIEDNso.Dso.DataStructureObjectType != DataStructureObjectType.IED)
			{
				parentIEDNso = parentIEDNso.GetParent();
				if (parentIEDNso == null || parentIEDNso.Dso.DataStructureObjectType == DataStructureObjectType.Station)//end of tree reached before IED
				{
					parentIEDNso = null;
					break;
				}
			}
			}
			catch { parentIEDNso = null; }
			return parentIEDNso;
		}

		/// <summary>
		/// Gets the root directory of the PCM structure
		/// </summary>
		/// <param name="nso">The node</param>
		/// <returns>The path root directory path as string</returns>
		private string GetConPackRootDirectory(IPCMNavigatorStructureObject nso)
		{
			string typeLocation = "";
			typeLocation = Path.GetDirectoryName(Assembly.GetAssembly(nso.PCMObjectType.GetType()).Location);
			// When the assembly sits in a folder under PCMFrame, the root is taken two levels up
			// from the assembly folder.
			if (String.Compare(Directory.GetParent(typeLocation).Name, "PCMFrame", StringComparison.InvariantCultureIgnoreCase) == 0)
				typeLocation = Directory.GetParent(typeLocation).Parent.FullName;
			return typeLocation;
		}

		/// <summary>
		/// Compiles and activates the application in the internal electronic device (IED).
		/// </summary>
		/// <param name="IEDnso">The NSO of the IED.</param>
		/// <param name="hwConfig">The hardware configuration that should be activated.</param>
		/// <returns>True when activation is successful.</returns>
		public bool ActivateHWModuleConfigurationInIED(IPCMNavigatorStructureObject IEDnso, IHousing hwConfig)
		{
			throw new Exception(localizationResourceManager.GetString("MethodNotImplemented"));
		}

		/// <summary>
		/// Reads the hardware configuration for the internal electronic device.
		/// </summary>
		/// <param name="IEDnso">The NSO of the IED.</param>
		/// <returns>The housing in the IED.</returns>
		public IHousing ReadHWModuleConfigurationFromIED(IPCMNavigatorStructureObject IEDnso)
		{
			throw new Exception(localizationResourceManager.GetString("MethodNotImplemented"));
		}

		/// <summary>
		/// Reads the configuration of the application in the internal electronic device.
		/// </summary>
		/// <param name="IEDnso">The navigator structure object of the IED.</param>
		/// <param name="emptyApp">The application to read.</param>
		/// <param name="currentIED">The current device.</param>
		/// <returns>Returns true if successful otherwise throws an exception.</returns>
		public bool ReadApplicationFromIED(IPCMNavigatorStructureObject IEDnso, IApplication emptyApp, IIED currentIED)
		{
			throw new Exception(localizationResourceManager.GetString("MethodNotImplemented"));
		}

		/// <summary>
		/// Checks if IED configuration has changed since last update.
		/// </summary>
		/// <param name="IEDnso">The navigator structure object of the IED.</param>
		/// <param name="currentIED">The current device.</param>
		/// <returns>Returns true if configuration has changed otherwise false.</returns>
		public bool HasIEDConfigurationChanged(IPCMNavigatorStructureObject IEDnso, IIED currentIED)
		{
			bool result = false;
			bool configurationHasChanged = false;
			string username = "ADMINISTRATOR";
			string password = "<password>";
			string lastModified;//Last time the file was changed
			// Formatted with en-US culture so the string comparison does not depend on the user's
			// regional settings.
			lastModified = currentIED.LastModification.ToString(new CultureInfo("en-US", false));
			CommunicationHelper communication = new CommunicationHelper(IEDnso);
			string ADFilePath = Path.Combine(Directory.GetParent(ConPackUtilitiesRIO.GetADFilePath(IEDnso)).FullName, "configsum.xml");
			if (File.Exists(ADFilePath))
				File.Delete(ADFilePath);
			result = true;
			if (result)
			{
				string lastModifiedDev = string.Empty;
				// Compares against an empty string, so the result is true whenever the formatted
				// modification time is not empty.
				configurationHasChanged = !lastModifiedDev.Equals(lastModified, StringComparison.InvariantCulture);
			}
			return configurationHasChanged;
		}
		#endregion
	}
}
