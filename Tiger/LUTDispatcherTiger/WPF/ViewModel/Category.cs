using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.ViewModel
{
    /// <summary>
    /// A category of the option code page; several selectable options are chosen with check boxes.
    /// Its selected option code is the chosen codes joined by '+'; it is valid when a single-choice
    /// category has one of its options chosen, and a multiple-choice one only options of its own.
    /// </summary>
    public class Category
    {
        public bool HasMultipleOptions { get; set; }

        public string Name { get; set; }

        public string Slot { get; set; }

        public List<string> Options { get; set; } = new List<string>();

        public string SelectedOptionCode { get; set; }

        public bool IsValidCategory
        {
            get
            {
                var chosen = string.IsNullOrEmpty(SelectedOptionCode) ? new string[0] : SelectedOptionCode.Split('+');
                return chosen.All(Options.Contains) && (HasMultipleOptions || chosen.Length == 1);
            }
        }
    }
}
