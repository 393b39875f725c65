using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Utility
{
    /// <summary>
    /// The versions an IED type's descriptor names for its default revision: the IED (platform)
    /// version and the package data version.
    /// </summary>
    public class VersionInfo
    {
        public VersionInfo(IPropertyDescriptor_v2 descriptor)
        {
            PlatformVersion = new Version(descriptor.GetIedVersion(descriptor.GetDefaultRevision()));
            ConnPackDataVersion = descriptor.CurrentVersion;
        }

        public Version PlatformVersion { get; private set; }

        public string ConnPackDataVersion { get; private set; }
    }
}
