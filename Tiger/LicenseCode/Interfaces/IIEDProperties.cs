namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces
{
    /// <summary>
    /// What the order and composition code data of an IED is read for: its type descriptor, the package
    /// folder, the language, the order information and the configuration choices of the wizard.
    /// </summary>
    public interface IIEDProperties
    {
        IPropertyDescriptor IEDDescriptor { get; }
        string ConnPackRootDirectory { get; }
        string Language { get; }
        IOrderInfo OrderInfo { get; }
        bool GenerateAdditionalFiles { get; }
        bool IsSclEdition1 { get; }
        string SclEdition { get; }
        string TempFileName { get; }
        string ConfTypeSelected { get; }
    }
}
