/*
 * Compares ParameterAccess objects as equal when their runtime type and their Access, Category and
 * Visible values all match. It hashes those three fields so that equal objects share a hash.
 */
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace ParameterDispatcher.ParameterReader.Utilities
{
    internal class ParameterAccessComparer : IEqualityComparer<ParameterAccess>
    {
        public bool Equals(ParameterAccess x, ParameterAccess y)
        {
            // Either side being null returns false, so two nulls are not equal.
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                return false;

            if (ReferenceEquals(x, y))
                return true;

            if (x.GetType() != y.GetType())
                return false;

            return x.Access == y.Access &&
                   x.Category == y.Category &&
                   x.Visible == y.Visible;
        }

        public int GetHashCode(ParameterAccess obj)
        {
            unchecked
            {
                // Starts at 983 and, for each non-null field in the order Access, Category,
                // Visible, sets hash to hash*823 plus the field's hash; unchecked lets it wrap.
                int hash = 983;
                HashIfNotNull(obj.Access, ref hash);
                HashIfNotNull(obj.Category, ref hash);
                HashIfNotNull(obj.Visible, ref hash);

                return hash;
            }
        }

        private static void HashIfNotNull(object item, ref int hash)
        {
            if (item != null)
            {
                unchecked
                {
                    hash = hash*823 + item.GetHashCode();
                }
            }
        }
    }
}
