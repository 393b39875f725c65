/*
 * Builds the type catalogue for one RIO device, such as enum lists, function block, hardware
 * module, variable, display and housing tables and an IED type descriptor, and exposes each
 * through a read-only property. InitializeTypeData drives the work: it records the navigator
 * object and kernel version, calls GetLocation to work out the definition and resource file paths,
 * loads the GUID storage document, reads the ConPack revision, and then runs a fixed chain of
 * builders, reporting progress as steps of 30. The properties hold null until that chain has run.
 * Its finally block drops the shared working tables so they do not outlive one initialization.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Xml.XPath;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Data;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public partial class CDSTypeDataDispatcherRIO : ProgressReportingDispatcher, IPCMCDSTypeData
    {
        /// <summary>
        /// Filled once by InitializeTypeData; until then every matching property returns null.
        /// </summary>
        private ITypeEnumList _analogInputTypeEnums;
        private ITypeEnumList _channelTypeEnums;
        private ITypeEnumList _connectionTypeEnums;
        private ITypeEnumList _dataTypeEnums;
        private ITypeEnumList _deviceTypeEnums;
        private ITypeEnumList _colourTypeEnums;
        private ITypeEnumList _displayNodeTypeEnums;
        private ITypeEnumList _displayPageTypeEnums;
        private ITypeEnumList _fontSizeEnums;
        private ITypeEnumList _functionCatEnums;
        private ITypeEnumList _functionTypeEnums;
        private ITypeEnumList _hwModuleTypeEnums;
        private ITypeEnumList _labelPositionTypeEnums;
        private ITypeEnumList _ledModeEnums;
        private ITypeEnumList _signalTypeEnums;
        private ITypeEnumList _transformerTypeEnums;
        private ITypeEnumList _displayTypeEnums;
        private ITypeEnumList _variableTypeEnums;
        private ITypeEnumList _unitTypeEnums;
        private ITypeEnumList _housingTypeEnums;
        private ITypeEnumList _hwModuleGroupEnums;
        private ITypeEnumList _displayFontTypeEnums;

        /// <summary>
        /// Keyed tables built during initialization and returned by reference, so a caller that
        /// changes a returned Hashtable changes the stored one. Function block types are protected
        /// and the rest private.
        /// </summary>
        protected Hashtable _functionBlockTypes;
        private Hashtable _hardwareModuleTypes;
        private Hashtable _variableTypes;
        private Hashtable _displayTypes;
        private Hashtable _housingTypes;

        private int _executionOrderCapability;

        private IIEDType _iedTypeDescriptor;
        private Hashtable _displayNodeTypes;
        /// <summary>
        /// Set by GetLocation to the ACT folder under the ConPack root; the GUID storage file path
        /// is built from it.
        /// </summary>
        private string _typeDefPath;

        #region const variables
        /// <summary>
        /// The ACT folder holds per-device files named by prefixing iedName, e.g.
        /// "RIO600ACTTypes.xml" and "RIO600Default.xml".
        /// </summary>
        private const string ACT_DESC_PATH = "ACT";
        private const string ACT_FILE_NAME = "ACTTypes.xml";
        private const string ACT_DEFAULT_NAME = "Default.xml";
        /// <summary>
        /// Split on the backslash into two segments so the ConPack version folder can be inserted
        /// between them when resource paths are built.
        /// </summary>
        private const string RESOURCE_FILE_PATH = @"Application Designs\Language Support";
        private const string IEDBITMAP_PATH = @"RIO600.bmp";
        private const string BIBITMAP_PATH = @"BI.bmp";
        private const string BOBITMAP_PATH = @"BO.bmp";
        private const string BICARDBITMAP_PATH = @"BI_module.bmp";
        private const string BOCARDBITMAP_PATH = @"BO.bmp";
        /// <summary>
        /// Stored directly in the ACT folder with no device prefix, so every device type that
        /// resolves to the same ConPack root shares this one file.
        /// </summary>
        private const string GUID_STORAGE_PATH = "TempGuidStorage.xml";
        #endregion
        private SclDocument typeDataDoc;
        #region Parser properties
        private string _fileName;
        private string _basicConfFilePath;
        private string _deviceConfFilePath;
        private string _resourceFilePath;
        private string _resourceFilePath_IEC;
        private string _resourceFilePath_ANSI;
        #endregion

        #region FunctionBlock properties
        private string _fnBlockName;
        private string _fnBlockCategory;
        private string _fnBlockDescription;
        private int _fnBlockType;
        private bool _timeDriven;
        private double _cycleTime;
        private int _maxNoInstances;
        private string _executionOrders;
        private string _fbVersion;
        private Guid _funcOID;
        private bool _isSystemFunc;
        private LogicType _logicType;
        private PCMDataVisibility _pcmDataVisibility;
        #endregion

        #region HardwareModule properties
        private string _hwModuleVersion;
        private IFunctionBlockType _hwModuleFuncType;
        private HWModuleGroup _hwModuleGroup;
        private string _hwModuleVariant;
        #endregion

        #region Variable properties
        private string _name;
        private int _dataType;
        private string _description;
        private int _displayOrder;
        private string _formatCaption;
        private int _type;
        private int _unitType;
        private int _visibility;
        #endregion

        private int _transformerType;
        private string _defaultValue;
        private bool _isConnectionMandatory;
        private int[] _allowedDataTypes;

        #region Signal properties
        private Guid _signalObjOid;
        private Direction _signalDirection;
        private Quantity _signalQuantity;
        private PCMDataVisibility _signalPcmDataVisibility;
        #endregion
        #region DisplayNode properties
        private int _disNoOfLEDs;
        private int _disType;
        private string _disName;
        private string _disDescription;
        private Guid _disTypeID;
        private int _disCharacterHeight;
        private int _disCharacterWidth;
        private int _disDisplayHeight;
        private int _disDisplayWidth;
        private int _disDisplayXOffset;
        private int _disDisplayYOffset;
        private int _disMeasCharHeight;
        private int _disMeasCharWidth;
        private int _disMeasMaxChars;
        private int _disMeasNameMaxChars;
        private int _disMeasUnitMaxChars;
        private int _disMeasValueMaxChars;
        private int _disSymbolSize;
        private int _disTextMaxChars;

        #endregion

        /// <summary>
        /// Virtual so a derived dispatcher can return a different identifier.
        /// </summary>
        public virtual string FunctionIdentifier
        {
            get { return "FD"; }
        }


        /// <summary>
        /// Either returns true after every builder has run or rethrows the first exception, so a
        /// false result is never returned. Each call rebuilds all catalogue fields from the given
        /// navigator object.
        /// </summary>
        public virtual bool InitializeTypeData(IPCMNavigatorStructureObject nso)
        {
            bool retVal = false;
            try
            {
                // Kept in a field for the builder methods that run later in this chain.
                iedNso = nso;
                //Parse kernel version
                if (iedNso != null && iedNso.Kernel != null)
                {
                    // The checks below only clear the two compatibility flags. For example, kernel
                    // 2.3 is not below 2.2, so the first flag keeps its value, but it is below
                    // 2.4, so the second flag is cleared.
                    _kernelVersion = iedNso.Kernel.PCMFrameVersion;
                    // Both flags keep their prior values when the kernel or navigator object is
                    // null.
                    if (_kernelVersion < new Version(2, 2))
                    {
                        //Leave the property as it is for PCM600 v2.1 and below versions.
                        _IFunctionBlockType_v2 = false;
                    }
                    if (_kernelVersion < new Version(2, 4))
                    {
                        //Leave the property as it is for PCM600 v2.3 and below versions.
                        _ISignalType_v4 = false;
                    }
                }

                // Must run before the load on the next line, because GetLocation is what sets
                // _xDocLoc to ACT\TempGuidStorage.xml.
                _fileName = GetLocation(nso);
                xDoc.Load(_xDocLoc);
                //Parse ConPack version
                if (nso.Dso.HasProperty("ConPackRevision"))
                {
                    //Parse ConPackRevision out of ConPackRevision property
                    //Convert with string comparison as ConPackRevision property type can be changed in different ConPack versions.
                    _connPackMajVersion = int.Parse((nso.Dso.GetPropertyValue("ConPackRevision")).ToString().Split('.')[0]);
                    // The major number comes from the text before the first dot, e.g. "1.3" gives
                    // 1. The full revision is parsed separately, and Version.Parse needs at least
                    // two parts, so a value such as "1" throws here. When the property is absent,
                    // both fields keep their earlier values.
                    _connPackRevision = Version.Parse(nso.Dso.GetPropertyValue("ConPackRevision").ToString());
                }
                //Parse HWModuleTypeEnums for HWModuleGroup classification later on.
                _hwModuleTypeEnums = GetHwModuleTypeEnums();
                // Each builder is followed by a progress event (step, 30). The step numbers are
                // fixed even when the optional step 2 is skipped.
                OnReportProgressEvent(1, 30);

                //Get supported FunctionBlocks for each HW module
                GetHWAssociatedFBList(nso);

                // Compares against the revision just parsed. If the ConPackRevision property was
                // absent, this uses whatever value _connPackRevision already held.
                if (_connPackRevision >= Version.Parse("1.2"))
                {
                    _functionTypeEnums = GetFunctionTypeEnums();
                    OnReportProgressEvent(2, 30);
                }
                _dataTypeEnums = GetDataTypeEnums();
                OnReportProgressEvent(3, 30);
                _functionBlockTypes = GetFunctionBlocks();
                OnReportProgressEvent(4, 30);
                _functionTypeEnums = GetFunctionTypeEnums();
                OnReportProgressEvent(5, 30);
                _analogInputTypeEnums = GetAnalogInputTypeEnums();
                OnReportProgressEvent(6, 30);
                _channelTypeEnums = GetChannelTypeEnums();
                OnReportProgressEvent(7, 30);
                _connectionTypeEnums = GetConnectionTypeEnums();
                OnReportProgressEvent(8, 30);
                _deviceTypeEnums = GetDeviceTypeEnums();
                OnReportProgressEvent(9, 30);
                _colourTypeEnums = GetColourTypeEnums();
                OnReportProgressEvent(10, 30);
                _displayNodeTypeEnums = GetDisplayNodeTypeEnums();
                OnReportProgressEvent(11, 30);
                _displayPageTypeEnums = GetDisplayPageTypeEnums();
                OnReportProgressEvent(12, 30);
                _displayTypes = GetDisplayTypes();
                OnReportProgressEvent(13, 30);
                _fontSizeEnums = GetFontSizeEnums();
                OnReportProgressEvent(14, 30);
                _functionCatEnums = GetFunctionCatEnums();
                OnReportProgressEvent(15, 30);
                _labelPositionTypeEnums = GetLabelPositionTypeEnums();
                OnReportProgressEvent(16, 30);
                _ledModeEnums = GetLedModeEnums();
                OnReportProgressEvent(17, 30);
                _signalTypeEnums = GetSignalTypeEnums();
                OnReportProgressEvent(18, 30);
                _transformerTypeEnums = GetTransformerTypeEnums();
                OnReportProgressEvent(19, 30);
                _displayTypeEnums = GetDisplayTypeEnums();
                OnReportProgressEvent(20, 30);
                // Unlike most builders, this one and GetIEDTypeDescriptor take the navigator
                // object directly.
                _hardwareModuleTypes = GetHardWareBlocks(nso);
                OnReportProgressEvent(21, 30);
                _variableTypeEnums = GetVariableTypeEnums();
                OnReportProgressEvent(22, 30);
                _variableTypes = GetVariableTypes();
                OnReportProgressEvent(23, 30);
                _unitTypeEnums = GetUnitTypeEnums();
                OnReportProgressEvent(24, 30);
                _iedTypeDescriptor = GetIEDTypeDescriptor(nso);
                OnReportProgressEvent(25, 30);
                _housingTypeEnums = GetHousingTypeEnums();
                OnReportProgressEvent(26, 30);
                _housingTypes = GetHousingTypes();
                OnReportProgressEvent(27, 30);
                _hwModuleGroupEnums = GetHWModuleGroupEnums();
                OnReportProgressEvent(28, 30);
                _displayFontTypeEnums = GetDisplayFontTypeEnums();
                OnReportProgressEvent(29, 30);
                _displayNodeTypes = GetDisplayNodeTypes();
                OnReportProgressEvent(30, 30);

                retVal = true;
            }
            catch (Exception)
            {
                // Rethrowing keeps the original stack trace. The finally block still runs first,
                // so the working tables are cleared on failure too.
                throw;
            }
            finally
            {
                // Clears the loaded GUID document and the intermediate mapping dictionaries after
                // success or failure, so only the catalogue fields survive initialization.
                xDoc = null;
                _hwModuleFunctionTypes = null;
                tempGuidDic = null;
                hwModuleTypeDic = null;
                lnHWModuleMapping = null;
                structureNumbering = null;
                funcStructureNumbering = null;
                detailedSignalNameMappings = null;
                detailedSignalDescMappings = null;
                missingFBDescs = null;
            }
            return retVal;
        }

        /// <summary>
        /// Each of these properties returns the field as it was last set by InitializeTypeData,
        /// with no lazy loading.
        /// </summary>
        public ITypeEnumList AnalogInputTypeEnums => _analogInputTypeEnums;

        public ITypeEnumList ChannelTypeEnums => _channelTypeEnums;

        public ITypeEnumList ColourTypeEnums => _colourTypeEnums;

        public ITypeEnumList ConnectionTypeEnums => _connectionTypeEnums;

        public ITypeEnumList DataTypeEnums => _dataTypeEnums;

        public ITypeEnumList DeviceTypeEnums => _deviceTypeEnums;

        public ITypeEnumList DisplayNodeTypeEnums => _displayNodeTypeEnums;

        public ITypeEnumList DisplayPageTypeEnums => _displayPageTypeEnums;

        public Hashtable DisplayTypes => _displayTypes;

        public ITypeEnumList FontSizeEnums => _fontSizeEnums;

        public Hashtable FunctionBlockTypes => _functionBlockTypes;

        public Hashtable HardwareModuleTypes => _hardwareModuleTypes;


        public ITypeEnumList FunctionCatEnums => _functionCatEnums;

        public ITypeEnumList FunctionTypeEnums => _functionTypeEnums;

        public ITypeEnumList HwModuleTypeEnums => _hwModuleTypeEnums;

        public ITypeEnumList LabelPositionTypeEnums => _labelPositionTypeEnums;

        public ITypeEnumList LEDModeEnums => _ledModeEnums;

        public ITypeEnumList SignalTypeEnums => _signalTypeEnums;


        public ITypeEnumList TransformerTypeEnums => _transformerTypeEnums;

        public ITypeEnumList DisplayTypeEnums => _displayTypeEnums;

        public ITypeEnumList VariableTypeEnums => _variableTypeEnums;

        public ITypeEnumList UnitTypeEnums => _unitTypeEnums;

        public Hashtable VariableTypes => _variableTypes;

        /// <summary>
        /// Nothing in InitializeTypeData assigns this value.
        /// </summary>
        public int ExecutionOrderCapability => _executionOrderCapability;

        public IIEDType IEDTypeDescriptor => _iedTypeDescriptor;

        public ITypeEnumList HousingTypeEnums => _housingTypeEnums;

        public Hashtable HousingTypes => _housingTypes;

        public ITypeEnumList HwModuleGroupEnums => _hwModuleGroupEnums;

        public ITypeEnumList DisplayFontTypeEnums => _displayFontTypeEnums;

        /// <summary>
        /// Returns the full path of the device's ACTTypes.xml, which becomes _fileName. Along the
        /// way it sets iedName, the ACT folder, the default and device configuration paths, the
        /// GUID storage path, the ConPack version and the three resource paths. Failures are
        /// reported as tool messages rather than thrown, so callers may get an empty or partly
        /// built result.
        /// </summary>
        private string GetLocation(IPCMNavigatorStructureObject nso)
        {
            string retVal = string.Empty;
            iedName = string.Empty;
            try
            {
                // Takes the first three characters of the object type name, e.g. "XYZ615" gives
                // "XYZ". A name shorter than three characters throws here; the catch below logs it
                // and iedName stays empty.
                iedName = nso.PCMObjectType.Name.Substring(0, 3);
                // RIO names keep the whole type name instead, e.g. "RIO600" stays "RIO600", so the
                // files become RIO600ACTTypes.xml and RIO600Default.xml.
                if (nso.PCMObjectType.Name.StartsWith("RIO"))
                {
                    iedName = nso.PCMObjectType.Name;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage($"GetLocation : {e.Message}", Utility.Logging.Category.ToolProgramming);
            }

            try
            {
                if (nso != null)
                {
                    _typeDefPath = Path.Combine(GetConPackRootDirectory(nso), ACT_DESC_PATH);
                    _basicConfFilePath = Path.Combine(Path.Combine(GetConPackRootDirectory(nso), ACT_DESC_PATH), $@"{iedName}{ACT_DEFAULT_NAME}");
                    retVal = Path.Combine(Path.Combine(GetConPackRootDirectory(nso), ACT_DESC_PATH), $@"{iedName}{ACT_FILE_NAME}");
                    _deviceConfFilePath = ConPackUtilitiesRIO.GetADFilePath(nso);
                    _xDocLoc = Path.Combine(_typeDefPath, GUID_STORAGE_PATH);
                    // Supplies the ConPack version folder. When it is null, the resource paths and
                    // _connpackVersion keep their earlier values.
                    OrderCodeVersionInfo orderCodeVersionInfo = ConPackUtilitiesRIO.GetOrderCodeVersionInfo(nso);
                    if (orderCodeVersionInfo != null)
                    {
                        string[] resPath = RESOURCE_FILE_PATH.Split('\\');
                        _connpackVersion = orderCodeVersionInfo.ConPack_Version;
                        // Resolves to <root>\Application Designs\<ConPack version>\Language
                        // Support\<language>\IEC61850\ad.resources. The IEC and ANSI variants
                        // below differ only in the standard folder and are stored without checking
                        // that they exist.
                        _resourceFilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(nso), resPath[0]), orderCodeVersionInfo.ConPack_Version), resPath[1]), ConPackUtilitiesRIO.GetLanguage(nso)), "IEC61850"), "ad.resources");
                        _resourceFilePath_IEC = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(nso), resPath[0]), orderCodeVersionInfo.ConPack_Version), resPath[1]), ConPackUtilitiesRIO.GetLanguage(nso)), "IEC"), "ad.resources");
                        _resourceFilePath_ANSI = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(nso), resPath[0]), orderCodeVersionInfo.ConPack_Version), resPath[1]), ConPackUtilitiesRIO.GetLanguage(nso)), "ANSI"), "ad.resources");
                    }
                    // Fallback order when the IEC61850 file is missing: the same language with the
                    // IEC folder, then English with the standard from GetStandard, then English
                    // with IEC. The last candidate is kept whether or not it exists.
                    if (!File.Exists(_resourceFilePath))
                    {
                        // Guards the fallbacks because each needs the ConPack version. Without
                        // order code info, a missing file leaves _resourceFilePath as it was.
                        if (orderCodeVersionInfo != null)
                        {
                            string[] resPath = RESOURCE_FILE_PATH.Split('\\');
                            _resourceFilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(nso), resPath[0]), orderCodeVersionInfo.ConPack_Version), resPath[1]), ConPackUtilitiesRIO.GetLanguage(nso)), "IEC"), "ad.resources");
                            if (!File.Exists(_resourceFilePath))
                            {
                                _resourceFilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(nso), resPath[0]), orderCodeVersionInfo.ConPack_Version), resPath[1]), "EN"), ConPackUtilitiesRIO.GetStandard(nso)), "ad.resources");
                                if (!File.Exists(_resourceFilePath))
                                {
                                    _resourceFilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(nso), resPath[0]), orderCodeVersionInfo.ConPack_Version), resPath[1]), "EN"), "IEC"), "ad.resources");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure after some assignments leaves those fields set. The return value stays
                // empty if the exception came before the ACTTypes path was assigned.
                new PCMToolMessage($"GetLocation : {e.Message}", Utility.Logging.Category.ToolProgramming);
            }
            return retVal;
        }
    }
}
