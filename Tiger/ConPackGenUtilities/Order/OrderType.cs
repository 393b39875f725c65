namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Order
{
    /// <summary>
    /// What an order's details are: an order code, or a configuration (composition) code.
    /// </summary>
    public enum OrderType
    {
        OrderCode,
        Configuration
    }
}
