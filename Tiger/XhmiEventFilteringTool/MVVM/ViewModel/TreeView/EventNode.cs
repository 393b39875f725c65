/*
 * A leaf of the event tree tied to one event signal. Its check state starts from the signal's
 * visibility, and every check change writes the visibility back to the signal.
 */
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model;

namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.ViewModel.TreeView
{
    /// <summary>
    /// One event: checked means visible on the HMI.
    /// </summary>
    public class EventNode : TreeViewNode
    {
        public EventNode(string name, EventSignal signal) : base(name)
        {
            Signal = signal;
            SetCheckState(signal.Visibility == EventVisibility.Visible);
        }

        public EventSignal Signal { get; private set; }

        public override bool? IsChecked
        {
            get { return base.IsChecked; }
            set
            {
                // A null value, as a three-state checkbox can send, hides the event and is stored
                // as unchecked, so a leaf never shows a mixed state.
                Signal.Visibility = value == true ? EventVisibility.Visible : EventVisibility.Hidden;
                base.IsChecked = value == true;
            }
        }

        /// <summary>
        /// An event has no children to sum up, so the state set directly is kept.
        /// </summary>
        public override void UpdateCheckState()
        {
        }
    }
}
