using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode.Model
{
    /// <summary>
    /// One digit of the main code and the characters it may take.
    /// </summary>
    public class CodeDigit
    {
        public string Name { get; set; }
        public List<string> Options { get; set; } = new List<string>();
    }
}
