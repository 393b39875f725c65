namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions
{
    using System;
    using System.IO;
    using System.Reflection;
    using DRAVEVIO.PCM.PCMInterfaces;

    /// <summary>
    /// The package root of an IED: the folder of the assembly that defines its object type, or the
    /// folder above PCMFrame when that assembly sits in PCMFrame/&lt;bin&gt; (as GetDescriptionFileDirectory).
    /// </summary>
    public static class ConnPackRootExtensions
    {
        public static string ConnPackRootDirectory(this IPCMNavigatorStructureObject nso)
        {
            string root = Path.GetDirectoryName(Assembly.GetAssembly(nso.PCMObjectType.GetType()).Location);
            if (string.Compare(Directory.GetParent(root).Name, "PCMFrame", StringComparison.InvariantCultureIgnoreCase) == 0)
                root = Directory.GetParent(root).Parent.FullName;
            return root;
        }
    }
}
