/*
 * Button identifiers plus a callback that enables or disables one wizard trailer button.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Interfaces
{
   public enum WizardButtons { Next, Back, Finish, Cancel }
   public delegate void HandleWizardTrailerButtons( WizardButtons buttonType, bool enable );
}
