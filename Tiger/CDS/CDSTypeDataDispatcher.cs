/*
 * Builds the type catalogues for one IED from its connectivity package files and caches them in
 * fields, which the read-only properties then return. InitializeTypeData must run first. It stores
 * the navigator object and clears version flags based on the frame version. It then resolves all
 * file paths through GetLocation, loads the GUID storage XML and fills each catalogue through the
 * Get... methods in a fixed order. The working document and mapping dictionaries used during
 * loading are released in its finally block, whether loading succeeds or fails.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using System.Xml.XPath;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
	public partial class CDSTypeDataDispatcher : IPCMCDSTypeData
	{
		private const string ACT_DESC_PATH = "ACT";
		private const string ACT_FILE_NAME = "ACTTypes.xml";
		private const string ACT_DEFAULT_NAME = "Default.xml";
		/// <summary>
		/// Two folder names joined by a backslash; GetLocation inserts the package version folder
		/// between them, giving root\Application Designs\&lt;version&gt;\Language Support.
		/// </summary>
		private const string RESOURCE_FILE_PATH = "Application Designs" + @"\" + "Language Support";

		/// <summary>
		/// BOBITMAP_PATH and BOCARDBITMAP_PATH hold the same file name.
		/// </summary>
		private const string IEDBITMAP_PATH = "Tiger.bmp";
		private const string BIBITMAP_PATH = "BI.bmp";
		private const string BOBITMAP_PATH = "BO.bmp";
		private const string BICARDBITMAP_PATH = "BI_module.bmp";
		private const string BOCARDBITMAP_PATH = "BO.bmp";

		/// <summary>
		/// Combined with _typeDefPath in GetLocation to form _xDocLoc, which InitializeTypeData
		/// loads into xDoc.
		/// </summary>
		private const string GUID_STORAGE_PATH = "TempGuidStorage.xml";		

		// Fields belonging to the interface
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
        
		private Hashtable _functionBlockTypes;
		private Hashtable _hardwareModuleTypes;
		private Hashtable _variableTypes;
		private Hashtable _displayTypes;
		private Hashtable _housingTypes;

		private int _executionOrderCapability;
		private IIEDType _iedTypeDescriptor; 
		private System.Collections.Hashtable _displayNodeTypes;

		// Fields for function type property data temporary workaround
		private string _typeDefPath;
		/// <summary>
		/// Holds the IED types file path that GetLocation returns, e.g.
		/// &lt;root&gt;\ACT\XYZACTTypes.xml for iedName "XYZ".
		/// </summary>
		private string _fileName;
		private string _basicConfFilePath;
		private string _deviceConfFilePath;
		/// <summary>
		/// The resource file finally chosen after GetLocation's language and standard fallbacks;
		/// the IEC and ANSI variants below are set without checking that the file exists.
		/// </summary>
		private string _resourceFilePath;
		private string _resourceFilePath_IEC;
		private string _resourceFilePath_ANSI;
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

		private string _hwModuleVersion;
		private IFunctionBlockType _hwModuleFuncType;
		private HWModuleGroup _hwModuleGroup;
		private string _hwModuleVariant;

		private string _name;
		private int _dataType;
		private string _description;
		private int _displayOrder;
		private string _formatCaption;
		private int _type;
		private int _unitType;
		private int _visibility;
		private int _transformerType;
		private string _defaultValue;
		private bool _isConnectionMandatory;
		private int[] _allowedDataTypes;

		/// <summary>
		/// Signal specific data
		/// </summary>
		private Guid _signalObjOid;
		private Direction _signalDirection;
		private Quantity _signalQuantity;
		private PCMDataVisibility _signalPcmDataVisibility;

		/// <summary>
		/// Display specific data
		/// </summary>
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

		/// <summary>
		/// A fixed identifier; being virtual, a derived dispatcher can return its own.
		/// </summary>
		public virtual string FunctionIdentifier
		{
			get
			{
				return "FD";
			}
		}

		#region IPCMCDSTypeData Members

		/// <summary>
		/// Returns true only when every step completes; any failure is rethrown rather than
		/// reported as false. Catalogues filled before a failure stay in their fields.
		/// </summary>
		public virtual bool InitializeTypeData(IPCMNavigatorStructureObject nso)
		{
			bool result = false;
			try
			{
				iedNso = nso;
				Version v = null;
				if (iedNso != null && iedNso.Kernel != null)
				{
					v = iedNso.Kernel.PCMFrameVersion;
					// Both parts are compared separately: 2.1 and 1.0 clear the flag, but 2.2 and
					// 1.5 do not, since their minor part exceeds 1.
					if (v.Major <= 2 && v.Minor <= 1)
					{
						_IFunctionBlockType_v2 = false;
					}
					if (v.Major <= 2 && v.Minor <= 3)
					{
						_ISignalType_v3 = false;
					}
				}
				// Must precede xDoc.Load, because GetLocation sets _xDocLoc as well as the
				// resource file paths the later lookups read.
				_fileName = this.GetLocation(nso);
				// A null resolver stops the load from fetching external DTDs or entities
				// referenced by the XML.
				xDoc.XmlResolver = null;
				xDoc.Load(_xDocLoc);
				if (nso.Dso.HasProperty("ConPackRevision"))
				{
					// Keeps only the text before the first dot, so a revision of "3.2.1" gives 3.
					// A non-numeric leading part makes int.Parse throw, which reaches the catch
					// below.
					_connPackMajVersion = int.Parse(nso.Dso.GetPropertyValue("ConPackRevision").ToString().Split('.')[0]);
				}
				// These lookups run while xDoc and the working dictionaries still hold data, and
				// they are cleared in finally. Any new lookup that needs them must be added in
				// this block, not after initialization.
				_hwModuleTypeEnums = this.GetHwModuleTypeEnums();
				_functionBlockTypes = this.GetFunctionBlocks();
				_analogInputTypeEnums = this.GetAnalogInputTypeEnums();
				_channelTypeEnums = this.GetChannelTypeEnums();
				_connectionTypeEnums = this.GetConnectionTypeEnums();
				_dataTypeEnums = this.GetDataTypeEnums();
				_deviceTypeEnums = this.GetDeviceTypeEnums();
				_colourTypeEnums = this.GetColourTypeEnums();
				_displayNodeTypeEnums = this.GetDisplayNodeTypeEnums();
				_displayPageTypeEnums = this.GetDisplayPageTypeEnums();
				_displayTypes = this.GetDisplayTypes();
				_fontSizeEnums = this.GetFontSizeEnums();
				_functionCatEnums = this.GetFunctionCatEnums();

				_functionTypeEnums = this.GetFunctionTypeEnums();
				_labelPositionTypeEnums = this.GetLabelPositionTypeEnums();
				_ledModeEnums = this.GetLedModeEnums();
				_signalTypeEnums = this.GetSignalTypeEnums();
				_transformerTypeEnums = this.GetTransformerTypeEnums();
				_displayTypeEnums = this.GetDisplayTypeEnums();

				// Unlike the other lookups, hardware blocks and the IED descriptor take the
				// navigator object as an argument.
				_hardwareModuleTypes = this.GetHardWareBlocks(nso);

				_variableTypeEnums = this.GetVariableTypeEnums();
				_variableTypes = this.GetVariableTypes();

				_unitTypeEnums = this.GetUnitTypeEnums();
				_iedTypeDescriptor = this.GetIEDTypeDescriptor(nso);

				_housingTypeEnums = this.GetHousingTypeEnums();
				_housingTypes = this.GetHousingTypes();

				_hwModuleGroupEnums = this.GetHWModuleGroupEnums();
				_displayFontTypeEnums = this.GetDisplayFontTypeEnums();

				//Function blocks with HMI representations:
				this._displayNodeTypes = this.GetDisplayNodeTypes();


				result = true;
			}
			catch (Exception exc)
			{
				// The new exception copies the message and the caught exception's inner exception,
				// not the caught exception itself, so its type and stack trace are lost.
				throw new Exception(exc.Message, exc.InnerException);
			}
			finally
			{
				// Releases the loading-time working state on both success and failure; after this,
				// only the cached catalogue fields remain.
				xDoc = null;
				_hwModuleFunctionTypes = null;
				tempGuidDic = null;
				hwModuleTypeDic = null;
				lnHWModuleMapping = null;
				structureNumbering = null;
				funcStructureNumbering = null;
				detailedSignalNameMappings = null;
				detailedSignalDescMappings = null;
				_namesToCategories = null;
				_nameMappings = null;
				_nameMappings_ansi = null;
				_nameMappings_iec = null;
				_descMappings = null;
				_namesToStructures = null;
				missingFBDescs = null;
				_appIDCycleTimeList = null;
				_funcTaskMappings = null;
				_invalidHWList = null;
			}
			return result;
		}

		/// <summary>
		/// Each of these properties returns null until InitializeTypeData has assigned its field.
		/// </summary>
		public ITypeEnumList AnalogInputTypeEnums
		{
			get
			{
				return _analogInputTypeEnums;
			}
		}

		public ITypeEnumList ChannelTypeEnums
		{
			get
			{
				return _channelTypeEnums;
			}
		}

		public ITypeEnumList ColourTypeEnums
		{
			get
			{
				return _colourTypeEnums;
			}
		}

		public ITypeEnumList ConnectionTypeEnums
		{
			get
			{
				return _connectionTypeEnums;
			}
		}

		public ITypeEnumList DataTypeEnums
		{
			get
			{
				return _dataTypeEnums;
			}
		}

		public ITypeEnumList DeviceTypeEnums
		{
			get
			{
				return _deviceTypeEnums;
			}
		}

		public ITypeEnumList DisplayNodeTypeEnums
		{
			get
			{
				return _displayNodeTypeEnums;
			}
		}

		public ITypeEnumList DisplayPageTypeEnums
		{
			get
			{
				return _displayPageTypeEnums;
			}
		}

		public Hashtable DisplayTypes
		{
			get
			{
				return _displayTypes;
			}
		}

		public ITypeEnumList FontSizeEnums
		{
			get
			{
				return _fontSizeEnums;
			}
		}

		public Hashtable FunctionBlockTypes
		{
			get
			{
				return _functionBlockTypes;
			}
		}

		public Hashtable HardwareModuleTypes
		{
			get
			{
				return _hardwareModuleTypes;
			}
		}

		public ITypeEnumList FunctionCatEnums
		{
			get
			{
				return _functionCatEnums;
			}
		}

		public ITypeEnumList FunctionTypeEnums
		{
			get
			{
				return _functionTypeEnums;
			}
		}

		public ITypeEnumList HwModuleTypeEnums
		{
			get
			{
				return _hwModuleTypeEnums;
			}
		}

		public ITypeEnumList LabelPositionTypeEnums
		{
			get
			{
				return _labelPositionTypeEnums;
			}
		}

		public ITypeEnumList LEDModeEnums
		{
			get
			{
				return _ledModeEnums;
			}
		}

		public ITypeEnumList SignalTypeEnums
		{
			get
			{
				return _signalTypeEnums;
			}
		}

		public ITypeEnumList TransformerTypeEnums
		{
			get
			{
				return _transformerTypeEnums;
			}
		}

		public ITypeEnumList DisplayTypeEnums
		{
			get
			{
				return _displayTypeEnums;
			}
		}

		public ITypeEnumList VariableTypeEnums
		{
			get
			{
				return _variableTypeEnums;
			}
		}

		public ITypeEnumList UnitTypeEnums
		{
			get
			{
				return _unitTypeEnums;
			}
		}

		public Hashtable VariableTypes
		{
			get
			{
				return _variableTypes;
			}
		}

		public int ExecutionOrderCapability
		{
			get
			{
				return _executionOrderCapability;
			}
		}

		public IIEDType IEDTypeDescriptor
		{
			get
			{
				return _iedTypeDescriptor;
			}
		}

		public ITypeEnumList HousingTypeEnums
		{
			get
			{
				return this._housingTypeEnums;
			}
		}

		public Hashtable HousingTypes
		{
			get
			{
				return this._housingTypes;
			}
		}

		public ITypeEnumList HwModuleGroupEnums
		{
			get
			{
				return this._hwModuleGroupEnums;
			}
		}

		public ITypeEnumList DisplayFontTypeEnums
		{
			get
			{
				return this._displayFontTypeEnums;
			}
		}

		#endregion

		// This method fetches the ANSI/IEC toggle
		private static bool IsAnsi(IPCMNavigatorStructureObject nso)
		{
			// Resolves the IED-level descriptor first, so calling it on a child object reads the
			// IED's ANSI/IEC setting.
			return GetPropertyDescriptor(nso).IsAnsi();
		}

		private static IPropertyDescriptor GetPropertyDescriptor(IPCMNavigatorStructureObject nso)
		{
			// Climbs the parent chain until it reaches an IED object; if the chain runs out first,
			// it throws instead of returning a descriptor.
			while (nso.PCMObjectType.Type != ObjectType.IED)
			{
				nso = nso.GetParent();
				if (nso == null)
				{
					throw new System.ApplicationException("Invalid nso");
				}
			}
			// An explicit cast throws InvalidCastException when the object type does not implement
			// IPropertyDescriptorBroker.
			IPropertyDescriptorBroker propertyDescriptorBroker = (IPropertyDescriptorBroker)nso.PCMObjectType;
			if (propertyDescriptorBroker == null)
			{
				throw new System.ApplicationException("PCMObjectType needs to implement IPropertyDescriptorBroker");
			}
			return propertyDescriptorBroker.GetDescriptor();
		}
        
		/// <summary>
		/// Sets iedName, _typeDefPath, _basicConfFilePath, _deviceConfFilePath, _xDocLoc and the
		/// resource paths as side effects, and returns the IED types file path. On any exception it
		/// returns whatever was reached, an empty string if the types path was not yet set.
		/// </summary>
		private string GetLocation(IPCMNavigatorStructureObject nso)
		{
			string result = string.Empty;
            iedName = String.Empty;

            try
            {
                // Uses the first three characters of the type name, e.g. "XYZ650" gives "XYZ", but
                // names starting with "Tig" keep the full name. A name shorter than three
                // characters throws, and the empty catch leaves iedName empty, so the file names
                // lose their prefix.
                iedName = nso.PCMObjectType.Name.Substring(0, 3);
                if(nso.PCMObjectType.Name.StartsWith("Tig")) iedName = nso.PCMObjectType.Name;
            }
            catch {}
			try
			{
				// A null nso skips all path building, leaving the result as an empty string.
				if (nso != null)
				{
					// Path to folder containing "ACT\ACTTypes.xml"
					_typeDefPath = Path.Combine(GetConPackRootDirectory(nso), ACT_DESC_PATH);
					// Path to an XML file containing the user's latest ACT Tool settings, like panel sizes (important on large screens)
					_basicConfFilePath = Path.Combine(Path.Combine(GetConPackRootDirectory(nso), ACT_DESC_PATH), iedName + ACT_DEFAULT_NAME);
					// Path to a file where function block names are stored with definition files and description IDs
					
                    result = Path.Combine(Path.Combine(GetConPackRootDirectory(nso), ACT_DESC_PATH), iedName + ACT_FILE_NAME);
					// Path to the AD-System instance files
					_deviceConfFilePath = ConPackUtilities.ConPackUtilities.GetADFilePath(nso);
					// Path to the temporary GUID storage
					_xDocLoc = Path.Combine(_typeDefPath, GUID_STORAGE_PATH);
					// When this is null, the three resource paths are not built here, and only the
					// fallback block below can still reach IsAnsi.
					ConPackUtilities.OrderCodeVersionInfo orderCodeVersionInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(nso);
					string iecANSIFolderName;
					string[] resFilePathStringSplit;
					if (orderCodeVersionInfo != null)
					{
						// RESOURCE_FILE_PATH is built with a backslash; the split gives its two parts.
						resFilePathStringSplit = RESOURCE_FILE_PATH.Split('\\');
						_connpackVersion = orderCodeVersionInfo.ConPack_Version;
						// Example: root\Application Designs\<version>\Language
						// Support\<language>\IEC61850\ad.resources; the two below differ only in
						// the IEC or ANSI folder.
						_resourceFilePath = 
							Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(nso), 
							resFilePathStringSplit[0]), orderCodeVersionInfo.ConPack_Version), resFilePathStringSplit[1]),
							ConPackUtilities.ConPackUtilities.GetLanguage(nso)), "IEC61850"), "ad.resources");

						_resourceFilePath_IEC = 
							Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(nso),
							resFilePathStringSplit[0]), orderCodeVersionInfo.ConPack_Version), resFilePathStringSplit[1]),
							ConPackUtilities.ConPackUtilities.GetLanguage(nso)), "IEC"), "ad.resources");

						_resourceFilePath_ANSI =
							Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(nso),
							resFilePathStringSplit[0]), orderCodeVersionInfo.ConPack_Version), resFilePathStringSplit[1]),
							ConPackUtilities.ConPackUtilities.GetLanguage(nso)), "ANSI"), "ad.resources");
					}
					// Fallback order: language with IEC61850, then language with the IED's ANSI or
					// IEC folder, then EN with GetStandard, then EN with the ANSI or IEC folder.
					// The last candidate is kept even if it does not exist.
					if (!File.Exists(_resourceFilePath))
					{
						// Attempt to find the resource file for a different language.
						iecANSIFolderName = IsAnsi(nso) ? "ANSI" : "IEC";
						if (orderCodeVersionInfo != null)
						{
							resFilePathStringSplit = RESOURCE_FILE_PATH.Split('\\');
							_resourceFilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(
								Path.Combine(Path.Combine(GetConPackRootDirectory(nso), resFilePathStringSplit[0]),
								orderCodeVersionInfo.ConPack_Version), resFilePathStringSplit[1]),
								ConPackUtilities.ConPackUtilities.GetLanguage(nso)), iecANSIFolderName), "ad.resources");
							if (!File.Exists(_resourceFilePath))
							{
								// Attempt to find the resource file for a different standard and language.
								_resourceFilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(
									Path.Combine(Path.Combine(GetConPackRootDirectory(nso), resFilePathStringSplit[0]),
									orderCodeVersionInfo.ConPack_Version), resFilePathStringSplit[1]),
									"EN"), ConPackUtilities.ConPackUtilities.GetStandard(nso)), "ad.resources");
								if (!File.Exists(_resourceFilePath))
								{
									// Attempt to find the resource file for a different language and the same standard.
									_resourceFilePath = Path.Combine(Path.Combine(Path.Combine(
										Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(nso), resFilePathStringSplit[0]),
										orderCodeVersionInfo.ConPack_Version), resFilePathStringSplit[1]),
										"EN"), iecANSIFolderName), "ad.resources");
								}
							}
						}
						
					}
				}
			}
            catch { }

			// InitializeTypeData stores this value in _fileName.
			return result;
		}
	}
}
