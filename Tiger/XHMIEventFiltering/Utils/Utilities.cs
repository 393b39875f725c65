using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.XHMIEventFiltering.Utils
{
    /// <summary>
    /// The visibility field of an event map in the IED's HMI configuration (the first field of
    /// a map's value): "1" shows the event, any other value hides it.
    /// </summary>
    internal static class Utilities
    {
        internal static EventVisibility GetVisibility(string field)
        {
            return field.Trim() == "1" ? EventVisibility.Visible : EventVisibility.Hidden;
        }

        internal static string GetVisibilityMapping(EventVisibility visibility)
        {
            return visibility == EventVisibility.Visible ? "1" : "0";
        }
    }
}
