/*
 * Holds the assembly version as four string parts joined into a dotted string. That string is
 * parsed into a System.Version once, when the class is initialized.
 */
using System;
using System.Reflection;
using System.Windows;

namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool
{
    static class VersionInfo
    {
        //Assembly Versioning
        public const string MAJOR = "1";
        public const string MINOR = "1";
        public const string BUILD = "2";
        public const string REVISION = "0";
        public const string VERSION = MAJOR + "." + MINOR + "." + BUILD + "." + REVISION;

        public static readonly Version Version = new Version(VERSION);
    }
}
