/*
 * Runs the order-code generate step of the wizard, with one route when onlinePathSelected is set
 * and another when it is not. On the online route the handler opens an FTP connection to the
 * device, saves or removes the stored credentials, and checks or sets the SCL technical key. It
 * then reads the order code from the device, validates it, pushes it through the shared
 * OrderNumber data and the UI fields, and stores order code, IED version and application types on
 * the node's properties. On the other route it takes the order code from the fields and generates
 * an IED configuration from it. Both routes advance a progress dialog against
 * totalStepsInOperation and apply control changes through the synchronization context captured at
 * entry. The finally block closes the dialog, records result in _isOnlineOrderCode, closes FTP and
 * disposes the helper.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;
using System.ComponentModel;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;

using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard.Utils.Threading;
using Res = DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard.Dyn_WizardUITexts;

using static DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.ConPackUtilitiesRIO;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    public partial class ConfigurationWizardRIO : DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizard, 
        DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.IProgressReportingDispatcher
    {
        private void btnOrderCodeGenerate_Click(object sender, EventArgs e)
        {
            // result starts true and carries the outcome of both routes. At the end a false value
            // removes the stored IED credentials, and the finally block copies whatever value it
            // holds at exit into _isOnlineOrderCode.
            bool result = true;
            // Locals of the operation, as the other version of this handler declares them (OrderCodeGenerate).
            var tempFileLocation = string.Empty;
            var temp_FileLocation = string.Empty;
            // commHelper is built before the try so the finally block can close its FTP connection
            // and dispose it on every exit from the try, including the early returns and the
            // catch.
            var commHelper = new CommunicationHelper(nso);
            string strModuleComposition = string.Empty;
            // The context is captured once, at entry, and every later Send call applies control,
            // cursor, wizard page and field changes through it.
            var uiThreadContext = System.Threading.SynchronizationContext.Current;
            String t_OrderCode = "";
            String t_IEDVersion = "";
            try
            {
                // Detaches OrderCodePage_Enter from the page's Enter event before any work starts;
                // this handler does not attach it again on any path.
                orderCodePage.Enter -= OrderCodePage_Enter;

                // The dialog instance obtained here is closed and set to null in finally, so each
                // click gets a fresh instance; each OnReportProgressEvent call below advances it.
                progressBarController = CommonTimedProgressDialog.GetProgressBarInstance(this);
                progressBarController.Text = Res.pleaseWaitCaption;

                if (this.onlinePathSelected)
                {
                    if (IsFromCompositionUpdateTool())
                    {
                        // Step totals are per route and per caller: 22 or 16 here, 19 or 13 on the
                        // other route. Adding or removing OnReportProgressEvent calls on a route
                        // changes how far the bar gets, so the matching total here has to follow.
                        totalStepsInOperation = 22;
                    }
                    else
                        totalStepsInOperation = 16;
                    // The operation label is cleared before the first progress report, so that
                    // report does not show text from a previous operation.
                    onGoingOperation = "";
                    // The node is required on this route; the thrown exception is caught by the
                    // catch below, which only logs it and sets result to false.
                    if (nso == null)
                        throw new Exception("IPCMNavigatorStructureObject null");

                    OnReportProgressEvent();

                    // Username and password go by ref, so values entered while the connection
                    // opens come back here and are the ones saved, or later passed to
                    // ReadFileFromIED.
                    result = commHelper.OpenFTPConnection(nso, ref IEDusername, ref IEDpasswd, ConPackUtilitiesRIO.ConnPackDispatcher.OCG_AFTER_DOWNLOADING_SCL_CONFIG_FILE, false);

                    if (result)
                    {
                        // save the entered username and password
                        conpackUtilities.SaveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp, IEDusername, IEDpasswd);
                    }
                    else
                    {
                        // When the connection fails the stored credentials are removed and the
                        // handler returns; finally still closes the dialog, closes FTP and records
                        // result as false.
                        conpackUtilities.RemoveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp);
                        return;
                    }
                   
                    if (!IsFromCompositionUpdateTool())
                    {
                        // Without the composition update tool, SetSclTechnicalKeyClick alone
                        // decides result here and the device, module and key checks below are
                        // skipped.
                        result = SetSclTechnicalKeyClick(nso);
                    }
                    else
                    {
                        OnReportProgressEvent();
                        // Returns a nullable flag; a null status counts as offline.
                        var deviceConnectionStatus = commHelper.IsDeviceOnline(nso);

                        // GetValueOrDefault maps null to false, so this branch runs only when the
                        // status holds true; otherwise the else branch shows an error and returns.
                        if (deviceConnectionStatus.GetValueOrDefault() == true && deviceConnectionStatus != null)
                        {
                            //1.  Read Ordercodes from IED
                            if (!ReadOrderCode(nso, out t_OrderCode, out t_IEDVersion))
                            {
                                // A failed order code read only marks result false; the
                                // composition download is not attempted and control drops to the
                                // !result check that re-enables the button.
                                result = false;
                            }
                            else if (conpackUtilities.DownloadHWComposFile(nso, out temp_FileLocation))
                            {
                                // The mismatch flag comes from the downloaded composition file
                                // before the module check, and it is consulted later only for
                                // devices below version 1.2.
                                bool isModuleMismatchInIED = conpackUtilities.IsModuleMismatch(temp_FileLocation);

                                // When CheckModulesInIED rejects the downloaded file, result
                                // becomes false and no key checks are run.
                                if (CheckModulesInIED(nso, temp_FileLocation))
                                {
                                    // The script file is read into the AD file directory of this
                                    // node, under the name held in ConfigRemoteFile.
                                    tempFileLocation = Path.Combine(ConPackUtilitiesRIO.GetADFileDirectory(nso), ConfigRemoteFile);

                                    //reading the cpr script file from IED
                                    if (!commHelper.ReadFileFromIED(nso, tempFileLocation, IEDusername, IEDpasswd, false))
                                    {
                                        // When the script file cannot be read, the handler stops
                                        // only if the node has SCLTechnicalKey and its value is
                                        // not RIO1, compared without case; a node lacking the
                                        // property, or holding RIO1, continues with result
                                        // unchanged.
                                        if (nso.Dso.HasProperty("SCLTechnicalKey"))
                                            if (string.Compare(nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString(), "RIO1", StringComparison.InvariantCultureIgnoreCase) != 0)
                                            {
                                                // The same formatted text is both logged and shown
                                                // in a dialog before returning.
                                                new PCMToolMessage(string.Format(Res.errorMsgNoConfigSetTK, "RIO1"), Category.Information);

                                                MessageBox.Show(string.Format(Res.errorMsgNoConfigSetTK, "RIO1"), Res.captionCUT, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                return;
                                            }

                                    }
                                    else
                                    {
                                        // Version.Parse throws on a malformed version string,
                                        // which lands in the catch. A device reporting 1.1 takes
                                        // the branch below; 1.2 or 2.0 takes the else branch.
                                        var nsoVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));
                                        string strIEDName = string.Empty;
                                        if (nsoVersion < new Version(1, 2))
                                        {
                                            // On an older device with a module mismatch only the
                                            // RIO1 key is accepted; a node without
                                            // SCLTechnicalKey, or with RIO1 in any case, passes on
                                            // with result unchanged.
                                            if (isModuleMismatchInIED)
                                            {
                                                if (nso.Dso.HasProperty("SCLTechnicalKey"))
                                                    if (string.Compare(nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString(), "RIO1", StringComparison.InvariantCultureIgnoreCase) != 0)
                                                    {
                                                        new PCMToolMessage(string.Format(Res.errorMsgInvalConfSetTK, "RIO1"), Category.Information);

                                                        MessageBox.Show(string.Format(Res.errorMsgInvalConfSetTK, "RIO1"), Res.captionCUT, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        return;
                                                    }

                                            }
                                            else
                                            {
                                                // The key is accepted when there is no mismatch, or
                                                // when the IED name returned is empty.
                                                if (!conpackUtilities.IsTechnicalKeyMismatch(nso, out strIEDName) || string.Compare(strIEDName, string.Empty, StringComparison.InvariantCultureIgnoreCase) == 0)
                                                {
                                                    result = true;
                                                }
                                                else
                                                {
                                                    // A mismatch that returns a non-empty name ends the
                                                    // handler with an error, with no offer to adopt the
                                                    // name.
                                                    MessageBox.Show(Res.technicalKeyMismatch, Res.captionCUT, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }

                                            }
                                            // Reported inside the older-device branch so that
                                            // route advances the bar by the same one step as the
                                            // newer-device route.
                                            OnReportProgressEvent();
                                        }
                                        else
                                        {
                                            // On newer devices a matching key, or an empty IED
                                            // name, is accepted without asking the user.
                                            if (!conpackUtilities.IsTechnicalKeyMismatch(nso, out strIEDName) || string.Compare(strIEDName, string.Empty, StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                // TK is correct
                                                result = true;
                                            }
                                            else if (conpackUtilities.IsTechnicalKeyMismatch(nso, out strIEDName) && string.Compare(strIEDName, string.Empty, StringComparison.InvariantCultureIgnoreCase) != 0)
                                            {
                                                // The else-if calls IsTechnicalKeyMismatch a second
                                                // time, refreshing strIEDName. Yes adopts the device
                                                // name as the key; No sets result false, which
                                                // re-enables the button below.
                                                if (MessageBox.Show(string.Format(Res.SetTKinModuleMismatch, strIEDName), Res.dlgSetIEDName_caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question).Equals(DialogResult.Yes))
                                                {
                                                    if (!String.IsNullOrEmpty(strIEDName))
                                                    {
                                                        // The key is written to iedNso, not to nso, and only
                                                        // when that node already has the property.
                                                        if (iedNso.Dso.HasProperty("SCLTechnicalKey"))
                                                            iedNso.Dso.SetPropertyValue("SCLTechnicalKey", strIEDName);
                                                    }

                                                    if (iedNso.Dso.HasProperty("SCLTechnicalKey"))
                                                    {
                                                        // The key is read back and compared with
                                                        // case-sensitive culture rules. If iedNso lacks the
                                                        // property, neither outcome runs and result keeps
                                                        // its earlier value.
                                                        if (string.Compare(iedNso.Dso.GetPropertyValue("SCLTechnicalKey").ToString(), strIEDName, StringComparison.InvariantCulture) == 0)
                                                        {
                                                            new PCMToolMessage("setTechnicalKeySucceeded", Category.Information);
                                                            result = true;
                                                        }
                                                        else
                                                        {
                                                            // A read-back that differs from the device name is
                                                            // reported and marks result false.
                                                            MessageBox.Show(Res.TechnicalKeySettingFailed, Res.dlgSetIEDName_caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                            result = false;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    result = false;
                                                }

                                            }
                                            else
                                            {
                                                // Reached only if the repeated mismatch check
                                                // disagrees with the first one; the handler then
                                                // shows the mismatch error and returns.
                                                MessageBox.Show(Res.technicalKeyMismatch, Res.captionCUT, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                return;
                                            }
                                            OnReportProgressEvent();
                                        }
                                    }

                                }
                                else
                                {

                                    // Module check failed on the downloaded composition file.
                                    result = false;
                                }

                            }
                            else
                            {
                                // Shown when the composition file download fails. Unlike the
                                // offline-device case below, it does not return, and result is
                                // set to false.
                                MessageBox.Show(Res.connectionToIEDFailed, string.Format(Res.wizardControl_Title, parentWizard.Text), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                result = false;

                            }

                        }
                        else
                        {
                            // An offline device shows an error and returns, so the !result branch
                            // below that re-enables the button is not reached.
                            MessageBox.Show(Res.connectionToIEDFailed, string.Format(Res.captionCUT, parentWizard.Text), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }

                    // Any failure so far skips the rest of the online work; the button is
                    // re-enabled through Invoke on its owning thread.
                    if (!result)
                    {                        
                            Invoke(new Action(() => btnOrderCodeGenerate.Enabled = true));                       
                    }
                    else
                    {
                        // Start and end block messages are logged back to back with no work
                        // between them.
                        new PCMToolMessage(Res.startBlockThread, Category.Information);
                        new PCMToolMessage(Res.endBlockThread, Category.Information);
                        OnReportProgressEvent();
                        //// Need to read ordercodes and generate the corresponding packagelist
                        if (ReadOrderCode(nso, out t_OrderCode, out t_IEDVersion))
                        {
                            // An order code read from the device that fails validation switches
                            // the wizard to the manual route, fills the fields from
                            // DefaultOrderCode and returns.
                            if (!IsValidOrderNumber(t_OrderCode))
                            {
                                // Clearing the flag makes the next click take the manual route.
                                onlinePathSelected = false;
                                ControlUtils.SafeInvoke(offlineRadioButton, () => this.offlineRadioButton.Checked = true, false);
                                ControlUtils.SafeInvoke(orderCodePage, () => this.orderCodePage.Enabled = true, false);
                                ControlUtils.SafeInvoke(orderCodePage, () => this.orderCodePage.Visible = true, false);
                                helpProvider1.SetHelpKeyword(orderCodePage, ConfigurationWizardRIO.resourceManager.GetString("OrderCodePage.Offline.help"));
                                ControlUtils.SafeInvoke(btnOrderCodeGenerate, () => this.btnOrderCodeGenerate.Visible = false, false);
                                // Send runs the assignment through the captured context before
                                // continuing, marking the order code page as the bold start page.
                                uiThreadContext.Send(o => parentWizard.AdvWizard.BoldStart = orderCodePage.Index, null);
                                if (t_OrderCode.Length >= ConPackUtilitiesRIO.ORDER_CODE_LENGTH)
                                {
                                    t_OrderCode = t_OrderCode.Substring(0, ConPackUtilitiesRIO.ORDER_CODE_LENGTH);
                                }
                                t_OrderCode = t_OrderCode.PadRight(ConPackUtilitiesRIO.ORDER_CODE_LENGTH, ' ');
                                // The padded device code is replaced here, so the page and fields
                                // are set up from DefaultOrderCode.
                                t_OrderCode = DefaultOrderCode;
                                if (parentWizard != null)
                                {
                                    OrderCodePageInit(t_OrderCode, false, uiThreadContext);
                                    SetOrderNumberToFields(t_OrderCode, uiThreadContext);
                                }
                                // The false passed as state reaches the lambda as o and is cast
                                // back, so orderCodeValidated becomes false. result is still true
                                // when returning here, so finally records true.
                                uiThreadContext.Send(o => orderCodeValidated = (bool)o, false);
                                return;

                            }

                            OnReportProgressEvent();


                            // The shared order number is set before its version character is taken
                            // and before Init_OrderCodeData builds its data.
                            ConPackUtilitiesRIO.OrderNumber.Set(t_OrderCode);
                            //Get the current version of Ordercode
                            OrderCodeVersion = t_OrderCode[8].ToString();
                            ConPackUtilitiesRIO.OrderCodeVersion = OrderCodeVersion;

                            ConPackUtilitiesRIO.SetOrderCodePropertyValue(nso, t_OrderCode);

                            // The combo box handlers are detached while ProcessXML and the field
                            // updates change selections in code, so those changes do not fire
                            // them; they are reattached right after.
                            cmbSWComMod.SelectedIndexChanged -= cmbSWComMod_SelectedIndexChanged;

                            RemoveHwSwComboBoxSICEvents(uiThreadContext);

                            // Runs after Set and before ProcessXML, so the XML step works on data
                            // built from this order code.
                            ConPackUtilitiesRIO.OrderNumber.Init_OrderCodeData(nso);

                            OnReportProgressEvent();
                            //Check order number and set the fields
                            this.ProcessXML(t_OrderCode, uiThreadContext);

                            OnReportProgressEvent();
                            if (parentWizard != null)
                            {

                                SetOrderNumberToFields(t_OrderCode, uiThreadContext);

                            }
                            cmbSWComMod.SelectedIndexChanged += cmbSWComMod_SelectedIndexChanged;
                            AddHwSwComboBoxSICEvents(uiThreadContext);

                            // The node's order code property is written again only when the code
                            // still validates after the fields were set.
                            if (IsValidOrderNumber(t_OrderCode))
                            {
                                ConPackUtilitiesRIO.SetOrderCodePropertyValue(nso, t_OrderCode);
                            }

                            // Layout is suspended while fields are checked and disabled, and
                            // resumed after the help tab is hidden.
                            this.SuspendLayout();

                            OnReportProgressEvent();
                            // A code that passes IsValidOrderNumber can still leave invalid fields
                            // after ProcessXML; the stored property is then cleared, the wizard
                            // moves to the manual route and an error is shown.
                            if (!IsValidOrderNumberFields())
                            {
                                ConPackUtilitiesRIO.SetOrderCodePropertyValue(nso, string.Empty);
                                onlinePathSelected = false;
                                ControlUtils.SafeInvoke(offlineRadioButton, () => this.offlineRadioButton.Checked = true, false);
                                ControlUtils.SafeInvoke(orderCodePage, () => this.orderCodePage.Enabled = true, false);
                                ControlUtils.SafeInvoke(orderCodePage, () => this.orderCodePage.Visible = true, false);
                                helpProvider1.SetHelpKeyword(orderCodePage, ConfigurationWizardRIO.resourceManager.GetString("OrderCodePage.Offline.help"));
                                ControlUtils.SafeInvoke(btnOrderCodeGenerate, () => this.btnOrderCodeGenerate.Visible = false, false);
                                uiThreadContext.Send(o => parentWizard.AdvWizard.BoldStart = orderCodePage.Index, null);
                                if (t_OrderCode.Length >= ConPackUtilitiesRIO.ORDER_CODE_LENGTH)
                                {
                                    t_OrderCode = t_OrderCode.Substring(0, ConPackUtilitiesRIO.ORDER_CODE_LENGTH);
                                }
                                t_OrderCode = t_OrderCode.PadRight(ConPackUtilitiesRIO.ORDER_CODE_LENGTH, ' ');
                                t_OrderCode = DefaultOrderCode;

                                if (parentWizard != null)
                                {
                                    OrderCodePageInit(t_OrderCode, false, uiThreadContext);
                                    SetOrderNumberToFields(t_OrderCode, uiThreadContext);
                                }

                                // The help tab is hidden before the error dialog appears.
                                RunInUiThread(() => this.parentWizard.AdvWizard.ShowHelpTab(false));
                                MessageBox.Show(Res.notValidOrdercode, string.Format(Res.wizardControl_Title,
                                    this.parentWizard.Text),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }

                            if (parentWizard != null)
                            {
                                // Fields are disabled so the code read from the device cannot be
                                // edited afterwards.
                                DisableOrderNumberFields(uiThreadContext);
                            }

                            RunInUiThread(() => this.parentWizard.AdvWizard.ShowHelpTab(false));

                            OnReportProgressEvent();

                            this.ResumeLayout();

                            OptionSetConfiguration orderCode_Configuration = null;
                            string productTypeCode = "";


                            // The configuration is looked up only when product type codes are
                            // loaded; otherwise it stays null and only "Configuration not found"
                            // is logged.
                            if (ConPackUtilitiesRIO.OrderNumber.l_ProductTypeCodes != null)
                            {
                                orderCode_Configuration = ConPackUtilitiesRIO.OrderNumber.GetConfiguration_of_OrderCode(nso, t_OrderCode);
                            }

                            if (orderCode_Configuration != null)
                            {
                                // The configuration name and trimmed description are logged as a
                                // single line.
                                new PCMToolMessage("Configuration: " + orderCode_Configuration.Name + "  (" + orderCode_Configuration.Description.Trim() + ")", Category.Information);
                                // update suborder numbers in UI
                                SetOrderNumberToFields(t_OrderCode, uiThreadContext);
                                string IEDType = "";
                                if (nso != null)
                                {
                                    if (iedNso.Dso.HasProperty("IEDType"))
                                        IEDType = iedNso.Dso.GetPropertyValue("IEDType").ToString();
                                }
                                OnReportProgressEvent();

                                OnReportProgressEvent();
                                // A node without a data object turns result false, which is then
                                // logged as a failed configuration.
                                if (nso.Dso == null)
                                {
                                    result = false;
                                }
                                else
                                {
                                    SetOrderNumberToFields(t_OrderCode, uiThreadContext);
                                }

                                if (result)
                                {
                                    // The cursor is reset through the captured context before the
                                    // node's properties are written.
                                    uiThreadContext.Send(o => this.Cursor = Cursors.Default, null);
                                    nso.Dso.SetPropertyValue("ProductTypeCode", productTypeCode);
                                    // A space in the code held by OrderNumber marks an unfilled
                                    // position, so the full code is rebuilt from the UI fields
                                    // instead.
                                    string fullOrderCode = ConPackUtilitiesRIO.OrderNumber.Get();
                                    if (fullOrderCode.Contains(" "))
                                        fullOrderCode = GetOrderCodeFromFields();

                                    ConPackUtilitiesRIO.SetOrderCodePropertyValue(nso, fullOrderCode);

                                    // The IEDVersion property spec is created when missing, so
                                    // SetPropertyValue has a target; the stored value is the
                                    // version read from the device.
                                    if (!nso.Dso.HasProperty("IEDVersion"))
                                    {
                                        nso.Dso.CreatePropertySpec(new PropertySpec("IEDVersion", typeof(String)));
                                    }
                                    nso.Dso.SetPropertyValue("IEDVersion", t_IEDVersion);
                                    
                                    // The dictionary is filled by
                                    // UpdateApptypeCollectionFromIOParamFile and then stored on
                                    // the node as ApplicationTypes.
                                    Dictionary<string, string> applicationTypes = new Dictionary<string, string>();
                                    conpackUtilities.UpdateApptypeCollectionFromIOParamFile(nso, applicationTypes);

                                    nso.SetPropertyValue("ApplicationTypes", typeof(Dictionary<string, string>), applicationTypes);
                                }
                                else
                                {
                                    new PCMToolMessage("Could not generate IED configuration", Category.Information);
                                }

                            }
                            else
                            {
                                new PCMToolMessage("Configuration not found", Category.Information);
                            }
                        }

                        else
                        {
                            result = false;
                        }
                    }

                    // With at least two wizard pages, the second-to-last page is marked BoldStart
                    // only when the run succeeded and the stored order code is valid; any other
                    // outcome clears it.
                    if (result && IsValidOrderCode(ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso)))
                    {
                        uiThreadContext.Send(o => parentWizard.AdvWizard.Pages[parentWizard.AdvWizard.Pages.Count - 2].BoldStart = true, null);
                    }
                    else
                    {
                        uiThreadContext.Send(o => parentWizard.AdvWizard.Pages[parentWizard.AdvWizard.Pages.Count - 2].BoldStart = false, null);
                    }

                }

                else
                {
                    // Cleared first; it is set to result only when a configuration is found, so a
                    // missing configuration leaves it false.
                    this._isGenerateDefConfig = false;
                    if (IsFromCompositionUpdateTool())
                    {
                        totalStepsInOperation = 19;
                    }
                    else
                    {
                        totalStepsInOperation = 13;
                    }


                    OnReportProgressEvent();
                    // The code from the fields is stored only when its length is exactly
                    // ORDER_CODE_LENGTH; otherwise OrderNumber keeps its earlier value, and that
                    // value drives the configuration lookup below.
                    string orderCodeCfgfrm = GetOrderCodeFromFields(uiThreadContext);
                    if (orderCodeCfgfrm.Length == ConPackUtilitiesRIO.ORDER_CODE_LENGTH)
                    {
                        ConPackUtilitiesRIO.SetOrderCodePropertyValue(nso, orderCodeCfgfrm);
                        ConPackUtilitiesRIO.OrderNumber.Set(orderCodeCfgfrm);
                    }
                    // The shared version is taken from the OrderCodeVersion field as it stands,
                    // not from the code just read from the fields.
                    ConPackUtilitiesRIO.OrderCodeVersion = OrderCodeVersion;
                    OptionSetConfiguration orderCode_Configuration = null;
                    string productTypeCode = "";
                    orderCode_Configuration = ConPackUtilitiesRIO.OrderNumber.GetConfiguration_of_OrderCode(nso, ConPackUtilitiesRIO.OrderNumber.Get());
                    OnReportProgressEvent();
                    if (orderCode_Configuration != null)
                    {
                        new PCMToolMessage("Configuration: " + orderCode_Configuration.Name + "  (" + orderCode_Configuration.Description.Trim() + ")", Category.Information);

                        string IEDType = "";
                        if (iedNso.Dso.HasProperty("IEDType"))
                            IEDType = iedNso.Dso.GetPropertyValue("IEDType").ToString();

                        OnReportProgressEvent();

                        List<string> l_ProductTypeCodeFunctions = new List<string>();
                        // GenerateIedConfiguration alone decides result on this route; the
                        // function list is passed by ref and is not used again here.
                        result = GenerateIedConfiguration(ref l_ProductTypeCodeFunctions, orderCode_Configuration, IEDType, uiThreadContext);
                        OnReportProgressEvent();
                        if (result)
                        {                            
                            uiThreadContext.Send(o => this.Cursor = Cursors.Default, null);
                        }
                        // A node without a data object fails the run even after generation
                        // succeeded.
                        if (nso.Dso == null)
                        {
                            result = false;
                        }
                        if (result)
                        {
                            // ProductTypeCode is written only when non-empty.
                            if (productTypeCode != "")
                            {
                                nso.Dso.SetPropertyValue("ProductTypeCode", productTypeCode);
                            }
                            string fullOrderCode = ConPackUtilitiesRIO.OrderNumber.Get();
                            if (fullOrderCode.Contains(" "))
                                fullOrderCode = GetOrderCodeFromFields(uiThreadContext);
                            ConPackUtilitiesRIO.SetOrderCodePropertyValue(nso, fullOrderCode);

                            OnReportProgressEvent();
                            // Version info is looked up from OrderCodeVersion; IEDVersion is set
                            // only when info is found, creating the property spec first if it is
                            // missing.
                            OrderCodeVersionInfo _OrderCodeVersionInfo = ConPackUtilitiesRIO.GetOrderCodeVersionInfo(nso, OrderCodeVersion);
                            OnReportProgressEvent();
                            if (_OrderCodeVersionInfo != null)
                            {
                                if (!nso.Dso.HasProperty("IEDVersion"))
                                {
                                    nso.Dso.CreatePropertySpec(new PropertySpec("IEDVersion", typeof(String)));
                                }
                                nso.Dso.SetPropertyValue("IEDVersion", _OrderCodeVersionInfo.IED_Version);
                            }
                        }
                        else
                        {
                            new PCMToolMessage("Could not generate IED configuration", Category.Information);
                        }
                        //+ save this value for later comparison
                        this._isGenerateDefConfig = result;
                    }
                    else
                    {
                        new PCMToolMessage("Configuration not found", Category.Information);
                    }
                }

                // After a failure, a stored order code that is still valid keeps the
                // second-to-last page marked BoldStart.
                if (!result)
                {
                    if (IsValidOrderCode(ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso)))
                    {
                        uiThreadContext.Send(o => parentWizard.AdvWizard.Pages[parentWizard.AdvWizard.Pages.Count - 2].BoldStart = true, null);
                    }
                }

              
                // The cursor is reset on every path that reaches here without returning early; the
                // catch resets it too.
                uiThreadContext.Send(o => this.Cursor = Cursors.Default, null);

                if (result)
                {
                    OnReportProgressEvent();

                    // On the manual route the fields are disabled; on the online route the module
                    // composition is built with "-" as separator and passed to
                    // GetNumberofIOChannels.
                    if (!this.onlinePathSelected)
                    {
                        DisableOrderNumberFields();
                    }
                    else
                    {
                        strModuleComposition = GetModuleComposition("-");
                        ConPackUtilitiesRIO.OrderCodeVersion = OrderCodeVersion;
                        GetNumberofIOChannels(strModuleComposition).ToString();
                    }

                    OnReportProgressEvent();

                    // The composition update tool only disables Cancel; otherwise all navigation
                    // buttons are enabled and the generate button is disabled so it is not run
                    // twice.
                    if (IsFromCompositionUpdateTool())
                    {
                        this.parentWizard.EnableCancelButton = Status.False;
                    }
                    else
                    {
                        // The scanned IP is kept only when the online route ran and the node has
                        // an IP property.
                        if (nso != null && nso.Dso.HasProperty("IP") && onlinePathSelected) // set only when online
                        {
                            strPrevScannedIPAdd = nso.Dso.GetPropertyValue("IP").ToString();
                        }

                        parentWizard.EnableNextButton = Status.True;
                        parentWizard.EnableBackButton = Status.True;
                        parentWizard.EnableYesButton = Status.True;
                        parentWizard.EnableNoButton = Status.True;
                        parentWizard.EnableCancelButton = Status.True;
                        btnOrderCodeGenerate.Enabled = false;

                    }
                    // The compose code property is written last, after a successful run on either
                    // route.
                    ConPackUtilitiesRIO.SetComposeCodePropertyValue(nso);

                }
                else
                {
                    // A failed run removes the stored credentials on both routes, including the
                    // manual route.
                    conpackUtilities.RemoveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp);
                }


            }

            catch (Exception ex)
            {
                // Exceptions are only logged, with no dialog. result is set to false, because the
                // run did not complete.
                result = false;
                // Logged with the handler name as prefix; the message goes to the tool log only.
                new PCMToolMessage("btnOrderCodeGenerate_Click:" + ex.Message, Category.Information);
                uiThreadContext.Send(o => this.Cursor = Cursors.Default, null);

            }
            finally
            {
                progressBarController.CloseProgressBar();
                progressBarController = null;
                // Holds result as it was at exit, so early returns leave whatever value result had
                // at that point.
                _isOnlineOrderCode = result;
                if (commHelper != null)
                {
                    // The FTP connection is closed before the helper is disposed, on every exit
                    // from the try.
                    commHelper.FTPClose();
                    // Dispose is called only when commHelper exists.
                    commHelper.Dispose();
                }
            }
        }
    }
}
