using System;
using System.Windows;
using System.Reflection;
using System.Linq;
using System.Windows.Markup;

namespace DRAVEVIO.FI.Tiger.AutoSynchronizerTool.Progress_dialog
{
    /// <summary>
    /// A class containing general utilities.
    /// Used by the progress dialog to load a WPF component.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Loads a WPF component.
        /// </summary>
        /// <param name="component">The type of the component that will be loaded</param>
        /// <param name="xamlPath">The path of the stylesheet that will be applied to the component</param>
        /// <param name="version">The version of the component</param>
        public static void LoadStrongNamedWpfComponent(object component, string xamlPath, string version)
        {
            Type type = component.GetType();
            AssemblyName assemblyName = type.Assembly.GetName();
            // The token is part of the pack URI, so the component is resolved only from an
            // assembly with that strong name.
            string publicKeyToken = _getPublicKeyToken(assemblyName);

            Uri uri = new Uri(
                "/" + assemblyName.Name
                  + ";v" + version
                  + ";" + publicKeyToken
                  + ";component/"
                  + xamlPath, UriKind.Relative);

            Application.LoadComponent(component, uri);
        }
        private static string _getPublicKeyToken(AssemblyName assemblyName)
        {
            byte[] pToken = assemblyName.GetPublicKeyToken();
            // Each byte becomes two lowercase hex digits. For example 0x0A and 0xFF give "0aff".
            // An empty token makes Aggregate throw.
            return pToken.Select(x => x.ToString("x2")).Aggregate((x, y) => x + y);
        }
    }
}
