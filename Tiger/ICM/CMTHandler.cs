using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Linq;
using System.IO;
using System.Xml.XPath;
using Dyn_ICMDispatcher = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICM.Dynamical_GenerationResources.Dyn_ICMDispatcher;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICM
{
    /// <summary>
    /// Continuous Migration Tool handling for the ICMTool.
    /// </summary>
    internal class CMTHandler
    {
        /// <summary>
        /// Protocol tag for Modbus.
        /// </summary>
        private const string Modbus = "MBS";

        /// <summary>
        /// Protocol tag for DNP.
        /// </summary>
        private const string Dnp = "DNP";

        /// <summary>
        /// Protocol tag for I3C.
        /// </summary>
        private const string I3C = "I3C";

        /// <summary>
        /// Protocol tag for I5C.
        /// </summary>
        private const string I5C = "I5C";

        #region Public methods

        /// <summary>
        /// Performs CMT protocol signal migration based on the mapping rules from the BLN set, signal lookup set and mapping file.
        /// </summary>
        /// <param name="nso">NSO.</param>
        /// <param name="oldFilePath">Old file path.</param>
        /// <param name="newFilePath">New file path.</param>
        /// <param name="mappingRulesFilePath">Mapping rules file path.</param>
        /// <param name="signalNameTranslation">Signal name translation dictionary.</param>
        public void HandleCMTMappings(IPCMNavigatorStructureObject nso, string oldFilePath, string newFilePath, string mappingRulesFilePath, Dictionary<string, Dictionary<string, List<string>>> signalNameTranslation)
        {
            // Map signal names with their mappings from old IED.
            var oldSignalNamesWithProtocolsAddr = GetSignalNamesWithProtocolsAddr(oldFilePath);

            // Get mapping objects.
            var mappingObjects = GetMappingObjects(mappingRulesFilePath);

            UpdateProtocolData(nso, newFilePath, mappingObjects, oldSignalNamesWithProtocolsAddr, signalNameTranslation);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Gets mapping objects.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Mapping objects.</returns>
        private static List<MappingObject> GetMappingObjects(string filePath)
        {
            List<MappingObject> mappingObjects = new List<MappingObject>();
            // All "map" elements are read in document order, and that order sets the parent and
            // child grouping.
            IEnumerable<XElement> mappings = XElement.Load(filePath).Descendants("map");

            MappingObject parentMappingObject = null;

            foreach (XElement mapping in mappings)
            {
                var mappingId = mapping.Attribute("name").Value;
                var mappingKeyElementNames = "";
                if (mapping.Attribute("keys") != null)
                {
                    mappingKeyElementNames = mapping.Attribute("keys").Value;
                }

                // Ids ending in ".x" open a parent rule, and the elements that follow attach to
                // the most recent parent. Elements before the first parent are dropped.
                if (mappingId.EndsWith(".x", StringComparison.OrdinalIgnoreCase))
                {
                    // Add parent mapping object.
                    parentMappingObject = new MappingObject(mappingId, mapping.Value, mappingKeyElementNames);
                    mappingObjects.Add(parentMappingObject);
                }
                else
                {
                    // Create child mapping object and add it under parent mapping object.
                    var childMappingObject = new MappingObject(mappingId, mapping.Value, "");
                    parentMappingObject?.MappingRules.Add(childMappingObject);
                }
            }

            return mappingObjects;
        }

        /// <summary>
        /// Gets signal names with their protocol mappings from IED description file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Dictionary of signal names with protocol mappings, using protocol tag as a key.</returns>
        private Dictionary<string, Dictionary<string, List<string>>> GetSignalNamesWithProtocolsAddr(string filePath)
        {
            XElement sclFile = XElement.Load(filePath);
            // Every element carrying an sAddr attribute is selected, at any depth.
            List<XElement> elementsWithAddress = ((IEnumerable<object>)sclFile.XPathEvaluate("//*[@sAddr]")).Cast<XElement>().ToList();
            var signalsWithProtocols = new Dictionary<string, Dictionary<string, List<string>>>();

            foreach (var signal in elementsWithAddress)
            {
                string signalName = GetSignalName(signal);
                if (!string.IsNullOrEmpty(signalName))
                {
                    var supportedProtocolData = GetProtocolDataFromsAddr(signal.Attribute("sAddr").Value);
                    // Signals whose sAddr contains none of the four tags are not recorded.
                    if (supportedProtocolData.Count > 0)
                    {
                        signalsWithProtocols.Add(signalName, supportedProtocolData);
                    }
                }
            }

            return signalsWithProtocols;
        }

        /// <summary>
        /// Gets all /part(s) of supported IED protocol data from a sAddr data which follows BLN format.
        /// Details: 2007_009706_051_NCS_User_Guide_IED_Communication_Configuration_and_Diagnostics_(1KHW017050_ENA)_RevA_10-03-18
        /// </summary>
        /// <param name="sAddr">sAddr data.</param>
        /// <returns>Dictionary of supported protocol mappings.</returns>
        private Dictionary<string, List<string>> GetProtocolDataFromsAddr(string sAddr)
        {
            var sAddrMapping = sAddr.Split(';');
            var supportedProtocolMapping = new Dictionary<string, List<string>>();

            foreach (var mapping in sAddrMapping)
            {
                // The tests use substring matching and are not exclusive, so a segment containing
                // more than one tag is added to each matching list.
                if (mapping.Contains(Modbus))
                {
                    if (!supportedProtocolMapping.ContainsKey(Modbus))
                    {
                        supportedProtocolMapping.Add(Modbus, new List<string>());
                    }

                    supportedProtocolMapping[Modbus].Add(mapping);
                }

                if (mapping.Contains(I3C))
                {
                    if (!supportedProtocolMapping.ContainsKey(I3C))
                    {
                        supportedProtocolMapping.Add(I3C, new List<string>());
                    }

                    supportedProtocolMapping[I3C].Add(mapping);
                }

                if (mapping.Contains(I5C))
                {
                    if (!supportedProtocolMapping.ContainsKey(I5C))
                    {
                        supportedProtocolMapping.Add(I5C, new List<string>());
                    }

                    supportedProtocolMapping[I5C].Add(mapping);
                }

                if (mapping.Contains(Dnp))
                {
                    if (!supportedProtocolMapping.ContainsKey(Dnp))
                    {
                        supportedProtocolMapping.Add(Dnp, new List<string>());
                    }

                    supportedProtocolMapping[Dnp].Add(mapping);
                }
            }

            return supportedProtocolMapping;
        }

        /// <summary>
        /// Gets old protocol mapping data according to old protocol tag. This data can not be retrieved from old mapping file.
        /// </summary>
        /// <param name="oldMappings">Old signal names with corresponding protocol mappings.</param>
        /// <param name="oldSignalName">Old signal name.</param>
        /// <param name="mappingRules">Mapping rules.</param>
        /// <param name="sAddr">s address data.</param>
        /// <returns>Given sAddr protocol mappings and old protocol tag mappings related to new sAddr protocol tag.</returns>
        private Dictionary<string, List<string>> GetProtocolMappings(
            Dictionary<string, Dictionary<string, List<string>>> oldMappings,
            string oldSignalName,
            List<MappingObject> mappingRules,
            string sAddr)
        {
            // Init
            Dictionary<string, List<string>> mappings = new Dictionary<string, List<string>>();

            // If old signal name exists in old signal names with corresponding protocol mappings
            if (oldMappings.ContainsKey(oldSignalName))
            {
                // Set all the protocol mappings from old signal name to mappings dictionary
                mappings = oldMappings[oldSignalName];

                // In case new protocol mappings includes Modbus protocol but old mappings doesn't have it, old Modbus protocol mappings need to be taken from related mapping rule
                if (sAddr.Contains(Modbus) && !mappings.ContainsKey(Modbus))
                {
                    // Attribute name e.g. stVal[ST] or q[ST]
                    var attributeName = ExtractAttributeName(oldSignalName, 3);

                    // Go through all supported mapping rules
                    foreach (MappingObject mappingRule in mappingRules)
                    {
                        // The search stops at the first parent rule that has a child matching the
                        // attribute, even if that rule yields no Modbus mapping.
                        var isRuleFound = false;

                        // Check all child mapping rules until correct mapping rule is found
                        foreach (MappingObject childMappingRule in mappingRule.MappingRules)
                        {
                            var attribute = GetMappingObjectAttribute(childMappingRule);

                            // If attribute name equals to child mapping rule name
                            // Child rule name is e.g. stVal[ST] for stVal[ST] or attval[setMag-f] for setMag.f
                            if (attributeName.Equals(attribute))
                            {
                                // Attribute name for mapping type object e.g. stVal[ST] or mag.f
                                var typeAttribute = GetMappingObjectAttribute(mappingRule.MappingRules[0]);

                                // e.g. Aggregated.PTUF1.Beh.stVal[ST] or Aggregated.MMXU1.AHRmic.mag.f
                                var oldMapping = ExtractDoName(oldSignalName, 3) + "." + typeAttribute;

                                if (oldMappings.ContainsKey(oldMapping) && oldMappings[oldMapping].ContainsKey(Modbus))
                                {
                                    mappings.Add(Modbus, oldMappings[oldMapping][Modbus]);
                                }

                                isRuleFound = true;
                                break;
                            }
                        }

                        if (isRuleFound)
                        {
                            break;
                        }
                    }
                }
            }

            return mappings;
        }

        /// <summary>
        /// Updates signal protocol data.
        /// </summary>
        /// <param name="nso">NSO.</param>
        /// <param name="filePath">File path.</param>
        /// <param name="mappingRules">Mapping rules.</param>
        /// <param name="oldMappings">Old protocol mappings.</param>
        /// <param name="signalNameTranslation">Signal name translation.</param>
        private void UpdateProtocolData(IPCMNavigatorStructureObject nso, string filePath, List<MappingObject> mappingRules, Dictionary<string, Dictionary<string, List<string>>> oldMappings, Dictionary<string, Dictionary<string, List<string>>> signalNameTranslation)
        {
            XElement sclFile = XElement.Load(filePath);
            List<XElement> elementsWithAddress = ((IEnumerable<object>)sclFile.XPathEvaluate("//*[@sAddr]")).Cast<XElement>().ToList();
            Version oldIedObjectVersion = GetOriginalIedInternalVersionInfo(nso);

            foreach (XElement daiElement in elementsWithAddress)
            {
                // e.g Aggregated.GGIO1.Ind1.stVal[ST]
                var signalName = GetSignalName(daiElement);

                if (!string.IsNullOrEmpty(signalName))
                {
                    // Get protocols for current signal e.g. Aggregated.GGIO1.Ind1.stVal[ST]
                    var protocols = GetSignalProtocols(daiElement);

                    // e.g. stVal[ST]
                    var currentAttributeName = ExtractAttributeName(signalName);

                    foreach (var protocolTag in protocols)
                    {
                        // Conflicting instances are tagged before the old mappings are carried
                        // over. A carried-over instance may replace a tagged one with its old
                        // positive address, and whatever is still tagged afterwards is rewritten
                        // by the Modbus step at the end of this loop.
                        this.TakeMappingsOutOfUse(protocolTag, daiElement.Attribute("sAddr"), oldIedObjectVersion);

                        List<string> oldSignalNames;

                        // The indexer requires an entry for every protocol tag.
                        // CustomSignalNameTranslation creates all four even when the rules file
                        // cannot be read.
                        if (signalNameTranslation[protocolTag].ContainsKey(signalName))
                        {
                            // The name of the protocol mapping has been changed in the new IED correspondingly.
                            oldSignalNames = signalNameTranslation[protocolTag][signalName];
                        }
                        else
                        {
                            // Try to retrieve protocol mapping from the old IED using the same name by default.
                            oldSignalNames = new List<string>() { signalName };
                        }

                        // One new signal can collect migrations from several old signals, and each
                        // is applied in turn to the same sAddr.
                        foreach (var oldSignalName in oldSignalNames)
                        {
                            var parentProtocolMappingFound = oldMappings.ContainsKey(oldSignalName);
                            if (!parentProtocolMappingFound)
                            {
                                new PCMToolMessage("No protocol migration: " + oldSignalName, Category.DevelopmentfInformation);
                                continue;
                            }

                            // e.g. stVal[ST]
                            var oldAttributeName = ExtractAttributeName(oldSignalName);

                            // e.g. MBS:2,DA02,R,0,1702,0,0,0,1,0,1,0,1;DNP:2,AI01,E;
                            var sAddr = daiElement.Attribute("sAddr").Value;

                            // The sAddr is read once per old name, so it reflects the changes
                            // already made for earlier old names and protocols.
                            Dictionary<string, List<string>> oldProtocolMappings = GetProtocolMappings(oldMappings, oldSignalName, mappingRules, sAddr);

                            foreach (var oldProtocolInstances in oldProtocolMappings)
                            {
                                var oldProtocol = oldProtocolInstances.Key;

                                // Only the signal's supported protocols will be taken into account
                                if (oldProtocol != protocolTag)
                                {
                                    continue;
                                }

                                var protocolInstances = oldProtocolInstances.Value;

                                // Loop old protocol mappings e.g. MBS:
                                // e.g. MBS:2,DA02,R,0,1702,0,0,0,1,0,1,0,1,
                                // e.g. MBS:2,DA03,R,0,2321,0,0,0,1,0,1,0,1,,
                                foreach (var oldProtocolInstance in protocolInstances)
                                {
                                    // Mapping Object (converted from old mapping).
                                    var mappingObject = SourceMappingObject(oldProtocolInstance, mappingRules, oldAttributeName);
                                    // Without a matching rule the old instance is copied over as
                                    // it stands, replacing the new instance that has the same
                                    // first three fields.
                                    if (mappingObject == null)
                                    {
                                        SetProtocolDataTosAddr(daiElement.Attribute("sAddr"), oldProtocolInstance);
                                        continue;
                                    }

                                    // Mapping Object (converted from new mapping e.g. stVal[ST]).
                                    // Get target mapping object with corresponding mapping rules based on the source mapping object.
                                    var targetMappingObjects = TargetMappingObjects(mappingObject, currentAttributeName);

                                    // If mapping objects has found matching rules.
                                    if (targetMappingObjects.Length > 0)
                                    {
                                        Map(oldProtocol, oldProtocolInstance, daiElement, mappingObject, targetMappingObjects);
                                    }
                                    else
                                    {
                                        new PCMToolMessage(string.Format(Dyn_ICMDispatcher.ICM_CMT_Missing_Rules, oldProtocol, oldSignalName), Category.Warning);
                                    }
                                }
                            }
                        }

                        // This runs after migration, so any Modbus address still carrying a minus
                        // sign at this point is set to "-5".
                        if (protocolTag.Equals(Modbus))
                        {
                            this.TakeNegativeModbusAddressesOutOfUse(daiElement.Attribute("sAddr"));
                        }
                    }
                }
            }

            // The file is saved once, after all signals have been processed.
            sclFile.Save(filePath);
        }

        /// <summary>
        /// Gets source mapping object.
        /// </summary>
        /// <param name="mapping">Mapping data from an sAddr data.</param>
        /// <param name="mappingRules">Mapping rules.</param>
        /// <param name="attributeName">Attribute name.</param>
        /// <returns>Source mapping object.</returns>
        private static MappingObject SourceMappingObject(string mapping, IEnumerable<MappingObject> mappingRules, string attributeName)
        {
            // Scl mapping rule for exact attribute name
            var mappingRule = mappingRules.Where(mappingRule => mappingRule.IsMatchingRule(mapping, attributeName));

            MappingObject mappingObject = null;
            foreach (var rule in mappingRule)
            {
                mappingObject = rule;
                // The rule object is shared across all instances, so the extra key left by the
                // previous instance has to be cleared before it is rebuilt.
                mappingObject.MappingKeyExtra = string.Empty;

                if (!string.IsNullOrEmpty(rule.MappingKeyNamesExtra))
                {
                    var extraKeyElements = rule.MappingKeyNamesExtra.Split(',');
                    var oldProtocolInstanceKeys = mapping.Split(',');

                    foreach (var keyElement in extraKeyElements)
                    {
                        // MappingElements gives the comma position of a named element, e.g. a
                        // position of 4 in "MBS:2,DA02,R,0,1702,..." picks "1702".
                        var position = rule.MappingElements[keyElement];
                        mappingObject.MappingKeyExtra += string.IsNullOrEmpty(mappingObject.MappingKeyExtra) ? "" : ",";
                        mappingObject.MappingKeyExtra += oldProtocolInstanceKeys[position];
                    }
                }

                // Only the first matching rule is used.
                break;
            }

            return mappingObject;
        }

        /// <summary>
        /// Gets matching mapping tables with corresponding mapping instance objects.
        /// </summary>
        /// <param name="sourceMappingObject">Source mapping object.</param>
        /// <param name="attributeName">Attribute name.</param>
        /// <returns>Mapping instance objects.</returns>
        private static MappingObject[] TargetMappingObjects(MappingObject sourceMappingObject, string attributeName)
        {
            // Scl mapping rule for first occurring attribute name from left. MAG-[WYE] and [MAG] for mag.i or MAG-[CMV] for Amp etc.
            MappingObject[] childMappingObjects = new MappingObject[] { };
            string[] attributes, extraElementsNames, extraElementsValues;
            int position;

            while (!string.IsNullOrEmpty(attributeName))
            {
                // Child rules with an empty id match every attribute name, so a rule set that has
                // one never falls through to the next shorter name.
                childMappingObjects =
                    sourceMappingObject.MappingRules.Where(mappingRule => mappingRule.MappingId.EndsWith(attributeName, StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(mappingRule.MappingId)).ToArray();

                // If no child mapping rule is found. Continue with attribute name of index 1.
                if (childMappingObjects.Length == 0)
                {
                    // e.g. xxxx.xxx.xxx.[ST] or xxxx.xxx.[MAG].f
                    if (attributeName.Contains('.'))
                    {
                        attributes = attributeName.Split('.');
                        // When nothing matches, the leftmost segment is removed and the match is
                        // tried again, e.g. "Ind1.stVal[ST]" becomes "stVal[ST]". The loop ends at
                        // the first match or when no segment is left.
                        attributeName = string.Join(".", attributes, 1, attributes.Length - 1);
                    }
                    else // e.g. xxxx.xxx.xxx.[q]
                    {
                        attributeName = string.Empty;
                    }
                }
                else
                {
                    // Exit while.
                    attributeName = string.Empty;
                }
            }

            if (!string.IsNullOrEmpty(sourceMappingObject.MappingKeyNamesExtra))
            {
                extraElementsNames = sourceMappingObject.MappingKeyNamesExtra.Split(',');
                // MappingKeyExtra holds the values in the same order as the names in
                // MappingKeyNamesExtra, so the two split arrays line up by index.
                extraElementsValues = sourceMappingObject.MappingKeyExtra.Split(',');
                foreach (MappingObject mapping in childMappingObjects)
                {
                    for (position = 0; position <= extraElementsNames.GetUpperBound(0); position++)
                    {
                        if (mapping.MappingElements.ContainsKey(extraElementsNames[position]))
                        {
                            // The children are shared rule objects, so the extra key name and
                            // value set here replace whatever an earlier call left on them. When
                            // several names are present in a child, the last one wins.
                            mapping.MappingKeyNamesExtra = extraElementsNames[position];
                            mapping.MappingKeyExtra = extraElementsValues[position];
                        }
                    }
                }
            }

            return childMappingObjects;
        }

        /// <summary>
        /// Maps old protocol mappings to new protocol mappings.
        /// </summary>
        /// <param name="oldProtocol">Old protocol.</param>
        /// <param name="oldMapping">Old protocol mapping.</param>
        /// <param name="sAddrElement">Signal sAddr element with all the protocol mappings for correcting target protocol to be migrated.</param>
        /// <param name="parentMappingObject">Parent mapping object.</param>
        /// <param name="childMappingObjects">Child mapping objects.</param>
        private void Map(string oldProtocol, string oldMapping, XElement sAddrElement, MappingObject parentMappingObject, MappingObject[] childMappingObjects)
        {
            // e.g. go through sAddr element content: MBS:..., DNP:..., MBS:...,
            var protocolInstances = this.GetProtocolDataFromsAddr(sAddrElement.Attribute("sAddr").Value);

            // Go through given new signal protocol mappings.
            foreach (KeyValuePair<string, List<string>> protocolInstance in protocolInstances)
            {
                // e.g. MBS
                var newProtocol = protocolInstance.Key;

                var extraKeyPositions = new List<int>();
                // Only the first child rule decides the extra key positions, so all children are
                // expected to share the same MappingKeyNamesExtra.
                if (childMappingObjects != null && !string.IsNullOrEmpty(childMappingObjects[0].MappingKeyNamesExtra))
                {
                    var extraKeyElements = childMappingObjects[0].MappingKeyNamesExtra.Split(',');
                    foreach (var keyElement in extraKeyElements)
                    {
                        extraKeyPositions.Add(childMappingObjects[0].MappingElements[keyElement]);
                    }
                }

                // Duplicates among the new instances, judged by the extra key positions, are
                // collapsed before matching, so the same address is not rewritten twice.
                var newMappings = protocolInstance.Value.Distinct(new InstanceKeyComparer(extraKeyPositions)).ToArray();

                // e.g. Find Modbus or other protocol mappings from new file for updating.
                if (newProtocol == oldProtocol)
                {
                    // e.g. MMXU1.stVal[ST] convert to mag.f, stVal, MMXU1.PhV.phsA.cVal.mag.f, cVal etc
                    var mappings =
                        childMappingObjects.SelectMany(childMappingObject => newMappings, (childMappingObject, newMapping) => new { childMappingObject, newMapping })
                            .Where(@t => @t.childMappingObject.IsMatchingRuleExtra(@t.newMapping))
                            .Select(@t => new { @t.childMappingObject, @t.newMapping });

                    foreach (var mapping in mappings)
                    {
                        // Update mapping data with old mapping data. Added the ObjRef, serviceType, daName and index.
                        // e.g. attval mag.f = stVal, PhV.phsA.cVal.mag.f = cVal
                        var mappingData = parentMappingObject.Map(mapping.childMappingObject, oldMapping, mapping.newMapping);
                        // An empty result means the rule produced nothing, and sAddr is left
                        // unchanged.
                        if (!string.IsNullOrEmpty(mappingData))
                        {
                            SetProtocolDataTosAddrDistinct(sAddrElement.Attribute("sAddr"), mappingData, extraKeyPositions);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Sets provided protocol data to sAddr.
        /// </summary>
        /// <param name="sAddr">s address data.</param>
        /// <param name="newProtocolInstance">Protocol data which should be used for replacing the old one.</param>
        private static void SetProtocolDataTosAddr(XAttribute sAddr, string newProtocolInstance)
        {
            // e.g. MBS:2,DA02,R,0,1702,0,0,0,1,0,1,0,1;DNP:2,AI01,E; etc.
            var sAddrs = sAddr.Value.Split(';');
            // The first three comma fields form the key, e.g. "MBS:2,DA02,R". The test is a
            // substring match, so every segment containing that text is replaced.
            var instanceKey = string.Join(",", newProtocolInstance.Split(','), 0, 3);

            var newSAddr = sAddrs.Select(oldProtocolInstance => oldProtocolInstance.Contains(instanceKey) ? newProtocolInstance : oldProtocolInstance);

            sAddr.Value = string.Join(";", newSAddr.ToArray());
        }

        /// <summary>
        /// Sets provided protocol data to sAddr.
        /// </summary>
        /// <param name="sAddr">s address data.</param>
        /// <param name="newProtocolInstance">Protocol data which should be used for replacing the old one.</param>
        /// <param name="extraMappingKeyPositions">Extra mapping key positions.</param>
        private static void SetProtocolDataTosAddrDistinct(XAttribute sAddr, string newProtocolInstance, List<int> extraMappingKeyPositions)
        {
            // e.g. MBS:2,DA02,R,0,1702,0,0,0,1,0,1,0,1;DNP:2,AI01,E; etc.
            var sAddrs = sAddr.Value.Split(';');
            // DNP instances are identified by their first two comma fields and all other protocols
            // by their first three, e.g. "MBS:2,DA02,R,0,1702,..." has the key "MBS:2,DA02,R"
            // while "DNP:2,AI01,E" has the key "DNP:2,AI01".
            var instanceKey = newProtocolInstance.Substring(0, 3) == Dnp ? 2 : 3;
            var mTypes = newProtocolInstance.Split(',');
            var newProtocolKeys = string.Join(",", mTypes, 0, instanceKey);
            var newKeys = newProtocolKeys;
            // The comparison key is the base key followed by the values at the extra positions,
            // e.g. base "MBS:2,DA02,R" with position 4 and value "1702" gives "MBS:2,DA02,R,1702".
            foreach (int t in extraMappingKeyPositions)
            {
                var position = t;
                newKeys += "," + mTypes[position];
            }

            Dictionary<string, string> protocolMappings = new Dictionary<string, string>();
            foreach (string protocols in sAddrs)
            {
                var mTypesCurrent = protocols.Split(',');
                var currentProtocolKeys = string.Join(",", mTypesCurrent, 0, instanceKey);

                // Extra key positions are appended only when the base keys already match, so the
                // comparison key for any other instance stays shorter than newKeys and can never
                // equal it.
                if (extraMappingKeyPositions.Count > 0 && currentProtocolKeys.Equals(newProtocolKeys))
                {
                    foreach (int k in extraMappingKeyPositions)
                    {
                        var position = k;
                        if (position <= mTypesCurrent.GetUpperBound(0))
                        {
                            // The sign is dropped from the existing value before comparing, so an
                            // address already tagged as "-1702" still matches an incoming "1702"
                            // on the extra key positions.
                            currentProtocolKeys += "," + abs(mTypesCurrent[position]);
                        }
                    }
                }

                // Only the first existing instance whose keys equal the new keys is replaced by
                // the new instance; later ones with the same keys are kept unchanged.
                if (currentProtocolKeys.Equals(newKeys) && !protocolMappings.ContainsKey(newKeys))
                {
                    protocolMappings.Add(newKeys, newProtocolInstance);
                }
                else
                {
                    // Prefixing the running count keeps every key unique, so instances that do not
                    // match, and repeated matches of the same keys, are all kept as separate
                    // entries instead of colliding.
                    protocolMappings.Add(protocolMappings.Count + currentProtocolKeys, protocols);
                }
            }

            sAddr.Value = string.Join(";", protocolMappings.Values.ToArray());
        }

        /// <summary>
        /// Gets signal name. E.g. Aggregated.MMXU1.AHRmic.mag.f.
        /// </summary>
        /// <param name="daiElement">Data Attribute Instance element.</param>
        /// <returns>Signal name.</returns>
        private string GetSignalName(XElement daiElement)
        {
            StringBuilder signalName = new StringBuilder();
            IEnumerable<XElement> ancestors;
            string[] splitSignalName;

            // If DAI element contains sAddr - e.g. Aggregated.MMXU1.AHRmic.mag.f.
            if (daiElement.Attribute("name") != null && daiElement.Attribute("sAddr") != null &&
                (daiElement.Attribute("sAddr").Value.Contains(Modbus)
                || daiElement.Attribute("sAddr").Value.Contains(I3C)
                || daiElement.Attribute("sAddr").Value.Contains(Dnp)
                || daiElement.Attribute("sAddr").Value.Contains(I5C)))
            {
                // Ancestors run from the nearest parent up to the root, which is why the parts are
                // collected in reverse order.
                ancestors = daiElement.Ancestors();

                // Start building name from DataAttribute element name e.g. Aggregated.MMXU1.AHRmic.mag.f.
                signalName.Append(daiElement.Attribute("name").Value).Append(".");

                foreach (XElement ancestor in ancestors)
                {
                    switch (ancestor.Name.LocalName)
                    {
                        // The LDevice part is appended without a dot because it is the last part
                        // added and becomes the first segment after the reverse.
                        case "LDevice":
                            // For LDevice: e.g. Aggregated.
                            if (ancestor.Attribute("inst") != null)
                                signalName.Append(ancestor.Attribute("inst").Value);
                            break;
                        case "LN0":
                            // For LN0: e.g. Aggregated.LLN0.
                            if (ancestor.Attribute("lnClass") != null)
                                signalName.Append(ancestor.Attribute("lnClass").Value);
                            if (ancestor.Attribute("inst") != null)
                                signalName.Append(ancestor.Attribute("inst").Value);
                            signalName.Append(".");
                            break;
                        case "LN":
                            // For LN: e.g. Aggregated.MMXU1.
                            if (ancestor.Attribute("prefix") != null)
                                signalName.Append(ancestor.Attribute("prefix").Value);
                            if (ancestor.Attribute("lnClass") != null)
                                signalName.Append(ancestor.Attribute("lnClass").Value);
                            if (ancestor.Attribute("inst") != null)
                                signalName.Append(ancestor.Attribute("inst").Value);
                            signalName.Append(".");
                            break;
                        case "SDI":
                        case "DAI":
                        case "DOI":
                            //(For SubDataObject or Subelement name or DataObject name eg: (mag.f, stVal, q)
                            if (ancestor.Attribute("name") != null)
                                signalName.Append(ancestor.Attribute("name").Value).Append(".");
                            break;
                    }
                }
            }

            splitSignalName = signalName.ToString().Split('.').AsEnumerable().Reverse().ToArray();
            // The name is built from the attribute outward, e.g. "f.mag.AHRmic.MMXU1.Aggregated",
            // and the reverse turns it into "Aggregated.MMXU1.AHRmic.mag.f". An element whose
            // sAddr carries no known tag yields an empty name.
            return string.Join(".", splitSignalName, 0, splitSignalName.Length);
        }

        /// <summary>
        /// Gets all related protocols linked to current DataAttribute element (Tiger version).
        /// </summary>
        /// <param name="daiElement">Data Attribute Instance element.</param>
        /// <returns>List of protocol tags.</returns>
        private string[] GetSignalProtocols(XElement daiElement)
        {
            var protocolTags = new List<string>();

            if (daiElement.Attribute("name") != null && daiElement.Attribute("sAddr") != null)
            {
                if (daiElement.Attribute("sAddr").Value.Contains(Dnp))
                {
                    protocolTags.Add(Dnp);
                }

                if (daiElement.Attribute("sAddr").Value.Contains(Modbus))
                {
                    protocolTags.Add(Modbus);
                }

                if (daiElement.Attribute("sAddr").Value.Contains(I3C))
                {
                    protocolTags.Add(I3C);
                }

                if (daiElement.Attribute("sAddr").Value.Contains(I5C))
                {
                    protocolTags.Add(I5C);
                }
            }

            return protocolTags.ToArray();
        }

        /// <summary>
        /// Extracts Data Object name from signal name.
        /// </summary>
        /// <param name="signalName">Signal name.</param>
        /// <param name="to">To last element in signal name.</param>
        /// <returns>Data object name.</returns>
        private static string ExtractDoName(string signalName, int to = 3)
        {
            var doName = signalName;
            var splitSignalName = signalName.Split('.');

            if (splitSignalName.Length > to)
            {
                // With to 3, "Aggregated.PTUF1.Beh.stVal[ST]" gives "Aggregated.PTUF1.Beh". A name
                // with 3 or fewer segments is returned whole.
                doName = string.Join(".", splitSignalName, 0, to);
            }

            return doName;
        }

        /// <summary>
        /// Extracts attribute name from signal name.
        /// </summary>
        /// <param name="signalName">Signal name.</param>
        /// <param name="from">From where do we take the name.</param>
        /// <returns>Attribute name.</returns>
        private static string ExtractAttributeName(string signalName, int from = 2)
        {
            // With the default from of 2, "Aggregated.GGIO1.Ind1.stVal[ST]" gives
            // "Ind1.stVal[ST]", and with 3 it gives "stVal[ST]". A name with no more than from
            // segments yields only its last segment.
            var attributeName = signalName.Substring(signalName.LastIndexOf(".", StringComparison.Ordinal) + 1);
            var splitSignalName = signalName.Split('.');

            if (splitSignalName.Length > from)
            {
                attributeName = string.Join(".", splitSignalName, from, splitSignalName.Length - from);
            }

            return attributeName;
        }

        /// <summary>
        /// Gets mapping object attribute name.
        /// </summary>
        /// <param name="mappingObject">Mapping object.</param>
        /// <returns>Mapping object attribute name.</returns>
        private static string GetMappingObjectAttribute(MappingObject mappingObject)
        {
            // e.g. OperE or Mod[ST]
            var attribute = mappingObject.MappingId;
            var splitAttribute = mappingObject.MappingId.Split('.');
            
            if (splitAttribute.Length > 1)
            {
                // The first dot-separated segment of the rule id is dropped, e.g. "x.Mod[ST]"
                // gives "Mod[ST]". An id without a dot is returned unchanged.
                attribute = string.Join(".", splitAttribute, 1, splitAttribute.Length - 1);
            }

            return attribute;
        }

        /// <summary>
        /// Takes mappings out of use.
        /// </summary>
        /// <param name="protocolTag">Protocol tag.</param>
        /// <param name="sAddr">s address element.</param>
        /// <param name="oldIedInternalVersion">Old IED version.</param>
        /// <remarks>
        /// MBS:7,DA08,R,1,1907,500,0,0,1,0,1,0,1; --> 38,7,DA08,R,-1,1907,500,0,0,1,0,1,0,1;
        /// MBS:8,DA08,R,1,1908,500,0,0,1,0,1,0,1; --> 39,8,DA08,R,-1,1908,500,0,0,1,0,1,0,1;
        /// OperE, BlkZn, ModeZn, ModeTr, 
        /// ModeStr contain also mappings MBS:1 - behind zero indication "-": MBS:1,DA08,-R,.... 
        /// </remarks>
        private void TakeMappingsOutOfUse(string protocolTag, XAttribute sAddr, Version oldIedInternalVersion)
        {
            var instances = sAddr.Value.Split(';');
            switch (protocolTag)
            {
                case I3C:
                    instances = instances.Select(instance => this.IfTakeInstanceOutOfUse(instance, protocolTag, oldIedInternalVersion) ? this.TakeIEC103OutOfUse(instance) : instance).ToArray();
                    break;
                case Modbus:
                    instances = instances.Select(instance => this.IfTakeInstanceOutOfUse(instance, protocolTag, oldIedInternalVersion) ? this.TagModbusNegative(instance) : instance).ToArray();
                    break;
                default:
                    instances = Enumerable.Empty<string>().ToArray();
                    break;
            }

            // For DNP and I5C the default branch yields no instances, so sAddr is written back
            // only for I3C and Modbus.
            if (instances.Any())
            {
                sAddr.Value = string.Join(";", instances);
            }
        }

        /// <summary>
        /// Checks if the mapping instance is to be taken out of use
        /// </summary>
        /// <param name="instance">Protocol mapping instance.</param>
        /// <param name="protocolTag">Protocol tag.</param>
        /// <param name="oldIedInternalVersion">Old IED version.</param>
        /// <returns>True if the instance is to be taken out of use, otherwise false.</returns>
        private bool IfTakeInstanceOutOfUse(string instance, string protocolTag, Version oldIedInternalVersion)
        {
            // Only the first three characters are tested, so a segment is handled by this protocol
            // only when it starts with the protocol tag.
            var instanceCorrespondsProtocol = instance.StartsWith(protocolTag, StringComparison.Ordinal);
            if (instanceCorrespondsProtocol)
            {
                var instanceValues = instance.Split(',');
                // An instance with no comma has nothing to edit and is left as it is.
                if (instanceValues.GetUpperBound(0) > 0)
                {
                    // An instance is taken out of use when its instance number is 0 or 1, or
                    // whenever the original IED is at version 6.0 or later. A first field like
                    // "MBS:7" has ":7" at positions 3 and 4, which does not parse, so it counts as
                    // 0.
                    return this.GetInstanceNumber(instanceValues[0]) <= 1 || oldIedInternalVersion >= this.versionWhenProtocolInstancesIntroduced;
                }
            }
            
            return false;
        }

        private readonly Version versionWhenProtocolInstancesIntroduced = new Version(6, 0);

        /// <summary>
        /// Extracts protocol instance number
        /// </summary>
        /// <param name="protocolTag">Protocol tag.</param>
        /// <returns>Protocol instance number</returns>
        public int GetInstanceNumber(string protocolTag)
        {
            // Positions 3 and 4 of the first field are read as the instance number, e.g. "MBS02"
            // gives 2. A field shorter than 5 characters or a non-numeric pair gives 0.
            int.TryParse(protocolTag.Length >= 5 ? protocolTag.Substring(3, 2) : string.Empty, out int protocolInstanceNumber);
            return protocolInstanceNumber;
        }

        /// <summary>
        /// Modify the second instance of DAs J,C,0,1-3. In such instances the protocol mappings can conflict with DRAVEVIO 610 IED configuration.
        /// </summary>
        /// <param name="iec103Instance">IEC103 instance e.g. I3C,DA02,E,0,280,2,0,0,2,0,1,0,1,0,1,</param>
        /// <returns>Modified IEC103 instance.</returns>
        private string TakeIEC103OutOfUse(string iec103Instance)
        {
            string[] iec103Values = iec103Instance.Split(',');
            var daType = iec103Values[1];

            switch (daType)
            {
                case "DA03":  // JusError
                case "DA02":  // OriByst
                    iec103Values[3] = "0";
                    break;
                case "DA07":  // StrBl
                    if(iec103Values[5] == "1")
                    {
                        iec103Values[5] = "2";
                    }
                    else if (iec103Values[5] == "3")
                    {
                        iec103Values[5] = "4";
                    }
                    break;
                case "DA00":  // Save
                    break;
                default:
                    break;
            }
            
            return string.Join(",", iec103Values);
        }

        /// <summary>
        /// Tags the Modbus mapping with a negative address.
        /// </summary>
        /// <param name="modbusInstance">Modbus instance value</param>
        /// <returns>Modified Modbus instance value</returns>
        private string TagModbusNegative(string modbusInstance)
        {
            string[] modbusValues = modbusInstance.Split(',');
            string daType = modbusValues[1];

            // Is data type contains address value and is that not tagged with a negative symbol
            int addressIndex = GetModbusAddressIndex(daType);
            // An address that already has a minus sign is left alone, so repeated runs never
            // produce a double sign.
            if(addressIndex > 0 && !modbusValues[addressIndex].Contains('-'))
            {
                modbusValues[addressIndex] = "-" + modbusValues[addressIndex];
            }
            return string.Join(",", modbusValues);
        }

        /// <summary>
        /// Gets address index value position in given dataType string.
        /// </summary>
        /// <param name="daType">Data type string e.g. DA03.</param>
        /// <returns>Address index value position.</returns>
        private static int GetModbusAddressIndex(string daType)
        {
            // Data types not listed here return -1, and the callers then leave the instance
            // untouched.
            int index = -1;

            switch(daType)
            {
                case "DA10":  // DirBlkVal
                    index = 4;
                    break;
                case "DA02":  // Dir
                    index = 5;
                    break;
                case "DA03":  // OperE
                case "DA11":  // FTVolBlkVal
                    index = 7;
                    break;
                case "DA08":  // ModeZn
                    index = 8;
                    break;
                case "DA07":  // BlkZn
                    index = 10;
                    break;
            }
            
            return index;
        }

        /// <summary>
        /// Tags Modbus instances with negative protocol address values.
        /// </summary>
        /// <param name="sAddr">sAddr element.</param>
        private void TakeNegativeModbusAddressesOutOfUse(XAttribute sAddr)
        {
            // e.g 38,7,DA08,R,-1,1907,500,0,0,1,0,1,0,1;39,8,DA08,R,-1,1908,500,0,0,1,0,1,0,1;
            string[] sAddrs = sAddr.Value.Split(';');

            // e.g 38,7,DA08,R,1,1907,500,0,0,1,0,1,0,1;39,8,DA08,R,1,1908,500,0,0,1,0,1,0,1;
            var instances = sAddrs.Select(this.TakeModbusOutOfUse);
            string[] newSAddr = instances.ToArray();

            if (newSAddr.Any())
                sAddr.Value = string.Join(";", newSAddr);
        }

        /// <summary>
        /// Takes modbus instance out of use.
        /// </summary>
        /// <param name="modbusInstance">Modbus instance.</param>
        /// <returns>Modified modbus instance.</returns>
        private string TakeModbusOutOfUse(string modbusInstance)
        {
            string[] modbusValues = modbusInstance.Split(',');
            string daType = modbusValues[1];

            var addressIndex = GetModbusAddressIndex(daType);
            // Only addresses tagged negative are rewritten, so positive addresses pass through
            // unchanged.
            if(addressIndex > 0 && modbusValues[addressIndex].Contains('-'))
            {
                modbusValues[addressIndex] = "-5";
            }
                
            return string.Join(",", modbusValues);
        }

        /// <summary>
        /// If the protocol signal address value contains a negative value it will be return also a positive value.
        /// </summary>
        /// <param name="value">Address value string e.g. -1002</param>
        /// <returns>Modified value e.g. 1002.</returns>
        private static string abs(string value)
        {
            // Only one leading sign is meaningful here, but TrimStart removes every leading minus,
            // e.g. "--1002" gives "1002".
            if (!string.IsNullOrEmpty(value) && value[0].Equals('-'))
            {
                return value.TrimStart('-');
            }
            else
                return value;
        }

        /// <summary>
        /// Gets CMT migration rules file path.
        /// </summary>
        /// <param name="iedNso">IED NSO.</param>
        /// <returns>CMT migration rules file path.</returns>
        internal static string GetCmtMigrationRulesFilePath(IPCMNavigatorStructureObject iedNso)
        {
            var cmtMigrationRules = string.Empty;

            var iedDescriptionDir = Path.GetDirectoryName(ConPackUtilities.ConPackUtilities.GetDescriptionFileDirectory(iedNso));
            if (iedDescriptionDir != null)
            {
                // The rules file is expected in a CMT folder next to the description file
                // directory.
                cmtMigrationRules = Path.Combine(iedDescriptionDir, Path.Combine("CMT", "CmtMigration.xml"));
            }

            return cmtMigrationRules;
        }

        /// <summary>
        /// Gets cid file path.
        /// </summary>
        /// <param name="iedNso">IED NSO.</param>
        /// <returns>Cid file path.</returns>
        internal static string GetCidFilePath(IPCMNavigatorStructureObject iedNso)
        {
            // This path points to the original protocol mappings file inside the PCM data
            // location.
            return Path.Combine(Path.Combine(Path.Combine(iedNso.Kernel.PCMDataLocation, "FIConPackImportedCID"), "TigerConfFiles"), "OriginalProtocolMappings.cid");
        }

        /// <summary>
        /// Gets signal name translation.
        /// </summary>
        /// <param name="iedNso">IED NSO.</param>
        /// <param name="guidChanges">GUID changes.</param>
        /// <returns>Translation dictionary.</returns>
        internal static Dictionary<string, Dictionary<string, List<string>>> SignalNameTranslation(IPCMNavigatorStructureObject iedNso, Dictionary<Guid, Guid> guidChanges)
        {
            var oldSignalsGuidsAndNames = GetCachedProtocolSignalIds(iedNso);
            // ToDictionary throws when two signals share a GUID.
            var newSignalsGuidsAndNames = GetProtocolSignalsFromCds(iedNso).ToDictionary(guidAndName => new Guid(guidAndName.Guid), guidAndName => guidAndName.Name);

            // Signals whose GUID was changed are put back under their cached GUID so that the
            // cached names can be found, e.g. cached A mapped to B in guidChanges puts B's name
            // under A and removes B.
            newSignalsGuidsAndNames = UndoGuidChanges(oldSignalsGuidsAndNames, newSignalsGuidsAndNames, guidChanges);

            Dictionary<string, Dictionary<string, List<string>>> customTranslation = CustomSignalNameTranslation(iedNso);

            string[] supportedProtocols = { Dnp, Modbus, I3C, I5C };

            // Set pre-mapped signal names
            foreach (var protocol in supportedProtocols)
            {
                foreach (var signal in newSignalsGuidsAndNames)
                {
                    // Entries from the rules file take precedence. A new name is also skipped when
                    // it already appears as an old name in any entry, so it is not claimed twice.
                    if (!customTranslation[protocol].ContainsKey(signal.Value) && !ContainsValue(customTranslation[protocol], signal.Value))
                    {
                        customTranslation[protocol].Add(signal.Value, new List<string>());
                        // The old name is found through the cached GUID. When the GUID is not in
                        // the cache, the signal keeps its own name.
                        customTranslation[protocol][signal.Value].Add(oldSignalsGuidsAndNames.ContainsKey(signal.Key) ? oldSignalsGuidsAndNames[signal.Key] : signal.Value);
                    }
                }
            }

            return customTranslation;
        }

        /// <summary>
        /// Checks whether list of strings contains given string.
        /// </summary>
        /// <param name="dictionary">Dictionary.</param>
        /// <param name="value">Value string.</param>
        /// <returns>True if contains otherwise false.</returns>
        private static bool ContainsValue(Dictionary<string, List<string>> dictionary, string value)
        {
            return dictionary.Values.Any(values => values.Contains(value));
        }

        /// <summary>
        /// Undos guid changes.
        /// </summary>
        /// <param name="oldSignalsGuidsAndNames">Old GUIDs and signal names.</param>
        /// <param name="newSignalsGuidsAndNames">New GUIDs and signal names.</param>
        /// <param name="guidChanges">GUID changes.</param>
        /// <returns>Undo guid changes list.</returns>
        private static Dictionary<Guid, string> UndoGuidChanges(Dictionary<Guid, string> oldSignalsGuidsAndNames, Dictionary<Guid, string> newSignalsGuidsAndNames, Dictionary<Guid, Guid> guidChanges)
        {
            var mappedGuids = new Dictionary<Guid, string>();
            var listOfGuidsToMapAndDelete = new List<Guid>();

            // Update guid mapping with possibly changed guids
            foreach (var currentMappedGuid in oldSignalsGuidsAndNames.Keys)
            {
                // Only cached GUIDs that are missing from the current set and have a recorded
                // change are considered.
                if (!newSignalsGuidsAndNames.ContainsKey(currentMappedGuid) && guidChanges.ContainsKey(currentMappedGuid))
                {
                    // Get possibly changed guid from mapped guids
                    Guid changedFromGuid = guidChanges[currentMappedGuid];
                    if (newSignalsGuidsAndNames.ContainsKey(changedFromGuid))
                    {
                        // NOTE, the mapping is from current to old not changed GUID
                        mappedGuids.Add(currentMappedGuid, newSignalsGuidsAndNames[changedFromGuid]);
                        listOfGuidsToMapAndDelete.Add(currentMappedGuid);
                    }
                }
            }

            // Update listOfMappingDuplicateFavors
            // NOTE a possibly changed guid mapping happens here "BACKWARDS"
            foreach (var mappedGuid in listOfGuidsToMapAndDelete)
            {
                // Removals happen after the scan so the dictionary is not changed while it is
                // being read.
                newSignalsGuidsAndNames.Remove(guidChanges[mappedGuid]);
            }

            // Fix Mappings
            foreach (var mappedSignal in mappedGuids)
            {
                newSignalsGuidsAndNames.Add(mappedSignal.Key, mappedSignal.Value);
            }

            return newSignalsGuidsAndNames;
        }

        /// <summary>
        /// Gets signal names translation.
        /// </summary>
        /// <param name="iedNso">IED NSO.</param>
        /// <returns>Custom signal name translation dictionary.</returns>
        private static Dictionary<string, Dictionary<string, List<string>>> CustomSignalNameTranslation(IPCMNavigatorStructureObject iedNso)
        {
            string[] supportedProtocols = { Dnp, Modbus, I3C, I5C };

            var signalNameTranslationDict = new Dictionary<string, Dictionary<string, List<string>>>();
            Dictionary<string, Dictionary<string, string>> mappingVersionDic = new Dictionary<string, Dictionary<string, string>>();

            foreach (var protocol in supportedProtocols)
            {
                signalNameTranslationDict.Add(protocol, new Dictionary<string, List<string>>());
                mappingVersionDic.Add(protocol, new Dictionary<string, string>());
            }

            var filePath = GetCmtMigrationRulesFilePath(iedNso);

            try
            {
                var mappings = XElement.Load(filePath).Descendants("DA");

                Version oldIedObjectInternalVersion = GetOriginalIedInternalVersionInfo(iedNso);

                // Only rules whose oldVersion is at or below the original IED version apply, e.g.
                // an IED from 5.1 takes rules with oldVersion 5.0 and 5.1 but not 6.0.
                var filteredMappings = mappings
                    .Where(mappingElement => oldIedObjectInternalVersion >= new Version(mappingElement.Attribute("oldVersion").Value));

                foreach (var mapping in filteredMappings)
                {
                    // A rule without a protocols attribute applies to all four protocols.
                    var daftProtocols = mapping.Attribute("protocols") != null
                        ? mapping.Attribute("protocols").Value.Split(',')
                        : supportedProtocols;

                    var name = mapping.Attribute("name").Value;
                    var oldName = mapping.Attribute("oldName").Value;
                    var oldVersion = mapping.Attribute("oldVersion").Value;

                    foreach (var protocol in daftProtocols)
                    {
                        if (signalNameTranslationDict[protocol].ContainsKey(name))
                        {
                            // In case the mappings contain different old name mappings for the same new name,
                            // if different oldName AND oldVersion pair are detected when adding them to the migration table,
                            // then it won't be added and the older version than the one IED originates will be used as default instead.
                            if (!mappingVersionDic[protocol].ContainsKey(name + oldVersion))
                            {
                                // Delete oldName mapping from old version, but only once
                                signalNameTranslationDict[protocol].Remove(name);
                                signalNameTranslationDict[protocol].Add(name, new List<string>());
                            }
                        }
                        else
                        {
                            signalNameTranslationDict[protocol].Add(name, new List<string>());
                        }

                        // Always add oldName's as a list
                        signalNameTranslationDict[protocol][name].Add(oldName);

                        // Keep track of mappings already added to migration table.
                        if (!mappingVersionDic[protocol].ContainsKey(name + oldVersion))
                        {
                            mappingVersionDic[protocol].Add(name + oldVersion, String.Empty);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // When the rules file cannot be read, every protocol is left with an empty
                // dictionary, and signals then fall back to the GUID cache or to their own names.
                new PCMToolMessage($"CustomSignalNameTranslation: {exception.Message}", Category.DevelopmentfInformation);
            }

            return signalNameTranslationDict;
        }

        /// <summary>
        /// Gets protocol signals from CDS.
        /// </summary>
        /// <param name="iedNso">IED NSO.</param>
        /// <returns>List of GUID and Names.</returns>
        internal static List<GuidAndName> GetProtocolSignalsFromCds(IPCMNavigatorStructureObject iedNso)
        {
            var signalLookupNames = new List<GuidAndName>();

            var cdsServer = iedNso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;

            // Without the configuration data server the list is empty, and the cache and the
            // translation then hold no signals.
            if (cdsServer == null)
                return signalLookupNames;

            ICDSTypeSystem cdsTypeSystem = cdsServer.GetCDSTypeSystem(iedNso);

            foreach (EnumElement functionBlockType in cdsTypeSystem.TypeData.FunctionTypeEnums.Enums)
            {
                var fbType = cdsTypeSystem.LookupFBTypeDescriptor(functionBlockType.Id);

                signalLookupNames.AddRange(fbType
                    .SignalTypeDescriptors
                    .Where(signal => (signal.Visibility & SignalVisibility.ShowInExplorer) != SignalVisibility.NotVisible)
                    .Select(signal => new GuidAndName(signal.TypeObjectId.ToString(), signal.InternalTypeName)));
            }

            return signalLookupNames;
        }

        /// <summary>
        /// Caches IEC61850 protocol mapping signal Ids that have been present in a project with at least one bay.
        /// </summary>
        /// <param name="iedNso">IED NSO.</param>
        /// <param name="filePath">Cache object location path.</param>
        internal static void CacheProtocolMappingSignalIds(IPCMNavigatorStructureObject iedNso, string filePath = null)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = Path.Combine(Path.Combine(Path.Combine(iedNso.Kernel.PCMDataLocation, "FIConPackImportedCID"), "TigerConfFiles"), "ProtocolMappingIds");
            }
            // The cache file is rewritten completely on every call.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
            {
                try
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(fileStream, GetProtocolSignalsFromCds(iedNso));
                }
                catch (Exception exception)
                {
                    new PCMToolMessage(exception.Message, Category.DevelopmentfInformation);
                    // The message is logged and the exception is rethrown, so callers still see
                    // the failure.
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets cached protocol signal Ids.
        /// </summary>
        /// <param name="iedNso">IED NSO.</param>
        /// <param name="filePath">Cache object location path.</param>
        /// <returns>Cached dictionary from serialized data.</returns>
        internal static Dictionary<Guid, string> GetCachedProtocolSignalIds(IPCMNavigatorStructureObject iedNso, string filePath = null)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = Path.Combine(Path.Combine(Path.Combine(iedNso.Kernel.PCMDataLocation, "FIConPackImportedCID"), "TigerConfFiles"), "ProtocolMappingIds");
            }

            // FileMode.Open throws when the cache file does not exist, so the cache must be
            // written before a translation is built.
            using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
            {
                try
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    // The binder limits deserialization to the cached signal list type.
                    binaryFormatter.Binder = new ProtocolSignalIdsBinder();

                    var desirializedData = (List<GuidAndName>)binaryFormatter.Deserialize(fileStream);

                    // The cached list is keyed by GUID, and ToDictionary throws on a repeated
                    // GUID.
                    return desirializedData.ToDictionary(guidAndName => new Guid(guidAndName.Guid), guidAndName => guidAndName.Name);
                }
                catch (Exception exception)
                {
                    new PCMToolMessage(exception.Message, Category.DevelopmentfInformation);
                    throw;
                }
            }
        }

        /// <summary>
        /// Stores the version of the original IED object in COMPASSConfigurationTool IED properties.
        /// </summary>
        /// <param name="iedNso">Ied NSO for saving version info.</param>
        /// <param name="iedVersion">Original IED object version.</param>
        internal static void SaveOriginalIedVersionInfo(IPCMNavigatorStructureObject iedNso, String iedVersion)
        {
            // Save IED object version
            if (iedNso.Dso.HasPropertyTable("TIGER_CONF"))
            {
                // Nothing is saved when the TIGER_CONF table does not exist.
                if (iedNso.Dso.HasProperty("IedVersionBeforeMigration", "TIGER_CONF"))
                {
                    iedNso.Dso.DeletePropertySpec("IedVersionBeforeMigration", "TIGER_CONF");
                }
                // Any earlier value is deleted first, so the property holds only the latest
                // version saved.
                iedNso.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("IedVersionBeforeMigration", typeof(String)), "TIGER_CONF", iedVersion);
            }
        }

        /// <summary>
        /// Fetches the version of the original IED object from COMPASSConfigurationTool IED properties.
        /// </summary>
        /// <param name="iedNso">Ied NSO for fetching version info.</param>
        /// <returns>Original IED object version.</returns>
        internal static Version GetOriginalIedInternalVersionInfo(IPCMNavigatorStructureObject iedNso)
        {
            // Fetch IED object version
            string iedVersion = string.Empty;
            if (iedNso.Dso.HasPropertyTable("TIGER_CONF") && iedNso.Dso.HasProperty("IedVersionBeforeMigration", "TIGER_CONF"))
            {
                iedVersion = iedNso.Dso.GetPropertyValue("IedVersionBeforeMigration", "TIGER_CONF").ToString();
            }
            // The stored text is parsed as a Version, so it must hold at least a major and minor
            // number, e.g. "5.1". With no stored text the version is 0.0.
            return string.IsNullOrEmpty(iedVersion) ? new Version() : new Version(iedVersion);
        }

        /// <summary>
        /// Removes the version of the original IED object from ComPassConfigurationTool IED properties.
        /// </summary>
        /// <param name="iedNso">Ied NSO for removing version info.</param>
        internal static void DeleteOriginalIedVersionInfo(IPCMNavigatorStructureObject iedNso)
        {
            // Remove IED object version
            if (iedNso.Dso.HasPropertyTable("TIGER_CONF"))
            {
                if (iedNso.Dso.HasProperty("IedVersionBeforeMigration", "TIGER_CONF"))
                {
                    iedNso.Dso.DeletePropertySpec("IedVersionBeforeMigration", "TIGER_CONF");
                }
            }
        }

        /// <summary>
        /// Restricts deserialization of the protocol mapping cache to the cached signal list.
        /// </summary>
        private sealed class ProtocolSignalIdsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var itemTypeName = typeof(GuidAndName).FullName;
                if (typeName == itemTypeName
                    || typeName == itemTypeName + "[]"
                    || typeName.StartsWith("System.Collections.Generic.List`1[[" + itemTypeName + ",", StringComparison.Ordinal))
                {
                    // Returning null lets the formatter resolve the permitted type in the usual
                    // way.
                    return null;
                }

                // Any other type in the stream stops deserialization.
                throw new SerializationException("Unexpected type in protocol mapping cache: " + typeName);
            }
        }
        
        #endregion
    }
}
