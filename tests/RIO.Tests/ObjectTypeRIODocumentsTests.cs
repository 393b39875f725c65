/*
 * Checks the document verbs of ObjectTypeRIO: three manuals and label printing. The test runs with
 * a German localizer culture and an order code carrying "X" and "Y" at the label positions. The
 * paths are expected in the Documents/EN/IEC folder two levels above the test output.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.PCMInterfaces;
using Xunit;

namespace RIO.Tests
{
    /// <summary>ObjectTypeRIO's document verbs: manuals and label printing from the package's Documents folder.</summary>
    public class ObjectTypeRIODocumentsTests
    {
        [Fact]
        public void DocumentVerbsFromThePackageWithTheLabelOfTheOrderCode()
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "RIODocs_" + Guid.NewGuid().ToString("N")));
            // The localizer's de-DE culture decides which language folder is looked for first.
            kernel.AddToolDescriptorInstance("Localizer", new Localizer { Culture = CultureInfo.GetCultureInfo("de-DE") });
            var ied = new NavigatorStructureObject(kernel, "RIO1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.ParentProject));
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("OrderCode", "---XA-LAGBA-CY-------------------------");
            ied.AssignObjectType(new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO());
            var verbs = ((IPCMDocumentViewer)ied.PCMObjectType).GetDocumentVerbs(ied);
            // No DE folder in the package: EN/IEC is used; the label argument is the order code's characters 3 and 13.
            string folder = Path.Combine(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..")), "Documents", "EN", "IEC") + Path.DirectorySeparatorChar;
            Assert.Equal(new[] { "Installation and commissioning manual", "Product guide", "Configuration manual", "Label printing" }, verbs.Select(v => v.Text));
            Assert.Equal(folder + "RIO600 Product Guide_G.pdf", verbs[1].Path);
            // The label verb's path is the program path, a "?" and then a quoted argument. For
            // "---XA-LAGBA-CY-..." index 3 is "X" and index 13 is "Y", giving the folder followed
            // by "XY".
            Assert.Equal(folder + "LabelPrint.exe?\"" + folder + "XY\"", verbs[3].Path);
        }
    }
}
