/*
 * Parses the XML fragment for one parameter, written with the commonSA prefix, into fields that
 * callers read through accessor methods. The full constructor sets up a dot-decimal number format,
 * stores the inputs for the condition resolver and runs readAttributes. That method streams the
 * fragment with an XmlTextReader and acts on each element by its prefixed name. A case count that
 * parses to zero, or does not parse, takes every element as written. Any other count lets
 * Condition elements, evaluated by ConditionResolver against the navigator object, decide which
 * access, text, range, format and enum elements are kept. A second constructor only extracts the
 * name, and Format climbs to the parent device to rewrite one time format.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using System.Collections;
using System.Resources;
using System.Globalization;

namespace PST
{
    /// <summary>
    /// Each instance parses its fragment once, inside its constructor; afterwards the accessors
    /// only return what was stored, and only SetFormat changes a field later.
    /// </summary>
    public class ParameterReader
    {
        private string attributeName;
        /// <summary>
        /// Display text for the DescID element, taken from the resource manager when it has the
        /// key, and possibly followed by the parameter name in brackets.
        /// </summary>
        private string description;
        private string caption;
        private string helpKey;
        /// <summary>
        /// Text of the last Value element; in both parse modes it is taken without regard to any
        /// condition.
        /// </summary>
        private string defaultValue;
        /// <summary>
        /// Holds up to three access entries, one row per Access element in document order. Column 0
        /// holds the element text with any Lockable suffix cut off, column 1 the category attribute
        /// and column 2 the visible attribute. accessCount points at the next free row.
        /// </summary>
        private string[,] access = new string[3, 3];
        private double minValue;
        private double maxValue;
        private double step;
        /// <summary>
        /// Set when the text of any Access element that was kept contained Lockable; nothing clears
        /// it again.
        /// </summary>
        private bool lockable;
        /// <summary>
        /// Both names come from the transducer attribute of a Format element whose id is primary or
        /// secondary, compared ignoring case. The transducer field itself keeps the value from
        /// whichever Format element was read last.
        /// </summary>
        private string primarySettingParamName;
        private string secondarySettingParamName;
        /// <summary>
        /// Mapped from the dataCategory attribute of Values; an absent value, or one outside the
        /// four known strings, leaves the previous value, the enum default at first.
        /// </summary>
        private ParameterFunction datacategory;
        private string type;
        private ArrayList category = new ArrayList();
        private ArrayList visible = new ArrayList();
        private ArrayList values = new ArrayList();
        private ArrayList descriptions = new ArrayList();
        /// <summary>
        /// Raw groupNumber attribute of the Values element, returned unchanged by
        /// OwnerSettingGroup.
        /// </summary>
        private string ownerGroup;
        private string unitConversion;
        private string unit;
        private string format;
        private string transducer;
        /// <summary>
        /// The id of the Format element to use, taken from the Formats element. Format elements
        /// with another id contribute no format or unit, though they still overwrite transducer and
        /// unitConversion.
        /// </summary>
        private string use;
        private Dictionary<PresentationFormat, string> unitList = new Dictionary<PresentationFormat, string>();
        // Members provided/required by the condition resolver
        private IParameterDataServer parameterDataServer;        
        /// <summary>
        /// Next free row in access. It is reset to zero at the start of readAttributes and
        /// incremented after every Access element that is handled, even when its writes failed.
        /// </summary>
        private int accessCount;
        /// <summary>
        /// Passed unchanged to every ConditionResolver built in readAttributes.
        /// </summary>
        private bool accountEditedParameters = true;
        /// <summary>
        /// Number format with a dot as decimal separator, so Min, Max, Step and Length text such as
        /// "0.5" parses as 0.5 whatever the machine culture. It exists only while readAttributes
        /// runs and is set back to null afterwards.
        /// </summary>
        private NumberFormatInfo provider;
        /// <summary>
        /// Replaced by the DependentParameters result of the last resolver that was evaluated; it
        /// stays an empty table when no condition is evaluated.
        /// </summary>
        private Hashtable dependentParameters = new Hashtable();
        /// <summary>
        /// Navigator object from the full constructor, kept so that Format can find the parent
        /// device; it is null after the name-only constructor.
        /// </summary>
        private IPCMNavigatorStructureObject funcNso;

        /// <summary>
        /// Raw unit attribute of the chosen Format, captured before the resource lookup replaces
        /// unit with display text; Multiplier compares against this raw value.
        /// </summary>
        private string parameterMultiplier = "";

        /// <summary>
        /// Creates a reader that only extracts the native name of the parameter.
        /// </summary>
        public ParameterReader(string xmlFrag)
        {
            // Only attributeName is set, so all other accessors return their initial values:
            // nulls, zeros, false or empty lists.
            readNativeName(xmlFrag);
        }

        /// <summary>
        /// cases selects the parse mode. A value that parses to 0, or is null or non-numeric, reads
        /// every element unconditionally, while any other integer turns on Condition handling. The
        /// resource manager may be null, in which case text IDs are stored as the raw keys. In the
        /// conditional mode a null navigator object means no condition is evaluated, so every gated
        /// element is skipped.
        /// </summary>
        public ParameterReader(string cases, string xmlFrag, IPCMNavigatorStructureObject nso, IParameterDataServer parameterDataServer, bool accountEditedParameters, ResourceManager resouceManager)
        {
            funcNso = nso;

            provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";
            provider.NumberGroupSeparator = ",";

            // Accommodate the condition resolver:
            this.parameterDataServer = parameterDataServer;
            this.accountEditedParameters = accountEditedParameters;

            // Malformed XML raised by reader.Read, and failures while a ConditionResolver is
            // built, propagate out of the constructor; most per-element errors are swallowed
            // inside readAttributes.
            readAttributes(cases, xmlFrag, resouceManager, nso);

            provider = null;
        }

        /// <summary>
        /// Walks the fragment once with a forward-only reader and branches on the prefixed element
        /// name that getXMLNodeName returns. Each handler reads attributes before calling
        /// getXMLValue, because getXMLValue moves the reader onto the following node, where the
        /// element's attributes are no longer available. Handlers end with continue, and the loop
        /// stops at the closing commonSA:Parameter tag or at the end of input.
        /// </summary>
        private void readAttributes(string caseCount, string xmlFrag, ResourceManager resourceManager, IPCMNavigatorStructureObject nso)
        {
            XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.None);
            // Parsing the string as element content means the fragment need not be a complete
            // document.
            XmlTextReader reader = new XmlTextReader(xmlFrag, XmlNodeType.Element, context);

            /*read all element and parse them*/
            if (reader != null)
            {
                // Zero means the unconditional mode. It stays zero when caseCount is null or
                // int.Parse throws, so "x" reads everything while "2" takes the conditional branch
                // below.
                int confCount = 0;

                accessCount = 0;

                if (caseCount != null)
                    try
                    {
                        confCount = int.Parse(caseCount);
                    }
                    catch
                    {
                    }

                if (confCount == 0)
                {
                    //0 = ALL
                    while (reader.Read())
                    {
                        // End tags carry no data, so the only end tag acted on is the closing
                        // Parameter tag, which stops the loop. Text, whitespace and other node
                        // types fall into default.
                        if (reader.NodeType != XmlNodeType.EndElement)
                            switch (getXMLNodeName(reader))
                            {
                                // The name attribute of the outer element takes precedence; a
                                // later AttributeName element only fills attributeName if this
                                // step left it null, for example when the attribute is absent.
                                case "commonSA:Parameter":
                                    try
                                    {
                                        attributeName = getXMLAttribute(reader, "name");
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                case "commonSA:Value":
                                    try
                                    {
                                        defaultValue = getXMLValue(reader);
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                // Attributes are read before the text because getXMLValue moves
                                // the reader off the element. A trailing Lockable is stripped, so
                                // text "abcLockable" becomes "abc" and sets lockable. Only rows 0
                                // to 2 exist; writes for further Access elements throw inside the
                                // try blocks and are discarded while accessCount still advances.
                                case "commonSA:Access":
                                    if (getXMLAttribute(reader, "category") != null)
                                        try
                                        {
                                            access[accessCount, 1] = getXMLAttribute(reader, "category");
                                        }
                                        catch
                                        {
                                        }
                                    if (getXMLAttribute(reader, "visible") != null)
                                        try
                                        {
                                            access[accessCount, 2] = getXMLAttribute(reader, "visible");
                                        }
                                        catch
                                        {
                                        }
                                    try
                                    {
                                        access[accessCount, 0] = getXMLValue(reader);
                                        // IndexOf finds the first Lockable, so anything after it
                                        // is removed along with it.
                                        if (access[accessCount, 0].Contains("Lockable"))
                                        {
                                            access[accessCount, 0] = access[accessCount, 0].Substring(0, access[accessCount, 0].IndexOf("Lockable"));
                                            lockable = true;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    accessCount++;
                                    continue;
                                // The key is looked up in the resource manager and used as it
                                // stands when no entry exists. With a resource manager and a known
                                // name, the name is appended: text "Gain" for parameter "G1"
                                // becomes "Gain [G1]". The suffix only appears if the name was
                                // read before this element.
                                case "commonSA:DescID":
                                    try
                                    {
                                        string descriptionKey = getXMLValue(reader);

                                        if (resourceManager != null && resourceManager.GetString(descriptionKey) != null)
                                            description = resourceManager.GetString(descriptionKey);
                                        else
                                            description = descriptionKey;

                                        if (resourceManager != null && !string.IsNullOrEmpty(attributeName))
                                            description += " [" + attributeName + "]";
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                // Same lookup as DescID, but without the name suffix.
                                case "commonSA:CaptionID":
                                    try
                                    {
                                        string captionKey = getXMLValue(reader);

                                        if (resourceManager != null && resourceManager.GetString(captionKey) != null)
                                            caption = resourceManager.GetString(captionKey);
                                        else
                                            caption = captionKey;
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                case "commonSA:AttributeName":
                                    try
                                    {
                                        if (attributeName == null)
                                        {
                                            attributeName = getXMLValue(reader);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                // type, dataCategory and groupNumber all come from attributes of
                                // this one element. A dataCategory outside the four known strings
                                // leaves datacategory unchanged.
                                case "commonSA:Values":
                                    try
                                    {
                                        type = getXMLAttribute(reader, "type");
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        if (getXMLAttribute(reader, "dataCategory") != null)
                                        {
                                            switch (getXMLAttribute(reader, "dataCategory"))
                                            {
                                                case "settingGroup":
                                                    datacategory = ParameterFunction.PARAM_SETTING_GROUP;
                                                    break;

                                                case "setting":
                                                    datacategory = ParameterFunction.PARAM_SETTING;
                                                    break;

                                                case "IOData":
                                                    datacategory = ParameterFunction.PRAM_IO_DATA;
                                                    break;

                                                case "recorded":
                                                    datacategory = ParameterFunction.PARAM_RECORDED;
                                                    break;
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        ownerGroup = getXMLAttribute(reader, "groupNumber");
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                // Text that does not parse leaves the previous value in place,
                                // which is 0 unless an earlier Min element set it.
                                case "commonSA:Min":
                                    try
                                    {
                                        minValue = Convert.ToDouble(getXMLValue(reader), provider);
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                case "commonSA:Max":
                                    try
                                    {
                                        maxValue = Convert.ToDouble(getXMLValue(reader), provider);
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                case "commonSA:Step":
                                    try
                                    {
                                        step = Convert.ToDouble(getXMLValue(reader), provider);
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                // use must be read before the Format elements it selects. Format
                                // elements seen earlier compare against a null use, which only
                                // matches a Format element that has no id.
                                case "commonSA:Formats":
                                    try
                                    {
                                        use = getXMLAttribute(reader, "use");
                                    }
                                    catch
                                    {
                                    }
                                    continue;

                                // Only the Format whose id equals use, ignoring case, sets format
                                // and unit; with use "primary", id "Primary" matches. The raw unit
                                // goes to parameterMultiplier before the resource lookup may
                                // replace unit with display text. Every Format element, whatever
                                // its id, overwrites transducer and unitConversion, and a primary
                                // or secondary id also copies transducer into the matching
                                // setting-name field.
                                case "commonSA:Format":
                                    {
                                        try
                                        {
                                            if (String.Compare(getXMLAttribute(reader, "id"), use, StringComparison.CurrentCultureIgnoreCase) == 0)
                                            {
                                                format = getXMLAttribute(reader, "format");
                                            }
                                        }
                                        catch
                                        {
                                        }

                                        try
                                        {
                                            if (String.Compare(getXMLAttribute(reader, "id"), use, StringComparison.CurrentCultureIgnoreCase) == 0)
                                            {
                                                unit = getXMLAttribute(reader, "unit");
                                                parameterMultiplier = unit;
                                                // The resource lookup runs only for a non-null unit;
                                                // a unit with no resource entry stays as the raw
                                                // attribute.
                                                if (resourceManager != null && unit != null)
                                                    if (resourceManager.GetString(unit) != null)
                                                        unit = resourceManager.GetString(unit);
                                            }
                                        }
                                        catch
                                        {
                                        }

                                        try
                                        {
                                            transducer = getXMLAttribute(reader, "transducer");
                                            if (String.Compare(getXMLAttribute(reader, "id"), "primary", StringComparison.CurrentCultureIgnoreCase) == 0)
                                            {
                                                primarySettingParamName = transducer;
                                            }
                                            else if (String.Compare(getXMLAttribute(reader, "id"), "secondary", StringComparison.CurrentCultureIgnoreCase) == 0)
                                            {
                                                secondarySettingParamName = transducer;
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        try
                                        {
                                            unitConversion = getXMLAttribute(reader, "unitConversion");
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    continue;
                                // One description and one value are appended together per Enum
                                // element, so index i of each list refers to the same entry. The
                                // description falls back to the raw textID when the lookup result
                                // is null or empty.
                                case "commonSA:Enum":
                                    try
                                    {
                                        if (resourceManager != null && !string.IsNullOrEmpty(resourceManager.GetString(getXMLAttribute(reader, "textID"))))
                                            descriptions.Add(resourceManager.GetString(getXMLAttribute(reader, "textID")));
                                        else
                                            descriptions.Add(getXMLAttribute(reader, "textID"));
                                        values.Add(getXMLAttribute(reader, "value"));
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                // Length shares maxValue with Max, so whichever of the two
                                // elements comes last determines MaxValue.
                                case "commonSA:Length":
                                    try
                                    {
                                        maxValue = Convert.ToDouble(getXMLValue(reader), provider);
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                case "commonSA:OnlineHelpRef":
                                    try
                                    {
                                        helpKey = getXMLValue(reader);
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                default:
                                    {
                                        continue;
                                    }
                            }
                        else if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Parameter"))
                            break;
                    }

                    // Closing the reader ends the read, and the early return keeps the conditional
                    // loop below from running.
                    reader.Close();

                    return;
                }

                // cond becomes true once a condition evaluates true. conCount counts down the
                // Condition elements to skip after a resolver ran. atNextNode tells the loop not
                // to call Read again after ReadInnerXml has already advanced the reader.
                bool cond = false;
                int conCount = 0;
                bool atNextNode = false;
                // The || short-circuits, so for one pass Read is skipped when atNextNode is set,
                // and the node already under the reader is the one processed.
                while (atNextNode || reader.Read())
                {
                    atNextNode = false;
                    if (reader.NodeType != XmlNodeType.EndElement)
                        switch (getXMLNodeName(reader))
                        {
                            // Name, AttributeName and Value are taken whatever the state of any
                            // condition.
                            case "commonSA:Parameter":
                                try
                                {
                                    attributeName = getXMLAttribute(reader, "name");
                                }
                                catch
                                {
                                }
                                continue;
                            case "commonSA:AttributeName":
                                try
                                {
                                    if (attributeName == null)
                                    {
                                        attributeName = getXMLValue(reader);
                                    }
                                }
                                catch
                                {
                                }
                                continue;
                            case "commonSA:Value":
                                try
                                {
                                    defaultValue = getXMLValue(reader);
                                }
                                catch
                                {
                                }
                                continue;
                            // Each Case sets conCount back to zero, so its first Condition is
                            // evaluated by a new resolver.
                            case "commonSA:Case":
                                try
                                {
                                    conCount = 0;
                                }
                                catch
                                {
                                }
                                continue;
                            // The first Condition of a case builds a resolver; while conCount is
                            // positive, further Condition elements only decrement it. Without a
                            // navigator object nothing is evaluated and cond stays false, so every
                            // gated element is skipped.
                            case "commonSA:Condition":
                                {
                                    if (nso != null && conCount < 1)
                                    {
                                        // A condition already held true, so closing the reader
                                        // makes the next Read return false and ends the loop. Only
                                        // the first case whose condition held contributes values.
                                        if (cond)
                                        { 
                                            reader.Close();
                                            continue; 
                                        }

                                        ConditionResolver resolver = null;
                                        //Create a conditionResolver and apply the condition                                
                                        try
                                        {
                                            //Differ on eval.node condition or the good old parameter type
                                            if (getXMLAttribute(reader, "type") != "node")
                                            {
                                                resolver = new ConditionResolver(
                                                    nso, 
                                                    getXMLAttribute(reader, "parameter"), 
                                                    getXMLAttribute(reader, "operator"), 
                                                    getXMLAttribute(reader, "value"),
                                                    getXMLAttribute(reader, "ref_parameter"), 
                                                    getXMLAttribute(reader, "ref_attr"), 
                                                    parameterDataServer, accountEditedParameters);
                                            }
                                            else
                                            {
                                                resolver = new ConditionResolver(
                                                    nso, 
                                                    int.Parse(getXMLAttribute(reader, "childCount")), 
                                                    getXMLAttribute(reader, "index"), 
                                                    getXMLAttribute(reader, "operator"),
                                                    reader.ReadInnerXml(), 
                                                    parameterDataServer, 
                                                    accountEditedParameters);
                                                // ReadInnerXml left the reader on the node after the condition.
                                                atNextNode = true;
                                            }
                                        }
                                        catch (Exception exception)
                                        {
                                            // Any failure here, including a missing or non-numeric
                                            // childCount, closes the reader and leaves the
                                            // constructor with the exception.
                                            reader.Close();
                                            throw (exception);
                                        }
                                        // cond decides whether the following elements are kept;
                                        // the dependent table and the skip count come from the
                                        // same resolver.
                                        cond = resolver.IsConditionTrue();
                                        dependentParameters = resolver.DependentParameters();
                                        // A result of 2 makes the next two Condition elements
                                        // decrement conCount to 0 without evaluation, and the
                                        // third one builds a new resolver.
                                        conCount = resolver.ConditionsRead();
                                    }
                                    else
                                    {
                                        // Reached both for counted-down conditions and for every
                                        // condition when nso is null; in that second case conCount
                                        // just goes negative.
                                        conCount--;
                                    }
                                    continue;
                                }
                            case "commonSA:Access":
                                {
                                    // Gated on cond, and uses the same row layout and Lockable
                                    // handling as the unconditional branch.
                                    if (!cond)
                                        continue;

                                    //Access – January 14th 2009
                                    if (getXMLAttribute(reader, "category") != null)
                                    {
                                        try
                                        {
                                            access[accessCount, 1] = getXMLAttribute(reader, "category");
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    if (getXMLAttribute(reader, "visible") != null)
                                    {
                                        try
                                        {
                                            access[accessCount, 2] = getXMLAttribute(reader, "visible");
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    try
                                    {
                                        access[accessCount, 0] = getXMLValue(reader);
                                        if (access[accessCount, 0].Contains("Lockable"))
                                        {
                                            access[accessCount, 0] = access[accessCount, 0].Substring(0, access[accessCount, 0].IndexOf("Lockable"));
                                            lockable = true;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    accessCount++;
                                    continue;
                                }
                            case "commonSA:DescID":
                                {
                                    // Same lookup and name suffix as the unconditional branch,
                                    // applied only under a true condition.
                                    if (!cond)
                                        continue;

                                    try
                                    {
                                        string descriptionKey = getXMLValue(reader);

                                        if (resourceManager != null && resourceManager.GetString(descriptionKey) != null)
                                            description = resourceManager.GetString(descriptionKey);
                                        else
                                            description = descriptionKey;

                                        if (resourceManager != null && !string.IsNullOrEmpty(attributeName))
                                            description = description + " [" + attributeName + "]";
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                }
                            case "commonSA:CaptionID":
                                {
                                    if (!cond)
                                        continue;

                                    try
                                    {
                                        string captionKey = getXMLValue(reader);

                                        if (resourceManager != null && resourceManager.GetString(captionKey) != null)
                                            caption = resourceManager.GetString(captionKey);
                                        else
                                            caption = captionKey;
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                }
                            case "commonSA:Values":
                                {
                                    // Unlike the other gated elements, only type and groupNumber
                                    // depend on cond; dataCategory below is read even under a
                                    // false condition, so such a Values element still sets
                                    // datacategory.
                                    if (cond)
                                    {
                                        try
                                        {
                                            type = getXMLAttribute(reader, "type");
                                        }
                                        catch
                                        {
                                        }

                                        try
                                        {
                                            ownerGroup = getXMLAttribute(reader, "groupNumber");
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    try
                                    {
                                        string dataCategory = getXMLAttribute(reader, "dataCategory");
                                        if (dataCategory != null)
                                        {
                                            switch (dataCategory)
                                            {
                                                case "settingGroup":
                                                    datacategory = ParameterFunction.PARAM_SETTING_GROUP;
                                                    break;

                                                case "setting":
                                                    datacategory = ParameterFunction.PARAM_SETTING;
                                                    break;

                                                case "IOData":
                                                    datacategory = ParameterFunction.PRAM_IO_DATA;
                                                    break;

                                                case "recorded":
                                                    datacategory = ParameterFunction.PARAM_RECORDED;
                                                    break;
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                }
                            case "commonSA:Min":
                                {
                                    if (!cond)
                                        continue;

                                    try
                                    {
                                        minValue = Convert.ToDouble(getXMLValue(reader), provider);
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                }
                            case "commonSA:Max":
                                {
                                    if (!cond)
                                        continue;

                                    try
                                    {
                                        maxValue = Convert.ToDouble(getXMLValue(reader), provider);
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                }
                            case "commonSA:Step":
                                {
                                    if (!cond)
                                        continue;

                                    try
                                    {
                                        step = Convert.ToDouble(getXMLValue(reader), provider);
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                }
                            case "commonSA:Formats":
                                {
                                    if (!cond)
                                        continue;

                                    try
                                    {
                                        use = getXMLAttribute(reader, "use");
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                }
                            case "commonSA:Format":
                                {
                                    // Same selection as the unconditional branch: format and unit
                                    // come only from the Format whose id equals use, while
                                    // transducer and unitConversion come from each Format read
                                    // under a true condition.
                                    if (!cond)
                                        continue;

                                    //Only do this extract the correct format
                                    try
                                    {
                                        if (String.Compare(getXMLAttribute(reader, "id"), use, StringComparison.CurrentCultureIgnoreCase) == 0)
                                        {
                                            format = getXMLAttribute(reader, "format");
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        if (String.Compare(getXMLAttribute(reader, "id"), use, StringComparison.CurrentCultureIgnoreCase) == 0)
                                        {
                                            unit = getXMLAttribute(reader, "unit");
                                            parameterMultiplier = unit;
                                            if (resourceManager != null && unit != null)
                                                if (resourceManager.GetString(unit) != null)
                                                    unit = resourceManager.GetString(unit);
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        transducer = getXMLAttribute(reader, "transducer");
                                        if (String.Compare(getXMLAttribute(reader, "id"), "primary", StringComparison.CurrentCultureIgnoreCase) == 0)
                                        {
                                            primarySettingParamName = transducer;
                                        }
                                        else if (String.Compare(getXMLAttribute(reader, "id"), "secondary", StringComparison.CurrentCultureIgnoreCase) == 0)
                                        {
                                            secondarySettingParamName = transducer;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    try
                                    {
                                        unitConversion = getXMLAttribute(reader, "unitConversion");
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                }
                            case "commonSA:Enum":
                                {
                                    if (!cond)
                                        continue;

                                    try
                                    {
                                        if (resourceManager != null && !string.IsNullOrEmpty(resourceManager.GetString(getXMLAttribute(reader, "textID"))))
                                            descriptions.Add(resourceManager.GetString(getXMLAttribute(reader, "textID")));
                                        else
                                            descriptions.Add(getXMLAttribute(reader, "textID"));
                                        values.Add(getXMLAttribute(reader, "value"));
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                }
                            case "commonSA:Length":
                                {
                                    if (!cond)
                                        continue;

                                    try
                                    {
                                        maxValue = Convert.ToDouble(getXMLValue(reader), provider);
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                }
                            case "commonSA:OnlineHelpRef":
                                {
                                    if (!cond)
                                        continue;

                                    try
                                    {
                                        helpKey = getXMLValue(reader);
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                }
                            default:
                                {
                                    continue;
                                }
                        }
                    else if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Parameter"))
                        break;
                }
                // Reached after the closing Parameter tag, at the end of input, or after a second
                // condition closed the reader.
                reader.Close();
            }
        }

        /// <summary>
        /// Tries the AttributeName element first and, only if that gives no name, reads the
        /// fragment again from the start for the name attribute of Parameter. This is the opposite
        /// priority to readAttributes. A second reader is needed because the forward-only reader
        /// cannot go back.
        /// </summary>
        private void readNativeName(string xmlFrag)
        {
            XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.None);
            XmlTextReader reader = new XmlTextReader(xmlFrag, XmlNodeType.Element, context);
            while (reader.Read())
            {
                if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("AttributeName"))
                {
                    try
                    {
                        attributeName = getXMLValue(reader);
                    }
                    catch
                    {
                        // A failed read moves on to the next node instead of ending the search.
                        continue;
                    }
                    break;
                }
            }
            
            reader.Close();
            // Null here means no AttributeName element yielded a value.
            if (attributeName == null)
            {
                reader = new XmlTextReader(xmlFrag, XmlNodeType.Element, context);
                while (reader.Read())
                {
                    if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Parameter"))
                    {
                        try
                        {
                            attributeName = getXMLAttribute(reader, "name");
                        }
                        catch
                        {
                            continue;
                        }
                        break;
                    }
                    
                }
                reader.Close();
            }
        }

        public string DefaultValue()
        {
            return defaultValue;
        }
        public double MinValue()
        {
            return minValue;
        }
        public string AttributeName()
        {
            return attributeName;
        }

        public double MaxValue()
        {
            return maxValue;
        }

        public double Step()
        {
            return step;
        }

        public string Type()
        {
            return type;
        }

        /// <summary>
        /// Returns the live array, so writes by a caller change what later callers see; rows with
        /// no Access element stay null.
        /// </summary>
        public string[,] Access()
        {
            return access;
        }

        public ParameterFunction Category()
        {
            return datacategory;
        }

        public ArrayList Visible()
        {
            return visible;
        }

        /// <summary>
        /// Runs parallel to Values: entry i of each list describes the same Enum element. Both
        /// lists are returned live, not copied.
        /// </summary>
        public ArrayList Descriptions()
        {
            return descriptions;
        }

        public ArrayList Values()
        {
            return values;
        }

        public string Unit()
        {
            return unit;
        }

        /// <summary>
        /// Returns the stored format, except that "HH.mm;ss.fff" is returned as "HH.mm.ss.fff" when
        /// the parent device's object type name starts with REX. Any failure in the lookup, such as
        /// no parent device being found, falls back to the stored format.
        /// </summary>
        public string Format()
        {
            if (funcNso != null)
            {
                try
                {
                    if ((GetParentIEDNso(funcNso).PCMObjectType.Name.StartsWith("REX")) && (format == "HH.mm;ss.fff"))
                        return "HH.mm.ss.fff";
                }
                catch { }
            }
            return format;
        }
        /// <summary>
        /// Overwrites the parsed value; Format still applies its device rewrite to the new value.
        /// </summary>
        public void SetFormat(string newFormat)
        {
            format = newFormat;
        }
        public string Transducer()
        {
            return transducer;
        }

        public string Use()
        {
            return use;
        }

        public string Description()
        {
            return description;
        }

        public string Caption()
        {
            return caption;
        }

        public string OnlineHelpRef()
        {
            return helpKey;
        }

        public Hashtable DependentParameters()
        {
            return dependentParameters;
        }

        public string OwnerSettingGroup()
        {
            return ownerGroup;
        }

        public string UnitConversion()
        {
            return unitConversion;
        }

        public bool Lockable()
        {
            return lockable;
        }

        public string PrimarySettingParamName()
        {
            return primarySettingParamName;
        }
        public string SecondarySettingParamName()
        {
            return secondarySettingParamName;
        }


        /// <summary>
        /// Compares the raw unit attribute, not the translated unit, with case counting. "ms" gives
        /// PARAM_TIME_1000_MS, while "MS", an empty string or a missing unit gives
        /// PARAM_TIME_1_SEC.
        /// </summary>
        public ParameterMultiplier Multiplier()
        {
            if (string.Compare(parameterMultiplier, "ms", false) == 0)
                return ParameterMultiplier.PARAM_TIME_1000_MS;
            else return ParameterMultiplier.PARAM_TIME_1_SEC;
        }

        /// <summary>
        /// Finds the protocol name for a navigator object by moving to its counterpart in the
        /// function structure and climbing its parents. Returns an empty string when the object has
        /// no function-structure entry, when the lookup throws, or when no ancestor below the
        /// device object has a ProtocolName property.
        /// </summary>
        private string GetProtocol(IPCMNavigatorStructureObject nso)
        {
            // This local hides the funcNso field, so the field is not changed here.
            IPCMNavigatorStructureObject funcNso = null;
            string protocol = "";

            //Get FUNCTION-STRUCTURE
            if (!nso.Kernel.Navigator.ActiveStructure.Equals(DataStructureType.FUNC_STRUCTURE))
            {
                // Picks the first structure of function type. If there is none, func stays null,
                // and the later GetObject call throws into the catch, which returns an empty
                // string.
                IPCMNavigatorStructure[] iPCMNavStructs = nso.Kernel.Navigator.GetStructures();
                IPCMNavigatorStructure func = null;
                foreach (IPCMNavigatorStructure iPCMNavStruct in iPCMNavStructs)
                {
                    if (iPCMNavStruct.StructureType.Equals(DataStructureType.FUNC_STRUCTURE))
                    {
                        func = iPCMNavStruct;
                        break;
                    }
                }

                try
                {
                    if (((System.Collections.ArrayList)((DataStructureObject)nso.Dso).DataStructureTypeCollection).Contains(DataStructureType.FUNC_STRUCTURE))
                    {
                        funcNso = func.GetObject(nso.Dso);
                    }
                    else
                    {
                        return ""; //noData
                    }
                }
                catch
                {
                    return ""; //noNso
                }
            }
            else
                funcNso = nso;

            //Get ProtocoldName
            while (true)
            {
                // The device object ends the climb without being checked, and the first ancestor
                // that has ProtocolName decides the result.
                if ((funcNso == null) || (funcNso.Dso.DataStructureObjectType.Equals(DataStructureObjectType.DEVICE_OBJECT)))
                    break;
                if (funcNso.Dso.HasProperty("ProtocolName"))
                {
                    protocol = (string)funcNso.Dso.GetPropertyValue("ProtocolName");
                    break;
                }
                funcNso = funcNso.GetParent();
            }
            return protocol;
        }

        /// <summary>
        /// Climbs from the given object to its IED node and chooses the target type by structure.
        /// In the IED SCL structure either IED type ends the climb; in the function structure the
        /// protocol decides, with IEC61850 protocols needing IEC61850_IED and others IED. Other
        /// structures, a missing parent, reaching the device object and any exception all give
        /// null.
        /// </summary>
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            IPCMNavigatorStructureObject iednso = selectedNso;
            try
            {
                if (selectedNso.StructureType == DataStructureType.IEDSCL_STRUCTURE)
                    while (iednso.Dso.DataStructureObjectType != DataStructureObjectType.IED && iednso.Dso.DataStructureObjectType != DataStructureObjectType.IEC61850_IED)
                    {
                        iednso = iednso.GetParent();
                        if ((iednso == null) || (iednso.Dso.DataStructureObjectType == DataStructureObjectType.DEVICE_OBJECT))
                        {
                            iednso = null;
                            break;
                        }
                    }
                else if (selectedNso.StructureType == DataStructureType.FUNC_STRUCTURE)
                {
                    string protocol = GetProtocol(selectedNso);
                    // An empty protocol from GetProtocol does not start with IEC61850, so it
                    // selects the plain IED search.
                    if (!protocol.StartsWith("IEC61850"))
                    {
                        while (iednso.Dso.DataStructureObjectType != DataStructureObjectType.IED)
                        {
                            iednso = iednso.GetParent();
                            // Running out of parents or reaching the device object means no
                            // matching IED lies above, so null is returned.
                            if ((iednso == null) || (iednso.Dso.DataStructureObjectType == DataStructureObjectType.DEVICE_OBJECT))
                            {
                                iednso = null;
                                break;
                            }
                        }
                    }
                    else
                    {
                        while (iednso.Dso.DataStructureObjectType != DataStructureObjectType.IEC61850_IED)
                        {
                            iednso = iednso.GetParent();
                            if ((iednso == null) || (iednso.Dso.DataStructureObjectType == DataStructureObjectType.DEVICE_OBJECT))
                            {
                                iednso = null;
                                break;
                            }
                        }
                    }
                }
                else
                    iednso = null;
            }
            catch
            {
                iednso = null;
            }
            return iednso;
        }

        /// <summary>
        /// Builds the prefix:local name that the switch cases compare against. An element without a
        /// prefix yields ":" followed by its local name, since XmlReader reports a missing prefix
        /// as an empty string; such names fall into default.
        /// </summary>
        private string getXMLNodeName(XmlReader xReader)
        {
            if (xReader.Prefix != null)
            {
                return xReader.Prefix + ":" + xReader.LocalName;
            }
            else
                return xReader.LocalName;
        }

        /// <summary>
        /// Advances the reader one node and returns that node's value, which is the element's text
        /// when the element holds plain text. Because the reader has moved, callers must read the
        /// element's attributes first, and the main loop's next Read continues after this node.
        /// </summary>
        private string getXMLValue(XmlReader xReader)
        {
            xReader.Read();
            return xReader.Value;
        }

        private string getXMLAttribute(XmlReader xReader, string attributeName)
        {
            // GetAttribute needs the reader on the element. It returns null for a missing
            // attribute, and this check also gives null when the node has no attributes at all.
            if (xReader.HasAttributes)
            {
                string attributeValue = xReader.GetAttribute(attributeName);
                return attributeValue;
            }
            return null;
        }
    }
}
