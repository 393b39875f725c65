/*
 * Raises an event that names one trailer button, Next, Back, Finish or Cancel, and says whether to
 * enable it.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Interfaces
{
    public enum WizardButtons
    {
        Next = 0,
        Back = 1,
        Finish = 2,
        Cancel = 3
    }

    public delegate void HandleWizardTrailerButtons(WizardButtons buttonType, bool enable);
    internal interface IUpdateWizardButtonStatus
    {
        event HandleWizardTrailerButtons WizardTrailerButtonHandler;
    }
}
