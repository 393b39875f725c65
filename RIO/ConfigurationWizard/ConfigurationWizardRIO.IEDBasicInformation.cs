/*
 * Sets a device's SCL technical key from the configuration wizard and loads the device's I/O
 * limits from the order-code document. SetSclTechnicalKeyClick downloads the hardware compose file
 * and the SCL configuration over FTP, takes the IED name from that configuration (or falls back to
 * RIO1), and compares the device's SCL edition with the project's. It then either adopts the
 * device's name as the key or, when the device still carries a default name, rewrites the
 * configuration with the project's key plus network and SNTP values read from the device, writes
 * it back and reboots. The SCLTechnicalKey property on nso.Dso is switched several times in that
 * flow, usually followed by an OPC server restart, and the temporary files are deleted in finally.
 * GetParentIEDNso climbs the navigator tree to the enclosing IED, and UpdateIEDBasicInformation
 * fills channel and point limits, with fallbacks when the lookup fails.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
	using System;
    using System.IO;
	using System.Resources;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml;

	using DRAVEVIO.PCM.Communication;
	using DRAVEVIO.PCM.Data;
	using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
	using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;
	using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
	using DRAVEVIO.PCM.PCMConfigurationWizard;
	using DRAVEVIO.PCM.PCMInterfaces;
	using DRAVEVIO.PCM.SCLHandlerCommon;
	using DRAVEVIO.PCM.Utility.Exceptions;
	using DRAVEVIO.PCM.Utility.Logging;

    using Timer = System.Windows.Forms.Timer;

	/// <summary>
	/// This class helps to download configuration from RIO600.
	/// </summary>
	public partial class ConfigurationWizardRIO : Crownwood.DotNetMagic.Forms.WizardDialog, IPCMConfigurationWizard, IDisposable, IProgressReportingDispatcher
	{
		#region Set/Change SCL technical key
		/// <summary>
        /// Sets the SCLTechnicalKey. The value is read from the ConfigRemoteFile when already set,
		/// otherwise the default is set RIO1
        /// </summary>
        /// <param name="nso">Object on which PCM600 GUI is opened</param>
		private bool SetSclTechnicalKeyClick(IPCMNavigatorStructureObject nso)
		{
			// Path of the downloaded configuration copy, deleted in finally; if it is never
			// assigned, File.Exists on the empty string is false, so nothing is deleted.
			string localFile = string.Empty;
			string iedName = string.Empty;
			bool result = false;
            bool rebootRequired = false;
			// Set when the communication helper reports a temporary old-format configuration file,
			// which makes the write-back use ConfigRemoteFile as an explicit remote name.
			bool isConfigFileTempVersion = false;
			// True when the hardware compose file reports a module mismatch; for devices below 1.2
			// this skips the FTP read and uses the default key.
			bool isDisableFTPAuth = false;
            // Filled by DownloadHWComposFile and deleted in finally whatever the outcome.
            string localHwCoposFile = "";
			
            CommunicationHelper commHelper = null;
			// Stays null when the first configuration read fails and the default name is used
			// instead.
			Version riosVersion = null;
            string orderCode = string.Empty;
            SclEdition.Scl61850Editions iedSclEdition;
            SclEdition.Scl61850Editions pcmSclEdition;

			try
			{
				// The helper's update event is subscribed here and unsubscribed in finally,
				// together with Dispose.
				commHelper = new CommunicationHelper(nso);
				commHelper.OnUpdateEvent += new CommunicationHelper.UpdateEventHandler(commHelper_OnUpdateEvent);

				// Get the hardware compose file from IED
				if (conpackUtilities.DownloadHWComposFile(nso, out localHwCoposFile))
				{
                    // The mismatch check must run on the freshly downloaded compose file before
                    // the module check below reads it.
                    isDisableFTPAuth = conpackUtilities.IsModuleMismatch(localHwCoposFile);

					// An early return on a failed module check still runs finally, so both local
					// files are removed.
					result = CheckModulesInIED(nso, localHwCoposFile);
					if (!result)
					{
						return result;
					}
					
					// First probe: read ConfigRemoteFile into the AD file directory; failure is
					// not an error and only selects the default name.
					localFile = Path.Combine(ConPackUtilitiesRIO.GetADFileDirectory(nso), ConfigRemoteFile);
                    result = commHelper.ReadFileFromIED(nso, localFile, IEDusername, IEDpasswd, false);

					if (!result)
					{
						// Fallback path: the key becomes RIO1 and result is forced to true, so the
						// edition check and key handling below still run.
						iedName = "RIO1";
						result = true;
						onGoingOperation = "Reading file from IED.";
						new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("techKeySetToDefault") + " RIO1", Category.Information);
					} 
					else 
					{
						// Get the RIO600 version
						orderCode = conpackUtilities.GetOrderCodeFrmHWCompos(nso);
						// Version.Parse throws on a malformed version string; the outer catch
						// logs it and the method returns false.
						riosVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(orderCode));
                        
                        // RIO600 1.1 or below (read config from version 1)
                        if (riosVersion < new Version(1, 2))
                        {
                            if (isDisableFTPAuth)
                            {
                                iedName = "RIO1";
                                result = true;
                                onGoingOperation = "Reading file from IED.";
                                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("techKeySetToDefault") + " RIO1", Category.Information);
                            }
                            else
                            {
                                // The configuration is re-read into tempRioConf.scd, replacing the
                                // path of the first probe, so finally deletes this file instead.
                                localFile = ConPackUtilitiesRIO.GetADFileDirectory(nso);
                                localFile = Path.Combine(localFile, "tempRioConf.scd");

                                onGoingOperation = "Reading file from IED.";
                                try
                                {
                                    // OpenFTPConnection may change IEDusername and IEDpasswd
                                    // through ref; the values it returns are the ones used for the
                                    // read and the later write-back.
                                    result = commHelper.OpenFTPConnection(nso, ref IEDusername, ref IEDpasswd, ConPackUtilitiesRIO.ConnPackDispatcher.CONNPACK, false);
                                    if (result)
                                    {
                                        // When the connection needed credentials other than the
                                        // built-in defaults, password authentication and the
                                        // password are stored on the data object, creating the
                                        // property table first if it is absent.
                                        if (IEDusername != ConPackUtilitiesRIO.FTP_USER_NAME || IEDpasswd != ConPackUtilitiesRIO.FTP_PASSWORD)
                                        {
                                            if (!nso.Dso.HasPropertyTable(_tableName))
                                            {
                                                nso.Dso.CreatePropertyTable(_tableName);
                                            }
                                            nso.Dso.SetPropertyValue("none", false);
                                            nso.Dso.SetPropertyValue("password", true);
                                            nso.Dso.SetPropertyValue("AuthenticationPassword", IEDpasswd);
                                        }
                                        
                                        result = commHelper.ReadFileFromIED(nso, localFile, IEDusername, IEDpasswd, false);
                                        if (commHelper != null)
                                        {
                                            commHelper.FTPClose();
                                        }
                                    }
                                    // Checked even when the connection failed, so the flag
                                    // reflects whatever the helper recorded.
                                    if (commHelper.TempOldConfFileVersion)
                                    {
                                        isConfigFileTempVersion = true;
                                    }
                                }
                                catch (Exception exception)
                                {
                                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("ftpReadFailed") + exception.Message, Category.Information);
                                    result = false;
                                }
                                // Any failure in opening, reading or the catch above shows one
                                // error dialog and leaves result false, which skips the name
                                // parsing and the key handling.
                                if (!result)
                                {
                                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("setIEDNameFailure"), Category.Error);
                                    MessageBox.Show(resourceManager.GetString("establishCommunication"), string.Format(resourceManager.GetString("wizardControl.Title"), ((PCMConfigurationWizard)this.parentWizard).Text), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }

                                if (result)
                                {
                                    try
                                    {
                                        // The name is the iedName attribute of the first
                                        // ConnectedAP; a missing node or attribute throws, is
                                        // caught below and sets result false.
                                        iedName = XMLHandler.GetXPathNodes(localFile, "/SCL/Communication/SubNetwork/ConnectedAP")[0].Attributes["iedName"].Value;
                                        result = true;
                                    }
                                    catch (Exception exception)
                                    {
                                        new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("getIEDNameFailure") + exception.Message, Category.Information);
                                        result = false;
                                    }
                                }
                            }
						}
						else
					    // RIO600 1.2 or above (read config from version 2)
					    {
							localFile = ConPackUtilitiesRIO.GetADFileDirectory(nso);
							localFile = Path.Combine(localFile, "tempRioConf.scd");

							// Same sequence as the older branch, except that the progress text
							// comes from resources.
							onGoingOperation = resourceManager.GetString("onGoingOperation");
							try
							{
                                result = commHelper.OpenFTPConnection(nso, ref IEDusername, ref IEDpasswd, ConPackUtilitiesRIO.ConnPackDispatcher.CONNPACK, false);
								if (result)
								{
                                    if (IEDusername != ConPackUtilitiesRIO.FTP_USER_NAME || IEDpasswd != ConPackUtilitiesRIO.FTP_PASSWORD)
                                    {
                                        if (!nso.Dso.HasPropertyTable(_tableName))
                                        {
                                            nso.Dso.CreatePropertyTable(_tableName);
                                        }
                                        nso.Dso.SetPropertyValue("none", false);
                                        nso.Dso.SetPropertyValue("password", true);
                                        nso.Dso.SetPropertyValue("AuthenticationPassword", IEDpasswd);
                                    }
                                    
                                    result = commHelper.ReadFileFromIED(nso, localFile, IEDusername, IEDpasswd, false);
									if (commHelper != null)
									{
										commHelper.FTPClose();
									}
								}
								if (commHelper.TempOldConfFileVersion)
								{
									isConfigFileTempVersion = true;
								}
							}
							catch (Exception exception)
							{
								new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("ftpReadFailed") + exception.Message, Category.Information);
								result = false;
							}
							if (!result)
							{
								new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("setIEDNameFailure"), Category.Error);
								MessageBox.Show(resourceManager.GetString("establishCommunication"), string.Format(resourceManager.GetString("wizardControl.Title"), ((PCMConfigurationWizard)this.parentWizard).Text), MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
							
                            if (result)
							{
								try
								{
                                    iedName = XMLHandler.GetXPathNodes(localFile, "/SCL/Communication/SubNetwork/ConnectedAP")[0].Attributes["iedName"].Value;
                                    result = true;
								}
								catch (Exception exception)
								{
									new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("getIEDNameFailure") + exception.Message, Category.Information);
									result = false;
								}
							}
						}
					}

                    // check SCL editions (which is for the IED not identical to PCM600 information)
                    if (commHelper.ReadFileFromIED(nso, localFile, IEDusername, IEDpasswd, false))
                    {
                        // Default edition: a missing version attribute, or any value other than
                        // "2007", keeps Edition2003; "2007" gives Edition2007.
                        iedSclEdition = SclEdition.Scl61850Editions.Edition2003;
                        try
                        {
                            XmlNodeList scdRootNodes = XMLHandler.GetXPathNodes(localFile, "/SCL");
                            if (scdRootNodes[0].Attributes["version"] != null)
                            {
                                string version = scdRootNodes[0].Attributes["version"].Value;
                                if (version == "2007")
                                {
                                    iedSclEdition = SclEdition.Scl61850Editions.Edition2007;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Unknown disables the comparison below, so a parse failure never
                            // blocks the flow.
                            iedSclEdition = SclEdition.Scl61850Editions.Unknown;
                            new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Could get set scl edition: " + e.Message, Category.Information);
                        }

                        pcmSclEdition = nso.GetSclEdition(SclEdition.Of.Custom);
                        // A dialog appears only when both editions are known and differ, e.g. the
                        // device at 2007 and the project at 2003.
                        if (pcmSclEdition != SclEdition.Scl61850Editions.Unknown && iedSclEdition != SclEdition.Scl61850Editions.Unknown && iedSclEdition != pcmSclEdition)
                        {
                            DialogResult userDecision;
                            // From version 1.6 the user may continue with OK; Button2 (Cancel) is
                            // the default, so pressing Enter aborts.
                            if (riosVersion >= new Version(1, 6))
                            {
                                userDecision = MessageBox.Show(
                                    Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyText + "\n\n" +
                                    Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgIed + ":	" + iedSclEdition + "\n" +
                                    Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgPcm + ":	" + pcmSclEdition + "\n\n" +
                                    Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyQuestion
                                    , Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgHeader, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                            }
                            else
                            {
                                // not supported RIO versions
                                MessageBox.Show(
                                    Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyText_2 + "\n\n" +
                                    Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgIed + ":	" + iedSclEdition + "\n" +
                                    Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgPcm + ":	" + pcmSclEdition + "\n\n"
                                    , Dyn_WizardUITexts.SclEditionsDifferentTechnicalKeyDlgHeader, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                                // Older versions only inform; the forced Cancel makes the method
                                // return false.
                                userDecision = DialogResult.Cancel;
                            }
                            if (userDecision == DialogResult.Cancel)
                            {
                                // Returning here still runs finally, deleting the downloaded
                                // files.
                                return false;
                            }
                        }
                    }

                    // prepare setting of scl technical key to desired
					if (result)
					{
						// The device name is compared without regard to case against the two
						// default names; only a device still carrying a default name, and a data
						// object that has the key property, goes through the rewrite-and-reboot
						// path.
						if ((string.Compare(iedName, DefaultIedName, StringComparison.InvariantCultureIgnoreCase) == 0 || 
							 string.Compare(iedName, DefaultIedName2, StringComparison.InvariantCultureIgnoreCase) == 0) &&
							nso.Dso.HasProperty("SCLTechnicalKey"))
						{
							// Declining the reboot returns false at the else branch below, leaving
							// the device and the key unchanged.
							if (DialogResult.Yes == MessageBox.Show(string.Format(resourceManager.GetString("questionRebootIED"), iedName, nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString()), resourceManager.GetString("Reboot"), MessageBoxButtons.YesNo, MessageBoxIcon.Question))
							{
								string sclTechKey = "";

								// The project's current key is kept so it can be restored after
								// the temporary switch and written into the device configuration.
								sclTechKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();

								string source = "";
								rebootRequired = true;

								// Read ethernet parameters
								try
								{
									try
									{
										// The wrapper is created lazily; if creation fails the
										// error is swallowed and the IP lookup below throws, is
										// logged, and falls back to the IP property.
										if (this.communicationWrapper == null)
										{
											this.communicationWrapper = new PCMCommunicationWrapper();
										}
									}
									catch
									{
										// Log nothing
									}

									try
									{
										source = this.communicationWrapper.GetSelectedIPAddress(nso);
									}
									catch
									{
										new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Getting active IP address from communication wrapper failed.", Category.Information);
									}

									// Source address order: wrapper selection first, then the data
									// object's IP property; with neither, a warning is shown and
									// the method returns false.
									if (string.IsNullOrEmpty(source))
									{
										if (nso.Dso.HasProperty("IP"))
										{
											source = (string)nso.Dso.GetPropertyValue("IP");
										}
										else
										{
											MessageBox.Show(resourceManager.GetString("unknownIP"), resourceManager.GetString("readConf"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
											return false;
										}
									}
								}
								catch
								{
									// Log nothing
								}

								string prim = "";
								string secon = "";
								string address = "";
								// Fallback device address used when the parameter file has no eIp
								// entry; the other network and SNTP values default to empty
								// strings.
								string ip = "192.168.2.10";
								string ipSubNet = "";
								
								// Temporarily set the technical key to current technical key to run communication
								try
								{
									if (nso.Dso.HasProperty("SCLTechnicalKey"))
									{
										// The key is switched to the name the device currently
										// reports and the OPC server restarted, so the following
										// parameter download reaches the device under that name.
										nso.Dso.SetPropertyValue("SCLTechnicalKey", iedName);
									}

									try
									{
										commHelper.RestartOPCServer(nso);
									}
									catch
									{
									}
								}
								catch
								{
								}

								string targetIOParamFile = string.Empty;

								try
								{
									// A stale parameter file is deleted first so Load never reads
									// an old copy if the download writes nothing.
									targetIOParamFile = Path.Combine(ConPackUtilitiesRIO.GetADFileDirectory(nso), IoParamFileName);
									if (File.Exists(targetIOParamFile))
									{
										File.Delete(targetIOParamFile);
									}

                                    // Uses RemoteFilePath with ftpUserName and ftpPassword, not
                                    // the configuration credentials used above.
                                    result = commHelper.ReadFileFromIED(nso, RemoteFilePath, targetIOParamFile, ftpUserName, ftpPassword, false);

									if (result)
									{
										this.xDoc = new XmlDocument();
										this.xDoc.PreserveWhitespace = false;
										this.xDoc.Load(targetIOParamFile);

										// Read SNTP parameters
										foreach (XmlNode pos in XMLHandler.GetXPathNodes(this.xDoc, "/IED/Position[@id = '0' and @type = 'General']"))
										{
											foreach (XmlNode par in pos.ChildNodes)
											{
												// A child without a name attribute throws; the catch
												// below logs it and the values found so far stay,
												// with defaults for the rest.
												if (string.Compare(par.Attributes["name"].Value, "eIp", StringComparison.InvariantCultureIgnoreCase) == 0)
												{
													ip = par.InnerText;
												}

												if (string.Compare(par.Attributes["name"].Value, "eIpSubNet", StringComparison.InvariantCultureIgnoreCase) == 0)
												{
													ipSubNet = par.InnerText;	
												}

												if (string.Compare(par.Attributes["name"].Value, "eIpGateWay", StringComparison.InvariantCultureIgnoreCase) == 0)
												{
													address = par.InnerText;	
												}

												if (string.Compare(par.Attributes["name"].Value, "eIpSNTPpri", StringComparison.InvariantCultureIgnoreCase) == 0)
												{
													prim = par.InnerText;	
												}

												if (string.Compare(par.Attributes["name"].Value, "eIpSNTPsec", StringComparison.InvariantCultureIgnoreCase) == 0)
												{
													secon = par.InnerText;	
												}
											}
										}
									}
									else
									{
										// A failed download is turned into an exception so it is
										// logged by the same catch; the flow continues with the
										// default network values.
										throw new PCMToolException(resourceManager.GetString("invaildParameterFile"), Category.Error);
									}
								}
								catch (Exception exception)
								{
									new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Could not read SNTP parameter values. " + exception.Message, Category.Information, string.Empty, nso.Caption, this);
								} 
								finally
								{
									// The parsed document is released whether parsing succeeded or
									// not.
									this.xDoc = null;
								}

								try
								{
									if (nso.Dso.HasProperty("SCLTechnicalKey"))
									{
										// Restores the project's key and restarts the OPC server
										// after the temporary switch.
										nso.Dso.SetPropertyValue("SCLTechnicalKey", sclTechKey);
									}

									try
									{
										commHelper.RestartOPCServer(nso);
									}
									catch
									{
									}
								}
								catch
								{
								}

								// Rewrites the local configuration, replacing the device name with
								// the project key and inserting the source address, SNTP servers,
								// gateway, IP and subnet gathered above.
								conpackUtilities.ChangeSCLTechnicalKey(localFile, iedName, sclTechKey, source, prim, secon, address, ip, ipSubNet);

								// Write back the new configuration file to IED
								try
								{
                                    // A temporary old-format file is written back under
                                    // ConfigRemoteFile; otherwise the helper's default remote path
                                    // is used.
                                    if (isConfigFileTempVersion)
									{
                                        result = commHelper.WriteFileToIED(nso, ConfigRemoteFile, localFile, IEDusername, IEDpasswd, false);
									}
									else
									{
                                        result = commHelper.WriteFileToIED(nso, localFile, IEDusername, IEDpasswd, false);
									}
								}
								catch (Exception exception)
								{
									new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("ftpReadFailed") + exception.Message, Category.Information);
									result = false;
								}

								if (!result)
								{
									new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("setIEDNameFailure"), Category.Error);
									MessageBox.Show(resourceManager.GetString("establishCommunication"), string.Format(resourceManager.GetString("wizardControl.Title"), ((PCMConfigurationWizard)this.parentWizard).Text), MessageBoxButtons.OK, MessageBoxIcon.Error);
								}

								// Appends the restored key to the progress text, with a newline
								// passed as the first format argument.
								this.onGoingOperation = this.onGoingOperation + string.Format(resourceManager.GetString("onGoingOperationDefaultValueMsg"), "\n", sclTechKey);

								// Reassign the SCL derived technical key to the PCM600 memory
								if (!string.IsNullOrEmpty(iedName))
								{
									if (nso.Dso.HasProperty("SCLTechnicalKey"))
									{
										// Until the reboot the device still answers under its old
										// name, so the key is switched back to iedName for the
										// reboot call.
										nso.Dso.SetPropertyValue("SCLTechnicalKey", iedName);

										try
										{
											commHelper.RestartOPCServer(nso);
										}
										catch
										{
										}

										new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Changed SCLTechnicalKey to: " + iedName, Category.Information);
									}
								}

								string hwComposFile = string.Empty;

                                // Reboot IED to reflect the new SCL technical key
                                try
                                {
									// Short-circuit: the device is rebooted only if the write-back
									// succeeded, and the compose file is downloaded again only
									// after a successful reboot; any exception is swallowed.
									result = result && RebootIED();
                                    if (result)
                                    {
										conpackUtilities.DownloadHWComposFile(nso, out hwComposFile);
										bool isValidHwComposFile = conpackUtilities.IsValidFile(ref hwComposFile, 0) && conpackUtilities.IsValidFile(ref hwComposFile, 1);
                                    }
                                }
                                catch
                                {
                                }

                                // Reassign the prefered technical key to the PCM600 memory
                                if (!string.IsNullOrEmpty(sclTechKey))
								{
									if (nso.Dso.HasProperty("SCLTechnicalKey"))
									{
										// Final step: the project's key becomes the stored key
										// again, matching the name the device has after rebooting
										// with the rewritten configuration.
										nso.Dso.SetPropertyValue("SCLTechnicalKey", sclTechKey);

										new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Changed SCLTechnicalKey to: " + sclTechKey, Category.Information);

										try
										{
											commHelper.RestartOPCServer(nso);
										}
										catch
										{
										}
									}
								}
							}
							else
							{
								return false;
							}
						}
						else
						{
                            // Device already has a non-default name: the project adopts it as its
                            // key with no write to the device.
                            if (!string.IsNullOrEmpty(iedName))
                            {
                                if (nso.Dso.HasProperty("SCLTechnicalKey"))
                                {
                                    nso.Dso.SetPropertyValue("SCLTechnicalKey", iedName);
                                }
                            }

							// Check whether a second device with the same SCL technical key exists (on same network)
                            if (nso.Dso.HasProperty("SCLTechnicalKey"))
                            {
                                // The stored key is read back and compared case-sensitively with
                                // iedName; a match restarts the OPC server, a mismatch reports the
                                // duplicate-name error and returns false.
                                if (string.Compare(nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString(), iedName, StringComparison.InvariantCulture) == 0)
                                {
                                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("sclTechKeyChangeOk"), Category.Information);
                                    this.onGoingOperation = this.onGoingOperation + string.Format(resourceManager.GetString("onGoingOperationIEDNameDefinedMsg"), "\n", iedName);

                                    try
                                    {
                                        commHelper.RestartOPCServer(nso);
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("setIEDNameFailure"), Category.Error);
                                    MessageBox.Show(resourceManager.GetString("twoWithSameIEDName"), string.Format(resourceManager.GetString("wizardControl.Title"), ((PCMConfigurationWizard)this.parentWizard).Text), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("establishCommunication"), Category.Debug);
                                    result = false;
                                }
                            }
						}
					}
				}
				else
				{
					// Without a hardware compose file nothing else is attempted.
					result = false;
					MessageBox.Show(resourceManager.GetString("connectionToIEDFailed"), string.Format(resourceManager.GetString("wizardControl.Title"), ((PCMConfigurationWizard)this.parentWizard).Text), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			catch (Exception exception)
			{
				// Any unexpected exception, including a malformed version string from
				// Version.Parse, is logged and makes the method return false.
				new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("setIEDNameFailure") + " " + exception.Message, Category.Error);
				result = false;
			} 
			finally
			{
				// Cleanup runs on every return path above, including the early returns.
				commHelper.OnUpdateEvent -= new CommunicationHelper.UpdateEventHandler(commHelper_OnUpdateEvent);
				commHelper.Dispose();

				// Delete HW compose file from PC
				if (File.Exists(localHwCoposFile))
				{
					File.Delete(localHwCoposFile);
				}

				// Delete configuration file from PC
				if (File.Exists(localFile))
				{
					File.Delete(localFile);
				}

				// Lets the UI process pending messages after the blocking dialogs and transfers.
				Application.DoEvents();
			}

			return result;
		}

        /// <summary>
        /// callback for communication wrapper; does nothing
        /// </summary>
        /// <param name="e">Update Event parameter object</param>
        private void commHelper_OnUpdateEvent(UpdateEventEventArgs e)
		{
		}
		#endregion

        /// <summary>
        /// Function to get the top most parent IED Nso
        /// </summary>
        /// <param name="selectedNso">NSO to check</param>
        /// <returns>Parent Nso</returns>
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            IPCMNavigatorStructureObject parentNso = selectedNso;
            try
            {
                // Walks up from the given object until its data-structure type is IED61850; an
                // object that is already an IED is returned unchanged.
                while ((int)parentNso.Dso.DataStructureObjectType != (int)ProjectDataWrapper.CDS.DataStructureObjectType.IED61850)
                {
                    parentNso = parentNso.GetParent();
                    // Reaching the root (null) or the Project level means no enclosing IED, so
                    // null is returned; e.g. a project-level object yields null rather than
                    // looping.
                    if (parentNso == null || parentNso.Dso.DataStructureObjectType == DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.Project)
                    {
                        parentNso = null;
                        break;
                    }
                }
            }
            catch
            {
                // Any exception during the walk also yields null, so callers must handle null.
                parentNso = null;
            }
            return parentNso;
        }

        /// <summary>
        /// Get the Default Value of BasicInformation from Ordercode.xml
        /// </summary>
        public void UpdateIEDBasicInformation()
        {
            string path = string.Empty;
            XmlNode IOModulesNode = null;
            try
            {
                // Selects the IOModules node of the configuration whose CommunicationModule
                // attribute equals the current order-code version.
                path = "//ProductTypeCode/Configurations/Configuration[@CommunicationModule='" + ConPackUtilitiesRIO.OrderCodeVersion + "']/IOModules";
                IOModulesNode = ConPackUtilitiesRIO.OrderNumber.Get_ProductTypeCodePage_XmlDoc().SelectSingleNode(path);
                // Each limit is overwritten only if its attribute exists; a missing attribute
                // leaves the field at its previous value.
                if (IOModulesNode.Attributes["maxChannels"] != null)
                {
                    maxIo = int.Parse(IOModulesNode.Attributes["maxChannels"].Value.ToString());
                }
                if (IOModulesNode.Attributes["channelLimit"] != null)
                {
                    SINGLE_PSM_LIMITED_CHANNELS = int.Parse(IOModulesNode.Attributes["channelLimit"].Value.ToString());
                }
                if (IOModulesNode.Attributes["maxPoints"] != null)
                {
                    MAX_POINTS = int.Parse(IOModulesNode.Attributes["maxPoints"].Value.ToString());
                }
                if (IOModulesNode.Attributes["pointsLimit"] != null)
                {
                    SINGLE_PSM_LIMITED_POINT = int.Parse(IOModulesNode.Attributes["pointsLimit"].Value.ToString());
                }
            }
            catch (Exception exception)
            {
                new PCMToolException("UpdateIEDBasicInformation: " + exception.Message, Category.Information);
                // Fallback limits apply when the node is missing (a null reference) or any
                // attribute is not an integer; these four assignments replace every limit,
                // including any parsed before the failure.
                maxIo = 40;
                SINGLE_PSM_LIMITED_CHANNELS = 20;
                MAX_POINTS = 20;
                SINGLE_PSM_LIMITED_POINT = NO_OF_POSITIONS;
            }
        }
    }
}
