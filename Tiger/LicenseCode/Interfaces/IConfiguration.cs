namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces
{
    /// <summary>
    /// Creates the complete configuration of an IED from its properties and order information.
    /// </summary>
    public interface IConfiguration
    {
        ConfigResult CreateComplete(IIEDProperties iedProperties);
    }
}
