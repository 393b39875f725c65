/*
 * Checks that the RIO property descriptor maps an IED revision letter to its version, gives the
 * current version and first product type, and maps a data version to the version whose data it
 * uses.
 */
using System;
using DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions;
using Xunit;

namespace RIO.Tests
{
    public class PropertyDescriptorsRIOTests
    {
        [Fact]
        public void RevisionsMapToVersionsAndDataVersionsRemap()
        {
            IPropertyDescriptor d = new PropertyDescriptorsRIO();
            Assert.Equal("1.5", d.GetIedVersion("D"));
            Assert.Equal("1.8", d.CurrentVersion);
            Assert.Equal("RIO600_1.8", d.ProductTypes[0]);
            // "2.5" maps to "2.0", while "1.6" maps to itself. An unknown revision letter throws
            // ArgumentException instead of returning a value.
            Assert.Equal("2.0", d.GetDataVersion("2.5"));
            Assert.Equal("1.6", d.GetDataVersion("1.6"));
            Assert.Throws<ArgumentException>(() => d.GetIedVersion("Z"));
        }
    }
}
