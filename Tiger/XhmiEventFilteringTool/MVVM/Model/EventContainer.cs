using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering.TypeData;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model.Utils;

namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model
{
    /// <summary>
    /// The events of one function block, with the categories (outermost first) it is shown under
    /// and its place among its siblings.
    /// </summary>
    public class EventContainer
    {
        public EventContainer(IEventContainerType functionBlockType, IEnumerable<EventSignal> signals,
                              IEnumerable<CategoryContainer> categories, int sortIndex)
        {
            FunctionBlockType = functionBlockType;
            Signals = new List<EventSignal>(signals);
            Categories = new List<CategoryContainer>(categories);
            SortIndex = sortIndex;
        }

        public IEventContainerType FunctionBlockType { get; private set; }
        public IEnumerable<EventSignal> Signals { get; private set; }
        public IEnumerable<CategoryContainer> Categories { get; private set; }
        public int SortIndex { get; private set; }
    }
}
