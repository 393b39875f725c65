/*
 * Builds the RIO type descriptors that the dispatcher hands out, by reading XML type-definition
 * files under _typeDefPath. It produces the IED type, display types with their fonts, housing
 * types with slot configurations, display node types linked to function block types, and a set of
 * index/GUID/value enum lists. Each reader builds its file path by combining _typeDefPath with a
 * fixed file name, so _typeDefPath must be set first; only GetIEDTypeDescriptor checks it and
 * calls GetLocation when it is empty. The readers also share class state: GetDisplayTypes
 * overwrites the _dis* fields, and GetIEDTypeDescriptor sets _type, _name, _description and
 * _executionOrderCapability. The housing and node-type readers look up entries in
 * _hardwareModuleTypes and _functionBlockTypes, so those tables must already be filled. Most
 * attributes are read without null checks, so a missing required attribute throws instead of being
 * skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public partial class CDSTypeDataDispatcherRIO : ProgressReportingDispatcher, IPCMCDSTypeData
    {
        /// <summary>
        /// Gets the type descriptor for this IED.
        /// </summary>
        /// <returns>Returns an IEDType object that has information about this IED.</returns>
        private IIEDType GetIEDTypeDescriptor(IPCMNavigatorStructureObject nso)
        {
            IEDType ied;
            XmlNodeList typeNodes;
            string bitmapPath = "";
            // Starts as a fresh random GUID so that, when no DeviceTypes.xml entry matches, the
            // descriptor still gets a non-empty id; the error messages below report this fallback
            // value.
            Guid type = Guid.NewGuid();
            bool foundGuid = false;
            //Need to get hw type files, we need the .\ Type Files\Control\RIO600 path
            if (String.IsNullOrEmpty(_typeDefPath))
            { GetLocation(nso); }
            // The bitmap folder sits beside the type-definition folder: for a _typeDefPath ending
            // in …\Control\RIO600, GetParent yields …\Control, and IEDBITMAP_PATH is appended to
            // that.
            bitmapPath = Path.Combine(Directory.GetParent(_typeDefPath).FullName, IEDBITMAP_PATH);

            //Build the device type specific paths
            string deviceTypesPath = Path.Combine(_typeDefPath, "DeviceTypes.xml");

            //Fetch IED type GUID from DeviceTypes.xml. We need to look for a node value = nso.PCMObjectType.Name
            typeNodes = XMLHandler.GetXPathNodes(deviceTypesPath, "/EnumDefinition/EnumNode");
            // The loop has no break, so if several EnumNode entries match the object type name,
            // the TypeId of the last one wins.
            foreach (XmlNode iedTypeNode in typeNodes)
            {
                // Matching ignores case, so a Value of "abc" matches a type named "ABC". An
                // EnumNode without a Value attribute throws NullReferenceException.
                if (String.Compare(iedTypeNode.Attributes["Value"].Value, nso.PCMObjectType.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // TypeId must be GUID text, or the Guid constructor throws FormatException and
                    // no descriptor is returned.
                    type = new Guid(iedTypeNode.Attributes["TypeId"].Value);
                    foundGuid = true;
                }
            }
            // A missing match is reported but not fatal: the descriptor is built with the random
            // GUID, which differs on every call.
            if (!foundGuid)
            {
                new PCMToolMessage("Could not find type id for " + nso.PCMObjectType.Name + ".", Category.Error);
                new PCMToolMessage("Created random Guid: " + type.ToString(), Category.Error);
            }
            // These are shared class fields and are overwritten on every call; _type is set to 0
            // whatever the device.
            _type = 0;
            _description = nso.PCMObjectType.Description;
            _name = nso.PCMObjectType.Name;
            ied = new IEDType(type, _type, _name, _description, this, bitmapPath, "", false);
            // Set after the IEDType is constructed, so this value is not among the arguments the
            // descriptor received.
            _executionOrderCapability = 4;
            return ied;
        }

        /// <summary>
        /// Gets the display type descriptors for this IED.
        /// </summary>
        /// <returns>Returns a Hastable with IDisplayTypes objects that have information about this IED display types.</returns>
        private Hashtable GetDisplayTypes()
        {
            Hashtable dispTypes = new Hashtable();
            XmlNodeList dispNodes;
            string newFilePath = string.Empty;
            XmlNodeList dispFontNodes = null;
            List<DisplayFontType> displayFontTypes = new List<DisplayFontType>();
            DisplayFontType displayFontType = null;
            string fileName = string.Empty;
            string dispFontPath = string.Empty;
            string dispFontDesc = string.Empty;
            string dispFontName = string.Empty;
            int dispFontId = 0;
            int dispFontType = 0;
            Guid dispFontTypeID = Guid.Empty;

            // Any failure inside this block raises one generic error message and is then rethrown
            // by the bare throw, which keeps the original stack. The failure can be a file load, a
            // missing attribute, int.Parse, a Guid parse or a duplicate key. Callers therefore
            // still see the exception and never get a partial table.
            try
            {
                //Build the display type specific paths
                string displayTypesPath = Path.Combine(_typeDefPath, "DisplayTypesHash.xml");

                //Fetch Display Type info from DisplayTypesHash.xml
                dispNodes = XMLHandler.GetXPathNodes(displayTypesPath, "/DisplayTypes/DisplayType");
	    	    // GetDirectoryName drops the last segment of _typeDefPath. Each LHMIFontsPath is
	    	    // therefore resolved against the parent of the type-definition folder, not the
	    	    // folder itself.
	    	    newFilePath = System.IO.Path.GetDirectoryName(_typeDefPath);
                foreach (XmlNode typeNode in dispNodes)
                {
                    // Each attribute is stored in a _dis* class field rather than a local, so
                    // after the loop these fields still hold the values of the last DisplayType
                    // read. Every attribute listed here is required.
                    _disName = typeNode.Attributes["Name"].Value;
                    _disTypeID = new Guid(typeNode.Attributes["TypeID"].Value);
                    _disNoOfLEDs = int.Parse(typeNode.Attributes["NoOfLEDs"].Value);
                    _disDescription = typeNode.Attributes["Description"].Value;
                    _disType = int.Parse(typeNode.Attributes["Type"].Value);
                    _disCharacterHeight = int.Parse(typeNode.Attributes["CharacterHeight"].Value);
                    _disCharacterWidth = int.Parse(typeNode.Attributes["CharacterWidth"].Value);
                    _disDisplayHeight = int.Parse(typeNode.Attributes["DisplayHeight"].Value);
                    _disDisplayWidth = int.Parse(typeNode.Attributes["DisplayWidth"].Value);
                    _disDisplayXOffset = int.Parse(typeNode.Attributes["DisplayXOffset"].Value);
                    _disDisplayYOffset = int.Parse(typeNode.Attributes["DisplayYOffset"].Value);
                    _disMeasCharHeight = int.Parse(typeNode.Attributes["MeasCharHeight"].Value);
                    // The attribute names mix the "Meas" and "Measure" prefixes (MeasCharHeight
                    // beside MeasureCharWidth), and the XML must use exactly these spellings
                    // because attribute names are case- and text-exact.
                    _disMeasCharWidth = int.Parse(typeNode.Attributes["MeasureCharWidth"].Value);
                    _disMeasMaxChars = int.Parse(typeNode.Attributes["MeasureMaxChars"].Value);
                    _disMeasNameMaxChars = int.Parse(typeNode.Attributes["MeasureNameMaxChars"].Value);
                    _disMeasUnitMaxChars = int.Parse(typeNode.Attributes["MeasureUnitMaxChars"].Value);
                    _disMeasValueMaxChars = int.Parse(typeNode.Attributes["MeasValueMaxChars"].Value);
                    _disSymbolSize = int.Parse(typeNode.Attributes["SymbolSize"].Value);
                    _disTextMaxChars = int.Parse(typeNode.Attributes["TextMaxChars"].Value);
                    DisplayType disp;
                    // Reset for each display type so that fonts collected for one display are not
                    // carried into the next.
                    displayFontTypes = new List<DisplayFontType>();
                    if (typeNode.HasChildNodes)
                    {
                        // The expression starts with //, so it searches the whole document by the
                        // Name attribute rather than only below typeNode. It collects every
                        // DisplayFontType under any DisplayType carrying this Name.
                        dispFontNodes = typeNode.SelectNodes("//DisplayType[@Name='" + _disName + "']/DisplayFontTypes/DisplayFontType");
                        if (dispFontNodes != null)
                        {
                            // LHMIFontsPath is read only when the display type has child nodes.
                            // Each font file name is combined onto it, so a folder "…\Fonts" and a
                            // FileName of "a.fnt" give "…\Fonts\a.fnt".
                            dispFontPath = System.IO.Path.Combine(newFilePath, typeNode.Attributes["LHMIFontsPath"].Value);
                            foreach (XmlNode dispFontNode in dispFontNodes)
                            {
                                fileName = Path.Combine(dispFontPath, dispFontNode.Attributes["FileName"].Value);
                                dispFontId = int.Parse(dispFontNode.Attributes["FontID"].Value);
                                dispFontType = int.Parse(dispFontNode.Attributes["Type"].Value);
                                dispFontDesc = dispFontNode.Attributes["Description"].Value;
                                dispFontName = dispFontNode.Attributes["Name"].Value;
                                dispFontTypeID = new Guid(dispFontNode.Attributes["TypeID"].Value);
                                // The Type integer is cast straight to LHMIFontType, and C# does
                                // not check that the value is a defined member, so any integer
                                // passes this line.
                                LHMIFontType fontType = (LHMIFontType)dispFontType;
                                displayFontType = new DisplayFontType(fileName, dispFontId, dispFontType, dispFontDesc, dispFontName, this, dispFontTypeID, fontType, dispFontName, false);
                                displayFontTypes.Add(displayFontType);
                            }
                        }
                    }
                    // All dimensions and character limits come from the fields set above. ToArray
                    // copies the font list, so later changes to displayFontTypes do not reach this
                    // descriptor.
                    disp = new DisplayType(this, _disTypeID, _disName, _disDescription, _disCharacterHeight,
                        _disCharacterWidth, _disDisplayHeight, _disDisplayWidth, _disDisplayXOffset,
                        _disDisplayYOffset, _disMeasCharHeight, _disMeasCharWidth, _disMeasMaxChars, _disMeasNameMaxChars,
                        _disMeasUnitMaxChars, _disMeasValueMaxChars, _disNoOfLEDs, _disSymbolSize, _disTextMaxChars, _disType, "", false, displayFontTypes.ToArray());
                    // Keyed by the display's TypeID Guid; a repeated TypeID makes Hashtable.Add
                    // throw ArgumentException, which the catch logs and rethrows.
                    dispTypes.Add(_disTypeID, disp);
                    
                }
            }
            catch (Exception)
            {
                new PCMToolMessage("Could not get GDE display type data", Category.Error);
                throw;
            }
            return dispTypes;
        }

        /// <summary>
        /// Gets the display node type names for display signals
        /// </summary>
        /// <returns>Returns a list of internal node type names so that 
        /// signals which are only visible within these nodes... can be 
        /// identified correctly</returns>
        private List<string> GetDisplayNodeTypeSignalNames()
        {
            // Collects each distinct Signal Name across all node types, in the order it is first
            // seen in the document.
            List<string> dispNodeTypeNames = new List<string>();

            //Fetch Node Type info from NodeTypeHash.xml
            XmlDocument xmlDoc = new XmlDocument();
            // Load throws if NodeTypeHash.xml is missing or not well-formed; there is no catch
            // here, so the exception reaches the caller.
            xmlDoc.Load(Path.Combine(_typeDefPath, "NodeTypeHash.xml"));
            XmlNodeList dispSignalNodes = XMLHandler.GetXPathNodes(xmlDoc, "/NodeTypes/NodeType/Signal");

            foreach (XmlNode typeNode in dispSignalNodes)
            {
                // List.Contains scans linearly, so removing duplicates costs time quadratic in the
                // number of Signal nodes. A Signal without a Name attribute throws
                // NullReferenceException.
                if (!dispNodeTypeNames.Contains(typeNode.Attributes["Name"].Value))
                {
                    dispNodeTypeNames.Add(typeNode.Attributes["Name"].Value);
                }
            }
            // Only releases the local reference; the returned list keeps no link to the document.
            xmlDoc = null;
            return dispNodeTypeNames;
        }

        /// <summary>
        /// Gets the housing types for this IED
        /// </summary>
        /// <returns> Returns HOWA type objects that have information about housings</returns>
        private Hashtable GetHousingTypes()
        {
            Hashtable housingTypes = new Hashtable();
            XmlNodeList housingNodes;

            // Version.Parse throws unless the IED version text is a dotted number such as "1.5" or
            // "1.5.1", so a bad version stops the method before any housing file is read.
            var relaseVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(iedNso));
            //Build the housing type specific paths
            string housingTypesPath = Path.Combine(_typeDefPath, "HousingTypes.xml");

            //Fetch Housing Type info from HousingTypes.xml
            housingNodes = XMLHandler.GetXPathNodes(housingTypesPath, "/HWT/HWConfig/HousingVariants/HousingVariant[@Version='1.2']");
            // From 1.5 on, the default query is replaced by an exact string match on the release's
            // own version text. Version.ToString echoes the parsed components, so release "1.5.1"
            // needs a HousingVariant with Version="1.5.1".
            if (relaseVersion >= new Version(1, 5))
            { housingNodes = XMLHandler.GetXPathNodes(housingTypesPath, "/HWT/HWConfig/HousingVariants/HousingVariant[@Version='" + Convert.ToString(relaseVersion) + "']"); }

            foreach (XmlNode housingNode in housingNodes)
            {
                string front = housingNode.Attributes["FrontBitmap"].Value;
                string rear = housingNode.Attributes["RearBitmap"].Value;
                // bool.Parse accepts only "true" or "false" in any letter case, and int.Parse
                // throws FormatException on non-numeric text; a failure on either aborts the whole
                // housing table.
                bool contiguous = bool.Parse(housingNode.Attributes["Contiguous"].Value);
                int noOfSlots = int.Parse(housingNode.Attributes["NoOfSlots"].Value);
                int type = int.Parse(housingNode.Attributes["Type"].Value);
                string description = housingNode.Attributes["Description"].Value;
                string name = housingNode.Attributes["Name"].Value;
                Guid objId = new Guid(housingNode.Attributes["TypeId"].Value);

                //this is bit for SoFEA<=1.2 but not for new versions
                HousingType housing = new HousingType(front, rear, contiguous, noOfSlots, type, description, name, this, objId, "", false);
                // SupportedHW is read and split for every housing, but its numbers are applied
                // only in the release <= 1.2 branch below.
                string[] supportedModules = housingNode.Attributes["SupportedHW"].Value.Split(',');
                // Module numbers are translated through this list into object ids, which are the
                // keys of _hardwareModuleTypes. The list is fetched again for each housing.
                ITypeEnumList HWTypeEnums = GetHwModuleTypeEnums();
                //SoFEA<=1.2.
                if (relaseVersion <= new Version(1, 2))
                {
                    foreach (String modNo in supportedModules)
                    {
                        // The Hashtable indexer returns null for an absent key, so a module number
                        // with no loaded hardware type is skipped instead of throwing.
                        if (_hardwareModuleTypes[HWTypeEnums.GetObjectId(int.Parse(modNo))] != null)
                        {
                            housing.AddModuleType((IHardwareModuleType)_hardwareModuleTypes[HWTypeEnums.GetObjectId(int.Parse(modNo))]);
                        }
                    }
                }
                //get all the hardware objects in this housing
                XmlNodeList slotNodeList = housingNode.SelectNodes("SlotRules/Slot");
                // _connPackRevision and the release choose one of three slot formats. With
                // revision >= 1.2, a release or revision of 1.5 or later goes to
                // GetNewHousingTypes, and anything else takes the single-CardType path below. A
                // revision below 1.2 uses the else branch. For example, revision 1.3 with release
                // 1.4 takes the single-CardType path.
                foreach (XmlNode slotNode in slotNodeList)
                {
                    // SoFEA <1.5 and SoFEA 1.5.1 CC>=1.2.2
                    if (_connPackRevision>=new Version(1,2))
                    {
                        //Formats introduced with SoFEA5 or Ied release version >= 1.5
                        if(relaseVersion >= new Version(1, 5) || _connPackRevision >=new Version(1,5))
                        {
                            GetNewHousingTypes(housing,HWTypeEnums, slotNode);
                        }else
                        // Old formats with SoFEA <1.5
                        { 
                            // A slot with no Name gets "Undefined" for both label arguments. In
                            // this format CardType must be a single integer, not a list.
                            if (slotNode.Attributes["Name"] == null)
                            {
                                housing.AddHousingConfiguration(new SlotConfigurationDescriptor(
                                    bool.Parse(slotNode.Attributes["FixedPosition"].Value),
                                    int.Parse(slotNode.Attributes["CardGroup"].Value),
                                    int.Parse(slotNode.Attributes["CardType"].Value),
                                    bool.Parse(slotNode.Attributes["Optional"].Value),
                                    int.Parse(slotNode.Attributes["No"].Value),
                                    this, new Guid(slotNode.Attributes["TypeId"].Value),
                                    "Undefined",
                                    "Undefined"));
                            }
                            else
                            {
                                // The slot's Name fills both label arguments unchanged.
                                housing.AddHousingConfiguration(new SlotConfigurationDescriptor(
                                   bool.Parse(slotNode.Attributes["FixedPosition"].Value),
                                   int.Parse(slotNode.Attributes["CardGroup"].Value),
                                   int.Parse(slotNode.Attributes["CardType"].Value),
                                   bool.Parse(slotNode.Attributes["Optional"].Value),
                                   int.Parse(slotNode.Attributes["No"].Value),
                                   this, new Guid(slotNode.Attributes["TypeId"].Value),
                                   slotNode.Attributes["Name"].Value,
                                   slotNode.Attributes["Name"].Value));
                            }
                        }
                        }
                    else
                    { 
                        //Conn_Pack release CC<1.2.2
                        if (slotNode.Attributes["Name"] == null)
                        {
                            // In this oldest format the last argument is the housing's own Name,
                            // read from the HousingVariant, instead of a slot value.
                            housing.AddHousingConfiguration(new SlotConfigurationDescriptor(
                                bool.Parse(slotNode.Attributes["FixedPosition"].Value),
                                int.Parse(slotNode.Attributes["CardGroup"].Value),
                                int.Parse(slotNode.Attributes["CardType"].Value),
                                bool.Parse(slotNode.Attributes["Optional"].Value),
                                int.Parse(slotNode.Attributes["No"].Value),
                                this, new Guid(slotNode.Attributes["TypeId"].Value),
                                "Undefined",
                                name));
                        }
                        else
                        {
                            // Same as the branch above, but the slot's Name becomes the first
                            // label while the housing Name stays last.
                            housing.AddHousingConfiguration(new SlotConfigurationDescriptor(
                               bool.Parse(slotNode.Attributes["FixedPosition"].Value),
                               int.Parse(slotNode.Attributes["CardGroup"].Value),
                               int.Parse(slotNode.Attributes["CardType"].Value),
                               bool.Parse(slotNode.Attributes["Optional"].Value),
                               int.Parse(slotNode.Attributes["No"].Value),
                               this, new Guid(slotNode.Attributes["TypeId"].Value),
                               slotNode.Attributes["Name"].Value,
                               name));
                        }
                    }
                    }
                // Housings are keyed by Name, so two selected HousingVariants with the same Name
                // make Hashtable.Add throw ArgumentException.
                housingTypes.Add(name, housing);
            }
            return housingTypes;
        }

        /// <summary>
        /// Internal method to create the hardware modules that are described
        /// in +014 and +017 and adds the modules to the housing
        /// </summary>
        /// <param name="house">The housing</param>
        /// <param name="HWTypeEnums">The names defined in HWModuleTypes.xml</param>
        /// <param name="slotNode">The slot node which contains information about module(s)</param>
        private void GetNewHousingTypes(HousingType house, ITypeEnumList HWTypeEnums, XmlNode slotNode)
        {
            // A slot without a CardType attribute adds neither module types nor configurations to
            // the housing.
            if (slotNode.Attributes["CardType"] != null)
            {
                // RemoveEmptyEntries drops blanks, so "0,,1," gives ["0","1"]. An attribute made
                // only of commas gives an empty array, and the slot then adds nothing.
                String[] arr = slotNode.Attributes["CardType"].Value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                //Add the hardware modules first
               //Split the CardTypes. Integer list separated by , is expected

                //Add hardware modules that are supported by these slot numbers
                if (arr != null && arr.Length != 0)
                {
                    // Each listed card type is also registered on the housing as a module type
                    // when _hardwareModuleTypes holds it. A repeated number calls AddModuleType
                    // again for the same type.
                    foreach (String modNo in arr)
                    {
                        if (_hardwareModuleTypes[HWTypeEnums.GetObjectId(int.Parse(modNo))] != null)
                        {
                            house.AddModuleType(
                                            (IHardwareModuleType)_hardwareModuleTypes[HWTypeEnums.GetObjectId(int.Parse(modNo))]);
                        }
                    }

                    //Generate slots/cardcodictionaries/names. Get names. If none exits, make it undefined
                    if (slotNode.Attributes["Name"] == null)
                    {
                        // Without a Name, one "Undefined" descriptor is added per listed card type.
                        foreach (string newValue in arr)
                        {
                        // The card type comes from the list instead of a slot-wide CardType.
                        // FixedPosition, CardGroup, Optional, No and TypeId are shared by every
                        // descriptor made from this slot.
                        house.AddHousingConfiguration(new SlotConfigurationDescriptor(
                            bool.Parse(slotNode.Attributes["FixedPosition"].Value),
                            int.Parse(slotNode.Attributes["CardGroup"].Value),
                            int.Parse(newValue),
                            bool.Parse(slotNode.Attributes["Optional"].Value),
                            int.Parse(slotNode.Attributes["No"].Value),
                            this, new Guid(slotNode.Attributes["TypeId"].Value),
                            "Undefined",
                            "Undefined"));
                        }
                    }
                    else
                    {
                         //Have to make sure that like names are filled with relevant information
                        //Names="HMI,SPA,SPA,SPA
                        //Cardtype="0,1,2
                        string[] names = slotNode.Attributes["Name"].Value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        // Every card type is paired with every name: CardType="0,1" with
                        // Name="A,B" gives four descriptors, (0,A), (0,B), (1,A) and (1,B). A name
                        // repeated in the list gives a repeated descriptor.
                        if(names != null&&names.Length!=0)
                        {
                            foreach (string newValue in arr)
                            {
                                
                                foreach (string name in names)
                                {
                                    // If Name holds only commas, names is empty and this call is
                                    // never reached, so the slot's module types are registered but
                                    // no slot configuration is added.
                                    house.AddHousingConfiguration(new SlotConfigurationDescriptor(
                                    bool.Parse(slotNode.Attributes["FixedPosition"].Value),
                                    int.Parse(slotNode.Attributes["CardGroup"].Value), int.Parse(newValue),
                                    bool.Parse(slotNode.Attributes["Optional"].Value),
                                    int.Parse(slotNode.Attributes["No"].Value),
                                    this, new Guid(slotNode.Attributes["TypeId"].Value),
                                    name,
                                    name));
                                }
                            }
                         }
                    }
                }
            }
        }

        /// <summary>
        /// Internal method to get the analog input type enums
        /// </summary>
        /// <returns>Returns an object that contains analog input data.</returns>
        public ITypeEnumList GetAnalogInputTypeEnums()
        {
            TypeEnum typeEnums = new TypeEnum();
            EnumElement type;
            XmlNodeList typeNodes;

            //Build the channel type specific paths
            string analogInputTypesPath = Path.Combine(_typeDefPath, "AnalogInputTypes.xml");

            //Fetch Analog input Type Enums from AnalogInputTypes.xml
            typeNodes = XMLHandler.GetXPathNodes(analogInputTypesPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode typeNode in typeNodes)
            {
                // Each call reads AnalogInputTypes.xml afresh and nothing is cached. Every
                // EnumNode needs TypeId as GUID text, Index as an integer and Value, or parsing
                // throws.
                type = new EnumElement(new Guid(typeNode.Attributes["TypeId"].Value), int.Parse(typeNode.Attributes["Index"].Value), typeNode.Attributes["Value"].Value);
                // Elements are added in document order, one for each EnumNode.
                typeEnums.AddElement(type);
            }
            return typeEnums;
        }

        /// <summary>
        /// Internal method to get the channel type enums
        /// </summary>
        /// <returns>Returns an object that contains channel type enums and their associated data.</returns>
        public ITypeEnumList GetChannelTypeEnums()
        {
            TypeEnum typeEnums = new TypeEnum();
            EnumElement type;
            XmlNodeList typeNodes;

            //Build the channel type specific paths
            string channelTypesPath = Path.Combine(_typeDefPath, "ChannelTypes.xml");

            //Fetch Channel Type Enums from ChannelTypes.xml
            typeNodes = XMLHandler.GetXPathNodes(channelTypesPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode typeNode in typeNodes)
            {
                // Same index, GUID and value layout as the other enum files; a malformed entry
                // throws and no list is returned.
                type = new EnumElement(new Guid(typeNode.Attributes["TypeId"].Value), int.Parse(typeNode.Attributes["Index"].Value), typeNode.Attributes["Value"].Value);
                typeEnums.AddElement(type);
            }
            return typeEnums;
        }

        /// <summary>
        /// Internal method to get the connection type enums
        /// </summary>
        /// <returns>Returns an object that contains connection type enums and their associated data.</returns>
        public ITypeEnumList GetConnectionTypeEnums()
        {
            TypeEnum typeEnums = new TypeEnum();
            EnumElement type;
            XmlNodeList typeNodes;

            //Build the data type specific paths
            string connTypesPath = Path.Combine(_typeDefPath, "ConnectionTypes.xml");

            //Fetch Connection Type Enums from ConnectionTypes.xml
            typeNodes = XMLHandler.GetXPathNodes(connTypesPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode typeNode in typeNodes)
            {
                // ConnectionTypes.xml is parsed with the same EnumNode layout; the returned list
                // reflects the file as it is on disk at call time.
                type = new EnumElement(new Guid(typeNode.Attributes["TypeId"].Value), int.Parse(typeNode.Attributes["Index"].Value), typeNode.Attributes["Value"].Value);
                typeEnums.AddElement(type);
            }
            return typeEnums;
        }

        /// <summary>
        /// Internal method to get the data type enums
        /// </summary>
        /// <returns>Returns an object that contains data types and their associated data.</returns>
        public ITypeEnumList GetDataTypeEnums()
        {
            TypeEnum typeEnums = new TypeEnum();
            EnumElement type;
            XmlNodeList typeNodes;

            //Build the data type specific paths
            string dataTypesPath = Path.Combine(_typeDefPath, "DataTypes.xml");

            //Fetch Data Type Enums from DataTypes.xml
            typeNodes = XMLHandler.GetXPathNodes(dataTypesPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode typeNode in typeNodes)
            {
                // Each DataTypes.xml entry becomes one EnumElement carrying its GUID, integer
                // index and display value.
                type = new EnumElement(new Guid(typeNode.Attributes["TypeId"].Value), int.Parse(typeNode.Attributes["Index"].Value), typeNode.Attributes["Value"].Value);
                typeEnums.AddElement(type);
            }
            return typeEnums;
        }

        /// <summary>
        /// Internal method to get the device type enums
        /// </summary>
        /// <returns>Returns an object that contains device type information.</returns>
        public ITypeEnumList GetDeviceTypeEnums()
        {
            TypeEnum typeEnums = new TypeEnum();
            EnumElement type;
            XmlNodeList typeNodes;

            //Build the data type specific paths
            string deviceTypesPath = Path.Combine(_typeDefPath, "DeviceTypes.xml");

            //Fetch Device Type Enums from DeviceTypes.xml
            typeNodes = XMLHandler.GetXPathNodes(deviceTypesPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode typeNode in typeNodes)
            {
                // Reads the same DeviceTypes.xml that GetIEDTypeDescriptor searches by Value, but
                // returns every entry instead of one match.
                type = new EnumElement(new Guid(typeNode.Attributes["TypeId"].Value), int.Parse(typeNode.Attributes["Index"].Value), typeNode.Attributes["Value"].Value);
                typeEnums.AddElement(type);
            }
            return typeEnums;
        }

        /// <summary>
        /// Internal method to get the colour type enums
        /// </summary>
        /// <returns>Returns an object that contains colour type information.</returns>
        public ITypeEnumList GetColourTypeEnums()
        {
            TypeEnum typeEnums = new TypeEnum();
            EnumElement type;
            XmlNodeList typeNodes;

            //Build the data type specific paths
            string colourTypesPath = Path.Combine(_typeDefPath, "ColourTypes.xml");

            //Fetch LED Colour Enums from ColourTypes.xml
            typeNodes = XMLHandler.GetXPathNodes(colourTypesPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode typeNode in typeNodes)
            {
                // ColourTypes.xml entries become elements in file order; Index must parse as an
                // integer.
                type = new EnumElement(new Guid(typeNode.Attributes["TypeId"].Value), int.Parse(typeNode.Attributes["Index"].Value), typeNode.Attributes["Value"].Value);
                typeEnums.AddElement(type);
            }
            return typeEnums;
        }

        /// <summary>
        /// Internal method to get the Node type enums
        /// </summary>
        /// <returns>Returns an object that contains node type information.</returns>
        public ITypeEnumList GetDisplayNodeTypeEnums()
        {
            TypeEnum typeEnums = new TypeEnum();
            EnumElement type;
            XmlNodeList typeNodes;

            //Build the data type specific paths
            string dispNodeTypesPath = Path.Combine(_typeDefPath, "NodeTypes.xml");

            //Fetch Display Node Type Enums from NodeTypes.xml
            typeNodes = XMLHandler.GetXPathNodes(dispNodeTypesPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode typeNode in typeNodes)
            {
                // NodeTypes.xml is a different file from NodeTypeHash.xml, which
                // GetDisplayNodeTypes and GetDisplayNodeTypeSignalNames read.
                type = new EnumElement(new Guid(typeNode.Attributes["TypeId"].Value), int.Parse(typeNode.Attributes["Index"].Value), typeNode.Attributes["Value"].Value);
                typeEnums.AddElement(type);
            }
            return typeEnums;
        }

        /// <summary>
        /// Internal method to get the display page type enums
        /// </summary>
        /// <returns>Returns an object that contains page type information.</returns>
        public ITypeEnumList GetDisplayPageTypeEnums()
        {
            TypeEnum typeEnums = new TypeEnum();
            EnumElement type;
            XmlNodeList typeNodes;

            //Build the data type specific paths
            string dispPageTypesPath = Path.Combine(_typeDefPath, "PageTypes.xml");

            //Fetch Display Page Type Enums from PageTypes.xml
            typeNodes = XMLHandler.GetXPathNodes(dispPageTypesPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode typeNode in typeNodes)
            {
                // PageTypes.xml entries are read with the same required attributes as the other
                // enum files.
                type = new EnumElement(new Guid(typeNode.Attributes["TypeId"].Value), int.Parse(typeNode.Attributes["Index"].Value), typeNode.Attributes["Value"].Value);
                typeEnums.AddElement(type);
            }
            return typeEnums;
        }

        /// <summary>
        /// Internal method to get the node type information
        /// </summary>
        /// <returns>Returns an object that contains node type information.</returns>
        private Hashtable GetDisplayNodeTypes()
        {
            // Keyed by the TypeId attribute as a string, unlike GetDisplayTypes, which keys by
            // Guid. Lookups must use the same text form.
            Hashtable dispNodeTypes = new Hashtable();
  
            //Fetch Node Type info from NodeTypeHash.xml
            XmlDocument xmlDoc = new XmlDocument();
            // Load throws if NodeTypeHash.xml is missing or not well-formed.
            xmlDoc.Load(Path.Combine(_typeDefPath, "NodeTypeHash.xml"));
            XmlNodeList dispNodeNodes = XMLHandler.GetXPathNodes(xmlDoc, "/NodeTypes/NodeType");
            XmlDocument defDoc = new XmlDocument();
            string adFilePath = ConPackUtilitiesRIO.GetADFilePath(iedNso);
            defDoc.Load(adFilePath);

            foreach (XmlNode dispNodeNode in dispNodeNodes)
            {
                string typeId = dispNodeNode.Attributes["TypeId"].Value;
                string name = dispNodeNode.Attributes["Name"].Value;
                string description = dispNodeNode.Attributes["Description"].Value;
                // FBNames is optional; when it is absent, the node type is built with no function
                // block types attached.
                string fbNames = "";
                //There's no name identifying a FB name
                if (dispNodeNode.Attributes["FBNames"] != null)
                { 
                    fbNames = dispNodeNode.Attributes["FBNames"].Value;
                }
                // The attribute here is the lowercase "type". XML attribute names are
                // case-sensitive, so "Type" would not be found and would throw
                // NullReferenceException.
                LHMINodeType type = (LHMINodeType)(int.Parse(dispNodeNode.Attributes["type"].Value));
                
                DisplayNodeType dispNode = new DisplayNodeType(this, typeId, name, description, type, false);
                if(fbNames != "") 
                { 
                    // Split on commas without trimming or dropping empties, so each piece must
                    // equal an InternalTypeName exactly; "A, B" yields " B" with a leading space.
                    List<string> fbNamesCollection = new List<string>(fbNames.Split(','));
                    //Get all object ids which are visibile only with this node type
                    List<Guid> dispSigObjIds = new List<Guid>();
                    // Every child node is read as a Signal with a TypeId. A non-element child such
                    // as a comment has null Attributes and would throw.
                    foreach (XmlNode xmlSigNode in dispNodeNode.ChildNodes)
                        dispSigObjIds.Add(new Guid(xmlSigNode.Attributes["TypeId"].Value));
                    // For each FB name, at most one function block type is attached: the first one
                    // found whose InternalTypeName matches and which has a qualifying signal. That
                    // signal must be flagged InDisplayDefinitionsOnly, and its TypeObjectId must
                    // be among this node's Signal TypeIds.
                    foreach (string dispFBName in fbNamesCollection)
                    {
                        // The flag chooses how entries are cast. When it is set, every value in
                        // _functionBlockTypes must implement IFunctionBlockType_v2,
                        // ICDSTypeDescriptor and IFunctionBlockType, or a cast throws
                        // InvalidCastException.
                        if (_IFunctionBlockType_v2)
                        {
                            bool found = false;
                            // Hashtable enumeration order is not defined, so if several types with
                            // this name qualify, which one gets attached is not fixed.
                            foreach (DictionaryEntry de in _functionBlockTypes)
                            {
                                IFunctionBlockType_v2 fbTypeV2 = (IFunctionBlockType_v2)de.Value;
                                if (((ICDSTypeDescriptor)fbTypeV2).InternalTypeName == dispFBName)
                                {
                                    ISignalType[] sigTypes = ((IFunctionBlockType)fbTypeV2).GetSignalTypeDescriptors(Direction.Unknown);
                                    foreach (ISignalType sigType in sigTypes)
                                    {
                                        // Visibility is a set of flags, and the bitwise test
                                        // passes whenever InDisplayDefinitionsOnly is among them,
                                        // even with other flags set.
                                        if ((sigType.Visibility & IOFlags.InDisplayDefinitionsOnly) != 0 &&
                                            dispSigObjIds.Contains(sigType.TypeObjectId))
                                        {
                                            dispNode.AddFunctionBlockTypes(fbTypeV2);
                                            found = true;
                                            // This break leaves only the signal loop, and found
                                            // then ends the function block loop. An entry whose
                                            // name matches but which has no qualifying signal lets
                                            // the scan go on to later entries.
                                            break;
                                        }
                                    }
                                }
                                if (found)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            bool found = false;
                            foreach (DictionaryEntry de in _functionBlockTypes)
                            {
                                // On the non-v2 path, InternalTypeName is read directly through
                                // IFunctionBlockType, and each value must implement it or the cast
                                // throws.
                                if (((IFunctionBlockType) de.Value).InternalTypeName == dispFBName)
                                {
                                    ISignalType[] sigTypes = ((IFunctionBlockType) de.Value).GetSignalTypeDescriptors(Direction.Unknown);
                                    foreach (ISignalType sigType in sigTypes)
                                    {
                                        if ((sigType.Visibility & IOFlags.InDisplayDefinitionsOnly) != 0 &&
                                            dispSigObjIds.Contains(sigType.TypeObjectId))
                                        {
                                            // The earlier hard cast has already ensured the value
                                            // is an IFunctionBlockType, so as does not yield null
                                            // here.
                                            dispNode.AddFunctionBlockTypes(de.Value as IFunctionBlockType);
                                            found = true;
                                            break;
                                        }
                                    }
                                }
                                if (found)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                
                // A repeated TypeId string makes Hashtable.Add throw ArgumentException and aborts
                // the whole table.
                dispNodeTypes.Add(typeId, dispNode);
            }
            defDoc = null;
            xmlDoc = null;
            return dispNodeTypes;
        }

        /// <summary>
        /// Get the 61850 name for the node type 
        /// </summary>
        /// <param name="nodeType">The node type for the node</param>
        /// <returns></returns>
        private string Get61850NodeType(LHMINodeType nodeType)
        {
            // Maps each LHMINodeType to a three-letter string. An empty result comes both from
            // types listed with "" and from any value not listed, so a caller cannot tell the two
            // apart.
            switch (nodeType)
            {
                case LHMINodeType.CONHOLDER:
                    {
                        return "";
                    }
                // Several node types share one result. ADD_SET, NORMAL_DISCONNECTOR, both BYPASS
                // kinds and EARTHING_SWITCH_FAST all give IFL, so changing one case leaves the
                // others unchanged.
                case LHMINodeType.ADD_SET:
                    {
                        return "IFL";
                    }
                case LHMINodeType.NORMAL_DISCONNECTOR:
                    {
                        return "IFL";
                    }
                case LHMINodeType.DISCON_SPRING_CHARGED:
                    {
                        return "DIS";
                    }
                case LHMINodeType.NORMAL_CONTROL:
                    {
                        return "CBR";
                    }
                case LHMINodeType.MOT_CONTROL:
                    {
                        return "CTR";
                    }
                case LHMINodeType.BREAKER:
                    {
                        return "VTR";
                    }
                case LHMINodeType.CAPACITOR:
                    {
                        return "CAP";
                    }
                case LHMINodeType.COLLECTOR_DRUM:
                    {
                        return "";
                    }
                case LHMINodeType.GENERATOR:
                    {
                        return "GEN";
                    }
                case LHMINodeType.COIL:
                    {
                        return "";
                    }
                case LHMINodeType.EARTHING_SWITCH_NORMAL:
                    {
                        return "";
                    }
                case LHMINodeType.RELAY:
                    {
                        return "";
                    }
                case LHMINodeType.REACTOR:
                    {
                        return "REA";
                    }
                case LHMINodeType.MOTOR:
                    {
                        return "MOT";
                    }
                // The three transformer kinds, EXT_DEV, CURRENT_INJ and BOOK_COND all map to PTW.
                case LHMINodeType.TRANSFORMER:
                    {
                        return "PTW";
                    }
                case LHMINodeType.TRANSFORMER_3_WIND:
                    {
                        return "PTW";
                    }
                case LHMINodeType.TRANSFORMER_AUTO:
                    {
                        return "PTW";
                    }
                case LHMINodeType.BYPASS_DISCONNECTOR:
                    {
                        return "IFL";
                    }
                case LHMINodeType.BYPASS_EDISCONNECTOR:
                    {
                        return "IFL";
                    }
                case LHMINodeType.EARTHING_SWITCH_FAST:
                    {
                        return "IFL";
                    }
                case LHMINodeType.FLIP_FLOP:
                    {
                        return "CBR";
                    }
                case LHMINodeType.EXT_DEV:
                    {
                        return "PTW";
                    }
                case LHMINodeType.BUSBAR:
                    {
                        return "";
                    }
                case LHMINodeType.BIN_IN:
                    {
                        return "DIS";
                    }
                case LHMINodeType.BIN_OUT:
                    {
                        return "CBR";
                    }
                case LHMINodeType.RESISTOR:
                    {
                        return "DIS";
                    }
                case LHMINodeType.FUSE:
                    {
                        return "FUS";
                    }
                case LHMINodeType.SGEN:
                    {
                        return "";
                    }
                case LHMINodeType.SVAR:
                    {
                        return "";
                    }
                case LHMINodeType.EARTHING_RESISTOR:
                    {
                        return "";
                    }
                case LHMINodeType.DISCONN_GROUND:
                    {
                        return "DIS";
                    }
                case LHMINodeType.ISOLATED_GROUND:
                    {
                        return "DIS";
                    }
                case LHMINodeType.DISCON_NO_WORK:
                    {
                        return "CBR";
                    }
                case LHMINodeType.INDICATOR:
                    {
                        return "CBR";
                    }
                case LHMINodeType.WINDFARM:
                    {
                        return "";
                    }
                case LHMINodeType.VOLT_REG:
                    {
                        return "";
                    }
                case LHMINodeType.CHARGER:
                    {
                        return "";
                    }
                case LHMINodeType.CONV:
                    {
                        return "";
                    }
                case LHMINodeType.INV:
                    {
                        return "";
                    }
                case LHMINodeType.CURRENT_INJ:
                    {
                        return "PTW";
                    }
                case LHMINodeType.LINE_COMM:
                    {
                        return "";
                    }
                case LHMINodeType.TESTER_MAT:
                    {
                        return "";
                    }
                case LHMINodeType.BOOK_COND:
                    {
                        return "PTW";
                    }
                // Reached for any integer cast to LHMINodeType that matches no case above.
                default:
                    {
                        return "";
                    }
            }
        }

        /// <summary>
        /// Internal method to get the font size enums
        /// </summary>
        /// <returns>Returns an object that contains font sizes and their associated data.</returns>
        public ITypeEnumList GetFontSizeEnums()
        {
            TypeEnum typeEnums = new TypeEnum();
            EnumElement type;
            XmlNodeList typeNodes;

            //Build the data type specific paths
            string fontSizeTypesPath = Path.Combine(_typeDefPath, "FontSizeTypes.xml");

            //Fetch Font Size Enums from FontSizeTypes.xml
            typeNodes = XMLHandler.GetXPathNodes(fontSizeTypesPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode typeNode in typeNodes)
            {
                // Each FontSizeTypes.xml entry becomes one element; a missing TypeId, Index or
                // Value attribute throws NullReferenceException.
                type = new EnumElement(new Guid(typeNode.Attributes["TypeId"].Value), int.Parse(typeNode.Attributes["Index"].Value), typeNode.Attributes["Value"].Value);
                typeEnums.AddElement(type);
            }
            return typeEnums;
        }

        /// <summary>
        /// Internal method to get the function category enums
        /// </summary>
        /// <returns>Returns an object that contains display function category information.</returns>
        public ITypeEnumList GetFunctionCatEnums()
        {
            TypeEnum typeEnums = new TypeEnum();
            EnumElement type;
            XmlNodeList typeNodes;

            //Build the data type specific paths
            string funcCatTypesPath = Path.Combine(_typeDefPath, "FunctionCategoryTypes.xml");

            //Fetch Function Category Enums from FunctionCategoryTypes.xml
            typeNodes = XMLHandler.GetXPathNodes(funcCatTypesPath, "/EnumDefinition/EnumNode");
            foreach (XmlNode typeNode in typeNodes)
            {
                // FunctionCategoryTypes.xml is read on every call with the same EnumNode layout,
                // and elements are kept in file order.
                type = new EnumElement(new Guid(typeNode.Attributes["TypeId"].Value), int.Parse(typeNode.Attributes["Index"].Value), typeNode.Attributes["Value"].Value);
                typeEnums.AddElement(type);
            }
            return typeEnums;
        }
    }
}
