namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.WPF
{
    /// <summary>
    /// A view model of a wizard page; the wizard handlers keep their pages' view models by page id.
    /// </summary>
    public interface IViewModel
    {
    }
}
