namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>Texts shared by the RIO pages.</summary>
    public static class CommonConstants
    {
        public const string NotConfigStr = "Not configured";
    }
}
