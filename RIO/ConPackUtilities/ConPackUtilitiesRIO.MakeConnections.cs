/*
 * Turns a map of source-to-destination links between channels, signals and goose inputs into real
 * connections, and sends some of those links through logic functions. A first pass marks each
 * destination that needs a logical connection. That is a destination fed by more than one source,
 * or one whose looked-up condition starts with "!", or, for a goose source, one whose condition
 * names a conversion function. A second pass puts plain pairs in a pending dictionary and passes
 * each source of a marked destination to CreateLogicalConnection, which shares that dictionary and
 * the old block and hardware maps by reference. A last pass connects every pending pair not
 * already connected. Object kinds are told apart by runtime class name, so every cast depends on
 * those names.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        #region Private Methods

        /// <summary>
        /// signalToLogicalCondition is indexed by destination name first, then source name. When
        /// actLogics is set, signal names come from GetStreamLined_CdsActSignalName instead of the
        /// internal type name. A lookup failure in the first pass ends the whole method. Failures
        /// in the second pass are only logged.
        /// </summary>
        private void MakeConnections(bool actLogics, Dictionary<IConnectableObject, List<IConnectableObject>> connections, Dictionary<string, IFunctionBlock> oldFBs, Dictionary<string, IHardwareModule> oldHWs, Dictionary<string, Dictionary<string, string>> signalToLogicalCondition, List<string> conversionFunctions, List<string> gooseReceiveBlocks)
        {
            // Holds the first source seen for each destination. A second source for the same key
            // means several sources feed that destination.
            Dictionary<IConnectableObject, IConnectableObject> actConnList = new Dictionary<IConnectableObject, IConnectableObject>();
            // Destinations marked for a logical connection. The list may hold repeats, since it is
            // only ever tested with Contains.
            List<IConnectableObject> actDoneConnList = new List<IConnectableObject>();
            // For each marked destination, the sources to route through CreateLogicalConnection,
            // in the order they were seen.
            Dictionary<IConnectableObject, List<IConnectableObject>> actDoneConnListFull = new Dictionary<IConnectableObject, List<IConnectableObject>>();
            // Pending plain connections from a source to its destinations. This method and
            // CreateLogicalConnection both fill it, and the last pass applies it.
            Dictionary<IConnectableObject, List<IConnectableObject>> doneConnList = new Dictionary<IConnectableObject, List<IConnectableObject>>();
            // Only passed by ref to CreateLogicalConnection. This method never reads it.
            List<string> doneSignalConnList = new List<string>();
            bool include_FB_oFB = false;
            // Shared across all iterations. Each branch overwrites it before using it.
            string includeLogicalCondition = "OR";
            // Only keeps the "Invalid configuration file" message to once per call. It does not
            // stop the loops or change the result.
            bool invalidConfigFile = false;
            List<string> logicTypes = AddLogicTypes(conversionFunctions);

            foreach (IConnectableObject source in connections.Keys)
            {
                foreach (IConnectableObject destination in connections[source])
                {
                    try
                    {
                        // Example: with connections {S1:[D], S2:[D]}, the pair S1->D stores
                        // actConnList[D]=S1. Then S2->D lands here, marks D and builds the full
                        // list [S1, S2], so both sources go through a logical connection.
                        if (actConnList.ContainsKey(destination))
                        {
                            actDoneConnList.Add(destination);
                            // If D was already marked by a "!" condition on its first source, its
                            // entry already holds that source, so only the current source is
                            // appended. Otherwise the first source is taken from actConnList so it
                            // is not lost.
                            if (actDoneConnListFull.ContainsKey(destination))
                                actDoneConnListFull[destination].Add(source);
                            else
                            {
                                actDoneConnListFull.Add(destination, new List<IConnectableObject>());
                                actDoneConnListFull[destination].Add(actConnList[destination]);
                                actDoneConnListFull[destination].Add(source);
                            }
                        }
                        else
                        {
                            actConnList.Add(destination, source);
                            if (string.Compare(source.GetType().Name, "Channel", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                if (string.Compare(destination.GetType().Name, "Channel", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // The lookup order is destination name, then source name. A
                                    // missing key throws, and the catch below rethrows, which
                                    // aborts every remaining pair.
                                    includeLogicalCondition = signalToLogicalCondition[((IChannel)destination).GetTypeDescriptor().InternalTypeName][((IChannel)source).GetTypeDescriptor().InternalTypeName];
                                }
                                else
                                {
                                    string destinationSignalName = ((ISignal)destination).GetTypeDescriptor().InternalTypeName;
                                    // Only signals get the streamlined name. Channel names always
                                    // use the internal type name.
                                    if (actLogics)
                                        destinationSignalName = GetStreamLined_CdsActSignalName(destination, logicTypes);
                                    includeLogicalCondition = signalToLogicalCondition[destinationSignalName][((IChannel)source).GetTypeDescriptor().InternalTypeName];
                                }
                                // A condition starting with "!" needs a logical connection even
                                // when the destination has a single source.
                                if (includeLogicalCondition.StartsWith("!"))
                                {
                                    actDoneConnList.Add(destination);
                                    if (actDoneConnListFull.ContainsKey(destination))
                                        actDoneConnListFull[destination].Add(source);
                                    else
                                    {
                                        actDoneConnListFull.Add(destination, new List<IConnectableObject>());
                                        actDoneConnListFull[destination].Add(source);
                                    }
                                }
                            }
                            else if (string.Compare(source.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                string sourceSignalName = ((ISignal)source).GetTypeDescriptor().InternalTypeName;
                                if (actLogics)
                                    sourceSignalName = GetStreamLined_CdsActSignalName(source, logicTypes);
                                if (string.Compare(destination.GetType().Name, "Channel", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    includeLogicalCondition = signalToLogicalCondition[((IChannel)destination).GetTypeDescriptor().InternalTypeName][sourceSignalName];
                                }
                                else
                                {
                                    string destinationSignalName = ((ISignal)destination).GetTypeDescriptor().InternalTypeName;
                                    if (actLogics)
                                        destinationSignalName = GetStreamLined_CdsActSignalName(destination, logicTypes);
                                    includeLogicalCondition = signalToLogicalCondition[destinationSignalName][sourceSignalName];
                                }
                                if (includeLogicalCondition.StartsWith("!"))
                                {
                                    actDoneConnList.Add(destination);
                                    if (actDoneConnListFull.ContainsKey(destination))
                                        actDoneConnListFull[destination].Add(source);
                                    else
                                    {
                                        actDoneConnListFull.Add(destination, new List<IConnectableObject>());
                                        actDoneConnListFull[destination].Add(source);
                                    }
                                }
                            }
                            else    //GooseConnectable
                            {
                                // Any source that is neither a Channel nor a Signal is treated as
                                // a GooseConnectable. Its Name is the lookup key, not a type
                                // descriptor.
                                if (string.Compare(destination.GetType().Name, "Channel", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    includeLogicalCondition = signalToLogicalCondition[((IChannel)destination).GetTypeDescriptor().InternalTypeName][((GooseConnectable)source).Name];
                                }
                                else
                                {
                                    string destinationSignalName = ((ISignal)destination).GetTypeDescriptor().InternalTypeName;
                                    if (actLogics)
                                        destinationSignalName = GetStreamLined_CdsActSignalName(destination, logicTypes);  //Streamline
                                    includeLogicalCondition = signalToLogicalCondition[destinationSignalName][((GooseConnectable)source).Name];
                                }

                                // Only goose sources are also marked when the condition is one of
                                // the conversion functions.
                                if (includeLogicalCondition.StartsWith("!") || conversionFunctions.Contains(includeLogicalCondition))
                                {
                                    actDoneConnList.Add(destination);
                                    if (actDoneConnListFull.ContainsKey(destination))
                                        actDoneConnListFull[destination].Add(source);
                                    else
                                    {
                                        actDoneConnListFull.Add(destination, new List<IConnectableObject>());
                                        actDoneConnListFull[destination].Add(source);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // These names exist only for the log message. destinationString holds the
                        // source's name and sourceString the destination's, so the message reads
                        // source -> destination.
                        string destinationString = "";
                        string sourceString = "";
                        // These class-name checks are exact and case-sensitive, unlike the
                        // case-insensitive comparisons used elsewhere.
                        if (source.GetType().Name == "Signal")
                            destinationString = ((ISignal)source).GetTypeDescriptor().InternalTypeName;
                        else if (source.GetType().Name == "Channel")
                            destinationString = ((IChannel)source).GetTypeDescriptor().InternalTypeName;
                        else
                            destinationString = (source as GooseConnectable).Name;

                        if (destination.GetType().Name == "Signal")
                            sourceString = ((ISignal)destination).GetTypeDescriptor().InternalTypeName;
                        else if (destination.GetType().Name == "Channel")
                            sourceString = ((IChannel)destination).GetTypeDescriptor().InternalTypeName;
                        else
                            sourceString = (destination as GooseConnectable).Name;
                        new PCMToolMessage("MakeConnections error : " + destinationString + " -> " + sourceString, Category.Error);
                        // The original error is kept as the inner exception. No pair has been
                        // connected by this method yet, because connecting starts only in the
                        // second pass.
                        throw new Exception("MakeConnections", ex);
                    }
                }
            }
            // The second pass walks the same pairs in the same dictionary order as the first.
            foreach (IConnectableObject source in connections.Keys)
            {
                foreach (IConnectableObject destination in connections[source])
                {
                    // An unmarked destination has a single source with a plain condition, so it
                    // becomes a direct connection in the last pass.
                    if (!actDoneConnList.Contains(destination))
                    {
                        // Goose sources are never connected directly, so unmarked goose pairs are
                        // dropped here.
                        if (string.Compare(source.GetType().Name, "GooseConnectable", StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            if (!doneConnList.ContainsKey(source))
                            {
                                doneConnList.Add(source, new List<IConnectableObject>());
                                doneConnList[source].Add(destination);
                            }
                            else
                                doneConnList[source].Add(destination);
                        }
                    }
                    else
                    {
                        // Only entries equal to the current source are handled, so each routed
                        // source is processed once per occurrence of its pair in connections. On
                        // interface types, == compares references.
                        foreach (IConnectableObject destSra in actDoneConnListFull[destination])
                        {
                            if (source == destSra)
                            {
                                // Reset for each matched source so values from the previous pair
                                // do not carry over. If a lookup below throws, "OR" is what gets
                                // passed on.
                                includeLogicalCondition = "OR";
                                include_FB_oFB = false;
                                if (string.Compare(source.GetType().Name, "Channel", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // A channel source always sets include_FB_oFB for
                                    // CreateLogicalConnection.
                                    include_FB_oFB = true;
                                    try
                                    {
                                        if (string.Compare(destination.GetType().Name, "Channel", StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            includeLogicalCondition = signalToLogicalCondition[((IChannel)destination).GetTypeDescriptor().InternalTypeName][((IChannel)source).GetTypeDescriptor().InternalTypeName];
                                        }
                                        else
                                        {
                                            // If the destination signal's function block already
                                            // has a logic type other than None, the error is
                                            // reported and the break leaves the destSra loop, so
                                            // no logical connection is made for this pair.
                                            if ((LogicFunctionType)((ISignal)destination).FBlock.GetTypeDescriptor().LogicType != LogicFunctionType.None)
                                            {
                                                new PCMToolMessage("Error in configuration file. tACT logics needed new logic functions for " + ((ISignal)destination).FBlock.GetTypeDescriptor().InternalTypeName, Category.Error);
                                                if (!invalidConfigFile)
                                                {
                                                    new PCMToolMessage("Invalid configuration file!!!", Category.Error);
                                                    invalidConfigFile = true;
                                                }
                                                break;
                                            }
                                            string destinationSignalName = ((ISignal)destination).GetTypeDescriptor().InternalTypeName;
                                            if (actLogics)
                                                destinationSignalName = GetStreamLined_CdsActSignalName(destination, logicTypes);  //Streamline
                                            includeLogicalCondition = signalToLogicalCondition[destinationSignalName][((IChannel)source).GetTypeDescriptor().InternalTypeName];
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Unlike the first pass, lookup failures here are only
                                        // logged. CreateLogicalConnection still runs below with
                                        // the condition left at "OR".
                                        new PCMToolMessage(string.Format("MakeConnections : {0}", ex.Message), Category.Error);
                                    }
                                }
                                else if (string.Compare(source.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    try
                                    {
                                        string sourceSignalName = ((ISignal)source).GetTypeDescriptor().InternalTypeName;
                                        if (actLogics)
                                            sourceSignalName = GetStreamLined_CdsActSignalName(source, logicTypes); //Streamline

                                        // For signal sources, the source's own block is checked
                                        // first, and then the destination's.
                                        if ((LogicFunctionType)((ISignal)source).FBlock.GetTypeDescriptor().LogicType != LogicFunctionType.None)
                                        {
                                            new PCMToolMessage("Error in configuration file. tACT logics needed new logic functions for " + ((ISignal)source).FBlock.GetTypeDescriptor().InternalTypeName, Category.Error);
                                            if (!invalidConfigFile)
                                            {
                                                new PCMToolMessage("Invalid configuration file!!!", Category.Error);
                                                invalidConfigFile = true;
                                            }
                                            break;
                                        }
                                        // Any destination that is not a Signal is cast to IChannel
                                        // here.
                                        if (string.Compare(destination.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) != 0)
                                        {
                                            includeLogicalCondition = signalToLogicalCondition[((IChannel)destination).GetTypeDescriptor().InternalTypeName][sourceSignalName];
                                        }
                                        else
                                        {
                                            if ((LogicFunctionType)((ISignal)destination).FBlock.GetTypeDescriptor().LogicType != LogicFunctionType.None)
                                            {
                                                new PCMToolMessage("Error in configuration file. tACT logics needed new logic functions for " + ((ISignal)destination).FBlock.GetTypeDescriptor().InternalTypeName, Category.Error);
                                                if (!invalidConfigFile)
                                                {
                                                    new PCMToolMessage("Invalid configuration file!!!", Category.Error);
                                                    invalidConfigFile = true;
                                                }
                                                break;
                                            }
                                            string destinationSignalName = ((ISignal)destination).GetTypeDescriptor().InternalTypeName;
                                            if (actLogics)
                                                destinationSignalName = GetStreamLined_CdsActSignalName(destination, logicTypes); //Streamline
                                            includeLogicalCondition = signalToLogicalCondition[destinationSignalName][sourceSignalName];
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        new PCMToolMessage(string.Format("MakeConnections : {0}", ex.Message), Category.Error);
                                    }
                                }
                                else if (string.Compare(source.GetType().Name, "GooseConnectable", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    try
                                    {
                                        if (string.Compare(destination.GetType().Name, "Channel", StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            includeLogicalCondition = signalToLogicalCondition[((IChannel)destination).GetTypeDescriptor().InternalTypeName][((GooseConnectable)source).Name];
                                        }
                                        else
                                        {
                                            if ((LogicFunctionType)((ISignal)destination).FBlock.GetTypeDescriptor().LogicType != LogicFunctionType.None)
                                            {
                                                new PCMToolMessage("Error in configuration file. tACT logics needed new logic functions for " + ((ISignal)destination).FBlock.GetTypeDescriptor().InternalTypeName, Category.Error);
                                                if (!invalidConfigFile)
                                                {
                                                    new PCMToolMessage("Invalid configuration file!!!", Category.Error);
                                                    invalidConfigFile = true;
                                                }
                                                break;
                                            }
                                            string destinationSignalName = ((ISignal)destination).GetTypeDescriptor().InternalTypeName;
                                            if (actLogics)
                                                destinationSignalName = GetStreamLined_CdsActSignalName(destination, logicTypes); //Streamline
                                            includeLogicalCondition = signalToLogicalCondition[destinationSignalName][((GooseConnectable)source).Name];
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        new PCMToolMessage(string.Format("MakeConnections : {0}", ex.Message), Category.Error);
                                    }
                                }

                                // A channel destination also sets the flag, whatever the source
                                // kind.
                                if (string.Compare(destination.GetType().Name, "Channel", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    include_FB_oFB = true;
                                }
                                // The call is skipped only when the source is a GooseConnectable,
                                // the destination is a signal, and the type name of that signal's
                                // block is listed in gooseReceiveBlocks. destSra is the same
                                // object as source at this point. doneConnList is passed by ref,
                                // so any pairs the call records are applied in the last pass.
                                if (("GooseConnectable" != destSra.GetType().Name) ||
                                    (string.Compare(destination.GetType().Name, "Channel", StringComparison.InvariantCultureIgnoreCase) == 0) ||
                                    (!gooseReceiveBlocks.Contains(((ISignal)destination).FBlock.GetTypeDescriptor().InternalTypeName)))
                                    CreateLogicalConnection(destSra, destination, includeLogicalCondition, ref doneConnList, ref oldFBs, ref oldHWs, ref doneSignalConnList, include_FB_oFB, conversionFunctions);
                            }
                        }
                    }
                }
            }
            // The last pass applies every pending pair, including those that
            // CreateLogicalConnection added.
            foreach (IConnectableObject source in doneConnList.Keys)
            {
                foreach (IConnectableObject destination in doneConnList[source])
                {
                    // Null entries are skipped rather than connected.
                    if (source != null && destination != null)
                    {
                        // Goose sources are filtered again here, because this dictionary can also
                        // be filled by CreateLogicalConnection and not only by the second pass.
                        if (string.Compare(source.GetType().Name, "GooseConnectable", StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            if (string.Compare(destination.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                // The IsConnectedTo check avoids a second Connect when a pair was
                                // listed more than once or was already connected.
                                if (!source.IsConnectedTo(((ISignal)destination).ObjectId))
                                    source.Connect(destination);
                            }
                            else
                            {
                                // A destination that is not a Signal is cast to IChannel with as,
                                // and its ObjectId is used for the same duplicate check.
                                if (!source.IsConnectedTo((destination as IChannel).ObjectId))
                                    source.Connect(destination);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
