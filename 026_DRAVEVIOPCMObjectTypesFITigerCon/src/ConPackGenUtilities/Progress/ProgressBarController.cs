namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackGenUtilities.Progress
{
    /// <summary>
    /// The progress bar a Tiger wizard handler shows while it works (no member is used by the code built).
    /// </summary>
    public class ProgressBarController
    {
    }
}
