/*
 * Adapts one parameter definition, held as an XML fragment and a case count, to the
 * IParameterTypeData_v13 interface by passing most property reads to a ParameterReader built from
 * that fragment. The reader is rebuilt whenever its context changes: once in each constructor,
 * again when Parameter is assigned (adding the owner object, its data server and whether it is an
 * edited parameter), and again whenever a listed dependency reports a change. Assigning Parameter
 * looks up each dependency and subscribes to it. The handlers rebuild the reader and raise
 * typeDataChanged so listeners re-read the derived values. DefaultValue, Type, Access and the enum
 * properties turn the reader's text into typed values and fill gaps with defaults.
 */
using System;
using System.Collections;
using DRAVEVIO.PCM.Utility;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Data.EnumTypes;
#pragma warning disable 1591

namespace PST
{
    public class ParameterData : IParameterTypeData_v13
    {
        /// <summary>
        /// Source of nearly every property value; it is replaced, never updated in place, each time
        /// the context changes.
        /// </summary>
        private ParameterReader parameterReader;
        private IParameter parameter;
        private System.Resources.ResourceManager resourceManager;
        /// <summary>
        /// Base date, formatted with the reader's format, used when a DATETIME parameter has no
        /// default value.
        /// </summary>
        private DateTime defaultDate = new DateTime(1990, 1, 1);
        /// <summary>
        /// The raw fragment and the case count are kept so that the Parameter setter and the
        /// dependency handlers can rebuild the reader from scratch.
        /// </summary>
        private string paramData = "";
        private string cases = "";
        private string _iec61850Name = "";
        /// <summary>
        /// Taken from the assigned Parameter; used to look up dependent parameters and passed into
        /// each rebuilt reader.
        /// </summary>
        IParameterDataServer iParameterDataServer;
        /// <summary>
        /// True when the assigned Parameter's runtime type implements an interface named
        /// IEditedParameter; it selects edited or plain dependency lookups and is passed to the
        /// reader.
        /// </summary>
        bool isEditedParameter = false;

        /// <summary>
        /// Builds a reader from the fragment alone; the case count is stored only for later
        /// rebuilds, and no owner or data server is known until Parameter is set.
        /// </summary>
        public ParameterData(string caseCount, string xmlFrag, System.Resources.ResourceManager resouceManager)
        {
            this.paramData = xmlFrag;
            this.cases = caseCount;
            this.parameterReader = new ParameterReader(xmlFrag);
            this.resourceManager = resouceManager;
        }

        /// <summary>
        /// Builds the reader with the case count, the given navigator object and no data server,
        /// and treats the parameter as not edited.
        /// </summary>
        public ParameterData(string caseCount, string xmlFrag, System.Resources.ResourceManager resouceManager, IPCMNavigatorStructureObject nso)
        {
            this.paramData = xmlFrag;
            this.cases = caseCount;
            this.resourceManager = resouceManager;

            funcNso = nso;
            this.parameterReader = new ParameterReader(caseCount, paramData, nso, null, false, resourceManager);
        }
        /// <summary>
        /// The server goes only into the reader; iParameterDataServer stays unset until Parameter
        /// is assigned.
        /// </summary>
        public ParameterData(string caseCount, string xmlFrag, System.Resources.ResourceManager resouceManager, IPCMNavigatorStructureObject nso, IParameterDataServer parameterDataServer)
        {
            this.paramData = xmlFrag;
            this.cases = caseCount;
            this.resourceManager = resouceManager;
            this.funcNso = nso;
            this.parameterReader = new ParameterReader(caseCount, paramData, nso, parameterDataServer, false, resourceManager);
        }

