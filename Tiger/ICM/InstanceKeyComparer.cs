using System;
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICM
{
    /// <summary>
    /// Equals-methods to be used with dictonaries and comparators
    /// </summary>
    internal class InstanceKeyComparer : IEqualityComparer<string>
    {
        /// <summary>
        /// Field indexes appended to the protocol key when comparing addresses; indexes beyond an
        /// address's last field are skipped.
        /// </summary>
        private readonly List<int> ExtraMatchKeys;

        public InstanceKeyComparer(List<int> extraMatchKeys)
        {
            ExtraMatchKeys = extraMatchKeys;
        }

        /// <summary>
        /// Equals 2 addresses of the same instance
        /// </summary>
        public bool Equals(string leftSAddr, string rightSAddr)
        {
            // DNP key index offset could be referencing to be used, atm it is hardcoded to be 2
            if (ReferenceEquals(leftSAddr, null))
            {
                return ReferenceEquals(rightSAddr, null);
            }
            if (ReferenceEquals(rightSAddr, null))
            {
                return false;
            }

            // The key length is taken from the left address only, so a DNP address and a non-DNP
            // address are compared over the same number of fields.
            int offset = leftSAddr.Substring(0,3).Equals("DNP")?2:3;

            // An address with fewer fields than the key length makes String.Join throw
            // ArgumentOutOfRangeException.
            string leftCmpValue = String.Join(",", leftSAddr.Split(','), 0, offset);
            string rightCmpValue = String.Join(",", rightSAddr.Split(','), 0, offset);
            
            string[] leftSAddrSplit = leftSAddr.Split(',');
            string[] rightSAddrSplit = rightSAddr.Split(',');

            foreach (var key in ExtraMatchKeys)
            {
                // A missing field adds nothing, so an address lacking an extra field can equal one
                // whose extra field is empty only if the other parts line up. Signs are ignored,
                // as in MappingObject.
                if (key <= leftSAddrSplit.GetUpperBound(0))
                {
                    leftCmpValue = leftCmpValue + "," + abs(leftSAddrSplit[key]);
                }
                if (key <= rightSAddrSplit.GetUpperBound(0))
                {
                    rightCmpValue = rightCmpValue + "," + abs(rightSAddrSplit[key]);
                }
            }

            return leftCmpValue.Equals(rightCmpValue);
        }
        /// <summary>
        /// GetHashCode with default dotnet method
        /// </summary>
        public int GetHashCode(string sAddr)
        {
            // DNP key index offset could be referencing to be used, atm it is hardcoded to be 2
            if (ReferenceEquals(sAddr, null))
            {
                return 0;
            }
            // This builds the same value as Equals does for one address, so equal addresses give
            // equal hashes. That holds only when both addresses share the DNP or non-DNP key
            // length.
            int offset = sAddr.Substring(0, 3).Equals("DNP") ? 2 : 3;
            string cmpValue = String.Join(",", sAddr.Split(','), 0, offset);

            string[] sAddrSplit = sAddr.Split(',');

            foreach (var key in ExtraMatchKeys)
            {
                if (key <= sAddrSplit.GetUpperBound(0))
                {
                    cmpValue = cmpValue + "," + abs(sAddrSplit[key]);
                }
            }

            return cmpValue.GetHashCode();
        }
        private static string abs(string value)
        {
            if (!string.IsNullOrEmpty(value) && value[0].Equals('-'))
            {
                return value.TrimStart('-');
            }

            return value;
        }
    }
}
