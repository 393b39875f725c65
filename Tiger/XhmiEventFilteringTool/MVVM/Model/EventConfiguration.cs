using System.Collections.Generic;

namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model
{
    /// <summary>
    /// The stored event visibility of one IED: one entry per event type id.
    /// </summary>
    public class EventConfiguration
    {
        public List<DataBaseEvent> Events { get; set; } = new List<DataBaseEvent>();

        public void AddDataBaseEvent(DataBaseEvent dataBaseEvent)
        {
            Events.Add(dataBaseEvent);
        }
    }

    /// <summary>
    /// Stored visibility of one event type.
    /// </summary>
    public class DataBaseEvent
    {
        public string Id { get; set; }
        public bool IsVisible { get; set; }
    }
}
