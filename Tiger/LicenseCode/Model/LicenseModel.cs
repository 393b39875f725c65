/*
 * Holds the licence model as plain lists: a model of groups, each group with its character
 * position and options, and each option with rule tables keyed by another group id and then an
 * option id. Rule lookups give null when no rule names the pair, and the group-level queries only
 * ask whether any of the group's options carries a rule for it. LicenseMappingService selects
 * options by comparing each option id with the order code's substring at its group's position.
 */
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model
{
    public class LicenseModel : ILicenseModel
    {
        public LicenseModel(IEnumerable<ILicenseGroup> groups)
        {
            Groups = groups.ToList();
        }

        public IEnumerable<ILicenseGroup> Groups { get; private set; }
    }

    public class LicenseGroup : ILicenseGroup
    {
        public LicenseGroup(string id, int position, IEnumerable<ILicenseOption> options)
        {
            Id = id;
            Position = position;
            Options = options.ToList();
        }

        public string Id { get; private set; }
        public int Position { get; private set; }
        public IEnumerable<ILicenseOption> Options { get; private set; }

        public bool HasLinkedValidityOptions
        {
            get { return Options.Any(option => option.ValidityOptions.Any()); }
        }

        public bool HasLinkedVisibilityOptions
        {
            // VisibilityOptions is not part of ILicenseOption, so only LicenseOption instances are
            // counted; options of any other type can never make this true.
            get { return Options.OfType<LicenseOption>().Any(option => option.VisibilityOptions.Any()); }
        }

        public bool IsGroupIdInLinkedValidityOptions(string groupId)
        {
            return Options.Any(option => option.ValidityOptions.ContainsKey(groupId));
        }

        public bool IsGroupIdInLinkedVisibilityOptions(string groupId)
        {
            return Options.OfType<LicenseOption>().Any(option => option.VisibilityOptions.ContainsKey(groupId));
        }
    }

    public class LicenseOption : ILicenseOption
    {
        public LicenseOption(string id)
        {
            Id = id;
            // Both tables start empty, and options built by LicenseModelFactory keep them so, so
            // their lookups give null and their groups report no linked options.
            ValidityOptions = new Dictionary<string, IDictionary<string, bool>>();
            VisibilityOptions = new Dictionary<string, IDictionary<string, bool>>();
        }

        public string Id { get; private set; }
        public IDictionary<string, IDictionary<string, bool>> ValidityOptions { get; private set; }
        public IDictionary<string, IDictionary<string, bool>> VisibilityOptions { get; private set; }

        public bool? IsOptionValid(string groupId, string optionId)
        {
            return Lookup(ValidityOptions, groupId, optionId);
        }

        public bool? IsOptionVisible(string groupId, string optionId)
        {
            return Lookup(VisibilityOptions, groupId, optionId);
        }

        public bool IsOptionValidityAffected(string groupId)
        {
            return ValidityOptions.ContainsKey(groupId);
        }

        private static bool? Lookup(IDictionary<string, IDictionary<string, bool>> rules, string groupId, string optionId)
        {
            IDictionary<string, bool> options;
            bool value;
            // Example: with ValidityOptions["G2"]["B"] = false, IsOptionValid("G2", "B") gives
            // false, while ("G2", "C") or a group with no table gives null.
            if (rules.TryGetValue(groupId, out options) && options.TryGetValue(optionId, out value))
                return value;
            return null;
        }
    }

    /// <summary>
    /// The options of each group that an order code selects: those whose id stands at the group's position.
    /// </summary>
    public static class LicenseMappingService
    {
        public static IDictionary<ILicenseGroup, IEnumerable<ILicenseOption>> GetSelectedOptions(ILicenseModel licenseModel, string orderCode)
        {
            // Example: a group at position 2 with option "AB" and order code "XYAB1": Substring(2,
            // 2) is "AB", so it is selected. The length check keeps Substring from throwing on
            // short codes, and every group gets an entry, possibly an empty list.
            return licenseModel.Groups.ToDictionary(group => group, group => (IEnumerable<ILicenseOption>)group.Options
                .Where(option => group.Position + option.Id.Length <= orderCode.Length && orderCode.Substring(group.Position, option.Id.Length) == option.Id).ToList());
        }
    }
}
