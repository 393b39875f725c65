/*
 * Rule checker of one RuleType: Check tests a string map of selected options and passes out
 * invalid group ids, and NeedsCheck says whether a group id needs checking.
 */
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.Model
{
    public enum RuleType
    {
        Visiblity,
        OptionValidity,
        OrderCodesValidity
    }

    public interface IRuleHandler
    {
        RuleType RuleType { get; }

        bool Check(Dictionary<string, string> selectedOptions, out string[] invalidGrps);
        bool NeedsCheck(string groupId);
    }
}
