/*
 * Checks that StringToPropertyType matches names regardless of case, maps booleandata to
 * BinaryData, and gives String for Float.
 */
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Tools.GDEv2;
using Xunit;

namespace Tiger.Tests
{
    public class GDEv2ToolsTests
    {
        [Fact]
        public void NamesMapIgnoringCaseAndUnknownIsString()
        {
            Assert.Equal(WidgetPropertyType.BinaryData, GDEv2Tools.StringToPropertyType("booleandata"));
            Assert.Equal(WidgetPropertyType.SLDstate, GDEv2Tools.StringToPropertyType("SLDState"));
            Assert.Equal(WidgetPropertyType.String, GDEv2Tools.StringToPropertyType("Float"));
        }
    }
}
