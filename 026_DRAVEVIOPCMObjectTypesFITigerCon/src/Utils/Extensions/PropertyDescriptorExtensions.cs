namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions
{
    public static class PropertyDescriptorExtensions
    {
        /// <summary>
        /// The IED type's configuration wizard has the configuration selection page: the REx615 and 620 series.
        /// </summary>
        public static bool IsConfigselecPage(this IPropertyDescriptor descriptor)
        {
            return descriptor.IedTypeName.Contains("615") || descriptor.IedTypeName.Contains("620");
        }
    }
}
