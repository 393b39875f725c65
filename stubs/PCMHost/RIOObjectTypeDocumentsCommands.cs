// PCMHost commands for the RIO object type's (ObjectTypeRIO) documentation: the document verbs the host shows for an
// IED, found in the package's Documents folder (plain placeholder manuals and label print program in RIO/Package); and
// its memory handling: the host releases an IED's type data references; the debug-mode verbs that load and save the
// IED's ACT layout (their file dialog driven as a user would).
using System;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.Utility.Exceptions;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("rio-documents", "<order code>   (xvfb-run -a): ObjectTypeRIO's document verbs of the IED (manuals, label printing)")]
        static void RioDocuments(string[] args)
        {
            var ied = NewRioTypedIed(Arg(args, 0, "order code"));
            foreach (PCMDocumentVerb verb in ((IPCMDocumentViewer)ied.PCMObjectType).GetDocumentVerbs(ied))
                Console.WriteLine(verb.Text + ": " + verb.Path.Replace(PackagesFolder, "<packages>"));
        }

        [Command("rio-memory", "<AD file> <function>   ObjectTypeRIO (xvfb-run -a): the host releases the IED's type data (PaDS, then CDS): parameter type data read again")]
        static void RioMemory(string[] args)
        {
            var ied = NewRioTypedIed(RioCode);
            InstallRioDesign(ied, Arg(args, 0, "AD file"));
            var function = new NavigatorStructureObject(ied.Kernel, Arg(args, 1, "function"), DataStructureObjectType.Function, ied);
            function.Dso.SetPropertyValue("FunctionID", args[1] + "+Settings");
            var broker = (IPCMParameterTypeDataBroker)ied.PCMObjectType;
            IParameterTypeData[] first = broker.GetParameters(function);
            if (first == null) { Console.WriteLine("no parameter type data for " + args[1] + "+Settings"); return; }
            Console.WriteLine("cached: " + ReferenceEquals(first[0], broker.GetParameters(function)[0]));
            ((IPCMPaDSMemoryHandling)ied.PCMObjectType).ReleaseTypedataReferences(function);
            IParameterTypeData[] second = broker.GetParameters(function);
            Console.WriteLine("PaDS released, read again: " + !ReferenceEquals(first[0], second[0]));
            ((IPCMCDSMemoryHandling)ied.PCMObjectType).ReleaseTypedataReferences(ied);
            Console.WriteLine("CDS released, read again: " + !ReferenceEquals(second[0], broker.GetParameters(function)[0]));
        }

        [Command("rio-act-layout-verbs", "<layout file> <saved file> <AND|OR> ...   ObjectTypeRIO (xvfb-run -a): debug verbs: the ACT editor's layout saved, then the layout file loaded")]
        static void RioActLayoutVerbs(string[] args)
        {
            var ied = NewRioTypedIed(RioCode);
            ied.Kernel.ProductFamilyCode = "PCM600";
            ied.Kernel.DebugModeEnabled = true;
            var tool = new ACTGraphicalLayoutTool();
            ied.Kernel.AddToolDescriptorInstance(tool.Name, tool);
            // The IED's application holds the functions given, drawn by the user on a worksheet of the ACT editor.
            var cds = (ConfigurationDataServer)ied.Kernel.GetServiceTool("ConfigurationDataServer");
            AddRioTypes(cds);
            cds.GetIED(ied).HousingObject = new CdsHousing { Name = "RIO600" };
            var pou = cds.GetIED(ied).AddApplication("App").AddTask("Task").AddPOU("POU");
            ACTGraphicalEditor editor = tool.Editor(ied);
            editor.Createpage("Drawn");
            foreach (string type in args.Skip(2))
                for (int id = 0; cds.TypeSystem.LookupFBTypeDescriptor(id) != null; id++)
                    if (cds.TypeSystem.LookupFBTypeDescriptor(id).Name == type)
                    {
                        var block = pou.AddFunctionBlock(type, (CdsType)cds.TypeSystem.LookupFBTypeDescriptor(id));
                        block.Visibility = FunctionVisibility.VisibleAlias;
                        editor.CreateFunctionBlock(block, 100 * pou.FunctionBlockList.Count, 50, 1);
                    }
            var verbs = ied.PCMObjectType.GetVerbs(ied);
            int logged = PCMToolMessage.Log.Count;
            using (AnswerMessageBoxes(System.Windows.Forms.DialogResult.OK))
            {
                using (WhenShown<System.Windows.Forms.Form>(dialog => AcceptFileDialog(dialog, Path.GetFullPath(Arg(args, 1, "saved file")))))
                    verbs[verbs.Count - 1].PerformClick(ied);
                if (File.Exists(args[1])) Console.Write(File.ReadAllText(args[1]) + Environment.NewLine);
                using (WhenShown<System.Windows.Forms.Form>(dialog => AcceptFileDialog(dialog, Path.GetFullPath(Arg(args, 0, "layout file")))))
                    verbs[verbs.Count - 2].PerformClick(ied);
            }
            foreach (var message in PCMToolMessage.Log.Skip(logged).Where(m => m.Category == DRAVEVIO.PCM.Utility.Logging.Category.ErrorMessage))
                Console.WriteLine(message.Message);
            foreach (var ws in editor.WorkSheets)
                foreach (var page in ws.Pages)
                    Console.WriteLine("ACT editor: " + ws.Name + " page " + page.PageNumber + ": " + string.Join(", ", page.Blocks.Select(b => b.CdsFunctionBlock.Name + "." + b.CdsFunctionBlock.InstanceNumber + " at " + b.X + "," + b.Y)));
            Console.WriteLine("stored: " + editor.Stored);
        }

        /// <summary>The user's part in the file dialog: the file name typed, Open/Save.</summary>
        static void AcceptFileDialog(System.Windows.Forms.Form dialog, string file)
        {
            // A message box of the code instead: its text printed, answered OK.
            if (dialog.GetType().Name != "DialogForm") { Console.WriteLine("message box " + dialog.Text + ": " + dialog.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(dialog)); dialog.DialogResult = System.Windows.Forms.DialogResult.OK; return; }
            Console.WriteLine("dialog: " + dialog.Text);
            dialog.Controls.OfType<System.Windows.Forms.ComboBox>().First(c => c.GetType() == typeof(System.Windows.Forms.ComboBox) && c.DropDownStyle != System.Windows.Forms.ComboBoxStyle.DropDownList).Text = file;
            dialog.Controls.OfType<System.Windows.Forms.Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
        }
    }
}
