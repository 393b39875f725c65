// PCMHost commands for the RIO object type's (034 ObjectTypeRIO) documentation: the document verbs the host shows for an
// IED, found in the package's Documents folder (plain placeholder manuals and label print program in RIO/Package).
using System;
using DRAVEVIO.PCM.PCMInterfaces;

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
    }
}
