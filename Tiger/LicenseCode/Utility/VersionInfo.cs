using System;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Order;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Utility
{
    /// <summary>
    /// The versions an IED type's descriptor names for its default revision: the IED (platform)
    /// version and the package data version.
    /// </summary>
    public class VersionInfo : IVersionInfo
    {
        public VersionInfo(IPropertyDescriptor_v2 descriptor)
        {
            PlatformVersion = new Version(descriptor.GetIedVersion(descriptor.GetDefaultRevision()));
            ConnPackDataVersion = descriptor.CurrentVersion;
        }

        /// <summary>The versions of an order code (ConPackUtilities.Order.VersionInfo).</summary>
        public VersionInfo(IVersionInfo orderVersions)
        {
            PlatformVersion = orderVersions.PlatformVersion;
            ConnPackDataVersion = orderVersions.ConnPackDataVersion;
        }

        public Version PlatformVersion { get; private set; }

        public string ConnPackDataVersion { get; private set; }
    }
}
