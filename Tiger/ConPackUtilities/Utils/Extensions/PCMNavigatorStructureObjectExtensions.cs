/*
 * Walks navigator trees up to an ancestor of a given structure type or down to all descendants of
 * a type, tells the host product, and reads and writes properties whose table defaults to
 * TIGER_CONF. The SCL edition methods build on these: they find the substation unit ancestor with
 * GetParent and keep the PCM or IED edition there as a string property through TryGetPropertyValue
 * and SetPropertyValue, so SetSclEdition writes what GetSclEdition and IsSclEdition2 read. Reading
 * the PCM edition also falls back to the SclVersion property of the tree's root.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DRAVEVIO.PCM.Data;
    using DRAVEVIO.PCM.Data.EnumTypes;
    using DRAVEVIO.PCM.PCMInterfaces;

    /// <summary>
    /// Navigator object helpers: the structure type, TIGER_CONF properties and the SCL edition
    /// stored on the substation unit.
    /// </summary>
    public static class PCMNavigatorStructureObjectExtensions
    {
        public static IPCMNavigatorStructureObject GetParent(
            this IPCMNavigatorStructureObject nso, DataStructureObjectType parentStructureType)
        {
            // Returns nso itself when it already has the requested type, null when no ancestor matches.
            while (nso != null && nso.GetDSOType() != parentStructureType)
            {
                // This parameterless call is the interface's own GetParent, not this extension
                // overload.
                nso = nso.GetParent();
            }
            return nso;
        }

        /// <summary>
        /// All nodes below nso of the given type, depth first in their order.
        /// </summary>
        public static IEnumerable<IPCMNavigatorStructureObject> Descendants(this IPCMNavigatorStructureObject nso, DataStructureObjectType type)
        {
            // Because the method is an iterator, this check runs only when enumeration starts, not
            // at the call.
            if (nso == null) throw new ArgumentNullException("nso");
            var nodes = new Stack<IPCMNavigatorStructureObject>(new[] { nso });
            while (nodes.Any())
            {
                IPCMNavigatorStructureObject node = nodes.Pop();
                // nso itself is never yielded; HasFlag treats type as a set of flags, so a
                // combined value yields nodes of any included type.
                if (node != nso && type.HasFlag(node.GetDSOType())) yield return node;
                IPCMNavigatorStructureObject[] childNodes = node.GetAllNodesOnObject();
                // A null child array makes the node a leaf.
                if (childNodes == null) continue;
                // Children are pushed last to first so the first child is popped next: children A,
                // B, C are pushed C, B, A and visited A, B, C.
                for (int i = childNodes.Length - 1; i >= 0; i--)
                    nodes.Push(childNodes[i]);
            }
        }

        /// <summary>Whether the host program is the station automation product (SAB600, now COM600) rather than PCM600.</summary>
        public static bool IsSAB600(this IPCMNavigatorStructureObject nso)
        {
            // A null ProductID becomes empty and so matches neither name; both comparisons ignore
            // case.
            string product = nso.Kernel.ProductID ?? string.Empty;
            return string.Compare(product, "COM600", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                   string.Compare(product, "SAB600", StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public static DataStructureObjectType GetDSOType(this IPCMNavigatorStructureObject nso)
        {
            // Objects without a PCM object type fall back to the type stored on their data object.
            return nso.PCMObjectType == null ? nso.Dso.DataStructureObjectType : nso.PCMObjectType.Type;
        }

        #region SetGetProperties

        public static bool TryGetPropertyValue(this IPCMNavigatorStructureObject nso, string propertyName, out object propertyVal)
        {
            return TryGetPropertyValue(nso, propertyName, "TIGER_CONF", out propertyVal);
        }

        public static bool TryGetPropertyValue(this IPCMNavigatorStructureObject nso, string propertyName, string propertyTableName, out object propertyVal)
        {
            // propertyVal is null whenever false is returned: missing table, missing property, or
            // a stored null value.
            propertyVal = null;
            if (nso.Dso.HasPropertyTable(propertyTableName))
            {
                if (nso.Dso.HasProperty(propertyName, propertyTableName))
                {
                    propertyVal = nso.Dso.GetPropertyValue(propertyName, propertyTableName);
                    return (propertyVal != null);
                }
            }
            return false;
        }

        public static void SetPropertyValue(this IPCMNavigatorStructureObject nso, string propertyName, Type propertyType, object propertyVal)
        {
            SetPropertyValue(nso, propertyName, "TIGER_CONF", propertyType, propertyVal);
        }

        public static void SetPropertyValue(this IPCMNavigatorStructureObject nso, string propertyName, string propertyTableName, Type propertyType, object propertyVal)
        {
            // Creates the table and the property spec on demand, so the first write of a new
            // property succeeds.
            if (!nso.Dso.HasPropertyTable(propertyTableName))
            {
                nso.Dso.CreatePropertyTable(propertyTableName);
            }

            if (!nso.Dso.HasProperty(propertyName, propertyTableName))
            {
                // The spec gets propertyType only on first write; a later write with another type
                // keeps the existing spec.
                PropertySpec propSpec = new PropertySpec(propertyName, propertyType);
                nso.Dso.CreatePropertySpec(propSpec, propertyTableName);
            }
            // Rechecked after the create calls, so the value is written only when table and
            // property now exist.
            if (nso.Dso.HasPropertyTable(propertyTableName) && nso.Dso.HasProperty(propertyName, propertyTableName))
            {
                nso.Dso.SetPropertyValue(propertyName, propertyTableName, propertyVal);
            }
        }
        #endregion

        #region Edition related
        public static SclEdition.Scl61850Editions GetSclEdition(this IPCMNavigatorStructureObject nso, SclEdition.Of sclEditionOf = SclEdition.Of.PCM)
        {
            string sclEditionProperty = SclEdition.PCM_61850_SCL_EDITION;
            if (sclEditionOf == SclEdition.Of.IED)
            {
                sclEditionProperty = SclEdition.IED_61850_SCL_EDITION;
            }

            IPCMNavigatorStructureObject stationUnit = nso.GetParent(DataStructureObjectType.SubStationUnit);
            SclEdition.Scl61850Editions outVal = SclEdition.Scl61850Editions.Unknown;
            object propertyVal;
            if (stationUnit != null && stationUnit.TryGetPropertyValue(sclEditionProperty, out propertyVal))
            {
                // IsDefined needs an exact member name while Parse ignores case: a stored
                // "Edition2" parses, but "EDITION2" is no member name and leaves Unknown.
                if (Enum.IsDefined(typeof(SclEdition.Scl61850Editions), propertyVal))
                {
                    outVal = (SclEdition.Scl61850Editions)Enum.Parse(typeof(SclEdition.Scl61850Editions), propertyVal.ToString(), true);
                }
            }

            // Only the PCM edition falls back to the root's SclVersion: "2003A" gives Edition1,
            // any other non-empty value Edition2, and an empty value leaves Unknown.
            if (outVal == SclEdition.Scl61850Editions.Unknown && sclEditionProperty == SclEdition.PCM_61850_SCL_EDITION && stationUnit != null)
            {
                string sclVersion = GetRootPropertyValue(stationUnit, SclEdition.PCM_61850_SCL_EDITION_PROPERTY);
                if (!string.IsNullOrEmpty(sclVersion))
                {
                    if (sclVersion == "2003A")
                        outVal = SclEdition.Scl61850Editions.Edition1;
                    else
                        outVal = SclEdition.Scl61850Editions.Edition2;
                }
            }
            return outVal;
        }

        private static string GetRootPropertyValue(IPCMNavigatorStructureObject nso, string propertyName)
        {
            string value = string.Empty;
            IPCMNavigatorStructureObject root = nso;
            // Climbs to the topmost ancestor; root stays nso when nso has no parent.
            for (IPCMNavigatorStructureObject parent = root; parent != null; parent = parent.GetParent())
            {
                root = parent;
            }
            value = root.Dso.GetPropertyValue(propertyName).ToString();
            return value;
        }

        public static void SetSclEdition(this IPCMNavigatorStructureObject nso, SclEdition.Scl61850Editions scl61850Edition, SclEdition.Of sclEditionOf = SclEdition.Of.PCM)
        {
            string sclEditionProperty = SclEdition.PCM_61850_SCL_EDITION;
            if (sclEditionOf == SclEdition.Of.IED)
            {
                sclEditionProperty = SclEdition.IED_61850_SCL_EDITION;
            }

            IPCMNavigatorStructureObject stationUnit = nso.GetParent(DataStructureObjectType.SubStationUnit);

            // Nothing is stored without a substation unit ancestor; the edition is stored as its
            // enum name from ToString, which GetSclEdition can parse back.
            if (stationUnit != null)
                stationUnit.SetPropertyValue(sclEditionProperty, typeof(string), scl61850Edition.ToString());
        }

        /// <summary>
        /// True when the substation unit's edition (PCM or IED) is stored as Edition2 (ported from RIO).
        /// </summary>
        public static bool IsSclEdition2(this IPCMNavigatorStructureObject nso, SclEdition.Of sclEditionOf = SclEdition.Of.PCM)
        {
            string sclEditionProperty = sclEditionOf == SclEdition.Of.IED ? SclEdition.IED_61850_SCL_EDITION : SclEdition.PCM_61850_SCL_EDITION;
            IPCMNavigatorStructureObject stationUnit = nso.GetParent(DataStructureObjectType.SubStationUnit);
            object propertyVal;
            // Unlike GetSclEdition there is no SclVersion fallback, so a missing or unparsable
            // stored value gives false even if the root's property names edition 2.
            if (stationUnit != null && stationUnit.TryGetPropertyValue(sclEditionProperty, out propertyVal) && Enum.IsDefined(typeof(SclEdition.Scl61850Editions), propertyVal))
            {
                return (SclEdition.Scl61850Editions)Enum.Parse(typeof(SclEdition.Scl61850Editions), propertyVal.ToString(), true) == SclEdition.Scl61850Editions.Edition2;
            }
            return false;
        }
        #endregion
    }
}
