/*
 * Drives the generation step of the RIO configuration wizard: it tallies the modules chosen in the
 * position combo boxes, imports a configuration when the user presses Generate, and builds the IED
 * configuration from the order code. GenerateButton_Click takes one of three import routes: verbs
 * whose tag starts with "WizardImport", a copied design file imported through reflection, or
 * OnlineImport. It then fetches nso again by its GUID. GenerateIedConfiguration works out the
 * function list from the modules file and creates the sub-type configuration file. It then fills
 * the configuration data server, or, when called from the composition update tool, exports SCL,
 * updates hardware modules and re-imports SCL. The two parameter-job handlers share jobStatus,
 * jobDesc and mre with whichever thread waits on that event. Class fields such as nso, iedNso,
 * onlinePathSelected, onGoingOperation and totalStepsInOperation carry state between these
 * methods.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    using Crownwood.DotNetMagic.Controls;
    using Crownwood.DotNetMagic.Forms;
    using DRAVEVIO.PCM.Data;
    using DRAVEVIO.PCM.Data.EnumTypes;
    using DRAVEVIO.PCM.PCMConfigurationWizard;
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.Communication;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
    using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces;
    using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
    using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;
    using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
    using DRAVEVIO.PCM.SCLHandlerCommon;
    using DRAVEVIO.PCM.Utility;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Linq;

    public partial class ConfigurationWizardRIO : WizardDialog, IPCMConfigurationWizard, IProgressReportingDispatcher
    {
        #region ConfigWizard functions
        /// <summary>
        /// Looks up each selected position's module under the chosen communication module's
        /// Configuration node in the product type code XML and adds up module and channel counts by
        /// name prefix. Positions with no selection, modules missing from the XML and names
        /// matching no prefix add nothing. Any exception, such as a SelectedItem that is not an
        /// OrderDisplayValuePair, makes the method return null, so callers must handle null.
        /// </summary>
        private SummaryData GetSummaryData()
        {
            SummaryData summaryDataForUniqueHWConfig = new SummaryData();

            // The ten position boxes are summed independently, so their order in this list does
            // not affect the totals.
            List<ComboBox> cmbBoxPositions = new List<ComboBox>() { cmbPosition1, cmbPosition2, cmbPosition3, cmbPosition4, cmbPosition5, cmbPosition6, cmbPosition7, cmbPosition8, cmbPosition9, cmbPosition10};
            try
            {
                foreach (ComboBox cmbPositions in cmbBoxPositions)
                {
                    if (cmbPositions.SelectedValue != null)
                    {
                        // xPath and xNode are class fields, so the last query and its node are
                        // still there after this method returns.
                        xPath = "//ProductTypeCode/Configurations/Configuration[@CommunicationModule='" + ((OrderDisplayValuePair)cmbSWComMod.SelectedItem).Value + "']/IOModules/IOModule[@name='" + ((OrderDisplayValuePair)cmbPositions.SelectedItem).Name + "']";
                        xNode = ConPackUtilitiesRIO.OrderNumber.Get_ProductTypeCodePage_XmlDoc().SelectSingleNode(xPath);
                        if (xNode != null)
                        {
                            // Prefixes are tested in a fixed order and each match ends with
                            // continue, so a module is counted under the first prefix it matches.
                            // For example, a module whose name starts with "DIM" and whose channel
                            // attribute is "16" adds 1 to DigitalInputModules and 16 to
                            // DigitalInputChannels. A channel attribute that is missing or not
                            // numeric throws, and the whole summary becomes null.
                            if (xNode.Attributes["name"].Value.StartsWith("DIM"))
                            {
                                summaryDataForUniqueHWConfig.DigitalInputModules = summaryDataForUniqueHWConfig.DigitalInputModules + 1;
                                summaryDataForUniqueHWConfig.DigitalInputChannels = summaryDataForUniqueHWConfig.DigitalInputChannels + Int32.Parse(xNode.Attributes["channel"].Value);
                                continue;
                            }

                            // RTD channels go into RTDmAinChannels, not into a separate RTD
                            // channel total.
                            if (xNode.Attributes["name"].Value.StartsWith("RTD"))
                            {
                                summaryDataForUniqueHWConfig.RTDModules = summaryDataForUniqueHWConfig.RTDModules + 1;
                                summaryDataForUniqueHWConfig.RTDmAinChannels = summaryDataForUniqueHWConfig.RTDmAinChannels + Int32.Parse(xNode.Attributes["channel"].Value);
                                continue;
                            }
                            
                            // Digital output modules add their channel count to
                            // DigitalOutputChannels.
                            if (xNode.Attributes["name"].Value.StartsWith("DOM"))
                            {
                                summaryDataForUniqueHWConfig.DigitalOutputModules = summaryDataForUniqueHWConfig.DigitalOutputModules + 1;
                                summaryDataForUniqueHWConfig.DigitalOutputChannels = summaryDataForUniqueHWConfig.DigitalOutputChannels + Int32.Parse(xNode.Attributes["channel"].Value);
                                continue;
                            }

                            // Analog output channels are added to mAoutChannels.
                            if (xNode.Attributes["name"].Value.StartsWith("AOM"))
                            {
                                summaryDataForUniqueHWConfig.AnalogOutputModules = summaryDataForUniqueHWConfig.AnalogOutputModules + 1;
                                summaryDataForUniqueHWConfig.mAoutChannels = summaryDataForUniqueHWConfig.mAoutChannels + Int32.Parse(xNode.Attributes["channel"].Value);
                                continue;
                            }
                            
                            // SIM8F modules are only counted; no channel attribute is read for
                            // them.
                            if (xNode.Attributes["name"].Value.StartsWith("SIM8F"))
                            {
                                summaryDataForUniqueHWConfig.SIM8FModules = summaryDataForUniqueHWConfig.SIM8FModules + 1;
                                continue;
                            }

                            // SCM modules add both a module count and their channel attribute.
                            if (xNode.Attributes["name"].Value.StartsWith("SCM"))
                            {
                                summaryDataForUniqueHWConfig.SCMModules = summaryDataForUniqueHWConfig.SCMModules + 1;
                                summaryDataForUniqueHWConfig.SCMChannels = summaryDataForUniqueHWConfig.SCMChannels + Int32.Parse(xNode.Attributes["channel"].Value);
                                continue;
                            }

                            // SIM4F modules, like SIM8F, only increment a module count.
                            if (xNode.Attributes["name"].Value.StartsWith("SIM4F"))
                            {
                                summaryDataForUniqueHWConfig.SIM4FMODULES = summaryDataForUniqueHWConfig.SIM4FMODULES + 1;
                                continue;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure throws away the partial totals instead of returning incomplete
                // numbers, and the error text goes into a PCMToolMessage with Category.Error.
                summaryDataForUniqueHWConfig = null;
                PCMToolMessage PCMMessageVariable8 = new PCMToolMessage("GetSummaryData: " + ex.Message, Category.Error);
            }
            return summaryDataForUniqueHWConfig;
        }

        /// <summary>
        /// Handles only final statuses and ignores Processing. The status and descriptions are
        /// written to the shared fields before mre.Set(), so the woken thread reads the values for
        /// this event.
        /// </summary>
        private void ParameterJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] description)
        {
            if (status != ParameterJobStatus.Processing)
            {
                jobStatus = status;
                jobDesc = description;
                mre.Set();
                return;
            }
        }

        /// <summary>
        /// The counterpart of ParameterJobReadyEvent: it reacts only to Processing. Both handlers
        /// write the same jobStatus and jobDesc and signal the same mre, so a waiting thread also
        /// wakes for progress updates and has to check jobStatus to tell them from completion.
        /// count and totalCount are not used here.
        /// </summary>
        private void ParameterStatusEvent(ParameterJobStatus status, PCMParameterDescription[] description, Int32 count, Int32 totalCount)
        {
            if (status == ParameterJobStatus.Processing)
            {
                jobStatus = status;
                jobDesc = description;
                mre.Set();
            }
        }

        /// <summary>
        /// Captures the GUID, kernel and structure type of nso before any import runs, because the
        /// import can change the object nso refers to. At the end, nso is fetched again through the
        /// navigator by that GUID. The Next button is enabled on every route, whether or not the
        /// import succeeded.
        /// </summary>
        private void GenerateButton_Click(object sender, EventArgs e)
        {
            PCMVerbCollection PCMVerbs = new PCMVerbCollection();

            Guid nsoGuid;
            IPCMKernel nsoKernel = null;
            nsoGuid = nso.GuidValue;
            nsoKernel = nso.Kernel;
            DataStructureType DSType = nso.StructureType;

            if (!onlinePathSelected)
            {
                // Offline with no design file: the object type's own import verbs are run. When
                // PCMObjectType is null, PCMVerbs stays empty and nothing runs.
                if (String.IsNullOrEmpty(adFileNameTextBox.Text))
                {

                    if (nso.PCMObjectType != null)
                    {
                        PCMVerbs = nso.PCMObjectType.GetVerbs(nso);
                    }

                    for (int j = 0; j < PCMVerbs.Count; j++)
                    {
                        if (PCMVerbs[j].Tag != null)
                        {
                            // Every verb whose tag starts with "WizardImport" is clicked, so
                            // several matching verbs all run, in collection order.
                            if (PCMVerbs[j].Tag.ToString().StartsWith("WizardImport"))
                            {
                               PCMVerbs[j].PerformClick(nso); ;
                            }
                        }
                    }
                }
                else
                {
                    string strTmp = "";

                    try
                    {
                        // The chosen file is copied to
                        // PCMDataLocation\FIConPackImportedCID\TigerConfFiles\<object GUID>.xml. A
                        // later import for the same object overwrites this copy.
                        strTmp = Path.Combine(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), "TigerConfFiles"), nso.GuidValue.ToString() + ".xml");

                        // Both folder levels are created if missing, so File.Copy has a target
                        // directory.
                        if (!Directory.Exists(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID")))
                        {
                            Directory.CreateDirectory(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"));
                        }
                        if (!Directory.Exists(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), "TigerConfFiles")))
                        {
                            Directory.CreateDirectory(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), "TigerConfFiles"));
                        }

                        File.Copy(adFileNameTextBox.Text, strTmp, true);
                        // The copy can keep the source's read-only flag, and only that flag is
                        // cleared so that the doc.Save below can write back to the same path.
                        FileAttributes attributes = File.GetAttributes(strTmp);
                        if ((attributes & FileAttributes.ReadOnly) != 0)
                        {
                            attributes -= FileAttributes.ReadOnly;
                            File.SetAttributes(strTmp, attributes);
                        }

                        // The copy is passed to ChangeSCLVersion before it is loaded. When that
                        // call returns true, the user is told the SCL version was changed.
                        if (ChangeSCLVersion(strTmp))
                        {
                            MessageBox.Show(resourceManager.GetString("SCLVersionInfoMsg"), resourceManager.GetString("configurationWizardCaption"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }

                        // The file is loaded after the version change, so client references are
                        // added to the updated content and saved back before the importer reads
                        // the path.
                        XmlDocument doc = new XmlDocument();
                        doc.Load(strTmp);

                        conpackUtilities.AddClientReferencesToFile(ref doc, nso);

                        doc.Save(strTmp);

                        if (nso != null)
                        {
                            // ImportConfigurationFromWizard is found by name at run time and
                            // called with (nso, file path). If the object type has no such member,
                            // the exception lands in the catch below.
                            Type myTypePCMObjectType = nso.PCMObjectType.GetType();
                            if (myTypePCMObjectType != null)
                            {
                                myTypePCMObjectType.InvokeMember("ImportConfigurationFromWizard",
                                               BindingFlags.Default | BindingFlags.InvokeMethod,
                                                null, nso.PCMObjectType, new object[] { nso, strTmp });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Copy, load and import failures are reported as an information message,
                        // and execution goes on to the refresh and the Next button below.
                        PCMToolMessage PCMMessageVariable = new PCMToolMessage(resourceManager.GetString("importFailed") + " " + ex.Message,  Category.Information);
                    }
                }
            }
            else
            {
                // The online route does its import in OnlineImport instead of reading a file.
                OnlineImport();
            }
            // Gets the object again by its saved GUID from the same structure, so later wizard
            // pages use the object as it is after the import.
            nso = nsoKernel.Navigator.GetStructure(DSType).GetObject(nsoGuid);
            parentWizard.EnableNextButton = Status.Enabled;
        }

        /// <summary>
        /// Generation runs only when l_ProductTypeCodeFunctions is empty on entry, and the method
        /// fills that list through ref. With a non-empty list the body is skipped, and false is
        /// returned with "generatingFailed" appended unless the operation was cancelled. retVal is
        /// overwritten by each later step that runs (CreateSubTypeConfFile, CreateActLayoutFile,
        /// PopulateCDSWithPreConfiguration, SynchronizeFunctions), so the result reflects the last
        /// of these steps.
        /// </summary>
        private bool GenerateIedConfiguration(ref List<string> l_ProductTypeCodeFunctions, OptionSetConfiguration osc, string t_HousingName, SynchronizationContext uiThreadContext)
        {
            string strDIConFile = String.Empty;
            string strADFile = String.Empty;
            string strCompositionName = String.Empty;
            bool retVal = false;

            onGoingOperation = onGoingOperation + resourceManager.GetString("generatingFunctions");

            string bfrADFile = String.Empty;

            // totalStepsInOperation sets the size of the progress bar. Composition update runs add
            // 6 to both the online and the offline count (22 vs 16, 19 vs 13). That matches the
            // six extra OnReportProgressEvent calls on that path: one before the first export, two
            // around UpdateHWModulesFromCUT, one before the second export, one after the signals
            // file and one after the GOOSE connections are added back. Only the online route shows
            // the wait cursor here.
            if (onlinePathSelected)
            {
                if (IsFromCompositionUpdateTool())
                {                   
                    totalStepsInOperation = 22;
                }
                else
                {
                    totalStepsInOperation = 16;
                }
                Cursor.Current = Cursors.WaitCursor;
                Cursor.Show();
            }
            else
            {
                if (IsFromCompositionUpdateTool())
                {
                    totalStepsInOperation = 19;
                }
                else
                {
                    totalStepsInOperation = 13;
                }
            }            

            try
            {
                string strProdTypeCodeConfigurationFileName = "";

                List<Dictionary<string, string>> prtcColumnCollection = null;
                List<Dictionary<string, string>> prtcProductColumnCollection = null;
                List<string> prtcIOModuleCollection = null;
                List<string> l_mandatoryFunctions = null;
                List<Dictionary<string, string>> moduleCollection = null;
                List<Dictionary<string, string>> diCollection = null;
                List<Dictionary<string, string>> rectInfBlockTableDataCollection = null;

                Dictionary<string, string> lnfdMappingsDict = null;

                if (l_ProductTypeCodeFunctions.Count == 0)
                {
                    OnReportProgressEvent();
                    // osc is passed by ref, so this call can change the option set used later in
                    // file names and by the caller.
                    strProdTypeCodeConfigurationFileName = ConPackUtilitiesRIO.OrderNumber.GetProdTypeCodeConfigurationFileName(nso, ref osc);                  

                    string strPCMRIOIEDVersion = "";
                    if (iedNso.Dso.HasProperty("IEDType"))
                    {
                        strPCMRIOIEDVersion = iedNso.Dso.GetPropertyValue("IEDType").ToString();
                    }
                                        
                    // Takes the last character of OrderCodeVersion, for example "6" from "1.6". An
                    // empty OrderCodeVersion makes Substring throw, which the outer catch turns
                    // into a false result.
                    string lastDigitOfOrderCodeVersion = OrderCodeVersion.Substring(Math.Max(0, OrderCodeVersion.Length - 1), 1);
                    if (!String.IsNullOrEmpty(lastDigitOfOrderCodeVersion))
                    {                        
                        string formedProductTypeCodeFileName = "";
                        string formedChangedProductTypeCode = ConPackUtilitiesRIO.OrderNumber.FormProductTypeCode();
                        string formedProdTypeCodeConfModuleFileName = ConPackUtilitiesRIO.OrderNumber.GetProdTypeCodeConfigurationModulesFileName(nso, ref osc);

                        OnReportProgressEvent();
                        // When FormProductTypeCode yields a code, the short overload only gives
                        // the column and IO module collections. Mandatory functions, LNFD mappings
                        // and the module, DI and rect collections stay null.
                        if (formedChangedProductTypeCode != "")
                        {
                            l_ProductTypeCodeFunctions = ConPackUtilitiesRIO.OrderNumber.GetFunctionListFromModulesFile(formedProdTypeCodeConfModuleFileName,
                                                        formedChangedProductTypeCode, out prtcColumnCollection, out prtcProductColumnCollection,
                                                        out prtcIOModuleCollection);
                        }
                        else
                        {
                            // A malformed IED version string makes Version.Parse throw, which ends
                            // generation with false through the outer catch.
                            System.Version currentVersion = System.Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));

                            if (currentVersion >= new Version(1, 5))
                            {
                                // A fresh wizard run (not the composition update tool) resets both
                                // module dictionaries to empty, records whether the run is online
                                // and, online, stores the module order codes read by
                                // GetModulesOrdercodes.
                                if (!IsFromCompositionUpdateTool())
                                {
                                    Dictionary<string, int> ModInformation = new Dictionary<string, int>();
                                    Dictionary<string, int> ModPosInformation = new Dictionary<string, int>();

                                    if (nso.Dso.HasProperty("ModulesInformation"))
                                    {
                                        nso.Dso.SetPropertyValue("ModulesInformation", ModInformation);
                                    }

                                    if (nso.Dso.HasProperty("ModulesPosInformation"))
                                    {
                                        nso.Dso.SetPropertyValue("ModulesPosInformation", ModInformation);
                                    }

                                    if (onlinePathSelected)
                                    {
                                        nso.SetPropertyValue("isOnlineMode", typeof(bool), true);

                                        // The initial value is discarded; GetModulesOrdercodes
                                        // assigns the out value, which is stored only when the
                                        // call returns true.
                                        object modulesOrderCodes = new object();
                                        if (conpackUtilities.GetModulesOrdercodes(nso, out modulesOrderCodes))
                                        {
                                            nso.SetPropertyValue("moduleOrderCodes", typeof(Dictionary<int, string>), modulesOrderCodes);
                                        }
                                    }
                                    else
                                    {
                                        nso.SetPropertyValue("isOnlineMode", typeof(bool), false);
                                    }
                                }
                                else
                                {
                                    // Composition update: compares the modules of the new order
                                    // code with the stored positions to find removed modules. For
                                    // example, stored keys {X, Y} and new keys {X, Z} intersect to
                                    // {X}, leaving {Y} as removed, so isModuleRemoved becomes
                                    // true. An added module on its own does not set it.
                                    bool isModuleRemoved = false;

                                    Dictionary<string, int> moduleFunctionsFromOrdCode = new Dictionary<string, int>();
                                    Dictionary<string, int> ModPosInformation = new Dictionary<string, int>();

                                    moduleFunctionsFromOrdCode = ConPackUtilitiesRIO.OrderNumber.GetFunctionListFromModulesFile(nso, formedProdTypeCodeConfModuleFileName,
                                                                                                   ref ConPackUtilitiesRIO.OrderNumber);

                                    if (nso.Dso.HasProperty("ModulesPosInformation"))
                                    {
                                        ModPosInformation = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation");
                                    }

                                    if (nso.Dso.HasProperty("ModulesPrevPosInformation"))
                                    {
                                        // The current positions are kept as
                                        // ModulesPrevPosInformation. That copy is cleared again
                                        // after the SCL re-import further down.
                                        nso.Dso.SetPropertyValue("ModulesPrevPosInformation", ModPosInformation);
                                    }

                                    var Intersected = moduleFunctionsFromOrdCode.Keys.Intersect(ModPosInformation.Keys);
                                    var removedElements = ModPosInformation.Keys.Except(Intersected);

                                    if(removedElements.Count() > 0)
                                    {
                                        isModuleRemoved = true;
                                    }

                                    // The flag's property spec is created on objects that lack it,
                                    // so the SetPropertyValue below always has a target. The flag
                                    // is read again later to choose the data set rebuild.
                                    if (!nso.Dso.HasProperty("ismoduleRemoved"))
                                    {
                                        nso.Dso.CreatePropertySpec(new PropertySpec("ismoduleRemoved", typeof(bool)));
                                    }

                                    nso.Dso.SetPropertyValue("ismoduleRemoved", isModuleRemoved);

                                    // Counts keys containing "PSM" before and after. For example,
                                    // 1 stored and 2 in the new code sets IsSecondPSMAdded to
                                    // true; equal or fewer gives false.
                                    Int32 countPSM1 = ModPosInformation.Keys.Where(k => k.Contains("PSM")).Count();
                                    Int32 countPSM2 = moduleFunctionsFromOrdCode.Keys.Where(k => k.Contains("PSM")).Count();

                                    nso.SetPropertyValue("IsSecondPSMAdded", typeof(bool), countPSM2 > countPSM1);

                                    // In composition update mode, online order codes are parked
                                    // under cutModuleOrderCodes. They are copied to
                                    // moduleOrderCodes only after functions are synchronized at
                                    // the end of the run.
                                    if (onlinePathSelected)
                                    {
                                        object modulesOrderCodes = new Dictionary<int, string>();
                                        if (conpackUtilities.GetModulesOrdercodes(nso, out modulesOrderCodes))
                                        {
                                            nso.SetPropertyValue("cutModuleOrderCodes", typeof(Dictionary<int, string>), modulesOrderCodes);
                                        }                                        

                                        nso.SetPropertyValue("isOnlineMode", typeof(bool), true);
                                    }
                                    else
                                    {       
                                        nso.SetPropertyValue("isOnlineMode", typeof(bool), false);
                                    }
                                }

                                // From IED version 1.5 on, the extended overload also gets the
                                // object, the composition update flag and the module, DI and rect
                                // table collections that CreateSubTypeConfFile uses below.
                                l_ProductTypeCodeFunctions = ConPackUtilitiesRIO.OrderNumber.GetFunctionListFromModulesFile(nso, formedProdTypeCodeConfModuleFileName,
                                                             ref ConPackUtilitiesRIO.OrderNumber,
                                                             out prtcColumnCollection, out prtcProductColumnCollection,
                                                             out prtcIOModuleCollection, out l_mandatoryFunctions, out lnfdMappingsDict,
                                                             IsFromCompositionUpdateTool(), out moduleCollection, out diCollection,
                                                             out rectInfBlockTableDataCollection);
                            }
                            else
                            {
                                // Versions below 1.5 use the overload without those collections,
                                // so they reach CreateSubTypeConfFile as null.
                                l_ProductTypeCodeFunctions = ConPackUtilitiesRIO.OrderNumber.GetFunctionListFromModulesFile(formedProdTypeCodeConfModuleFileName,
                                                            ref ConPackUtilitiesRIO.OrderNumber,
                                                            out prtcColumnCollection, out prtcProductColumnCollection,
                                                            out prtcIOModuleCollection, out l_mandatoryFunctions, out lnfdMappingsDict);
                            }

                            // Both values are stored on the object. The LNFD mappings are read
                            // back with GetLNFDMappingsFromPDS when data sets are split during a
                            // composition update.
                            ConPackUtilitiesRIO.SaveMandatoryFunctionsToPDS(nso, l_mandatoryFunctions);
                            ConPackUtilitiesRIO.SaveLNFDMappingsToPDS(nso, lnfdMappingsDict);
                        }

                        // Any earlier design file for this object is deleted. Its path joins the
                        // composition name, "Application Designs", the ConPack version, the GUID,
                        // the order code's hash, the application caption and the option set name.
                        // If IEDType is absent, the composition name is empty and Path.Combine
                        // leaves out that folder level.
                        if (IsFromCompositionUpdateTool())
                        {
                            if (iedNso.Dso.HasProperty("IEDType"))
                            {                                
                                strCompositionName = iedNso.Dso.GetPropertyValue("IEDType").ToString().ToUpperInvariant();
                            }

                            strADFile = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), strCompositionName), "Application Designs"), ConPackUtilitiesRIO.GetOrderCodeVersionInfo(nso).ConPack_Version), nso.GuidValue.ToString() + "_" + ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso).GetHashCode() +"_"+ ConPackUtilitiesRIO.GetParentNso(nso, DataStructureObjectType.Application).Caption + "_" + osc.Name + ".xml");

                            if (File.Exists(strADFile))
                            {
                                File.Delete(strADFile);
                            }
                        }

                        OnReportProgressEvent();
                        // On success, formedProductTypeCodeFileName names the generated file. That
                        // file replaces the configuration file name used from here on, gets its
                        // SCL version adjusted and is recorded as the object's design file path.
                        retVal = ConPackUtilitiesRIO.OrderNumber.CreateSubTypeConfFile(nso, ref prtcColumnCollection, ref prtcProductColumnCollection,
                                                                ref prtcIOModuleCollection, strProdTypeCodeConfigurationFileName, ref formedProductTypeCodeFileName,
                                                                ref moduleCollection, ref diCollection, ref rectInfBlockTableDataCollection);
                        OnReportProgressEvent();
                        
                        if (retVal)
                        {
                            strProdTypeCodeConfigurationFileName = formedProductTypeCodeFileName;
                            ChangeSCLVersion(formedProductTypeCodeFileName);
                            ConPackUtilitiesRIO.SetADFilePath(nso, formedProductTypeCodeFileName);
                        }
                    }

                    // Preferences count as saved only when no ACT is available for the object.
                    bool isPreferenceSaved = !ConPackUtilitiesRIO.IsACTAvailable(nso);

                    OnReportProgressEvent();
                    // Subscribes the utilities object and its importer, so progress they report
                    // reaches progressBarController during the steps that follow.
                    progressBarController.SubscribeReporter(conpackUtilities);
                    progressBarController.SubscribeReporter(conpackUtilities.Importer);

                    string actLayoutFile = "";
                    // For the COM600 product (case-insensitive ProductID) no ACT layout is made.
                    // Otherwise one is made for IED version 1.6 or later when functions exist. In
                    // all other cases actLayoutFile stays empty when passed on.
                    if (String.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        if (l_ProductTypeCodeFunctions.Count > 0)
                        {
                            Version iedVersion = System.Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));
                            if (iedVersion >= new Version(1, 6))
                            {
                                retVal = ConPackUtilitiesRIO.OrderNumber.CreateActLayoutFile(nso, ref prtcIOModuleCollection, out actLayoutFile);
                            }
                        }
                    }

                    // Only a fresh wizard run fills the configuration data server from the
                    // preconfiguration. The composition update path changes the existing IED
                    // through UpdateHWModulesFromCUT instead.
                    if (!IsFromCompositionUpdateTool())
                    {
                        retVal = conpackUtilities.PopulateCDSWithPreConfiguration(nso, l_ProductTypeCodeFunctions,
                                                                    t_HousingName,
                                    strProdTypeCodeConfigurationFileName, actLayoutFile, null, true,
                                    isPreferenceSaved, uiThreadContext);
                    }


                    /**************************************Sync functions in all configuration layers**********************************/
                    if (String.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        if (l_ProductTypeCodeFunctions.Count > 0)
                        {
                            lastDigitOfOrderCodeVersion = OrderCodeVersion.Substring(Math.Max(0, OrderCodeVersion.Length - 1), 1);

                            try
                            {
                                // Exceptions from here to the Store and synchronization are caught
                                // locally. They are reported with a "GDE: " prefix and set the
                                // result to false without leaving the method.
                                IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
                                IIED iedInstance = cds.GetRootIEDObject(nso);

                                // Composition update sequence: export the IED to a CID file, take
                                // out GOOSE connections, update the hardware modules, export
                                // again, rebuild data sets if needed, create the signals file and
                                // re-import partially. The GOOSE connections are added back in the
                                // finally block, so this still happens when the update throws.
                                if (IsFromCompositionUpdateTool())
                                {
                                    bool isModuleRemoved = false;

                                    if (nso.Dso.HasProperty("ismoduleRemoved"))
                                    {
                                        isModuleRemoved = (bool)nso.Dso.GetPropertyValue("ismoduleRemoved");

                                        if (isModuleRemoved)
                                        {
                                            PCMToolMessage PCMGooseAccessPointsOnCUT = new PCMToolMessage(
                                                                    resourceManager.GetString("GooseMsgOnCUT"), Category.Information);
                                        }
                                    }

                                    System.Version iedVersion = System.Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));
                                    string strExportedCIDFile = String.Empty;

                                    DataSetSplitter dataSetSplitter = null;
                                    int IndividualNoOfDataset = 0;
                                    Dictionary<string, XElement> userDefinedDataSets = new Dictionary<string, XElement>();

                                    IPCMSCLDSExportImport sclDataServerExportImport = (IPCMSCLDSExportImport)nso.Kernel.GetServiceTool("SCLDataServer");
                                    OnReportProgressEvent();

                                    // The SCL edition comes from the object, and the cached LN
                                    // instance value files are cleared before any export.
                                    bool sclEdition2Support = nso.IsSclEdition2(SclEdition.Of.Ied);                  
                                    ClearSclLnInstanceValCacheFiles();

                                    // Without the SCLDataServer service the whole export and
                                    // re-import is skipped, but Store and synchronization below
                                    // still run.
                                    if (sclDataServerExportImport != null)
                                    {
                                        // Above version 1.2, a first export takes a snapshot
                                        // before the modules change. The data set count and the
                                        // user-defined data sets are read from it for the
                                        // composition-difference case. The file is named
                                        // <GUID>_<application caption>.CID next to the
                                        // configuration file, and the second export writes the
                                        // same path.
                                        if (iedVersion > new Version(1, 2))
                                        {
                                            strExportedCIDFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(strProdTypeCodeConfigurationFileName), nso.GuidValue.ToString() + "_" + ConPackUtilitiesRIO.GetParentNso(nso, DataStructureObjectType.Application).Caption + ".CID");

                                            SCLExportOptions sclExportOptions;

                                            if (sclEdition2Support)
                                            {
                                                sclExportOptions = new SCLExportOptions(SCLObjectNaming.BusinessOriented, false, false,
                                                                            false, true, Edition_2_Support: DRAVEVIO.PCM.SCLHandlerCommon.SCLVersion.Edition2);
                                            }
                                            else
                                            {
                                                sclExportOptions = new SCLExportOptions(SCLObjectNaming.BusinessOriented, false, false,
                                                                            false, true, Edition_2_Support: DRAVEVIO.PCM.SCLHandlerCommon.SCLVersion.Edition1);
                                            }

                                            sclDataServerExportImport.ExportSCL(nso, strExportedCIDFile, sclExportOptions);
                                            dataSetSplitter = new DataSetSplitter();
                                            IndividualNoOfDataset = dataSetSplitter.GetDataSetCountFrmSCDFile(nso, strExportedCIDFile);

                                            userDefinedDataSets = dataSetSplitter.GetUserDefinedDatasets(nso, strExportedCIDFile);
                                        }

                                        Dictionary<string, List<string>> removedGooseConnections = new Dictionary<string, List<string>>();

                                        // From version 1.2 on, the removed GOOSE connections are
                                        // returned as a map that the finally block uses to add
                                        // them back.
                                        if (iedVersion >= new Version(1, 2))
                                        {
                                            removedGooseConnections = this.conpackUtilities.RemoveGOOSEConnections(nso);
                                        }

                                        try
                                        {
                                        OnReportProgressEvent();
                                        UpdateHWModulesFromCUT(iedInstance, t_HousingName, l_ProductTypeCodeFunctions);
                                        OnReportProgressEvent();

                                        // This second export reflects the updated hardware modules
                                        // and is the file the data set steps work on.
                                        if (iedVersion >= new Version(1, 2))
                                        {
                                            strExportedCIDFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(strProdTypeCodeConfigurationFileName), nso.GuidValue.ToString() + "_" + ConPackUtilitiesRIO.GetParentNso(nso, DataStructureObjectType.Application).Caption + ".CID");
                                            OnReportProgressEvent();
                                            SCLExportOptions sclExportOptions;

                                            if (sclEdition2Support)
                                            {
                                                sclExportOptions = new SCLExportOptions(SCLObjectNaming.BusinessOriented, false, false,
                                                                            false, true, Edition_2_Support: DRAVEVIO.PCM.SCLHandlerCommon.SCLVersion.Edition2);
                                            }
                                            else
                                            {
                                                sclExportOptions = new SCLExportOptions(SCLObjectNaming.BusinessOriented, false, false,
                                                                            false, true, Edition_2_Support: DRAVEVIO.PCM.SCLHandlerCommon.SCLVersion.Edition1);
                                            }

                                            sclDataServerExportImport.ExportSCL(nso, strExportedCIDFile, sclExportOptions);

                                            bool diffInComposition = false;

                                            if (nso.Dso.HasProperty("diffInComposition"))
                                            {
                                                diffInComposition = (bool)nso.Dso.GetPropertyValue("diffInComposition");
                                            }
                                            string SCLTechnicalKey = string.Empty;

                                            if (nso.Dso.HasProperty("SCLTechnicalKey"))
                                            {
                                                SCLTechnicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                                            }                                           
                                            // bfrADFile defaults to the exported CID.
                                            // ReplaceDsInExportedCID can redirect it through its
                                            // out parameter to the file that is then split,
                                            // validated and imported.
                                            bfrADFile = strExportedCIDFile;

                                            // Exactly 1.2 always replaces and splits data sets by
                                            // module. Above 1.2, data sets are rebuilt only when a
                                            // module was removed or the composition differs. In
                                            // the removal case, unwanted GOOSE control blocks are
                                            // also dropped.
                                            if (iedVersion == new Version(1, 2))
                                            {
                                                conpackUtilities.ReplaceDsInExportedCID(nso, strExportedCIDFile, strProdTypeCodeConfigurationFileName, out bfrADFile);
                                                conpackUtilities.SplitDSsByModules(nso, bfrADFile, l_ProductTypeCodeFunctions, SCLTechnicalKey);
                                                conpackUtilities.RemoveDataSetsFrmTmpTypeDataFiles(strADFile);
                                            }
                                            else if (iedVersion > new Version(1, 2))
                                            {
                                                if (isModuleRemoved)
                                                {
                                                    conpackUtilities.ReplaceDsInExportedCID(nso, strExportedCIDFile, strProdTypeCodeConfigurationFileName, out bfrADFile);
                                                    dataSetSplitter.CurrentIEDVersion = ConPackUtilitiesRIO.GetIEDVersion(nso);
                                                    dataSetSplitter.SplitDataSets(nso, ConPackUtilitiesRIO.GetLNFDMappingsFromPDS(nso), strProdTypeCodeConfigurationFileName, bfrADFile, SCLTechnicalKey);
                                                    conpackUtilities.RemoveDataSetsFrmTmpTypeDataFiles(strADFile);

                                                    conpackUtilities.RemoveUnwantedGCBsFromConfigurationFile(nso, bfrADFile);
                                                }
                                                else if (diffInComposition)
                                                {
                                                    // With a changed composition, data sets are rebuilt
                                                    // only up to 7 data sets in the first export,
                                                    // keeping the user-defined ones. For example, 5 data
                                                    // sets leads to a rebuild, while 9 gives only the
                                                    // default-data-set warning, and the exported CID is
                                                    // then imported without changes.
                                                    if (IndividualNoOfDataset <= 7)
                                                    {
                                                        conpackUtilities.ReplaceDsInExportedCID(nso, strExportedCIDFile, strProdTypeCodeConfigurationFileName, out bfrADFile);
                                                        dataSetSplitter.CurrentIEDVersion = ConPackUtilitiesRIO.GetIEDVersion(nso);
                                                        dataSetSplitter.SplitDataSets(nso, ConPackUtilitiesRIO.GetLNFDMappingsFromPDS(nso), strProdTypeCodeConfigurationFileName, bfrADFile, SCLTechnicalKey, userDefinedDataSets);
                                                        conpackUtilities.RemoveDataSetsFrmTmpTypeDataFiles(strADFile);
                                                    }
                                                    else
                                                    {
                                                        PCMToolMessage PCMToolMessageVariable12A = new PCMToolMessage(resourceManager.GetString("defaultDataSetWarningMsg"),
                                                                            Category.Information);
                                                    }
                                                }
                                            }
                                            /////------**** reset ModulesPrevPosInformation
                                            if (nso.Dso.HasProperty("ModulesPrevPosInformation"))
                                            {
                                                // The previous positions are cleared, so a later
                                                // composition update starts from the positions
                                                // stored by that run.
                                                nso.Dso.SetPropertyValue("ModulesPrevPosInformation", new Dictionary<string, int>());
                                            }

                                            StructuredDSValidator structuredDSValidator = new StructuredDSValidator();
                                            // The signals file is built from whichever file will
                                            // be imported, the redirected one or the exported CID.
                                            structuredDSValidator.CreateSignalsFile(nso, bfrADFile, SCLTechnicalKey);
                                            OnReportProgressEvent();

                                            // Partial import with host technical keys that
                                            // proceeds past object type errors, so existing
                                            // content not in the file stays in place.
                                            SCLImportOptions sclImportOptions = new SCLImportOptions(
                                                enumImportType.Partial, enumTechKeyDesignation.Host,
                                                enumObjectTypeHandling.ProceedWithoutErrors, "", false, false);

                                            sclDataServerExportImport.ImportSCL(nso, bfrADFile, sclImportOptions);
                                        }
                                        }
                                        finally
                                        {
                                            // Runs even when the module update or re-import
                                            // throws, so GOOSE connections removed above are added
                                            // back. The exception still reaches the local catch.
                                            if (iedVersion >= new Version(1, 2))
                                            {
                                                /**Add the GOOSE Connections**/
                                                this.conpackUtilities.AddGOOSEConnections(nso, removedGooseConnections);
                                                OnReportProgressEvent();
                                            }
                                        }
                                    }
                                }

                                // The configuration data server is stored on both the fresh and
                                // the composition update paths before functions are synchronized.
                                cds.Store(nso, null);

                                if (IsFromCompositionUpdateTool())
                                {
                                    // After synchronizing, type data is reloaded, and order codes
                                    // parked during an online composition update become the active
                                    // moduleOrderCodes.
                                    retVal = conpackUtilities.SynchronizeFunctions(nso);
                                    ((IPCMConfigurationDataServer_v2)cds).ReLoadTypeData(nso);

                                    object modulesOrderCodes = new object();
                                    if (nso.TryGetPropertyValue("cutModuleOrderCodes", ref modulesOrderCodes))
                                    {
                                        nso.SetPropertyValue("moduleOrderCodes", typeof(Dictionary<int, string>), modulesOrderCodes);
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                PCMToolMessage PCMMessageVariable11A = new PCMToolMessage("GDE: " + ex.Message,
                                                                    Category.Error);
                                retVal = false;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any other exception, such as a version parse or file error, yields false without
                // a message.
                retVal = false;
            }
            // A cancelled run appends no status text and leaves the cached order code and the
            // generated-once flag unchanged.
            if (!ConfGenerationCancelOperation)
            {
                if (retVal == false)
                {
                    onGoingOperation = onGoingOperation + resourceManager.GetString("generatingFailed");
                }
                else
                {
                    onGoingOperation = onGoingOperation + resourceManager.GetString("ready");
                    //copy orderCode to temp variable
                    _strOrderCodeTemp = ConPackUtilitiesRIO.GetOrderCodePropertyValue(nso);
                    _IsOrderCodeGeneratedOnce = true;
                }
            }
            // Design documents are unloaded and the cursor is reset after every run, whether it
            // succeeded, failed or was cancelled.
            conpackUtilities.Unload_ad_docs(nso);
            Cursor.Current = Cursors.Arrow;
            Cursor.Show();
            return retVal;
        }
        #endregion
    }
}
