/*
 * Inserts logic function blocks between pairs of connectable objects in a connection map, and
 * creates new function blocks in the target application when none can be reused.
 * CreateLogicalConnection first searches the existing blocks in oldFBs for one of the requested
 * logic type that has a free input. It tracks which blocks and inputs are taken with string
 * markers kept in usedLogicalBlocks. If no block fits, it calls CreateFBsToTargetApp, which
 * creates a block and adds it to oldFBs. The edges from source to block input and from block
 * output to target go into finalConnections, with a Not block placed in front of the logic block
 * when the condition starts with "!". Afterwards any other source still wired straight to the same
 * target is rerouted by a recursive call, so several drivers of one target end up on logic block
 * inputs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        /// <summary>
        /// Routes sourceConn to targetConn through a logic block of the type named by
        /// logicalCondition. Edges go into finalConnections, where each key is a source and its
        /// value is the list of destinations. usedLogicalBlocks holds three kinds of markers:
        /// "Name_Inst" for a block in use, "Name_Inst_Input" for an input already taken, and
        /// "Name_Inst+" for a block with no free input left.
        /// </summary>
        void CreateLogicalConnection(IConnectableObject sourceConn, IConnectableObject targetConn, string logicalCondition, 
            ref Dictionary<IConnectableObject, List<IConnectableObject>> finalConnections, ref Dictionary<string, IFunctionBlock> oldFBs, ref Dictionary<string, IHardwareModule> oldHws, ref List<string> usedLogicalBlocks, bool isGlueLogic,List<string>conversionFunctions)
        {
            // logicalDest and logicalSource become the chosen block's input and output; both being
            // non-null after the search means an existing block was reused.
            IConnectableObject logicalDest = null;
            IConnectableObject logicalSource = null;
            // andDest and andSource are the input and output of the Not block that is created only
            // for negated conditions.
            IConnectableObject andSource = null;
            IConnectableObject andDest = null;
            IFunctionBlock funcBlock;
            List<IConnectableObject> sources = new List<IConnectableObject>();
            string currSignal = "";
            bool firstSearch = true;
            // Blocks are tried in reverse of the oldFBs enumeration order, so the ones enumerated
            // last are considered first.
            List<IFunctionBlock> fbList = new List<IFunctionBlock>();
            fbList.AddRange(oldFBs.Values);
            fbList.Reverse();
            string logicalConditionType = logicalCondition;
            string comment = "";
            bool andFound = false;
            bool usedLogicalBlock = false;

            // A leading "!" means negation: the block type is matched on the rest of the string,
            // and "!" becomes the Comment written on the signals involved, e.g. "!OR" gives type
            // "OR" and comment "!".
            if (logicalCondition.StartsWith("!"))
            {
                logicalConditionType = logicalCondition.Substring(1);
                comment = "!";
            }

            //filter the conversionFunctions.
            // We need to check if the conditionFunction is conversion function, then together with the function name, we need to also check that if is it a same functionblock which we are using for connection or not.
            // this is done to facilitate the connection of processing between same processing functionblock.
            bool allowsTransitiveConnection = conversionFunctions.Contains(logicalConditionType);




            foreach (IFunctionBlock fb in fbList)
            {
                sources.Clear();
                currSignal = "";
                firstSearch = true;
                // A block qualifies by its LogicType text, compared case-insensitively, or, for a
                // conversion function only, by having exactly the condition string as its name.
                if (string.Compare(fb.GetTypeDescriptor().LogicType.ToString(), logicalConditionType,
                                   StringComparison.InvariantCultureIgnoreCase) == 0 || logicalConditionType == fb.Name && allowsTransitiveConnection)
                {
                    // When the source is a Signal, its owning block is recorded as "Name_Inst" so
                    // that block is never chosen to take its own output back in.
                    if (string.Compare(sourceConn.GetType().Name, "Signal",
                                   StringComparison.InvariantCultureIgnoreCase) == 0)
                        currSignal = ((ISignal) sourceConn).FBlock.Name + "_" + ((ISignal) sourceConn).FBlock.InstanceNumber;
                    // Blocks carrying the "+" marker are full and are skipped, as is the block
                    // that owns the source signal.
                    if (!usedLogicalBlocks.Contains(fb.Name + "_" + fb.InstanceNumber + "+") &&
                        String.Compare(fb.Name + "_" + fb.InstanceNumber, currSignal, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        // A block already in use is reused only when its output already feeds
                        // targetConn, so its further inputs combine more drivers of the same
                        // target; a block feeding some other target is left alone.
                        if (usedLogicalBlocks.Contains(fb.Name + "_" + fb.InstanceNumber))
                        {
                            if (finalConnections[fb.GetSignals(Direction.OUT)[0]].Contains(targetConn))
                                firstSearch = true;
                            else
                                firstSearch = false;
                        }
                        // Eligibility by POU: with isGlueLogic set, only blocks outside the POU
                        // named MAGIC_LOGIC_POU_NUMBER are taken; without it, only blocks inside
                        // that POU. A conversion block matched by its name passes either way.
                        if (firstSearch)
                        {
                            andFound = false;
                            // usedLogicalBlock starts true and is cleared when the block still has
                            // a free input after this connection, so it decides whether the "+"
                            // marker is written below.
                            usedLogicalBlock = true;
                            // if logic block is the last logic in chan, the glue logic is put to first 
                            // localPort blocks...i.e.  !(!(binput)) create three "!" logic blocks, first two should be placed after is check and last one to the localPort (or localPort glue logic)
                            // the same is valid for if-check...is_valid and startup value localport filter blocks (logic blocks in the middle need to be separated with those block to not get too heavy IO app)

                            //this is how the glue logic functionality is handled. Magic blocks identify the destination of glue logic blocks.
                            if ((isGlueLogic && String.Compare(fb.POU.Name, MAGIC_LOGIC_POU_NUMBER, StringComparison.InvariantCultureIgnoreCase) != 0) ||
                                (!isGlueLogic && String.Compare(fb.POU.Name, MAGIC_LOGIC_POU_NUMBER, StringComparison.InvariantCultureIgnoreCase) == 0) || (logicalConditionType == fb.Name && allowsTransitiveConnection))
                            {
                                // A reused block takes its first input without a "_Input" marker.
                                // Trace with inputs A taken and B, C free: B becomes logicalDest,
                                // then C is seen free, so the flag is cleared and the block stays
                                // open. With only B free, the loop ends with the flag still true
                                // and the block is later marked full.
                                if (usedLogicalBlocks.Contains(fb.Name + "_" + fb.InstanceNumber))
                                {

                                    foreach (ISignal input in fb.GetSignals(Direction.IN))
                                    {
                                        if (andFound)
                                        {
                                            if (!usedLogicalBlocks.Contains(fb.Name+ "_" + fb.InstanceNumber +"_"+ input.GetTypeDescriptor().Name))
                                            {
                                                usedLogicalBlock = false;
                                                break;
                                            }

                                        }
                                        if (!usedLogicalBlocks.Contains(fb.Name + "_" + fb.InstanceNumber + "_" +
                                                                        input.GetTypeDescriptor().Name))
                                        {
                                            logicalDest = input;
                                            andFound = true;
                                        }


                                    }


                                }
                                else
                                {
                                    
                                    // A block on its first use gets its first input, and the flag
                                    // is cleared because only the plain "Name_Inst" marker is
                                    // written for it.
                                    usedLogicalBlock = false;
                                    logicalDest = fb.GetSignals(Direction.IN)[0];
                                
                                }
                                // The block's output is taken as its first OUT signal.
                                logicalSource = fb.GetSignals(Direction.OUT)[0];


                                // Collects what already feeds the block's first input. If
                                // sourceConn is among them, both ends are nulled and the search
                                // moves on, so the same path is not wired twice.
                                FindSourceConnection(fb.GetSignals(Direction.IN)[0], ref sources,
                                                     finalConnections);






                                if (sources.Contains(sourceConn))
                                {
                                    logicalDest = null;
                                    logicalSource = null;
                                }
                                else if (logicalDest != null && logicalSource != null)
                                {
                                    ((ISignal) logicalDest).Comment = comment;
                                    ((ISignal) logicalSource).Comment = comment;
                                    // A block that was already in use is marked full only when no
                                    // free input remains, while a first use only gets the "in use"
                                    // marker; either way the chosen input is marked taken and the
                                    // search stops.
                                    if (usedLogicalBlocks.Contains(fb.Name + "_" + fb.InstanceNumber))
                                    {
                                        if(usedLogicalBlock)
                                            usedLogicalBlocks.Add(fb.Name + "_" + fb.InstanceNumber + "+");
                                    }
                                    else
                                        usedLogicalBlocks.Add(fb.Name + "_" + fb.InstanceNumber);
                                    usedLogicalBlocks.Add(fb.Name + "_" + fb.InstanceNumber + "_" +
                                                          ((ISignal) logicalDest).GetTypeDescriptor().Name);
                                    break;


                                }
                            }
                        }
                    }
                }
            }


            ///if logical source is not found then create new fb as logical connection.

            // allways comment the logical signal to force the glue logic into IO app


            if (String.Compare(sourceConn.GetType().Name, "Signal",
                                   StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                ((ISignal)sourceConn).Comment = comment;
            }
            else if (String.Compare(sourceConn.GetType().Name, "Channel",
                                   StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                ((IChannel)sourceConn).Comment = comment;
            }
            else if (String.Compare(sourceConn.GetType().Name, "GooseConnectable",
                                   StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                ((GooseConnectable)sourceConn).Comment = comment;
            }

            // The target gets the same Comment as the source and the block ends, so a negation
            // mark shows on all of them; a target that is not a Signal is cast to IChannel.
            if (String.Compare(targetConn.GetType().Name, "Signal",
                                               StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                ((ISignal)targetConn).Comment = comment;
            }
            else
            {
                ((IChannel)targetConn).Comment = comment;
            }
 

            // For a negated condition, a Not block is always created fresh and marked full with
            // "+", so the search never reuses it. On kernel versions other than 2.0, isGlueLogic
            // is forced true; the Not block itself is requested with false, but the changed flag
            // reaches the logic block request below and the recursive calls.
            if (logicalCondition.StartsWith("!"))
            {
                if (_kernelVersion != null && (_kernelVersion.Major != 2 || _kernelVersion.Minor != 0))
                {
                    isGlueLogic = true;
                }
                funcBlock = CreateFBsToTargetApp(ref oldFBs, "Not", false, -1);
                andDest = funcBlock.GetSignals(Direction.IN)[0];
                andSource = funcBlock.GetSignals(Direction.OUT)[0];
                usedLogicalBlocks.Add(funcBlock.Name + "_" + funcBlock.InstanceNumber + "+");
            }
            // No reusable block was found, so a new one is created. The request passes the full
            // condition including any "!", which CreateFBsToTargetApp strips; an OR condition,
            // with or without "!", always requests "OR6".
            if (logicalDest == null || logicalSource == null)
            {
                string searchString = logicalCondition;
                if(String.Compare(logicalConditionType,"OR",StringComparison.InvariantCultureIgnoreCase) == 0)
                    searchString = "OR6";
                if (_kernelVersion != null && (_kernelVersion.Major != 2 || _kernelVersion.Minor != 0))
                {
                    isGlueLogic = true;
                }
                funcBlock = CreateFBsToTargetApp(ref oldFBs, searchString, isGlueLogic, -1);
                logicalDest = funcBlock.GetSignals(Direction.IN)[0];
                logicalSource = funcBlock.GetSignals(Direction.OUT)[0];
                if (String.Compare(logicalSource.GetType().Name, "Signal",
                                   StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    ((ISignal)logicalSource).Comment = comment;
                }
                else
                {
                    ((IChannel)logicalSource).Comment = comment;
                }
                if (String.Compare(logicalDest.GetType().Name, "Signal",
                                   StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    ((ISignal)logicalDest).Comment = comment;
                }
                else
                {
                    ((IChannel)logicalDest).Comment = comment;
                }
                // The new block is marked in use, and the names of both its first input and its
                // output are recorded, so a later reuse chooses a different input.
                usedLogicalBlocks.Add(funcBlock.Name + "_" + funcBlock.InstanceNumber);
                if (!usedLogicalBlocks.Contains(funcBlock.Name + "_" + funcBlock.InstanceNumber + "_" + ((ISignal)logicalDest).GetTypeDescriptor().Name))
                    usedLogicalBlocks.Add(funcBlock.Name + "_" + funcBlock.InstanceNumber + "_" + ((ISignal)logicalDest).GetTypeDescriptor().Name);
                if (!usedLogicalBlocks.Contains(funcBlock.Name + "_" + funcBlock.InstanceNumber + "_" + ((ISignal)logicalSource).GetTypeDescriptor().Name))
                    usedLogicalBlocks.Add(funcBlock.Name + "_" + funcBlock.InstanceNumber + "_" + ((ISignal)logicalSource).GetTypeDescriptor().Name);

            }
            // The Not output is a new object, so adding it as a key cannot collide; it is only
            // added together with a new sourceConn→Not edge.
            if (logicalCondition.StartsWith("!"))
            {
                //create connections:  sourceConn->andDest, logicalSource->targetConn, logical->and. - make sure the addition is only done ones for doubles
                if (!finalConnections.ContainsKey(sourceConn))
                {
                    finalConnections.Add(sourceConn, new List<IConnectableObject>());
                    finalConnections[sourceConn].Add(andDest);
                    finalConnections.Add(andSource, new List<IConnectableObject>());
                    finalConnections[andSource].Add(logicalDest);
                }
                else
                {
                    if (!finalConnections[sourceConn].Contains(andDest))
                    {
                        finalConnections[sourceConn].Add(andDest);
                        finalConnections.Add(andSource, new List<IConnectableObject>());
                        finalConnections[andSource].Add(logicalDest);
                    }
                }
                // The output edge to targetConn is added at most once, whether or not
                // logicalSource already has destinations.
                if (!finalConnections.ContainsKey(logicalSource))
                {
                    finalConnections.Add(logicalSource, new List<IConnectableObject>());
                    finalConnections[logicalSource].Add(targetConn);
                }
                else
                {
                    if (!finalConnections[logicalSource].Contains(targetConn))
                        finalConnections[logicalSource].Add(targetConn);
                }
                
            }
            else
            {
                //create connections:  sourceConn->logicalDest, logicalSource->targetConn - make sure the addition is only done ones for doubles
                if (!finalConnections.ContainsKey(sourceConn))
                {
                    finalConnections.Add(sourceConn, new List<IConnectableObject>());
                    finalConnections[sourceConn].Add(logicalDest);
                }
                else
                {
                    if (!finalConnections[sourceConn].Contains(logicalDest))
                        finalConnections[sourceConn].Add(logicalDest);
                }
                if (!finalConnections.ContainsKey(logicalSource))
                {
                    finalConnections.Add(logicalSource, new List<IConnectableObject>());
                    finalConnections[logicalSource].Add(targetConn);
                }
                else
                {
                    if (!finalConnections[logicalSource].Contains(targetConn))
                        finalConnections[logicalSource].Add(targetConn);
                }
            }


            // The copy gets new lists because the loop below removes entries from finalConnections
            // and recurses into it, and a Dictionary or List cannot change while it is being
            // enumerated.
            Dictionary<IConnectableObject, List<IConnectableObject>> transitiveConns =
                new Dictionary<IConnectableObject, List<IConnectableObject>>();
            foreach (IConnectableObject source in finalConnections.Keys)
            {
                foreach (IConnectableObject dest in finalConnections[source])
                {
                    if (transitiveConns.ContainsKey(source))
                        transitiveConns[source].Add(dest);
                    else
                    {
                        transitiveConns.Add(source, new List<IConnectableObject>());
                        transitiveConns[source].Add(dest);
                    }
                }
            }


            // block transitive connections with Logic applications

            foreach (IConnectableObject source in transitiveConns.Keys)
            {
                foreach (IConnectableObject dest in transitiveConns[source])
                {
                    // Any other source still wired directly to targetConn, not through
                    // logicalSource, is unhooked and routed through a logic block of the same
                    // type, unless the condition is a conversion function. Example: with A→T
                    // present, a call for B→T creates block X with B on its first input and X→T.
                    // This loop finds A→T and removes it, and the recursive call reuses X, whose
                    // output already feeds T, putting A on the next free input, provided X passes
                    // the POU check.
                    if (dest == targetConn
                        && source != logicalSource && !conversionFunctions.Contains(logicalConditionType))
                    {
                        // The whole key is dropped when this was its only destination; otherwise
                        // only this edge is removed.
                        if (finalConnections[source].Count < 2)
                        {
                            finalConnections.Remove(source);
                        }
                        else
                            finalConnections[source].Remove(dest);
                        // The recursion passes the type without "!", so a rerouted source gets no
                        // Not block of its own.
                        CreateLogicalConnection(source, dest, logicalConditionType, ref finalConnections, ref oldFBs,
                                                ref oldHws, ref usedLogicalBlocks, isGlueLogic,conversionFunctions);
                    }
                }
            }

        }


        /// <summary>
        /// Creates a block of the type whose InternalTypeName matches typeNameOfFunction,
        /// case-insensitively, after stripping a leading "!", which is stored as the block's
        /// Comment. The block is placed in the application of the existing blocks and added to
        /// oldFBs under its new name. Throws when no such type exists.
        /// </summary>
        private IFunctionBlock CreateFBsToTargetApp(ref Dictionary<string, IFunctionBlock> oldFBs, string typeNameOfFunction, bool isGlueLogic)
        {

            IFunctionBlock functionBlock = null;
            IFunctionBlockType functionBlockType = null;
            IApplication app = null;
            IProgramOrganizationalUnit pou = null;
            ITask task = null;
            bool displaySettings = false;

            string strippedName = typeNameOfFunction;
            string comment = "";


            if (typeNameOfFunction.StartsWith("!"))
            {
                strippedName = typeNameOfFunction.Substring(1);
                comment = "!";
            }
            IWorksheet workSheetSource = null;
            List<int> numList = new List<int>();
            // app comes from the first block in oldFBs, and blocks of the matching type supply the
            // type descriptor and their instance numbers.
            foreach (IFunctionBlock fb in oldFBs.Values)
            {
                if (app == null)
                    app = fb.POU.Task.Application;
                if (String.Compare(fb.GetTypeDescriptor().InternalTypeName, strippedName,
                                   StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    if (functionBlockType == null) functionBlockType = fb.GetTypeDescriptor();
                    numList.Add(fb.InstanceNumber);
                }
            }
            // The new number is one above the highest existing instance of that type: instances 1
            // and 3 give 4, and none gives 1.
            numList.Sort();
            if (numList.Count == 0) numList.Add(0);
            int newNum = numList[numList.Count - 1] + 1;

            //Single funcloc functionblocks don't exist in old.
            if (functionBlockType == null)
            {
                //search from the attributes then
                foreach (IFunctionBlockType fbType in app.IED.GetTypeDescriptor().TypeData.FunctionBlockTypes.Values)
                {
                    // When no existing block has the type, it is looked up in the IED type data,
                    // and the first match wins.
                    if (String.Compare(fbType.InternalTypeName, strippedName,
                                       StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (functionBlockType == null)
                        {
                            functionBlockType = fbType;
                            break;
                        }
                    }
                }
            }

            if (functionBlockType != null)
            {
                // The first task is used, and "RIO600 task" is created when the application has
                // none.
                if (app.Tasks.Length != 0)
                    task = app.Tasks[0];
                else
                    task = app.CreateTask("RIO600 task");
                if (task.POUs.Length != 0)
                {
                    foreach (IProgramOrganizationalUnit proPou in task.POUs)
                    {
                        // Glue logic whose LogicType is not -1 goes into the POU named
                        // MAGIC_LOGIC_POU_NUMBER, with no break, so the last match wins.
                        // Everything else goes into the first POU named "RIO600 POU". The same
                        // rule decides which POU is created when none matched.
                        if ((int)functionBlockType.LogicType != -1 && String.Compare(proPou.Name, MAGIC_LOGIC_POU_NUMBER, StringComparison.InvariantCultureIgnoreCase) == 0 && isGlueLogic)
                        {
                            pou = proPou;

                        }
                        else if (((int)functionBlockType.LogicType == -1 || isGlueLogic == false) && String.Compare(proPou.Name, "RIO600 POU", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            pou = proPou;
                            break;
                        }


                    }
                }
                if (pou == null)
                {
                    if ((int)functionBlockType.LogicType == -1 || isGlueLogic == false)
                    {
                        pou = task.CreatePOU("RIO600 POU");

                    }
                    else
                    {
                        pou = task.CreatePOU(MAGIC_LOGIC_POU_NUMBER);
                    }

                }
                try
                {
                    // If creation fails, a PCMToolMessage is constructed and the exception is
                    // rethrown.
                    functionBlock = pou.CreateFunctionBlock(functionBlockType);
                }
                catch (Exception ex)
                {
                    new PCMToolMessage("Ad.resources missmatch", Category.ALREADY_EXIST);
                    throw ex;
                }
                // The name is the type name followed by the instance number, and it is also the
                // oldFBs key, so the Add at the end throws if that name already exists.
                functionBlock.Name = functionBlockType.InternalTypeName + newNum;
                functionBlock.InstanceNumber = newNum;
                functionBlock.Comment = comment;
                if (displaySettings)
                {
                    functionBlock.Visibility = functionBlock.Visibility &
                                               ~PCMDataVisibility.PCMDataVisible_Attributes;
                }

                // The worksheet used is the only one when exactly one exists, otherwise the one
                // named "Settings". It is created only for non-system functions, which are also
                // the only ones connected to it.
                if (app.Worksheets != null && app.Worksheets.Length == 1)
                {
                    workSheetSource = app.Worksheets[0];
                }
                else if (app.Worksheets != null)
                {
                    foreach (IWorksheet ws in app.Worksheets)
                    {
                        if (String.Compare(ws.Name, "Settings",
                                           StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            workSheetSource = ws;
                            break;
                        }
                    }
                }
                if (workSheetSource == null)
                {
                    if (!functionBlockType.IsSystemFunction)
                    {
                        workSheetSource = app.CreateWorksheet("Settings");
                        workSheetSource.Description = "Settings";
                    }
                }
                if (!functionBlockType.IsSystemFunction)
                {
                    workSheetSource.Connect(functionBlock);
                }
                oldFBs.Add(functionBlock.Name, functionBlock);
            }
            else
                throw new Exception(localizationResourceManager.GetString("ConfMismatch") + typeNameOfFunction);
            return functionBlock;
        }
    }

}
