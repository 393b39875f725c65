namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces
{
    /// <summary>
    /// Order information a configuration is generated from.
    /// </summary>
    public interface IOrderInfo
    {
        string OrderDetails { get; }
    }
}
