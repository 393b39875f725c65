/*
 * Generates an IED pre-configuration for the configuration wizard on a background thread while the
 * caller blocks on a progress bar. GenerateConfiguration copies the order code, IED type and three
 * mode flags into fields, then starts a worker that runs GenerateIedConfiguration. That method
 * writes the order code to the IED, gets the configuration, layout and additional SLD file paths
 * from a license-code configuration handler, loads data type templates, populates the tools, then
 * loads the LHMI or SLD configuration and stores CDS. Progress from this class, the handler and
 * the utilities is sent to the shared ProgressController. At the end the worker closes the bar,
 * clears the controller and raises PreconfigurationReady with the result.
 */
using DRAVEVIO.FI.ConfigurationWizardTiger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;

using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Utility;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Progress;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Security;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher.GDEv2.Utility;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;
using System.IO;
using DRAVEVIO.PCM.ConnPackInterfaces.Services;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Utility
{
    using Utils = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
    ///<summary> Contains logic methods for CommunicationWizard
    ///     </summary>   
    internal class FunctionGenerationHelp : IProgressReportingDispatcher
    {
        #region Private fields
        /// <summary>
        /// Step total for ReportProgress. GenerateConfiguration sets it to 5, and ReportProgress
        /// throws while it is still zero.
        /// </summary>
        private int totalStepsInOperation;
        /// <summary>
        /// Reset to 0 at the start of each run. Each ReportProgress call adds one before it
        /// reports.
        /// </summary>
        private int currentStepInOperation;
        private string orderVersion;
        /// <summary>
        /// Reset to false at the start of each run. While it is true, GenerateIedConfiguration does
        /// not log a failed result.
        /// </summary>
        private bool functionGenerationCancelled;
        /// <summary>
        /// The mode flags, order code and IED type are kept in fields so the worker thread can read
        /// them; the thread entry method takes no arguments.
        /// </summary>
        private bool isDefConf;
        private bool isEmptyConf;
        private bool isOnlineConf;
        private string orderCode;
        private string iedType;

        /// <summary>
        /// The empty handler means raising the event never needs a subscriber.
        /// </summary>
        public event EventHandler<ReportProgressEventArgs> ReportProgressEvent = (s, e) => { };

        /// <summary>
        /// Raised on the worker thread from GenerateFunctionsAsync, so handlers do not run on the
        /// UI thread. It is raised only when a ProgressController was set.
        /// </summary>
        internal event EventHandler<PreconfigurationResultEventArg> PreconfigurationReady = (s,e) => { };
        #endregion Private fields

        #region Public properties

        /// <summary>
        /// gets and sets the ProgressBarController until done
        /// </summary>
        public ProgressBarController ProgressController
        {
            get;
            set;
        }

        /// <summary>
        /// Handed to PopulateToolsWithPreConfiguration, which runs on the worker thread.
        /// </summary>
        public SynchronizationContext UIThreadContext
        {
            get;
            set;
        }

        /// <summary>
        /// gets and sets the IEDNso until done
        /// </summary>
        public DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject IEDNso
        {
            get;
            set;
        }
        #endregion Public properties

        #region Public methods
        /// <summary>
        /// Stores the inputs in fields, then starts the worker. The controller is subscribed before
        /// the worker starts, so the first ReportProgress already reaches it. Without a controller
        /// the method returns at once, while the worker keeps running.
        /// </summary>
        public void GenerateConfiguration(string orderCode, string iedType, bool isDefaultConfig, bool isEmptyConfig, bool isOnlineConfig)
        {
            List<string> productTypeCodeFunctions = new List<string>();
            if (ProgressController != null)
            {
                // Registers this instance as a progress source, so the steps sent through
                // ReportProgressEvent reach the controller.
                ProgressController.SubscribeReporter(this);
            }

            totalStepsInOperation = 5;
            currentStepInOperation = 0;


            isDefConf = isDefaultConfig;
            isEmptyConf = isEmptyConfig;
            isOnlineConf = isOnlineConfig;
            this.orderCode = orderCode;
            this.iedType = iedType;

            functionGenerationCancelled = false;
            // All generation work runs on this thread, so this method's own thread stays free to
            // show the modal progress bar.
            Thread functionGenerationWorker = new Thread(GenerateFunctionsAsync);
            functionGenerationWorker.Name = "Configuration Wizard Worker";

            // As a background thread, the worker does not keep the process alive on exit.
            functionGenerationWorker.IsBackground = true;
            // The controller is read before Start, because the worker clears ProgressController
            // when it ends.
            ProgressBarController progressController = ProgressController;
            functionGenerationWorker.Start();

            // ShowProgressBar blocks until the worker closes the bar, also when the worker closed
            // it before the bar was shown.
            if (progressController != null)
            {
                progressController.ShowProgressBar();
            }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Generate predefined functions asynchronously 
        /// </summary>
        private void GenerateFunctionsAsync()
        {
            List<string> productTypeCodeFunctions = new List<string>();

            bool result = false;

            try
            {
                // UIThreadContext is read here on the worker thread, so it must be set before
                // GenerateConfiguration is called.
                result = this.GenerateIedConfiguration(ref productTypeCodeFunctions, UIThreadContext);
                // A failure with an empty configuration is not logged here.
                // GenerateIedConfiguration may already have logged its own failure message.
                if (result == false && !isEmptyConf)
                {
                    Utils.Log.Error(this.IEDNso, Dyn_WizardUITexts.applCreationFailure);
                }
            }
            catch (Exception ex)
            {
                new PCMToolException(ex.Message, Category.MethodFailure);
                throw;
            }
            finally
            {
                // Closing the bar releases the ShowProgressBar call in GenerateConfiguration.
                // Clearing the property ends the run. Because this happens in finally, it also
                // runs when GenerateIedConfiguration throws.
                if (ProgressController != null)
                {
                    ProgressController.CloseProgressBar();
                    ProgressController = null;
                    PreconfigurationReady(this, new PreconfigurationResultEventArg(result));
                }
            }
        }

        private bool GenerateIedConfiguration(ref List<string> productTypeCodeFunctions, SynchronizationContext uiThreadContext)
        {
            bool result = false;

            // This one instance is subscribed for progress, populates the tools, stores CDS and
            // unloads the AD documents at the end.
            ConPackUtilities.ConPackUtilities conpackUtilities = new ConPackUtilities.ConPackUtilities();

            try
            {
                string actLayoutFileName = "";
                List<string> additionAdditionalSLDFiles = new List<string>();

                // The order code is written to the IED before GetConfFileName, which reads the
                // IED's properties.
                this.InitOrderNumber();
                string conffileLocation = this.GetConfFileName(ref productTypeCodeFunctions, ref actLayoutFileName, ref additionAdditionalSLDFiles);
                bool isUpgrade = !ConPackUtilities.ConPackUtilities.IsACTAvailable(IEDNso);
                // Reports step 1 of 5. The load below reports step 2.
                this.ReportProgress();

                ConPackUtilities.ConPackUtilities.DataTypeTemplates.Load(conffileLocation, IEDNso, true);                
                this.ReportProgress();

                // The utilities and their importer are subscribed too, so their progress reaches
                // the same bar during population.
                if (ProgressController != null)
                {
                    ProgressController.SubscribeReporter(conpackUtilities);
                    ProgressController.SubscribeReporter(conpackUtilities.Importer);
                }

                // With an empty configuration, no function names are passed, even when
                // GetConfFileName found device blocks.
                if (isEmptyConf)
                {
                    productTypeCodeFunctions.Clear();
                }
                result = conpackUtilities.PopulateToolsWithPreConfiguration(this.IEDNso, productTypeCodeFunctions, this.iedType, conffileLocation, actLayoutFileName, additionAdditionalSLDFiles, uiThreadContext, isEmptyConf);
                // LoadGdeConfiguration gets the populate result and returns false at once when
                // population failed.
                result = LoadGdeConfiguration(additionAdditionalSLDFiles, conpackUtilities, result);
            }
            catch
            {
                result = false;
            }

            if (!functionGenerationCancelled)
            {
                if (result == false)
                {
                    string failedMessage = Dyn_WizardUITexts.generatingFailed + " " + Dyn_WizardUITexts.generatingOrderCodeFunctionsFailed;
                    Utils.Log.Error(this.IEDNso, failedMessage);
                }
            }
            //Unload the AD files before loading again.
            conpackUtilities.Unload_ad_docs(this.IEDNso);
            // Restore the Cursor
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            System.Windows.Forms.Cursor.Show();

            return result;
        }        

        /// <summary>
        /// Returns false at once if the previous step failed. Otherwise it loads the LHMI
        /// configuration for touch-screen IEDs, or reads the SLD pre-configuration into CDS. On
        /// success it then stores CDS. On the touch-screen path, and on the SLD path with an empty
        /// configuration, result stays true, so StoreCDS still runs.
        /// </summary>
        private bool LoadGdeConfiguration(List<string> additionalSldFiles, ConPackUtilities.ConPackUtilities conpackUtilities, bool result)
        {
            if (!result)
            {
                return false;
            }

            if (ConPackUtilities.ConPackUtilities.IsNewTouchScreenLhmiSupported(IEDNso))
            {
                GDEV2Utility.LoadLHMIConfiguration(IEDNso, isEmptyConf);
            }
            else
            {
                if (!isEmptyConf)
                {
                    GDEDispatcher.GDEDispatcher gdeDispatcher = new GDEDispatcher.GDEDispatcher();
                    result = gdeDispatcher.ReadSldPreConfigurationIntoCDS(this.IEDNso, isOnlineConf,
                                                                                                  additionalSldFiles);
                }
            }

            if (result)
            {
                result = conpackUtilities.StoreCDS(this.IEDNso);
            }
            return result;
        }

        /// <summary>
        /// Writes the order code only when the IED object has an OrderCode property; otherwise the
        /// IED is left unchanged.
        /// </summary>
        private void InitOrderNumber()
        {
            if (this.IEDNso.Dso.HasProperty("OrderCode"))
            {
                this.IEDNso.Dso.SetPropertyValue("OrderCode", this.orderCode);
            }
        }

        /// <summary>
        /// Creates the configuration from the IED properties and returns the configuration file
        /// path, or an empty string when the handler's Result is false. For an order of type
        /// Configuration, it returns ConfTypeFilePath early and leaves the layout name, SLD list
        /// and function list as they were. The function list is replaced only when the file has at
        /// least one device block name.
        /// </summary>
        private string GetConfFileName(ref List<string> productTypeCodeFunctions, ref string actLayoutFileName, ref List<string> additionSLDFiles)
        {
            ConPackUtilities.ConPackUtilities conpackUtilities = new ConPackUtilities.ConPackUtilities();
            // Unloads AD documents left from an earlier run before the new configuration is
            // created.
            conpackUtilities.Unload_ad_docs(this.IEDNso);
            IIEDProperties iedProperties = this.GetIEDProperties();

            GeneralLog generalLog = new GeneralLog();
            generalLog.IedNso = this.IEDNso;
            // generalLog is disposed when this block exits, also on the early return.
            using (generalLog)
            {
                LicenseCodeFactory licenseCodeFactory = new LicenseCodeFactory();
                IConfiguration configurationHandler = licenseCodeFactory.GetConfigurationHandler(iedProperties.OrderInfo);
                // Progress from the handler reaches the bar only if the handler implements
                // IProgressReportingDispatcher.
                this.SubscribeReporter(configurationHandler);
                ConfigResult configResult = configurationHandler.CreateComplete(iedProperties);

                if (!string.IsNullOrEmpty(configResult.ConfigInfomation.ModulesFilePath))
                {
                    ConPackUtilities.ConPackUtilities.SetADModulesFilePath(this.IEDNso, configResult.ConfigInfomation.ModulesFilePath);
                }

                if (iedProperties.OrderInfo.InfoType == OrderType.Configuration)
                {
                    return configResult.ConfTypeFilePath;
                }

                // Properties are set even when the result is false. The SCL change and the AD path
                // only follow on success.
                OrderConfiguration.SetProperties(this.IEDNso, configResult);
                if (configResult.Result)
                {
                    // The file is rewritten in place before its path is registered and read below.
                    this.ChangeSCLVersion(configResult.ConfTypeFilePath);
                    ConPackUtilities.ConPackUtilities.SetADFilePath(this.IEDNso, configResult.ConfTypeFilePath);
                }

                if (!string.IsNullOrEmpty(configResult.ConfTypeFilePath))
                {
                    // Functions are removed from the file first, so the device block names below
                    // are read from the edited file.
                    if (isEmptyConf)
                    {
                        this.RemoveFunctions(configResult.ConfTypeFilePath);
                    }

                    List<string> deviceBlockNames = conpackUtilities.GetDeviceBlockNamesFromtACTPrivate(configResult.ConfTypeFilePath);
                    if (deviceBlockNames.Count > 0)
                    {
                        productTypeCodeFunctions = deviceBlockNames;
                    }
                }

                actLayoutFileName = configResult.LayoutFilePath;
                additionSLDFiles = configResult.AdditionalSLDFiles.ToList();
                return configResult.Result ? configResult.ConfTypeFilePath : string.Empty;
            }
        }

        /// <summary>
        /// Maps the IED's SCL edition: Edition2 gives "2007" with isSclEdition1 false, Unknown
        /// gives "" with isSclEdition1 still true, and any other value gives "2003".
        /// </summary>
        private IIEDProperties GetIEDProperties()
        {
            string sclEdition = "";
            bool isSclEdition1 = true;
            SclEdition.Scl61850Editions edition = this.IEDNso.GetSclEdition(SclEdition.Of.Ied);
            if (edition == SclEdition.Scl61850Editions.Edition2)
            {
                isSclEdition1 = false;
                sclEdition = "2007";
            }
            else if (edition == SclEdition.Scl61850Editions.Unknown)
            {
                sclEdition = "";
            }
            else
            {
                sclEdition = "2003";
            }

            string confexTable = "TIGER_CONFEX";
            string standardConfType = "Standard";
            string confType = "";
            // ConfType is read only when both the TIGER_CONFEX table and its ConfType property
            // exist; otherwise it stays empty.
            if (this.IEDNso.Dso.HasPropertyTable(confexTable))
            {
                if (this.IEDNso.Dso.HasProperty("ConfType", confexTable))
                {
                    confType = this.IEDNso.Dso.GetPropertyValue("ConfType", confexTable).ToString();
                }
            }

            // For a 620 IEC IED with no ConfType, "Standard" is used.
            if (ConPackUtilities.ConPackUtilities.Is620IEC(this.IEDNso) && string.IsNullOrEmpty(confType))
            {
                confType = standardConfType;
            }

            LicenseCodeFactory licenseCodeFactory = new LicenseCodeFactory();
            IPropertyDescriptor iedDescriptor = (this.IEDNso.PCMObjectType as IPropertyDescriptorBroker).GetDescriptor();
            IOrderInfo orderInfo = licenseCodeFactory.GetOrderInfo(iedDescriptor, this.orderCode);

            // Builds PCMDataLocation\FIConPackImportedCID\<IED type name>\Application
            // Designs\<ConnPackDataVersion>\<guid>_<bay caption>.xml. This needs the IED to have a
            // Bay parent, and its version info to be an IVersionInfo.
            string tempFileName = Path.Combine(
                this.IEDNso.Kernel.PCMDataLocation,
                "FIConPackImportedCID",
                iedDescriptor.IedTypeName,
                "Application Designs",
                ((IVersionInfo)orderInfo.VersionInfo).ConnPackDataVersion,
                this.IEDNso.GuidValue + "_" + this.IEDNso.GetParent(DataStructureObjectType.Bay).Caption + ".xml");

            IEDProperties iedProperties = new IEDProperties
            {
                IEDDescriptor = iedDescriptor,
                ConnPackRootDirectory = this.IEDNso.ConnPackRootDirectory(),
                OrderInfo = orderInfo,
                GenerateAdditionalFiles = !this.IEDNso.IsSAB600(),
                IsSclEdition1 = isSclEdition1,
                SclEdition = sclEdition,
                TempFileName = tempFileName,
                ConfTypeSelected = confType
            };
            return iedProperties;
        }

        /// <summary>
        /// Subscribes the handler to the progress bar. A null handler, a handler that is not a
        /// dispatcher, or a missing controller means it is skipped without error.
        /// </summary>
        private void SubscribeReporter(IConfiguration preConfigHandler)
        {
            if (preConfigHandler == null)
            {
                return;
            }

            IProgressReportingDispatcher dispatcher = preConfigHandler as IProgressReportingDispatcher;
            if (dispatcher == null || ProgressController == null)
            {
                return;
            }

            ProgressController.SubscribeReporter(dispatcher);
        }

        /// <summary>
        /// Rewrites root attributes that contain "2006" to "2003" and returns whether any changed.
        /// Example: "x/2006/SCL" becomes "x/2003/SCL". "x/2006/SCL_SLD" would become
        /// "x/2003/SCL_SLD", so it is rebuilt from the original with only "2003/SCL_SLD" swapped
        /// back, and it stays "x/2006/SCL_SLD". Other "2006" parts in that value also stay.
        /// </summary>
        private bool ChangeSCLVersion(string fileLocation)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement originalRoot = null;
            string attributeValue = "";
            XmlAttribute newAttribute;
            bool changed = false;

            xmlDoc.Load(fileLocation);
            // The root is cloned before its attributes are cleared, so the loop reads a copy. Each
            // attribute is then appended back in its original order.
            originalRoot = (XmlElement)xmlDoc.DocumentElement.Clone();
            xmlDoc.DocumentElement.RemoveAllAttributes();

            foreach (XmlAttribute attribute in originalRoot.Attributes)
            {
                if (attribute.Value.Contains("2006"))
                {
                    newAttribute = (XmlAttribute)attribute.Clone();
                    attributeValue = attribute.Value;
                    newAttribute.Value = attributeValue.Replace("2006", "2003");
                    if (newAttribute.Value.Contains("2003/SCL_SLD"))
                    {
                        newAttribute.Value = attributeValue.Replace("2003/SCL_SLD", "2006/SCL_SLD");
                    }
                    xmlDoc.DocumentElement.Attributes.Append(newAttribute);
                    changed = true;
                    Utils.Log.Debug(this.IEDNso, "Changed SCL version.");
                }
                else
                {
                    newAttribute = (XmlAttribute)attribute.Clone();
                    xmlDoc.DocumentElement.Attributes.Append(newAttribute);
                }
            }

            if (changed)
            {
                // The file is saved only when an attribute changed.
                xmlDoc.Save(fileLocation);
            }
            return changed;
        }

        /// <summary>
        /// Every LOGIC child (case-insensitive) of a Private element of type tACT is emptied with
        /// RemoveAll. This drops its children and attributes but keeps the element. The file is
        /// always saved, even when nothing matched.
        /// </summary>
        private void RemoveFunctions(string fileName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(fileName);
            var nodeList = ConPackUtilities.XMLHandler.GetXPathNodes(xmlDoc, "//Private[@type = 'tACT']/*");
            foreach (XmlNode xmlNode in nodeList)
            {
                if (String.Compare(xmlNode.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    xmlNode.RemoveAll();
                }
            }
            xmlDoc.Save(fileName);
        }

        /// <summary>
        /// Reports the actual progress of configuration wizard
        /// </summary>
        private void ReportProgress()
        {
            // This only happens if ReportProgress is called before GenerateConfiguration has set
            // the total.
            if (this.totalStepsInOperation == 0)
            {
                throw new InvalidOperationException("TotalStepsInOperation field must be set before reporting any progress.");
            }

            this.currentStepInOperation++;

            if (ReportProgressEvent != null)
            {
                // Example: the first call in a run sends (1, 5), and the second sends (2, 5).
                ReportProgressEvent(this, new ReportProgressEventArgs(this.currentStepInOperation, totalStepsInOperation));
            }
        }
        #endregion Private methods
    }
}
