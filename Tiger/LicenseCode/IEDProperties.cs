/*
 * Implements both IIEDProperties and Model.IIEDProperty, so the as-cast in
 * ConfigurationHandler.CreateComplete finds the second interface on the same object.
 */
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode
{
    /// <summary>
    /// The IED properties as the wizards fill them in.
    /// </summary>
    public class IEDProperties : IIEDProperties, Model.IIEDProperty
    {
        /// <summary>
        /// Its first product type plus ".xml", under ConnPackRootDirectory, names the product file
        /// that both file readers load.
        /// </summary>
        public IPropertyDescriptor IEDDescriptor { get; set; }
        public string ConnPackRootDirectory { get; set; }
        public string Language { get; set; }
        public IOrderInfo OrderInfo { get; set; }
        public bool GenerateAdditionalFiles { get; set; }
        public bool IsSclEdition1 { get; set; }
        public string SclEdition { get; set; }
        public string TempFileName { get; set; }
        public string ConfTypeSelected { get; set; }
    }
}
