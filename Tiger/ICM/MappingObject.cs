using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICM
{
    /// <summary>
    /// Mapping Object Implementation
    /// </summary>
    /// <remarks>
    /// Creation date: 19-JUL-2015
    /// </remarks>
    internal class MappingObject
    {
        #region Properties

        /// <summary>
        /// MappingKey
        ///</summary>
        public string MappingKey { get; set; }

        /// <summary>
        /// MappingId 
        ///</summary>
        public string MappingId { get; set; }

        /// <summary>
        /// MappingKeyNamesExtra
        /// </summary>
        /// <remarks>
        /// This is an additional key which looks its value from a signal address. Usage example: In io & logic mapping, DI key may appear
        /// multiple times but with an additional key of "Name" we can distinguish between e.g. SCB1_1.R_ALL and SCB1_1.R
        /// </remarks>
        public string MappingKeyNamesExtra { get; set; }

        /// <summary>
        /// MappingKeyExtra
        /// </summary>
        /// <remarks>
        /// This additional match key can be used if there is a need to check mapping object against mutiple rules, e.g. different extra keys,
        /// without reinitializing mapping objects itself. This way we can avoid reading file every time search is needed to be done.
        /// </remarks>
        public string MappingKeyExtra { get; set; }

        /// <summary>
        /// Mapping rules
        ///</summary>
        public List<MappingObject> MappingRules { get; set; }

        /// <summary>
        /// Mapping Values
        ///</summary>
        public List<Tuple<string, int>> MappingValues { get; set; }

        /// <summary>
        /// Mapping elements dictionary are used to re-order sendable signaladdresses
        ///</summary>
        public Dictionary<string, int> MappingElements { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Constructor
        ///</summary>
        public MappingObject(string mappingId, string mappingRule, string mappingKeyNamesExtra = "")
        {
            MappingId = mappingId;
            MappingRules = new List<MappingObject>();
            MappingValues = new List<Tuple<string, int>>();
            MappingKeyNamesExtra = mappingKeyNamesExtra;

            string[] mappingRuleSplit = mappingRule.Split(',');
            MappingKey = GetKey(mappingRuleSplit);

            MappingElements = new Dictionary<string, int>();
            AddMappingElements(mappingRuleSplit);
         }
        
        /// <summary>
        /// AddMappingElements
        ///</summary>
        public void AddMappingElements(string[] mappingRuleSplit)
        {
            if (mappingRuleSplit == null)
            {
                return;
            }

            // Fields before this index form the rule key, three for most protocols and two when
            // the first field contains "DNP", so only the trailing fields become elements or
            // values.
            int mappingElementIndex = 3;
            if (mappingRuleSplit.Length >0 && mappingRuleSplit[0].Contains("DNP"))
            {
                mappingElementIndex = 2;
            }

            //Read out mapping elements values and IDs from signaladdress & fill dictionaly
            for (int i = mappingElementIndex; i < mappingRuleSplit.Length; i++)
            {
                string mappingElement = mappingRuleSplit[i];
                if (string.IsNullOrEmpty(mappingElement))
                {
                    // An empty field is kept as an empty constant value, so Map blanks that
                    // position in the target address.
                    MappingValues.Add(new Tuple<string, int>("", i));
                }
                else
                {
                    // Value can be a constant mapping value like 5060 or 1 i.e. value to add as it is
                    // in the mapping object
                    int dummy;
                    // Numeric fields are constants written as they stand into the target address
                    // at the same index.
                    if (Int32.TryParse(mappingElement,out dummy))
                    {
                        MappingValues.Add(new Tuple<string, int>(mappingElement, i));
                    }
                    // or it can be "variable", i.e. either pure _ or  var_id_((1|2))|Valid_val1 i.e. value is to replaced after
                    // rules have been matched
                    else
                    {
                        // A bare "*" is made unique by its index, e.g. "*" at index 4 becomes
                        // "*_4", so several wildcards can sit in one rule.
                        if (mappingElement.Equals("*"))
                        {
                            //identification needed due to command like "_" or "*_1_(1|2)"
                            mappingElement = mappingElement + "_" + i;
                        }
                        // The first position of a repeated element name wins; later duplicates are
                        // only reported and never stored.
                        if (MappingElements.ContainsKey(mappingElement))
                        {
                            PCMToolMessage toolMessage = new PCMToolMessage(string.Format("Duplicate mapping element {0} at position {1}", mappingElement, i), Category.Warning);
                        }
                        else MappingElements.Add(mappingElement, i);
                    }
                }
            }
        }

        /// <summary>
        /// Map
        /// </summary>
        /// <param name="mappingObject"></param>
        /// <param name="sAddrCurrent"></param>
        /// <param name="sAddrMappingObject"></param>
        /// <returns></returns>
        public string Map(MappingObject mappingObject, string sAddrCurrent, string sAddrMappingObject)
        {
            string[] sAddrCurrentSplit = sAddrCurrent.Split(',');
            string[] sAddrMappingObjectSplit = sAddrMappingObject.Split(',');

            // Maps each shared element's position in the target rule to its position in this rule,
            // e.g. "x" at index 5 here and index 3 there gives 3 -> 5. Both rules need the element
            // name for it to be copied.
            Dictionary<int, int> positionTuples = MappingElements.Keys.Intersect(mappingObject.MappingElements.Keys)
                .ToDictionary(key => mappingObject.MappingElements[key], key => MappingElements[key]);

            for (int i = 0; i < sAddrMappingObjectSplit.Length; i++)
            {
                if (positionTuples.ContainsKey(i))
                {
                    // Assumes the current address has at least as many fields as this rule's
                    // element positions; a shorter one throws IndexOutOfRangeException.
                    sAddrMappingObjectSplit[i] = sAddrCurrentSplit[positionTuples[i]];
                }
            }

            // Constants are applied after element copying, so a constant overrides a copied value
            // at the same position.
            foreach (var mappingValueTuple in mappingObject.MappingValues)
            {
                int position = mappingValueTuple.Item2;
                string value = mappingValueTuple.Item1;
                sAddrMappingObjectSplit[position] = value;
            }

            string mappedObject = string.Join(",", sAddrMappingObjectSplit);
            return mappedObject;
        }
        
        /// <summary>
        /// IsMatchingRule
        ///</summary>
        public bool IsMatchingRuleExtra(string sAddr)
        {
            // DNP index key offset could be referencing to be used, atm it is hardcoded to be 2
            string[] sAddrSplit = sAddr.Split(',');
            string cmpValue = GetKey(sAddrSplit);
            // Expected highest field index: key fields minus one plus the element and value
            // counts. With a 3-field key, 2 elements and 1 value, an address must have 6 fields
            // (upper bound 5).
            int matchCount = cmpValue.Split(',').GetUpperBound(0) + MappingElements.Count + MappingValues.Count;

            // Without extra key names only the protocol key is compared, and the field count is
            // not checked.
            if (string.IsNullOrEmpty(MappingKeyNamesExtra))
            {
                return cmpValue.Equals(MappingKey);
            }

            // Check if MappingObject element count matches sub addr split count
            if (!sAddrSplit.GetUpperBound(0).Equals(matchCount))
            {
                return false;
            }
            //Construct compare value with extra key
            string[] multipleMatchingRuleExtraTerm = MappingKeyNamesExtra.Split(',');

            foreach (var item in multipleMatchingRuleExtraTerm)
            {
                // Each extra key name must be an element of this rule; an unknown name throws
                // KeyNotFoundException.
                int position = MappingElements[item];
                // The sign is dropped, so "-7" and "7" give the same extra key.
                cmpValue = cmpValue + "," + abs(sAddrSplit[position]);
            }

            // MappingKeyExtra is set from outside, so one parsed rule can be tested against
            // different extra keys.
            return cmpValue.Equals(MappingKey + "," + MappingKeyExtra);
        }

        private static string abs(string value)
        {
            // Every leading '-' is removed, not just one.
            if (!string.IsNullOrEmpty(value) && value[0].Equals('-'))
            {
                return value.TrimStart('-');
            }

            return value;
        }

        /// <summary>
        /// IsMatchingRule
        /// </summary>
        public bool IsMatchingRule(string sAddr)
        {
            // DNP index key offset could be referencing to be used, atm it is hardcoded to be 2
            string[] sAddrSplit = sAddr.Split(',');
            string cmpValue = GetKey(sAddrSplit);

            return MappingKey.Equals(cmpValue);
        }

        /// <summary>
        /// IsMatchingRule + match attribute data type
        /// </summary>
        /// <param name="sAddr"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        public bool IsMatchingRule(string sAddr, string attributeName)
        {
            bool match = IsMatchingRule(sAddr);
            if (match)
            {
                // DNP index key offset could be referencing to be used, atm it is hardcoded to be 2
                string[] sAddrSplit = sAddr.Split(',');
                string cmpValue = GetKey(sAddrSplit);
                int matchCount = cmpValue.Split(',').GetUpperBound(0) + MappingElements.Count + MappingValues.Count;

                // DNP addresses skip the field-count check, because only the rule key and data
                // type decide their match.
                if (sAddrSplit[0].Substring(0, 3).Equals("DNP") == false && sAddrSplit.GetUpperBound(0).Equals(matchCount) == false)
                {
                    return false;
                }

                // The data type is everything after the first '.' of MappingId; "x" means any data
                // type.
                string[] splitArray = MappingId.Split('.');
                string ruleDataType = String.Join(".", splitArray, 1, splitArray.Length - 1);
                if (ruleDataType.Equals("x") == false)
                {
                    string[] nameArray = attributeName.Split('.');
                    // The last segment of the attribute name is replaced by "x", e.g. "A.B.C"
                    // becomes "A.B.x", then compared against the rule pattern.
                    string valueDataType = String.Join(".", nameArray, 0, nameArray.Length - 1) + ".x";
                    if (RegularMatch(valueDataType, ruleDataType) == false)
                    {
                        match = false;
                    }
                }
            }

            return match;
        }

        /// <summary>
        /// The prefix test is case-sensitive and needs at least three characters in the first
        /// field, or Substring throws.
        /// </summary>
        private static string GetKey(string[] splitData)
        {
            string firstData = splitData[0];
            int mappingElementIndex = firstData.Substring(0, 3) == "DNP"?2:3;
            return String.Join(",", splitData, 0, mappingElementIndex);
        }

        private bool RegularMatch(string value, string regularString)
        {
            // Only '?' and '*' act as wildcards: '?' matches zero or one character and '*' any
            // run. Everything else is escaped, and the whole string must match.
            Regex regex = new Regex("^" + Regex.Escape(regularString).Replace(@"\?", ".?").Replace(@"\*", ".*") + "$");
            return regex.IsMatch(value);
        }
        #endregion Methods
    }
}
