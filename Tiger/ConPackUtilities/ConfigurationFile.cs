namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// The configuration files of an IED that ConfigurationFileManager locates.
    /// </summary>
    public enum ConfigurationFile
    {
        OutputSCL,
        TempGuids,
        CommonSA,
        CONFIGURATION_FILE
    }
}
