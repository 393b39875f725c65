// Stand-in for the PCM host program: it installs the Tiger and RIO packages in folders of their own
// (Packages/Tiger, Packages/RIO under its output), loads them from there, builds an in-memory project and
// runs one job of the packages per command. Commands are static methods marked [Command] in this folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Host;

namespace PCMHost
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public CommandAttribute(string name, string usage) { Name = name; Usage = usage; }
        public string Name { get; }
        public string Usage { get; }
    }

    public static partial class Program
    {
        public static string PackagesFolder { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Packages"); } }

        public static int Main(string[] args)
        {
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string file = new AssemblyName(e.Name).Name + ".dll";
                string path = Directory.GetFiles(PackagesFolder, file, SearchOption.AllDirectories).FirstOrDefault();
                return path == null ? null : Assembly.LoadFrom(path);
            };
            return Run(args);
        }

        static int Run(string[] args)
        {
            var commands = typeof(Program).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Select(m => new { Method = m, Command = m.GetCustomAttribute<CommandAttribute>() })
                .Where(c => c.Command != null).OrderBy(c => c.Command.Name).ToList();
            var command = args.Length == 0 ? null : commands.FirstOrDefault(c => c.Command.Name == args[0]);
            if (command == null)
            {
                Console.WriteLine("usage: PCMHost <command> [arguments]\ncommands:");
                foreach (var c in commands) Console.WriteLine("  " + c.Command.Name + " " + c.Command.Usage);
                return args.Length == 0 ? 0 : 1;
            }
            try
            {
                command.Method.Invoke(null, new object[] { args.Skip(1).ToArray() });
                return 0;
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("error: " + e.InnerException.Message); if (Environment.GetEnvironmentVariable("PCM_TRACE") != null) Console.WriteLine(e.InnerException);
                return 2;
            }
        }

        /// <summary>The host's project: a kernel with its data location and an IED object under a bay.</summary>
        public static NavigatorStructureObject NewIed(string caption, string iedType)
        {
            var kernel = new PCMKernel(Path.Combine(Path.GetTempPath(), "PCMData"));
            var bay = new NavigatorStructureObject(kernel, "Bay", DataStructureObjectType.Bay);
            var ied = new NavigatorStructureObject(kernel, caption, DataStructureObjectType.IED, bay);
            ied.Dso.SetPropertyValue("IEDType", iedType);
            ied.Dso.SetPropertyValue("SCLTechnicalKey", caption);
            return ied;
        }

        static string Arg(string[] args, int i, string name)
        {
            if (args.Length <= i) throw new ArgumentException("missing argument: " + name);
            return args[i];
        }
    }
}
