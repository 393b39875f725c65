/*
 * Builds the settings of one SMT grid from an XML grid description and exposes them read-only
 * through IPCMSMTGridSettings. The same namespace also has three layered SCL capability classes
 * for an IED. The constructor runs three readers in order: the grid type from the element's name
 * attribute, then the GridProperties children, then the SourceModules and TargetModules elements.
 * Each reader starts from the field defaults, overrides only what the XML names, matches enum
 * names ignoring case and skips unknown entries. Any failure creates an error PCMToolMessage and
 * is rethrown, so a malformed description aborts construction. The SCL classes answer mostly with
 * fixed values and take sampled-value and data-set answers from the IED's navigator object.
 */
using System;
using System.Linq;
using System.Text;
using DRAVEVIO.PCM.PCMInterfaces;
using System.Collections.Generic;
using System.Resources;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SMTCapability
{
    /// <summary>
    /// The field initializers are the values used when the XML leaves something out. These are
    /// visibility 0, caption "Extra Grid", type Custom, a random ID, a binary grid, sources as
    /// columns and no self connection. Both sides default to Many, the display mode to Name, and
    /// glue logic and inverter functions to on.
    /// </summary>
    internal class RE_615_SMTGridSettings : IPCMSMTGridSettings
    {
        private IPCMNavigatorStructureObject _nso;
        private List<Type> targetModuleTypes = new List<Type>();
        private int gridOrder = 70;
        private int gridVisibility = 0;
        private string gridName = "Extra Grid";
        private SMTGridType gridType = SMTGridType.Custom;
        private List<Type> sourceModuleTypes = new List<Type>();
        private List<IEC61850DataType> sourceGooseDataTypes = new List<IEC61850DataType>();
        private Guid gridID = Guid.NewGuid();
        private bool isBinaryGrid = true;
        private bool sourceObjectsAsRows = false;
        private bool allowConnectToSelf = false;
        private Quantity sourceQuantity = Quantity.Many;
        private Quantity targetQuantity = Quantity.Many;
        private SMTItemTextToDisplay displayMode = SMTItemTextToDisplay.Name;
        private bool isGlueEnabled = true;
        private bool isInvFuncEnabled = true;
        private ResourceManager resourceManager = null;

        public RE_615_SMTGridSettings(XmlNode gridInfo, int gridOrder, ResourceManager resourceManager, IPCMNavigatorStructureObject nso)
        {
            // The resource manager and _nso are stored before the readers run. SetGridProperties
            // resolves CaptionId through the resource manager, and FetchModuleTypes asks the
            // navigator object about composite function block support. The grid order always comes
            // from the caller and is never read from the XML.
            this.gridOrder = gridOrder;
            this.resourceManager = resourceManager;
            _nso = nso;
            SetGridType(gridInfo);
            // If the GridProperties child is missing, this passes null, which fails inside
            // SetGridProperties and is rethrown there.
            SetGridProperties(gridInfo.SelectSingleNode("child::GridProperties"));
            SetSourceandTargetModulesInfo(gridInfo);
        }

        private void SetGridType(XmlNode gridInfo)
        {
            string gridTypeName = string.Empty;
            try
            {
                // A missing name attribute throws a NullReferenceException, which the catch
                // reports and rethrows. A name that matches no SMTGridType member leaves gridType
                // at Custom.
                gridTypeName = gridInfo.Attributes["name"].Value;
                foreach (string typeName in Enum.GetNames(typeof(SMTGridType)))
                {
                    if (typeName.Equals(gridTypeName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Parsing uses the enum's own spelling of the matched member, so this call
                        // cannot fail even when the XML used different casing.
                        gridType = (SMTGridType)Enum.Parse(typeof(SMTGridType), typeName);
                        break;
                    }
                }
            }
            catch
            {
                new PCMToolMessage("Error occured while fetching the grid type.", Category.Error);
                // A bare throw rethrows the original exception with its stack trace after the
                // message object has been created.
                throw;
            }
        }

        private void SetGridProperties(XmlNode gridProperties)
        {
            string propertyName = string.Empty;
            try
            {
                foreach (XmlNode gridProperty in gridProperties.SelectNodes("child::GridProperty"))
                {
                    // Each GridProperty needs a name attribute, and names are compared
                    // case-sensitively. Names not listed below are ignored, and when a name
                    // repeats, its last occurrence wins.
                    propertyName = gridProperty.Attributes["name"].Value;
                    switch (propertyName)
                    {
                        case "CaptionId":
                            // The element text is a resource key rather than the caption.
                            // ResourceManager.GetString returns null for an unknown key, so
                            // GridName can end up null.
                            gridName = resourceManager.GetString(gridProperty.InnerText);
                            break;
                        case "Visibility":
                            // int.Parse, bool.Parse and the Guid constructor throw on malformed
                            // text, and that aborts construction through the catch. For example,
                            // bool.Parse accepts "true" or "False" but rejects "1".
                            gridVisibility = int.Parse(gridProperty.InnerText);
                            break;
                        case "Id":
                            gridID = new Guid(gridProperty.InnerText);
                            break;
                        case "IsBinaryGrid":
                            isBinaryGrid = bool.Parse(gridProperty.InnerText);
                            break;
                        case "IsSourceRow":
                            sourceObjectsAsRows = bool.Parse(gridProperty.InnerText);
                            break;
                        case "AllowConnectToSelf":
                            allowConnectToSelf = bool.Parse(gridProperty.InnerText);
                            break;
                        case "DisplayMode":
                            // The integer is cast directly to SMTItemTextToDisplay, so the XML
                            // stores the member's numeric value, not its name.
                            displayMode = (SMTItemTextToDisplay)int.Parse(gridProperty.InnerText);
                            break;
                        case "GlueLogicEnabled":
                            isGlueEnabled = bool.Parse(gridProperty.InnerText);
                            break;
                        case "InvertorFunctionEnabled":
                            isInvFuncEnabled = bool.Parse(gridProperty.InnerText);
                            break;
                    }
                }
            }
            catch
            {
                new PCMToolMessage("Error occured while fetching the Grid Properties.", Category.Error);
                throw;
            }
        }

        private void SetSourceandTargetModulesInfo(XmlNode gridInfo)
        {
            List<IEC61850DataType> targetGooseDataTypes = null;
            try
            {
                // Sources are read before targets. A missing SourceModules or TargetModules
                // element passes null, fails on its Attributes access inside FetchModuleInfo, and
                // is reported here.
                FetchModuleInfo(gridInfo.SelectSingleNode("child::SourceModules"), ref sourceModuleTypes, ref sourceQuantity, ref sourceGooseDataTypes);
                FetchModuleInfo(gridInfo.SelectSingleNode("child::TargetModules"), ref targetModuleTypes, ref targetQuantity, ref targetGooseDataTypes);
            }
            catch
            {
                new PCMToolMessage("Error occured while fetching the Source and Target Modules information.", Category.Error);
                throw;
            }
        }

        private void FetchModuleInfo(XmlNode modulesList, ref List<Type> moduleTypes, ref Quantity moduleQuantity, ref List<IEC61850DataType> moduleGOOSEDataTypesList)
        {
            // Each ref argument is overwritten only when its attribute or child content exists. An
            // element with no quantity attribute keeps Many, and one with no children keeps the
            // empty list from the field initializer.
            if (modulesList.Attributes["quantity"] != null)
            {
                moduleQuantity = FetchModuleQuantity(modulesList.Attributes["quantity"].Value);
            }
            if (modulesList.Attributes["GOOSEDataTypes"] != null)
            {
                moduleGOOSEDataTypesList = FetchModuleGOOSEDataTypes(modulesList.Attributes["GOOSEDataTypes"].Value);
            }
            // HasChildNodes is also true when the only children are text or comments. In that case
            // FetchModuleTypes finds no Module elements and an empty list replaces the current
            // one.
            if (modulesList.HasChildNodes)
            {
                moduleTypes = FetchModuleTypes(modulesList);
            }
        }

        private List<Type> FetchModuleTypes(XmlNode modulesList)
        {
            List<Type> moduleTypes = new List<Type>();
            try
            {
                // Only direct Module children count, and entries without a name are skipped. Names
                // are trimmed but matched case-sensitively, unknown names are ignored, and a
                // repeated name adds the same interface type again.
                foreach (XmlNode module in modulesList.SelectNodes("child::Module"))
                {
                    if (module.Attributes["name"] == null)
                    {
                        continue;
                    }

                    switch (module.Attributes["name"].Value.Trim())
                    {
                        case "GooseReceiveLogicalDevice":
                            moduleTypes.Add(typeof(IGooseReceiveLogicalDevice));
                            break;
                        case "HardwareModule":
                            moduleTypes.Add(typeof(IHardwareModule));
                            break;
                        case "FunctionBlock":
                            moduleTypes.Add(typeof(IFunctionBlock));
                            break;
                        case "Display":
                            moduleTypes.Add(typeof(IDisplay));
                            break;
                        case "CompositeFunctionBlock":
                            // Composite function blocks are added only when the IED's navigator
                            // object reports support, and otherwise the entry is dropped without a
                            // message.
                            if (ConPackUtilities.ConPackUtilities.IsCFBSupported(_nso))
                            {
                                moduleTypes.Add(typeof(ICompositeFunctionBlock));
                            }
                            break;
                    }
                }
            }
            catch
            {
                new PCMToolMessage("Error occured while fetching the Module Types.", Category.Error);
                throw;
            }
            return moduleTypes;
        }

        private List<IEC61850DataType> FetchModuleGOOSEDataTypes(string moduleGooseTypes)
        {
            List<IEC61850DataType> gooseDataTypes = new List<IEC61850DataType>();
            try
            {
                // Entries are pipe-separated and trimmed, so " A | B " checks "A" and "B" against
                // the IEC61850DataType names, ignoring case. Unmatched entries are skipped and
                // duplicates are kept. An empty attribute gives one empty entry and so an empty
                // list.
                foreach (string gooseType in moduleGooseTypes.Split('|'))
                {
                    foreach (string dataTypeName in Enum.GetNames(typeof(IEC61850DataType)))
                    {
                        if (dataTypeName.Equals(gooseType.Trim(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            gooseDataTypes.Add((IEC61850DataType)Enum.Parse(typeof(IEC61850DataType), dataTypeName));
                            break;
                        }
                    }
                }
            }
            catch
            {
                new PCMToolMessage("Error occured while fetching the GOOSE Data Types for the Grid.", Category.Error);
                throw;
            }
            return gooseDataTypes;
        }

        private Quantity FetchModuleQuantity(string moduleQuantities)
        {
            bool isManyListed = false;
            // The quantity names are combined as flags. The accumulator starts at Many so that
            // OR-ing has a base, and the Many bits are cleared afterwards unless Many itself was
            // listed. For example, "Many" gives Many. A list of other members gives the OR of
            // those members without Many. A list matching no member gives the zero value.
            Quantity quantity = Quantity.Many;
            try
            {
                foreach (string moduleQuantity in moduleQuantities.Split('|'))
                {
                    foreach (string quantityName in Enum.GetNames(typeof(Quantity)))
                    {
                        if (quantityName.Equals(moduleQuantity.Trim(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            Quantity parsedQuantity = (Quantity)Enum.Parse(typeof(Quantity), quantityName);
                            // Matching ignores case and surrounding spaces, and names that match
                            // no Quantity member add nothing.
                            quantity |= parsedQuantity;
                            if (parsedQuantity == Quantity.Many)
                            {
                                isManyListed = true;
                            }
                            break;
                        }
                    }
                }
                if (!isManyListed)
                {
                    quantity &= ~Quantity.Many;
                }
            }
            catch
            {
                new PCMToolMessage("Error occured while fetching the Module's Quantity.", Category.Error);
                throw;
            }
            return quantity;
        }

        public bool AllowConnectionToSelf
        {
            get { return allowConnectToSelf; }
        }

        public bool BinaryGrid
        {
            get { return isBinaryGrid; }
        }

        public SMTItemTextToDisplay DisplayMode
        {
            get { return displayMode; }
        }

        public bool GlueLogicEnabled
        {
            get { return isGlueEnabled; }
        }

        public Guid GridID
        {
            get { return gridID; }
        }

        public string GridName
        {
            get { return gridName; }
        }

        public int GridOrder
        {
            get { return gridOrder; }
        }

        public SMTGridType GridType
        {
            get { return gridType; }
        }

        public int GridVisibility
        {
            get { return gridVisibility; }
        }

        /// <summary>
        /// These values are fixed rather than read from the XML: no help keyword, existing
        /// connections always reported, and rows and columns not resizable.
        /// </summary>
        public string HelpKeyword
        {
            get { return string.Empty; }
        }

        public bool InverterFunctionalitySupported
        {
            get { return isInvFuncEnabled; }
        }

        public bool NotifyOnExistingConnection
        {
            get { return true; }
        }

        public bool ResizeColumns
        {
            get { return false; }
        }

        public bool ResizeRows
        {
            get { return false; }
        }

        /// <summary>
        /// The list properties return the field lists themselves, so a caller that modifies them
        /// changes this grid's settings.
        /// </summary>
        public List<IEC61850DataType> SourceGooseDataTypes
        {
            get { return sourceGooseDataTypes; }
        }

        public List<Type> SourceModuleTypes
        {
            get { return sourceModuleTypes; }
        }

        public bool SourceObjectsAsRows
        {
            get { return sourceObjectsAsRows; }
        }

        public Quantity SourceQuantity
        {
            get { return sourceQuantity; }
        }

        public List<Type> TargetModuleTypes
        {
            get { return targetModuleTypes; }
        }

        public Quantity TargetQuantity
        {
            get { return targetQuantity; }
        }
    }
    
    public class SCLCapability : DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLCapabilityTypeData
    {
        /// <summary>
        /// This class keeps the IED navigator object given at construction and never reads its
        /// accessPoint or nso arguments, so its answers are per IED, not per access point.
        /// </summary>
        private readonly DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject iedNso;

        public SCLCapability(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            iedNso = nso;
        }

        /// <summary>
        /// The maximum number of report clients is fixed at 5 and the minimum SMV ID length at 10.
        /// The maximum SMV ID length comes from SampledValueSupport for this IED and is cast to
        /// uint.
        /// </summary>
        public uint? GetMaxReportClients(string accessPoint)
        {
            return 5;
        }

        public uint? GetMaxSmvIdLength(string accessPoint)
        {
            return (uint)DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.SampledValueSupport.SMVIDMaxLength(iedNso);
        }

        public uint? GetMinSmvIdLength(string accessPoint)
        {
            return 10;
        }

        public DRAVEVIO.PCM.PCMInterfaces.Connectivity.ServerClientCapability? GetSmvCapability(string accessPoint)
        {
            // The logical-node mapping keys decide the result. Having both MU01.LLN0 and
            // LD0.SMVLSVS1 gives ClientServer, and MU01.LLN0 alone gives Server. Anything else
            // gives Client, including LD0.SMVLSVS1 without MU01.LLN0. The mappings are fetched a
            // second time for the LD0.SMVLSVS1 check.
            bool isMU01LLN0 = ConPackUtilities.ConPackUtilities.GetLNFDMappingsFromPDS(iedNso).Keys.Any(ln => ln.Equals("MU01.LLN0"));

            if (ConPackUtilities.ConPackUtilities.GetLNFDMappingsFromPDS(iedNso).Keys.Any(ln => ln.Equals("LD0.SMVLSVS1")) && isMU01LLN0)
            {
                return DRAVEVIO.PCM.PCMInterfaces.Connectivity.ServerClientCapability.ClientServer;
            }
            else if (isMU01LLN0)
            {
                return DRAVEVIO.PCM.PCMInterfaces.Connectivity.ServerClientCapability.Server;
            }
            else
            {
                return DRAVEVIO.PCM.PCMInterfaces.Connectivity.ServerClientCapability.Client;
            }
        }


        /// <summary>
        /// In GT20096, For backward compatibility we are returning "1" and "2".
        /// </summary>
        public List<string> GetSupportedSCLEditions(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            // A new list is built on each call, so callers may change it freely, and the nso
            // argument is not consulted.
            List<string> editions = new List<string>()
            {
                "1",
                "2"
            };
            return editions;
        }
    }

    public class SCLCapability_v2 : SCLCapability, DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLCapabilityTypeData_v2
    {
        /// <summary>
        /// The v2 class keeps its own copy of the navigator object because the base field is
        /// private. All seven v2 queries return null for every access point.
        /// </summary>
        private readonly DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject iedNso;
        public SCLCapability_v2(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso) : base(nso) 
        {
            iedNso = nso;    
        }

        public bool? GetAutoGenerateAppId(string accessPoint)
        {
            return null;
        }

        public bool? GetAutoGenerateRptId(string accessPoint)
        {
            return null;
        }

        public bool? GetAutoGenerateSmvId(string accessPoint)
        {
            return null;
        }

        public uint? GetMaxAppIdLength(string accessPoint)
        {
            return null;
        }

        public uint? GetMaxRptIdLength(string accessPoint)
        {
            return null;
        }

        public uint? GetMinAppIdLength(string accessPoint)
        {
            return null;
        }

        public uint? GetMinRptIdLength(string accessPoint)
        {
            return null;
        }
    }

    /// <summary>
    /// implementation of SCL Cpability V3 section. For TD367. 
    /// </summary>
    public class SCLCapability_v3 : SCLCapability_v2, DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLCapabilityTypeData_v3
    {
        private readonly DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject iedNso;

        /// <summary>
        /// Check whether the connected IEC61850 device supports the technical issue 204 fix.
        /// </summary>
        /// <returns>true if connected IED supports technical issue fix for 204.
        /// </returns>
        private bool isTechnicalIssue204_Fix_Supported()
        {
            // The order-code version info is fetched again on every call, and no result is cached.
            DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.OrderCodeVersionInfo deviceOrderCodeInstanceInfo = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(iedNso);

            // Versions below 6.1 count as unsupported, so 6.0.9 gives false while 6.1 or 7.0 gives
            // true.
            if (deviceOrderCodeInstanceInfo.IEDVersion < new System.Version(6, 1))
            {
                return false;
            }
            return true;
        }

        /// <param name="nso">navigator structure object of currently selected IED</param>
        public SCLCapability_v3(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
            : base(nso)
        {
            iedNso = nso;
        }

        public List<string> GetDataSetFCsGse(string accessPoint)
        {
            // Devices that pass the version check also allow CF and SP in GOOSE data sets, while
            // older ones get only MX and ST. Each call returns a new list.
            if (isTechnicalIssue204_Fix_Supported())
            {
                return new List<string> { "CF", "MX", "SP", "ST" };
            }

            return new List<string> { "MX", "ST" };
        }

        public List<string> GetDataSetFCsRpt(string accessPoint)
        {
            // Report data sets follow the same version rule and the same two lists as the GOOSE
            // data sets.
            if (isTechnicalIssue204_Fix_Supported())
            {
                return new List<string> { "CF", "MX", "SP", "ST" };
            }

            return new List<string> { "MX", "ST" };
        }

        public List<string> GetDataSetFCsSmv(string accessPoint)
        {
            // Sampled-value data sets allow only MX, whatever the device version.
            return new List<string> { "MX" };
        }

    }

}
