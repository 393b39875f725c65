using DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions;

namespace DRAVEVIO.PCM.ObjectTypes.RIO
{
    /// <summary>
    /// ProductPropetyDescriptorLoader to force CreateObject to call ConPack
    /// </summary>
    public class ProductPropertyDescriptorLoader
    {
        #region Constant
        /// <summary>
        /// Name of the IEDType.
        /// </summary>
        public const string Name = "RIO600";
        /// <summary>
        /// This holds the same text as Name. Keep the two equal, since the handler's default type
        /// comes from Name.
        /// </summary>
        public const string IedType = "RIO600";
        #endregion Constant

        #region methods
        /// <summary>
        /// Get the product property descriptor.
        /// </summary>
        /// <returns>The property descriptor.</returns>
        public static IPropertyDescriptor GetPropertyDescriptor()
        {
            // Each call returns a new descriptor, so callers do not share any state.
            return new PropertyDefinitions.PropertyDescriptorsRIO();
        }

        /// <summary>
        /// Get the default revision.
        /// </summary>
        /// <returns>The revison.</returns>
        public static string DefaultRevision()
        {
            PropertyDefinitions.PropertyDescriptorsRIO propertyDescriptor = new PropertyDefinitions.PropertyDescriptorsRIO();
            // A new descriptor is created for this one call. The result is whatever ToString gives
            // for the default revision it reports.
            return propertyDescriptor.GetDefaultRevision().ToString();
        }
        #endregion
    }
}
