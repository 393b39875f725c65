using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model
{
    /// <summary>
    /// The licence (order code) model of an IED type: its option groups.
    /// </summary>
    public interface ILicenseModel
    {
        IEnumerable<ILicenseGroup> Groups { get; }
    }

    /// <summary>
    /// One option group (digit) of the order code: its options and the groups whose choice its options' validity
    /// and visibility rules name.
    /// </summary>
    public interface ILicenseGroup
    {
        string Id { get; }
        /// <summary>Character position of the group in the order code.</summary>
        int Position { get; }
        IEnumerable<ILicenseOption> Options { get; }
        bool HasLinkedValidityOptions { get; }
        bool HasLinkedVisibilityOptions { get; }
        bool IsGroupIdInLinkedValidityOptions(string groupId);
        bool IsGroupIdInLinkedVisibilityOptions(string groupId);
    }

    /// <summary>
    /// One option of a group with its rules: per other group and option, valid or not, visible or not.
    /// </summary>
    public interface ILicenseOption
    {
        string Id { get; }
        IDictionary<string, IDictionary<string, bool>> ValidityOptions { get; }
        /// <summary>Null when no rule names the group and option.</summary>
        bool? IsOptionValid(string groupId, string optionId);
        bool? IsOptionVisible(string groupId, string optionId);
        bool IsOptionValidityAffected(string groupId);
    }
}
