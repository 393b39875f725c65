/*
 * Delegate type with the same argument order as the UpdateDisplay call.
 */
namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    public delegate void UpdateDisplayDelegate(string caption, string header, string message, int mainCompletionPercentage);
}
