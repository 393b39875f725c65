/*
 * Compares parameter menu trees by structure: Caption, LinkedParameter, Name and the number of
 * child menus must match, and then each pair of children at the same index is compared, so child
 * order matters. The hash uses only the lower-cased Name, and Print writes a tree to debug output.
 */
using System.Collections.Generic;
using System.Diagnostics;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace ParameterDispatcher.ParameterReader.Utilities
{
    internal class ParameterMenuComparer : IEqualityComparer<IParameterMenu>
    {
        public bool Equals(IParameterMenu x, IParameterMenu y)
        {
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
            {
                return true;
            }

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                return false;

            if ((x.Caption != y.Caption) ||
                (x.LinkedParameter != y.LinkedParameter) ||
                (x.Menus.Length != y.Menus.Length) ||
                (x.Name != y.Name))
                return false;

            for (int i = 0; i < x.Menus.Length; i++)
            {
                if (!Equals(x.Menus[i], y.Menus[i]))
                    return false;
            }
            return true;
        }

        public int GetHashCode(IParameterMenu obj)
        {
            // Names that differ only in case get the same hash but still compare unequal, which
            // hash codes allow.
            return obj.Name.ToLower().GetHashCode();
        }

        public void Print(IParameterMenu x, int indentation = 0)
        {
            // Indents two spaces per depth level, so a grandchild printed from depth 0 is indented
            // four spaces.
            for (int i = 0; i < indentation; i++)
            {
                Debug.Write("  ");
            }
            Debug.Write(string.Format("Name: {0}, Caption: {1}, LinkedParameter: {2}", x.Name ?? string.Empty, x.Caption ?? string.Empty, x.LinkedParameter ?? string.Empty));
            Debug.Write(System.Environment.NewLine);
            foreach (var y in x.Menus)
            {
                Print(y, indentation + 1);
            }
        }
    }
}
