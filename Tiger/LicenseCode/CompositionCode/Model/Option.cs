namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.CompositionCode.Model
{
    /// <summary>
    /// One option of a composition code and the slot it applies to.
    /// </summary>
    public class Option
    {
        public string Code { get; set; }
        public string Slot { get; set; }
    }
}
