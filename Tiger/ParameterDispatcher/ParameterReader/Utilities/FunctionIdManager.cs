/*
 * Resolves a GUID read from SCL data to the function id used for an IED's parameters. The
 * constructor fixes the IED node, reads its ConPackRevision as a Version, and defers building a
 * temp-GUID mapping until first needed. That mapping is read from a "guidPairs" property when
 * present. Otherwise it is rebuilt by matching Func entries of the TempGuids configuration file
 * against Function objects of the CommonSA file through a composite "Name+Category[_Revision]"
 * key. GetFunctionId applies a few fixed GUID substitutions first, then the mapping, and otherwise
 * returns its input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace ParameterDispatcher.ParameterReader.Utilities
{
    internal class FunctionIdManager
    {
        /// <summary>
        /// Element names in the CommonSA file (Object, Name, Node) must be qualified with this
        /// namespace; attribute names and the TempGuids "Func" element are looked up unqualified.
        /// </summary>
        private static readonly XNamespace _commonSA = "commonSA.dravevio.com";
        /// <summary>
        /// Splits name segments both when stripping numeric postfixes from names and when
        /// extracting a category from a name.
        /// </summary>
        private const char SEPARATOR = '_';

        private readonly Version _connPackVersion;
        private readonly IPCMNavigatorStructureObject _iedNso;
        /// <summary>
        /// Maps a GUID as found in SCL to a function id; built once, on the first lookup that gets
        /// past the fixed substitutions in GetFunctionId.
        /// </summary>
        private readonly Lazy<Dictionary<string, string>> _tempGuidsToFunctionIds;

        public FunctionIdManager(IPCMNavigatorStructureObject nso)
        {
            // A G5SDN node is used as the IED itself; any other node is resolved to its parent
            // IED, so every later property and descendant query runs against the IED.
            _iedNso = nso.Dso.DataStructureObjectType == DataStructureObjectType.G5SDN ? nso : Utils.GetParentIed(nso);
            _tempGuidsToFunctionIds = new Lazy<Dictionary<string, string>>(_createTempGuidsMappings);
            // Must follow the assignment of _iedNso, which _getConnPackVersion reads.
            _connPackVersion = _getConnPackVersion();
        }

        /// <summary>
        /// Yields null when the property is missing or its value cannot be parsed, e.g. "3" without
        /// a minor part makes Version throw; a null result switches off the version-gated
        /// substitution in GetFunctionId.
        /// </summary>
        private Version _getConnPackVersion()
        {
            try
            {
                if (_iedNso.Dso.HasProperty("ConPackRevision"))
                {
                    return new Version((string) _iedNso.Dso.GetPropertyValue("ConPackRevision"));
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Builds the SCL-GUID-to-function-id map, either from the stored guidPairs string or, when
        /// that property is absent, from the configuration files.
        /// </summary>
        private Dictionary<string, string> _createTempGuidsMappings()
        {
            var mappings = new Dictionary<string, string>();
            if (_iedNso.Dso.HasProperty("guidPairs"))
            {
                var guidPairsStr = (string) _iedNso.Dso.GetPropertyValue("guidPairs");
                if (!string.IsNullOrEmpty(guidPairsStr))
                {
                    // Expected form is "k1,v1:k2,v2"; each key maps to its value, and a piece
                    // without exactly two comma-separated parts, such as "k3" or "a,b,c", is
                    // skipped.
                    var pairs = guidPairsStr.Split(':');
                    foreach (var pair in pairs)
                    {
                        var guids = pair.Split(',');
                        if (guids.Length == 2)
                        {
                            mappings.Add(guids[0], guids[1]);
                        }
                    }
                }
            }
            else
            {
                try
                {
                    // Collects the function ids of all AG and UDP descendants that carry one;
                    // empty ids are dropped and duplicates collapse in the set.
                    var functionsWithParams = new HashSet<string>(_iedNso.Descendants(DataStructureObjectType.AG).Concat(_iedNso.Descendants(DataStructureObjectType.UDP)).Select(Utils.GetFunctionIdFromNso).Where((id) => !string.IsNullOrEmpty(id)));

                    var cfm = new ConfigurationFileManager(_iedNso);
                    var tempGuidsXmlPath = cfm.GetConfigurationFilePath(ConfigurationFile.TempGuids);
                    var tempGuidsXml = XElement.Load(tempGuidsXmlPath);
                    // Each Func element supplies a temp name from its name attribute and a temp
                    // GUID from its text; the query is deferred and runs when _makeGuidPairs
                    // enumerates it.
                    var functionTempGuids = tempGuidsXml.Descendants("Func").Select(funcElement => new TempGuid
                    {
                        Name = (string) funcElement.Attribute("name"),
                        Guid = funcElement.Value
                    });

                    var commonSAxmlPath = cfm.GetConfigurationFilePath(ConfigurationFile.CommonSA);
                    var commonSAxml = XElement.Load(commonSAxmlPath);


                    // Maps each FunctionGroup's Name text to its Node's name attribute; a group
                    // missing either element, or two groups with the same name, throws and lands
                    // in the catch below.
                    var functionGroups = commonSAxml
                        .Descendants(_commonSA + "Object")
                        .Where((e) => (string) e.Attribute("type") == "FunctionGroup")
                        .ToDictionary((e) => e.Descendants(_commonSA + "Name").Single().Value, (e) => (string) e.Descendants(_commonSA + "Node").Single().Attribute("name"));

                    // Expands each Function into its candidate name/category/revision objects,
                    // drops those whose GUID is already a parameter-carrying function id, and
                    // keeps one object per composite key.
                    var functions = commonSAxml
                        .Descendants(_commonSA + "Object")
                        .Where((e) => (string) e.Attribute("type") == "Function")
                        .SelectMany((e) => _makeCommonSAObjects(e, functionGroups))
                        .Where((obj) => !functionsWithParams.Contains(obj.Guid))

                        .DistinctBy((f) => f.ToString())
                        .ToList();

                    // tempsToSaRepMapping goes from temp GUID to CommonSA GUID; the loop turns it
                    // around so that a CommonSA GUID seen in SCL leads back to the temp GUID the
                    // IED stores as its function id.
                    var tempsToSaRepMapping = _makeGuidPairs(functionTempGuids, functions);
                    foreach (var functionId in functionsWithParams)
                    {
                        if (!tempsToSaRepMapping.ContainsKey(functionId))
                        {
                            continue;
                        }

                        var guid = tempsToSaRepMapping[functionId];
                        // When two function ids resolve to the same CommonSA GUID, the first is
                        // kept and an error message is created for the later one.
                        if (mappings.ContainsKey(guid))
                        {
                            string message = $"There already existing mapping from '{guid}' to '{functionId}'.";
                            new PCMToolMessage(message, Category.Error);
                            continue;
                        }

                        mappings.Add(guid, functionId);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure ends the rebuild, but entries added before it stay in the
                    // returned map.
                    string errmsg = $"Failed to re-create the temp guid mappings. {ex}";
                    new PCMToolMessage(errmsg, Category.Error);
                }

            }
            return mappings;
        }

        /// <summary>
        /// Pairs each temp GUID with the single CommonSA function whose composite key equals the
        /// temp name, e.g. temp "ABC+DEF" with GUID T matches Name "ABC", Category "DEF", Revision
        /// null or "A", GUID G, giving T→G.
        /// </summary>
        private static Dictionary<string, string> _makeGuidPairs(
            IEnumerable<TempGuid> functionTempGuids, List<CommonSAObject> functions)
        {
            var mapping = new Dictionary<string, string>();
            foreach (var tempGuid in functionTempGuids)
            {
                try
                {
                    // Functions already carrying the temp GUID are excluded; more than one match
                    // makes SingleOrDefault throw InvalidOperationException, handled below by
                    // reporting and skipping that temp GUID.
                    var f = functions.SingleOrDefault((func) => func.ToString() == tempGuid.Name && func.Guid != tempGuid.Guid);
                    if (f == null)
                    {
                        continue;
                    }

                    // A repeated temp GUID keeps its first target; an error message is created
                    // only when the new target differs.
                    if (mapping.ContainsKey(tempGuid.Guid))
                    {
                        if (mapping[tempGuid.Guid] != f.Guid)
                        {
                            new PCMToolMessage($"{tempGuid.Name}:{tempGuid.Guid} : CommonSA guid '{f.Guid}' already added with value '{mapping[tempGuid.Guid]}'", Category.Error);
                        }

                        continue;
                    }

                    mapping.Add(tempGuid.Guid, f.Guid);
                }
                catch (InvalidOperationException)
                {
                    new PCMToolMessage($"Found more than one mapping for temp guid '{tempGuid.Name}': {tempGuid.Guid}", Category.Error);
                }
            }
            return mapping;
        }

        /// <summary>
        /// Yields every combination of up to two names and two categories, each once with the real
        /// revision and once without, so temp names with or without a revision suffix can both
        /// match; all share the function's GUID.
        /// </summary>
        private static IEnumerable<CommonSAObject> _makeCommonSAObjects(XElement functionElement, Dictionary<string, string> functionGroups)
        {
            var names = _makeNames(functionElement).Distinct().ToList();
            var categories = _makeCategories(functionElement, functionGroups).Distinct().ToList();
            var revision = _parseRevision(functionElement);
            var id = _parseGuid(functionElement);

            foreach (var name in names)
            {
                foreach (var category in categories)
                {
                    yield return new CommonSAObject {Name = name, Guid = id, Revision = revision, Category = category};
                    yield return new CommonSAObject {Name = name, Guid = id, Revision = null, Category = category};
                }
            }

        }

        private static IEnumerable<string> _makeNames(XElement functionElement)
        {
            // One name comes from the Name element with numeric and final postfixes removed, the
            // other from the Node name attribute with spaces removed.
            return new[] {_makeNameFromObjectName(functionElement), _makeNameFromNodeName(functionElement)};
        }

        private static string _makeNameFromNodeName(XElement functionElement)
        {
            string nameFromNode = _parseAttrFromNode(functionElement, "name");
            return nameFromNode.Replace(" ", string.Empty);
        }

        private static string _makeNameFromObjectName(XElement functionElement)
        {
            string name = _parseName(functionElement);
            return _stripNamePostfix(name);
        }

        /// <summary>
        /// Removes the last underscore segment, recursing while the removed segment is numeric;
        /// e.g. "ABC_DEF_1" drops "1" to give "ABC_DEF", then drops "DEF" to give "ABC", while a
        /// name without any underscore is returned as is.
        /// </summary>
        private static string _stripNamePostfix(string name)
        {
            int firstUnderscoreIdx = name.LastIndexOf(SEPARATOR);
            if (firstUnderscoreIdx < 0)
            {
                return name;
            }
            string lastPart = name.Substring(firstUnderscoreIdx + 1, name.Length - (firstUnderscoreIdx + 1));

            int result;
            if (int.TryParse(lastPart, out result))
            {
                string str = name.Remove(firstUnderscoreIdx);
                return _stripNamePostfix(str);
            }
            return name.Remove(firstUnderscoreIdx);
        }

        /// <summary>
        /// Pairs a category cut from the Name text with the category of the function group of the
        /// same name.
        /// </summary>
        private static IEnumerable<string> _makeCategories(XElement functionElement, Dictionary<string, string> functionGroups)
        {
            return new[] {_makeCategoryFromName(_parseName(functionElement)), _makeCategoryFromFunctionGroup(functionElement, functionGroups)};
        }

        /// <summary>
        /// Falls back to an empty category when the function has no Name element or no group has
        /// that name.
        /// </summary>
        private static string _makeCategoryFromFunctionGroup(XElement functionElement,
            Dictionary<string, string> functionGroups)
        {
            string name = _parseName(functionElement);
            if (name == null)
            {
                return string.Empty;
            }

            return functionGroups.ContainsKey(name) ? functionGroups[name] : string.Empty;
        }

        /// <summary>
        /// Returns the last underscore segment, or the last two when the last is numeric; e.g.
        /// "ABC_DEF_1" gives "DEF_1", "ABC_DEF" gives "DEF", and a name without an underscore comes
        /// back whole.
        /// </summary>
        private static string _makeCategoryFromName(string name)
        {
            int firstUnderscoreIdx = name.LastIndexOf(SEPARATOR);
            string lastPart = name.Substring(firstUnderscoreIdx + 1, name.Length - (firstUnderscoreIdx + 1));

            int result;
            if (int.TryParse(lastPart, out result))
            {
                int secondUnderscoreIdx = name.LastIndexOf(SEPARATOR.ToString(), (firstUnderscoreIdx - 1), StringComparison.InvariantCulture);
                string actualCategory = name.Substring(secondUnderscoreIdx + 1, name.Length - (secondUnderscoreIdx + 1));
                return actualCategory;
            }

            return lastPart;
        }

        private static string _parseName(XContainer commonSAObjElement)
        {
            // Null when there is no Name element; more than one makes SingleOrDefault throw.
            var nameElement = commonSAObjElement.Descendants(_commonSA + "Name").SingleOrDefault();
            return nameElement == null ? null : nameElement.Value;
        }

        private static string _parseRevision(XElement functionElement)
        {
            return _parseAttrFromNode(functionElement, "fbRevision");
        }

        private static string _parseGuid(XElement functionElement)
        {
            return _parseAttrFromNode(functionElement, "guid");
        }

        /// <summary>
        /// Reads the attribute from the single Node descendant; null when that Node or the
        /// attribute is absent.
        /// </summary>
        private static string _parseAttrFromNode(XContainer functionElement, string attr)
        {
            var node = functionElement.Descendants(_commonSA + "Node").SingleOrDefault();
            if (node == null)
            {
                return null;
            }

            return (string) node.Attribute(attr);
        }

        private class TempGuid
        {
            public string Name { get; set; }
            public string Guid { get; set; }
        }

        private class CommonSAObject
        {
            public string Name { get; set; }
            public string Guid { get; set; }
            public string Revision { get; set; }
            public string Category { get; set; }

            /// <summary>
            /// Composite key used for matching and de-duplication; a revision that is empty or "A"
            /// in any case is omitted, so Revision "B" gives "ABC+DEF_1_B" while "a" gives
            /// "ABC+DEF_1".
            /// </summary>
            public override string ToString()
            {
                if (string.IsNullOrEmpty(Revision) || Revision.ToUpperInvariant() == "A")
                {
                    return string.Format("{0}+{1}", Name, Category);
                }

                return string.Format("{0}+{1}_{2}", Name, Category, Revision);
            }
        }

        /// <summary>
        /// Order matters: the fixed substitutions win over the mapping, and the mapping is only
        /// built when no substitution applies.
        /// </summary>
        public string GetFunctionId(string guidInScl)
        {
            // Each of these three substitutions applies only when ConPackUtilities reports that
            // the monitoring menu needs fixing for this IED.
            if (ConPackUtilities.IsRequiredToFixMonitoringMenu(_iedNso) && guidInScl == "fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77b")
            {
                return "fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77a";
            }

            if (ConPackUtilities.IsRequiredToFixMonitoringMenu(_iedNso) && guidInScl == "c7ee2203-c65b-48e1-af21-051aa98faa5b")
            {
                return "c7ee2203-c65b-48e1-af21-051aa98faa5c";
            }
            if (ConPackUtilities.IsRequiredToFixMonitoringMenu(_iedNso) && guidInScl == "d5463fda-20ce-41b2-8709-d64ef1dcff2b")
            {
                return "d5463fda-20ce-41b2-8709-d64ef1dcff26";
            }

            // Applies only when ConPackRevision parsed with a major part below 3, e.g. "2.5";
            // "3.0" or a missing revision skips it.
            if (_connPackVersion != null && _connPackVersion.Major < 3 && guidInScl == "d487d9ed-aff5-4305-9986-59066d538113")
            {
                return "0a60e4a7-17be-4af0-aec9-66fb493a06c6";
            }

            string id = guidInScl;
            // Reading Value builds the map on first access; a GUID not found in it is returned
            // unchanged.
            if (_tempGuidsToFunctionIds.Value.ContainsKey(guidInScl))
            {
                id = _tempGuidsToFunctionIds.Value[guidInScl];
            }
            return id;
        }
    }
}
