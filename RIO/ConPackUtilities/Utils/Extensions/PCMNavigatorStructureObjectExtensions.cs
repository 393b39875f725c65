namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using DRAVEVIO.PCM.Data;
    using DRAVEVIO.PCM.Data.EnumTypes;
    using DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions;
    using DRAVEVIO.PCM.PCMInterfaces;

    public static class PCMNavigatorStructureObjectExtensions
    {
        /// <summary>
        /// Tries to get a parent with the specified DSO type.
        /// </summary>
        /// <param name="parentStructureType"></param>
        /// <returns>The parent with the matching DSO Type if a match is found, otherwise <c>null</c>.</returns>
        public static IPCMNavigatorStructureObject GetParent(
            this IPCMNavigatorStructureObject nso, DataStructureObjectType parentStructureType)
        {
            // Returns nso itself when it already has the requested type. It returns null when no
            // ancestor matches, and also when nso is null.
            while (nso != null && nso.GetDSOType() != parentStructureType)
            {
                nso = nso.GetParent();
            }
            return nso;
        }

        public static DataStructureObjectType GetDSOType(this IPCMNavigatorStructureObject nso)
        {
            _checkDSOType(nso);
            // PCMObjectType is preferred when present; the DSO type is only the fallback.
            return nso.PCMObjectType == null ? nso.Dso.DataStructureObjectType : nso.PCMObjectType.Type;
        }

        /// <summary>
        /// Compiled out of release builds, so the assert never affects release behaviour.
        /// </summary>
        [Conditional("DEBUG")]
        private static void _checkDSOType(IPCMNavigatorStructureObject nso)
        {
            if (nso.PCMObjectType == null) return;

            // In theory these should be the same.  However, depending on the context this may not be true.

            Debug.Assert(nso.Dso.DataStructureObjectType == nso.PCMObjectType.Type);
        }

        private static bool _isMatch(IPCMNavigatorStructureObject nso, DataStructureObjectType requiredDSOType)
        {
            // HasFlag treats the required type as a flags mask, so a combined value matches any of
            // its member types.
            return requiredDSOType.HasFlag(nso.GetDSOType());
        }

        /// <summary>
        /// Returns all nodes in the parent hierarchy starting with the parent of <paramref name="nso"/> and ending with the root.
        /// </summary>
        public static IEnumerable<IPCMNavigatorStructureObject> Ancestors(this IPCMNavigatorStructureObject nso)
        {
            return AncestorsAndSelf(nso).Skip(1);
        }

        /// <summary>
        /// Returns all parent nodes of type <paramref name="type"/> in the parent hierarchy.
        /// </summary>
        public static IEnumerable<IPCMNavigatorStructureObject> Ancestors(
            this IPCMNavigatorStructureObject nso, DataStructureObjectType type)
        {
            return Ancestors(nso).Where(ancestor => _isMatch(ancestor, type));
        }

        /// <summary>
        /// Returns all nodes in the parent hierarchy starting with <paramref name="nso"/> and ending with the root.
        /// </summary>
        public static IEnumerable<IPCMNavigatorStructureObject> AncestorsAndSelf(this IPCMNavigatorStructureObject nso)
        {
            // This iterator body runs only on first enumeration, so a null nso throws at MoveNext,
            // not when the method is called.
            if (nso == null) throw new ArgumentNullException("nso");
            yield return nso;

            IPCMNavigatorStructureObject parent = nso.GetParent();
            while (parent != null)
            {
                yield return parent;
                parent = parent.GetParent();
            }
        }

        /// <summary>
        /// Returns all parent nodes of type <paramref name="type"/> in the parent hierarchy. 
        /// Starts with the "self" object if it matches the given <paramref name="type"/>.
        /// </summary>
        public static IEnumerable<IPCMNavigatorStructureObject> AncestorsAndSelf(this IPCMNavigatorStructureObject nso,
                                                                                 DataStructureObjectType type)
        {
            return AncestorsAndSelf(nso).Where(ancestor => _isMatch(ancestor, type));
        }

        /// <summary>
        /// A root node has no siblings. If nso is not found among its parent's nodes, IndexOf
        /// returns -1, so "before" yields nothing and "after" yields every node.
        /// </summary>
        private static IEnumerable<IPCMNavigatorStructureObject> _getSiblings(IPCMNavigatorStructureObject nso, bool beforeSelf)
        {
            IPCMNavigatorStructureObject parent = nso.GetParent();
            if (parent == null)
                yield break;

            var childObjects = parent.GetAllNodesOnObject();
            int indexOfSelf = Array.IndexOf(childObjects, nso);
            if (beforeSelf)
            {
                for (int i = 0; i < indexOfSelf; i++)
                    yield return childObjects[i];
            }
            else
            {
                for (int i = indexOfSelf + 1; i < childObjects.Length; i++)
                    yield return childObjects[i];
            }
        }

        /// <summary>
        /// Returns all the nodes on the same object which are after this node, in order.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<IPCMNavigatorStructureObject> ObjectsAfterSelf(this IPCMNavigatorStructureObject nso)
        {
            return _getSiblings(nso, false);
        }

        /// <summary>
        /// Returns all the nodes on the same object which are before this node, in order.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<IPCMNavigatorStructureObject> ObjectsBeforeSelf(this IPCMNavigatorStructureObject nso)
        {
            return _getSiblings(nso, true);
        }

        /// <summary>
        /// Returns all nodes in the child hierarchy starting with the first child of <paramref name="nso"/> and ending with the furthest child.
        /// </summary>
        public static IEnumerable<IPCMNavigatorStructureObject> Descendants(this IPCMNavigatorStructureObject nso)
        {
            return DescendantsAndSelf(nso).Skip(1);
        }

        /// <summary>
        /// Returns all child nodes of type <paramref name="type"/> in the child hierarchy.
        /// </summary>
        public static IEnumerable<IPCMNavigatorStructureObject> Descendants(
            this IPCMNavigatorStructureObject nso, DataStructureObjectType type)
        {
            return Descendants(nso).Where(descendant => _isMatch(descendant, type));
        }

        /// <summary>
        /// Returns all nodes in the child hierarchy starting with self and ending with the furthest child.
        /// </summary>
        public static IEnumerable<IPCMNavigatorStructureObject> DescendantsAndSelf(this IPCMNavigatorStructureObject nso)
        {
            if (nso == null) throw new ArgumentNullException("nso");

            // Uses an explicit stack instead of recursion to avoid stack overflow on deep trees.
            // Children are pushed in reverse so they are visited depth-first in their original
            // order.
            var nodes = new Stack<IPCMNavigatorStructureObject>(new[] { nso });

            while (nodes.Any())
            {
                IPCMNavigatorStructureObject parent = nodes.Pop();
                yield return parent;
                IPCMNavigatorStructureObject[] childNodes = parent.GetAllNodesOnObject();
                // A node that reports null children is treated as a leaf.
                if (childNodes == null) continue;
                for (int i = childNodes.Length - 1; i >= 0; i--)
                    nodes.Push(childNodes[i]);
            }
        }

        /// <summary>
        /// Returns all child nodes of type <paramref name="type"/> in the child hierarchy. 
        /// Starts with the "self" object if it matches the given <paramref name="type"/>.
        /// </summary>
        public static IEnumerable<IPCMNavigatorStructureObject> DescendantsAndSelf(this IPCMNavigatorStructureObject nso, DataStructureObjectType type)
        {
            return DescendantsAndSelf(nso).Where(descendant => _isMatch(descendant, type));
        }

        /// <summary>
        /// Throws when nso has no substation unit ancestor or that unit has no object type, instead
        /// of returning false.
        /// </summary>
        public static bool IsANSI(this IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject unitDso = nso.GetParent(DataStructureObjectType.SubStationUnit);
            if (unitDso == null)
            {
                // This should never happen.
                throw new ApplicationException(Dyn_ConPackUtilities.InvalidNsoMsg);
            }

            IPropertyDescriptorBroker unitPcmObject = (IPropertyDescriptorBroker)unitDso.PCMObjectType;
            if (unitPcmObject == null)
            {
                // This should never happen after PCM600 2.7
                throw new ApplicationException(Dyn_ConPackUtilities.NeedsImplmentation);
            }

            return unitPcmObject.GetDescriptor().IsAnsi();
        }

        #region SetGetProperties


        /// <summary>
        /// Gets the unit parent's property value from the TIGER_CONF DSO Property Table.
        /// If the value is not explicitly set, the default value of the unit parent will be returned.
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyVal"></param>
        /// <returns></returns>
        public static bool TryGetPropertyValue(this IPCMNavigatorStructureObject nso, string propertyName, ref object propertyVal)
        {
            // Despite the summary, this reads only nso's own DSO and does not walk up to the unit
            // parent.
            return TryGetPropertyValue(nso, propertyName, "TIGER_CONF", ref propertyVal);
        }

        /// <summary>
        /// Gets the unit parent's property value in the DSO Property Table specified.
        /// If the value is not explicitly set, the default value of the unit parent will be returned.
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyTableName"></param>
        /// <param name="propertyVal"></param>
        /// <returns></returns>
        public static bool TryGetPropertyValue(this IPCMNavigatorStructureObject nso, string propertyName, string propertyTableName, ref object propertyVal)
        {
            if (nso.Dso.HasPropertyTable(propertyTableName))
            {
                if (nso.Dso.HasProperty(propertyName, propertyTableName))
                {
                    propertyVal = nso.Dso.GetPropertyValue(propertyName, propertyTableName);
                    // A property that exists but holds null is reported as not found.
                    return (propertyVal != null); // You might want to check the object type
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the given property value on the unit parent in the TIGER_CONF DSO Property table.
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyType"></param>
        /// <param name="propertyVal"></param>
        /// <returns></returns>
        public static void SetPropertyValue(this IPCMNavigatorStructureObject nso, string propertyName, Type propertyType, object propertyVal)
        {
            SetPropertyValue(nso, propertyName, "TIGER_CONF", propertyType, propertyVal);
        }

        /// <summary>
        /// Sets the given property value on the unit parent in the given DSO Property Table.
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyTableName"></param>
        /// <param name="propertyType"></param>
        /// <param name="propertyVal"></param>
        /// <returns></returns>
        public static void SetPropertyValue(this IPCMNavigatorStructureObject nso, string propertyName, string propertyTableName, Type propertyType, object propertyVal)
        {
            // Creates the table and the property spec on demand, so the first write of a new
            // property succeeds; the spec takes propertyType only when it is first created.
            if (!nso.Dso.HasPropertyTable(propertyTableName))
            {
                nso.Dso.CreatePropertyTable(propertyTableName);
            }

            if (!nso.Dso.HasProperty(propertyName, propertyTableName))
            {
                PropertySpec propSpec = new PropertySpec(propertyName, propertyType);
                nso.Dso.CreatePropertySpec(propSpec, propertyTableName);
            }
            if (nso.Dso.HasPropertyTable(propertyTableName) && nso.Dso.HasProperty(propertyName, propertyTableName))
            {
                nso.Dso.SetPropertyValue(propertyName, propertyTableName, propertyVal);
            }
        }
        #endregion


        #region Edition related
        /// <summary>
        /// Does 6.1.1 feature check based on station edition
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="sclEditionOf"></param>
        /// <returns></returns>
        public static bool IsSclEdition2(this IPCMNavigatorStructureObject nso, SclEdition.Of sclEditionOf = SclEdition.Of.PCM)
        {
            string sclEditionProperty = "PCM_61850_SCL_EDITION";
            if (sclEditionOf == SclEdition.Of.IED)
            {                
                sclEditionProperty = "IED_61850_SCL_EDITION";
            }

            IPCMNavigatorStructureObject stationUnit = nso.GetParent(DataStructureObjectType.SubStationUnit);
            bool bRetVal = false;
            // Seeded with an empty string so the value is not null; it is only used when
            // TryGetPropertyValue succeeds.
            object propertyVal = string.Empty;
            if (stationUnit != null && stationUnit.TryGetPropertyValue(sclEditionProperty, ref propertyVal))
            {
                // IsDefined accepts the enum's name string or its underlying integer. A name with
                // different letter case is rejected here even though Parse below ignores case.
                if(Enum.IsDefined(typeof(SclEdition.Scl61850Editions),propertyVal))
                {
                    SclEdition.Scl61850Editions sclEditionSelection = (SclEdition.Scl61850Editions)Enum.Parse(typeof(SclEdition.Scl61850Editions), propertyVal.ToString(), true);
                    if (sclEditionSelection == SclEdition.Scl61850Editions.Edition2)
                    {
                        bRetVal = true;
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Get's Scl Edition based on station edition
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="sclEditionOf"></param>
        /// <returns></returns>
        public static SclEdition.Scl61850Editions GetSclEdition(this IPCMNavigatorStructureObject nso, SclEdition.Of sclEditionOf = SclEdition.Of.PCM)
        {
            string sclEditionProperty = "PCM_61850_SCL_EDITION";
            if (sclEditionOf == SclEdition.Of.IED)
            {                
                sclEditionProperty = "IED_61850_SCL_EDITION";
            }

            IPCMNavigatorStructureObject stationUnit = nso.GetParent(DataStructureObjectType.SubStationUnit);
            SclEdition.Scl61850Editions outVal = SclEdition.Scl61850Editions.Unknown;
            object propertyVal = string.Empty;
            if (stationUnit != null && stationUnit.TryGetPropertyValue(sclEditionProperty, ref propertyVal))
            {
                if (Enum.IsDefined(typeof(SclEdition.Scl61850Editions), propertyVal))
                {
                    outVal = (SclEdition.Scl61850Editions)Enum.Parse(typeof(SclEdition.Scl61850Editions), propertyVal.ToString(), true);
                }
            }

            // Fallback for the PCM edition only: when no valid edition is stored, it is derived
            // from the root's SclVersion, where "2003A" maps to Edition1 and any other non-empty
            // value maps to Edition2.
            if (outVal == SclEdition.Scl61850Editions.Unknown && sclEditionProperty == "PCM_61850_SCL_EDITION" && stationUnit != null)
            {
                // Just for update scenario igore this check.
                string sclVersion = GetRootPropertyValue(stationUnit, "SclVersion");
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
            for (IPCMNavigatorStructureObject parent = root; parent != null; parent = parent.GetParent())
            {
                // Assign root with closest non-null parent.
                root = parent;
            }
            // Throws if the root has no value for the property, because ToString is called on the
            // result.
            value = root.Dso.GetPropertyValue(propertyName).ToString();
            return value;
        }

        /// <summary>
        /// Sets the Scl Edition based on station edition
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="scl61850Edition"></param>
        public static void SetSclEdition(this IPCMNavigatorStructureObject nso, SclEdition.Scl61850Editions scl61850Edition, SclEdition.Of sclEditionOf = SclEdition.Of.PCM)
        {
            string sclEditionProperty = "PCM_61850_SCL_EDITION";
            if (sclEditionOf == SclEdition.Of.IED)
            {                
                sclEditionProperty = "IED_61850_SCL_EDITION";
            }

            IPCMNavigatorStructureObject stationUnit = nso.GetParent(DataStructureObjectType.SubStationUnit);
            
            if (stationUnit != null)
                stationUnit.SetPropertyValue(sclEditionProperty, typeof(string), scl61850Edition.ToString());
        }
        #endregion
    }
}
