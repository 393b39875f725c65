namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode
{
    /// <summary>
    /// What a configuration was created as: its modules file and configuration type.
    /// </summary>
    public class ConfigInformation
    {
        public string ModulesFilePath { get; set; } = string.Empty;
        /// <summary>The configuration type the configuration was created as.</summary>
        public string ConfType { get; set; }
    }
}
