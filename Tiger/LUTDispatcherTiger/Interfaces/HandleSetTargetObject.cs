/*
 * Callback signature for ITigerWizardHandler.SetTargetObjectChanged, passing one navigator
 * structure object.
 */
using DRAVEVIO.PCM.PCMInterfaces;
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Interfaces
{
   internal delegate void HandleSetTargetObject( IPCMNavigatorStructureObject iedNso );
}
