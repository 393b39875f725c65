using System;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using Xunit;

namespace Tiger.Tests
{
    public class PropertyDescriptorsREF615RATests
    {
        [Fact]
        public void RevisionGivesAnsiVersions()
        {
            // The descriptor the Tiger object type finds by its mark in the package assembly (which also holds WPF types).
            IPropertyDescriptor d = new ObjectTypeTiger().GetDescriptor();
            Assert.True(d.IsAnsi());
            Assert.Equal("4.0", d.GetIedVersion("E"));
            Assert.Equal("E", d.GetOrderCodeVersion(PropertyDescriptorsREF615RA.Revision.E));
            Assert.Equal("REF615R_4.0", d.ProductTypes[0]);
            Assert.Throws<ArgumentException>(() => d.GetConnPackVersion("Z"));
        }
    }
}
