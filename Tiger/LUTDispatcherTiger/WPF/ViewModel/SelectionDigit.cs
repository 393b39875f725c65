using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.WPF.ViewModel
{
    /// <summary>
    /// A digit of the main code page: the character chosen and the characters the digit may take.
    /// </summary>
    public class SelectionDigit
    {
        public string Name { get; set; }

        public List<string> Options { get; set; } = new List<string>();

        public string SelectedOption { get; set; }

        public bool IsValidOption
        {
            get { return Options.Contains(SelectedOption); }
        }
    }
}
