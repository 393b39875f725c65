// PCMHost commands for the RIO object type's (034 ObjectTypeRIO) documentation: the document verbs the host shows for an
// IED, found in the package's Documents folder (plain placeholder manuals and label print program in RIO/Package); and
// its memory handling: the host releases an IED's type data references.
using System;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;

namespace PCMHost
{
    public static partial class Program
    {
        [Command("rio-documents", "<order code>   034 J10 (xvfb-run -a): ObjectTypeRIO's document verbs of the IED (manuals, label printing)")]
        static void RioDocuments(string[] args)
        {
            var ied = NewRioTypedIed(Arg(args, 0, "order code"));
            foreach (PCMDocumentVerb verb in ((IPCMDocumentViewer)ied.PCMObjectType).GetDocumentVerbs(ied))
                Console.WriteLine(verb.Text + ": " + verb.Path.Replace(PackagesFolder, "<packages>"));
        }

        [Command("rio-memory", "<AD file> <function>   034 J12 (xvfb-run -a): the host releases the IED's type data (PaDS, then CDS): parameter type data read again")]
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
    }
}