        public IParameter Parameter
        {
            get
            {
                return this.parameter;
            }
            // Assigning a parameter replaces the reader with one built for the parameter's owner
            // and data server, then subscribes to change notifications for each dependency the new
            // reader lists. A null value throws at the first GetType call.
            set
            {
                this.isEditedParameter = false;
                this.parameter = value;

                // The check looks the interface up by name through reflection rather than by type.
                if (this.Parameter.GetType().GetInterface("IEditedParameter") != null)
                {
                    this.isEditedParameter = true;
                }
                else
                {
                    this.isEditedParameter = false;
                }
                this.iParameterDataServer = this.Parameter.ParameterDataServer;;
                // Rebuilt here because the owner, the data server and the edited flag are only
                // known now; DependentParameters below is read from this new reader.
                this.parameterReader = new ParameterReader(this.cases, this.paramData, this.Parameter.Owner, iParameterDataServer, isEditedParameter, this.resourceManager);
                if (this.parameterReader.DependentParameters().Count != 0)
                {
                    // DependentParameters maps each dependency's name to a kind string; "VALUE" in
                    // any case subscribes to value changes, and every other kind subscribes to
                    // type data changes.
                    foreach (object paramName in this.parameterReader.DependentParameters().Keys) // le parameter name
                    {
                        string type = "";
                        type = this.parameterReader.DependentParameters()[paramName].ToString();
                        if (isEditedParameter) // kolla om edited eller vanlig
                        {
                            IEditedParameter funcObj = null;
                            try
                            {
                                // The first lookup is on the parameter's own owner; if it throws,
                                // the search moves to the enclosing IED or SAIED and scans its
                                // nodes for a Function that holds the name.
                                funcObj = this.iParameterDataServer.GetEditedParameter(this.Parameter.Owner, (string)paramName);
                            }
                            catch
                            {
                                IPCMNavigatorStructureObject iedNso = this.GetParentIEDNso(this.Parameter.Owner);
                                funcObj = iedNso != null ? this.GetDepencyEditedParameter(iedNso, (string)paramName) : null;
                            }
                            // A dependency that cannot be found anywhere is skipped without
                            // logging, so no notification will ever arrive for it.
                            if (funcObj == null)
                            {
                                continue;
                            }
                            if (string.Compare(type, "VALUE", true) == 0)
                            {
                                funcObj.editedParameterChanged +=new EditedParameterEventHandler(DependentParameterValueChanged);
                            }
                            else
                            {
                                funcObj.TypeData.typeDataChanged += new TypeDataEventHandler(DependentParameterTypeDataChanged);
                            }
                        }
                        else
                        {
                            // Same lookup and subscription as the edited branch, but through the
                            // plain parameter interface and its parameterChanged event.
                            IParameter funcObj = null;
                            try
                            {
                                funcObj = iParameterDataServer.GetParameter(this.Parameter.Owner, (string)paramName);
                            }
                            catch
                            {
                                IPCMNavigatorStructureObject iedNso = this.GetParentIEDNso(this.Parameter.Owner);
                                funcObj = iedNso != null ? this.GetDepencyParameter(iedNso, (string)paramName) : null;
                            }
                            if (funcObj == null)
                            {
                                continue;
                            }
                            if (string.Compare(type, "VALUE", true) == 0)
                            {
                                funcObj.parameterChanged += new ParameterEventHandler(DependentParameterValueChanged);
                            }
                            else
                            {
                                funcObj.TypeData.typeDataChanged += new TypeDataEventHandler(DependentParameterTypeDataChanged);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a value change in a dependency: the reader is rebuilt so values derived from
        /// dependencies are read afresh, then typeDataChanged is raised with the dependency's
        /// native name. The order matters, because listeners that read properties inside the event
        /// must already see the new reader.
        /// </summary>
        private void DependentParameterValueChanged(string nativeName, IPCMNavigatorStructureObject nso, object oldValue, object newValue, string userName, string machineName)
        {
            this.parameterReader = new ParameterReader(this.cases, this.paramData, this.Parameter.Owner, this.iParameterDataServer, this.isEditedParameter, this.resourceManager);
            if (typeDataChanged != null)
            {
                typeDataChanged(this, nativeName);
            }
        }

        /// <summary>
        /// Same as the value handler, for a change in a dependency's type data; the event carries
        /// the native name of the type data that changed.
        /// </summary>
        private void DependentParameterTypeDataChanged(IParameterTypeData typeData, string changeCausedBy)
        {
            this.parameterReader = new ParameterReader(this.cases, this.paramData, this.Parameter.Owner, this.iParameterDataServer, this.isEditedParameter, this.resourceManager);
            if (typeDataChanged != null)
            {
                typeDataChanged(this, typeData.NativeName);
            }
        }

        public string NativeName
        {
            get
            {
                return this.parameterReader.AttributeName();
            }
        }

        /// <summary>
        /// Held only in this object; it is neither read from nor written to the reader.
        /// </summary>
        public string IEC61850Name
        {
            get
            {
                return this._iec61850Name;
            }
            set
            {
                _iec61850Name = value;
            }
        }

        public string Caption
        {
            get
            {
                return this.parameterReader.Caption();
            }
        }

        public string Description
        {
            get
            {
                return this.parameterReader.Description();
            }
        }

        /// <summary>
        /// Number format shared by DefaultValue and ConvertNumericalFormat; each use assigns a
        /// fresh instance with '.' as the decimal separator and ',' as the group separator,
        /// independent of the current culture.
        /// </summary>
        private System.Globalization.NumberFormatInfo provider;

        /// <summary>
        /// Takes the reader's default and generates one when it is absent; for NUMERICAL parameters
        /// it then checks that the text matches the reader's format and reformats it when it does
        /// not.
        /// </summary>
        public object DefaultValue
        {
            get
            {
                object defaultValue = this.parameterReader.DefaultValue();
                if (defaultValue == null) // if no default value has been filled in we generate it
                {
                    // Only STRING and DATETIME get a generated default; every other type,
                    // numerical included, stays null and so skips the format check below.
                    switch (this.parameterReader.Type().ToUpperInvariant())
                    {
                        case "STRING":
                            defaultValue = "";
                            break;
                        case "DATETIME":
                            defaultValue = defaultDate.ToString(this.parameterReader.Format());
                            break;
                        default:
                            defaultValue = null;
                            break;
                    }
                }
                // Round-trip check: the value is parsed and reformatted with the reader's format,
                // and any difference from the stored text counts as a wrong format. For example,
                // with format "0.00" a default of "5" becomes "5.00", which differs, so the
                // mismatch is logged and "5.00" is returned.
                if (defaultValue != null && this.parameterReader.Type() != null && String.Compare(this.parameterReader.Type().ToUpperInvariant(),"NUMERICAL",true) == 0)
                {
                    try
                    {
                        this.provider = new System.Globalization.NumberFormatInfo();
                        this.provider.NumberDecimalSeparator = ".";
                        this.provider.NumberGroupSeparator = ",";
                        double val = System.Convert.ToDouble(defaultValue.ToString(),provider);
                        string valueString = val.ToString(this.parameterReader.Format(),provider);
                        string defaultValueString = defaultValue.ToString();
                        if (!valueString.Equals(defaultValueString))
                        {
                            new PCMToolMessage("Default value is not in correct format [" + this.NativeName + "] defined format: '" + this.parameterReader.Format() + "' default value : " + defaultValue.ToString() + ". Correcting format!", DRAVEVIO.PCM.Utility.Logging.Category.ExceptionError);
                            defaultValue = ConvertNumericalFormat(defaultValue); // Does not change the defAult value if it could not be parsed.
                        }
                    }
                    catch 
                    {
                        // Text that cannot be parsed is logged here and passed to
                        // ConvertNumericalFormat, which fails the same parse and returns it
                        // unchanged.
                        new PCMToolMessage("Default value is not in correct format [" + this.NativeName + "] defined format: '" + this.parameterReader.Format() + "' default value : " + defaultValue.ToString() + ". Correcting format!", DRAVEVIO.PCM.Utility.Logging.Category.ExceptionError);
                        defaultValue = ConvertNumericalFormat(defaultValue); // Does not change the defAult value if it could not be parsed.                        
                    }
                }
                return defaultValue;
            }
        }

        /// <summary>
        /// Reformats a value to the reader's numerical format. The value comes back unchanged when
        /// it is null, its text is empty, the type is not NUMERICAL, or the text does not parse.
        /// For example, "1,234.5" with format "0.0" parses as 1234.5, because the comma is read as
        /// a group separator, and the string "1234.5" is returned. A successful conversion always
        /// returns a string, whatever type came in.
        /// </summary>
        public object ConvertNumericalFormat(object valueToConvert)
        {
            object returnValue = valueToConvert;
            if (returnValue == null)
            {
                return valueToConvert;
            }
            if (!valueToConvert.ToString().Equals(""))
            {
                string defaultValueType = this.parameterReader.Type();
                if (String.Compare(defaultValueType.ToUpperInvariant(),"NUMERICAL",true) == 0)
                {
                    this.provider = new System.Globalization.NumberFormatInfo();
                    this.provider.NumberDecimalSeparator = ".";
                    this.provider.NumberGroupSeparator = ",";
                    try
                    {
                        returnValue = System.Convert.ToDouble(returnValue.ToString(), provider).ToString(this.parameterReader.Format(), provider);
                    }
                    catch (Exception exp)
                    {
                        // Parse failures are logged and swallowed, leaving returnValue as the
                        // original object.
                        new PCMToolMessage(exp.Message, DRAVEVIO.PCM.Utility.Logging.Category.ExceptionError);
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Maps the reader's type text, ignoring case, to ParameterType; any other text throws, so
        /// an unrecognised type in the fragment surfaces on the first read.
        /// </summary>
        public ParameterType Type
        {
            get
            {
                ParameterType retVal = ParameterType.String;
                switch (this.parameterReader.Type().ToUpperInvariant()) // as defined in Settings schema
                {
                    case "NUMERICAL":
                        retVal = ParameterType.Numerical;
                        break;
                    case "STRING":
                        retVal = ParameterType.String;
                        break;
                    case "SINGLECHOICE":
                        retVal = ParameterType.SingleChoice;
                        break;
                    case "MULTICHOICE":
                        retVal = ParameterType.Multichoice;
                        break;
                    case "DATETIME":
                        retVal = ParameterType.DateTime;
                        break;
                    default:
                        throw (new Exception("Unknown parameter type! [" + this.parameterReader.Type() + "]"));
                }
                return retVal;
            }
        }

        public string Unit
        {
            get
            {
                return this.parameterReader.Unit();
            }
        }

        /// <summary>
        /// Builds three ParameterAccess entries from the reader's three access rows, where column 0
        /// is the IED access text, column 1 the access level and column 2 the visibility. Each
        /// entry goes into the slot given by its level's integer value, so row order and slot order
        /// can differ, and a slot that no row resolves to stays null.
        /// </summary>
        public ParameterAccess[] Access
        {
            get
            {
                ParameterAccess[] access = new ParameterAccess[3];
                ParameterCategory PCMAccessLevel;
                IEDAccess iedAccess;
                bool isVisible = false;
                // Starts with all three levels; the first pass below removes the ones named
                // explicitly, leaving the levels still free for rows whose level is missing or
                // unrecognised.
                ArrayList levelAsNumericals = new ArrayList();
                levelAsNumericals.Add((int)ParameterCategory.Basic);
                levelAsNumericals.Add((int)ParameterCategory.Advanced);
                levelAsNumericals.Add((int)ParameterCategory.Expert);
                for (int i = 0; i < 3; i++)
                {
                    if (this.parameterReader.Access()[i, 1] != null)
                    {
                        switch (this.parameterReader.Access()[i, 1].ToUpperInvariant())
                        {
                            case "BASIC":
                                levelAsNumericals.Remove((int)ParameterCategory.Basic);
                                break;
                            case "ADVANCED":
                                levelAsNumericals.Remove((int)ParameterCategory.Advanced);
                                break;
                            case "EXPERT":
                                levelAsNumericals.Remove((int)ParameterCategory.Expert);
                                break;
                        }
                    }
                }
                // Sorted so that rows without a level take the free levels in ascending numeric
                // order. For example, if row 0 names EXPERT and rows 1 and 2 name none, row 1 gets
                // whichever of Basic and Advanced has the lower value and row 2 gets the other.
                levelAsNumericals.Sort();
                for (int i = 0; i < 3; i++)
                {
                    // Missing or unrecognised IED access text falls back to ReadWriteHMI, and the
                    // protocol and HMI spellings fold onto the four IEDAccess values.
                    if (this.parameterReader.Access()[i, 0] != null)
                    {
                        switch (this.parameterReader.Access()[i, 0].ToUpperInvariant())
                        {
                            case "WRITE":
                                iedAccess = IEDAccess.Write;
                                break;
                            case "READ":
                                iedAccess = IEDAccess.Read;
                                break;
                            case "READWRITE":
                                iedAccess = IEDAccess.ReadWrite;
                                break;
                            case "READWRITEPROTOCOL":
                                iedAccess = IEDAccess.ReadWrite;
                                break;
                            case "READWRITEHMI":
                                iedAccess = IEDAccess.ReadWriteHMI;
                                break;
                            case "READPROTOCOL":
                                iedAccess = IEDAccess.Read;
                                break;
                            case "READHMI":
                                iedAccess = IEDAccess.ReadWriteHMI;
                                break;
                            case "WRITEPROTOCOL":
                                iedAccess = IEDAccess.Write;
                                break;
                            case "WRITEHMI":
                                iedAccess = IEDAccess.ReadWriteHMI;
                                break;
                            default:
                                iedAccess = IEDAccess.ReadWriteHMI;
                                break;
                        }
                    }
                    else
                    {
                        iedAccess = IEDAccess.ReadWriteHMI;
                    }

                    if (this.parameterReader.Access()[i, 1] != null)
                    {
                        switch (this.parameterReader.Access()[i, 1].ToUpperInvariant())
                        {
                            case "BASIC":
                                PCMAccessLevel = ParameterCategory.Basic;
                                break;
                            case "ADVANCED":
                                PCMAccessLevel = ParameterCategory.Advanced;
                                break;
                            case "EXPERT":
                                PCMAccessLevel = ParameterCategory.Expert;
                                break;
                            default:
                                // Level text other than the three known names takes the lowest
                                // free level and removes it, so two such rows never share a free
                                // level.
                                PCMAccessLevel = (ParameterCategory)levelAsNumericals[0] ;
                                levelAsNumericals.RemoveAt(0);
                                levelAsNumericals.Sort();
                                break;
                        }
                    }
                    else
                    {
                        PCMAccessLevel = (ParameterCategory)levelAsNumericals[0] ;
                        levelAsNumericals.RemoveAt(0);
                        levelAsNumericals.Sort();
                    }

                    // Visibility is false only for the text FALSE in any case; missing or any
                    // other text means visible.
                    if (this.parameterReader.Access()[i, 2] != null)
                    {
                        switch (this.parameterReader.Access()[i, 2].ToUpperInvariant())
                        {
                            case "TRUE":
                                isVisible = true;
                                break;

                            case "FALSE":
                                isVisible = false;
                                break;

                            default:
                                isVisible = true;
                                break;
                        }
                    }
                    else
                    {
                        isVisible = true;
                    }
                    // Rows are handled in order, and each level can inherit only from slots filled
                    // by earlier rows. Basic with ReadWriteHMI is hidden. Advanced with
                    // ReadWriteHMI copies access and visibility from slot 0 when that slot is
                    // filled. Expert with ReadWriteHMI takes the Advanced slot's access and is
                    // hidden if that access is still ReadWriteHMI.
                    switch (PCMAccessLevel)
                    {
                        case ParameterCategory.Basic:
                            try
                            {
                                if (iedAccess == IEDAccess.ReadWriteHMI)
                                {
                                    isVisible = false;
                                }
                            }
                            catch { }

                            access[(int)ParameterCategory.Basic] = new ParameterAccess(PCMAccessLevel, iedAccess, isVisible);
                            break;

                        case ParameterCategory.Advanced:
                            try
                            {
                                if (iedAccess == IEDAccess.ReadWriteHMI && access.Length > 0 && access[0] != null)
                                {
                                    iedAccess = access[0].Access;
                                    isVisible = access[0].Visible;
                                }
                            }
                            catch { }
                            access[(int)ParameterCategory.Advanced] = new ParameterAccess(PCMAccessLevel, iedAccess, isVisible);

                            break;

                        case ParameterCategory.Expert:
                            try
                            {
                                // If no earlier row filled the Advanced slot, reading it throws
                                // and the empty catch skips the rest of this block, so access
                                // stays ReadWriteHMI and visibility stays as read.
                                if (iedAccess == IEDAccess.ReadWriteHMI)
                                {
                                    iedAccess = access[(int)ParameterCategory.Advanced].Access;
                                }
                                if (iedAccess == IEDAccess.ReadWriteHMI)
                                {
                                    isVisible = false;
                                }
                            }
                            catch { }
                            access[(int)ParameterCategory.Expert] = new ParameterAccess(PCMAccessLevel, iedAccess, isVisible);
                            break;

                        default:
                            // A level outside the three known categories stores nothing for this
                            // row.
                            continue;
                    }
                }
                return access;
            }
        }

        /// <summary>
        /// A non-empty value set here overrides the reader's format; setting null or empty falls
        /// back to the reader's format, and the reader is handed the value through SetFormat either
        /// way.
        /// </summary>
        public string Format
        {
            get
            {
                return !string.IsNullOrEmpty(this._format) ? this._format : this.parameterReader.Format();
            }
            set
            {
                this.parameterReader.SetFormat(value);
                _format = value;
            }
        }
        string _format;
        public double MinimumValue
        {
            get
            {
                return this.parameterReader.MinValue();
            }
        }

        public double MaximumValue
        {
            get
            {
                return this.parameterReader.MaxValue();
            }
        }

        public PresentationFormat NativeReperesentation
        {
            get
            {
                // Matches the reader's Use text ignoring case; anything else, null included, gives
                // Absolute.
                if (String.Compare(this.parameterReader.Use(), "PRIMARY", true) == 0)
                {
                    return PresentationFormat.Primary; // YES we have this as an option  "PRIMARY" : "SECONDARY" : "PERCENT" : "ABSOLUT";
                }
                else if (String.Compare(this.parameterReader.Use(), "SECONDARY", true) == 0)
                {
                    return PresentationFormat.Secondary; // YES we have this as an option  "PRIMARY" : "SECONDARY" : "PERCENT" : "ABSOLUT";
                }
                else if (String.Compare(this.parameterReader.Use(), "PERCENT", true) == 0)
                {
                    return PresentationFormat.Percent; // YES we have this as an option  "PRIMARY" : "SECONDARY" : "PERCENT" : "ABSOLUT";
                }
                else
                {
                    return PresentationFormat.Absolute;
                }
            }
        }

        public string OnlineHelpReference
        {
            get
            {
                return this.parameterReader.OnlineHelpRef();
            }
        }

        public double Step
        {
            get
            {
                return this.parameterReader.Step();
            }
        }

        public bool PassWordProtected
        {
            get
            {
                // Fixed at false; the reader is not consulted.
                return false;
            }
        }


        /// <summary>
        /// Pairs each description with the value at the same index, parsed as a whole number.
        /// Values must have at least as many entries as Descriptions, and a non-integer value makes
        /// long.Parse throw. An empty description list yields an empty array.
        /// </summary>
        public ListElement[] ValueChoice
        {
            get
            {
                ListElement[] retVal = new ListElement[this.parameterReader.Descriptions().Count];
                for (int i = 0; i < this.parameterReader.Descriptions().Count; i++)
                {
                    string description = this.parameterReader.Descriptions()[i].ToString();
                    long aValue = long.Parse(this.parameterReader.Values()[i].ToString());
                    retVal[i] = new ListElement(description, aValue);
                }
                return retVal;
            }
        }

        public string OwnerSettingGroup
        {
            get
            {
                return parameterReader.OwnerSettingGroup();
            }
        }

        public UnitConversionType UnitConversion
        {
            get
            {
                // Ignores case when matching the reader's conversion text; unknown or missing text
                // gives None.
                if (String.Compare(this.parameterReader.UnitConversion(), "METER", true) == 0)
                {
                    return UnitConversionType.Meter;
                }
                else if (String.Compare(this.parameterReader.UnitConversion(), "KILOMETER", true) == 0)
                {
                    return UnitConversionType.Kilometer;
                }
                else if (String.Compare(this.parameterReader.UnitConversion(), "ABSOLUTETEMPERATURE", true) == 0)
                {
                    return UnitConversionType.AbsoluteTemperature;
                }
                else if (String.Compare(this.parameterReader.UnitConversion(), "RELATIVETEMPERATURE", true) == 0)
                {
                    return UnitConversionType.RelativeTemperature;
                }

                else
                {
                    return UnitConversionType.None;
                }
            }
        }

        public string SpaAddress
        {
            get
            {
                // Returns the same text as NativeName.
                return this.NativeName;
            }
        }

        public ParameterFunction Category
        {
            get
            {
                return this.parameterReader.Category();
            }
        }

        /// <summary>
        /// Walks up from the given object, itself included, until it reaches an IED or SAIED.
        /// Reaching a Station, a null parent or any exception gives null, and callers then skip the
        /// dependency.
        /// </summary>
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            IPCMNavigatorStructureObject returnNso = selectedNso;
            try
            {
                while (returnNso.Dso.DataStructureObjectType != DataStructureObjectType.IED && returnNso.Dso.DataStructureObjectType != DataStructureObjectType.SAIED)
                {
                    returnNso = (IPCMNavigatorStructureObject)returnNso.GetParent();
                    if (returnNso == null || returnNso.Dso.DataStructureObjectType == DataStructureObjectType.Station)
                    {
                        returnNso = null;
                        break;
                    }
                }
            }
            catch
            {
                returnNso = null;
            }
            return returnNso;
        }

        /// <summary>
        /// Depth-first search for an edited parameter. A Function object is asked directly and
        /// yields null if the lookup throws; any other object has each child searched in turn, and
        /// the first non-null hit wins.
        /// </summary>
        private IEditedParameter GetDepencyEditedParameter(IPCMNavigatorStructureObject funcNso, string paramName)
        {
            IEditedParameter tmpParam = null;
            if (funcNso.Dso.DataStructureObjectType == DataStructureObjectType.Function)
            {
                try
                {
                    return this.iParameterDataServer.GetEditedParameter((IPCMNavigatorStructureObject)funcNso, paramName);
                }
                catch { }
            }
            else
            {
                foreach (IPCMNavigatorStructureObject nso in funcNso.GetAllNodesOnObject())
                {
                    tmpParam = GetDepencyEditedParameter(nso, paramName);
                    if (tmpParam != null)
                    {
                        return tmpParam;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search over the children of the given object, which is itself never queried.
        /// The first Function child whose lookup does not throw ends the search with whatever the
        /// server returned; other children are searched recursively, and only a non-null result
        /// stops the loop.
        /// </summary>
        private IParameter GetDepencyParameter(IPCMNavigatorStructureObject funcNso, string paramName)
        {
            IParameter tmpParam = null;
            foreach (IPCMNavigatorStructureObject nso in funcNso.GetAllNodesOnObject())
            {
                if (nso.Dso.DataStructureObjectType == DataStructureObjectType.Function)
                {
                    try
                    {
                        tmpParam = this.iParameterDataServer.GetParameter((IPCMNavigatorStructureObject)nso, paramName);
                        return tmpParam;
                    }
                    catch { }
                }
                else
                {
                    tmpParam = GetDepencyParameter(nso, paramName);
                    if (tmpParam != null)
                    {
                        return tmpParam;
                    }
                }
            }
            return null;
        }

        private IPCMNavigatorStructureObject funcNso = null;

        /// <summary>
        /// Raised after the reader is rebuilt for a dependency change; the sender is this object
        /// and the string is the dependency's native name.
        /// </summary>
        public event TypeDataEventHandler typeDataChanged;

        public bool Lockable
        {
            get
            {
                return this.parameterReader.Lockable();
            }
        }
        public ParameterMultiplier ParameterMultiplier
        {
            get
            {
                return this.parameterReader.Multiplier();                                
            }
        } 


    }
}
#pragma warning restore 1591
