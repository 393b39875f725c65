namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Resources;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml.Linq;

    using Crownwood.DotNetMagic.Controls;
    using Crownwood.DotNetMagic.Forms;

    using DRAVEVIO.PCM.Data;
    using DRAVEVIO.PCM.PCMConfigurationWizard;
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.Utility;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;
    using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;

    using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;
    using static DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.SclEdition;
    using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
    using System.Linq;

    /// <summary>
    /// Wizard class for configuring a bay level IED CPC Connectivity Package. This class is also used to edit an existing CPC Connectivity Package IED
    /// </summary>
    public partial class ConfigurationWizardRIO : WizardDialog, IPCMConfigurationWizard, IDisposable, IProgressReportingDispatcher {
        #region Private Methods
        /// <summary>
        /// Handles the OrderCodeGenerate function
        /// </summary>
#if SERIAL_ORDERCODEGENERATE // another product version's generation over a serial device API (IEDToolConnector, product_info_code, ...) that is not in the code; nothing calls it: btnOrderCodeGenerate_Click is the Generate handler
        void OrderCodeGenerate(bool showConnPackProgressBar) {
            // Set true only once the device is reached on the online path.
            _isOnlineOrderCode = false;
            String orderCodeCfgfrm = String.Empty;
            String strIEDName = String.Empty;

            var tempFileLocation = string.Empty;
            var temp_FileLocation = string.Empty;

            var commHelper = new CommunicationHelper(nso);

            var isModuleMismatchInIED = false;
            var result = false;

            List<string> l_ProductTypeCodeFunctions = new List<string>();
            string strModuleComposition = string.Empty;
            Version nsoVersion = new Version(1, 0);

            totalStepsInOperation = 0;
            currentStepInOperation = 0;

            if (this.progressBarController == null) {
                this.progressBarController = new ProgressBarController(showConnPackProgressBar);
            }
            this.progressBarController.SubscribeReporter(this);

            var uiThreadContext = SynchronizationContext.Current;

            String t_OrderCode = "";
            String t_IEDVersion = "";

            // Online mode checks reachability on the UI thread before starting the worker, so an
            // offline device never starts the operation.
            if (this.onlinePathSelected) {
                var isDeviceOnline = commHelper.IsDeviceOnline(nso);
                if (isDeviceOnline == false) {
                    MessageBox.Show(resourceManager.GetString("connectionToIEDFailed"), string.Format(resourceManager.GetString("wizardControl.Title"), ((DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard)parentWizard).Text), MessageBoxButtons.OK, MessageBoxIcon.Error);

                    parentWizard.EnableBackButton = Status.Yes;
                    parentWizard.EnableCancelButton = Status.Yes;
                    parentWizard.EnableNextButton = Status.No;
                    this.btnOrderCodeGenerate.Enabled = true;
                    return;
                }
            }

            // Offline mode asks for confirmation first when started from the composition update
            // tool. Answering No returns before any thread is created.
            if (this.onlinePathSelected == false && this.WarnUserInCUTOperation()) {
                return;
            }

            var t = new Thread(() => {
                // Within a try/catch, to handle exceptions
                var isCommSessionReady = false;
                Exception commEx = new Exception();
                CommunicationHelper CH = null;
                Version IED_version = new Version("2.2");
                try {
                    if (this.onlinePathSelected) {
                        // The version is read from the inventory. When the read fails, IED_version
                        // keeps its "2.2" default.
                        result = conpackUtilities.GetIEDVersionFromInventory(nso, false, ref t_IEDVersion);
                        if (result == true) {
                            IED_version = Version.Parse(t_IEDVersion);
                        }
                    } else {
                        var ns = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso);
                        IED_version = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(ns));
                    }

                    // MigrateOrderCode fills t_OrderCode from the device. When it returns false,
                    // the else branch asks the user and falls back to the order code typed into
                    // the form.
                    if (!(false == this.conpackUtilities.MigrateOrderCode(uiThreadContext, nso, ref t_OrderCode))) {
                        // Offline, the MAC is written before the session opens, so it is set even
                        // if communication fails later.
                        if (!this.onlinePathSelected)
                            this.conpackUtilities.SetMacAddress(nso, ":", wantToConfirmMsg: null);

                        // Get the COM port parameters to be used for communication
                        var config = CommunicationUtil.GetCommunicationConfiguration(nso);
                        CH = new CommunicationHelper(nso);
                        CH.BeginSession(nso);

                        if (false == CH.IsSessionConnected) {
                            ShowMessageBoxOnError(resourceManager.GetString("CommunicationError"), resourceManager.GetString("commError"));
                            result = false;
                        } else {
                            isCommSessionReady = true;
                            #region Session Connected for Communication
                            onGoingOperation += "\n" + resourceManager.GetString("creatingCOMConfig");
                            OnReportProgressEvent();
                            // The connector is disposed at the end of this block, on every path
                            // including the early returns below.
                            using (var itc = new IEDToolConnector(
                                config.Port,
                                connSettings: new DRAVEVIO.CPC.SW.PDS.PackTool.API.ConnectionSettings() { BaudRate = BaudRate.BAUD_57600 })) {

                                var productCode = t_OrderCode;
                                productCode = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.RemoveEmbeddedFlags(productCode);
                                _isOnlineOrderCode = true;
                                this.GetOrderCodeConfigured(ref orderCodeCfgfrm, isCommSessionReady, itc, t_OrderCode, IED_version, false, ref _isOnlineOrderCode);

                                // Device discovery. Without a found device no product or module
                                // data can be read, so result is set false and later steps are
                                // skipped.
                                var findResult = itc.Find(5017);
                                if (findResult.IsOk == false) {
                                    ShowMessageBoxOnError(resourceManager.GetString("devDiscoverError"));

                                    // This ends the outer commHelper, not CH. CH is still closed
                                    // in finally because isCommSessionReady is true.
                                    commHelper.EndSession();

                                    result = false;
                                } else {
                                    onGoingOperation += "  -  Ready";

                                    if (this.onlinePathSelected == true) {
                                        orderCodeCfgfrm = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.RemoveEmbeddedFlags(orderCodeCfgfrm);
                                        // Get the entire Product Code
                                        product_info_code extendedInfo = new product_info_code();
                                        var productInfoResult = conpackUtilities.CreateProductInfo(nso, orderCodeCfgfrm, extendedInfo);
                                        // An unknown production code stops the whole operation. A
                                        // missing MAC is tolerated by continuing with an empty
                                        // product info.
                                        if (productInfoResult.ErrorCode == (int)EnumError.UNRECOGNIZED_PRODUCTION_CODE) {
                                            CH.EndSession();
                                            MessageBox.Show(resourceManager.GetString("UnrecognizedProrductionCode"), resourceManager.GetString("constructionFailure"));
                                            result = false;
                                            return;
                                        } else if (productInfoResult.ErrorCode == (int)EnumError.MAC_ADDRESS_IS_MANDATORY_FOR_ALLOCATION) {
                                            productInfoResult.Data = new product_info_code();
                                        }

                                        var readIEDVersionFromTargetResult = conpackUtilities.ReadIEDVersionFromTarget(
                                            itc: itc,
                                            productionCode: orderCodeCfgfrm,
                                            productCode: productInfoResult.Data.ProductionCode,
                                            fwVersion: DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.GetIEDVersion(orderCodeCfgfrm),
                                            ied_Version: ref t_IEDVersion,
                                            progressReportAction: null);
                                        if (readIEDVersionFromTargetResult.IsOk == false) {
                                            ShowMessageBoxOnError(resourceManager.GetString("invalidProrductionCode"), resourceManager.GetString("objectTypeWizard"));
                                            CH.EndSession();
                                            result = false;
                                            return;
                                        }
                                        onGoingOperation += "\n" + resourceManager.GetString("readingModuleDetails");

                                        var readAllComponents = true;
                                        var isTargetARIOCco = false;
                                        var isTargetARIOCtrl = false;
                                        conpackUtilities.GetRIOTypeVersionFromTarget(itc, ref isTargetARIOCco, ref isTargetARIOCtrl);
                                        // Controller-type targets are read without the full target
                                        // information.
                                        if (isTargetARIOCtrl == true || isTargetARIOCco == true) {
                                            readAllComponents = false;
                                        }
                                        var moduleExtractionResult = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions.Modules.ModuleExtensions.ExtractModulesFromTarget(
                                            itc: itc,
                                            productCode: productInfoResult.Data.ProductionCode,
                                            fwVersion: t_IEDVersion,
                                            readItcTargetInformation: readAllComponents,
                                            progressReportAction: null);
                                        // Null data means the read failed, while an empty module
                                        // list is still accepted and gives an empty composition.
                                        if (moduleExtractionResult.Data == null) {
                                            ShowMessageBoxOnError(resourceManager.GetString("moduleDetailsCodeError"));
                                            CH.EndSession();
                                            result = false;
                                            return;
                                        }

                                        var configurations = new List<String>();
                                        moduleExtractionResult.Data.List.ForEach(module => {
                                            configurations.Add(module.ComponentId.ToString());
                                        });
                                        strModuleComposition = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.ConvertComponentsToPhysicalFields(configurations);

                                        onGoingOperation += "  -  Ready";
                                    } else {
                                        var macAddrArr = new string[6];
                                        string oldMAC = string.Empty;
                                        // WinForms controls must be read on the UI thread, and
                                        // this code runs on the worker thread. Send blocks until
                                        // the read is done.
                                        uiThreadContext.Send((state) => {
                                            var oldMACStr = cmbComMod.Text;
                                            // The combo shows the MAC with ':' separators. It is
                                            // switched to '-' here, but newMAC below is built with
                                            // ':', so the two differ whenever the combo holds a
                                            // MAC.
                                            oldMAC = oldMACStr.Replace(":", "-");
                                        }, null);
                                        uiThreadContext.Send((state) => {
                                            strModuleComposition = GetModuleComposition(",");
                                        }, null);
                                        List<NamedComponent> moduleCompos = new List<NamedComponent>();
                                        foreach (var module in strModuleComposition.Split(',')) {
                                            // Empty tokens come from consecutive separators, and
                                            // the cartridge entry has no module mapping, so both
                                            // are skipped.
                                            if (module.Equals(string.Empty)) continue;
                                            if (module.Equals("Cartridge1", StringComparison.InvariantCultureIgnoreCase)) continue;
                                            NamedComponent compo;
                                            var moduleName = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.GetStr(PortablePhysicalCompMapping.strDispMap, module);
                                            // A name that cannot be parsed still adds an empty
                                            // component, which keeps one entry per slot for the
                                            // mismatch check.
                                            moduleCompos.Add(PortablePhysicalCompMapping.TryParseName(moduleName, out compo) ? compo : new NamedComponent());
                                        }
                                        CommDevice dev;
                                        CH.ConnectToDevice(nso, out dev);
                                        int ciResult;

                                        ciResult = ConPackUtilitiesRIO.ModuleMismatchLogging(dev, strIEDName, moduleCompos);

                                        var logMsg = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ErrorCodes.GetErrorCodeDescription(ciResult);

                                        // Logged at error level whatever the outcome, including
                                        // success codes.
                                        AddLogEntry(2045, LogLevels.logERROR, logMsg);
                                        // Remembered so the SCL edition is cleared and the basic
                                        // configuration file is regenerated later.
                                        if ((Helper.ErrorCode)ciResult == Helper.ErrorCode.MODULE_COMPOSITION_MISSING_IN_IED) {
                                            isModuleMismatchInIED = true;
                                        }

                                        if (CH.EndSession() == false) {
                                            MessageBox.Show(resourceManager.GetString("closingSessionFailed"), resourceManager.GetString("closeSession"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }

                                        #region  MAC Address + IED Version Match
                                        var macAddress = conpackUtilities.GetMacAddressFrmHWCompos(nso);

                                        String newMAC = string.Empty;
                                        string[] temp;
                                        temp = macAddress.Split('-');

                                        // Keeps the raw octets for the subnet OR below. More than
                                        // six '-' separated parts would overflow the six-slot
                                        // array and throw.
                                        temp.CopyTo(macAddrArr, 0);
                                        foreach (var item in temp) {
                                            newMAC += item;
                                            newMAC += ":";
                                        }

                                        // Drops the trailing ':' left by the loop above. For
                                        // "00-1A-2B" the loop builds "00:1A:2B:" and this yields
                                        // "00:1A:2B". An empty MAC string gives ":" and then "".
                                        int substringLen = newMAC.Length - 1;
                                        newMAC = newMAC.Substring(0, substringLen);
                                        var macChanged = !newMAC.Equals(oldMAC);

                                        /* Update LSP - IP address in case Mac address is changed. */
                                        if (macChanged == true) {
                                            if (result == true) {
                                                // Runs only when result is true. On this offline
                                                // branch result is never set true in the shown code,
                                                // so the address stays as it was.
                                                var subnetID = dev.GetSubnetInfo(0xFB, 1, new TimeSpan(0, 0, 5));
                                                if (subnetID == null) {
                                                    aparatLocation.Text = null;
                                                } else {
                                                    // The subnet number read from the device is ORed
                                                    // into the first MAC octet and written back as two
                                                    // hex digits. For example, subnet 0x02 with octet
                                                    // "00" gives "02".
                                                    macAddrArr[0] = String.Format("{0:X2}", (Convert.ToInt16(subnetID.dllSubnetNumber) | Convert.ToInt16(macAddrArr[0], 16)));

                                                    if (conpackUtilities.ComputePlugandPlayNetworkAddress(macAddrArr, aparatLocation)) {
                                                        nso.Dso.SetPropertyValue(ConPackUtilitiesRIO.NetworkSettingsId.APARAT_LOCATION, aparatLocation.Text);
                                                    }
                                                }
                                            }
                                        }
                                        onGoingOperation += "\n" + resourceManager.GetString("communicationComplete");
                                        #endregion

                                        nso.Dso.SetPropertyValue(ConPackUtilitiesRIO.NetworkSettingsId.MAC_ADDRESS, newMAC);
                                    }

                                    onGoingOperation += "\n" + resourceManager.GetString("removingUnwantedInstances");
                                    OnReportProgressEvent();
                                    // Stale configuration, download parameters and log from an
                                    // earlier device state are dropped before the new composition
                                    // is recorded.
                                    nso.Dso.RemoveDataInstance("IED_CONFIG_PARAM_FILE");
                                    nso.Dso.RemoveDataInstance("IED_CONFIG_DOWNLOAD_PARAM");
                                    nso.Dso.RemoveDataInstance("Configuration_Log");
                                    onGoingOperation += "  -  Complete";
                                }
                            }

                            #endregion
                        }
                    } else {
                        // Answering No aborts and clears the form. Answering Yes continues offline
                        // with the order code taken from the fields.
                        var messageBoxResult = MessageBox.Show(resourceManager.GetString("devNotFound"), resourceManager.GetString("objectTypeWizard"), MessageBoxButtons.YesNo);
                        if (messageBoxResult == DialogResult.No) {
                            ClearOrderNumberCombos(uiThreadContext);
                            CH?.EndSession();
                            result = false;
                            return;
                        }
                        // Forces generation from the fields in the Bottom Up step below.
                        result = false;
                        // Get the order code from the fields
                        uiThreadContext.Send((state) => {
                            orderCodeCfgfrm = GetOrderCodeFromFields();
                        }, null);
                    }

                    #region Bottom Up
                    // Only offline: a config file is generated when an earlier step failed or no
                    // configuration log exists. The return value becomes the final result.
                    if ((false == result || conpackUtilities.FetchConfigurationLog(nso) == false) &&
                        this.onlinePathSelected == false) {
                        result = conpackUtilities.GenerateConfigFile(
                            nso: nso,
                            OrderNumberStr: orderCodeCfgfrm,
                            strIEDVersion: this.conpackUtilities.GetIEDVersionFromOrderCode(orderCodeCfgfrm),
                            needMigration: false);
                    }

                    #endregion
                } catch (DeviceNotFoundException commException) {
                    commEx = commException;
                    result = false;
                } catch (ArgumentException commException) {
                    commEx = commException;
                    result = false;
                    PCMMessageBox.Show(resourceManager.GetString("constructionFailure"), resourceManager.GetString("objectTypeWizard"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                } catch (DRAVEVIO.PCM.Data.Exceptions.DRAVEVIO_PCM_Utility_Exceptions_PCMConfigurationWizard commException) {
                    commEx = commException;
                    result = false;
                    // Error code 3 is reported as missing network settings, and any other code as
                    // a communication error.
                    if (commException.PCMErrorCode == 3) {
                        PCMMessageBox.Show(resourceManager.GetString("networkSettingNotConfigured"), resourceManager.GetString("networkUpdate"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    } else if (commException.PCMErrorCode != 3) {
                        PCMMessageBox.Show(resourceManager.GetString("communicationError") + '\n' + PCMConfigurationWizardResourceManager.GetString("LOG_COMMUNCIATION_ERROR_58001"), resourceManager.GetString("objectTypeWizard"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                } catch (OperationAbortedException commException) {
                    commEx = commException;
                    result = false;
                    PCMMessageBox.Show(resourceManager.GetString("constructionFailure"), resourceManager.GetString("objectTypeWizard"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                } catch (Exception commException) {
                    commEx = commException;
                    result = false;
                    PCMMessageBox.Show(resourceManager.GetString("constructionFailure"), resourceManager.GetString("objectTypeWizard"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                } finally {
                    // Events are switched back on through the UI thread in every outcome,
                    // including exceptions.
                    uiThreadContext.Send((state) => {
                        nso.Dso.EnableEvents = true;
                    }, null);

                    // Only a session that actually connected is ended here, because CH stays null
                    // before BeginSession.
                    if (true == isCommSessionReady && (CH != null)) {
                        CH.EndSession();
                    }

                    // Both temp paths are never assigned, so these calls always receive empty
                    // strings.
                    if (false == result) {
                        Core.FileRemoveBestEffort(temp_FileLocation);
                        Core.FileRemoveBestEffort(tempFileLocation);
                        parentWizard.EnableBackButton = Status.Yes;
                        parentWizard.EnableCancelButton = Status.No;
                        parentWizard.EnableNextButton = Status.Yes;
                        this.progressBarController.HideProgressBar();
                    }
                }

                // On failure Back and Next stay enabled and Cancel is disabled, so the user can
                // retry or move on.
                if (result == false) {
                    //Enable back button
                    parentWizard.EnableBackButton = Status.Yes;
                    //Disable cancel button
                    parentWizard.EnableCancelButton = Status.No;
                    //Enable next button
                    parentWizard.EnableNextButton = Status.Yes;
                } else {
                    if (this.onlinePathSelected) {
                        conpackUtilities.UpdateIEDVersion();
                        conpackUtilities.MigrateEngProject();
                        var updateMac = true;
                        if (!string.IsNullOrEmpty(t_OrderCode)) {
                            // A MAC is written only when the order code reports version 1.7 or
                            // later. With an empty order code updateMac stays true.
                            updateMac = (Version.Parse(DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.GetIEDVersion(t_OrderCode.Replace(" ", ""))) >= new Version(1, 7));
                        }

                        if (updateMac == true && this.conpackUtilities.SetMacAddress(nso, ":", wantToConfirmMsg: null) == false) {
                            if (MessageBox.Show(resourceManager.GetString("wantToAbortOrderCode"), resourceManager.GetString("cannotReadMac"), MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes) {
                                this.ClearOrderNumberCombos(uiThreadContext);
                                return;
                            }
                        }
                    } else {
                        this.conpackUtilities.UpdateIEDVersion();
                        // Clears the generate flag. It is set to "YES" again further down only if
                        // the user confirms.
                        nso.Dso.SetPropertyValue(ConfigurationFileLocation.PropertyID.GenerateConfigFile, string.Empty);
                    }

                    if (!string.IsNullOrEmpty(strModuleComposition)) {
                        nso.Dso.SetPropertyValue("moduleComposition", strModuleComposition);
                    }

                    // Ensures the property exists even when no composition was read. It is created
                    // after the set above, so it may not exist at the time of a first set.
                    if (false == nso.Dso.HasProperty("moduleComposition")) {
                        nso.Dso.CreatePropertySpec(new PropertySpec("moduleComposition", typeof(string)));
                    }

                    string currentOrderCode = string.Empty;
                    string currentIEDVersion = string.Empty;
                    DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions.PCMNavigatorStructureObjectExtensions.ReadOrderCode(nso, out currentOrderCode, out currentIEDVersion);

                    DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.SclEdition.Scl61850Editions editionExpected;
                    string configVersion;
                    byte[] referenceBytes;

                    /* Send Ied76 Support Message if the IED supports the support */
                    bool supportConfirmed = false;
                    DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.WantToConfirmSupport(nso, out supportConfirmed);
                    // When the IED confirms support and SCL 2 conformance is required, the log
                    // level is raised. When it does not confirm support, the stored SCL edition is
                    // cleared.
                    if (supportConfirmed == true &&
                        DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions.PCMNavigatorStructureObjectExtensions.IsScl2ConformanceRequired(
                            nso,
                            true,
                            forceUpdate: true)) {
                        DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.UpdateLogLevelOfIed(nso, isScl2Required: true);
                    } else {
                        /* Remove the Ied76Support flags only if it is not supported by the IED, to prevent clearing of it when user makes a cancel on the Retrofit wizard */
                        if (supportConfirmed == false) {
                            DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions.PCMNavigatorStructureObjectExtensions.ClearSclEdition(nso);
                        }
                    }

                    // The basic configuration file is (re)built when no SCD generation is expected
                    // or the modules mismatch. Otherwise the file is removed.
                    if (IED76SupportExtensions.IsIED76GenerateScd(out editionExpected, nso, "SCLEDITION") == false ||
                        isModuleMismatchInIED == true) {
                        if (isModuleMismatchInIED == true) {
                            DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions.PCMNavigatorStructureObjectExtensions.ClearSclEdition(nso);
                        }

                        if (this.conpackUtilities.GetBasicConfigurationFile(nso, out configVersion, out referenceBytes)) {
                            if (false == String.IsNullOrEmpty(configVersion)) {
                                nso.Dso.SetPropertyValue(ConPackUtilitiesRIO.PCM_ConfigFile_Version, configVersion);
                            }
                            nso.Dso.SetPropertyValue(ConfigurationFileLocation.PropertyID.ConfigFileLocation, referenceBytes);

                            // Unix epoch in milliseconds: 621355968000000000 is the tick count of
                            // 1970-01-01 UTC, and dividing by 10000 turns 100 ns ticks into ms.
                            // For example, 10000 ticks past the epoch gives "1".
                            var tstart = ((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000).ToString();
                            if (configVersion != "0.0.0.0") {
                                nso.Dso.SetPropertyValue(ConPackUtilitiesRIO.Show_Latest_Version, tstart);
                            }

                            if (!this.onlinePathSelected) {
                                if (MessageBox.Show(resourceManager.GetString("generateConfigMessage"), string.Format(resourceManager.GetString("generateConfigCaption"), configVersion), MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes) {
                                    nso.Dso.SetPropertyValue(ConfigurationFileLocation.PropertyID.GenerateConfigFile, "YES");

                                    DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions.PCMNavigatorStructureObjectExtensions.SetSclEdition(nso, Scl61850Editions.Ed2, SclEdition.Of.Config);
                                }
                            }
                        }
                    } else {
                        if (this.conpackUtilities.RemoveBasicConfigurationFile(nso) == false) {
                            // We always expect the file to get removed
                            Utils.TraceWarningLine("COULD NOT REMOVE ConfigurationFile");
                        }
                    }

                    // nso invalidation touches UI state, so it is marshalled to the UI thread.
                    DRAVEVIO.PCM.Utility.Core.SafeInvoke((state) => {
                        // When in non-UI thread InvokeRequired gets set, hence we invoke in UI thread
                        nso.Invalidate(this, true);
                    });

                    this.progressBarController.HideProgressBar();
                    this.OnReportProgressEvent();

                    // The list is never filled here, so this loop logs nothing.
                    foreach (var entry in l_ProductTypeCodeFunctions) {
                        if (entry.Contains(ProdCodeConstants.SUBVARIANT)) {
                            Utils.AddLogEntry(3001, LogLevels.logINFORMATION, string.Concat(resourceManager.GetString("configSubvarMessage"), " (", entry, ")"));
                        }
                    }
                    Utils.AddLogEntry(3001, LogLevels.logINFORMATION, string.Concat(resourceManager.GetString("completionMessage"), " (", IED_version, ")"));
                    if (this.onlinePathSelected == false) {
                        MessageBox.Show(resourceManager.GetString("completionMessage"), resourceManager.GetString("configWizard"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    this.OnReportProgressEvent();
                }
            });
            // A background thread does not keep the process alive if the wizard closes
            // mid-operation. The culture is copied so resource strings match the user's language.
            t.Name = resourceManager.GetString("ConfigurationWizardWorker");
            t.IsBackground = true;
            IPCMUserManagement userManagement = nso.Kernel.GetServiceTool("UMS") as IPCMUserManagement;
            t.CurrentUICulture = userManagement.GetCurrentCulture();
            t.Start();
            // The bar is shown after Start. Completion hides it from the worker.
            if (showConnPackProgressBar) {
                this.progressBarController.ShowProgressBar();
            }

        }
#endif
        /// <summary>
        /// function to read the current OrderNumber and IED version in the engineering tool
        /// </summary>
        /// <param name="t_OrderCode"></param>
        /// <param name="t_IED_version"></param>
        /// <returns></returns>
        public bool ReadOrderCode(IPCMNavigatorStructureObject nso, out String t_OrderCode, out String t_IED_version) {
            var result = true;
            bool? isDeviceOnline = false;
            t_OrderCode = string.Empty;
            // Default version reported when no order code can be read.
            t_IED_version = "1.2";
            var iedCurVersion = string.Empty;
            var commHelper = new CommunicationHelper(nso);
            var sclEditionOnCreate = nso.GetSclEdition(SclEdition.Of.Create);
            var sclEditionOnConfig = nso.GetSclEdition(SclEdition.Of.Config);
            var iedCurrentVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));

            /* Migration for IED7.5 SCLEdition Path */
            if (sclEditionOnConfig == Scl61850Editions.None) {
                if (false == SclEdition.ReadIedSclEdition(nso, out sclEditionOnConfig)) {
                    sclEditionOnConfig = Scl61850Editions.Ed1;
                }

                nso.SetSclEdition(sclEditionOnConfig, SclEdition.Of.Config);
            }

            /* Set the SCL Edition to Create, only while creation */
            if (sclEditionOnConfig != sclEditionOnCreate &&
                sclEditionOnCreate == Scl61850Editions.None) {
                nso.SetSclEdition(sclEditionOnConfig, SclEdition.Of.Create);
            }

            try {
                commHelper.BeginSession(nso);
                isDeviceOnline = commHelper.IsDeviceOnline(nso);
            } catch (Exception commException) {
                commHelper.EndSession();
                commHelper = null;
                result = false;
                MessageBox.Show(commException.Message, resourceManager.GetString("CommunicationError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (isDeviceOnline == true) {
                onGoingOperation += resourceManager.GetString("readingProdTypeCode");
                try {
                    #region ***** Bottom-Up *****
                    // Get the product type code
                    t_OrderCode = conpackUtilities.GetOrderCodeFrmHWCompos(nso);
                    // An empty order code means nothing could be read from the hardware, which
                    // counts as failure.
                    if (string.Compare(t_OrderCode, string.Empty, StringComparison.InvariantCultureIgnoreCase) == 0) {
                        result = false;
                    } else {
                        t_IED_version = ConPackUtilitiesRIO.GetIEDVersion(t_OrderCode);

                        /*Add the MAC Address into the PCMNSO Properties*/
                        if (iedCurrentVersion >= new Version(1, 7)) {
                            if (nso.Dso.HasProperty("MacAddress") == false) {
                                nso.Dso.CreatePropertySpec(new PropertySpec("MacAddress", typeof(string)));
                            }
                            var macAddress = conpackUtilities.GetMacAddressFrmHWCompos(nso);
                            nso.Dso.SetPropertyValue("MacAddress", macAddress);
                        } else {
                            if (nso.Dso.HasProperty("MacAddress") == false) {
                                nso.Dso.CreatePropertySpec(new PropertySpec("MacAddress", typeof(string)));
                            }
                            nso.Dso.SetPropertyValue("MacAddress", "00-00-00-00-00-00");
                        }

                        if (IsFromCompositionUpdateTool()) {
                            /* Get the ordercode from the PCMNSO Properties*/
                            var ns = DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso);

                            /* Get the IED version information from the properties of the tool */
                            iedCurVersion = ConPackUtilitiesRIO.GetIEDVersion(ns);

                            /* IF the IED version in the properties of the tool is different
                            * from the actual IED version, then display warning */
                            if (iedCurVersion.Equals(t_IED_version, StringComparison.InvariantCultureIgnoreCase) == false) {
                                MessageBox.Show(resourceManager.GetString("unableToMigrateIED"), resourceManager.GetString("captionCUT"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }

                            // Migration from IED7.6 support to IED7.5
                            DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO.IsIedVersionNotSupportedInCUT(nso, ref result, ref t_OrderCode, ref t_IED_version);
                        }
                    }
                    #endregion ***** Bottom-Up *****
                } catch (Exception e) {
                    result = false;
                    new PCMToolMessage("ReadOrderCode: " + e.Message, Category.Utility);
                    MessageBox.Show(resourceManager.GetString("readingOrderCodeFailed"), resourceManager.GetString("readingOrderCodeCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                } finally {
                    commHelper.EndSession();
                    commHelper = null;
                }
            } else {
                commHelper.EndSession();
                commHelper = null;
                result = false;
                MessageBox.Show(resourceManager.GetString("CommunicationError"), resourceManager.GetString("commError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            if (result) {
                onGoingOperation += "  -  Ready";
            } else {
                onGoingOperation += "  -  Failed";
            }
            OnReportProgressEvent();
            return result;
        }

        /// <summary>
        /// To confirm the user to proceed with the Retrofit Operation after creating ConfigurationWizard instance and before creating any progress bar instances
        /// </summary>
        /// <returns></returns>
        private bool WarnUserInCUTOperation() {
            // Returns true to abort, which only happens when the user declines. Proceeding deletes
            // the stored module file location.
            if (IsFromCompositionUpdateTool() == true) {
                // Warning message box
                if (MessageBox.Show(resourceManager.GetString("changeInCUTUpdate") + "\n" + resourceManager.GetString("wantToProceed"), resourceManager.GetString("captionCUT"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) {
                    return true;
                }
                var RIO_CONF_AD = "RIO_CONF";
                if (nso.Dso.HasProperty("ADModulesFileLocation", RIO_CONF_AD)) {
                    nso.Dso.DeletePropertySpec("ADModulesFileLocation", RIO_CONF_AD);
                }
            }
            return false;
        }
        /// <summary>
        /// Clear the Order Number combo boxes
        /// </summary>
        private void ClearOrderNumberCombos(SynchronizationContext uiThreadContext) {
            // Marshalled to the UI thread because it is called from the worker.
            uiThreadContext.Send((state) => {
                cmbPowerSupply2.Text = "";
                cmbHWPowerSupply2.Text = "";
                cmbSWPowerSupply2.Text = "";

                cmbPowerSupply1.Text = "";
                cmbHWPowerSupply1.Text = "";
                cmbSWPowerSupply1.Text = "";

                cmbComMod.Text = "";
                cmbHWComMod.Text = "";
                cmbSWComMod.Text = "";

                cmbPosition1.Text = "";
                cmbHWPosition1.Text = "";
                cmbSWPosition1.Text = "";

                cmbPosition2.Text = "";
                cmbHWPosition2.Text = "";
                cmbSWPosition2.Text = "";

                cmbPosition3.Text = "";
                cmbHWPosition3.Text = "";
                cmbSWPosition3.Text = "";

                cmbPosition4.Text = "";
                cmbHWPosition4.Text = "";
                cmbSWPosition4.Text = "";

                cmbPosition5.Text = "";
                cmbHWPosition5.Text = "";
                cmbSWPosition5.Text = "";

                cmbPosition6.Text = "";
                cmbHWPosition6.Text = "";
                cmbSWPosition6.Text = "";

                cmbPosition7.Text = "";
                cmbHWPosition7.Text = "";
                cmbSWPosition7.Text = "";

                cmbPosition8.Text = "";
                cmbHWPosition8.Text = "";
                cmbSWPosition8.Text = "";

                cmbPosition9.Text = "";
                cmbHWPosition9.Text = "";
                cmbSWPosition9.Text = "";

                cmbPosition10.Text = "";
                cmbHWPosition10.Text = "";
                cmbSWPosition10.Text = "";
            }, null);
        }

        /// <summary>
        /// Get the order code from the form controls
        /// </summary>
        /// <returns></returns>
        private String GetOrderCodeFromFields() {
            var sb = new StringBuilder();

            var comboArray = new List<ComboBox>() {
   // all power supply combo boxes.
   cmbPowerSupply2, cmbHWPowerSupply2, cmbSWPowerSupply2,cmbPowerSupply1, cmbHWPowerSupply1, cmbSWPowerSupply1,
   // Communication module combo boxes.
   cmbComMod, cmbHWComMod , cmbSWComMod,
   // all IO module combo boxes.
   cmbPosition1, cmbHWPosition1, cmbSWPosition1, 
   cmbPosition2, cmbHWPosition2, cmbSWPosition2, 
   cmbPosition3, cmbHWPosition3, cmbSWPosition3, 
   cmbPosition4, cmbHWPosition4, cmbSWPosition4, 
   cmbPosition5, cmbHWPosition5, cmbSWPosition5, 
   cmbPosition6, cmbHWPosition6, cmbSWPosition6, 
   cmbPosition7, cmbHWPosition7, cmbSWPosition7, 
   cmbPosition8, cmbHWPosition8, cmbSWPosition8, 
   cmbPosition9, cmbHWPosition9, cmbSWPosition9 ,
   cmbPosition10, cmbHWPosition10, cmbSWPosition10 
            };

            // Each of the 39 combos adds one token. An empty or missing selection, or
            // NotConfigStr, adds "-", so positions stay aligned for the 39-character check in
            // SetOrderNumberToFields.
            foreach (var cmb in comboArray) {
                if (cmb != null) {
                    if ((cmb.SelectedItem != null) &&
                        (false == ((OrderDisplayValuePair)(cmb.SelectedItem)).Name.Equals(String.Empty, StringComparison.InvariantCultureIgnoreCase))) {
                        if (false == ((OrderDisplayValuePair)(cmb.SelectedItem)).Name.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase)) {
                            sb.Append(((OrderDisplayValuePair)(cmb.SelectedItem)).Value);
                        } else {
                            sb.Append("-");
                        }
                    } else {
                        sb.Append("-");
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// thread safe function to get the order code from the form controls
        /// </summary>
        /// <returns></returns>
        private String GetOrderCodeFromFields(System.Threading.SynchronizationContext uiThreadContext) {
            StringBuilder orderCode = new StringBuilder();
            var comboArray = new List<ComboBox>() {
   // all power supply combo boxes.
   cmbPowerSupply2, cmbHWPowerSupply2, cmbSWPowerSupply2,cmbPowerSupply1, cmbHWPowerSupply1, cmbSWPowerSupply1,
   // Communication module combo boxes.
   cmbComMod, cmbHWComMod , cmbSWComMod,
   // all IO module combo boxes.
   cmbPosition1, cmbHWPosition1, cmbSWPosition1, 
   cmbPosition2, cmbHWPosition2, cmbSWPosition2, 
   cmbPosition3, cmbHWPosition3, cmbSWPosition3, 
   cmbPosition4, cmbHWPosition4, cmbSWPosition4, 
   cmbPosition5, cmbHWPosition5, cmbSWPosition5, 
   cmbPosition6, cmbHWPosition6, cmbSWPosition6, 
   cmbPosition7, cmbHWPosition7, cmbSWPosition7, 
   cmbPosition8, cmbHWPosition8, cmbSWPosition8, 
   cmbPosition9, cmbHWPosition9, cmbSWPosition9 ,
   cmbPosition10, cmbHWPosition10, cmbSWPosition10
                                        };

            foreach (var cmb in comboArray) {
                // Each combo is read through a separate blocking Send, giving one UI round-trip
                // per combo.
                uiThreadContext.Send(delegate {
                    if (cmb != null) {
                        if ((cmb.SelectedItem != null) &&
                             (false == ((OrderDisplayValuePair)(cmb.SelectedItem)).Name.Equals(String.Empty, StringComparison.InvariantCultureIgnoreCase))) {
                            if (false == ((OrderDisplayValuePair)(cmb.SelectedItem)).Name.Equals(NotConfigStr, StringComparison.InvariantCultureIgnoreCase)) {
                                orderCode.Append(((OrderDisplayValuePair)(cmb.SelectedItem)).Value);
                            } else {
                                orderCode.Append("-");
                            }
                        } else {
                            orderCode.Append("-");
                        }
                    }
                }, null);
            }
            var result = orderCode.ToString();
            return result;
        }
        /// <summary>
        /// Get the module composition of selected control from the wizard
        /// </summary>
        /// <param name="seperator">name of the seperator</param>
        /// <returns></returns>
        private String GetModuleComposition(String seperator) {
            StringBuilder moduleComposition = new StringBuilder();
            var cmbArray = new List<ComboBox>() { cmbPosition1, cmbPosition2, cmbPosition3, cmbPosition4, cmbPosition5, cmbPosition6, cmbPosition7, cmbPosition8, cmbPosition9, cmbPosition10 };

            // The communication module always comes first, so the string is never empty and the
            // null return below is never reached.
            moduleComposition.Append(LECMHWCOMMOD);
            moduleComposition.Append(seperator);
            foreach (var combo in cmbArray) {
                if (combo.SelectedValue != null) {
                    // INVALID_STRING entries are skipped, which shortens the list and does not
                    // keep slot positions.
                    if (!combo.Text.Equals(INVALID_STRING)) {
                        moduleComposition.Append(((OrderDisplayValuePair)combo.SelectedItem).Name);
                        moduleComposition.Append(seperator);
                    }
                }
            }
            if (moduleComposition.Length > 0)
                return moduleComposition.ToString().Substring(0, moduleComposition.Length - 1);
            return null;
        }

        /// <summary>
        /// Set the Order number to the various fields on the form
        /// </summary>
        /// <param name="OrderNumberStr">String containing the Order Number
        private void SetOrderNumberToFields(String OrderNumberStr) {
            // Shorter codes cannot fill all combos and are rejected with a warning, leaving the
            // fields unchanged.
            if (OrderNumberStr.Length >= ConPackUtilitiesRIO.ORDER_CODE_LENGTH) {
                ConPackUtilitiesRIO.OrderNumber.Set(OrderNumberStr);
                SetOrderNumberToComboBoxes();
            } else {
                MessageBox.Show(this, resourceManager.GetString("invalidNumber"), resourceManager.GetString("objectTypeWizard"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Thread safe function
        /// Set the Order number to the various fields on the form
        /// </summary>
        /// <param name="OrderNumberStr">String containing the Order Number
        private void SetOrderNumberToFields(String OrderNumberStr, System.Threading.SynchronizationContext uiThreadContext) {
            if (OrderNumberStr.Length >= ConPackUtilitiesRIO.ORDER_CODE_LENGTH) {
                ConPackUtilitiesRIO.OrderNumber.Set(OrderNumberStr);
                SetOrderNumberToComboBoxes(uiThreadContext);
            } else {
                MessageBox.Show(this, resourceManager.GetString("invalidNumber"), resourceManager.GetString("objectTypeWizard"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #endregion Private Methods
    }
}
