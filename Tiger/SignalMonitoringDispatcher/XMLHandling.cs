using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM;
using DRAVEVIO.PCM.PCMInterfaces.Data;
using DRAVEVIO.PCM.Utility;
using Logging = DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
using System.Linq;
using SignalMonitoringDispatcher;

namespace DRAVEVIO.FI.SignalMonitoringDispatcher
{
    /// <summary>
    /// One instance holds two loaded documents and the caches SignalList, forceDictionary,
    /// PredefinedSignalStatesDictionary and PredefinedSignalStatesCondition, which are filled on
    /// first use. Results of later calls therefore depend on the iedType and device values seen by
    /// earlier ones, and of these caches only SignalList is ever reset.
    /// </summary>
    public class XMLHandling
    {
        /// <summary>
        /// Design document set by the constructor. The XPath queries in GetModules and
        /// GetModulesWithCases run against it, and DestroyHandler drops it by setting it to null.
        /// </summary>
        XmlDocument xDoc = new XmlDocument();
        /// <summary>
        /// Filter document set by XmlFiltering; it stays empty until that call succeeds.
        /// InSignalList reads its /Monitoring/Filter section and GetPredefinedStates reads its
        /// /Monitoring/FilterRules section, both selected by IED type.
        /// </summary>
        XmlDocument xFilter = new XmlDocument();
        /// <summary>
        /// Anchored regular expressions made from the filter entries, kept in filter order. Null
        /// means not built yet, so InSignalList builds it on the next check; both design-reading
        /// methods set it back to null so that each of their calls starts from the current filter
        /// and iedType.
        /// </summary>
        private List<System.Text.RegularExpressions.Regex> SignalList = null;
        /// <summary>
        /// Maps a pattern's source text to the value of its forceable attribute. InSignalList looks
        /// up a matched Regex through ToString, which returns the pattern text it was built from,
        /// so keys and lookups agree. The map is never cleared, and an entry added for a pattern
        /// text keeps its first value even after SignalList is rebuilt.
        /// </summary>
        Dictionary<string, bool> forceDictionary = new Dictionary<string, bool>();
        /// <summary>
        /// Static, so every instance shares it. GetGOOSEModules empties it and refills it with the
        /// distinct config references of the current call, including references whose signals were
        /// then rejected.
        /// </summary>
        public static List<string> GOOSESignalList = new List<string>();

        /// <summary>
        /// Rules from the filter's FilterRules section, each mapping a name pattern to a table from
        /// state number to SignalState. It is built on the first GetPredefinedStates call using the
        /// iedType given then and is never rebuilt, so later calls reuse those rules whatever IED
        /// type they pass. If building throws, it stays as the partly filled dictionary.
        /// </summary>
        Dictionary<System.Text.RegularExpressions.Regex, Dictionary<int, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState>> PredefinedSignalStatesDictionary = null;
        /// <summary>
        /// Device parameter values keyed by parameter name, filled by Read_SignalStateSetupChoice.
        /// A name is read from the device at most once per instance; when the device is offline or
        /// the read fails, the empty string is stored and reused.
        /// </summary>
        Dictionary<string, string> PredefinedSignalStatesCondition = null;

        /// <summary>
        /// Loads the design document from XMLpath. On any failure it creates an error
        /// PCMToolMessage and still returns normally, leaving xDoc as an empty XmlDocument, so the
        /// caller cannot tell from the constructor alone whether loading worked.
        /// </summary>
        public XMLHandling(string XMLpath)
        {
            try
            {
                // XML File to load filter
                xDoc.XmlResolver = null;
                // Because XmlResolver was set to null on the line above, Load does not fetch
                // external DTDs or entities that the file refers to.
                xDoc.Load(XMLpath);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Initialization of XML handling failed in SignalMonitoringDispatcher: " + e.Message, Logging.Category.Error);
            }
        }

        /// <summary>
        /// Loads the filter document the same way the constructor loads the design, with the same
        /// failure handling. A newly loaded filter affects signal selection only after SignalList
        /// is reset, which the next GetModules or GetModulesWithCases call does. The FilterRules
        /// table in PredefinedSignalStatesDictionary is not rebuilt.
        /// </summary>
        public void XmlFiltering(string XMLpath)
        {
            try
            {
                // XML File to load filter
                xFilter.XmlResolver = null;
                xFilter.Load(XMLpath);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Initialization of XML handling failed in SignalMonitoringDispatcher: " + e.Message, Logging.Category.Error);
            }
        }

