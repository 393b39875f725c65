/*
 * Checks an IED against its configuration and moves configuration data between files. Module order
 * codes read from the device, or stored offline, are compared position by position with the
 * configured ones, and any mismatch is shown to the user. The CDS function blocks, hardware
 * channels and their connections are gathered into name-keyed dictionaries, which are then used to
 * reject a non-GOOSE source that drives several targets. An IO parameter backup is downloaded from
 * the device to fill an application-type map keyed by position name. XML nodes are copied from
 * device or sub-type configuration files into an exported CID file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using System.Xml.XPath;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
	public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher,IDisposable
	{
		#region Public Methods

		/// <summary>
		/// API to compare the module order codes read from the IED with the configured ones
		/// </summary>
		/// <param name="nso"></param>
		public bool IsOrderCodeMismatch(IPCMNavigatorStructureObject nso)
		{
			// Declared as object so they can be passed by ref to TryGetPropertyValue. They are
			// cast back to Dictionary<int, string> (position to order code) before use.
			object onlinemoduleOrderCodes = new Dictionary<int, string>();
			object offlinemoduleOrderCodes = new Dictionary<int, string>();
			object helpModuleOrderCodes = new Dictionary<int, string>();
			string onlineIEDOrderCOde = string.Empty;
			string offlineIEDOrderCOde = string.Empty;
			string offlinemodPosInfoOrdercode = string.Empty;
			string missingModules = string.Empty;
			var modDic = new Dictionary<int, string>();
			var onModeuleOrdCodeDic = new Dictionary<int, string>();
			var PosModMismatch = false;
			var modulesPosInformation = new Dictionary<string, int>();
			if (nso.Dso.HasProperty("ModulesPosInformation"))
				modulesPosInformation = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation");

			// Number of PSM entries in the position map. Every position reported to the user is
			// shifted down by this count; for example, with one PSM, position 3 is reported as 2.
			int psmCount = modulesPosInformation.Count(x => x.Key.Contains("PSM"));
			// The online path needs both the device's "moduleOrderCodes" property and the
			// configured codes. The offline path below is tried only when this one is not taken.
			if (nso.TryGetPropertyValue("moduleOrderCodes", ref onlinemoduleOrderCodes) && GetModulesOrdercodes(nso, out helpModuleOrderCodes))
			{
				onlineIEDOrderCOde = GetOrderCodeFromModuleOrderCodes((Dictionary<int, string>)onlinemoduleOrderCodes);
				offlineIEDOrderCOde = GetOrderCodeFromModuleOrderCodes((Dictionary<int, string>)helpModuleOrderCodes);
				// Equal combined codes end the check with no mismatch. When they differ but the
				// per-position loop finds no differing entry, PosModMismatch also stays false,
				// because it starts false.
				if (!onlineIEDOrderCOde.Equals(offlineIEDOrderCOde))
				{
					if (onlinemoduleOrderCodes != null && helpModuleOrderCodes != null)
					{
						modDic = (Dictionary<int, string>)onlinemoduleOrderCodes;
						onModeuleOrdCodeDic = (Dictionary<int, string>)helpModuleOrderCodes;
						// Positions are compared one by one only when both maps have the same
						// number of entries. A count difference marks a mismatch without listing
						// positions, so no message box is shown for it.
						if (modDic.Count == onModeuleOrdCodeDic.Count)
						{
							foreach (var ordCode in modDic)
							{
								if (onModeuleOrdCodeDic.ContainsKey(ordCode.Key))
								{
									// The position equal to psmCount (relative position 0) only
									// needs its first three characters to match. For example, with
									// psmCount 1, key 1 is accepted when both codes share a
									// three-character prefix.
									if (ordCode.Key - psmCount == 0)
									{
										if (ordCode.Value.Substring(0, 3).Equals(onModeuleOrdCodeDic[ordCode.Key].Substring(0, 3)))
											continue;
									}
									// All other positions must match in full, ignoring case. Each
									// differing position is added, minus psmCount, to a
									// comma-separated list such as "2,5".
									if (!ordCode.Value.Equals(onModeuleOrdCodeDic[ordCode.Key], StringComparison.InvariantCultureIgnoreCase))
									{
										if (string.IsNullOrEmpty(missingModules))
											missingModules = Convert.ToString(ordCode.Key - psmCount);
										else
											missingModules = missingModules + "," + Convert.ToString(ordCode.Key - psmCount);
									}
								}
							}
						}
						else
						{
							PosModMismatch = true;
						}
					}
					else
					{
						PosModMismatch = true;
					}
				}
				else
				{
					PosModMismatch = false;
				}
			}
			else if (nso.TryGetPropertyValue("modulesOrderCodesOffline", ref offlinemoduleOrderCodes) && GetModulesOrdercodes(nso, out helpModuleOrderCodes))
			{
				// Offline path: only positions present in both the configured and the offline map
				// are checked. Positions without a readable firmware revision are skipped.
				foreach (int pos in ((Dictionary<int, string>)helpModuleOrderCodes).Keys)
				{
					if (((Dictionary<int, string>)offlinemoduleOrderCodes).ContainsKey(pos))
					{
						offlinemodPosInfoOrdercode = ((Dictionary<int, string>)offlinemoduleOrderCodes)[pos];
						string version = string.Empty;
						if (GetModuleFWRevision(((Dictionary<int, string>)helpModuleOrderCodes)[pos], out version))
						{
							
							// The test flips with the IED version. From 1.7 on, a position is
							// listed when its offline code does not contain the firmware revision;
							// below 1.7, it is listed when the code does contain it. GetIEDVersion
							// must return text that Version.Parse accepts, or an exception is
							// thrown.
							var offlFWOrdVersion = Version.Parse(GetIEDVersion(nso)) >= new Version(1, 7)? !offlinemodPosInfoOrdercode.Contains(version) : offlinemodPosInfoOrdercode.Contains(version);

							if (offlFWOrdVersion)
							{

								if (string.IsNullOrEmpty(missingModules))
									missingModules = Convert.ToString(pos - psmCount);
								else
									missingModules = missingModules + "," + Convert.ToString(pos - psmCount);
							}

						}
					}
				}
			}

			// Any listed position forces the result to true, whatever the branches above set, and
			// shows a blocking error box naming the relative positions.
			if (!string.IsNullOrWhiteSpace(missingModules))
			{
				PosModMismatch = true;
				MessageBox.Show($"{Dyn_ConPackUtilities.IedConfDidNotMatchInPos} {missingModules}. \n{Dyn_ConPackUtilities.PerformCUT}",
					"", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			return PosModMismatch;
		}

		/// <summary>
		/// Get the set of function blocks from given GOOSE block type.
		/// </summary>
		/// <param name="nso"></param>
		/// <param name="gooseBlock"></param>
		/// <returns></returns>
		public static IFunctionBlock[] GetInstansiatedGooseBlocks(IPCMNavigatorStructureObject nso, string gooseBlock)
		{
			#region Local Variables
			// Collects the function blocks of the first application whose internal type name
			// starts with the given prefix. An IED with no applications makes fbs[0] throw, and
			// the exception is rethrown to the caller.
			IFunctionBlock[] bayFunctions = null;
			IFunctionBlock[] iecFBlocks = null;
			IPCMConfigurationDataServer cds = null;
			IApplication[] fbs = null;
			#endregion
			try
			{
				cds = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
				fbs = cds.GetRootIEDObject(nso).Applications;
				IApplication iec60870 = fbs[0];
				bayFunctions = cds.GetRootIEDObject(nso).GetFunctions(iec60870);
				// Where never yields null, so the null check below always passes and an empty
				// array is returned when nothing matches.
				IFunctionBlock[] gooseBlocks = bayFunctions.Where(x => x.GetTypeDescriptor().InternalTypeName.StartsWith(gooseBlock)).ToArray();
				if (gooseBlocks != null)
					iecFBlocks = gooseBlocks.ToArray();
			}
			catch
			{
				throw;
			}
			return iecFBlocks;
		}

		/// <summary>
		/// Map the htm variant name to hw module variant name.
		/// </summary>
		/// <param name="variantName"></param>
		/// <returns></returns>
		public static string GetHWModuleVariantName(string variantName)
		{
			// variant name to be updated in Hardware module const will be DIM8H not DIM
			// so as expected by the IO Explorer we will change the IOType accordingly
			switch (variantName)
			{
			// Variant names not listed here are returned unchanged. All five SCMH variants
			// collapse to SCM8H and all five SCML variants to SCM8L; for example, "SCMLP" becomes
			// "SCM8L".
			case "DIM8":
				variantName = "DIM8H";
				break;
			case "DOM":
				variantName = "DOM4";
				break;
			case "RTD":
				variantName = "RTD4";
				break;
			case "AOM":
				variantName = "AOM4";
				break;
			case "SCMH":
			case "SCMHP":
			case "SCMHE":
			case "SCMHD":
			case "SCMHC":
				variantName = "SCM8H";
				break;
			case "SCML":
			case "SCMLP":
			case "SCMLE":
			case "SCMLD":
			case "SCMLC":
				variantName = "SCM8L";
				break;
			}
			return variantName;
		}

		/// <summary>
		/// Fills applicationTypes (position name to manage-type ID) from the IO parameter backup on
		/// the device. Entries already present are overwritten, and positions not in the file are
		/// left as they were.
		/// </summary>
		public void UpdateApptypeCollectionFromIOParamFile(IPCMNavigatorStructureObject nso, Dictionary<string, string> applicationTypes)
		{
			CommunicationHelper commHelper = new CommunicationHelper(nso);
			string userName = FTP_USER_NAME;
			string passWord = FTP_PASSWORD;
			var configFileDir = GetADFileDirectory(nso);
			// Path.GetFileName strips the device-side folder, so the local copy is
			// IOParams_Backup.xml inside the AD file directory.
			var ioBackupFile = Path.Combine(configFileDir, Path.GetFileName("C:\\IOParams_Backup.xml"));
			var hwComposFilePath = string.Empty;
			XmlDocument ioParamDoc = null;
			try
			{
				// Each gate returns early when it fails: the hardware composition file must
				// download and exist, must contain a G position, and must pass the configuration
				// check. The finally block still removes the local backup.
				if (!DownloadHWComposFile(nso, out hwComposFilePath))
					return;
				if (string.IsNullOrEmpty(hwComposFilePath) || !File.Exists(hwComposFilePath))
					return;
				if (!CheckSMCModuleAvailabilityInIED(hwComposFilePath))
					return;
				if (!IsValidConfigurationAvaialbelInIED(hwComposFilePath))
					return;
				// A leftover local copy is deleted first, so the file parsed below comes only from
				// this download.
				if (File.Exists(ioBackupFile))
					File.Delete(ioBackupFile);
				if (!commHelper.ReadFileFromIED(nso, "C:\\IOParams_Backup.xml", ioBackupFile, userName, passWord, false))
					return;
				var managePropertyvalue = string.Empty;
				ioParamDoc = new XmlDocument();
				ioParamDoc.PreserveWhitespace = false;
				ioParamDoc.Load(ioBackupFile);
				var appFuntionBlocks = new ArrayList();
				var modulesFunctionBlockList = new ArrayList();
				var posVal = string.Empty;
				var positionName = string.Empty;
				var manageType = string.Empty;
				// Each match is a MANAGETYPE parameter. Its parent Position element carries the
				// numeric position in its id attribute.
				XmlNodeList appPositions = XMLHandler.GetXPathNodes(ioParamDoc, "/IED/Position/P[@name='MANAGETYPE']");
				if (appPositions != null)
				{
					foreach (XmlNode node in appPositions)
					{
						if (node.ParentNode == null)
							continue;
						if (!(node.ParentNode.Attributes != null && 
							node.ParentNode.Attributes["id"] != null) ||
							node.ParentNode.Attributes["id"].Value == null)
						{
							continue;
						}
						posVal = node.ParentNode.Attributes["id"].Value;
						if (string.IsNullOrEmpty(posVal))
							continue;
						// int.Parse throws on a non-numeric id. The outer catch then stops
						// processing the remaining nodes. An unknown position maps to an empty
						// name, which is still used as a key.
						positionName = GetPositionName(int.Parse(posVal));
						if (ConPackUtilitiesRIO.OrderNumber.asManageTypes == null)
							continue;
						// The raw manage-type text is translated through asManageTypes. An unknown
						// text yields an empty ID.
						manageType = GetManageTypeIDValue(node.InnerText);
						if (applicationTypes.ContainsKey(positionName))
							applicationTypes[positionName] = manageType;
						else
							applicationTypes.Add(positionName, manageType);
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are reported as an error message, not thrown, so callers cannot tell a
				// partial update from a full one.
				PCMToolMessage msg = new PCMToolMessage("UpdateApptypeCollectionFromIOParamFile:" + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
			}
			finally
			{
				// Dispose off the XML object to clear off IO Module Type variables.
				ioParamDoc = null;

				// Delete the IO Params file once parsing and updating the Module Profiles are done.
				if (File.Exists(ioBackupFile))
					File.Delete(ioBackupFile);
			}
		}

		/// <summary>
		/// Check whether SMC module is avaialble or not in the IED
		/// This is implemented for SMC based HDR configuration verification.
		/// </summary>
		/// <param name="hwComposFilePath"></param>
		/// <returns></returns>
		private bool CheckSMCModuleAvailabilityInIED(string hwComposFilePath)
		{
			// Returns true when at least one Position element's text starts with "G",
			// case-insensitively. A file that cannot be loaded counts as false and is reported.
			bool returnValue = false;
			XDocument doc = null;
			IEnumerable<XElement> modules;
			try
			{
				doc = XDocument.Load(hwComposFilePath);
				modules = doc.Descendants("Position").Where(node => node.Value.StartsWith("G", StringComparison.InvariantCultureIgnoreCase));
				if (modules.Count() > 0)
					returnValue = true;
			}
			catch (Exception ex)
			{
				returnValue = false;
				new PCMToolMessage("CheckSMCModuleAvailabilityInIED: " + ex.Message, Category.Error);
			}
			return returnValue;
		}

		private string GetPositionName(int position)
		{
			// Linear search of asApplicationTypePositions, comparing each entry's Name with the
			// decimal text of the position. Returns an empty string when the table is null or has
			// no match.
			string positionName = string.Empty;
			if (ConPackUtilitiesRIO.OrderNumber.asApplicationTypePositions == null)
				return positionName;
			foreach (OrderDisplayValuePair keyValue in ConPackUtilitiesRIO.OrderNumber.asApplicationTypePositions)
			{
				if (keyValue.Name.Equals(position.ToString()))
				{
					positionName = keyValue.Value;
					break;
				}
			}
			return positionName;
		}
		
		private string GetManageTypeIDValue(string manageType)
		{
			// Same lookup shape as GetPositionName, but over asManageTypes, matching on the exact
			// manage-type text.
			string manageTypeID = string.Empty;
			if (ConPackUtilitiesRIO.OrderNumber.asManageTypes == null)
				return manageTypeID;
			foreach (OrderDisplayValuePair keyValue in ConPackUtilitiesRIO.OrderNumber.asManageTypes)
			{
				if (keyValue.Name.Equals(manageType))
				{
					manageTypeID = keyValue.Value;
					break;
				}
			}
			return manageTypeID;
		}
		
		private int GetPositionFromName(string positionName)
		{
			// Reverse of GetPositionName: matches on the Value and parses the Name as the
			// position. It returns -1 when the table is null or the name is unknown, and throws if
			// the matched Name is not numeric.
			int pos = -1;
			if (ConPackUtilitiesRIO.OrderNumber.asApplicationTypePositions == null)
				return pos;
			foreach (OrderDisplayValuePair keyValue in ConPackUtilitiesRIO.OrderNumber.asApplicationTypePositions)
			{
				if (keyValue.Value.Equals(positionName))
				{
					pos = int.Parse(keyValue.Name);
					break;
				}
			}
			return pos;
		}

		/// <summary>
		/// API to check that no non-GOOSE source signal is connected to more than one target. Returns true if the configuration is valid.
		/// </summary>
		/// <param name="nso"></param>
		/// <returns>true/false</returns>
		public static bool IsValidConfiguration(IPCMNavigatorStructureObject nso)
		{
			// Builds the function and channel maps first, because GetCDSConnections reads from
			// both. No connections at all counts as valid.
			bool isValid = false;
			Dictionary<string, IFunctionBlock> cdsFunctions = GetCDSFunctions(nso);
			Dictionary<Guid, IChannel> cdsHWChannels = GetHWChannels(nso);
			Dictionary<string, List<string>> cdsConnections = GetCDSConnections(nso, cdsFunctions, cdsHWChannels);
			if (cdsConnections == null || cdsConnections.Count == 0) return true;
			// Sources whose key starts with "GOOSE" are exempt. Any other source with two or more
			// targets makes the configuration invalid and raises a warning message.
			var cdsConnectionsExceptGoose = cdsConnections.Where(cdsConnection => !cdsConnection.Key.StartsWith("GOOSE"));
			int cdsConnectionsExceptGooseCount = cdsConnectionsExceptGoose.Count(x => x.Value.Count > 1);
			isValid = cdsConnectionsExceptGooseCount <= 0;
			if (!isValid)
				new PCMToolMessage(string.Format("{0} ", Dyn_ConPackUtilities.SingleInputToMultipleOutputMappingError), Category.Warning);
			return isValid;
		}
		#endregion
		#region Private Methods		

		/// <summary>
		/// Gets the target signal information from each CDS Signals to a dictionary object
		/// </summary>
		/// <param name="nso"></param>
		/// <param name="cdsFunctions"></param>
		/// <param name="cdsHWChannels"></param>
		/// <returns></returns>
		private static Dictionary<string, List<string>> GetCDSConnections(IPCMNavigatorStructureObject nso, Dictionary<string, IFunctionBlock> cdsFunctions, Dictionary<Guid, IChannel> cdsHWChannels)
		{
			//This dictionary will have source and target signal list of CDS
			Dictionary<string, List<string>> cdsConnections = new Dictionary<string, List<string>>();
			// These maps record the connectable object behind each source and target name, in
			// parallel with cdsConnections.
			Dictionary<string, IConnectableObject> cdsConnectableFSource = new Dictionary<string, IConnectableObject>();
			Dictionary<string, IConnectableObject> cdsConnectableFTarget = new Dictionary<string, IConnectableObject>();
			try
			{
				#region Get Function block connections
				foreach (IFunctionBlock f in cdsFunctions.Values)
				{
					string sourceObjName = null;
					string targetObjName = null;

					// Only connected output signals become sources. Targets are collected from
					// each one's target objects.
					foreach (ISignal signal in f.GetSignals(Direction.Outputs))
					{
						targetObjName = null;
						var sourceConnObj = signal as IConnectableObject;
						if (sourceConnObj == null || !sourceConnObj.IsConnected())
						{
							continue;
						}
						// A dotless signal type name gets a generated key of FB type, instance,
						// then "O" plus the signal type. For example, block type XFB, instance 2,
						// signal Q gives "XFB.2.OQ".
						if (!signal.GetTypeDescriptor().InternalTypeName.Contains("."))
						{
							//For single instance FB case
							sourceObjName = signal.FBlock.GetTypeDescriptor().InternalTypeName + "." + signal.FBlock.InstanceNumber + ".O" + signal.GetTypeDescriptor().InternalTypeName;
						}
						else
						{
							// Dotted type names are used as they are, prefixed with
							// "FBName.instance_" when the owning block has a name.
							sourceObjName = signal.GetTypeDescriptor().InternalTypeName;
							if (signal.FBlock != null && !string.IsNullOrEmpty((signal.FBlock).Name))
								sourceObjName = (signal.FBlock).Name + "." + signal.FBlock.InstanceNumber + "_" + sourceObjName;
						}
						if (!cdsConnectableFSource.ContainsKey(sourceObjName))
						{
							cdsConnectableFSource.Add(sourceObjName, sourceConnObj);
						}
						foreach (IConnectableObject targetFunctionSignal in sourceConnObj.GetTargetObjects())
						{
							targetObjName = null;
							// Signal targets use the same naming as sources, but with "I" instead
							// of "O". Channel targets use their type name, and other target kinds
							// are skipped.
							if (targetFunctionSignal as ISignal != null)
							{
								ISignal tlsignal = targetFunctionSignal as ISignal;
								if (!tlsignal.GetTypeDescriptor().InternalTypeName.Contains("."))
								{
									//For single instance FB case
									//Set TargetObjName to function block type name + "." + instance + ".I" + Internal Type Name
									//If type name is IOUT then target signal will be IIOUT
									targetObjName = tlsignal.FBlock.GetTypeDescriptor().InternalTypeName + "." + tlsignal.FBlock.InstanceNumber + ".I" + tlsignal.GetTypeDescriptor().InternalTypeName;
								}
								else
								{
									targetObjName = tlsignal.GetTypeDescriptor().InternalTypeName;
								}
							}
							else
							{
								IChannel channel = targetFunctionSignal as IChannel;
								if (channel != null) targetObjName = channel.GetTypeDescriptor().InternalTypeName;
							}
							if (string.IsNullOrEmpty(targetObjName))
							{
								continue;
							}
							if (!cdsConnections.ContainsKey(sourceObjName))
							{
								cdsConnections.Add(sourceObjName, new List<string>());
							}
							//Add values to local dictionary
							cdsConnections[sourceObjName].Add(targetObjName);
							if (!cdsConnectableFTarget.ContainsKey(targetObjName))
							{
								cdsConnectableFTarget.Add(targetObjName, targetFunctionSignal);
							}
						}
					}
				}
				#endregion
				#region Get Input HW connections
				// Connected hardware channels are sources too, keyed as "ModuleType_ChannelType",
				// or just the channel type name when the channel has no module.
				foreach (IChannel hw in cdsHWChannels.Values)
				{
					string targetObjName = null;
					var sourceConnObj = hw as IConnectableObject;
					if (sourceConnObj == null || !sourceConnObj.IsConnected())
					{
						continue;
					}
					if ((sourceConnObj).GetTargetObjects() == null) continue;
					string sourceObjName = hw.GetTypeDescriptor().InternalTypeName;
					if (hw.HWModule != null)
						sourceObjName = hw.HWModule.GetTypeDescriptor().InternalTypeName + "_" + sourceObjName;
					if (!cdsConnectableFSource.ContainsKey(sourceObjName))
					{
						cdsConnectableFSource.Add(sourceObjName, hw as IConnectableObject);
					}
					foreach (IConnectableObject targetFunctionSignal in sourceConnObj.GetTargetObjects())
					{
						targetObjName = null;
						if (targetFunctionSignal as ISignal != null)
						{
							ISignal tlsignal = targetFunctionSignal as ISignal;
							if (!tlsignal.GetTypeDescriptor().InternalTypeName.Contains("."))
							{
								//For single instance FB case
								//Set TargetObjName to function block type name + "." + instance + ".I" + Internal Type Name
								//If type name is IOUT then target signal will be IIOUT
								targetObjName = tlsignal.FBlock.GetTypeDescriptor().InternalTypeName + "." + tlsignal.FBlock.InstanceNumber + ".I" + tlsignal.GetTypeDescriptor().InternalTypeName;
							}
							else
							{
								targetObjName = tlsignal.GetTypeDescriptor().InternalTypeName;
							}
						}
						else
						{
							IChannel channel = targetFunctionSignal as IChannel;
							if (channel != null) targetObjName = channel.GetTypeDescriptor().InternalTypeName;
						}

						if (string.IsNullOrEmpty(targetObjName))
						{
							continue;
						}
						if (!cdsConnectableFTarget.ContainsKey(targetObjName))
						{
							cdsConnectableFTarget.Add(targetObjName, targetFunctionSignal);
						}
						if (!cdsConnections.ContainsKey(sourceObjName))
						{
							cdsConnections.Add(sourceObjName, new List<string>());
						}
						cdsConnections[sourceObjName].Add(targetObjName);
					}
				}
				#endregion
			}
			catch
			{
				// Reports the failure and rethrows, so IsValidConfiguration never returns on a
				// partial connection map.
				new PCMToolMessage("Error occured while reading the connections in CDS", Category.Error);
				throw;
			}
			return cdsConnections;
		}

		/// <summary>
		/// Gets the hardware channels in dictionary object from the given NSO
		/// </summary>
		/// <param name="nso"></param>
		/// <returns></returns>
		private static Dictionary<Guid, IChannel> GetHWChannels(IPCMNavigatorStructureObject nso)
		{
			// Keyed by channel type object ID across all housing modules. When two channels share
			// an ID, the first one is kept and the later ones are dropped.
			Dictionary<Guid, IChannel> cdsChannels = new Dictionary<Guid, IChannel>();
			try
			{
				IIED iedObject = GetIIEDFromNso(nso);
				//Filter the H/w objects
				foreach (IHardwareModule modules in iedObject.Housing.HardwareModules)
				{
					foreach (IChannel channel in modules.GetChannels(Direction.Any))
					{
						if (!cdsChannels.ContainsKey(channel.GetTypeDescriptor().TypeObjectId))
						{
							cdsChannels.Add(channel.GetTypeDescriptor().TypeObjectId, channel);
						}
					}
				}
			}
			catch
			{
				new PCMToolMessage("Error occured while reading the HW Channels in CDS", Category.Error);
				throw;
			}
			return cdsChannels;
		}

		/// <summary>
		/// Gets the functions in dictionary object from given NSO.
		/// </summary>
		/// <param name="nso"></param>
		/// <returns></returns>
		private static Dictionary<string, IFunctionBlock> GetCDSFunctions(IPCMNavigatorStructureObject nso)
		{
			Dictionary<string, IFunctionBlock> cdsFunctions = new Dictionary<string, IFunctionBlock>();
			try
			{
				// System functions, and blocks without the Visible flag, are left out, so their
				// connections are never checked.
				IIED iedObject = GetIIEDFromNso(nso);
				foreach (IApplication iedApplication in iedObject.Applications)
				{
					IFunctionBlock[] ifbs = iedObject.GetFunctions(iedApplication);
					foreach (IFunctionBlock func in ifbs)
					{
						if (!func.GetTypeDescriptor().IsSystemFunction && (func.Visibility & FunctionVisibility.Visible) == FunctionVisibility.Visible)
						{
							string cdsFunctionName;
							if (!func.GetTypeDescriptor().InternalTypeName.Contains("."))
							{
								// A dotless type name gets ".instance" appended; for example, type
								// XFB with instance 3 becomes "XFB.3".
								cdsFunctionName = func.GetTypeDescriptor().InternalTypeName + "." + func.InstanceNumber;
							}
							else
							{
								cdsFunctionName = func.GetTypeDescriptor().InternalTypeName;
								// For dotted names, the instance number is appended only when the
								// one GetFbInstNo reads from the name differs from the block's
								// actual instance. When two blocks produce the same key, the first
								// is kept.
								int instanceNo = GetFbInstNo(cdsFunctionName);
								if (!instanceNo.Equals(func.InstanceNumber))
								{
									cdsFunctionName = cdsFunctionName + "." + func.InstanceNumber.ToString(CultureInfo.InvariantCulture);
								}
							}
							if (!cdsFunctions.ContainsKey(cdsFunctionName))
							{
								cdsFunctions.Add(cdsFunctionName, func);
							}
						}
					}
				}
			}
			catch
			{
				new PCMToolMessage("Error occured while reading the functions in CDS", Category.Error);
				throw;
			}
			return cdsFunctions;
		}

		/// <summary>
		/// Recieves NSO of the IED and returns the CDS IIEDOBject from given NSO
		/// </summary>
		/// <param name="nso"></param>
		/// <returns></returns>
		private static IIED GetIIEDFromNso(IPCMNavigatorStructureObject nso)
		{
			IIED iedObject = null;
			try
			{
				// A missing configuration data service is turned into an exception. Like other
				// failures here, it is reported and then rethrown.
				IPCMConfigurationDataServer cds = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
				if (cds == null) throw new NullReferenceException("CDS not initialiazed");
				iedObject = (cds as IPCMConfigurationDataServer).GetRootIEDObject(nso);
			}
			catch
			{
				new PCMToolMessage("Error occured while fetching IIED object from nso", Category.Error);
				throw;
			}
			return iedObject;
		}
		/// <summary>
		/// Copies the node at xPathQuery in deviceFile, deep, into exportedDeviceFile, replacing
		/// the node at cidXPathQuery, then saves the exported file. Any failure, such as a query
		/// with no match, is reported and leaves the exported file unsaved.
		/// </summary>
		public void ReplaceNodes(string iedType, string deviceFile, string exportedDeviceFile, string xPathQuery, string cidXPathQuery)
		{
			XmlDocument upperLvlDoc = new XmlDocument();
			XmlDocument compoundcidDoc = new XmlDocument();
			XmlNode toreplaceNode;
			XmlNode newNode = null;
			XmlNode parentNode;
			string parentNodeName = string.Empty;
			try
			{
				upperLvlDoc.Load(deviceFile);
				toreplaceNode = XMLHandler.GetXPathNode(upperLvlDoc, xPathQuery);
				compoundcidDoc.Load(exportedDeviceFile);
				newNode = compoundcidDoc.ImportNode(toreplaceNode, true);
				parentNode = XMLHandler.GetXPathNode(compoundcidDoc, cidXPathQuery);
				parentNode.ParentNode.ReplaceChild(newNode, parentNode);
				if (compoundcidDoc != null)
				{
					compoundcidDoc.Save(exportedDeviceFile);
					compoundcidDoc = null;
				}
			}
			catch (Exception ex)
			{
				new PCMToolMessage(ex.Message, Category.Error);
			}
		}

		public void UpdateFileFromSubTypeConfFileInCUT(string subtypeConfFile, string exportedCIDFile, string iedName, string subTypeConfXPath, string exporterCIDXPath)
		{
			// Does nothing when any file name or the IED name is empty, or when either file is
			// missing.
			if (string.IsNullOrEmpty(subtypeConfFile) || string.IsNullOrEmpty(exportedCIDFile) || string.IsNullOrEmpty(iedName))
				return;
			if (!(File.Exists(subtypeConfFile) && File.Exists(exportedCIDFile)))
				return;
			XmlDocument compoundModConfDoc = new XmlDocument();
			XmlDocument compoundcidDoc = new XmlDocument();
			compoundModConfDoc.Load(subtypeConfFile);
			compoundcidDoc.Load(exportedCIDFile);
			XmlNodeList cidModelPropertyNodeList = XMLHandler.GetXPathNodes(compoundcidDoc, exporterCIDXPath);
			// Matches are copied into a list before removal, so deleting nodes does not disturb
			// enumeration of the XPath result.
			List<XmlNode> toRemoveNodesList = new List<XmlNode>();
			XmlNode parentNode = null;
			foreach (XmlNode actConfPinNode in cidModelPropertyNodeList)
			{
				toRemoveNodesList.Add(actConfPinNode);
			}
			foreach (XmlNode eachtoRemoveNodesList in toRemoveNodesList)
			{
				// The parent of the first removed node becomes the insertion point for every new
				// node, even if later matches had other parents.
				if (parentNode == null)
					parentNode = eachtoRemoveNodesList.ParentNode;
				eachtoRemoveNodesList.ParentNode.RemoveChild(eachtoRemoveNodesList);
			}
			XmlNodeList modconfNodeList = XMLHandler.GetXPathNodes(compoundModConfDoc, subTypeConfXPath);
			List<XmlNode> modconfNodeListToBeAdded = new List<XmlNode>();
			//Create a copy of sub type conf nodes list to compound CID file
			foreach (XmlNode each in modconfNodeList)
			{
				modconfNodeListToBeAdded.Add(each);
			}
			// Nodes from the sub-type file are imported, deep, into the CID document before being
			// appended. If nothing matched in the CID file, there is no parent and nothing is
			// added.
			foreach (XmlNode eachtoAdded in modconfNodeListToBeAdded)
			{
				if (parentNode != null)
				{
					XmlNode newNode = compoundcidDoc.ImportNode(eachtoAdded, true);
					parentNode.AppendChild(newNode);
				}
			}
			// The CID file is saved only when nodes were both removed and added, so a one-sided
			// change is never written to disk.
			if (parentNode != null && modconfNodeListToBeAdded.Count > 0 && toRemoveNodesList.Count > 0)
				compoundcidDoc.Save(exportedCIDFile);
		}

		#endregion
	}
}
