/*
 * Resolves and stores the file locations used for a RIO device: the device description,
 * configuration, SCL and AD modules files. Each getter first climbs the navigator tree to the
 * owning IED with GetParentIEDNso. It reads IEDType and ConPackRevision, and lets the order-code
 * ConPack version override that revision. It then prefers a path stored in the IED's RIO_CONF
 * property table, falls back to the description-file directory found from the object type's
 * assembly, and rebuilds a path under the kernel's data location when the file is missing. Setters
 * store a path on the IED only when the file exists. Tree helpers and UpdateSubNetworkSection
 * support the wider ConPack import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Xml;

using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    #region Conpack navigator upgrade phase - 3 (RIO600) || Refactoring & minor fixes
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        /// <summary>
        /// Builds the device file path in four stages, each able to replace the previous result:
        /// revision lookup, stored or default path, revision-folder check, and a data-location
        /// fallback when the file does not exist. Property read failures in the first stages are
        /// only logged, so the method still returns a path, and that path is not checked for
        /// existence after the last stage.
        /// </summary>
        public static string GetDeviceFilePath(IPCMNavigatorStructureObject nso)
        {
            // RIO_CONF names the property table on the IED that holds every stored file location
            // read and written in this file.
            string strRioConfChildNode = RIO_CONF;
            string strCompleteFilePath = "";

            //finding if the IED is root of a sub-tree in the object navigator or adding to another IED
            IPCMNavigatorStructureObject parentIedNso = GetParentIEDNso(nso);

            // This device type is only used while reading IEDType; a missing property just logs an
            // error and keeps the default.
            string strDeviceType = "RIO";
            try
            {
                // If GetPropertyValue returns null, ToString throws; the catch below logs it and
                // the default stays.
                object deviceTypeObject = null;
                if (parentIedNso.Dso.HasProperty("IEDType"))
                {
                    deviceTypeObject = parentIedNso.Dso.GetPropertyValue("IEDType");
                    strDeviceType = deviceTypeObject.ToString();
                }
                else
                    new PCMToolMessage("Could not find IEDType for " + parentIedNso.Caption, Category.Error);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Getting IEDType for " + parentIedNso.Caption + " failed. " + e.Message, Category.Error);
            }

            // Default revision when neither ConPackRevision nor order-code data supplies one.
            string strAppServerRevision = "3.0";
            try
            {
                object deviceTypeObject = null;
                if (parentIedNso.Dso.HasProperty("ConPackRevision"))
                {
                    deviceTypeObject = parentIedNso.Dso.GetPropertyValue("ConPackRevision");
                    strAppServerRevision = deviceTypeObject.ToString();
                }
                else
                    new PCMToolMessage("Could not find ConnPack version for " + parentIedNso.Caption, Category.Error);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Getting ConnPack version for " + parentIedNso.Caption + " failed. " + e.Message, Category.Error);
            }

            // Whenever GetOrderCodeVersionInfo succeeds for the IED, its ConPack version overrides
            // ConPackRevision. If it returns null, the dereference throws, the catch logs it, and
            // the revision from the previous step is kept.
            try
            {
                OrderCodeVersionInfo orderCodeInfo = GetOrderCodeVersionInfo(parentIedNso);
                strAppServerRevision = orderCodeInfo.ConPack_Version;
            }
            catch (Exception e)
            {
                new PCMToolMessage(string.Format("GetDeviceFilePath : {0}", e.Message), Category.Error);
            }

            // All three checks are needed: the table, the property in it, and a non-null value.
            // Short-circuit evaluation keeps GetPropertyValue from running against a table or
            // property that does not exist.
            if (parentIedNso.Dso.HasPropertyTable(strRioConfChildNode) && parentIedNso.Dso.HasProperty("DeviceFileLocation", strRioConfChildNode) && (parentIedNso.Dso.GetPropertyValue("DeviceFileLocation", strRioConfChildNode) != null))
            {
                strCompleteFilePath = parentIedNso.Dso.GetPropertyValue("DeviceFileLocation", strRioConfChildNode).ToString();
                string[] splitString = strCompleteFilePath.Split(Path.DirectorySeparatorChar);

                // Case-insensitive, so "3.0" and "3.0" in any casing match. The path needs at
                // least one separator for this index to be valid.
                if (String.Compare(splitString[splitString.Length - 2], strAppServerRevision, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    // On a revision mismatch only the file name is kept and placed directly in the
                    // description directory, without a revision subfolder.
                    strCompleteFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Path.GetFileName(strCompleteFilePath));
                }
            }
            else
            {
                // With no stored location, the IED's ConfigFileName names the file in the
                // description directory. If that property is absent, the AD_FILE_PATH constant is
                // used.
                object configFileName = null;
                if (parentIedNso.TryGetPropertyValue("ConfigFileName", ref configFileName))
                    strCompleteFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Convert.ToString(configFileName));
                else
                    strCompleteFilePath = Path.Combine(GetDescriptionFileDirectory(nso), AD_FILE_PATH);
            }

            if (!File.Exists(strCompleteFilePath))
            {
                //Setting up Application Server version
                string strDeviceTypeForBN = "";
                // With no IEDType this stays empty, and Path.Combine then drops that segment, so
                // the device-type folder is left out of the rebuilt path.
                if (parentIedNso.Dso.HasProperty("IEDType"))
                    strDeviceTypeForBN = parentIedNso.Dso.GetPropertyValue("IEDType").ToString();
                // The revision is reset and derived again, this time from the order code of the
                // selected object rather than the IED. A null result is tested here instead of
                // being caught.
                strAppServerRevision = "3.0";
                OrderCodeVersionInfo orderCodeInfo = GetOrderCodeVersionInfo(nso);
                if (orderCodeInfo != null)
                    strAppServerRevision = orderCodeInfo.ConPack_Version;

                strCompleteFilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), strDeviceTypeForBN), APPLICATION_DESIGNS_PATH), strAppServerRevision), Path.GetFileName(strCompleteFilePath));
            }
            // The fallback path is returned even if that file does not exist either.
            return strCompleteFilePath;
        }

        /// <summary>
        /// Follows the same stages as GetDeviceFilePath, with two differences. The stored path's
        /// revision folder sits four segments from the end. When order-code data exists for the
        /// selected object, the result is always moved into a ConPack-version subfolder of the
        /// description directory.
        /// </summary>
        public static string GetConfigurationFilePath(IPCMNavigatorStructureObject nso)
        {
            string strRioConfChildNode = RIO_CONF;
            string strCompleteFilePath = "";

            //finding if the IED is root of a sub-tree in the object navigator or adding to another IED
            IPCMNavigatorStructureObject parentIedNso = GetParentIEDNso(nso);

            // Default used only if IEDType cannot be read; the value is not used after that point.
            string strDeviceType = DEFAULT_IED_NAME1;
            try
            {
                object deviceTypeObject = null;
                if (parentIedNso.Dso.HasProperty("IEDType"))
                {
                    deviceTypeObject = parentIedNso.Dso.GetPropertyValue("IEDType");
                    strDeviceType = deviceTypeObject.ToString();
                }
                else
                    new PCMToolMessage("Could not find IEDType for " + parentIedNso.Caption, Category.Error);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Getting IEDType for " + parentIedNso.Caption + " failed. " + e.Message, Category.Error);
            }

            // Same revision defaulting and order-code override as in GetDeviceFilePath.
            string strAppServerRevision = "3.0";
            try
            {
                object deviceTypeObject = null;
                if (parentIedNso.Dso.HasProperty("ConPackRevision"))
                {
                    deviceTypeObject = parentIedNso.Dso.GetPropertyValue("ConPackRevision");
                    strAppServerRevision = deviceTypeObject.ToString();
                }
                else
                    new PCMToolMessage("Could not find ConnPack version for " + parentIedNso.Caption, Category.Error);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Getting ConnPack version for " + parentIedNso.Caption + " failed. " + e.Message, Category.Error);
            }

            try
            {
                OrderCodeVersionInfo orderCodeInfo = GetOrderCodeVersionInfo(parentIedNso);
                strAppServerRevision = orderCodeInfo.ConPack_Version;
            }
            catch (Exception e)
            {
                new PCMToolMessage(string.Format("GetConfigurationFilePath : {0}", e.Message), Category.Error);
            }

            // Same three-part guard as for DeviceFileLocation, here for ConfigurationFileLocation.
            if (parentIedNso.Dso.HasPropertyTable(strRioConfChildNode) && parentIedNso.Dso.HasProperty("ConfigurationFileLocation", strRioConfChildNode) && (parentIedNso.Dso.GetPropertyValue("ConfigurationFileLocation", strRioConfChildNode) != null))
             {
                strCompleteFilePath = parentIedNso.Dso.GetPropertyValue("ConfigurationFileLocation", strRioConfChildNode).ToString();
                string[] splitString = strCompleteFilePath.Split(Path.DirectorySeparatorChar);

                // This index needs at least three separators in the stored path. On a mismatch
                // only the file name is kept, placed in the description directory.
                if (String.Compare(splitString[splitString.Length - 4], strAppServerRevision, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    strCompleteFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Path.GetFileName(strCompleteFilePath));
                }
            }
            else
            {
                object configFileName = null;
                if (parentIedNso.TryGetPropertyValue("ConfigFileName", ref configFileName))
                    strCompleteFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Convert.ToString(configFileName));
                else
                    strCompleteFilePath = Path.Combine(GetDescriptionFileDirectory(nso), AD_FILE_PATH);
            }
            // Order-code data for the selected object decides the version subfolder. Example:
            // ConfigFileName "cfg.xml" and ConPack_Version "2.0" give <description
            // dir>\2.0\cfg.xml. Any other file name is kept as it is and moved into the same
            // folder.
            OrderCodeVersionInfo order = GetOrderCodeVersionInfo(nso);
            if (order != null)
            {
                object configFileName = null;
                if (parentIedNso.TryGetPropertyValue("ConfigFileName", ref configFileName) && Path.GetFileName(strCompleteFilePath).Equals(Convert.ToString(configFileName)))
                    strCompleteFilePath = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), order.ConPack_Version), Convert.ToString(configFileName));
                else
                    strCompleteFilePath = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), order.ConPack_Version), Path.GetFileName(strCompleteFilePath));
            }

            // Same data-location fallback as for device files. Here the device-type folder
            // defaults to "RE_615" instead of being empty, and the order info fetched above is
            // reused.
            if (!File.Exists(strCompleteFilePath))
            {
                string strDeviceTypeForBN = "RE_615";
                if (parentIedNso.Dso.HasProperty("IEDType"))
                    strDeviceTypeForBN = parentIedNso.Dso.GetPropertyValue("IEDType").ToString();
                strAppServerRevision = "3.0";
                if (order != null)
                    strAppServerRevision = order.ConPack_Version;

                strCompleteFilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), strDeviceTypeForBN), APPLICATION_DESIGNS_PATH), strAppServerRevision), Path.GetFileName(strCompleteFilePath));
            }
            return strCompleteFilePath;
        }

        /// <summary>
        /// Resolves the SCL file path with the same revision lookup and fallbacks as the other
        /// getters. A stored SCLFileLocation is taken as it is, with no revision-folder check.
        /// </summary>
        public static string GetSCLFilePath(IPCMNavigatorStructureObject nso)
        {
            string strRioConfChildNode = RIO_CONF;
            string strCompleteFilePath = "";

            //finding if the IED is root of a sub-tree in the object navigator or adding to another IED
            IPCMNavigatorStructureObject parentIedNso = GetParentIEDNso(nso);

            // Default used only if IEDType cannot be read; it also feeds the RED615 check below.
            string strDeviceType = DEFAULT_IED_NAME1;
            try
            {
                object deviceTypeObject = null;
                if (parentIedNso.Dso.HasProperty("IEDType"))
                {
                    deviceTypeObject = parentIedNso.Dso.GetPropertyValue("IEDType");
                    strDeviceType = deviceTypeObject.ToString();
                }
                else
                    new PCMToolMessage("Could not find IEDType for " + parentIedNso.Caption, Category.Error);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Getting IEDType for " + parentIedNso.Caption + " failed. " + e.Message, Category.Error);
            }

            string strAppServerRevision = "3.0";
            try
            {
                object deviceTypeObject = null;
                if (parentIedNso.Dso.HasProperty("ConPackRevision"))
                {
                    deviceTypeObject = parentIedNso.Dso.GetPropertyValue("ConPackRevision");
                    strAppServerRevision = deviceTypeObject.ToString();
                }
                else
                    new PCMToolMessage("Could not find ConnPack version for " + parentIedNso.Caption, Category.Error);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Getting ConnPack version for " + parentIedNso.Caption + " failed. " + e.Message, Category.Error);
            }

            /** Checks for RE_615 having versions other than 1.0 or 2.0 */
            if (strDeviceType == "RED615")
            {
                // For RED615, revision 1.1 maps to 1.0 and 2.5 maps to 2.0. A successful
                // order-code lookup in the next step still replaces the mapped value.
                if (String.Compare(strAppServerRevision, "1.1", StringComparison.InvariantCultureIgnoreCase) == 0)
                    strAppServerRevision = "1.0";
                if (String.Compare(strAppServerRevision, "2.5", StringComparison.InvariantCultureIgnoreCase) == 0)
                    strAppServerRevision = "2.0";
            }

            // When the IED has order-code data, its ConPack version overrides whatever revision
            // was set above.
            try
            {
                OrderCodeVersionInfo orderCodeInfo = GetOrderCodeVersionInfo(parentIedNso);
                strAppServerRevision = orderCodeInfo.ConPack_Version;
            }
            catch (Exception e)
            {
                new PCMToolMessage(string.Format("GetSCLFilePath : {0}", e.Message), Category.Error);
            }

            try
            {
                OrderCodeVersionInfo orderCodeInfo = GetOrderCodeVersionInfo(parentIedNso);
                strAppServerRevision = orderCodeInfo.ConPack_Version;
            }
            catch (Exception e)
            {
                new PCMToolMessage(string.Format("GetSCLFilePath : {0}", e.Message), Category.Error);
            }

            // Unlike device and configuration paths, the stored SCL location is returned unchanged
            // if the file exists, whatever its folder.
            if (parentIedNso.Dso.HasPropertyTable(strRioConfChildNode) && parentIedNso.Dso.HasProperty("SCLFileLocation", strRioConfChildNode) && (parentIedNso.Dso.GetPropertyValue("SCLFileLocation", strRioConfChildNode) != null))
            {
                strCompleteFilePath = parentIedNso.Dso.GetPropertyValue("SCLFileLocation", strRioConfChildNode).ToString();
            }
            else
            {
                // With no stored location, the name comes from ConfigFileName or AD_FILE_PATH in
                // the description directory, as in the other getters.
                object configFileName = null;
                if (parentIedNso.TryGetPropertyValue("ConfigFileName", ref configFileName))
                    strCompleteFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Convert.ToString(configFileName));
                else
                    strCompleteFilePath = Path.Combine(GetDescriptionFileDirectory(nso), AD_FILE_PATH);
            }

            // Same data-location fallback, with "RE_615" as the device-type folder when IEDType is
            // absent.
            if (!File.Exists(strCompleteFilePath))
            {
                //Setting up Application Server version
                string strDeviceTypeForBN = "RE_615";
                if (parentIedNso.Dso.HasProperty("IEDType"))
                    strDeviceTypeForBN = parentIedNso.Dso.GetPropertyValue("IEDType").ToString();
                strAppServerRevision = "3.0";
                OrderCodeVersionInfo orderCodeInfo = GetOrderCodeVersionInfo(nso);
                if (orderCodeInfo != null)
                    strAppServerRevision = orderCodeInfo.ConPack_Version;

                strCompleteFilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), strDeviceTypeForBN), APPLICATION_DESIGNS_PATH), strAppServerRevision), Path.GetFileName(strCompleteFilePath));
            }
            // As with the other getters, the returned path may still point to a missing file.
            return strCompleteFilePath;
        }

        /// <summary>
        /// Stores newFileLocation as ADFileLocation on the owning IED, but only when the file
        /// exists; it returns true only in that case. The table and property spec are created on
        /// demand, so the first call works on an IED that never had them.
        /// </summary>
        public static bool SetADFilePath(IPCMNavigatorStructureObject nso, string newFileLocation)
        {
            string strRioConfChildNode = RIO_CONF;
            IPCMNavigatorStructureObject parentIedNso = GetParentIEDNso(nso);

            try
            {
                if (File.Exists(newFileLocation) == true)
                {
                    // The table must exist before CreatePropertySpec or SetPropertyValue can
                    // address it by name.
                    if (!parentIedNso.Dso.HasPropertyTable(strRioConfChildNode))
                        parentIedNso.Dso.CreatePropertyTable(strRioConfChildNode);
                    if (!parentIedNso.Dso.HasProperty("ADFileLocation", strRioConfChildNode))
                        parentIedNso.Dso.CreatePropertySpec(new PropertySpec("ADFileLocation", typeof(string)), strRioConfChildNode);
                    parentIedNso.Dso.SetPropertyValue("ADFileLocation", strRioConfChildNode, newFileLocation);
                }
                else
                {
                    // On a missing file the property is cleared on the selected object, not on the
                    // IED. When nso is a descendant, the IED's earlier stored value is left in
                    // place.
                    if (!nso.Dso.HasPropertyTable(strRioConfChildNode))
                        nso.Dso.CreatePropertyTable(strRioConfChildNode);
                    if (!nso.Dso.HasProperty("ADFileLocation", strRioConfChildNode))
                        nso.Dso.CreatePropertySpec(new PropertySpec("ADFileLocation", typeof(string)), strRioConfChildNode);
                    nso.Dso.SetPropertyValue("ADFileLocation", strRioConfChildNode, null);
                    new PCMToolMessage("Setting new AD file path failed. Given path did not exist.", Category.Error);
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from a null IED, is logged and reported as false
                // rather than thrown.
                new PCMToolMessage("Setting new AD file path failed. " + e.Message, Category.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same existence-checked store as SetADFilePath, for DeviceFileLocation. GetDeviceFilePath
        /// reads this value back and checks its revision folder.
        /// </summary>
        public static bool SetDeviceFilePath(IPCMNavigatorStructureObject nso, string newFileLocation)
        {
            string strRioConfChildNode = RIO_CONF;
            IPCMNavigatorStructureObject parentIedNso = GetParentIEDNso(nso);

            try
            {
                if (File.Exists(newFileLocation) == true)
                {
                    if (!parentIedNso.Dso.HasPropertyTable(strRioConfChildNode))
                        parentIedNso.Dso.CreatePropertyTable(strRioConfChildNode);
                    if (!parentIedNso.Dso.HasProperty("DeviceFileLocation", strRioConfChildNode))
                        parentIedNso.Dso.CreatePropertySpec(new PropertySpec("DeviceFileLocation", typeof(string)), strRioConfChildNode);
                    parentIedNso.Dso.SetPropertyValue("DeviceFileLocation", strRioConfChildNode, newFileLocation);
                }
                else
                {
                    // A missing file clears DeviceFileLocation on the selected object and returns
                    // false.
                    if (!nso.Dso.HasPropertyTable(strRioConfChildNode))
                        nso.Dso.CreatePropertyTable(strRioConfChildNode);
                    if (!nso.Dso.HasProperty("DeviceFileLocation", strRioConfChildNode))
                        nso.Dso.CreatePropertySpec(new PropertySpec("DeviceFileLocation", typeof(string)), strRioConfChildNode);
                    nso.Dso.SetPropertyValue("DeviceFileLocation", strRioConfChildNode, null);
                    new PCMToolMessage("Setting new device AD file path failed. Given path did not exist.", Category.Error);
                    return false;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage("Setting new device AD file path failed. " + e.Message, Category.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same store pattern as SetADFilePath, for ConfigurationFileLocation, which
        /// GetConfigurationFilePath reads back.
        /// </summary>
        public static bool SetConfigurationFilePath(IPCMNavigatorStructureObject nso, string newFileLocation)
        {
            string strRioConfChildNode = RIO_CONF;
            IPCMNavigatorStructureObject parentIedNso = GetParentIEDNso(nso);

            try
            {
                if (File.Exists(newFileLocation) == true)
                {
                    if (!parentIedNso.Dso.HasPropertyTable(strRioConfChildNode))
                        parentIedNso.Dso.CreatePropertyTable(strRioConfChildNode);
                    if (!parentIedNso.Dso.HasProperty("ConfigurationFileLocation", strRioConfChildNode))
                        parentIedNso.Dso.CreatePropertySpec(new PropertySpec("ConfigurationFileLocation", typeof(string)), strRioConfChildNode);
                    parentIedNso.Dso.SetPropertyValue("ConfigurationFileLocation", strRioConfChildNode, newFileLocation);
                }
                else
                {
                    // A missing file clears the property on the selected object only.
                    if (!nso.Dso.HasPropertyTable(strRioConfChildNode))
                        nso.Dso.CreatePropertyTable(strRioConfChildNode);
                    if (!nso.Dso.HasProperty("ConfigurationFileLocation", strRioConfChildNode))
                        nso.Dso.CreatePropertySpec(new PropertySpec("ConfigurationFileLocation", typeof(string)), strRioConfChildNode);
                    nso.Dso.SetPropertyValue("ConfigurationFileLocation", strRioConfChildNode, null);
                    new PCMToolMessage("Setting new device ConfigurationFileLocation file path failed. Given path did not exist.", Category.Error);

                    return false;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage("Setting new device ConfigurationFileLocation file path failed. " + e.Message, Category.Error);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Same store pattern, for SCLFileLocation. GetSCLFilePath later returns this value without
        /// a revision check.
        /// </summary>
        public static bool SetSCLFilePath(IPCMNavigatorStructureObject nso, string newFileLocation)
        {
            string strRioConfChildNode = RIO_CONF;
            IPCMNavigatorStructureObject parentIedNso = GetParentIEDNso(nso);

            try
            {
                if (File.Exists(newFileLocation) == true)
                {
                    if (!parentIedNso.Dso.HasPropertyTable(strRioConfChildNode))
                        parentIedNso.Dso.CreatePropertyTable(strRioConfChildNode);
                    if (!parentIedNso.Dso.HasProperty("SCLFileLocation", strRioConfChildNode))
                        parentIedNso.Dso.CreatePropertySpec(new PropertySpec("SCLFileLocation", typeof(string)), strRioConfChildNode);
                    parentIedNso.Dso.SetPropertyValue("SCLFileLocation", strRioConfChildNode, newFileLocation);
                }
                else
                {
                    // A missing file clears the property on the selected object only.
                    if (!nso.Dso.HasPropertyTable(strRioConfChildNode))
                        nso.Dso.CreatePropertyTable(strRioConfChildNode);
                    if (!nso.Dso.HasProperty("SCLFileLocation", strRioConfChildNode))
                        nso.Dso.CreatePropertySpec(new PropertySpec("SCLFileLocation", typeof(string)), strRioConfChildNode);
                    nso.Dso.SetPropertyValue("SCLFileLocation", strRioConfChildNode, null);
                    new PCMToolMessage("Setting new device SCLFileLocation file path failed. Given path did not exist.", Category.Error);

                    return false;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage("Setting new device SCLFileLocation file path failed. " + e.Message, Category.Error);

                return false;
            }
            return true;
        }

        public static string GetADModulesFilePath(IPCMNavigatorStructureObject nso)
        {
            string strRioConfChildNode = RIO_CONF;
            string strCompleteFilePath = "";

            IPCMNavigatorStructureObject parentIedNso = GetParentIEDNso(nso);

            // Only read while fetching IEDType; missing values just log an error.
            string strDeviceType = "RIO";
            try
            {
                object deviceTypeObject = null;
                if (parentIedNso.Dso.HasProperty("IEDType"))
                {
                    deviceTypeObject = parentIedNso.Dso.GetPropertyValue("IEDType");
                    strDeviceType = deviceTypeObject.ToString();
                }
                else
                    new PCMToolMessage("Could not find IEDType for " + parentIedNso.Caption, Category.Error);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Getting IEDType for " + parentIedNso.Caption + " failed. " + e.Message, Category.Error);
            }

            try
            {
                // Order info comes from the selected object, not the IED, unlike the first lookups
                // in the other getters.
                OrderCodeVersionInfo orderCodeInfo = GetOrderCodeVersionInfo(nso);
                if (parentIedNso.Dso.HasPropertyTable(strRioConfChildNode) && parentIedNso.Dso.HasProperty("ADModulesFileLocation", strRioConfChildNode) && (parentIedNso.Dso.GetPropertyValue("ADModulesFileLocation", strRioConfChildNode) != null))
            {
                    strCompleteFilePath = parentIedNso.Dso.GetPropertyValue("ADModulesFileLocation", strRioConfChildNode).ToString();
                    // The versioned retry runs only when the stored file is missing and order-code
                    // data exists; otherwise the stored path is returned as it is.
                    if (!File.Exists(strCompleteFilePath) && orderCodeInfo != null)
                    {
                        strCompleteFilePath = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeInfo.ConPack_Version), Path.GetFileName(strCompleteFilePath));
                        if (File.Exists(strCompleteFilePath))
                        {
                            // The result of the save is not checked; the found path is returned
                            // either way.
                            var bResult = SetADModulesFilePath(nso, strCompleteFilePath);
                        }
                        else
                        {
                            // If the versioned file is also missing, the original stored path is
                            // restored, so the caller gets the recorded value plus a logged error.
                            strCompleteFilePath = parentIedNso.Dso.GetPropertyValue("ADModulesFileLocation", strRioConfChildNode).ToString();
                            new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("GetADModulesFilePath: " + strCompleteFilePath + " not found", DRAVEVIO.PCM.Utility.Logging.Category.Error);
                        }
                    }
                }
                else
                {
                    // With no stored location, the default name is RIO01_products.xml in the
                    // version folder. If orderCodeInfo is null, this dereference throws, the catch
                    // logs it, and an empty string is returned.
                    strCompleteFilePath = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeInfo.ConPack_Version), "RIO01_products.xml");
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("No ADModulesFileLocation property", DRAVEVIO.PCM.Utility.Logging.Category.Error);
                }
            }
            catch (Exception e)
            {
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("GetADModulesFilePath: " + e.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
            return strCompleteFilePath;
        }

        /// <summary>
        /// Same existence-checked store as SetADFilePath, for ADModulesFileLocation.
        /// GetADModulesFilePath calls it to save a path it found in a version folder.
        /// </summary>
        public static bool SetADModulesFilePath(IPCMNavigatorStructureObject nso, string newFileLocation)
        {
            string strRioConfChildNode = RIO_CONF;
            IPCMNavigatorStructureObject parentIedNso = GetParentIEDNso(nso);

            try
            {
                if (File.Exists(newFileLocation) == true)
                {
                    if (!parentIedNso.Dso.HasPropertyTable(strRioConfChildNode))
                        parentIedNso.Dso.CreatePropertyTable(strRioConfChildNode);
                    if (!parentIedNso.Dso.HasProperty("ADModulesFileLocation", strRioConfChildNode))
                        parentIedNso.Dso.CreatePropertySpec(new PropertySpec("ADModulesFileLocation", typeof(string)), strRioConfChildNode);
                    parentIedNso.Dso.SetPropertyValue("ADModulesFileLocation", strRioConfChildNode, newFileLocation);
                }
                else
                {
                    // A missing file clears ADModulesFileLocation on the selected object and
                    // returns false.
                    if (!nso.Dso.HasPropertyTable(strRioConfChildNode))
                        nso.Dso.CreatePropertyTable(strRioConfChildNode);
                    if (!nso.Dso.HasProperty("ADModulesFileLocation", strRioConfChildNode))
                        nso.Dso.CreatePropertySpec(new PropertySpec("ADModulesFileLocation", typeof(string)), strRioConfChildNode);
                    nso.Dso.SetPropertyValue("ADModulesFileLocation", strRioConfChildNode, null);
                    new PCMToolMessage("Setting new AD modules file path failed. Given path did not exist.", Category.Error);
                    return false;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage("Setting new AD modules file path failed. " + e.Message, Category.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds the application-designs folder relative to the assembly that supplies the object
        /// type descriptor for the owning IED's object type. Example: an assembly at
        /// C:\P\Bin\Types\rio.dll gives the parent folder C:\P\Bin\Types, two levels up C:\P, and a
        /// result of C:\P\&lt;APPLICATION_DESIGNS_PATH&gt;.
        /// </summary>
        public static string GetDescriptionFileDirectory(IPCMNavigatorStructureObject nso)
        {
            string strExeDir = "";
            string strExeDirPath = "";

            try
            {
                strExeDir = nso.Kernel.GetObjectTypeDescriptorInstance(GetParentIEDNso(nso).PCMObjectType.Name).GetType().Assembly.Location.ToString();
                // GetParent of the file path is its folder, so .Parent.Parent is two levels above
                // that folder. It throws if the tree is too shallow.
                strExeDir = Directory.GetParent(strExeDir).Parent.Parent.FullName;
                strExeDirPath = Path.Combine(strExeDir, APPLICATION_DESIGNS_PATH);
            }
            catch (Exception e)
            {
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(string.Format("GetDescriptionFileDirectory : {0}", e.Message), DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
            // On any failure this is an empty string, and Path.Combine with it in the callers
            // gives a bare file name.
            return strExeDirPath;
        }

        /// <summary>
        /// Walks up from the selected object, including the object itself, to the first IED. It
        /// returns null if it reaches the top of the tree or a CanvasDataObject first, or if any
        /// call throws. Every getter and setter in this file uses this result as the IED.
        /// </summary>
        private static IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            IPCMNavigatorStructureObject rootNso = selectedNso;

            try
            {
                while (rootNso.Dso.DataStructureObjectType != DataStructureObjectType.IED)
                {
                    rootNso = rootNso.GetParent();
                    // A canvas marks the end of the search, so an IED above a canvas is never
                    // returned.
                    if (rootNso == null || rootNso.Dso.DataStructureObjectType == DataStructureObjectType.CanvasDataObject)
                    {
                        rootNso = null;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(string.Format("GetParentIEDNso : {0}", e.Message), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                rootNso = null;
            }
            return rootNso;
        }

        /// <summary>
        /// Does the same upward walk for any requested type, starting with the object itself. A
        /// canvas stops the search: it is returned when the canvas itself was requested, and null
        /// is returned otherwise.
        /// </summary>
        public static IPCMNavigatorStructureObject GetParentNso(IPCMNavigatorStructureObject selectedNso, DataStructureObjectType dsot)
        {
            IPCMNavigatorStructureObject rootNso = selectedNso;

            try
            {
                while (rootNso.Dso.DataStructureObjectType != dsot)
                {
                    rootNso = rootNso.GetParent();
                    if (rootNso == null)
                    {
                        rootNso = null;
                        break;
                    }
                    else if (rootNso.Dso.DataStructureObjectType == DataStructureObjectType.CanvasDataObject && dsot.Equals(DataStructureObjectType.CanvasDataObject))
                    {
                        break;
                    }
                    else if (rootNso.Dso.DataStructureObjectType == DataStructureObjectType.CanvasDataObject && !dsot.Equals(DataStructureObjectType.CanvasDataObject))
                    {
                        rootNso = null;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(string.Format("GetParentNso : {0}", e.Message), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                rootNso = null;
            }
            return rootNso;
        }

        /// <summary>
        /// Collects the descendants of rootNso that have the requested type, depth first. The start
        /// node itself is not tested. A matching node is added and its own subtree is not searched,
        /// so matches nested below a match are not returned.
        /// </summary>
        public static List<IPCMNavigatorStructureObject> GetChildNsos(IPCMNavigatorStructureObject rootNso, DataStructureObjectType dsot)
        {
            List<IPCMNavigatorStructureObject> childList = new List<IPCMNavigatorStructureObject>();

            try
            {
                foreach (IPCMNavigatorStructureObject childNso in rootNso.GetAllNodesOnObject())
                {
                    if (childNso.Dso.DataStructureObjectType == dsot)
                    {
                        childList.Add(childNso);
                    }
                    else
                    {
                        GetRecursiveChildren(childNso, dsot, ref childList);
                    }
                }
            }
            catch (Exception e)
            {
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(string.Format("GetChildNsos : {0}", e.Message), DRAVEVIO.PCM.Utility.Logging.Category.Error);
                // An exception at this level returns null rather than a partial list. Exceptions
                // in deeper levels are handled inside GetRecursiveChildren.
                childList = null;
            }
            return childList;
        }

        /// <summary>
        /// Recursive step of GetChildNsos with the same stop-at-match rule. An exception is logged
        /// and swallowed at the level where it happens: that node's remaining children are skipped,
        /// and the caller's loop moves on to the next sibling, so the list can be partial.
        /// </summary>
        private static void GetRecursiveChildren(IPCMNavigatorStructureObject rootNso, DataStructureObjectType dsot, ref List<IPCMNavigatorStructureObject> childList)
        {
            try
            {
                foreach (IPCMNavigatorStructureObject childNso in rootNso.GetAllNodesOnObject())
                {
                    if (childNso.Dso.DataStructureObjectType == dsot)
                    {
                        childList.Add(childNso);
                    }
                    else
                    {
                        GetRecursiveChildren(childNso, dsot, ref childList);
                    }
                }
            }
            catch (Exception e)
            {
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(string.Format("GetRecursiveChildren : {0}", e.Message), DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
        }

        /* This will update the Subnetwork ConnectedAP section: keeps the IED's own entry
         * and adds the SNTP server entries from the complete file
         */

        private void UpdateSubNetworkSection(ref IPCMNavigatorStructureObject nso, string targetFilePath,
            ref string strCompleteFilePath)
        {
            // Rewrites the target SCL file so that the 8-MMS SubNetwork keeps only this IED's
            // ConnectedAP, then adds the SNTP server ConnectedAPs taken from the complete file.
            // Neither ref parameter is reassigned. Any failure is logged and rethrown, and in that
            // case the target file is not saved.
            XmlDocument targetDoc = new XmlDocument();
            XmlDocument completeDoc = new XmlDocument();
            // A null resolver keeps XmlDocument from fetching external DTDs or entities while
            // loading either file.
            targetDoc.XmlResolver = null;
            completeDoc.XmlResolver = null;
            string xPath = string.Empty;
            XmlNodeList nLstConAP = null;
            XmlNode conAP = null;
            string iedName = string.Empty;
            var lstNodesToRemove = new List<XmlNode>();
            try
            {
                // iedName comes from SCLTechnicalKey. If that property is absent it stays empty,
                // no entry is kept, and with conAP left null no SNTP nodes are added.
                if (nso != null && nso.Dso.HasProperty("SCLTechnicalKey"))
                {
                    iedName = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                }
                targetDoc.Load(targetFilePath);
                targetDoc.PreserveWhitespace = false;

                //Gets the existing ConnectedAPs and removes
                xPath = "/SCL/Communication/SubNetwork[@type='8-MMS']/ConnectedAP";
                nLstConAP = XMLHandler.GetXPathNodes(targetDoc, xPath);
                // Removal is deferred to a second loop, so the node list is not changed while it
                // is being enumerated. conAP takes the parent SubNetwork of the last entry that
                // matches the IED name. An entry without an iedName attribute throws, which the
                // catch below logs and rethrows.
                foreach (XmlNode tempNode in nLstConAP)
                {
                    if (!tempNode.Attributes["iedName"].Value.Equals(iedName, StringComparison.InvariantCultureIgnoreCase)) //keeping the IED tag
                        lstNodesToRemove.Add(tempNode);
                    else
                        conAP = tempNode.ParentNode;
                }
                foreach (XmlNode tempNode in lstNodesToRemove)
                {
                    if (tempNode.ParentNode != null)
                        tempNode.ParentNode.RemoveChild(tempNode);
                }

                //Loads the complete file and adds the appropriate ConnectedAP nodes to the doc
                if (File.Exists(strCompleteFilePath))
                {
                    completeDoc.Load(strCompleteFilePath);
                    xPath = "/SCL/Communication/SubNetwork[@type='8-MMS']/ConnectedAP";
                    nLstConAP = XMLHandler.GetXPathNodes(completeDoc, xPath);
                    foreach (XmlNode tempNode in nLstConAP)
                    {
                        if (
                            tempNode.Attributes["iedName"].Value.StartsWith("SNTPServer",
                                StringComparison.InvariantCultureIgnoreCase)) //keeping the SNTP tag(s)
                        {
                            if (conAP != null)
                                conAP.AppendChild(conAP.OwnerDocument.ImportNode(tempNode, true));
                        }
                    }
                }
                else
                {
                    // A missing complete file is logged, then turned into an exception, so the
                    // target is left unsaved and the catch below adds its own message.
                    new PCMToolMessage(localizationResourceManager.GetString("unableToLoadCompleteFile"),
                        Category.Error);
                    throw new Exception();
                }


                // The target file is overwritten in place only after the removals and imports have
                // succeeded.
                targetDoc.Save(targetFilePath);
            }
            catch (Exception e)
            {
                new PCMToolMessage(localizationResourceManager.GetString("unableToUpdateSubNetworkSection") + e.Message,
                    Category.Error);
                // The rethrow keeps the original stack trace, so callers must handle the failure.
                throw;
            }
            finally
            {
                targetDoc = null;
                completeDoc = null;
            }
        }
    }
    #endregion
}