        /// <summary>
        /// Returns one Module per distinct qualifying Function name, built from the IOData
        /// parameters in the design document. Control passes through three stages: namespace
        /// registration, a scan that groups Parameter nodes by Function name, and a build loop that
        /// turns each accepted parameter into a Channel with one LocalSignal. cntSignals receives
        /// the total number of channels across all returned modules. Functions or signals that fail
        /// the checks are left out rather than ending the call, but a grouped parameter that lacks
        /// its name attribute, Values element or type attribute throws out of the method.
        /// </summary>
        public Module[] GetModules(string iedType, List<string> validNames, ref Hashtable forceHash, out int cntSignals, Dictionary<string, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.ChannelType> channelTypeMappings, IPCMNavigatorStructureObject nso)
        {
            // select all function datasets get the first node "name"
            XmlNodeList SAObjects = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.XMLHandler.GetXPathNodes(xDoc, @"//commonSA:SAObjects/commonSA:Object[@type = 'Function']");
            // isValidSignalName is read the opposite way to its name: true means the current
            // signal is rejected and false means it will be added. Each signal starts at false,
            // and any failed check sets it to true.
            bool isValidSignalName = false;
            bool _isForceable = false;

            // Prefixes for the XPath queries below come only from namespaces in scope on the
            // document element, so the commonSA prefix must be declared there, otherwise those
            // queries cannot resolve it.
            XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(xDoc.NameTable);
            // A default namespace has no prefix, and XPath 1.0 can only address namespaced
            // elements through a prefix, so the default namespace is registered under "local".
            string defaultNS = "local";
            string ns = string.Empty;
            string uri = string.Empty;
            List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel> newList = new List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel>();
            // Starts at zero and grows by one for each channel added to any module.
            cntSignals = 0;
            string name = null;
            if (xDoc != null)
            {
                // Register the namespaces of the document
                SignalList = null;
                // The root element's namespace axis is walked with MoveToFirstNamespace and
                // MoveToNextNamespace. That axis also reports the built-in xml namespace, which
                // the StartsWith check below leaves out, together with any other prefix beginning
                // with "xml".
                XPathNavigator it = xDoc.DocumentElement.CreateNavigator();
                if (it.MoveToFirstNamespace())
                {
                    do
                    {
                        if (!it.Name.StartsWith("xml"))
                        {
                            // An empty prefix is the default namespace declaration; every other
                            // prefix is registered under its own name.
                            if (it.Name == "")
                            {
                                name = defaultNS;
                                ns = defaultNS;
                                ns += ":";
                                uri = it.Value;
                            }
                            else
                                name = it.Name;

                            xmlNamespaceManager.AddNamespace(name, it.Value);
                        }
                    } while (it.MoveToNextNamespace());
                }
            }
            else
            {
                throw new PCMToolException("Application Design file not loaded!", Logging.Category.Error);
            }

            // Create two lists witch hold information about the Parent Datasets to the signals we have,
            // and to what signals the datasets are containing. In an attempt to reduce the amount of times
            // navigating through all nodes in the application design file.

            List<string> iOmeasurements = new List<string>();
            List<XmlNode> iOmeasurementsNodes = new List<XmlNode>();
            // Maps each Function name to its IOData Parameter nodes in document order. Functions
            // that share a name add to the same list, so their parameters end up in one module. A
            // qualifying function with no IOData parameter gets no entry and so produces no
            // module.
            Dictionary<string, List<XmlNode>> signalMatchToName = new Dictionary<string, List<XmlNode>>();
            // Maps each Function name to the commonSA:Node id read for the first qualifying
            // function of that name; the build loop uses it as the module name.
            Dictionary<string, string> dataSet = new Dictionary<string, string>();
            // NodeID keeps its value from one function to the next. When a function has no
            // readable Node id, the value recorded for it is the id read for an earlier function,
            // or the empty string if none has been read yet.
            string NodeID = "";

            foreach (XmlNode function in SAObjects)
            {
                // Only the first child whose local name is Name, compared without case, is
                // examined. The break after it ends the child loop, so any further Name children
                // are ignored.
                foreach (XmlNode node in function.ChildNodes)
                {
                    // Take out the Name of the Dataset = "Function"
                    if (String.Compare(node.LocalName, "Name", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Get the ID refferante to the saved position in plant
                        try
                        {
                            // A missing Node element or id attribute throws here, and the empty
                            // catch keeps the previous NodeID.
                            NodeID = function.SelectSingleNode("commonSA:Node", xmlNamespaceManager).Attributes["id"].Value;
                        }
                        catch
                        { }
                        try
                        {
                            int lastIndex = node.InnerText.LastIndexOf("_");
                            // A name qualifies if validNames contains the whole name, the name
                            // without its last "_" suffix, or the name without its last two
                            // suffixes. It must also contain "_Monitoring". For example,
                            // "X_Monitoring_2_1" is tried as "X_Monitoring_2_1", "X_Monitoring_2"
                            // and "X_Monitoring". The whole name is tried first; a name with no "_",
                            // or only one, that is not in validNames throws inside Substring or
                            // LastIndexOf. The empty catch below swallows that, so the function is
                            // skipped.
                            if ((validNames.Contains(node.InnerText) || validNames.Contains(node.InnerText.Substring(0, lastIndex)) || validNames.Contains(node.InnerText.Substring(0, node.InnerText.LastIndexOf("_", lastIndex - 1, lastIndex - 1)))) && node.InnerText.Contains("_Monitoring"))
                            {
                                // Reached only when the name qualifies and contains "_Monitoring".
                                // Any exception in this try, including those from the name test,
                                // skips the whole Function without a message.
                                iOmeasurementsNodes.Add(function);
                                // Save the signal paths and then compare them to the signal list
                                iOmeasurements.Add(node.InnerText);
                                // Each Values element with dataCategory IOData marks its parent
                                // Parameter as a signal. The Parameter, not the Values element, is
                                // stored, so later queries such as commonSA:Values and the name
                                // attribute are relative to the Parameter.
                                foreach (XmlNode signal in function.SelectNodes("commonSA:Parameters/commonSA:Parameter/commonSA:Values[@dataCategory = 'IOData']", xmlNamespaceManager))
                                {
                                    XmlNode measurementValue = signal;

                                    if (!signalMatchToName.ContainsKey(node.InnerText))
                                    {
                                        signalMatchToName.Add(node.InnerText, new List<XmlNode>());
                                        signalMatchToName[node.InnerText].Add(measurementValue.ParentNode);
                                    }
                                    else
                                    {
                                        signalMatchToName[node.InnerText].Add(measurementValue.ParentNode);
                                    }
                                    // Only the first id per name is kept; a later function with
                                    // the same name does not change the module name.
                                    if (!dataSet.ContainsKey(node.InnerText))
                                    {
                                        dataSet.Add(node.InnerText, NodeID);
                                    }
                                }
                            }
                        }
                        catch
                        { }
                        // to go ut of the foreach, we already have what we're looking for.
                        break;
                    }
                }
            }

            // Collects modules that end with at least one channel, in the order signalMatchToName
            // yields its keys.
            List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Module> doneObjects = new List<Module>();
            List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Module> priList = new List<Module>();

            int i_pri = 0;
            int cntSA = 0;

            // Loop all "Function" sets matching a validNames entry.
            foreach (string value in signalMatchToName.Keys)
            {
                // One Module is made per grouped Function name; its Name, Type and Slot are set
                // after its channels are built.
                DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Module module = new DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Module();
                cntSA = signalMatchToName[value].Count;
                List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel> channels = new List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel>();
                cntSA = 0;
                // Loop all signals within the first signal which matches a valid name.
                foreach (XmlNode signalsObjectDescription in signalMatchToName[value])
                {
                    // default to all signals not valid, will enable this if they are found on the
                    // valid list.
                    isValidSignalName = false;
                    _isForceable = false;
                    // A new Channel and LocalSignal are created for every parameter, but they are
                    // linked into the module only if the signal is accepted at the end of this
                    // iteration.
                    DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel channel = new DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel();
                    LocalSignal signal = new LocalSignal();
                    // The Parameter's name attribute is the config reference used for the filter
                    // test, the channel type mapping and the rule lookup. A Parameter without it
                    // throws out of GetModules, since nothing here catches the exception.
                    signal.ConfigReference = signalsObjectDescription.Attributes["name"].InnerText;
                    string range = string.Empty;
                    // The first Values child supplies the type in s and, for singleChoice, the
                    // list of states. A missing Values element or type attribute also throws out
                    // of the method.
                    System.Xml.XmlNode analogMeasurementValue = signalsObjectDescription.SelectSingleNode(@"commonSA:Values", xmlNamespaceManager);
                    string s = string.Empty;
                    s = analogMeasurementValue.Attributes["type"].InnerText;

                    signal.Unit = string.Empty;

                    // InSignalList also sets _isForceable from the matching filter entry.
                    // Overwriting s with "dontAdd" makes it match neither type branch, so the
                    // final else rejects the signal without any error message.
                    if (!InSignalList(signal.ConfigReference.ToString(), iedType, out _isForceable))
                    {
                        // The list of values we have limits the signals we want.
                        s = "dontAdd";
                    }

                    // If signal type is numerical.
                    if (string.Compare(s, "numerical", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // When a Value node is present, its text becomes signal.Value; a missing
                        // Value node leaves it unset and is not treated as an error.
                        if (signalsObjectDescription.SelectSingleNode("commonSA:Value", xmlNamespaceManager) != null)
                            signal.Value = signalsObjectDescription.SelectSingleNode("commonSA:Value", xmlNamespaceManager).InnerText;// if it's a float, max value should be converted properly.

                        // Check if the signal has a "Max" value node, this will say how long the 
                        // signal could be and how many digits it is.
                        if (signalsObjectDescription.SelectSingleNode(@"commonSA:Values/commonSA:Max", xmlNamespaceManager) == null)
                        {
                            // A numerical signal without Max is reported and rejected, because the
                            // digit count below is taken from Max.
                            new PCMToolMessage("Invalid XML. Max value missing from " + signal.ConfigReference.ToString(), Logging.Category.Error);
                            isValidSignalName = true;
                        }
                        else
                        {
                            // The Max text is kept in range for the digit count below, for example
                            // "12.50" or "100".
                            range = signalsObjectDescription.SelectSingleNode(@"commonSA:Values/commonSA:Max", xmlNamespaceManager).InnerText;

                            channel.Type = DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.ChannelType.Analog;

                            //Check if the Unit attribute exists
                            string format = string.Empty;
                            try
                            {
                                // The Formats use attribute names the Format id that carries the
                                // unit. A missing Formats element or use attribute throws and is
                                // reported by the catch, while a missing Format or unit attribute
                                // is reported here. In both cases the signal is still accepted,
                                // with an empty Unit.
                                format = signalsObjectDescription.SelectSingleNode(@"commonSA:Values/commonSA:Formats", xmlNamespaceManager).Attributes["use"].InnerText;
                                if (signalsObjectDescription.SelectSingleNode(@"commonSA:Values/commonSA:Formats/commonSA:Format[@id = '" + format + "']", xmlNamespaceManager) == null || signalsObjectDescription.SelectSingleNode(@"commonSA:Values/commonSA:Formats/commonSA:Format[@id = '" + format + "']", xmlNamespaceManager).Attributes["unit"] == null)
                                {
                                    new PCMToolMessage("Unit value missing from " + signal.ConfigReference.ToString(), Logging.Category.Error);
                                    signal.Unit = string.Empty;
                                }
                                else
                                {
                                    signal.Unit = signalsObjectDescription.SelectSingleNode(@"commonSA:Values/commonSA:Formats/commonSA:Format[@id = '" + format + "']", xmlNamespaceManager).Attributes["unit"].InnerText;
                                }
                            }
                            catch
                            {
                                new PCMToolMessage("Invalid XML. Unit value missing from " + signal.ConfigReference.ToString(), Logging.Category.Error);
                            }
                        }
                    }
                    else if (string.Compare(s, "singleChoice", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Case of configuration dataset exists

                        range = "1";

                        // A channel type mapping keyed by the config reference overrides the
                        // default Digital type for single-choice signals, and range is fixed at
                        // "1", which gives one digit.
                        if (channelTypeMappings.ContainsKey(signal.ConfigReference.ToString()))
                            channel.Type = channelTypeMappings[signal.ConfigReference.ToString()];
                        else
                            channel.Type = DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.ChannelType.Digital;
                    }
                    else
                        // if unknown type, skip this...
                        isValidSignalName = true;

                    // Getting the number of digits of the Max value of the signal number.
                    // Also checks if the number is a real number or a whole.
                    if (range.Contains("."))
                    {
                        // Worked example: Max "12.50" has length 5, so NumberOfDigits is 4 (the
                        // point is not counted), and the point at index 2 gives 5 - 2 - 1 = 2
                        // digits after it. Max "100" gives 3 and 0, and a rejected signal with an
                        // empty range gives 0 and 0.
                        signal.NumberOfDigits = range.Length - 1;
                        signal.NumberOfDigitsAfterComma = range.Length - range.LastIndexOf(".") - 1;
                    }
                    else
                    {
                        signal.NumberOfDigits = range.Length;
                        signal.NumberOfDigitsAfterComma = 0;
                    }

                    // if all values are setted correctly fill in all other missing values.
                    if (!isValidSignalName)
                    {
                        // Forcing is allowed only when the matching filter entry has a forceable
                        // attribute that parses as true; otherwise it stays off.
                        signal.IsForcingPossible = false;
                        isValidSignalName = true;
                        // Setting the default value of forcing to what's setted in the filter.
                        if (_isForceable)
                        {
                            signal.IsForcingPossible = true;
                        }
                        // The signal was marked rejected again on the line above. It is kept only
                        // if, among its Access elements in order, the first one reading Write,
                        // Read or ReadWrite (in any case) is Read or ReadWrite. A Write first, no
                        // Access element at all, or only other texts leave it rejected.
                        foreach (XmlNode access in signalsObjectDescription.SelectNodes(@"commonSA:Access", xmlNamespaceManager))
                        {
                            if (string.Compare(access.InnerText, "Write", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                break;
                            }
                            else if (string.Compare(access.InnerText, "ReadWrite", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(access.InnerText, "Read", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                isValidSignalName = false;
                                break;
                            }
                        }

                        List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState> states = new List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState>();
                        if (string.Compare(s, "singleChoice", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // Every child node of the Values element is read as one state, using
                            // its textID and value attributes. A child that lacks either attribute
                            // throws out of the method.
                            foreach (XmlNode item in analogMeasurementValue.ChildNodes)
                            {
                                DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState state = new DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState();
                                state.Description = item.Attributes["textID"].Value;
                                state.ID = item.Attributes["value"].Value;
                                state.ActivateLED = false;
                                state.HasPredefinedColor = false;
                                // Applies the LED, blink and colour settings of the matching
                                // FilterRules state whose number equals this state's ID; with no
                                // match, the defaults set just above stay.
                                GetPredefinedState((IPCMNavigatorStructureObject)nso, ref state, signal.ConfigReference.ToString());
                                // The state whose ID equals the signal's Value text, compared
                                // without case, becomes the current state. With no Value, or no
                                // equal ID, CurrentSignalState is not set here.
                                if (signal.Value != null && string.Compare(state.ID.ToString(), signal.Value.ToString(), StringComparison.InvariantCultureIgnoreCase) == 0)
                                    signal.CurrentSignalState = state;
                                states.Add(state);
                            }
                            signal.SignalPredefinedStates = states.ToArray();
                        }

                        try
                        {
                            // DescID becomes the displayed signal name. When it is missing, the
                            // catch reports it and the signal is still added, without a Name.
                            signal.Name = signalsObjectDescription.SelectSingleNode(@"commonSA:DescID", xmlNamespaceManager).InnerText;
                        }
                        catch
                        {
                            new PCMToolMessage("SignalMonitoring XML file not valid. Signal Value node not defined.", Logging.Category.Error);
                        }
                        // Parent links run both ways: the signal points to its channel here, and
                        // below the channel is given the signal and its module.
                        signal.Parent = channel;
                        try
                        {
                            channel.Name = signalsObjectDescription.Attributes["name"].Value;
                        }
                        catch
                        {
                            new PCMToolMessage("SignalMonitoring XML file not valid. Channel attributes not defined.", Logging.Category.Error);
                        }
                    }
                    // If we have not had any troubles reading the signal, add it to the 
                    // Channel list.
                    if (!isValidSignalName)
                    {
                        // Each channel carries exactly one signal.
                        channel.Signals = new DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Signal[] { signal };
                        channel.Parent = module;
                        channels.Add(channel);
                        cntSA++;
                        cntSignals += 1;
                    }

                }

                try
                {
                    // The module is named after the design's Node id recorded for the Function,
                    // which is the empty string when no id was ever read.
                    if (dataSet.ContainsKey(value))
                        module.Name = dataSet[value];
                    else
                        module.Name = value;

                    // Type and Slot are always "." for modules built here, as they are in the
                    // other two builders.
                    module.Type = ".";
                    module.Slot = ".";
                }
                catch
                {
                    new PCMToolMessage("SignalMonitoring XML file not valid. Module attributes not defined.", Logging.Category.Error);
                }
                // If any signals in this data set has been read, add the module and its related channels
                // to the list.
                if (channels.Count > 0)
                {
                    // A module with no accepted channel is dropped, so an empty result means no
                    // signal passed every check.
                    module.Channels = channels.ToArray();
                    doneObjects.Add(module);
                }
            }
            iOmeasurementsNodes = null;
            return doneObjects.ToArray();
        }

        /// <summary>
        /// Builds one Module per GOOSE control block that
        /// ConPackUtilities.GetGOOSEModulesWithSignals returns for nso, with one channel per entry
        /// whose type is recognised. This method does not read the design or filter documents; the
        /// entry text alone decides the signal. Booleans become Digital channels with two states,
        /// dbpos signals get four coloured states, and int8, int32, int64 and ENUM become Analog
        /// channels with a numeric range. Float entries and unknown types are left out, and
        /// cntSignals receives the total number of channels created.
        /// </summary>
        public Module[] GetGOOSEModules(string iedType, List<string> validNames, ref Hashtable forceHash, out int cntSignals, Dictionary<string, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.ChannelType> channelTypeMappings, IPCMNavigatorStructureObject nso)
        {
            ConPackUtilities cfu = new ConPackUtilities();
            List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Module> doneObjects = new List<Module>();
            bool isValidSignalName = false;
            // range is shared by every entry of every control block, and only recognised types
            // overwrite it. The empty check below can therefore fail only while no earlier entry
            // has set it.
            string range = string.Empty;
            Dictionary<string, List<string>> goCBDict = null;
            cntSignals = 0;

            //Get all GOOSE Control block feeding GooseInCtlBlock
            goCBDict = cfu.GetGOOSEModulesWithSignals(nso);
            //GOOSESignalList
            if (GOOSESignalList == null)
                GOOSESignalList = new List<string>();
            else if (GOOSESignalList.Count > 0)
                GOOSESignalList.Clear();
            // If the helper returns a null dictionary, the method returns an empty array with
            // cntSignals at 0, and GOOSESignalList has already been emptied by then.
            if (goCBDict != null)
            {
                // Loop all GOOSEControlBlock which matches a validNames entry.
                foreach (KeyValuePair<string, List<string>> goCB in goCBDict)
                {
                    // The module is filled in only if at least one entry of this control block is
                    // accepted.
                    DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Module module = new DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Module();
                    List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel> channels = new List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel>();
                    // Loop all signals within the first signal which matches a valid name.
                    foreach (string goInfo in goCB.Value)
                    {
                        isValidSignalName = false;
                        // Each entry has the form "reference,type": the first token is the config
                        // reference and the second is the type name. Entries with fewer than two
                        // tokens are skipped, and any further tokens are ignored. For example,
                        // "A.B.C,BOOLEAN" gives reference "A.B.C" and type "BOOLEAN".
                        string[] tokens = goInfo.Split(',');

                        if (tokens.Length >= 2)
                        {
                            string configReference = tokens[0];
                            string type = tokens[1]; // string of GOOSEType
                            LocalSignal signal = new LocalSignal();
                            DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel ch = new DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel();
                            signal.ConfigReference = configReference;
                            signal.Name = configReference;
                            signal.Unit = string.Empty;
                            // signal.Type keeps the original type text, except that dbpos is shown
                            // as "String". ENUM is treated as INT32 only for the checks below, so
                            // an ENUM entry keeps Type "ENUM" but gets the int32 range.
                            signal.Type = string.Compare(type, "dbpos", StringComparison.InvariantCultureIgnoreCase) == 0 ? "String" : type;
                            if (type.Equals("ENUM", StringComparison.InvariantCultureIgnoreCase))
                            {
                                type = "INT32";
                            }

                            // The reference is recorded before the type checks, so rejected
                            // entries such as floats still appear in GOOSESignalList, each
                            // reference once.
                            if (!GOOSESignalList.Contains(configReference))
                                GOOSESignalList.Add(configReference);

                            // Forcing is allowed for every accepted GOOSE signal. Only the float
                            // branch turns it off, and that branch rejects the signal anyway.
                            signal.IsForcingPossible = true;

                            // If signal type is not an integer.
                            if (type.Length >= 3 && string.Compare(type.Substring(0, 3), "int", StringComparison.InvariantCultureIgnoreCase) != 0)
                            {
                                #region singleChoice
                                //Setting list of signal states
                                List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState> states = new List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState>();
                                // This is the non-integer branch, taken for type names of three or
                                // more characters that do not start with "int". Shorter type names
                                // go to the integer branch, where they match nothing and are
                                // rejected.
                                if (string.Compare(type, "boolean", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // Two states, 0 and 1, are made with text ids STD_BOOL_0 and
                                    // STD_BOOL_1, both with the LED active and a predefined yellow
                                    // colour. Range "1" gives one digit.
                                    for (int stateValue = 0; stateValue < 2; stateValue++)
                                    {
                                        DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState state = new DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState();
                                        state.Description = "STD_BOOL_" + stateValue.ToString();
                                        state.ID = stateValue.ToString();
                                        state.ActivateLED = true;
                                        state.HasPredefinedColor = true;
                                        states.Add(state);
                                        state.StateColor = System.Drawing.Color.Yellow;

                                    }
                                    signal.RangeMax = "1";
                                    range = "1";
                                }
                                else if (string.Compare(type, "dbpos", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // Four states, 0 to 3, are made: state 1 is green, 2 is red
                                    // and 3 is yellow, while state 0 is marked HasPredefinedColor
                                    // without a colour being assigned here. RangeMin "0" and
                                    // RangeMax "3" give one digit.
                                    for (uint stateValue = 0; stateValue < 4; stateValue++)
                                    {
                                        DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState state = new DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState();
                                        state.Description = "STD_Dbpos_" + stateValue.ToString();
                                        state.ID = stateValue.ToString();
                                        if (string.Compare(state.ID.ToString(), "1", StringComparison.InvariantCultureIgnoreCase) == 0)
                                            state.StateColor = System.Drawing.Color.Green;
                                        else if (string.Compare(state.ID.ToString(), "2", StringComparison.InvariantCultureIgnoreCase) == 0)
                                            state.StateColor = System.Drawing.Color.Red;
                                        else if (string.Compare(state.ID.ToString(), "3", StringComparison.InvariantCultureIgnoreCase) == 0)
                                            state.StateColor = System.Drawing.Color.Yellow;
                                        state.ActivateLED = true;
                                        state.HasPredefinedColor = true;
                                        states.Add(state);
                                    }
                                    signal.RangeMin = "0";
                                    signal.RangeMax = "3";
                                    range = "3";
                                }
                                else if (type.Length >= 5 && string.Compare(type.Substring(0, 5), "float", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // Float types get the full float range, but forcing is turned
                                    // off and the signal is rejected, so no channel is made for
                                    // them.
                                    signal.RangeMin = 0;
                                    signal.RangeMax = float.MaxValue;
                                    range = float.MaxValue.ToString();
                                    signal.IsForcingPossible = false;
                                    isValidSignalName = true;
                                }
                                else
                                    isValidSignalName = true;

                                // Only the boolean and dbpos branches produce states; other types
                                // leave SignalPredefinedStates unchanged.
                                if (states.Count > 0)
                                    signal.SignalPredefinedStates = states.ToArray();
                                #endregion
                            }
                            else
                            {
                                #region numericalChoice

                                // int32, int64 and int8 (and ENUM, which was mapped to int32) get
                                // a range from 0 to the type's maximum. Any other name starting
                                // with "int", or shorter than three characters, is rejected.
                                if (string.Compare(type, "int32", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    signal.RangeMin = 0;
                                    signal.RangeMax = int.MaxValue;
                                    range = int.MaxValue.ToString();
                                }
                                else if (string.Compare(type, "int64", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    signal.RangeMin = 0;
                                    signal.RangeMax = long.MaxValue;
                                    range = long.MaxValue.ToString();
                                }
                                else if (string.Compare(type, "int8", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // int8 uses byte.MaxValue, so the range is 0 to 255 and
                                    // NumberOfDigits is 3.
                                    signal.RangeMin = 0;
                                    signal.RangeMax = (int)byte.MaxValue;
                                    range = byte.MaxValue.ToString();
                                }
                                else
                                    isValidSignalName = true;
                                #endregion

                            }

                            // Getting the number of digits of the Max value of the signal number.
                            // Also checks if the number is a real number or a whole.
                            if (!string.IsNullOrEmpty(range))
                            {
                                // Any range containing a point gets a fixed 8 digits, 3 of them
                                // after the point. Otherwise the digit count is the length of the
                                // maximum, for example 10 for int32 ("2147483647") and 19 for
                                // int64.
                                if (range.Contains("."))
                                {
                                    signal.NumberOfDigits = 8;
                                    signal.NumberOfDigitsAfterComma = 3;
                                }
                                else
                                {
                                    signal.NumberOfDigits = range.Length;
                                    signal.NumberOfDigitsAfterComma = 0;
                                }
                            }
                            else
                            {
                                // Reached only while range is still empty, which the shared range
                                // described above limits to entries that come before any
                                // recognised type.
                                new PCMToolMessage("Max value missing from " + signal.ConfigReference.ToString(), Logging.Category.Error);
                                isValidSignalName = true;
                            }

                            // if all values are setted correctly fill in all other missing values.
                            if (!isValidSignalName)
                            {
                                // The channel type follows the type name: boolean gives Digital,
                                // dbpos leaves the channel's default type, and every other
                                // accepted type gives Analog.
                                ch.Name = signal.Name;
                                if (string.Compare(type, "boolean", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    ch.Type = DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.ChannelType.Digital;
                                else if (string.Compare(type, "dbpos", StringComparison.InvariantCultureIgnoreCase) != 0)
                                    ch.Type = DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.ChannelType.Analog;

                                signal.Parent = ch;
                                ch.Signals = new DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Signal[] { signal };
                                ch.Parent = module;
                                channels.Add(ch);
                                cntSignals++;
                            }

                        }
                    }
                    // If any signals in this data set has been read, add the module and its related channels
                    // to the list.
                    if (channels.Count > 0)
                    {
                        // The control block key becomes the module name, and ConfigReference
                        // "GOOSE" marks the module as built by this method.
                        module.Name = goCB.Key;
                        module.Type = ".";
                        module.Slot = ".";
                        module.Channels = channels.ToArray();
                        module.ConfigReference = "GOOSE";
                    }
                    // Only modules whose Channels were set above are returned, which happens only
                    // when at least one channel was accepted.
                    if (module.Channels != null && module.Channels.Any())
                        doneObjects.Add(module);
                }
            }

            return doneObjects.ToArray();
        }

        /// <summary>
        /// Returns one Module per qualifying Function name, as GetModules does, but only for
        /// Parameters that carry a cases attribute. For each such signal it reads the condition
        /// parameters from the device and evaluates every Case condition against the values read.
        /// It then takes type, Max, unit, Access, DescID and states from the chosen Case. Signals
        /// that cannot be evaluated because the device is offline or the read fails are skipped and
        /// counted; if any were, an error message and a message box follow once all modules are
        /// built, and the communication session is ended once at the end.
        /// </summary>
        public Module[] GetModulesWithCases(string iedType, List<string> validNames, ref Hashtable forceHash, out int cntSignals, Dictionary<string, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.ChannelType> channelTypeMappings, IPCMNavigatorStructureObject nso)
        {
            // select all function datasets get the first node "name"
            XmlNodeList SAObjects = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.XMLHandler.GetXPathNodes(xDoc, @"//commonSA:SAObjects/commonSA:Object[@type = 'Function']");

            XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(xDoc.NameTable);
            bool isValidSignalName = false;
            bool _isForceable = false;
            bool validCase = false;
            string ns = null;
            string defaultNS = "local";
            string uri = null;
            string name = string.Empty;
            // caseId is declared outside the signal loop and reset for each signal. If no case
            // matches, it stays empty and the Case lookup below returns null.
            string caseId = string.Empty;
            // parCase holds the id of the Case being read; an id that is not a number parses to 0.
            int parCase = 0;
            // Counts signals skipped because the device was offline or the parameter read failed.
            // Any nonzero count triggers the message box near the end.
            int InvalidSignalsCount = 0;
            List<string> parList = new List<string>();
            List<XmlNode> iOmeasurementsNodes = new List<XmlNode>();
            Dictionary<string, List<XmlNode>> signalMatchToName = new Dictionary<string, List<XmlNode>>();
            Dictionary<string, string> dataSet = new Dictionary<string, string>();
            string NodeID = "";

            // One helper serves the whole call, and the online state is queried once right after
            // it is created, so every signal in this call uses that same answer.
            DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.CommunicationHelper comHelper = new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.CommunicationHelper(nso);
            bool? isOnline = null;
            isOnline = comHelper.IsDeviceOnline(nso, CommunicationHelper.CommunicationProtocol.AOU);

            List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel> newList = new List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel>();
            cntSignals = 0;
            if (xDoc != null)
            {
                // Register the namespaces of the document
                SignalList = null;
                // Namespaces are registered exactly as in GetModules, with the default namespace
                // under "local".
                XPathNavigator it = xDoc.DocumentElement.CreateNavigator();
                if (it.MoveToFirstNamespace())
                {
                    do
                    {
                        if (!it.Name.StartsWith("xml"))
                        {
                            if (it.Name == "")
                            {
                                name = defaultNS;
                                ns = defaultNS;
                                ns += ":";
                                uri = it.Value;
                            }
                            else
                                name = it.Name;

                            xmlNamespaceManager.AddNamespace(name, it.Value);
                        }
                    } while (it.MoveToNextNamespace());
                }
            }
            else
            {
                throw new PCMToolException("Application Design file not loaded!", Logging.Category.Error);
            }


            // Loop all functions in the Application Design
            foreach (XmlNode function in SAObjects)
            {
                foreach (XmlNode node in function.ChildNodes)
                {
                    // Take out the Name of the Dataset = "Function"
                    if (String.Compare(node.LocalName, "Name", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Get the ID refferante to the saved position in plant
                        try
                        {
                            NodeID = function.SelectSingleNode("commonSA:Node", xmlNamespaceManager).Attributes["id"].Value;
                        }
                        catch
                        { }
                        try
                        {
                            int lastIndex = node.InnerText.LastIndexOf("_");
                            // Same name rule as in GetModules: full name, minus the last "_"
                            // suffix, or minus the last two suffixes, and the name must contain
                            // "_Monitoring". Names with fewer than two "_" that are not in
                            // validNames throw and are skipped by the catch.
                            if ((validNames.Contains(node.InnerText) || validNames.Contains(node.InnerText.Substring(0, lastIndex)) || validNames.Contains(node.InnerText.Substring(0, node.InnerText.LastIndexOf("_", lastIndex - 1, lastIndex - 1)))) && node.InnerText.Contains("_Monitoring"))
                            {
                                iOmeasurementsNodes.Add(function);
                                parList.Add(node.InnerText);
                                // Save the signal paths and then compare them to the signal list
                                foreach (XmlNode signal in function.SelectNodes("commonSA:Parameters/commonSA:Parameter", xmlNamespaceManager))
                                {
                                    // A Parameter counts only if one of its attributes is named
                                    // cases, compared without case. Unlike in GetModules, every
                                    // Parameter is a candidate, whatever the dataCategory of its
                                    // Values.
                                    foreach (XmlAttribute attribute in signal.Attributes)
                                    {
                                        if (string.Compare(attribute.Name, "cases", StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            validCase = true;
                                            break;
                                        }
                                        else
                                            validCase = false;
                                    }
                                    //We only want signals with cases in it.
                                    if (validCase)
                                    {
                                        // The Parameter node itself is stored, so the Case, Value
                                        // and name queries in the build loop are relative to it.
                                        if (!signalMatchToName.ContainsKey(node.InnerText))
                                        {
                                            signalMatchToName.Add(node.InnerText, new List<XmlNode>());
                                            signalMatchToName[node.InnerText].Add(signal);
                                        }
                                        else
                                        {
                                            signalMatchToName[node.InnerText].Add(signal);
                                        }
                                        if (!dataSet.ContainsKey(node.InnerText))
                                        {
                                            dataSet.Add(node.InnerText, NodeID);
                                        }
                                    }

                                }
                            }
                        }
                        catch
                        { }
                        // to go ut of the foreach, we already have what we're looking for.
                        break;
                    }
                }
            }

            List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Module> doneObjects = new List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Module>();

            int i_pri = 0;
            int cntSA = 0;// Loop all "Function" sets matching a validNames entry.
            foreach (string value in signalMatchToName.Keys)
            {
                DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Module module = new DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Module();
                List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel> channels = new List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel>();
                cntSA = 0;
                // Loop all signals within the first signal which matches a valid name.
                foreach (XmlNode signalsObjectDescription in signalMatchToName[value])
                {
                    // Per-signal reset: the flags, caseId and the three condition dictionaries
                    // start fresh for each Parameter.
                    isValidSignalName = false;
                    _isForceable = false;
                    DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel channel = new DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Channel();
                    LocalSignal signal = new LocalSignal();

                    // The three dictionaries hold, by Case id, the parameter name, operator and
                    // comparison value of that Case's first Condition; if several Cases share an
                    // id, the first one read wins.
                    Dictionary<int, string> dictParameterNames = new Dictionary<int, string>();
                    Dictionary<int, string> dictParameterOperator = new Dictionary<int, string>();
                    Dictionary<int, string> dictParameterValue = new Dictionary<int, string>();
                    // Names to read from the device, in Case order; a parameter used by several
                    // Cases is listed once for each of those Cases.
                    List<string> parameterNameList = new List<string>();
                    List<PCMParameterDescription> parameterValueList = new List<PCMParameterDescription>();

                    XmlNode parameterConditions = null;

                    int parameters = 0;
                    string resultCase = string.Empty;
                    caseId = string.Empty;

                    signal.ConfigReference = signalsObjectDescription.Attributes["name"].InnerText;
                    signal.Unit = string.Empty;

                    // Skip signals which are not in the signal list.
                    if (!InSignalList(signal.ConfigReference.ToString(), iedType, out _isForceable))
                    {
                        // Signals outside the filter are skipped before any device read, so they
                        // neither touch the device nor count as invalid.
                        continue;
                    }

                    // The cases attribute is the number of Cases to evaluate. A value that is not
                    // a number leaves the count at 0, so no case is chosen and the signal is
                    // rejected.
                    int.TryParse(signalsObjectDescription.Attributes["cases"].Value.ToString(), out parameters);

                    foreach (XmlNode itemCondition in signalsObjectDescription.SelectNodes("commonSA:Case", xmlNamespaceManager))
                    {
                        int.TryParse(itemCondition.Attributes["id"].Value, out parCase);

                        if (itemCondition != null || itemCondition.ChildNodes.Count > 0)
                        {
                            // Only the first Condition of each Case is read, and its parameter,
                            // operator and value attributes must exist; a missing one throws out
                            // of the method, since this loop has no catch.
                            parameterConditions = itemCondition.SelectSingleNode("commonSA:Condition", xmlNamespaceManager);
                            if (parameterConditions != null)
                            {
                                if (!dictParameterNames.ContainsKey(parCase))
                                {
                                    dictParameterNames.Add(parCase, parameterConditions.Attributes["parameter"].Value);
                                    parameterNameList.Add(parameterConditions.Attributes["parameter"].Value);
                                }
                                if (!dictParameterOperator.ContainsKey(parCase))
                                {
                                    dictParameterOperator.Add(parCase, parameterConditions.Attributes["operator"].Value);
                                }
                                if (!dictParameterValue.ContainsKey(parCase))
                                {
                                    dictParameterValue.Add(parCase, parameterConditions.Attributes["value"].Value);
                                }
                            }
                        }
                    }

                    //Reading and sending connection request.
                    try
                    {
                        // When the earlier online check returned true, a session is begun for this
                        // signal and all its condition parameters are read in one ReadParameter
                        // call. Sessions are not ended per signal; the session is ended only once,
                        // after the loop.
                        if (isOnline.HasValue && isOnline == true)
                        {
                            comHelper.BeginSession(nso);
                            parameterValueList.AddRange(comHelper.ReadParameter(nso, parameterNameList, 5));
                        }
                        else
                        {
                            // An offline or unknown online state skips the signal with an
                            // information message and adds it to the count.
                            InvalidSignalsCount += 1;
                            new PCMToolMessage(string.Format(Dyn_SignalMonitoringDispatcher.canNotMonitor, signalsObjectDescription.Attributes["name"].Value), Logging.Category.Information);
                            continue;
                        }
                    }
                    catch
                    {
                        // Any exception from beginning the session or from the read skips the
                        // signal with a warning and adds it to the count.
                        InvalidSignalsCount += 1;
                        new PCMToolMessage(string.Format(Dyn_SignalMonitoringDispatcher.canNoReadDependancyParam, signalsObjectDescription.Attributes["name"].Value), Logging.Category.Warning);
                        continue;
                    }

                    // Determine which case matches the read parameter values.
                    // all parameter should have at least one caseId
                    for (int cases = 0; cases < parameters; cases++)
                    {
                        // Case ids must run from 0 to the cases count minus one; a missing id
                        // throws KeyNotFoundException from the dictionary lookups below, and
                        // nothing here catches it.
                        string currentParameter = string.Empty;
                        double checkValue = 0;
                        double predefinedValue = 0;
                        string operation = string.Empty;
                        // Finds the value read for this Case's parameter by name, compared without
                        // case. operation is set only on a match, so when no read value carries
                        // the name, operation stays empty and the switch skips the Case.
                        for (int parameterValueCounter = 0; parameterValueCounter < parameterValueList.Count; parameterValueCounter++)
                        {
                            currentParameter = parameterValueList[parameterValueCounter].Name.ToString();
                            if (string.Compare(dictParameterNames[cases], currentParameter, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                operation = dictParameterOperator[cases];
                                // A read value that does not parse as a number compares as 0; the
                                // same holds for the Case's value on the next line.
                                double.TryParse(parameterValueList[parameterValueCounter].Value.ToString(), out checkValue);
                                break;
                            }
                        }
                        double.TryParse(dictParameterValue[cases], out predefinedValue);


                        // Every Case whose condition holds overwrites caseId, so the highest
                        // matching id wins. For example, with cases="2", Case 0 "== 1" and Case 1
                        // ">= 0", a read value of 1 matches both and caseId ends as "1"; with a
                        // read value of 5, only Case 1 matches.
                        switch (operation)
                        {
                            case "==":
                                if (checkValue == predefinedValue)
                                    caseId = cases.ToString();
                                break;
                            case "!=":
                                if (checkValue != predefinedValue)
                                    caseId = cases.ToString();
                                break;
                            case "<":
                                if (checkValue < predefinedValue)
                                    caseId = cases.ToString();
                                break;
                            case ">":
                                if (checkValue > predefinedValue)
                                    caseId = cases.ToString();
                                break;
                            case "<=":
                                if (checkValue <= predefinedValue)
                                    caseId = cases.ToString();
                                break;
                            case ">=":
                                if (checkValue >= predefinedValue)
                                    caseId = cases.ToString();
                                break;
                            // BWAND tests whether the read value and the predefined value share
                            // any set bit. For example, 6 & 2 = 2 > 0 matches, while 4 & 2 = 0
                            // does not. Both values are converted to long before the test.
                            case "BWAND":
                                long valueConvert = Convert.ToInt64(checkValue);
                                long valueConvert2 = Convert.ToInt64(predefinedValue);
                                long valueSplit = valueConvert & valueConvert2;
                                if (valueSplit > 0)
                                {
                                    caseId = cases.ToString();
                                }
                                break;

                            // Any other operator text leaves caseId unchanged and moves on to the
                            // next Case.
                            default:
                                continue;
                        }

                    }
                    //Getting the value of the signal which the code shall obey and setting it in the variable range.
                    string range = "";
                    // correctCase is the Values element of the chosen Case, and the type and the
                    // state children below are read from it.
                    XmlNode correctCase = signalsObjectDescription.SelectSingleNode("commonSA:Case[@id = '" + caseId + "']/commonSA:Values", xmlNamespaceManager);
                    // correctCase is null when no Case has caseId, and the signal is then rejected.
                    resultCase = correctCase != null ? correctCase.Attributes["type"].InnerText : string.Empty;

                    // If signal type is numerical.
                    if (string.Compare(resultCase, "numerical", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Value is read from the Parameter itself, not from the chosen Case.
                        if (signalsObjectDescription.SelectSingleNode("commonSA:Value", xmlNamespaceManager) != null)
                            signal.Value = signalsObjectDescription.SelectSingleNode("commonSA:Value", xmlNamespaceManager).InnerText;// if it's a float, max value should be converted properly.

                        // The Max, unit and rejection rules are the same as in GetModules, but
                        // every path goes through the chosen Case, for example commonSA:Case[@id =
                        // '1']/commonSA:Values/commonSA:Max.
                        if (signalsObjectDescription.SelectSingleNode("commonSA:Case[@id = '" + caseId + "']/commonSA:Values/commonSA:Max", xmlNamespaceManager) == null)
                        {
                            new PCMToolMessage("Invalid XML. Max value missing from " + signal.ConfigReference.ToString(), Logging.Category.Error);
                            isValidSignalName = true;
                        }
                        else
                        {
                            range = signalsObjectDescription.SelectSingleNode("commonSA:Case[@id = '" + caseId + "']/commonSA:Values/commonSA:Max", xmlNamespaceManager).InnerText;

                            channel.Type = DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.ChannelType.Analog;

                            //Check if the Unit attribute exists
                            string format = string.Empty;
                            try
                            {
                                format = signalsObjectDescription.SelectSingleNode("commonSA:Case[@id = '" + caseId + "']/commonSA:Values/commonSA:Formats", xmlNamespaceManager).Attributes["use"].InnerText;
                                if (signalsObjectDescription.SelectSingleNode("commonSA:Case[@id = '" + caseId + "']/commonSA:Values/commonSA:Formats/commonSA:Format[@id = '" + format + "']", xmlNamespaceManager) == null || signalsObjectDescription.SelectSingleNode("commonSA:Case[@id = '" + caseId + "']/commonSA:Values/commonSA:Formats/commonSA:Format[@id = '" + format + "']", xmlNamespaceManager).Attributes["unit"] == null)
                                {
                                    new PCMToolMessage("Unit value missing from " + signal.ConfigReference.ToString(), Logging.Category.Error);
                                    signal.Unit = string.Empty;
                                }
                                else
                                {
                                    signal.Unit = signalsObjectDescription.SelectSingleNode("commonSA:Case[@id = '" + caseId + "']/commonSA:Values/commonSA:Formats/commonSA:Format[@id = '" + format + "']", xmlNamespaceManager).Attributes["unit"].InnerText;
                                }
                            }
                            catch
                            {
                                new PCMToolMessage("Invalid XML. Unit value missing from " + signal.ConfigReference.ToString(), Logging.Category.Error);
                            }
                        }
                    }
                    else if (string.Compare(resultCase, "singleChoice", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {

                        // Getting the value of the signal which the code shall obey and setting it in the variable range.
                        // Case of configuration dataset exists
                        range = "1";

                        // The channel type rule is the same as in GetModules: a mapping for the
                        // config reference wins, otherwise the type is Digital.
                        if (channelTypeMappings.ContainsKey(signal.ConfigReference.ToString()))
                            channel.Type = channelTypeMappings[signal.ConfigReference.ToString()];
                        else
                            channel.Type = DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.ChannelType.Digital;
                    }
                    else
                        isValidSignalName = true;

                    // Getting the number of digits of the Max value of the signal number.
                    // Also checks if the number is a real number or a whole.
                    if (range.Contains("."))
                    {
                        signal.NumberOfDigits = range.Length - 1;
                        signal.NumberOfDigitsAfterComma = range.Length - range.LastIndexOf(".") - 1;
                    }
                    else
                    {
                        signal.NumberOfDigits = range.Length;
                        signal.NumberOfDigitsAfterComma = 0;
                    }

                    // if all values are setted correctly fill in all other missing values.
                    if (!isValidSignalName)
                    {
                        // Forcing and Access follow GetModules: forcing comes from the filter
                        // entry, and the Access elements of the chosen Case must show Read or
                        // ReadWrite before any Write for the signal to be kept.
                        signal.IsForcingPossible = false;
                        isValidSignalName = true;
                        if (_isForceable)
                        {
                            signal.IsForcingPossible = true;
                        }
                        foreach (XmlNode access in signalsObjectDescription.SelectNodes(@"commonSA:Case[@id = '" + caseId + "']/commonSA:Access", xmlNamespaceManager))
                        {
                            if (string.Compare(access.InnerText, "Write", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                break;
                            }
                            else if (string.Compare(access.InnerText, "ReadWrite", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(access.InnerText, "Read", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                isValidSignalName = false;
                                break;
                            }
                        }

                        List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState> states = new List<DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState>();
                        if (string.Compare(resultCase, "singleChoice", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // States come from the child nodes of the chosen Case's Values
                            // element; each child needs textID and value attributes.
                            foreach (XmlNode item in correctCase.ChildNodes)
                            {
                                DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState state = new DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState();
                                state.Description = item.Attributes["textID"].Value;
                                state.ID = item.Attributes["value"].Value;
                                state.ActivateLED = false;
                                state.HasPredefinedColor = false;
                                GetPredefinedState((IPCMNavigatorStructureObject)nso, ref state, signal.ConfigReference.ToString());
                                if (signal.Value != null && string.Compare(state.ID.ToString(), signal.Value.ToString(), StringComparison.InvariantCultureIgnoreCase) == 0)
                                    signal.CurrentSignalState = state;

                                states.Add(state);
                            }
                            signal.SignalPredefinedStates = states.ToArray();
                        }

                        try
                        {
                            // DescID is taken from the chosen Case; when it is missing, the signal
                            // is added without a Name.
                            signal.Name = signalsObjectDescription.SelectSingleNode("commonSA:Case[@id = '" + caseId + "']/commonSA:DescID", xmlNamespaceManager).InnerText;
                        }
                        catch
                        {
                            new PCMToolMessage("SignalMonitoring XML file not valid. Signal Value node not defined.", Logging.Category.Error);
                        }
                        signal.Parent = channel;
                        try
                        {
                            channel.Name = signalsObjectDescription.Attributes["name"].Value;
                        }
                        catch
                        {
                            new PCMToolMessage("SignalMonitoring XML file not valid. Channel attributes not defined.", Logging.Category.Error);
                        }
                    }
                    // If we have not had any troubles reading the signal, add it to the 
                    // Channel list.
                    if (!isValidSignalName)
                    {
                        channel.Signals = new DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.Signal[] { signal };
                        channel.Parent = module;
                        channels.Add(channel);
                        cntSA++;
                        cntSignals += 1;
                    }
                }

                try
                {
                    // The module is named by the same rule as in GetModules: the Node id recorded
                    // for the Function name.
                    if (dataSet.ContainsKey(value))
                        module.Name = dataSet[value];
                    else
                        module.Name = value;

                    module.Type = ".";
                    module.Slot = ".";
                }
                catch
                {
                    new PCMToolMessage("SignalMonitoring XML file not valid. Module attributes not defined.", Logging.Category.Error);
                }
                // If any signals in this data set has been read, add the module and its related channels
                // to the list.
                if (channels.Count > 0)
                {
                    module.Channels = channels.ToArray();
                    doneObjects.Add(module);
                    i_pri++;
                }
            }
            // The message box is modal, so this call does not return until the user closes it. It
            // is shown once per call, however many signals were skipped.
            if (InvalidSignalsCount > 0)
            {
                new PCMToolMessage("Failed to read dependancy parameters.", Logging.Category.Error);
                MessageBox.Show(Dyn_SignalMonitoringDispatcher.ReopenSignalMon, Dyn_SignalMonitoringDispatcher.Caption);
            }
            //Closes the connection between Application engine and comm engineer.
            try
            {
                // EndSession is called even when no session was begun because the device was
                // offline, and any exception from it is ignored.
                comHelper.EndSession();
            }
            catch { }
            comHelper = null;
            iOmeasurementsNodes = null;
            return doneObjects.ToArray();
        }


        // Find the first node with the "text" value
        public string GetFirstInnerText(string text)
        {
            // GetElementsByTagName matches the qualified element name anywhere in the design
            // document, in document order, and the first match's text is returned; no match gives
            // the empty string.
            XmlNodeList allNames = xDoc.GetElementsByTagName(text);
            if (allNames.Count > 0)
            {
                try
                {
                    return allNames[0].InnerText;
                }
                catch
                { }
            }



            return string.Empty;
        }

        // Check if The current signal name shall be added to the new output file
        private bool InSignalList(string signal, string iedType, out bool forceable)
        {
            // The forceable result defaults to false and is set only when a matching pattern has a
            // forceable attribute that was stored.
            forceable = false;

            // The pattern list is built only when SignalList is null, from the children of the
            // Filter IED element whose type equals iedType. Later calls with another iedType reuse
            // it until a design-reading method resets SignalList.
            if (SignalList == null)
            {
                bool force = false;
                SignalList = new List<System.Text.RegularExpressions.Regex>();
                try
                {
                    // Any exception while building returns false and leaves SignalList as the
                    // empty or partly filled list already created, which later calls then use as
                    // it is.
                    string filterString = @"/Monitoring/Filter/IED[@type='" + iedType + "']/*";

                    XmlNodeList signalNodes = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.XMLHandler.GetXPathNodes(xFilter, filterString);
                    signalNodes = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.XMLHandler.GetXPathNodes(xFilter, filterString);
                    if (signalNodes.Count > 0)
                    {

                        foreach (XmlNode xn in signalNodes)
                        {
                            force = false;
                            // Each entry's text is escaped, then its escaped * becomes .* and its
                            // escaped ? becomes .?, and the result is anchored at both ends. For
                            // example, "AB*" becomes "^AB.*$" and matches "AB" and "ABX", while
                            // "A?C" becomes "^A.?C$" and matches "AC" and "ABC". Other characters,
                            // such as a point, match only themselves.
                            string regString = "^" + System.Text.RegularExpressions.Regex.Escape(xn.InnerText).Replace("\\*", ".*").Replace("\\?", ".?") + "$";
                            SignalList.Add(new System.Text.RegularExpressions.Regex(regString));
                            // The forceable attribute is stored only when it parses as a boolean;
                            // for two entries with the same text, the first one's value is kept.
                            if (xn.Attributes != null && xn.Attributes["forceable"] != null)
                            {
                                // Made so we can read the desired attributes from the _monitoring.xml and pass them further on to the _cfg.xml, 
                                // in addition to write a valid known attribute to the _cfg.xml.
                                if (bool.TryParse(xn.Attributes["forceable"].Value, out force))
                                    if (!forceDictionary.ContainsKey(regString))
                                        forceDictionary.Add(regString, force);
                            }
                        }
                    }
                }
                catch
                {
                    return false;
                }
            }

            // Patterns are tried in filter order, and the first match decides both the result and
            // the forceable value.
            foreach (System.Text.RegularExpressions.Regex xn in SignalList)
            {
                if (xn.IsMatch(signal))
                {
                    if (forceDictionary.ContainsKey(xn.ToString()))
                        forceable = forceDictionary[xn.ToString()];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Updates state with the LED, blink and colour settings of the rule state that has the
        /// same number, leaving its Description and ID as the caller set them.
        /// </summary>
        private void GetPredefinedState(IPCMNavigatorStructureObject nso, ref DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState state, string signal)
        {
            string iedType = "";
            // When the IEDType property is missing, iedType stays empty; otherwise at most its
            // first six characters are used, and the FilterRules IED type attribute must equal
            // exactly that text.
            if (nso.Dso.HasProperty("IEDType"))
            {
                // "Monitoring_REL670_2_1" && "Monitoring_REL670_2_2" returns the match.
                //If the passes parameter is longer than "Monitoring_REL670_2_1", the function call
                //GetPredefinedStates fails to match, Hence substring.
                if (nso.Dso.GetPropertyValue("IEDType").ToString().Length > 6)
                    iedType = nso.Dso.GetPropertyValue("IEDType").ToString().Substring(0, 6);
                else
                    iedType = nso.Dso.GetPropertyValue("IEDType").ToString();
            }
            // A null result, whether from no matching rule or a failed build, leaves state
            // unchanged.
            Dictionary<int, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState> states = GetPredefinedStates(nso, signal, iedType);
            if (states != null)
            {
                int stateKey;
                // The state's ID is converted to text and parsed. A non-numeric ID, or a number
                // with no rule state, leaves state unchanged.
                if (int.TryParse(state.ID.ToString(), out stateKey) && states.ContainsKey(stateKey))
                {
                    state.ActivateLED = states[stateKey].ActivateLED;
                    state.BlinkingLED = states[stateKey].BlinkingLED;
                    state.StateColor = states[stateKey].StateColor;
                    state.HasPredefinedColor = states[stateKey].HasPredefinedColor;
                }
            }
        }

        /// <summary>
        /// Returns the state table of the first FilterRules rule whose name pattern matches signal
        /// and whose condition fits the device value picked by Read_SignalStateSetupChoice, or null
        /// if there is none. The rule table is built here once per instance, from the iedType of
        /// the first call.
        /// </summary>
        private Dictionary<int, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState> GetPredefinedStates(IPCMNavigatorStructureObject nso, string signal, string iedType)
        {
            // Filter
            if (PredefinedSignalStatesDictionary == null)
            {
                try
                {
                    PredefinedSignalStatesDictionary = new Dictionary<System.Text.RegularExpressions.Regex, Dictionary<int, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState>>();
                    // Each child of the FilterRules IED element is one rule: its name attribute is
                    // a wildcard pattern for signal references, its condition attribute is a text,
                    // and its children are the states.
                    string filterString = @"/Monitoring/FilterRules/IED[@type='" + iedType + "']/*";

                    XmlNodeList signalNodes = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.XMLHandler.GetXPathNodes(xFilter, filterString);
                    signalNodes = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.XMLHandler.GetXPathNodes(xFilter, filterString);
                    foreach (XmlNode xn in signalNodes)
                    {

                        // Wildcards are converted the same way as in InSignalList.
                        string regString = "^" + System.Text.RegularExpressions.Regex.Escape(xn.Attributes["name"].Value).
                            Replace("\\*", ".*").Replace("\\?", ".?") + "$";
                        // A rule without a name or condition attribute throws here. The catch
                        // returns null, but PredefinedSignalStatesDictionary keeps the rules added
                        // so far and is not rebuilt.
                        string condition = xn.Attributes["condition"].Value;
                        // PredefinedSignalStates columns = ID, Description, LED color. Order is not determined.
                        Dictionary<int, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState> _PredefinedSignalStates = new Dictionary<int, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState>();
                        foreach (XmlNode item in xn.ChildNodes)
                        {
                            DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState state = new DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState();
                            // Each child's text is the state number, and text that is not a number
                            // becomes 0. Two children with the same number make the Add below
                            // throw, which ends the build as described above.
                            if (item.InnerText != null)
                            {
                                int stateValue;
                                int.TryParse(item.InnerText, out stateValue);
                                state.ID = stateValue;
                            }
                            // Every state of a rule carries the rule's condition as its
                            // Description, which both condition checks read through state 0.
                            state.Description = condition;

                            // Colour names are matched case-sensitively: Green, Red and Yellow set
                            // the colour and HasPredefinedColor, while None and any other text
                            // give gray without the flag. Missing active or blink attributes leave
                            // those settings at their defaults, and values that do not parse give
                            // false.
                            if (item.Attributes["type"] != null)
                            {
                                switch (item.Attributes["type"].Value)
                                {
                                    case "None":
                                        state.StateColor = System.Drawing.Color.Gray;
                                        break;
                                    case "Green":
                                        state.StateColor = System.Drawing.Color.Green;
                                        state.HasPredefinedColor = true;
                                        break;
                                    case "Red":
                                        state.StateColor = System.Drawing.Color.Red;
                                        state.HasPredefinedColor = true;
                                        break;
                                    case "Yellow":
                                        state.StateColor = System.Drawing.Color.Yellow;
                                        state.HasPredefinedColor = true;
                                        break;
                                    default:
                                        state.StateColor = System.Drawing.Color.Gray; // None
                                        break;
                                }
                            }
                            if (item.Attributes["active"] != null)
                            {
                                bool activeValue;
                                bool.TryParse(item.Attributes["active"].Value, out activeValue);
                                state.ActivateLED = activeValue;
                            }
                            if (item.Attributes["blink"] != null)
                            {
                                bool blinkValue;
                                bool.TryParse(item.Attributes["blink"].Value, out blinkValue);
                                state.BlinkingLED = blinkValue;
                            }
                            _PredefinedSignalStates.Add((int)state.ID, state);
                        }
                        PredefinedSignalStatesDictionary.Add(new System.Text.RegularExpressions.Regex(regString), _PredefinedSignalStates);
                    }
                }
                catch
                {
                    return null;
                }
            }

            // The condition pattern is worked out on every call, but the device is read only for a
            // parameter not yet in PredefinedSignalStatesCondition.
            System.Text.RegularExpressions.Regex predefinedStatesCondition = Read_SignalStateSetupChoice(nso, signal, iedType);

            foreach (KeyValuePair<System.Text.RegularExpressions.Regex, Dictionary<int, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState>> predefState in PredefinedSignalStatesDictionary)
            {
                // predefState.Value[0] looks up state number 0, not the first entry, so every rule
                // reached here needs a state numbered 0. The condition is tested only when
                // Read_SignalStateSetupChoice produced a pattern.
                string Description = predefState.Value[0].Description.Trim();
                // Example: with two rules for the same signal whose conditions are "Mode = 1" and
                // "Mode = 2", and the device reporting 2, only the second rule passes, so its
                // states are returned. Without a condition pattern, the first rule matching the
                // name is returned.
                if (predefState.Key.IsMatch(signal) && (predefinedStatesCondition == null || predefinedStatesCondition.IsMatch(Description)))
                {
                    return predefState.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Setup setting to determine first tolerant match in filter
        /// </summary>
        private System.Text.RegularExpressions.Regex Read_SignalStateSetupChoice(IPCMNavigatorStructureObject nso, string signal, string iedType)
        {
            // Returns null when no rule table has been built yet.
            if (PredefinedSignalStatesDictionary == null)
                return null;

            if (PredefinedSignalStatesCondition == null)
            {
                PredefinedSignalStatesCondition = new Dictionary<string, string>();
            }
            try
            {
                foreach (KeyValuePair<System.Text.RegularExpressions.Regex, Dictionary<int, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.SignalState>> predefState in PredefinedSignalStatesDictionary)
                {
                    if (predefState.Key.IsMatch(signal))
                    {
                        // Takes the first rule that matches signal and whose condition contains
                        // "=", and uses the trimmed text before the first "=" as the parameter
                        // name. Rules whose condition has no "=" are passed over, and a matching
                        // rule without a state 0 makes the lookup throw, which the outer catch
                        // turns into null.
                        string Description = predefState.Value[0].Description;
                        if (Description.Contains("="))
                        {
                            string[] seperator = Description.Split('=');
                            string parameterName = seperator[0].Trim();

                            if (!PredefinedSignalStatesCondition.ContainsKey(parameterName))
                            {
                                string parameterValue = string.Empty;
                                List<PCMParameterDescription> parameterValueList = new List<PCMParameterDescription>();
                                //setting parameter name
                                List<string> parameterNameList = new List<string>();
                                parameterNameList.Add(parameterName);
                                //reading actual valed
                                DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.CommunicationHelper comHelper = new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.CommunicationHelper(nso);
                                try
                                {
                                    try
                                    {
                                        bool? isOnline = null;
                                        // The online state is queried for each new parameter. Only
                                        // when the device is online is a session begun, the
                                        // parameter read and the session ended, and the first
                                        // value read is kept as text.
                                        isOnline = comHelper.IsDeviceOnline(nso, CommunicationHelper.CommunicationProtocol.AOU);

                                        if (isOnline.HasValue && isOnline == true)
                                        {
                                            comHelper.BeginSession(nso);
                                            parameterValueList.AddRange(comHelper.ReadParameter(nso, parameterNameList, 5));
                                            comHelper.EndSession();

                                            if (parameterValueList.Count > 0)
                                            {
                                                parameterValue = parameterValueList[0].Value.ToString();
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // A failed check or read is reported together with
                                        // nso.Caption, and the value stays empty.
                                        new PCMToolMessage("Could not read " + parameterName + ". " + e.Message, Logging.Category.Error, "", nso.Caption, this);
                                    }
                                }
                                finally
                                {
                                    comHelper = null;
                                }
                                // The value, even when empty, is cached under the parameter name,
                                // so this instance does not read the parameter again.
                                PredefinedSignalStatesCondition.Add(parameterName, parameterValue);
                            }
                            // Worked example: condition "Mode = 2" gives the name "Mode", and with
                            // a read value "2" the pattern text "Mode*=*2" becomes "^Mode.*=.*2$".
                            // That matches "Mode = 2" and "Mode=2", and also "Mode = 12", since .*
                            // can take the 1. With an empty value the pattern is "^Mode.*=.*$",
                            // which accepts any Mode condition.
                            parameterName = parameterName + "*=*" + PredefinedSignalStatesCondition[parameterName];
                            return new System.Text.RegularExpressions.Regex("^" + System.Text.RegularExpressions.Regex.Escape(parameterName).
                                Replace("\\*", ".*").Replace("\\?", ".?") + "$");
                        }
                    }
                }
            }
            catch { }
            return null;
        }



        /// <summary>
        /// Drops only the design document; the filter, the caches and the static GOOSESignalList
        /// are kept. The design-reading methods query xDoc, so call this only after the last
        /// GetModules or GetModulesWithCases call.
        /// </summary>
        public void DestroyHandler()
        {
            xDoc = null;
        }

    }
}
