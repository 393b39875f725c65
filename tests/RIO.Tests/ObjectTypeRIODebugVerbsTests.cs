/*
 * Tests the last two verbs that ObjectTypeRIO gives an IED in debug mode: the last one saves the
 * ACT editor's layout to a file and the one before it loads a layout file. The setup uses a
 * debug-enabled kernel with the ACT graphical layout tool and two function types, AND and OR. A
 * POU holds the blocks AND, AND and OR, and one of them is drawn on a page. Each verb's file
 * dialog is answered by a timer from ObjectTypeRIOTests.WhenShown calling AcceptFileDialog. The
 * test checks that the saved XML names the drawn block and that loading replaces the editor's
 * worksheets and block positions.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using Xunit;

namespace RIO.Tests
{
    /// <summary>ObjectTypeRIO's debug-mode verbs: the ACT editor's layout saved to a file and a layout file loaded,
    /// the file named in the verb's file dialog.</summary>
    public class ObjectTypeRIODebugVerbsTests
    {
        /// <summary>
        /// Enters the file name and confirms the dialog. The name box is the first control of
        /// exactly type ComboBox (no subclass) whose style allows typing, and the confirming button
        /// is found by its caption, "Open" for the load dialog and "Save" for the save dialog.
        /// </summary>
        static void AcceptFileDialog(Form dialog, string file)
        {
            dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle != ComboBoxStyle.DropDownList).Text = file;
            dialog.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
        }

        [Fact]
        public void ActLayoutSavedFromAndLoadedIntoTheActEditor()
        {
            string temp = Path.Combine(Path.GetTempPath(), "RIOLayout_" + Guid.NewGuid().ToString("N"));
            // Debug mode is switched on so that the layout save and load verbs appear among the
            // IED's verbs.
            var kernel = new PCMKernel(Path.Combine(temp, "PCMData")) { ProductFamilyCode = "PCM600", DebugModeEnabled = true };
            var cds = new ConfigurationDataServer();
            kernel.AddServiceTool("ConfigurationDataServer", cds);
            var tool = new ACTGraphicalLayoutTool();
            kernel.AddToolDescriptorInstance(tool.Name, tool);
            var ied = new NavigatorStructureObject(kernel, "RIO1", DataStructureObjectType.IED, new NavigatorStructureObject(kernel, "Substation1", DataStructureObjectType.ParentProject));
            ied.Dso.SetPropertyValue("IEDType", "RIO600");
            ied.Dso.SetPropertyValue("OrderCode", "---AA-LAGBA-CA-------------------------");
            ied.AssignObjectType(new DRAVEVIO.PCM.ObjectTypes.RIO.ObjectTypeRIO());
            CdsType and = new CdsType("AND", "AND"), or = new CdsType("OR", "OR");
            cds.TypeSystem.AddFunctionType(and);
            cds.TypeSystem.AddFunctionType(or);
            cds.GetIED(ied).HousingObject = new CdsHousing { Name = "RIO600" };
            var pou = cds.GetIED(ied).AddApplication("App").AddTask("Task").AddPOU("POU");
            // Adds two AND blocks and one OR block. The layout assert below names them AND.1,
            // AND.2 and OR.1, an instance number counted per type.
            foreach (var type in new[] { and, and, or })
                pou.AddFunctionBlock(type.Name, type).Visibility = FunctionVisibility.VisibleAlias;
            ACTGraphicalEditor editor = tool.Editor(ied);
            editor.Createpage("Drawn");
            // Draws the block at index 1, the second AND, at 200,40; that is why the saved file
            // must contain a Call named "AND.2".
            editor.CreateFunctionBlock(pou.FunctionBlockList[1], 200, 40, 1);
            var verbs = ied.PCMObjectType.GetVerbs(ied);
            // CreateDirectory returns the created folder's info, so the folder exists before the
            // save dialog writes into it.
            string saved = Path.Combine(Directory.CreateDirectory(temp).FullName, "saved.xml");
            // The save dialog is modal, so its message loop keeps the Windows Forms timer ticking
            // while PerformClick waits. Disposing the timer at the end of using stops it if no
            // dialog showed.
            using (ObjectTypeRIOTests.WhenShown<Form>(dialog => AcceptFileDialog(dialog, saved)))
                verbs[verbs.Count - 1].PerformClick(ied);
            Assert.Contains("<Call name=\"AND.2\"", File.ReadAllText(saved));
            // The load verb is pointed at a layout file shipped in the test output's
            // Data/ObjectTypeRIO folder.
            using (ObjectTypeRIOTests.WhenShown<Form>(dialog => AcceptFileDialog(dialog, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ObjectTypeRIO", "ACTLayout.xml"))))
                verbs[verbs.Count - 2].PerformClick(ied);
            // After loading, the editor holds one worksheet named "Logic". The block positions
            // come from the file: AND.2 sits at 120,80, not at the 200,40 it was drawn at.
            Assert.Equal("Logic", editor.WorkSheets.Single().Name);
            Assert.Equal(new[] { "AND.1 100,50", "OR.1 300,50", "AND.2 120,80" }, editor.WorkSheets[0].Pages.SelectMany(p => p.Blocks).Select(b => b.CdsFunctionBlock.Name + "." + b.CdsFunctionBlock.InstanceNumber + " " + b.X + "," + b.Y));
            Assert.Equal(1, editor.Stored);
        }
    }
}
