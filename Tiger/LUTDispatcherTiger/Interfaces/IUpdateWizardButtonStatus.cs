/*
 * Exposes an event through which implementers signal enabling or disabling wizard trailer buttons.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Interfaces
{
   internal interface IUpdateWizardButtonStatus
   {
      event HandleWizardTrailerButtons WizardTrailerButtonHandler;
   }
}
