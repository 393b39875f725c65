/*
 * Builds the settings of one SMT grid from a Grid element of the capability XML and exposes them
 * through the grid settings interfaces. The constructor fills the fields in a fixed order: the
 * grid type from the element's name attribute, then the flags and captions from its GridProperties
 * child, then the allowed module types, quantities and GOOSE data types from its SourceModules and
 * TargetModules children. Any field not set by the XML keeps its initializer. Each parsing step
 * logs an error message and rethrows, so a malformed element stops construction. Most remaining
 * properties are either fixed constants or derived from the device version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Xml;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.SMTCapability
{
    internal class SMTGridSettingsRIO : IPCMSMTGridSettings, IPCMSMTGridSettings_V2, IPCMSMTGridSettings_V1
    {
        #region Constructor

        /// <summary>
        /// gridOrder is supplied by the caller, and the resource manager is used both for caption
        /// lookup and for the error texts.
        /// </summary>
        public SMTGridSettingsRIO(XmlNode gridInfo, int gridOrder, ResourceManager resourceManager, IPCMNavigatorStructureObject nso)
        {
            _nso = nso;
            this.gridOrder = gridOrder;
            // Must be stored before the Set calls, because their catch blocks and the caption
            // lookup read it.
            this.resourceManager = resourceManager;
            SetGridType(gridInfo);
            // If the element has no GridProperties child, the argument is null and the loop inside
            // throws; that exception is logged and rethrown.
            SetGridProperties(gridInfo.SelectSingleNode("child::GridProperties"));
            SetSourceandTargetModulesInfo(gridInfo);
        }
        #endregion Constructor

        #region Private Methods
        /// <summary>
        /// Matches the name attribute case-insensitively against the SMTGridType member names. A
        /// name with no match leaves the default OtherGrid. A missing attribute throws, and that
        /// exception is logged and rethrown.
        /// </summary>
        private void SetGridType(XmlNode gridInfo)
        {
            string gridTypeName = string.Empty;
            try
            {
                gridTypeName = gridInfo.Attributes["name"].Value;

                //Store the grid type.
                //Check the standard grid types
                foreach (string standardGrid in Enum.GetNames(typeof(SMTGridType)))
                {
                    // For example, a name written in different letter case than an enum member
                    // still selects that member.
                    if (standardGrid.Equals(gridTypeName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.gridType = (SMTGridType)Enum.Parse(typeof(SMTGridType), standardGrid);
                        break;
                    }
                }
            }
            catch
            {
                new PCMToolMessage(this.resourceManager.GetString("SMTCapability_ErrorGridType"), Category.Error);
                throw;
            }
        }

        /// <summary>
        /// Applies each GridProperty child by its name attribute, compared case-sensitively against
        /// the constant names. Unknown names are skipped. A later duplicate overwrites an earlier
        /// one. Text that fails to parse throws, is logged and is rethrown.
        /// </summary>
        private void SetGridProperties(XmlNode gridProperties)
        {
            string gridPropName = string.Empty;
            try
            {
                //Fill the grid properties
                foreach (XmlNode gridPropNode in gridProperties.SelectNodes("child::GridProperty"))
                {
                    gridPropName = gridPropNode.Attributes["name"].Value;
                    switch (gridPropName)
                    {
                        case SMTCapabilityConstantsRIO.PropertyCaptionId:
                            // The inner text is a resource key rather than the caption itself, so
                            // the displayed name comes from the resource manager.
                            this.gridName = resourceManager.GetString(gridPropNode.InnerText);
                            break;
                        case SMTCapabilityConstantsRIO.PropertyVisibility:
                            // Visibility and DisplayMode are stored as integers; DisplayMode is
                            // cast straight to the enum without a range check.
                            this.gridVisibility = Int32.Parse(gridPropNode.InnerText);
                            break;
                        case SMTCapabilityConstantsRIO.PropertyGridId:
                            // The inner text must be in a format the Guid constructor accepts;
                            // otherwise the random default ID is replaced only on success.
                            this.gridID = new Guid(gridPropNode.InnerText);
                            break;
                        case SMTCapabilityConstantsRIO.PropertyIsBinGrid:
                            this.isBinaryGrid = bool.Parse(gridPropNode.InnerText);
                            break;
                        case SMTCapabilityConstantsRIO.PropertyIsSourceRow:
                            this.sourceObjectsAsRows = Boolean.Parse(gridPropNode.InnerText);
                            break;
                        case SMTCapabilityConstantsRIO.PropertyAllConnToSelf:
                            this.allowConnectToSelf = Boolean.Parse(gridPropNode.InnerText);
                            break;
                        case SMTCapabilityConstantsRIO.PropertyDisplayMode:
                            this.displayMode = (SMTItemTextToDisplay)Int32.Parse(gridPropNode.InnerText);
                            break;
                        case SMTCapabilityConstantsRIO.PropertyGlueLogicEnabled:
                            this.isGlueEnabled = Boolean.Parse(gridPropNode.InnerText);
                            break;
                        case SMTCapabilityConstantsRIO.PropertyInvFuncEnabled:
                            this.isInvFuncEnabled = Boolean.Parse(gridPropNode.InnerText);
                            break;
                    }
                }
            }
            catch
            {
                new PCMToolMessage(this.resourceManager.GetString("SMTCapability_ErrorSetGridProperties"), Category.Error);
                throw;
            }
        }
        /// <summary>
        /// Reads the source modules first and then the target modules. Only the source GOOSE data
        /// types are kept in a field.
        /// </summary>
        private void SetSourceandTargetModulesInfo(XmlNode gridInfo)
        {
            List<IEC61850DataType> targetGooseTypes = null;
            try
            {
                FetchModuleInfo(gridInfo.SelectSingleNode("child::"+SMTCapabilityConstantsRIO.SourceModulesNode),ref this.sourceModuleTypes,ref this.sourceQuantity, ref this.sourceGooseDataTypes);

                FetchModuleInfo(gridInfo.SelectSingleNode("child::" + SMTCapabilityConstantsRIO.TargetModulesNode), ref this.targetModuleTypes, ref this.targetQuantity,ref targetGooseTypes);
            }
            catch
            {
                new PCMToolMessage(resourceManager.GetString("SMTCapability_ErrorFetchModules"), Category.Error);
                throw;
            }
        }

        /// <summary>
        /// Each part is optional. A missing quantity or GOOSEDataTypes attribute leaves the
        /// referenced variable unchanged, and without child nodes the module type list keeps its
        /// previous value. A null node throws on the first attribute access, which the caller logs
        /// and rethrows.
        /// </summary>
        private void FetchModuleInfo(XmlNode modulesList, ref List<Type> moduleTypes, ref Quantity moduleQuantity,ref List<IEC61850DataType> moduleGOOSEDataTypesList)
        {
            if (modulesList.Attributes["quantity"] != null)
                moduleQuantity = FetchModuleQuantity(modulesList.Attributes["quantity"].Value);            
            if (modulesList.Attributes["GOOSEDataTypes"] != null)
                moduleGOOSEDataTypesList = FetchModuleGOOSEDataTypes(modulesList.Attributes["GOOSEDataTypes"].Value);
            if (modulesList.HasChildNodes)
            {
                moduleTypes = FetchModuleTypes(modulesList);
            }
        }

        /// <summary>
        /// Stores the allowed types of module representing a source element or target element of connection in the SMT grid.
        /// </summary>
        /// <param name="modulesList">the 'TargetModules' node or 'SourceModules' node taken from the config file</param>
        private List<Type> FetchModuleTypes(XmlNode modulesList)
        {
            List<Type> moduleTypes = new List<Type>();
            try
            {
                foreach (XmlNode module in modulesList.SelectNodes("child::"+SMTCapabilityConstantsRIO.ModuleNode))
                {
                    if (module.Attributes["name"]!=null)
                    {
                        switch (module.Attributes["name"].Value.Trim())
                        {
                            case SMTCapabilityConstantsRIO.GOOSERCVModule:
                                moduleTypes.Add(typeof(IGooseReceiveLogicalDevice));
                                break;
                            case SMTCapabilityConstantsRIO.HardwareModule:
                                moduleTypes.Add(typeof(IHardwareModule));
                                break;
                            case SMTCapabilityConstantsRIO.FuncModule:
                                moduleTypes.Add(typeof(IFunctionBlock));
                                break;
                            case SMTCapabilityConstantsRIO.DisplayModule:
                                moduleTypes.Add(typeof(IDisplay));
                                break;
                        }
                    }

                }
            }
            catch
            {
                new PCMToolMessage(resourceManager.GetString("SMTCapability_ErrorFetchModuleType"), Category.Error);
                throw;
            }
            return moduleTypes;
        }

        /// <summary>
        /// Splits the attribute on '|', trims each token and matches it case-insensitively against
        /// IEC61850DataType names. Unknown tokens are dropped, duplicates are kept, and the tokens
        /// keep their order. For example, "A | x | A", where A is a member name, yields [A, A].
        /// </summary>
        private List<IEC61850DataType> FetchModuleGOOSEDataTypes(string moduleGooseTypes)
        {
            List<IEC61850DataType> sourceGooseDataTypes = new List<IEC61850DataType>();
            try
            {
                string[] moduleGooseArray = moduleGooseTypes.Split('|');
                foreach (string moduleGooseType in moduleGooseArray)
                {
                    foreach (string GooseDataType in Enum.GetNames(typeof(IEC61850DataType)))
                    {
                        if(GooseDataType.Equals(moduleGooseType.Trim(),StringComparison.InvariantCultureIgnoreCase))
                        {
                            sourceGooseDataTypes.Add((IEC61850DataType)Enum.Parse(typeof(IEC61850DataType), GooseDataType));
                            break;
                        }
                    }
                }
            }
            catch
            {
                new PCMToolMessage(resourceManager.GetString("SMTCapability_ErrorFetchGOOSEDataTypes"), Category.Error);
                throw;
            }
            return sourceGooseDataTypes;
        }

        /// <summary>
        /// Combines the '|'-separated quantity names, matched case-insensitively, into one flag
        /// value. The value starts as Unlimited so that the final subtraction can take that bit
        /// back out when the list did not name it.
        /// </summary>
        private Quantity FetchModuleQuantity(string moduleQuantities)
        {
            bool bUnlimited = false;
            Quantity moduleQuantity = Quantity.Unlimited;
            try
            {
                string[] moduleQuantityArray = moduleQuantities.Split('|');
                foreach (string sQuantity in moduleQuantityArray)
                {
                    foreach (string SMTQuantity in Enum.GetNames(typeof(Quantity)))
                    {
                        if (SMTQuantity.Equals(sQuantity.Trim(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            moduleQuantity |= (Quantity)Enum.Parse(typeof(Quantity), SMTQuantity);
                            if ((Quantity)Enum.Parse(typeof(Quantity), SMTQuantity) == Quantity.Unlimited)
                            {
                                bUnlimited = true;
                            }
                            break;
                        }
                    }
                }
                // Remove the initial Unlimited flag if it was not requested.
                if (!bUnlimited)
                {
                    // For example, a list that names only tokens other than Unlimited ends up as
                    // just their combined flags. A list with no matching token ends up as the
                    // enum's zero value.
                    moduleQuantity = (Quantity)(moduleQuantity - Quantity.Unlimited);
                }
            }
            catch
            {
                new PCMToolMessage(resourceManager.GetString("SMTCapability_ErrorFetchModQuantity"), Category.Error);
                throw;
            }
            return moduleQuantity;
        }
        #endregion Private Methods

        #region IPCMSMTGridSettings Members
        public bool AllowConnectionToSelf
        {
            get
            {
                return this.allowConnectToSelf;
            }

        }

        public bool BinaryGrid
        {
            get
            {
                return this.isBinaryGrid;
            }

        }

        public SMTItemTextToDisplay DisplayMode
        {
            get
            {
                return this.displayMode;
            }
        }

        public bool GlueLogicEnabled
        {
            get
            {
                return this.isGlueEnabled;
            }

        }

        public Guid GridID
        {
            get
            {
                return this.gridID;
            }

        }

        public string GridName
        {
            get
            {
                return this.gridName;
            }

        }

        public int GridOrder
        {
            get
            {
                return gridOrder;
            }

        }

        public SMTGridType GridType
        {
            get
            {
                return gridType;
            }

        }

        public int GridVisibility
        {
            get
            {
                return gridVisibility;
            }

        }

        /// <summary>
        /// Fixed values follow: no help keyword, notification on existing connections, no row or
        /// column resizing, and no ACT support.
        /// </summary>
        public string HelpKeyword
        {
            get
            {
                return string.Empty;
            }

        }

        public bool InverterFunctionalitySupported
        {
            get
            {
                return this.isInvFuncEnabled;
            }

        }

        public bool NotifyOnExistingConnection
        {
            get { return true; }
        }


        public bool ResizeColumns
        {
            get
            {
                return false;
            }
        }

        public bool ResizeRows
        {
            get
            {
                return false;
            }
        }

        public List<IEC61850DataType> SourceGooseDataTypes
        {
            get
            {
                return this.sourceGooseDataTypes;
            }
        }

        public List<Type> SourceModuleTypes
        {
            get
            {
                return this.sourceModuleTypes;
            }
        }

        public bool SourceObjectsAsRows
        {
            get
            {
                return this.sourceObjectsAsRows;
            }
        }

        public Quantity SourceQuantity
        {
            get
            {
                return this.sourceQuantity;
            }

        }

        public List<Type> TargetModuleTypes
        {
            get
            {
                return this.targetModuleTypes;
            }
        }

        public Quantity TargetQuantity
        {
            get
            {
                return this.targetQuantity;
            }
        }

        public bool IsConnpackSupportACT 
        {
            get { return false; }
        }

        /// <summary>
        /// Returns false only when the navigator is set, the version text is non-empty and that
        /// text parses to a version of at least 1.6. For example, "1.6" or "2.0" gives false, while
        /// "1.5.9", an empty version or a null navigator gives true. Version text that cannot be
        /// parsed makes Version.Parse throw.
        /// </summary>
        public bool IsGooseGridSupportMoreConnections
        {
            get 
            {
                if (_nso != null && !string.IsNullOrEmpty(ConPackUtilities.ConPackUtilitiesRIO.GetIEDVersion(_nso)) && 
                    Version.Parse(ConPackUtilities.ConPackUtilitiesRIO.GetIEDVersion(_nso)) >= new Version("1.6"))
                    return false;
                else
                    return true;
            }
        }
        #endregion
        #region Private Variables
        //Module Types
        List<Type> targetModuleTypes = new List<Type>();
        /// <summary>
        /// The constructor always overwrites this with the caller's order.
        /// </summary>
        int gridOrder = 70;
        int gridVisibility = 0;
        /// <summary>
        /// These initial values are what a grid gets when its GridProperties lack the matching
        /// entry.
        /// </summary>
        string gridName = "Extra Grid";
        SMTGridType gridType = SMTGridType.OtherGrid;
        List<Type> sourceModuleTypes = new List<Type>();

        List<IEC61850DataType> sourceGooseDataTypes = new List<IEC61850DataType>();
        /// <summary>
        /// Without an Id property, each instance gets a new random ID, so the ID is not stable
        /// across builds.
        /// </summary>
        Guid gridID = Guid.NewGuid();
        bool isBinaryGrid = true;
        bool sourceObjectsAsRows = false;
        bool allowConnectToSelf = false;
        /// <summary>
        /// Both quantities are replaced only when the matching modules element has a quantity
        /// attribute.
        /// </summary>
        Quantity sourceQuantity = Quantity.Unlimited;
        Quantity targetQuantity = Quantity.Unlimited;
        SMTItemTextToDisplay displayMode = SMTItemTextToDisplay.FunctionalPath;
        bool isGlueEnabled = true;
        bool isInvFuncEnabled = true;
        ResourceManager resourceManager = null;
        IPCMNavigatorStructureObject _nso = null;
        #endregion Private Variables
    }
}
