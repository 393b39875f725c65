/*
 * Compares ListElement objects as equal when their runtime type, Name and Value match, and hashes
 * those same two fields.
 */
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace ParameterDispatcher.ParameterReader.Utilities
{
    internal class ListElementComparer : IEqualityComparer<ListElement>
    {
        public bool Equals(ListElement x, ListElement y)
        {
            // A null on either side gives false, even when both are null.
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                return false;

            if (ReferenceEquals(x, y))
                return true;

            if (x.GetType() != y.GetType())
                return false;

            return x.Name == y.Name &&
                   x.Value == y.Value;
        }

        public int GetHashCode(ListElement obj)
        {
            unchecked
            {
                // Starts at 881 and folds in each non-null field as hash*43 plus the field's hash,
                // wrapping on overflow; with both fields null the result is 881.
                int hash = 881;
                HashIfNotNull(obj.Name, ref hash);
                HashIfNotNull(obj.Value, ref hash);
                return hash;
            }
        }

        private static void HashIfNotNull(object item, ref int hash)
        {
            if (item != null)
            {
                unchecked
                {
                    hash = hash*43 + item.GetHashCode();
                }
            }
        }
    }
}
