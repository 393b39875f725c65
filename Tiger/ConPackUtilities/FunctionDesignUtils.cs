/*
 * Merges duplicate function designs inside an SCL document's CommonSA private data. The document
 * is loaded once when FunctionDesignMerger is built, and MergeFunctions then groups commonSA
 * Function objects by their Node id. It keeps only groups whose function group id and first menu
 * id agree, and orders each group by the number after a trailing '#' in its name. Every later
 * member's parameters and missing submenus are folded into the first member, and that later member
 * is then deleted along with its FunctionGroup object and FunctionListDescriptions component. The
 * result is saved over the source file or to a new path, and any failure during merging or saving
 * is passed to a PCMToolMessage instead of being thrown.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;
    using Utils.Extensions;

    /// <summary> A function design utils. </summary>
    public static class FunctionDesignUtils {
        /// <summary>
        /// Merges the functions from FBDEXP file defined by appDesignFilePath into single
        /// ConfigurationFile file.
        /// </summary>
        /// <exception cref = "ArgumentException"> Input file is not defined. </exception>
        /// <exception cref = "FileNotFoundException"> Input file does not exist. </exception>
        public static void MergeFunctionDesignsInPlace(string appDesignFilePath) {
            // Construction loads the file, so an empty path, a missing file or malformed XML
            // raises here, outside the merger's own try block; the file is rewritten only when at
            // least one group was merged.
            var fileMerger = new FunctionDesignMerger(appDesignFilePath);
            fileMerger.MergeFunctionDesignsInPlace();
        }

        /// <exception cref="ArgumentException">Input file is not defined.</exception>
        /// <exception cref="FileNotFoundException">Input file does not exist.</exception>
        public static void MergeFunctionDesigns(string appDesignFilePath, string destinationFilePath) {
            // Unlike the in-place variant, the destination is written even when nothing was
            // merged, which gives a copy of the loaded document.
            var fileMerger = new FunctionDesignMerger(appDesignFilePath);
            fileMerger.MergerFunctionDesigns(destinationFilePath);
        }

        /// <summary>
        /// Holds one loaded document and two lookup tables built from it; the tables are refilled
        /// each time GetFunctionDesignElements runs and shrink as merged items are deleted.
        /// </summary>
        private class FunctionDesignMerger {
            /// <summary>
            /// Namespace of the CommonSA elements (Object, Node, Name, Menu, Parameters, Component,
            /// FBRef) read and edited below; _scl is the namespace of the SCL Private containers.
            /// </summary>
            private static readonly XNamespace _commonSa = "commonSA.dravevio.com";
            private static readonly XNamespace _scl = "http://www.iec.ch/61850/2003/SCL";
            private readonly string _filePath;
            private readonly XDocument _completeFile;
            /// <summary>
            /// FunctionGroup objects keyed by their commonSA:Name text; a function's group is found
            /// by looking up the function's own Name here.
            /// </summary>
            private Dictionary<string, XElement> _functionGroupElements = new Dictionary<string, XElement>();
            /// <summary>
            /// FunctionListDescriptions components keyed by their FBRef text, which is matched
            /// against a function's commonSA:Name when that function is removed.
            /// </summary>
            private Dictionary<string, XElement> _functionListDescriptions = new Dictionary<string, XElement>();

            public FunctionDesignMerger(string completeFilePath) {
                if (string.IsNullOrEmpty(completeFilePath)) {
                    throw new ArgumentException("compleFilePath");
                }
                if (!File.Exists(completeFilePath)) {
                    throw new FileNotFoundException("Could not find the complete file.", completeFilePath);
                }
                _filePath = completeFilePath;
                // The whole document is read here; every later step works on this in-memory tree,
                // and nothing reaches disk until Save.
                _completeFile = XDocument.Load(completeFilePath);
            }

            public void MergerFunctionDesigns(string destination) {
                // If merging throws part way through, the in-memory tree may already be partly
                // changed, but Save is not reached, so nothing is written.
                try {
                    MergeFunctions();
                    _completeFile.Save(destination);
                } catch (Exception e) {
                    new PCMToolMessage(string.Format("Unexpected error when merging function designs. {0} {1}", e.Message, e.StackTrace), Category.ConPackUnit);
                }
            }

            public void MergeFunctionDesignsInPlace() {
                try {
                    // A false result means no group qualified, so the source file is not
                    // rewritten.
                    if (!MergeFunctions()) {
                        return;
                    }
                    _completeFile.Save(_filePath);
                } catch (Exception e) {
                    new PCMToolMessage(string.Format("Unexpected error when merging function designs. {0} {1}", e.Message, e.StackTrace), Category.ConPackUnit);
                }
            }

            /// <summary>
            /// Returns false when no group qualifies. All groups are computed before any removal,
            /// so deleting elements below does not change which items belong together.
            /// </summary>
            private bool MergeFunctions() {
                var functionDesignsToMerge = GetFunctionDesignsToMerge();
                if (functionDesignsToMerge.IsEmpty()) {
                    return false;
                }

                foreach (var functionDesigns in functionDesignsToMerge) {
                    // Only runs in DEBUG builds; it reports differences but never stops the merge.
                    VerifyFunctionDesignSimilarity(functionDesigns);

                    // The first entry after ordering by trailing number survives; for a group
                    // named X#1 and X#2, the X#1 element receives X#2's parameters and menus, and
                    // X#2 is deleted.
                    var target = functionDesigns.First();
                    for (var i = 1; i < functionDesigns.Count; i++) {
                        var itemToMerge = functionDesigns[i];

                        MergeParameters(target, itemToMerge);
                        MergeMenus(target, itemToMerge);

                        // Removal comes after both merges have read the item's parameters and
                        // menus. The group and list-description lookups use the item's Name, which
                        // is still readable after the element is detached; a missing entry throws
                        // and aborts the whole save.
                        itemToMerge.Remove();
                        RemoveFunctionGroup(itemToMerge);
                        RemoveFunctionListDescription(itemToMerge);
                    }
                }
                return true;
            }

            [Conditional("DEBUG")]
            private static void VerifyFunctionDesignSimilarity(IEnumerable<XElement> functionElements) {
                // Single throws if a function has no Node descendant or more than one; attributes
                // that are absent become null.
                var nodeInfos = functionElements.Select(e => new {Node = e.Descendants(_commonSa + "Node").Single()})
                    .Select(n => new {Name = (string)n.Node.Attribute("name"), Id = (string)n.Node.Attribute("id"), DescId = (string)n.Node.Attribute("descId")})
                    .ToList();

                if (!nodeInfos.AllEqual(e => e.Id)) {
                    var detailsAsString = PrintDetails(nodeInfos.Select(e => e.Id));
                    new PCMToolMessage(string.Format("Going to merge function designs with different ids: {0}. Verify that this is correct.", detailsAsString), Category.ConPackUnit);
                }
                if (!nodeInfos.AllEqual(e => e.Name)) {
                    var detailsAsString = PrintDetails(nodeInfos.Select(e => e.Name));
                    new PCMToolMessage(string.Format("Going to merge function designs with different names: {0}. Verify that this is correct.", detailsAsString), Category.ConPackUnit);
                }
                if (!nodeInfos.AllEqual(e => e.DescId)) {
                    var detailsAsString = PrintDetails(nodeInfos.Select(e => e.DescId));
                    new PCMToolMessage(string.Format("Going to merge function designs with different description ids: {0}. Verify that this is correct.", detailsAsString), Category.ConPackUnit);
                }
            }

            /// <summary>
            /// Joins values with commas and ' and ' before the last: a, b, c gives 'a, b and c',
            /// two values give 'a and b', one value is returned alone, and none gives an empty
            /// string.
            /// </summary>
            private static string PrintDetails(IEnumerable<string> nodeInfos) {
                var nodeInfosInList = nodeInfos.ToList();
                var detailsAsString = new StringBuilder();
                for (var i = 0; i < nodeInfosInList.Count; i++) {
                    detailsAsString.Append(nodeInfosInList[i]);
                    if (i == nodeInfosInList.Count - 2) {
                        detailsAsString.Append(" and ");
                    } else if (i < nodeInfosInList.Count - 1) {
                        detailsAsString.Append(", ");
                    }
                }
                return detailsAsString.ToString();
            }

            /// <summary>
            /// Returns one list per qualifying group, each with at least two elements, in the order
            /// they will be merged.
            /// </summary>
            private ICollection<List<XElement>> GetFunctionDesignsToMerge() {
                var functionDesigns = CreateFunctionDesignMappingsById();

                var funcitonDesignStructureToMerge = new List<List<FunctionDesignContainer>>();
                // Ids that occur only once have nothing to merge with.
                var functionDesignsWithSameId = functionDesigns.Values.Where(item => item.Count > 1);
                foreach (var functionDesign in functionDesignsWithSameId) {
                    var structures = new List<List<string>>();
                    foreach (var functionDesignItem in functionDesign) {
                        var structureForFunctionDesign = CreateStructurePath(functionDesignItem);
                        structures.Add(structureForFunctionDesign);
                    }
                    // A path shorter than two means the function has no qualifying top menu, and
                    // then the whole group is left untouched.
                    if (structures.Any(path => path.Count < 2)) {
                        // Do nothing
                        continue;
                    }

                    var toMerge = structures.First();
                    var mergeable = true;
                    for (var i = 1; i < structures.Count; i++) {
                        var otherStructures = structures[i];
                        // Only the function group id and the first top-menu id must agree; deeper
                        // path entries are collected but not compared. Paths [G, M1, M2] and [G,
                        // M1] are merged, while [G, M1] and [G, M9] are not.
                        if (toMerge[0] != otherStructures[0] ||
                            toMerge[1] != otherStructures[1]) {
                            mergeable = false;
                            break;
                        }
                    }

                    if (mergeable) {
                        var functionDesignContainer = functionDesign.Select(functionDesignItem => new FunctionDesignContainer(functionDesignItem)).ToList();
                        funcitonDesignStructureToMerge.Add(functionDesignContainer);
                    }
                }

                foreach (var menuToMerge in funcitonDesignStructureToMerge) {
                    // FunctionDesignContainer compares only OrderNumber, so names without a
                    // trailing #number all count as 0 and tie with each other.
                    menuToMerge.SortStable();
                }

                var functionDesignsToMerge = funcitonDesignStructureToMerge.Select(menuToMerge => new List<XElement>(menuToMerge.Select(fd => fd.FunctionDesignElement)))
                    .ToList();

                return functionDesignsToMerge;
            }

            /// <summary>
            /// Groups function objects by the id of their Node, keeping document order inside each
            /// list. A Node without an id yields a null key, which the Dictionary rejects with
            /// ArgumentNullException.
            /// </summary>
            private Dictionary<string, List<XElement>> CreateFunctionDesignMappingsById() {
                // This call also refills _functionGroupElements and _functionListDescriptions,
                // which CreateStructurePath and the removal methods rely on, so it must run first.
                var functionDesigns = GetFunctionDesignElements();

                var mappedObjectsById = new Dictionary<string, List<XElement>>();
                foreach (var functionDesign in functionDesigns) {
                    var id = GetFunctionId(functionDesign);

                    List<XElement> objectsWithThatId;
                    if (mappedObjectsById.ContainsKey(id)) {
                        objectsWithThatId = mappedObjectsById[id];
                    } else {
                        objectsWithThatId = new List<XElement>();
                        mappedObjectsById.Add(id, objectsWithThatId);
                    }

                    objectsWithThatId.Add(functionDesign);
                }
                return mappedObjectsById;
            }

            private IEnumerable<XElement> GetFunctionDesignElements() {
                if (_completeFile.Root == null) {
                    throw new Exception("Root element is null. Maybe we're dealing with malformed SCL file?");
                }

                var privates = _completeFile.Root.Descendants(_scl + "Private").ToList();
                // Single requires exactly one Private of each type, and zero or several throw. The
                // Function query is not materialized; the caller enumerates it before any element
                // is removed.
                var commonSaMappings = privates.Single(e => (string)e.Attribute("type") == "DRAVEVIO_CommonSA_FBDescription")
                    .Descendants(_commonSa + "Object")
                    .Where(e => (string)e.Attribute("type") == "Function");

                // ToDictionary throws if two FunctionGroup objects share a Name or if one lacks a
                // Name element.
                _functionGroupElements = privates.Single(e => (string)e.Attribute("type") == "DRAVEVIO_CommonSA_FBDescription")
                    .Descendants(_commonSa + "Object")
                    .Where(e => (string)e.Attribute("type") == "FunctionGroup")
                    .ToDictionary(GetCommonSaName);

                // Keyed by FBRef, so two components referring to the same function also throw.
                _functionListDescriptions = privates.Single(e => (string)e.Attribute("type") == "DRAVEVIO_CommonSA_FunctionListDescriptions")
                    .Descendants(_commonSa + "Component")
                    .ToDictionary(GetFbRef);

                return commonSaMappings;
            }

            /// <summary>
            /// Deletes the component whose FBRef equals the merged item's Name from both the
            /// document and the lookup, so it cannot be removed twice.
            /// </summary>
            private void RemoveFunctionListDescription(XElement itemToMerge) {
                var itemToMergeCommonSaName = GetCommonSaName(itemToMerge);
                if (_functionListDescriptions.ContainsKey(itemToMergeCommonSaName)) {
                    var functionListDescription = _functionListDescriptions[itemToMergeCommonSaName];
                    functionListDescription.Remove();
                    _functionListDescriptions.Remove(itemToMergeCommonSaName);
                } else {
                    throw new Exception(string.Format("Could not remove commonSA:Component element related to item \"{0}\"", itemToMergeCommonSaName));
                }
            }

            /// <summary>
            /// Same pattern for the FunctionGroup object that shares the item's Name.
            /// </summary>
            private void RemoveFunctionGroup(XElement itemToMerge) {
                var itemToMergeCommonSaName = GetCommonSaName(itemToMerge);
                if (_functionGroupElements.ContainsKey(itemToMergeCommonSaName)) {
                    var functionGroup = _functionGroupElements[itemToMergeCommonSaName];
                    functionGroup.Remove();
                    _functionGroupElements.Remove(itemToMergeCommonSaName);
                } else {
                    throw new Exception(string.Format("Could not remove function group for item \"{0}\"", itemToMergeCommonSaName));
                }
            }

            /// <summary>
            /// For each Menu in the target, finds the source Menu with the same id and appends
            /// those of its direct child menus whose ids the target menu's direct children lack.
            /// Source menus are only reached as children of an id both sides share.
            /// </summary>
            private static void MergeMenus(XContainer targetFunctionDesign, XContainer functionDesignToMerge) {
                // ToDictionary throws when the source has two menus with the same id or a menu
                // without one.
                var targetMenus = functionDesignToMerge.Descendants(_commonSa + "Menu").ToDictionary(e => (string)e.Attribute("id"), e => e);
                var menuItemsInTarget = targetFunctionDesign.Descendants(_commonSa + "Menu");
                foreach (var menuItem in menuItemsInTarget) {
                    var menuId = (string)menuItem.Attribute("id");
                    // Only direct children are compared, so a child with a known id is kept from
                    // the target even if its own children differ; those are handled when the loop
                    // reaches that child as a later descendant.
                    var childMenuIdsInTarget = CollectionExtensions.ToHashSet(menuItem.Elements(_commonSa + "Menu").Select(m => (string)m.Attribute("id")));

                    var differingMenus = _findDifferingMenus(targetMenus, menuId, childMenuIdsInTarget);

                    if (!differingMenus.IsEmpty()) {
                        menuItem.Add(differingMenus);
                    }
                }
            }

            /// <summary>
            /// Returns an empty list when the source has no menu with this id.
            /// </summary>
            private static List<XElement> _findDifferingMenus(IDictionary<string, XElement> menus, string menuId, HashSet<string> childMenuIdsInTarget) {
                var result = new List<XElement>();
                if (!menus.ContainsKey(menuId)) {
                    return result;
                }

                var menuThatNeedFix = menus[menuId];
                foreach (var childMenuItem in menuThatNeedFix.Elements(_commonSa + "Menu")) {
                    var childMenuId = (string)childMenuItem.Attribute("id");
                    if (!childMenuIdsInTarget.Contains(childMenuId)) {
                        result.Add(childMenuItem);
                    }
                }
                return result;
            }

            /// <summary>
            /// Every Parameter anywhere under the merged item is appended to the target's single
            /// Parameters element with no check for duplicates; Single throws if the target has
            /// none or several.
            /// </summary>
            private static void MergeParameters(XContainer targetFunctionDesign, XContainer functionDesignToMerge) {
                var parameters = targetFunctionDesign.Descendants(_commonSa + "Parameters").Single();
                var parametersToInclude = functionDesignToMerge.Descendants(_commonSa + "Parameter");
                foreach (var parameter in parametersToInclude) {
                    parameters.Add(parameter);
                }
            }

            /// <summary>
            /// Throws rather than returning null, so every Object passed in must have a direct
            /// commonSA:Name child.
            /// </summary>
            private static string GetCommonSaName(XElement objectElement) {
                var nameElement = objectElement.Element(_commonSa + "Name");
                if (nameElement == null) {
                    throw new Exception("No commonSA:Name element found.");
                }
                return nameElement.Value;
            }

            /// <summary>
            /// Same contract for a Component's direct FBRef child.
            /// </summary>
            private static string GetFbRef(XElement componentElement) {
                var referenceElement = componentElement.Element(_commonSa + "FBRef");
                if (referenceElement == null) {
                    throw new Exception("No commonSA:Name element found.");
                }
                return referenceElement.Value;
            }

            // Creates a path as a list, where first element is a function group and second is the path to it.
            private List<string> CreateStructurePath(XElement functionElement) {
                // Throws when there is no FunctionGroup object under the same Name as the
                // function.
                var functionGroupFromName = GetFunctionGroupNameId(functionElement);

                var result = new List<string>{functionGroupFromName};
                // Walks Menu descendants in document order and stops at the first one with a link
                // attribute or a later sibling Menu. For Function > A > B > (C with link, D) this
                // yields A and B, so the path is [group id, A, B].
                var menusUnder = functionElement.Descendants(_commonSa + "Menu")
                    // Select and preserve the top most menu elements only
                    .TakeWhile(e => e.Attribute("link") == null && !e.ElementsAfterSelf(_commonSa + "Menu").Any());
                foreach (var menu in menusUnder) {
                    var menuId = (string)menu.Attribute("id");
                    result.Add(menuId);
                }
                return result;
            }

            /// <summary>
            /// Returns the id of the Node directly under the function's FunctionGroup object; a
            /// missing id attribute gives null.
            /// </summary>
            private string GetFunctionGroupNameId(XElement functionElement) {
                var commonSaName = GetCommonSaName(functionElement);
                if (!_functionGroupElements.ContainsKey(commonSaName)) {
                    throw new Exception(string.Format("No function group element found for name {0}.", commonSaName));
                }

                var functionGroup = _functionGroupElements[commonSaName];
                var node = functionGroup.Element(_commonSa + "Node");
                if (node == null) {
                    throw new Exception("No \"Node\" element found from Object node.");
                }
                return (string)node.Attribute("id");
            }

            /// <summary>
            /// Single makes a function with zero or several Node descendants throw, which aborts
            /// the merge.
            /// </summary>
            private static string GetFunctionId(XElement functionObject) {
                var node = functionObject.Descendants(_commonSa + "Node").Single();
                return (string)node.Attribute("id");
            }

            /// <summary>
            /// Wraps a function element so that a group can be ordered by the number in its Name.
            /// </summary>
            private class FunctionDesignContainer : IComparable<FunctionDesignContainer> {
                public FunctionDesignContainer(XElement functionDesing) {
                    Name = FunctionDesignMerger.GetCommonSaName(functionDesing);
                    FunctionDesignElement = functionDesing;
                    OrderNumber = GetOrderNumber();
                }

                private int GetOrderNumber() {
                    // Matches digits that run to the end of the name directly after a '#':
                    // 'Func#12' gives 12, while 'Func12', 'Func#' and 'Func#1a' give 0; a digit
                    // run too large for int also falls back to 0.
                    var regex = new Regex(@"(?<=#)(\d+)$");
                    if (!regex.IsMatch(Name)) {
                        return 0;
                    }
                    var intPart = regex.Match(Name).Value;
                    int number;
                    if (!int.TryParse(intPart, out number)) {
                        return 0;
                    }
                    return number;
                }

                public int OrderNumber { get; private set; }
                public string Name { get; private set; }
                public XElement FunctionDesignElement { get; private set; }

                public override string ToString() {
                    return string.Format("{0}: #{1}", Name, OrderNumber);
                }

                public override bool Equals(object obj) {
                    if (ReferenceEquals(null, obj)) return false;
                    if (ReferenceEquals(this, obj)) return true;
                    // Exact type check, so instances of a derived type never count as equal.
                    if (obj.GetType() != typeof (FunctionDesignContainer)) return false;
                    return Equals((FunctionDesignContainer) obj);
                }

                private bool Equals(FunctionDesignContainer other) {
                    if (ReferenceEquals(null, other)) return false;
                    if (ReferenceEquals(this, other)) return true;
                    return other.OrderNumber == OrderNumber && Equals(other.Name, Name) && Equals(other.FunctionDesignElement, FunctionDesignElement);
                }

                /// <summary>
                /// Combines the same three members that Equals compares, so equal containers hash
                /// alike.
                /// </summary>
                public override int GetHashCode() {
                    unchecked {
                        int result = OrderNumber;
                        result = (result*397) ^ (Name != null ? Name.GetHashCode() : 0);
                        result = (result*397) ^ (FunctionDesignElement != null ? FunctionDesignElement.GetHashCode() : 0);
                        return result;
                    }
                }

                /// <summary>
                /// Orders by OrderNumber alone, ascending, and places any container after null.
                /// </summary>
                public int CompareTo(FunctionDesignContainer other) {
                    if (other == null) {
                        return 1;
                    }
                    return OrderNumber.CompareTo(other.OrderNumber);
                }
            }
        }
    }
}
