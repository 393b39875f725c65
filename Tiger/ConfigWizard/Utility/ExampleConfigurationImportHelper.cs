/*
 * Builds an example IED configuration from a .PCMI template. GenerateExampleIEDConfig backs up
 * properties of IEDNso and creates a temporary navigator object from the file under the IED's
 * parent. It accepts that object only if its IED type, the last two characters of its order code
 * and its option-set configuration file all match the IED and the selected order code. The
 * accepted object gets the selected order code, the IP and, on the online path, the technical key,
 * and is announced through SetTargetObjectChanged. Its application design file is then copied into
 * the PCM data location and ExampleConfiguration merges it; rejections delete the temporary
 * object.
 */
using DRAVEVIO.FI.ConfigurationWizardTiger;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Core;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using static DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.SclEdition;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Utility
{
    internal class ExampleConfigurationImportHelper
    {
        #region Local member Variables
        /// <summary>
        /// Set on each GenerateExampleIEDConfig call and read later by SetAdandModulesFileLocation
        /// to find the option-set configuration's modules file, so it must be set before that
        /// method runs.
        /// </summary>
        private string orderCode;
        private const string REC615 = "REC615";
        private const string RER615 = "RER615";
        /// <summary>
        /// Only when true does SetProperties move the IED's technical key onto the imported object.
        /// </summary>
        private bool onlinePathSelected = false;
        #endregion

        #region Properties
        public SynchronizationContext UIThreadContext
        {
            get;
            set;
        }

        /// <summary>
        /// Must be assigned before GenerateExampleIEDConfig runs: its properties are backed up, its
        /// parent receives the template object, and it is used for logging and option-set lookups.
        /// </summary>
        public IPCMNavigatorStructureObject IEDNso
        {
            get;
            set;
        }

        /// <summary>
        /// Raised with the temporary object before the merge, and raised again with IEDNso if the
        /// update fails, so subscribers end up pointing at whichever object survives.
        /// </summary>
        public event HandleSetTargetObject SetTargetObjectChanged;
        #endregion

        /// <summary>
        /// Generate Example IED Configuration via .PCMI file
        /// </summary>
        /// <param name="selOrderCode"></param>
        /// <param name="exampleFilePath"></param>
        public bool GenerateExampleIEDConfig(string selOrderCode, string exampleFilePath)
        {
            // Stays false on every early return and on any exception, so the caller gets true only
            // after a full merge.
            bool isSuccess = false;
            IPCMNavigatorStructureObject tempPcmiNSO = null;
            try
            {
                #region Backup selected orderCode, technicalkey and ip
                // The IED's values are read before the template is imported; a missing property
                // leaves an empty string, so an IED without "IEDType" passes the type check only
                // if the PCMI's type is also empty.
                string technicalKey = string.Empty;
                string ipaddress = string.Empty;
                string iedType = string.Empty;
                string iedVersion = string.Empty;

                orderCode = selOrderCode;
                string selectedordercode = orderCode;
                if (IEDNso.Dso.HasProperty("SCLTechnicalKey"))
                {
                    technicalKey = IEDNso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                }
                if (IEDNso.Dso.HasProperty("IP"))
                {
                    ipaddress = IEDNso.Dso.GetPropertyValue("IP").ToString();
                }

                if (IEDNso.Dso.HasProperty("IEDType"))
                {
                    iedType = IEDNso.Dso.GetPropertyValue("IEDType").ToString();
                }

                if (IEDNso.Dso.HasProperty("IEDVersion"))
                {
                    iedVersion = IEDNso.Dso.GetPropertyValue("IEDVersion").ToString();
                }
                #endregion

                // Returns null after ImportPCMI has already shown its own message and cleaned up.
                tempPcmiNSO = ImportPCMI(exampleFilePath);

                if (tempPcmiNSO == null)
                {
                    ResetOrderCode(IEDNso, selectedordercode);
                    return false;
                }

                // Each check shows its own message and returns false on a mismatch; the order
                // matters because the version and configuration checks read the PCMI's "OrderCode"
                // property.
                if (!CheckIEDType(tempPcmiNSO, iedType))
                    return false;

                if (!CheckOrderCode(tempPcmiNSO, selectedordercode))
                    return false;

                if (!CheckConfigurationsOfOrderCode(tempPcmiNSO, selectedordercode))
                    return false;

                // The selected order code is reset only when the final update fails; the checks
                // above reset it themselves where they do so.
                isSuccess = UpdateImportedNso(tempPcmiNSO, selectedordercode, technicalKey, ipaddress, iedVersion, iedType);
                if (!isSuccess)
                {
                    ResetOrderCode(IEDNso, selectedordercode);
                }

            }
            catch (Exception ex)
            {
                // Any exception from the steps above, including file copy errors that escape
                // UpdateImportedNso, ends as a false result here.
                isSuccess = false;
                new PCMToolException(ex.Message, Category.Error);
            }

            return isSuccess;
        }
        #region local methods

        /// <summary>
        /// import the PCMI file
        /// </summary>
        /// <param name="filePath"></param>
        private IPCMNavigatorStructureObject ImportPCMI(string filePath)
        {
            IPCMNavigatorStructureObject tempPcmiNSO = null;
            // The template handler is looked up by name from the kernel; if it is missing, the
            // exception thrown below is caught by this method's own catch.
            IPCMTemplateHandler handler = IEDNso.Kernel.GetServiceTool("TemplateHandler") as IPCMTemplateHandler;

            try
            {
                if (handler != null)
                {
                    // The new object is created as a sibling of the IED, under the IED's parent.
                    tempPcmiNSO = handler.CreateFromTemplate(filePath, IEDNso.GetParent());
                }
                else
                {
                    // Reaches the catch below, so the user sees "Could not load template handler"
                    // in a message box.
                    throw new NullReferenceException("Could not load template handler");
                }
            }
            catch (Exception ex)
            {
                // Prefers the inner exception's message, which usually holds the underlying cause
                // of a wrapped failure.
                string strMessage = ex.InnerException == null ? ex.Message : ex.InnerException.Message;
                MessageBox.Show(strMessage, Dyn_WizardUITexts.PcmiImport, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                if (tempPcmiNSO != null)
                {
                    DeleteTempNso(ref tempPcmiNSO);
                }
                return null;
            }
            // An object without a data object cannot be checked, so it counts as a failed import.
            if ((tempPcmiNSO == null) || (tempPcmiNSO.Dso == null))
            {
                return null;
            }
            return tempPcmiNSO;
        }

        /// <summary>
        /// Checks that the imported PCMI has the same IED type as the IED
        /// </summary>
        /// <param name="importedPCMINso"></param>
        /// <param name="iedType"></param>
        private bool CheckIEDType(IPCMNavigatorStructureObject importedPCMINso, string iedType)
        {
            if (!importedPCMINso.Dso.HasProperty("IEDType"))
            {
                // Returns false without deleting the temporary object or showing a message.
                Log.Debug(IEDNso, "Could get IED Type from the imported nso");
                return false;
            }

            string pcmiIedType = importedPCMINso.Dso.GetPropertyValue("IEDType").ToString();
            // string.Equals compares ordinally and case-sensitively, so "REF615" and "ref615" do
            // not match.
            if (!iedType.Equals(pcmiIedType))
            {
                MessageBox.Show(Dyn_WizardUITexts.WrongPcmiType, Dyn_WizardUITexts.PcmiImport, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                DeleteTempNso(ref importedPCMINso);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks that the version part (last two characters) of the order codes match
        /// </summary>
        /// <param name="importedPCMNso"></param>
        /// <param name="selOrderCode"></param>
        private bool CheckOrderCode(IPCMNavigatorStructureObject importedPCMNso, string selOrderCode)
        {
            if (!importedPCMNso.Dso.HasProperty("OrderCode"))
            {
                Log.Error(IEDNso, Dyn_WizardUITexts.notValidOrdercode);
                return false;
            }

            bool isSameVersion = false;
            string pcmiOrderCode = importedPCMNso.Dso.GetPropertyValue("OrderCode").ToString();
            // Order codes shorter than two characters always count as a mismatch. For example,
            // "ABC1234" and "XYZ9934" both end in "34" and pass.
            if (selOrderCode.Length > 1 && pcmiOrderCode.Length > 1)
            {
                string selectedVersion = selOrderCode.Substring(selOrderCode.Length - 2, 2);
                string pcmiVersion = pcmiOrderCode.Substring(pcmiOrderCode.Length - 2, 2);
                if (selectedVersion.Equals(pcmiVersion, StringComparison.InvariantCulture))
                {
                    isSameVersion = true;
                }
            }

            if (!isSameVersion)
            {
                MessageBox.Show(Dyn_WizardUITexts.WrongPcmiVersion, Dyn_WizardUITexts.PcmiImport, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                DeleteTempNso(ref importedPCMNso);
                // DeleteTempNso clears only this parameter; the caller's variable still references
                // the deleted object, but the caller returns at once.
                ResetOrderCode(IEDNso, selOrderCode);
                return false;
            }
            return isSameVersion;
        }

        /// <summary>
        /// Checks that the selected order code and the PCMI order code use the same configuration
        /// </summary>
        /// <param name="importedPCMNso"></param>
        /// <param name="selectedordercode"></param>
        private bool CheckConfigurationsOfOrderCode(IPCMNavigatorStructureObject importedPCMNso, string selectedordercode)
        {
            if (!importedPCMNso.Dso.HasProperty("OrderCode"))
            {
                Log.Error(IEDNso, Dyn_WizardUITexts.notValidOrdercode);
                return false;
            }

            string pcmiOrderCode = importedPCMNso.Dso.GetPropertyValue("OrderCode").ToString();
            // Two order codes that differ can still pass if they resolve to the same configuration
            // file.
            bool isSameConfiguration = IsConfigurationOfOrderCodesSame(selectedordercode, pcmiOrderCode);
            if (isSameConfiguration)
                return true;

            MessageBox.Show(Dyn_WizardUITexts.MismatchConfig, Dyn_WizardUITexts.PcmiImport, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            DeleteTempNso(ref importedPCMNso);
            ResetOrderCode(IEDNso, selectedordercode);
            return false;
        }

        private bool IsConfigurationOfOrderCodesSame(string selectedOrderCode, string ordercodefromPcmifile)
        {
            bool isSame = false;
            // Both option sets are resolved in the context of IEDNso, not the imported object.
            IOptionSetConfiguration selectedConfig = OptionSetConfiguration.Get(IEDNso, selectedOrderCode);
            IOptionSetConfiguration pcmiConfig = OptionSetConfiguration.Get(IEDNso, ordercodefromPcmifile);
            if (selectedConfig.ConfigFile.Equals(pcmiConfig.ConfigFile))
            {
                isSame = true;
            }
            return isSame;
        }

        private void ResetOrderCode(IPCMNavigatorStructureObject nso, string selOrderCode)
        {
            // Writes the selected order code back only when the object has the property, so the
            // change is skipped silently otherwise.
            if (nso.Dso.HasProperty("OrderCode"))
            {
                nso.Dso.SetPropertyValue("OrderCode", selOrderCode);
            }
        }

        /// <summary>
        /// Deletes the temporary nso created from the PCMI file
        /// </summary>
        /// <param name="nso"></param>
        private void DeleteTempNso(ref IPCMNavigatorStructureObject nso)
        {
            // Removes the matching entry from the communication structure first, then the object
            // itself from the active structure; failures are logged rather than thrown, and the
            // ref variable is set to null in every case.
            try
            {
                if (nso == null || nso.Kernel == null)
                    return;

                IPCMNavigatorStructure structure = nso.Kernel.Navigator.GetStructure(DataStructureType.Communication);
                // The communication entry is found by the shared data object, not by the navigator
                // object itself.
                if (structure.GetObject(nso.Dso) != null)
                {
                    structure.DeleteObject(structure.GetObject(nso.Dso));
                }
                nso.Kernel.Navigator.ActiveStructure.DeleteObject(nso);
            }
            catch (Exception ex)
            {
                Log.Error(nso, ex.ToString());
            }
            finally
            {
                nso = null;
            }
        }

        /// <summary>
        /// Makes the order of the compared PCMI and the IED same
        /// </summary>
        /// <param name="tempPcmiNSO"></param>
        /// <param name="selOrderCode"></param>
        /// <param name="technicalkey"></param>
        /// <param name="ipaddress"></param>
        private Boolean UpdateImportedNso(IPCMNavigatorStructureObject tempPcmiNSO, string selOrderCode, string technicalkey, string ipaddress, string iedversion, string iedtype)
        {
            // Evaluates to false, because "False" does not equal "True".
            Boolean isSuccess = Boolean.FalseString.Equals(true.ToString());
            try
            {
                // Properties are written before the event is raised, so subscribers already see
                // the selected order code and IP on the new target.
                SetProperties(tempPcmiNSO, selOrderCode, technicalkey, ipaddress);
             
                if (SetTargetObjectChanged != null)
                {
                    SetTargetObjectChanged(tempPcmiNSO);
                }
                // Copying the application design file comes before the merge; if the copy throws,
                // nothing is merged and the finally block rolls back.
                SetAdandModulesFileLocation(tempPcmiNSO, iedtype);

                ExampleConfiguration exampleConfiguration = new ExampleConfiguration();
                exampleConfiguration.Merge(tempPcmiNSO);
                isSuccess = true;
            }
            catch (Exception ex)
            {
                isSuccess = false;
                new PCMToolException(ex.Message, Category.Error);
            }
            finally
            {
                // On failure the target is switched back to IEDNso and the temporary object is
                // deleted.
                if (!isSuccess)
                {
                    if (SetTargetObjectChanged != null)
                    {
                        SetTargetObjectChanged(IEDNso);
                    }
                    DeleteTempNso(ref tempPcmiNSO);
                }
            }
            return isSuccess;
        }

       

        private void SetProperties(IPCMNavigatorStructureObject tempPcmiNSO, string selOrderCode, string technicalkey, string ipaddress)
        {
            // CONF_TYPE names the property group, not the value; ConfType is replaced by the IED's
            // value whenever that value exists.
            const string CONF_TYPE = "TIGER_CONFEX";
            string ConfType = "Example";


            if (tempPcmiNSO.Dso.HasProperty("OrderCode"))
            {
                tempPcmiNSO.Dso.SetPropertyValue("OrderCode", selOrderCode);
            }

            if (onlinePathSelected)
            {
                if (IEDNso.Dso.HasProperty("SCLTechnicalKey"))
                {
                    // After these two writes the IED holds "temp" and the imported object holds
                    // the IED's former technical key.
                    IEDNso.Dso.SetPropertyValue("SCLTechnicalKey", "temp");
                }

                if (tempPcmiNSO.Dso.HasProperty("SCLTechnicalKey"))
                {
                    tempPcmiNSO.Dso.SetPropertyValue("SCLTechnicalKey", technicalkey);
                }
            }

            if (tempPcmiNSO.Dso.HasProperty("IP"))
            {
                tempPcmiNSO.Dso.SetPropertyValue("IP", ipaddress);
            }

            //The following snippet code is to update the Configuration type as "Example", by default configuration type is set to "Normal" in example configuration PCMI and RGIO files.
            object pVal=new object();
            // If the IED has no such value, the imported object keeps whatever configuration type
            // its PCMI carried.
            if (IEDNso.TryGetPropertyValue("ConfType", CONF_TYPE, out pVal))
            {
                ConfType = pVal.ToString();
                tempPcmiNSO.SetPropertyValue("ConfType", CONF_TYPE, typeof(string), ConfType);
            }            
        }

        /// <summary>
        /// Chooses an application design file by IED type, copies it from the connectivity package
        /// description directory into the PCM data location, and stores that copy's path and the
        /// modules file path on the imported object.
        /// </summary>
        private void SetAdandModulesFileLocation(IPCMNavigatorStructureObject nso, string iedType)
        {
            const string REF615_AD_FILE_NAME = "ce00_complete.xml";
            const string RED615_AD_FILE_NAME = "re00_complete.xml";
            string PCM600_AD_FILE_NAME = "pc00_complete.xml";
            string adFullFileName = string.Empty;
            string adCIDTypeModulesFullFileName = string.Empty;
            string resultFilePath = string.Empty;
            string adCIDTypeFullFileName = string.Empty;

            IVersionInfo versionInfo = VersionInfo.Get(nso);
            IOptionSetConfiguration config = null;

            string CIDTypeFileName = "";
            // REC615 uses ce00_complete.xml and RER615 uses re00_complete.xml; every other type
            // uses pc00_complete.xml or its ed1 variant.
            if (iedType.Equals(REC615))
            {
                CIDTypeFileName = REF615_AD_FILE_NAME;
            }
            else if (iedType.Equals(RER615))
            {
                CIDTypeFileName = RED615_AD_FILE_NAME;
            }
            else
            {
                // For example, platform 6.1 with Edition 2 not selected on the IED gives
                // pc00_complete_ed1.xml, while platform 6.0 keeps pc00_complete.xml.
                if (null != versionInfo && versionInfo.PlatformVersion >= new System.Version(6, 1) && !IEDNso.IsSclEdition2(Of.ExplorerSelection))
                    PCM600_AD_FILE_NAME = "pc00_complete_ed1.xml";
                CIDTypeFileName = PCM600_AD_FILE_NAME;
            }

            config = OptionSetConfiguration.Get(nso, orderCode);
            // Without version information no file is copied and neither location property is set.
            if (null == versionInfo)
                return;

            adFullFileName = Path.Combine(Path.Combine(ConPackUtilities.ConPackUtilities.GetDescriptionFileDirectory(nso), versionInfo.ConnPackDataVersion), CIDTypeFileName);
            if (!string.IsNullOrEmpty(adFullFileName))
            {
                FileInfo file = new FileInfo(adFullFileName);
                adCIDTypeFullFileName = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), iedType), "Application Designs"), versionInfo.ConnPackDataVersion), CIDTypeFileName);
                if (File.Exists(adCIDTypeFullFileName))
                {
                    // The attributes are reset first so that a read-only copy can be deleted;
                    // CopyTo below does not overwrite, so an existing file would make it throw.
                    File.SetAttributes(adCIDTypeFullFileName, FileAttributes.Normal);
                    File.Delete(adCIDTypeFullFileName);
                }
                // Throws if the source file does not exist; the exception reaches
                // UpdateImportedNso, which rolls back the import.
                file.CopyTo(adCIDTypeFullFileName);
                if (nso.Dso.HasProperty("ADFileLocation", "TIGER_CONF"))
                {
                    nso.Dso.SetPropertyValue("ADFileLocation", "TIGER_CONF", adCIDTypeFullFileName);
                }

                // The modules file is not copied; only its path in the description directory is
                // stored, taken from the option set of the stored orderCode.
                adCIDTypeModulesFullFileName = Path.Combine(Path.Combine(ConPackUtilities.ConPackUtilities.GetDescriptionFileDirectory(nso), versionInfo.ConnPackDataVersion), config.ModulesFile);

                if (nso.Dso.HasProperty("ADModulesFileLocation", "TIGER_CONF"))
                {
                    nso.Dso.SetPropertyValue("ADModulesFileLocation", "TIGER_CONF", adCIDTypeModulesFullFileName);
                }
            }
        }

        #endregion
    }
}
