/*
 * Builds, for one typedata file, the tables that tie an IED's function blocks to their localized
 * names, descriptions, structure paths and category names. GetFunctionCategories first makes two
 * XPath passes over the typedata: one over Function name nodes, collecting ids, description ids
 * and translated category paths under a "sibling name+suffix" key, and one over FunctionGroup name
 * nodes, collecting group ids under the bare suffix. A third pass walks the supplied function
 * block nodes, rebuilds the same key from each block's underscore-separated reference and, where
 * the key matches, fills the out dictionaries and the returned category map. Each ResourceManager
 * lookup tries the key as written and then lower-cased. Description ids with no translation go
 * into the class member missingFBDescs. GetNumberedStructurePath is called for each matched block
 * whose earlier steps do not throw.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    using System;
    using System.Collections.Generic;
    using System.Resources;
    using System.Xml;

    using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;
    using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

    /// <summary> 
    /// RIO specific dispatcher
    /// </summary>
    public partial class CDSTypeDataDispatcherRIO : ProgressReportingDispatcher, IPCMCDSTypeData
    {
        /// <summary>
        /// Gets function category names from the typedata file, keyed by "function name+suffix".
        /// </summary>
        /// <param name="systemFBs"> list of @type = 'Function' and @type = 'FunctionGroup' xmlnodes in typedata file </param>       
        /// <param name="fileLocation">typedata file location</param>
        /// <param name="resManager">IED type-specific translations for description - contains keys for the FB names</param>
        /// <param name="functionNames"> out Dictionary of type {FB key : localized name} </param>
        /// <param name="functionDescs"> out Dictionary of type {FB key : localized description} </param>
        /// <param name="functionStructurePaths"> out Dictionary of type {FB key : structure path} </param>
        /// <param name="resManager_IEC">IEC translations for the FB names</param>
        /// <param name="resManager_ANSI">ANSI translations for the FB names</param>
        /// <param name="functionNames_IEC"> out Dictionary of type {FB key : IEC name} </param>
        /// <param name="functionNames_ANSI"> out Dictionary of type {FB key : ANSI name} </param>
        /// <returns> Dictionary of type {FB key : category name}</returns>
        private Dictionary<string, string> GetFunctionCategories(XmlNodeList systemFBs, string fileLocation, ResourceManager resManager, out Dictionary<string, string> functionNames, out Dictionary<string, string> functionDescs, out Dictionary<string, string> functionStructurePaths,
            System.Resources.ResourceManager resManager_IEC, System.Resources.ResourceManager resManager_ANSI, out Dictionary<string, string> functionNames_IEC, out Dictionary<string, string> functionNames_ANSI)
        {
            // fbDescID is reused from step to step: it holds a typedata id, a description id, a
            // translated category path, a translated name or a translated description.
            string fbDescID;
            string fbName = "";
            string iecDescr = "";
            string ansiDescr = "";
            // fbRef holds the underscore-split reference of the current system function block; it
            // is assigned only in the matching pass and keeps its previous value when no Name
            // sibling is found.
            string[] fbRef = null;
            char splitChar = '_';

            XmlNodeList resultNodeList;
            // Declared outside the loop, so an iteration whose Name node lacks enough following
            // siblings keeps the node found in an earlier iteration.
            XmlNode nextNextSib = null;
            List<string> structureContent = new List<string>();
            string fbStructureName = "";
            // fQ is only the out target of Int32.TryParse; what matters is whether the last name
            // segment parses as a number.
            int fQ = 0;

            // name_suffix is reused: in the typedata passes it is the derived suffix, and in the
            // matching pass it holds the function id, then the description id, then the group id.
            string name_suffix = "";
            
            // Returned map from function key (and, for Settings blocks, the full joined reference)
            // to category name.
            var resultCategoryNames = new Dictionary<string, string> { };
            // function ids from typedata
            var functionIds = new Dictionary<string, string> { };
            // function description ids from typedata
            var functionDescIds = new Dictionary<string, string> { };
            // category paths found below the functions in typedata
            var categoryPaths = new Dictionary<string, string> { };
            // function group ids from typedata
            var functionGroupIds = new Dictionary<string, string> { };
            // this Dictionary gets added only valid FB names (with translations)
            functionNames = new Dictionary<string, string>{ };
            // this is a list of localized names for FBs with translations, the output of this method, in addition to resultCategoryNames
            functionNames_IEC = new Dictionary<string, string> { };
            functionNames_ANSI = new Dictionary<string, string> { };
            // this is a list of localized function descriptions for FBs with translations
            functionDescs = new Dictionary<string, string>{ };
            functionStructurePaths = new Dictionary<string, string>{ };

            // Key form is "<next sibling's name attribute>+<suffix>", e.g. sibling name "X" and
            // Name text "ABC_PHPTOC_1" give "X+PHPTOC_1".
            string functionKey = "";
            // The same key rebuilt in the matching pass; declared outside the loop, so an FBRef
            // node reuses the key of the node before it.
            string fbDescKeyValue = "";

            // An exception in either XPath read ends both typedata passes; it is reported at
            // information level and the matching pass still runs with whatever was collected.
            try
            {
                // Selects the Name child of every Function-typed element two levels below the
                // FBDescription private section; the attributes used below sit on the Name node's
                // following siblings.
                resultNodeList = XMLHandler.GetXPathNodes(fileLocation, "/local:SCL/local:IED/local:Private[@type = 'DRAVEVIO_CommonSA_FBDescription']/*/*[@type = 'Function']/commonSA:Name");  //xpath to func category data
                if (resultNodeList.Count > 0)
                {
                    foreach (XmlNode node in resultNodeList)    
                    {                           
                        functionKey = "";
                        try
                        {                                         
                            // get FB name from settings node
                            if (node.InnerXml.LastIndexOf("_") < (node.InnerXml.Length - 1))
                            {
                                // Reached when the text does not end with an underscore; if it has
                                // no underscore at all, LastIndexOf gives -1 and the whole text
                                // becomes the suffix.
                                fQ = 0;
                                fbName = "";
                                // The suffix is the text after the last underscore, e.g.
                                // "ABC_PHPTOC" gives "PHPTOC".
                                name_suffix = node.InnerXml.Substring(node.InnerXml.LastIndexOf("_") + 1);
                                // A numeric last segment widens the suffix to include the segment
                                // before it, so numbered instances get separate keys.
                                if (Int32.TryParse(name_suffix, out fQ))
                                {
                                    try
                                    {
                                        fbName = node.InnerXml.Substring(0, node.InnerXml.LastIndexOf("_"));
                                        // Example "ABC_PHPTOC_1": fbName is "ABC_PHPTOC", its last
                                        // underscore is at index 3, so name_suffix becomes
                                        // "PHPTOC_1"; if fbName has no underscore, index 0 keeps
                                        // the whole text.
                                        name_suffix = node.InnerXml.Substring(fbName.LastIndexOf("_") + 1);
                                    }
                                    catch (Exception e)
                                    {
                                        // Problematic category encountered. Revert to using base name.
                                        new PCMToolMessage(string.Format("Problematic category encountered in typedata. Message : {0}", e.Message), Category.information);
                                    }
                                }
                            }
                            else
                            {
                                // We expect at least one underscore in FB names
                                name_suffix = node.InnerXml.Substring(node.InnerXml.LastIndexOf("__") + 1);
                            }

                            // If the next sibling or its name attribute is missing, the exception
                            // is caught at the end of this iteration and the node adds nothing
                            // further.
                            functionKey = node.NextSibling.Attributes["name"].Value + "+" + name_suffix;

                            fbDescID = node.NextSibling.Attributes["id"].Value;
                            // The first Function node with a given key wins; later duplicates are
                            // ignored in every dictionary.
                            if (!functionIds.ContainsKey(functionKey))
                            {
                                // The stored id is the resource key the matching pass uses for the
                                // block's localized name.
                                functionIds.Add(functionKey, fbDescID);
                            }

                            //get function category description from settings node
                            fbDescID = node.NextSibling.Attributes["descId"].Value;
                            if (!functionDescIds.ContainsKey(functionKey))
                            {
                                // The description id is the resource key for the block's localized
                                // description.
                                functionDescIds.Add(functionKey, fbDescID);
                            }

                            if (resManager != null)
                            {
                                try
                                {
                                    
                                        // An entry added here takes precedence over the one the
                                        // matching pass would add for the same key.
                                        if (!functionDescs.ContainsKey(functionKey))
                                        { 
                                            if (!string.IsNullOrEmpty(resManager.GetString(fbDescID)))
                                            {
                                                functionDescs.Add(functionKey, resManager.GetString(fbDescID));
                                            }
                                            else if (!string.IsNullOrEmpty(resManager.GetString(fbDescID.ToLowerInvariant())))
                                            {
                                                functionDescs.Add(functionKey, resManager.GetString(fbDescID.ToLowerInvariant()));
                                            }
                                            else
                                            {
                                                // Remember each missing description ID only once.
                                                if (!missingFBDescs.Contains(fbDescID))
                                                {
                                                    // missingFBDescs is a class member rather than a
                                                    // local, so the ids collected here are visible
                                                    // outside this method.
                                                    missingFBDescs.Add(fbDescID);
                                                }
                                            }
                                        }
                                }
                                catch (Exception el)
                                {
                                    // A failing resource lookup is reported and the iteration
                                    // still goes on to the structure path below.
                                    new PCMToolMessage(string.Format("GetFunctionCategories : {0}", el.Message), Category.information);
                                }
                            }
                            try
                            {
                                // The structure node is the third sibling after Name, skipping the
                                // attribute-bearing sibling and the one after it.
                                if ((node.NextSibling != null) && (node.NextSibling.NextSibling != null))
                                {
                                    nextNextSib = node.NextSibling.NextSibling.NextSibling;
                                }
                            }
                            catch (Exception e4)
                            {
                                new PCMToolMessage(string.Format("GetFunctionCategories : {0}", e4.Message), Category.information);
                            }

                            if (nextNextSib != null)
                            {
                                fbDescID = "";
                                // structureContent is shared across iterations, so it is emptied
                                // before FindCategory adds this node's entries.
                                structureContent.Clear();
                                if (nextNextSib.HasChildNodes == true)
                                {
                                    // FindCategory fills structureContent with the ids found below
                                    // the structure node; each is translated and the results are
                                    // joined with backslashes.
                                    FindCategory(nextNextSib, ref structureContent);
                                    foreach (string st_elem in structureContent)
                                    {
                                        // Ids with no translation under either spelling are
                                        // dropped, e.g. ids "P" and "Q" where only "P" translates
                                        // to "Protection" give "Protection".
                                        if (!string.IsNullOrEmpty(resManager.GetString(st_elem)))
                                        {
                                            if (string.IsNullOrEmpty(fbDescID))
                                            {
                                                fbDescID = resManager.GetString(st_elem);
                                            }
                                            else
                                                fbDescID = fbDescID + "\\" + resManager.GetString(st_elem);
                                        }
                                        else if (!string.IsNullOrEmpty(resManager.GetString(st_elem.ToLowerInvariant())))
                                        {
                                            if (string.IsNullOrEmpty(fbDescID))
                                            {
                                                fbDescID = resManager.GetString(st_elem.ToLowerInvariant());
                                            }
                                            else
                                            {
                                                fbDescID = fbDescID + "\\" + resManager.GetString(st_elem.ToLowerInvariant());
                                            }
                                        }
                                    }
                                }

                                // With no children or no translated ids, the raw id of the
                                // structure node is used as the path.
                                if (String.IsNullOrEmpty(fbDescID))
                                {
                                    // can lead to long string structure name - but userful for the user anyway
                                    fbDescID = nextNextSib.Attributes["id"].Value;
                                }

                                // A path is recorded only when the structure node has a non-empty
                                // id, and only the first one per key.
                                if (!String.IsNullOrEmpty(nextNextSib.Attributes["id"].Value) && !categoryPaths.ContainsKey(functionKey))
                                {
                                    categoryPaths.Add(functionKey, fbDescID);
                                }
                            }
                        }
                        catch(Exception e3)
                        {
                            new PCMToolMessage(string.Format("GetFunctionCategories : {0}", e3.Message), Category.information);
                        }
                    }
                }

                // Second pass over FunctionGroup name nodes, using the same suffix rule, but the
                // key is the suffix alone without the sibling name.
                resultNodeList = XMLHandler.GetXPathNodes(fileLocation, "/local:SCL/local:IED/local:Private[@type = 'DRAVEVIO_CommonSA_FBDescription']/*/*[@type = 'FunctionGroup']/commonSA:Name");  //xpath to func category data
                if (resultNodeList.Count > 0)
                {
                    foreach (XmlNode node in resultNodeList)
                    {
                        try
                        {
                            if (node.InnerXml.LastIndexOf("_") < (node.InnerXml.Length - 1))
                            {
                                fQ = 0;
                                fbName = "";
                                name_suffix = node.InnerXml.Substring(node.InnerXml.LastIndexOf("_") + 1);
                                if (Int32.TryParse(name_suffix, out fQ))
                                {
                                    try
                                    {
                                        fbName = node.InnerXml.Substring(0, node.InnerXml.LastIndexOf("_"));
                                        name_suffix = node.InnerXml.Substring(fbName.LastIndexOf("_") + 1);
                                    }
                                    catch (Exception e)
                                    {
                                        // Problematic category encountered. Revert to using base name.
                                        new PCMToolMessage(string.Format("Problematic category encountered in typedata. Message : {0}", e.Message), Category.information);
                                    }
                                }
                            }
                            else
                            {
                                // We expect at least one underscore in FB names
                                name_suffix = node.InnerXml.Substring(node.InnerXml.LastIndexOf("__") + 1);
                            }

                            fbDescID = node.NextSibling.Attributes["id"].Value;
                            // The first group with a given suffix wins; its id later becomes the
                            // root of structure paths and the fallback category name.
                            if (!functionGroupIds.ContainsKey(name_suffix))
                            {
                                functionGroupIds.Add(name_suffix, fbDescID);
                            }
                        }
                        catch (Exception e2)
                        {
                            new PCMToolMessage(string.Format("GetFunctionCategories : {0}", e2.Message), Category.information);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // Only the outer failure lands here; per-node failures were handled inside each
                // loop.
                new PCMToolMessage(string.Format("GetFunctionCategories : {0}", e1.Message), Category.information);
            }

            // match the fb names from the IED configuration against the typedata
            foreach (XmlNode systemFB in systemFBs)    
            {
                // For FBRef nodes the text is split directly, and fbDescKeyValue is not rebuilt.
                if (string.Compare(systemFB.LocalName, "FBRef", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    fbRef = systemFB.InnerText.Split(splitChar);
                    
                }
                else
                {
                    // try with suffix   
                    foreach (XmlNode fr in systemFB.ParentNode.ChildNodes)
                    {
                        // Otherwise the block's siblings, itself included, are searched for the
                        // first Name element, which supplies both the reference and the key.
                        if (string.Compare(fr.LocalName, "Name", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            fbRef = fr.InnerText.Split(splitChar);                          
                            // Rebuilt like the first-pass key: sibling name "X" with "ABC_PHPTOC"
                            // gives "X+PHPTOC".
                            fbDescKeyValue = fr.NextSibling.Attributes["name"].Value + "+" + fbRef[fbRef.Length - 1];

                            fQ = 0;
                            // A numeric last segment uses the last two segments, so "ABC_PHPTOC_1"
                            // gives "X+PHPTOC_1", matching the first-pass key.
                            if (Int32.TryParse(fbRef[fbRef.Length - 1], out fQ))
                            {
                                fbDescKeyValue = fr.NextSibling.Attributes["name"].Value + "+" + fbRef[fbRef.Length - 2] + "_" + 
                                    fbRef[fbRef.Length - 1];                              
                            }
                            // Only the first Name sibling is used.
                            break;
                        }
                    }
                    
                }                

                // Only references with at least three segments whose key was found among Function
                // nodes are processed; "PHPTOC_1" alone has two segments and is skipped.
                if ((fbRef.Length > 2) && (functionIds.ContainsKey(fbDescKeyValue)))
                {
                        // Reset per block so values from the previous block do not leak into this
                        // block's entries.
                        fbDescID = "";
                        iecDescr = "";
                        ansiDescr = "";
                        fbName = "";
                        fbStructureName = "";
                    try
                    {
                        // name_suffix now holds the function id, used as the resource key for the
                        // names.
                        name_suffix = functionIds[fbDescKeyValue];
                        // translate FB names from localization file
                        if (resManager != null)
                        {
                            // The IEC and ANSI names use whichever spelling of the key succeeded
                            // in the main manager, and are stored even when empty.
                            if (!string.IsNullOrEmpty(resManager.GetString(name_suffix)))
                            {
                                fbDescID = resManager.GetString(name_suffix);
                                iecDescr = resManager_IEC.GetString(name_suffix);
                                ansiDescr = resManager_ANSI.GetString(name_suffix);
                            }
                            else if (!string.IsNullOrEmpty(resManager.GetString(name_suffix.ToLowerInvariant())))
                            {
                                fbDescID = resManager.GetString(name_suffix.ToLowerInvariant());
                                iecDescr = resManager_IEC.GetString(name_suffix.ToLowerInvariant());
                                ansiDescr = resManager_ANSI.GetString(name_suffix.ToLowerInvariant());
                            }
                        }
                        // The three name dictionaries get entries only when a main translation was
                        // found; fbName keeps that name for GetNumberedStructurePath.
                        if (!string.IsNullOrEmpty(fbDescID))
                        {
                            if (!functionNames.ContainsKey(fbDescKeyValue))
                                functionNames.Add(fbDescKeyValue, fbDescID);
                            fbName = fbDescID;

                            if (!functionNames_ANSI.ContainsKey(fbDescKeyValue))
                                functionNames_ANSI.Add(fbDescKeyValue, ansiDescr);

                            if (!functionNames_IEC.ContainsKey(fbDescKeyValue))
                                functionNames_IEC.Add(fbDescKeyValue, iecDescr);


                        }
                        // separately translate FB descriptions from localization file
                        name_suffix = functionDescIds[fbDescKeyValue];

                        // If neither description lookup succeeds, fbDescID still holds the
                        // translated name from above, and that name is stored as the description.
                        if (resManager != null)
                        {
                            if (!string.IsNullOrEmpty(resManager.GetString(name_suffix)))
                            {
                                fbDescID = resManager.GetString(name_suffix);
                            }
                            else if (!string.IsNullOrEmpty(resManager.GetString(name_suffix.ToLowerInvariant())))
                            {
                                fbDescID = resManager.GetString(name_suffix.ToLowerInvariant());
                            }
                        }
                        if (!string.IsNullOrEmpty(fbDescID))
                        {
                            if (!functionDescs.ContainsKey(fbDescKeyValue))
                                functionDescs.Add(fbDescKeyValue, fbDescID);
                        }

                        // The group id is looked up by the last segment, e.g. "ABC_PHPTOC" looks
                        // up "PHPTOC"; if no lookup applies, name_suffix keeps the description id.
                        if (functionGroupIds.ContainsKey(fbRef[fbRef.Length - 1]))
                        {
                            name_suffix = functionGroupIds[fbRef[fbRef.Length - 1]];
                        }
                        fQ = 0;
                        // For "ABC_PHPTOC_1" the lookup is "PHPTOC_1"; a missing entry throws
                        // KeyNotFoundException, caught below, which skips the rest of this block.
                        if (Int32.TryParse(fbRef[fbRef.Length - 1], out fQ))
                        {                            
                            name_suffix = functionGroupIds[fbRef[fbRef.Length - 2] + "_" + fbRef[fbRef.Length - 1]];
                        }

                        // Only the first path per key is stored; when the key already has one,
                        // fbStructureName stays empty unless the Settings branch sets it.
                        if (!functionStructurePaths.ContainsKey(fbDescKeyValue))
                        {
                            // With group id "G1" and category path "Protection\Current", the
                            // stored path is "G1\Protection\Current"; without a category path it
                            // is just "G1", which already starts with itself.
                            if (categoryPaths.ContainsKey(fbDescKeyValue))
                            {
                                fbStructureName = categoryPaths[fbDescKeyValue];
                            }
                            else
                                fbStructureName = name_suffix;

                            // in any case, prepend the root string (either id="" or translations)
                            if (!fbStructureName.StartsWith(name_suffix))
                                fbStructureName = name_suffix + "\\" + fbStructureName;

                            functionStructurePaths.Add(fbDescKeyValue, fbStructureName);
                        }

                        // also clean up settings nodes from typedata
                        if ((string.Compare(fbRef[fbRef.Length - 1], "Settings", StringComparison.InvariantCultureIgnoreCase) == 0) && (!functionStructurePaths.ContainsKey(String.Join("_", fbRef))))
                        {
                            // Settings blocks also get the same path under the full joined
                            // reference, e.g. "ABC_PHPTOC_Settings".
                            if (categoryPaths.ContainsKey(fbDescKeyValue))
                            {
                                fbStructureName = categoryPaths[fbDescKeyValue];
                            }
                            else
                                fbStructureName = name_suffix;

                            // in any case, prepend the root string (either id="" or translations)
                            if (!fbStructureName.StartsWith(name_suffix))
                                fbStructureName = name_suffix + "\\" + fbStructureName;

                            functionStructurePaths.Add(String.Join("_", fbRef), fbStructureName);
                        }

                       
                        try
                        {
                            // Called with the latest computed path and translated name, either of
                            // which may be empty.
                            GetNumberedStructurePath(fbStructureName, fbName);
                        }
                        catch(Exception e5)
                        {
                            // The PCMToolException is only constructed, not thrown, so the
                            // category name below is still recorded.
                            new PCMToolException("Initializing structure numbering failed. " + e5.Message, Category.information);
                        }


                        // A category name is recorded only when a non-empty group id, or fallback
                        // id, is available.
                        if (!string.IsNullOrEmpty(name_suffix))
                        {
                            if (!resultCategoryNames.ContainsKey(fbDescKeyValue))
                            {
                                if (categoryPaths.ContainsKey(fbDescKeyValue)) 
                                {                                        
                                    // The category is the second folder of the path:
                                    // "Protection\Current\Phase" and "Protection\Current" both
                                    // give "Current".
                                    if (categoryPaths[fbDescKeyValue].Contains("\\"))
                                    {
                                        // use the folder that follows the first one
                                        fbName = categoryPaths[fbDescKeyValue].Substring(categoryPaths[fbDescKeyValue].IndexOf("\\") + 1);                                           
                                        if (fbName.Contains("\\"))
                                        {
                                            fbName = fbName.Substring(0, fbName.IndexOf("\\"));
                                        }
                                        resultCategoryNames.Add(fbDescKeyValue, fbName);
                                        // Settings blocks repeat the category under the full
                                        // joined reference, first entry wins.
                                        if (string.Compare(fbRef[fbRef.Length - 1], "Settings", StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            if (!resultCategoryNames.ContainsKey(String.Join("_", fbRef)))
                                            {
                                                resultCategoryNames.Add(String.Join("_", fbRef), fbName);
                                            }
                                        }                                        
                                    }                                       
                                    else
                                    {   
                                        // A category path without a backslash has no second
                                        // folder, so the group id is used instead.
                                        resultCategoryNames.Add(fbDescKeyValue, name_suffix);
                                        // also clean up settings nodes from typedata
                                        if (string.Compare(fbRef[fbRef.Length - 1], "Settings", StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            if (!resultCategoryNames.ContainsKey(String.Join("_", fbRef)))
                                            {
                                                resultCategoryNames.Add(String.Join("_", fbRef), name_suffix);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // No category path for this key, so the group id becomes the
                                    // category name.
                                    resultCategoryNames.Add(fbDescKeyValue, name_suffix);
                                    // also clean up settings nodes from typedata
                                    if (string.Compare(fbRef[fbRef.Length - 1], "Settings", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        if (!resultCategoryNames.ContainsKey(String.Join("_", fbRef)))
                                        {
                                            resultCategoryNames.Add(String.Join("_", fbRef), name_suffix);
                                        }
                                    }
                                }
                                
                                    
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure in this block, such as a missing description id or group
                        // entry, skips its remaining steps; later blocks are still processed.
                        new PCMToolMessage("Could not find translation for function category. " + e.Message, Category.information);
                    }
                }
            }
            // Holds only keys that matched the typedata; the out dictionaries were filled
            // alongside it.
            return resultCategoryNames;
        }
    }
}
