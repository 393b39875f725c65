/*
 * Checks that the options chosen in several wizard groups form a valid order code: Check joins
 * each group's selection in GroupIds order and accepts the string if it equals a valid option or
 * matches a '#' mask, whose regexes are built on the first call and then reused.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.Model
{
    internal class RuleHandler : IRuleHandler
    {
        public List<string> GroupIds { get; set; }
        public IEnumerable<string> ValidOptions { get; set; }
        public RuleType RuleType
        {
            get { return RuleType.OrderCodesValidity; }
        }

        private List<Regex> regexOptions;

        public bool Check(Dictionary<string, string> selectedOptions, out string[] invalidGrps)
        {
            string selPartialData = string.Empty;
            // invalidGrps is the whole group list whatever the result.
            invalidGrps = GroupIds.ToArray();

            //concatenate selected options of all groups
            selPartialData = GroupIds.Aggregate(selPartialData, (current, grpId) => current + selectedOptions[grpId]);

            // The cache reflects ValidOptions as it was at the first call; later changes to
            // ValidOptions reach only the exact-match test.
            if (regexOptions != null)
            {
                return ValidOptions.Contains(selPartialData) ||
                       regexOptions.Any(pattern => pattern.IsMatch(selPartialData));
            }

            regexOptions = new List<Regex>();
            foreach (var validOption in ValidOptions.Where(validOption => validOption.Contains("#")))
            {
                regexOptions.Add(RegularExpressionPattern(validOption));
            }

            return ValidOptions.Contains(selPartialData) ||
                   regexOptions.Any(pattern => pattern.IsMatch(selPartialData));
        }

        public bool NeedsCheck(string groupId)
        {
            return GroupIds.Contains(groupId);
        }

        private static Regex RegularExpressionPattern(string orderCodeMask)
        {
            // Each '#' becomes '.?', one optional character, anchored at both ends: mask "AB#C"
            // matches "ABC" and "ABXC", not "ABXYC".
            return new Regex("^" + Regex.Escape(orderCodeMask).Replace("\\#", ".?") + "$");
        }
    }
}
