/*
 * Removes function blocks from a configuration during a composition update, and prunes glue-logic
 * blocks that are left without connections. RemoveFunctionsForCompositionUpdate first drops names
 * that appear in both the create and remove lists. It then walks the function blocks of every
 * application and strips connections before removing each block whose type name, or type name plus
 * instance number, is still listed for removal. RemoveUnusedGlueLogicsInCUT gathers blocks from
 * the POUs named by a constant and removes those with an unconnected input or output side. It then
 * follows each removed block's output targets through VerifyUnusedGlueLogicFunctions, so OR4, AND4
 * and NOT blocks left dangling are removed in turn. Errors are caught and reported as
 * PCMToolMessage entries instead of being thrown.
 */
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using System.Windows.Forms;
using System.Data;
using System.Xml.Linq;
using System.ComponentModel;

using System.Resources;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        /// <summary>
        /// Returns true only when the whole removal pass finishes, and false when any exception is
        /// caught. Both lists are changed in place, so the caller sees the pruned lists afterwards.
        /// </summary>
        public Boolean RemoveFunctionsForCompositionUpdate(IPCMNavigatorStructureObject nso, List<String> SystemFuncToCreateList, List<String> SystemFuncToRemoveList)
        {
            IFunctionBlock[] functions = null;
            IPCMConfigurationDataServer configurationDataService = null;
            IApplication[] applications = null;
            IApplication runnerApplication = null;
            ICDSTypeSystem cdsTypeSystem = null;

            String moduleToRemove = String.Empty;
            Boolean isUpdateSuccess = false;

            try
            {
                // In debug mode the mandatory functions are created before any removal happens.
                if (nso.Kernel.DebugModeEnabled)
                {
                    CreateMandatoryFunctions(nso);
                }

                List<String> conversionFunList = GetConversionFunctions(GetADFilePath(nso));

                // The service is looked up by name and cast with "as". If the result is not that
                // interface, the next line throws, the catch below handles it, and the method
                // returns false.
                configurationDataService = nso.Kernel.GetServiceTool(
                        "ConfigurationDataServer") as IPCMConfigurationDataServer;
                applications = configurationDataService.GetRootIEDObject(nso).Applications;

                // Walks backwards so that removing entries from SystemFuncToRemoveList does not
                // shift entries not yet visited. Example: remove list [A, B] and create list [B].
                // At i = 1, B is in both lists and is taken out of each, leaving remove [A] and
                // create [].
                for (var i = SystemFuncToRemoveList.Count - 1; i >= 0; i--)
                {
                    moduleToRemove = SystemFuncToRemoveList[i];
                    
                    if ((SystemFuncToCreateList.Contains(moduleToRemove)))
                    {
                        SystemFuncToCreateList.Remove(moduleToRemove);
                        SystemFuncToRemoveList.Remove(moduleToRemove);
                    }
                }


                cdsTypeSystem = configurationDataService.GetCDSTypeSystem(nso);

                // An empty applications array throws here, and the catch turns that into a false
                // result.
                runnerApplication = applications[0];
                foreach (IApplication application in applications)
                {
                    // The root object is fetched again for each application, and its functions are
                    // read per application.
                    functions = configurationDataService.GetRootIEDObject(nso).GetFunctions(application);

                    foreach (IFunctionBlock function in functions)
                    {
                        // A block matches in one of two ways. Either its exact internal type name
                        // is listed, or its type name has no dot and type name + "." + instance
                        // number is listed. Example: type "TRIP" with instance 2 matches the entry
                        // "TRIP.2". A type name that contains a dot matches only by its exact
                        // name.
                        if (SystemFuncToRemoveList.Contains(
                            ((ICDSTypeDescriptor)function.GetTypeDescriptor()).InternalTypeName))
                        {
                            // Input/output connections are cleared before the block is taken out
                            // of its POU.
                            RemoveFunctionBlockConnections(function);
                            function.POU.RemoveFunctionBlock(function);
                        }
                        else if (!((ICDSTypeDescriptor)function.GetTypeDescriptor()).InternalTypeName.Contains("."))
                        {
                            if (SystemFuncToRemoveList.Contains(((ICDSTypeDescriptor)function.GetTypeDescriptor()).InternalTypeName + "." + function.InstanceNumber))
                            {
                                RemoveFunctionBlockConnections(function);
                                function.POU.RemoveFunctionBlock(function);
                            }
                        }
                    }
                }                
                isUpdateSuccess = true;
            }
            catch (Exception exception)
            {
                // The resource text and the exception message are joined and logged in the Error
                // category.
                new PCMToolMessage(string.Format("{0}", Dyn_ConPackUtilities.FailedUpdatingFuncBlocksUsingCUT) + " : " + exception.Message, Utility.Logging.Category.Error);
                isUpdateSuccess = false;
            }

            return isUpdateSuccess;
        }

        /// <summary>
        /// Works in two passes. The first pass removes every glue block that has output signals but
        /// an unconnected input or output side, and records it in islandedFunctions. The second
        /// pass rechecks the remaining blocks and cascades each removal to downstream blocks.
        /// </summary>
        private void RemoveUnusedGlueLogicsInCUT(IPCMNavigatorStructureObject nso)
        {
            try
            {
                List<IFunctionBlock> glueLogicFunctions = GetGlueLogicFunctionsFromApp(nso);

                new PCMToolMessage("Number of Glue Logics Available :" + glueLogicFunctions.Count.ToString(), Utility.Logging.Category.Inspection);

                List<IFunctionBlock> islandedFunctions = new List<IFunctionBlock>();
                foreach (IFunctionBlock glueLogicIsland in glueLogicFunctions)
                {
                    if (glueLogicIsland.GetSignals(Direction.Output) != null)
                    {
                        // The test uses OR, so a block connected on only one side still counts as
                        // unused and is removed.
                        if ((!IsSignalConnected(glueLogicIsland, Direction.Output) || !IsSignalConnected(glueLogicIsland, Direction.Input)))
                        {
                            DisconnectAllConnections(glueLogicIsland);
                            islandedFunctions.Add(glueLogicIsland);
                            glueLogicIsland.POU.RemoveFunctionBlock(glueLogicIsland);
                            new PCMToolMessage("Removed the Unused Function :" + glueLogicIsland.Name + "." + glueLogicIsland.InstanceNumber, Utility.Logging.Category.Inspection);

                        }
                    }
                }
                // The list is read again so that blocks removed in the first pass no longer
                // appear.
                glueLogicFunctions = GetGlueLogicFunctionsFromApp(nso);

                new PCMToolMessage("Number of Glue Logics Available After Filter:" + glueLogicFunctions.Count.ToString(), Utility.Logging.Category.Inspection);
                
                foreach (IFunctionBlock glueLogicFunction in glueLogicFunctions)
                {
                    // The list is queried afresh on every iteration. A block already removed by
                    // the recursive cascade of an earlier iteration is therefore skipped, as are
                    // the blocks removed in the first pass.
                    if (islandedFunctions.Contains(glueLogicFunction) || !GetGlueLogicFunctionsFromApp(nso).Contains(glueLogicFunction))
                    {
                        continue;
                    }
                    // The second pass requires non-null input signals, while the first pass
                    // checked output signals.
                    if (glueLogicFunction != null && (glueLogicFunction.GetSignals(Direction.Input) != null))
                    {
                        if ((!IsSignalConnected(glueLogicFunction, Direction.Input) || !IsSignalConnected(glueLogicFunction, Direction.Output)))
                        {
                            IConnectableObject[] glueLogicTargetObj = null;

                            // Only the targets of the first output signal are captured. They are
                            // read before DisconnectAll, because after disconnection they can no
                            // longer be obtained from the signal.
                            if ((glueLogicFunction.GetSignals(Direction.Output) != null) && (glueLogicFunction.GetSignals(Direction.Output).Count() > 0) && glueLogicFunction.GetSignals(Direction.Output)[0] != null)
                            {
                                ISignal glueLogicSignal = glueLogicFunction.GetSignals(Direction.Output)[0];

                                if (glueLogicSignal is IConnectableObject)
                                {
                                    glueLogicTargetObj = (glueLogicSignal as IConnectableObject).GetTargetObjects();
                                    (glueLogicSignal as IConnectableObject).DisconnectAll();
                                }
                            }
                            DisconnectAllConnections(glueLogicFunction);
                            new PCMToolMessage("Removed the Unused Function :" + glueLogicFunction.Name + "." + glueLogicFunction.InstanceNumber, Utility.Logging.Category.Inspection);
                            glueLogicFunction.POU.RemoveFunctionBlock(glueLogicFunction);

                            
                            // Downstream blocks that fed only from this one may now be
                            // unconnected, so they are checked and removed recursively.
                            if (glueLogicTargetObj != null)
                            {
                                 VerifyUnusedGlueLogicFunctions(glueLogicTargetObj);
                            }                                
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures are logged in the Inspection category and not rethrown, so the caller
                // continues.
                new PCMToolMessage("Erron in Removing the Glue Logic Functions :" + exception.Message, Utility.Logging.Category.Inspection);                
            }
        }

        /// <summary>
        /// Collects all function blocks from every POU whose name equals the constant, ignoring
        /// case, across all tasks of all applications. The service lookup sits outside the try, so
        /// failures there reach the caller. A failure inside the loop returns the blocks gathered
        /// up to that point.
        /// </summary>
        private List<IFunctionBlock> GetGlueLogicFunctionsFromApp(IPCMNavigatorStructureObject nso)
        {
            List<IFunctionBlock> glueLogicFunctions = new List<IFunctionBlock>();
            
            IPCMConfigurationDataServer configurationDataService = null;
            IApplication[] applications = null;

            configurationDataService = nso.Kernel.GetServiceTool(
                    "ConfigurationDataServer") as IPCMConfigurationDataServer;
            applications = configurationDataService.GetRootIEDObject(nso).Applications;

            try
            {
                foreach (IApplication application in applications)
                {
                    foreach (ITask task in application.Tasks)
                    {
                        foreach (IProgramOrganizationalUnit POU in task.POUs)
                        {
                            if (POU.Name.Equals(MAGIC_LOGIC_POU_NUMBER, StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (POU.FunctionBlocks != null)
                                {
                                    glueLogicFunctions.AddRange(POU.FunctionBlocks);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                new PCMToolMessage("Erron in Getting the Glue Logic Functions :" + exception.Message, Utility.Logging.Category.Inspection);
            }
            return glueLogicFunctions;
        }

        private void VerifyUnusedGlueLogicFunctions(IConnectableObject[] targets)
        {
            try
            {
                if (targets != null)
                {
                    // Keeps only targets that are signals owned by a block whose type name starts
                    // with OR4, AND4 or NOT, and maps each of them to its owning block. Example: a
                    // target signal on an AND4x block passes, while one on a TIMER block is
                    // dropped.
                    IEnumerable<IFunctionBlock> targetObjs = targets.Where(signal => (signal is ISignal) && (((signal as ISignal).FBlock.GetTypeDescriptor() as ICDSTypeDescriptor).InternalTypeName.StartsWith("OR4") || ((signal as ISignal).FBlock.GetTypeDescriptor() as ICDSTypeDescriptor).InternalTypeName.StartsWith("AND4") || ((signal as ISignal).FBlock.GetTypeDescriptor() as ICDSTypeDescriptor).InternalTypeName.StartsWith("NOT")))
                                                       .Select(x => (x as ISignal).FBlock);

                    if (targetObjs != null)
                    {
                        foreach (IFunctionBlock glueLogicFunction in targetObjs)
                        {
                            // The targets variable is reused to hold this block's own downstream
                            // targets. It is reset to null so that a block without a connectable
                            // first output passes null to the recursive call, which then stops.
                            targets = null;
                            if ((!IsSignalConnected(glueLogicFunction, Direction.Input) || !IsSignalConnected(glueLogicFunction, Direction.Output)))
                            {
                                if (glueLogicFunction.GetSignals(Direction.Output) != null)
                                {
                                    if (glueLogicFunction.GetSignals(Direction.Output).Count() > 0 && glueLogicFunction.GetSignals(Direction.Output)[0] != null && glueLogicFunction.GetSignals(Direction.Output)[0] is IConnectableObject)
                                    {
                                        ISignal glueLogicSignal = glueLogicFunction.GetSignals(Direction.Output)[0];
                                        // The targets are read before DisconnectAll clears the
                                        // links they come from.
                                        targets = (glueLogicSignal as IConnectableObject).GetTargetObjects();
                                        (glueLogicSignal as IConnectableObject).DisconnectAll();
                                    }
                                }
                                DisconnectAllConnections(glueLogicFunction);
                                // The block is disconnected before it is removed from its POU, the
                                // same order used elsewhere in this class.
                                glueLogicFunction.POU.RemoveFunctionBlock(glueLogicFunction);
                                
                                
                                new PCMToolMessage("Added the Target Function to Remove :" + glueLogicFunction.Name + "." + glueLogicFunction.InstanceNumber, Utility.Logging.Category.Inspection);
                                // Recurses along the chain of downstream blocks, so the depth
                                // grows with the length of a chain of gates. Example: NOT feeding
                                // AND4 feeding OR4, each left unconnected in turn, gives three
                                // nested calls before a null target list ends the chain.
                                VerifyUnusedGlueLogicFunctions(targets);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                new PCMToolMessage("Erron in Verification of Unused Glue Logic Functions :" + exception.Message, Utility.Logging.Category.Inspection);
            }
        }

        /// <summary>
        /// Returns true as soon as any signal in the given direction is connectable and connected.
        /// A null or empty signal list, or an exception while checking, yields false.
        /// </summary>
        private Boolean IsSignalConnected(IFunctionBlock fb, Direction direction)
        {
            ISignal[] signalList = fb.GetSignals(direction);
            Boolean isConnected = false;
            try
            {
                if (signalList != null)
                {
                    foreach (ISignal signal in signalList)
                    {
                        if (signal is IConnectableObject)
                        {
                            if ((signal as IConnectableObject).IsConnected())
                            {
                                isConnected = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                new PCMToolMessage("Error in Disconnecting Connections for Function : " + fb.Name + "_" + fb.InstanceNumber + " : " + exception.Message, Utility.Logging.Category.Inspection);
            }

            return isConnected;
        }

        /// <summary>
        /// Works in two steps. First it detaches the block from its source objects that are
        /// worksheets. Then it calls DisconnectAll on each connected signal in the input/output
        /// direction.
        /// </summary>
        private void DisconnectAllConnections(IFunctionBlock fb)
        {
            try
            {
                // The cast throws if the block is not connectable. The catch then logs the error,
                // and the signal step below is skipped.
                IConnectableObject fbConnObject = (IConnectableObject)fb;

                if (fbConnObject != null)
                {
                    IConnectableObject[] sourceObjs = fbConnObject.GetSourceObjects();
                    
                    if (sourceObjs != null && sourceObjs.Count() > 0)
                    {
                        // Only sources that are worksheets are disconnected; sources of any other
                        // kind stay linked.
                        sourceObjs.Where(connObject => connObject is IWorksheet).ForEach(connObject => connObject.Disconnect(fbConnObject));

                    }
                }

                ISignal[] inoutSignalList = fb.GetSignals(Direction.InputOutput);
                // Signals that are not connectable, or not currently connected, are left
                // untouched.
                if (inoutSignalList != null && inoutSignalList.Count() > 0)
                {
                    foreach (ISignal toDisconnect in inoutSignalList)
                    {
                        if (toDisconnect is IConnectableObject)
                        {
                            if ((toDisconnect as IConnectableObject).IsConnected())
                            {
                                (toDisconnect as IConnectableObject).DisconnectAll();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                new PCMToolMessage("Error in Disconnecting Connections for Function : " + fb.Name + "_" + fb.InstanceNumber + " : " + exception.Message, Utility.Logging.Category.Inspection);
            }
        }


        /// <summary>
        /// Returns silently for a null block, a null type descriptor or an empty internal type
        /// name. Otherwise it disconnects only the connected signals in the input/output direction.
        /// </summary>
        private void RemoveFunctionBlockConnections(IFunctionBlock moduleToRemove)
        {
            if (moduleToRemove == null || moduleToRemove.GetTypeDescriptor() == null || String.IsNullOrEmpty(((ICDSTypeDescriptor)moduleToRemove.GetTypeDescriptor()).InternalTypeName))
                return;

            try
            {
                ISignal[] inoutSignalList = moduleToRemove.GetSignals(Direction.InputOutput);
                if (inoutSignalList != null)
                {
                    foreach (ISignal toDisconnect in inoutSignalList)
                    {
                        if (toDisconnect is IConnectableObject)
                        {
                            if ((toDisconnect as IConnectableObject).IsConnected())
                            {
                                (toDisconnect as IConnectableObject).DisconnectAll();
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // The guard at the top ensures the type name read here is not empty when the
                // message is built.
                new PCMToolMessage("Failed to Remove the Connections for function block during CUT : " +
                    ((ICDSTypeDescriptor)moduleToRemove.GetTypeDescriptor()).InternalTypeName + " : " + error.Message, Utility.Logging.Category.Inspection);
                return;
            }
        }

        /// <summary>
        /// The hardware counterpart of RemoveFunctionBlockConnections. It follows the same guard
        /// and catch pattern, but disconnects the channels in the input/output direction instead of
        /// signals.
        /// </summary>
        private void RemoveHardwareModuleConnections(IHardwareModule moduleToRemove)
        {
            if (moduleToRemove == null || moduleToRemove.GetTypeDescriptor() == null || String.IsNullOrEmpty(((ICDSTypeDescriptor)moduleToRemove.GetTypeDescriptor()).InternalTypeName))
                return;

            try
            {
                IChannel[] inoutSignalList = moduleToRemove.GetChannels(Direction.InputOutput);

                if (inoutSignalList != null)
                {
                    foreach (IChannel toDisconnect in inoutSignalList)
                    {
                        if (toDisconnect is IConnectableObject)
                        {
                            if ((toDisconnect as IConnectableObject).IsConnected())
                            {
                                (toDisconnect as IConnectableObject).DisconnectAll();
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // The internal type name is safe to read here because the guard above already
                // checked it.
                new PCMToolMessage("Failed to Remove the Connections for function block during CUT : " +
                    ((ICDSTypeDescriptor)moduleToRemove.GetTypeDescriptor()).InternalTypeName + " : " + error.Message, Utility.Logging.Category.Inspection);
                return;
            }
        }
    }
}
