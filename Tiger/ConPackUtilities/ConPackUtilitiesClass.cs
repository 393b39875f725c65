/*
 * Resolves where an IED's application design and AD modules files lie, reads its order code and
 * version letters, reports state flags, exports its SCL and parses its LN FD mappings. Nearly
 * every method first climbs the navigator tree to the owning IED with GetParentIEDNso and then
 * reads properties from that IED's Dso. The version lookups share the static OrderCodeVersions
 * table, which is filled from the IED type's property descriptor whenever it is null or empty and
 * is then reused by every later call, whichever IED asks. OrderCodeVersion keeps the last version
 * letters read, as a fallback. Most failures are caught and logged as PCMToolMessage, and the
 * method then returns an empty string, null or false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Shared helpers of the Tiger connectivity package: file locations of the IED's application
    /// design, order code and its version, GZip and state flags. Ported from the RIO counterpart
    /// ConPackUtilitiesRIO; other parts add the members they call in further partial files.
    /// </summary>
    public partial class ConPackUtilities
    {
        /// <summary>
        /// The property table on the IED that holds ADFileLocation, ADModulesFileLocation and
        /// CRWONGOING.
        /// </summary>
        public const string TIGER_CONF = "TIGER_CONF";

        /// <summary>Tiger order codes have 18 characters; the last two are the version.</summary>
        public const int ORDER_CODE_LENGTH = 18;

        /// <summary>
        /// Zero-based start of the two version characters: 16 + 2 = ORDER_CODE_LENGTH, so
        /// Substring(16, 2) takes exactly the last two characters of an 18-character order code.
        /// </summary>
        public const int VER_INFO_LOC = 16;

        /// <summary>
        /// A [Flags] enum whose values combine bitwise: Any is 0 (no bit set), and EVT |
        /// UserInterface gives 3.
        /// </summary>
        [Flags]
        public enum ConnPackDispatcher
        {
            Any = 0,
            EVT = 1,
            UserInterface = 2
        }

        /// <summary>The order code version letters last read (see GetOrderCodeVersion).</summary>
        public static string OrderCodeVersion = string.Empty;

        /// <summary>
        /// Static and shared by all callers; the GetOrderCodeVersionInfo overloads build it through
        /// GetOrderCodeVersionsInfoTable only when it is null or empty.
        /// </summary>
        internal static List<OrderCodeVersionInfo> OrderCodeVersions;

        #region Paths

        /// <summary>
        /// Same as the full overload with CreateSubTypeFile set to true.
        /// </summary>
        public static string GetADFilePath(IPCMNavigatorStructureObject nso)
        {
            // isCacheFile keeps its default of false here, so only a CRW in progress can switch on
            // the cache file clean-up.
            return GetADFilePath(nso, true);
        }

        /// <summary>
        /// Resolves the application design file of the IED that owns nso: the stored ADFileLocation
        /// (TIGER_CONF) when its folder is the ConPack revision, else the file in the description
        /// directory, below the ConPack version folder when the order code version is known. When
        /// CreateSubTypeFile is set and that file is missing, the path points into the imported CID
        /// area under PCMDataLocation.
        /// </summary>
        public static string GetADFilePath(IPCMNavigatorStructureObject nso, bool CreateSubTypeFile, bool isCacheFile = false)
        {
            const string GROUP = TIGER_CONF;
            string adFilePath = "";
            // The steps after the two try blocks read ied.Dso without any guard, so nso must lie
            // below an IED node.
            IPCMNavigatorStructureObject ied = GetParentIEDNso(nso);

            // Used when the ConPackRevision property is missing or cannot be read, and also when
            // the order code table lookup below fails.
            string ConPackRevision = "1.0";
            try
            {
                object value = null;
                if (ied.Dso.HasProperty("ConPackRevision"))
                {
                    value = ied.Dso.GetPropertyValue("ConPackRevision");
                    ConPackRevision = value.ToString();
                }
                else
                    new PCMToolMessage("Could not find ConnPack version for " + ied.Caption, Category.WARNING);
            }
            catch (Exception ex2)
            {
                new PCMToolMessage("Getting ConnPack version for " + ied.Caption + " failed. " + ex2.Message, Category.WARNING);
            }

            // The version table's ConPack_Version overrides the stored property. When no row is
            // found, reading ConPack_Version on null throws, and the exception is logged as a
            // warning while the earlier value is kept.
            try
            {
                OrderCodeVersionInfo orderCodeVersionInfo = GetOrderCodeVersionInfo(ied);
                ConPackRevision = orderCodeVersionInfo.ConPack_Version;
            }
            catch (Exception ex1)
            {
                new PCMToolMessage(string.Format("GetADFilePath : {0}", ex1.Message), Category.WARNING);
            }

            // A stored location takes precedence over ConfigFileName and the default design file
            // name.
            if (ied.Dso.HasPropertyTable(GROUP) && ied.Dso.HasProperty("ADFileLocation", GROUP) && ied.Dso.GetPropertyValue("ADFileLocation", GROUP) != null)
            {
                adFilePath = ied.Dso.GetPropertyValue("ADFileLocation", GROUP).ToString();

                char[] charSeparators = new char[] { Path.DirectorySeparatorChar };

                string[] result;

                result = adFilePath.Split(charSeparators);

                // The second-to-last segment is the file's parent folder. For a stored path ending
                // in "2.1\AD.xml", "2.1" is compared case-insensitively with ConPackRevision. On a
                // mismatch only the file name is kept and moved into the description directory.
                if (string.Compare(result[result.Length - 2], ConPackRevision, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    adFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Path.GetFileName(adFilePath));
                }
            }
            else
            {
                // With no stored location, the IED's ConfigFileName is used if it has one,
                // otherwise the default design file name.
                object ConfigFileName = null;
                if (ied.TryGetPropertyValue("ConfigFileName", out ConfigFileName))
                    adFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Convert.ToString(ConfigFileName));
                else
                    adFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Constants.DefaultApplicationDesignFile);
            }

            // Whenever a version row is found, the folder found above is replaced: the file name
            // is placed under the description directory's ConPack_Version subfolder.
            OrderCodeVersionInfo orderCodeVersionInfo2 = GetOrderCodeVersionInfo(nso);
            if (orderCodeVersionInfo2 != null)
            {
                object ConfigFileName = null;
                if (ied.TryGetPropertyValue("ConfigFileName", out ConfigFileName) && Path.GetFileName(adFilePath).Equals(Convert.ToString(ConfigFileName)))
                    adFilePath = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo2.ConPack_Version), Convert.ToString(ConfigFileName));
                else
                    adFilePath = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo2.ConPack_Version), Path.GetFileName(adFilePath));

                if (CreateSubTypeFile && !File.Exists((adFilePath)))
                {
                    string ied_Name = ied.PCMObjectType.Name;
                    if (ied.Dso.HasProperty("IEDType"))
                        ied_Name = ied.Dso.GetPropertyValue("IEDType").ToString();
                    adFilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), ied_Name), Constants.ApplicationDesigns), orderCodeVersionInfo2.ConPack_Version), Path.GetFileName(adFilePath));
                }
            }
            // The cache clean-up below expects file names of the form "<IED guid>_<number>...".
            // nsoGuid is the text before the first underscore, or the whole name if there is no
            // underscore.
            string orderCode = GetOrderCode(nso);
            string adfileName = Path.GetFileName(adFilePath);
            string nsoGuid = adfileName.Split(new char[] { '_' })[0].Trim();
            int preOrderCodeHash = 0;
            // The parent folder is created so that Directory.GetFiles cannot fail. As a side
            // effect, the folder exists afterwards even when the file does not.
            string cacheFileDirectory = System.IO.Directory.GetParent(adFilePath).FullName;
            if (!System.IO.Directory.Exists(cacheFileDirectory))
            {
                System.IO.Directory.CreateDirectory(cacheFileDirectory);
            }
            // Collects every file in that folder whose name contains the guid part, which includes
            // adFilePath itself if it exists.
            List<string> dirFiles = Directory.GetFiles(cacheFileDirectory).ToList();
            List<string> FilesWithOrderCode =
            dirFiles.Where(e => Path.GetFileName(e).Contains(nsoGuid)).ToList();

            // A CRW in progress forces the cache check even when the caller passed isCacheFile as
            // false.
            if (IsCRWOngoing(nso))
            {
                isCacheFile = true;
            }

            // Files are deleted only for paths in the imported CID area, and only in cache mode.
            if (adFilePath.Contains("FIConPackImportedCID") & isCacheFile == true)
            {
                string[] adFileNameParts = adfileName.Split(new char[] { '_' });
                // The second underscore-separated part must parse as an integer on its own.
                // "g_123_AD.xml" passes, while "g_123.xml" fails because "123.xml" is not a
                // number. Any failure, or a guid part that differs from the IED's GuidValue,
                // deletes every matching file.
                if (adFileNameParts.Length < 2 || !Int32.TryParse(adFileNameParts[1].Trim(), out preOrderCodeHash)
                        || !nsoGuid.Equals(ied.GuidValue.ToString()))
                {
                    foreach (var file in FilesWithOrderCode)
                    {
                        File.Delete(file);
                    }
                }
                else if (!FilesWithOrderCode.Any(e => Path.GetFileName(e).Contains(orderCode.GetHashCode().ToString())))
                {
                    foreach (var file in FilesWithOrderCode)
                    {
                        File.Delete(file);
                    }
                }
            }

            return adFilePath;
        }

        /// <summary>
        /// The AD modules file of the IED: the stored ADModulesFileLocation (TIGER_CONF), looked up
        /// again below the ConPack version folder when it has gone missing; without it, the type's AD_modules.xml.
        /// </summary>
        public static string GetADModulesFilePath(IPCMNavigatorStructureObject nso)
        {
            string strTigerConfChildNode = TIGER_CONF;
            string strCompleteFilePath = "";

            // The stored property lives on the parent IED, while the version lookup starts from
            // nso and climbs to the same IED.
            IPCMNavigatorStructureObject parentIedNso = GetParentIEDNso(nso);

            try
            {
                OrderCodeVersionInfo orderCodeInfo = GetOrderCodeVersionInfo(nso);
                // The property table, the property and a non-null value must all be present before
                // the stored path is used.
                if (parentIedNso.Dso.HasPropertyTable(strTigerConfChildNode) && parentIedNso.Dso.HasProperty("ADModulesFileLocation", strTigerConfChildNode) && (parentIedNso.Dso.GetPropertyValue("ADModulesFileLocation", strTigerConfChildNode) != null))
                {
                    strCompleteFilePath = parentIedNso.Dso.GetPropertyValue("ADModulesFileLocation", strTigerConfChildNode).ToString();
                    // Only a stored path that has gone missing and has a known version is looked
                    // up again under the description directory's version folder.
                    if (!File.Exists(strCompleteFilePath) && orderCodeInfo != null)
                    {
                        strCompleteFilePath = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeInfo.ConPack_Version), Path.GetFileName(strCompleteFilePath));
                        if (File.Exists(strCompleteFilePath))
                        {
                            // The path that was found is written back to the IED, so the next call
                            // finds it directly. A false result only adds a logged message.
                            var bResult = SetADModulesFilePath(nso, strCompleteFilePath);
                        }
                        else
                        {
                            // Neither file exists, so the stored, missing path is restored and
                            // returned with an error logged; callers get a path that does not
                            // exist.
                            strCompleteFilePath = parentIedNso.Dso.GetPropertyValue("ADModulesFileLocation", strTigerConfChildNode).ToString();
                            new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("GetADModulesFilePath: " + strCompleteFilePath + " not found", DRAVEVIO.PCM.Utility.Logging.Category.Error);
                        }
                    }
                }
                else
                {
                    // As RIO's: with no stored property, the IED type's modules file in the description folder (as
                    // GetADFilePath: in its ConPack version folder when the order code's version is known).
                    strCompleteFilePath = Path.Combine(GetDescriptionFileDirectory(nso), orderCodeInfo == null ? "" : orderCodeInfo.ConPack_Version, "AD_modules.xml");
                    // The fallback path is returned even though this error is logged. An empty
                    // version string drops out of Path.Combine.
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("No ADModulesFileLocation property", DRAVEVIO.PCM.Utility.Logging.Category.Error);
                }
            }
            catch (Exception e)
            {
                // On an exception, whatever path was set before it is returned, which can be "".
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("GetADModulesFilePath: " + e.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
            return strCompleteFilePath;
        }

        /// <summary>
        /// Stores a new AD modules location on the parent IED, but only for a file that exists. The
        /// TIGER_CONF table and the string property spec are created when missing. Returns false
        /// when the file is absent or any step throws, and true once the value is set.
        /// </summary>
        public static bool SetADModulesFilePath(IPCMNavigatorStructureObject nso, string newFileLocation)
        {
            string strTigerConfChildNode = TIGER_CONF;
            IPCMNavigatorStructureObject parentIedNso = GetParentIEDNso(nso);

            try
            {
                if (File.Exists(newFileLocation) == true)
                {
                    if (!parentIedNso.Dso.HasPropertyTable(strTigerConfChildNode))
                        parentIedNso.Dso.CreatePropertyTable(strTigerConfChildNode);
                    if (!parentIedNso.Dso.HasProperty("ADModulesFileLocation", strTigerConfChildNode))
                        parentIedNso.Dso.CreatePropertySpec(new PropertySpec("ADModulesFileLocation", typeof(string)), strTigerConfChildNode);
                    parentIedNso.Dso.SetPropertyValue("ADModulesFileLocation", strTigerConfChildNode, newFileLocation);
                }
                else
                {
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
        /// The "Application Designs" folder of the package: below the folder of the assembly that
        /// defines the IED's object type, or below the folder above PCMFrame when the assembly sits
        /// in PCMFrame/&lt;bin&gt;.
        /// </summary>
        public static string GetDescriptionFileDirectory(IPCMNavigatorStructureObject nso)
        {
            // Stays "" on failure, so callers that combine it with other parts get a relative
            // path.
            string strExeDir = "";
            string strExeDirPath = "";

            try
            {
                // Uses the folder of the assembly that defines the runtime type of the IED's
                // PCMObjectType.
                strExeDir = Path.GetDirectoryName(Assembly.GetAssembly(GetParentIEDNso(nso).PCMObjectType.GetType()).Location);
                // Worked example: an assembly in C:\X\PCMFrame\bin has the parent PCMFrame, so the
                // base becomes C:\X and the result is C:\X\<ApplicationDesigns>. Any other layout
                // keeps the assembly's own folder.
                if (string.Compare(Directory.GetParent(strExeDir).Name, "PCMFrame", StringComparison.InvariantCultureIgnoreCase) == 0)
                    strExeDir = Directory.GetParent(strExeDir).Parent.FullName;
                strExeDirPath = Path.Combine(strExeDir, Constants.ApplicationDesigns);
            }
            catch (Exception e)
            {
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage(string.Format("GetDescriptionFileDirectory : {0}", e.Message), DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
            return strExeDirPath;
        }

        #endregion Paths

        #region Navigator objects

        /// <summary>
        /// Returns selectedNso itself if it is already an IED. Otherwise it climbs parent by
        /// parent, and returns null on reaching the top, a canvas node, or any exception such as a
        /// null selectedNso.
        /// </summary>
        private static IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            IPCMNavigatorStructureObject rootNso = selectedNso;

            try
            {
                while (rootNso.Dso.DataStructureObjectType != DataStructureObjectType.IED)
                {
                    rootNso = rootNso.GetParent();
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
        /// Like GetParentIEDNso but for any node type. A canvas node is returned only when dsot is
        /// CanvasDataObject; reaching a canvas while looking for another type, or running out of
        /// parents, gives null.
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

        #endregion Navigator objects

        #region Order code

        /// <summary>
        /// Reads OrderCode from nso itself without climbing to the IED. Returns "" for a null nso
        /// or Dso, a missing property, or a null value, which throws on ToString and is caught.
        /// </summary>
        public static string GetOrderCodePropertyValue(IPCMNavigatorStructureObject nso)
        {
            string orderCode = string.Empty;

            try
            {
                if (nso != null && nso.Dso != null && nso.Dso.HasProperty("OrderCode"))
                {
                    orderCode = nso.Dso.GetPropertyValue("OrderCode").ToString();
                }
            }
            catch (System.Exception ex)
            {
                orderCode = string.Empty;
                PCMToolMessage message = new PCMToolMessage("SetOrderCodeProperty: " + ex.Message, Category.Error);
            }

            return orderCode;
        }

        /// <summary>
        /// The property is checked on the parent IED but read from nso itself, so the result is ""
        /// unless nso also has OrderCode. Called on the IED node, both checks refer to the same
        /// object.
        /// </summary>
        public static string GetOrderCode(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject ied = GetParentIEDNso(nso);
            string orderCode = string.Empty;

            try
            {
                if (ied.Dso.HasProperty("OrderCode"))
                {
                    orderCode = GetOrderCodePropertyValue(nso);
                }
            }
            catch (System.Exception ex)
            {
                PCMToolMessage message = new PCMToolMessage("Getting orderCode for " + ied.Caption + " failed. Message : " + ex.Message, Category.Error);
            }

            return orderCode;
        }

        /// <summary>
        /// Returns the version letters of the current order code (its last two characters; of an ANSI catalog
        /// number its last character, as the wizard takes it) and stores them in the static OrderCodeVersion.
        /// When none can be read, the last stored letters are returned instead.
        /// </summary>
        public static string GetOrderCodeVersion(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject ied = GetParentIEDNso(nso);

            string version = "";

            try
            {
                if (ied.Dso.HasProperty("OrderCode"))
                {
                    version = GetOrderCodePropertyValue(nso);
                    // The code counts as an ANSI catalog number when it is non-empty, is not 18
                    // characters long, and the IED type's descriptor reports ANSI. If
                    // PCMObjectType is not a descriptor broker, the ?. yields null, so the test is
                    // false.
                    bool isCatalogNumber = version != "" && version.Length != ORDER_CODE_LENGTH && (ied.PCMObjectType as IPropertyDescriptorBroker)?.GetDescriptor().IsAnsi() == true;
                    // A non-ANSI code of any other length is left as it was read, so the full
                    // order code is returned and OrderCodeVersion is not updated.
                    if (version.Length == ORDER_CODE_LENGTH || isCatalogNumber)
                    {
                        // Examples: an 18-character code ending "XE" gives "XE", and an ANSI
                        // catalog number ending "E" gives "E". Only these two cases update the
                        // static value.
                        version = isCatalogNumber ? version.Substring(version.Length - 1) : version.Substring(VER_INFO_LOC, 2);
                        OrderCodeVersion = version;
                    }
                }
                // The fallback may hold letters stored while reading a different IED, or
                // string.Empty if none were ever read.
                if (version == "")
                {
                    version = OrderCodeVersion;
                }
            }
            catch (System.Exception ex)
            {
                // An exception, for instance when no parent IED is found, is logged and whatever
                // version was set before it is returned.
                PCMToolMessage message = new PCMToolMessage("Getting orderCode for " + ied.Caption + " failed. Message : " + ex.Message, Category.Error);
            }

            return version;
        }

        /// <summary>
        /// Finds the table row whose OrderCode_Version equals the given letters, else the row of their platform version.
        /// </summary>
        public static OrderCodeVersionInfo GetOrderCodeVersionInfo(IPCMNavigatorStructureObject nso, string t_orderCodeVersion)
        {
            // Builds the shared table on the first lookup, or again after an earlier build left it
            // empty.
            if (OrderCodeVersions == null || OrderCodeVersions.Count == 0)
            {
                OrderCodeVersions = GetOrderCodeVersionsInfoTable(nso);
            }

            // Null means the table build failed; see GetOrderCodeVersionsInfoTable.
            if (OrderCodeVersions == null)
                return null;

            // An exact match of the letters is tried first, and the first matching row in table
            // order wins.
            foreach (OrderCodeVersionInfo orderCodeVInfo in OrderCodeVersions)
            {
                if (orderCodeVInfo.OrderCode_Version == t_orderCodeVersion)
                    return orderCodeVInfo;
            }

            // No exact row: the letters are mapped to their platform version instead, so "XE" can
            // still find a row listed under another form of the same version.
            return GetOrderCodeVersionInfoOfPlatformVersion(nso, t_orderCodeVersion);
        }

        /// <summary>
        /// The row of the platform version the letters stand for, or null: an order code carries a version's two-letter
        /// forms (XE, 1E, 2E, as the product type file lists them) where the IED type's revisions of an ANSI type carry
        /// the letter alone (E); OrderCodeVersionInfo maps all of them to the platform version. Null without a descriptor.
        /// </summary>
        private static OrderCodeVersionInfo GetOrderCodeVersionInfoOfPlatformVersion(IPCMNavigatorStructureObject nso, string letters)
        {
            // This method has no try block; the IED is expected to exist, because the callers have
            // already built OrderCodeVersions from it.
            IPropertyDescriptorBroker broker = GetParentIEDNso(nso).PCMObjectType as IPropertyDescriptorBroker;
            if (letters == null || broker == null)
                return null;
            bool isAnsi = broker.GetDescriptor().IsAnsi();
            // System.Version's == compares the version components, so separate Version instances
            // with equal components match. The first row in revision order is returned, or null if
            // none matches.
            return OrderCodeVersions.FirstOrDefault(v => v.IEDVersion == OrderCodeVersionInfo.GetPlatformIEDVersion(letters, isAnsi));
        }

        /// <summary>
        /// Looks up the row for nso's own version letters (see GetOrderCodeVersion).
        /// </summary>
        public static OrderCodeVersionInfo GetOrderCodeVersionInfo(IPCMNavigatorStructureObject nso)
        {
            // These letters come from GetOrderCodeVersion, which can also return a stored fallback
            // or an entire order code; either one then goes through the exact and platform matches
            // below.
            string iedVersion = GetOrderCodeVersion(nso);

            if (OrderCodeVersions == null || OrderCodeVersions.Count == 0)
            {
                OrderCodeVersions = GetOrderCodeVersionsInfoTable(nso);
            }

            if (OrderCodeVersions == null)
                return null;

            foreach (OrderCodeVersionInfo orderCodeVInfo in OrderCodeVersions)
            {
                if (orderCodeVInfo.OrderCode_Version == iedVersion)
                    return orderCodeVInfo;
            }

            return GetOrderCodeVersionInfoOfPlatformVersion(nso, iedVersion);
        }

        /// <summary>
        /// Fills the static list from the revision enum of the IED type's property descriptor, one
        /// row per revision.
        /// </summary>
        private static List<OrderCodeVersionInfo> GetOrderCodeVersionsInfoTable(IPCMNavigatorStructureObject nso)
        {
            // Fills the shared OrderCodeVersions list in place and also returns it.
            IPCMNavigatorStructureObject ied = GetParentIEDNso(nso);
            object dummy = default(object);

            try
            {
                // The static field is assigned here, before any row is read, so a failed fill
                // still leaves an empty list behind.
                if (OrderCodeVersions == null)
                    OrderCodeVersions = new List<OrderCodeVersionInfo>();

                // Rows are added only to an empty list and only when the IED has an IEDType
                // property. Otherwise the list is returned unchanged, possibly empty.
                if (OrderCodeVersions.Count == 0 && ied.Dso.HasProperty("IEDType"))
                {
                    // A direct cast throws InvalidCastException, which the catch logs, when the
                    // object type is not a broker. The null check below only catches a null
                    // PCMObjectType.
                    IPropertyDescriptorBroker broker = (IPropertyDescriptorBroker)ied.PCMObjectType;
                    if (broker == null)
                    {
                        throw new System.ApplicationException(string.Format("{0}", Dyn_ConPackUtilities.MissingImplementation));
                    }
                    IPropertyDescriptor iedDescriptor = broker.GetDescriptor();
                    // Adds one row per value of the descriptor's revision enum, in enum order,
                    // with that revision's order code letters, IED version, ConnPack version and
                    // the ANSI flag.
                    foreach (object revision in Enum.GetValues(iedDescriptor.GetRevisionEnum()))
                    {
                        OrderCodeVersions.Add(new OrderCodeVersionInfo(iedDescriptor.GetOrderCodeVersion(revision), iedDescriptor.GetIedVersion(revision), iedDescriptor.GetConnPackVersion(revision), null, iedDescriptor.IsAnsi()));
                    }
                }

                dummy = OrderCodeVersions;
            }
            catch (System.Exception ex)
            {
                PCMToolMessage message = new PCMToolMessage("Getting OrderCodeVersionInfo for " + ied.Caption + " failed. " + ex.Message, Category.Error);
            }

            // dummy stays null when an exception occurs before it is assigned. Callers store that
            // null in OrderCodeVersions, so the next lookup builds the table again.
            return (List<OrderCodeVersionInfo>)dummy;
        }

        /// <summary>
        /// The order version letters of the IED type's newest revision whose platform version is not above that of
        /// maxOrderVersion (the last before edition 2); maxOrderVersion itself when the table has none.
        /// </summary>
        public static string GetPreEd2IEDVersion(IPCMNavigatorStructureObject nso, string maxOrderVersion)
        {
            // This reads the shared table, which is built here if it is still empty, and falls
            // back to an empty list on failure. The cast below throws when the IED type has no
            // descriptor broker.
            List<OrderCodeVersionInfo> versions = GetOrderCodeVersionsInfoTable(nso) ?? new List<OrderCodeVersionInfo>();
            bool isAnsi = ((IPropertyDescriptorBroker)GetParentIEDNso(nso).PCMObjectType).GetDescriptor().IsAnsi();
            Version max = OrderCodeVersionInfo.GetPlatformIEDVersion(maxOrderVersion, isAnsi);
            // Rows are compared by platform version, not by their letters. With rows at 1.0, 2.0
            // and 3.0 and a maximum of 2.0, the 1.0 and 2.0 rows remain, and ordering picks the
            // 2.0 row.
            OrderCodeVersionInfo newest = versions.Where(v => OrderCodeVersionInfo.GetPlatformIEDVersion(v.OrderCode_Version, isAnsi) <= max)
                .OrderBy(v => OrderCodeVersionInfo.GetPlatformIEDVersion(v.OrderCode_Version, isAnsi)).LastOrDefault();
            // With no row at or below the maximum, the given letters are returned unchanged.
            return newest != null ? newest.OrderCode_Version : maxOrderVersion;
        }

        /// <summary>
        /// True when the SCL file's header was not written by a connectivity package (toolID without "ConnPack_"),
        /// i.e. the IED still has its factory configuration; a missing file or header is logged and gives false.
        /// </summary>
        public static bool CheckForInitialCrwWriteNeeded(string sclFileName)
        {
            try
            {
                // Only the first /SCL/Header node is read. A missing file, header or toolID
                // attribute throws, and the catch turns that into false.
                XmlNodeList header = XMLHandler.GetXPathNodes(sclFileName, "/SCL/Header");
                // The "ConnPack_" check is case-sensitive.
                return !header[0].Attributes["toolID"].Value.Contains("ConnPack_");
            }
            catch (Exception exc)
            {
                new PCMToolMessage(String.Format("CheckForInitialCrwWriteNeeded : {0}", exc.Message), Category.Error);
            }
            return false;
        }

        #endregion Order code

        #region State flags

        /// <summary>
        /// True only when PD_IEDValue holds both ICTUsername and ICTPassword with non-null values;
        /// the values themselves are not otherwise inspected. There is no try block, so nso must
        /// lie below an IED.
        /// </summary>
        public static bool IsIedCompareOngoing(IPCMNavigatorStructureObject nso)
        {
            bool result = false;
            IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);

            if (iedNso.Dso.HasPropertyTable("PD_IEDValue"))
            {
                if (iedNso.Dso.HasProperty("ICTUsername", "PD_IEDValue") && iedNso.Dso.HasProperty("ICTPassword", "PD_IEDValue"))
                {
                    object iedUserName = iedNso.Dso.GetPropertyValue("ICTUsername", "PD_IEDValue");
                    object iedPassword = iedNso.Dso.GetPropertyValue("ICTPassword", "PD_IEDValue");

                    if (iedUserName != null && iedPassword != null)
                        result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// True for major versions above 2 or exactly 2.9. For example 3.0 gives true, while 2.8
        /// and 2.10 give false.
        /// </summary>
        public static bool IsNewPCMFeaturesSupported(IPCMNavigatorStructureObject nso)
        {
            Version ver = nso.Kernel.PCMFrameVersion;
            if ((ver.Major > 2) || (ver.Major == 2 && ver.Minor == 9))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The CRW flag is stored as a string on the parent IED (TIGER_CONF/CRWONGOING).
        /// </summary>
        public static bool IsCRWOngoing(IPCMNavigatorStructureObject nso)
        {
            // Missing table, property or value means false.
            string pTableName = TIGER_CONF;
            IPCMNavigatorStructureObject pOject = GetParentIEDNso(nso);

            bool isTigerOngoing = false;

            if (pOject.Dso.HasPropertyTable(pTableName) &&
                pOject.Dso.HasProperty("CRWONGOING", pTableName) &&
                pOject.Dso.GetPropertyValue("CRWONGOING", pTableName) != null)
            {
                // Boolean.Parse accepts "True" or "false" in any case, with surrounding
                // whitespace. Any other text throws FormatException, which this method does not
                // catch.
                isTigerOngoing = Boolean.Parse(pOject.Dso.GetPropertyValue("CRWONGOING", pTableName).ToString());
            }
            else
                isTigerOngoing = false;

            return isTigerOngoing;
        }

        #endregion State flags

        #region SCL export

        /// <summary>
        /// Exports the SCL of the IED that owns nso to cidFileName through the host's SCL handler.
        /// A failure is shown in a message box when showMessage is set, else only logged.
        /// </summary>
        public static bool ExportCIDFileFromPCM(IPCMNavigatorStructureObject nso, string cidFileName, bool progressDlg, bool showMessage)
        {
            // The export runs on the parent IED node; GetParentNso gives null if no IED is found
            // above nso.
            IPCMNavigatorStructureObject parentNso = GetParentNso(nso, DataStructureObjectType.IED);
            string error = null;
            // The host's SCL handler is looked up under the tool descriptor name "SCLHandler". A
            // missing tool, or one of another type, gives the not-found message.
            IPCMSCLHandler sclHandler = nso.Kernel.GetToolDescriptorInstance("SCLHandler") as IPCMSCLHandler;
            if (sclHandler == null)
            {
                error = Dyn_ConPackUtilities.sclHandlerNotFound;
            }
            else
            {
                try
                {
                    // A false result from ExportSCL gives an error text that is only the target
                    // file name.
                    if (sclHandler.ExportSCL(parentNso, cidFileName))
                        return true;
                    error = cidFileName;
                }
                catch (Exception ex)
                {
                    // An exception's message comes from Helper.GetInnerErrors.
                    error = Helper.GetInnerErrors(ex);
                }
            }

            // Every failure path reaches this point and returns false; only success returns early.
            if (showMessage)
                MessageBox.Show(Dyn_ConPackUtilities.operationWasCanceled + "\n\n" + error, Dyn_ConPackUtilities.export, MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                new PCMToolMessage(string.Format("ExportCIDFileFromPCM : {0}", error), Category.Error);
            return false;
        }

        #endregion SCL export

        #region LN FD mappings

        /// <summary>
        /// Fetches the LN FD mappings ("LN@FD~LN@FD...") stored on the IED object.
        /// </summary>
        public static Dictionary<string, string> GetLNFDMappingsFromPDS(IPCMNavigatorStructureObject nso)
        {
            // Reads from nso itself without climbing to an IED, using property LDFDMappings in
            // table TigerOrderOptions.
            Dictionary<string, string> LNFDMapping = new Dictionary<string, string>();
            string strPropertyICD = "TigerOrderOptions";
            string strLNFDMappingProperty = "LDFDMappings";
            string strLNFDMappingSeperator = "~";
            string strLNFDMappingExtentedSeperator = "@";

            string[] strArrLNFDMapping = null;
            string[] strArrLNFDMappingExtended = null;

            try
            {
                if (nso.Dso.HasPropertyTable(strPropertyICD))
                {
                    if (nso.Dso.HasProperty(strLNFDMappingProperty, strPropertyICD))
                    {
                        // Splits on '~'. A null property value throws on ToString, which the catch
                        // reports as a warning with an empty result.
                        strArrLNFDMapping = nso.Dso.GetPropertyValue(strLNFDMappingProperty, strPropertyICD).ToString().Split(strLNFDMappingSeperator.ToCharArray());
                    }
                }
                if (strArrLNFDMapping != null)
                {
                    foreach (string LNFDMappingNode in strArrLNFDMapping)
                    {
                        if (!LNFDMappingNode.Trim().Equals(string.Empty))
                        {
                            // Worked example: "LN1@FD1~LN2@FD2~" gives LN1→FD1 and LN2→FD2. Empty
                            // or whitespace-only pieces are skipped, and keys and values are not
                            // trimmed.
                            strArrLNFDMappingExtended = LNFDMappingNode.Split(strLNFDMappingExtentedSeperator.ToCharArray());

                            // A piece without '@' is skipped; "A@B@C" maps A to B and ignores C.
                            if (strArrLNFDMappingExtended != null && strArrLNFDMappingExtended.Length > 1)
                            {
                                // When a key repeats, the first mapping is kept and later ones are
                                // ignored.
                                if (!LNFDMapping.ContainsKey(strArrLNFDMappingExtended[0]))
                                {
                                    LNFDMapping.Add(strArrLNFDMappingExtended[0], strArrLNFDMappingExtended[1]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exceptionLocal)
            {
                // After a failure, the mappings parsed so far are still returned.
                PCMToolMessage msg = new PCMToolMessage(string.Format("{0}. Message : {1}", Dyn_ConPackUtilities.ErrorInFetchingLnFdMapping, exceptionLocal.Message), Category.Warning);
            }

            return LNFDMapping;
        }

        #endregion LN FD mappings
    }
}
