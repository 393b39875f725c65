/*
 * Saves and loads the event-filtering configuration on a navigator structure object, in the
 * storage format chosen by the DatabaseType given at construction. Saving turns each EventSignal
 * into a DataBaseEvent, holding a type id and a visible flag, inside an EventConfiguration. That
 * configuration is stored as a custom-typed property under EFT_CONFIG. Loading first tries a
 * legacy layout, an id-to-visibility dictionary kept in the tool's property table, then the
 * custom-typed property, and finally falls back to an empty EventConfiguration. A save status flag
 * is kept in the same tool property table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.XhmiEventFiltering;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.Utilities;

namespace DRAVEVIO.FI.Tiger.XhmiEventFilteringTool.MVVM.Model
{
    internal class DataStorage
    {
        private const string EFT_CONFIGURATION = "EFT_CONFIG";
        private readonly IPCMNavigatorStructureObject _nso;
        private readonly DatabaseType _databaseType;

        public DataStorage(IPCMNavigatorStructureObject nso, DatabaseType type)
        {
            _nso = nso;
            _databaseType = type;
        }

        public void SaveToDatabase(IEnumerable<EventSignal> events)
        {
            // With None, saving does nothing, while loading with None throws. Any other unhandled
            // enum value throws ArgumentOutOfRangeException.
            switch (_databaseType)
            {
                case DatabaseType.None:
                    break;
                case DatabaseType.XmlToByte:
                    SaveXmlBytesToDataBase(events);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SaveXmlBytesToDataBase(IEnumerable<EventSignal> events)
        {
            var eventConfiguration = CreatEventConfiguration(events);
            _nso.SetCustomTypeDSOProperty(EFT_CONFIGURATION, eventConfiguration);
        }

        private static EventConfiguration CreatEventConfiguration(IEnumerable<EventSignal> events)
        {
            var eventConfiguration = new EventConfiguration();
            
            // Select is lazy, so the projection runs while the foreach below enumerates it. An
            // event counts as visible only when its Visibility equals Visible; every other value
            // is stored as hidden.
            var dataBaseEvents = events.Select(eventSignal => new DataBaseEvent
            {                
                Id = eventSignal.SignalType.TypeId,
                IsVisible = eventSignal.Visibility == EventVisibility.Visible
            });

            foreach (var dataBaseEvent in dataBaseEvents)
            {
                eventConfiguration.AddDataBaseEvent(dataBaseEvent);
            }
            return eventConfiguration;
        }

        public bool SaveStatus
        {
            get
            {
                // The value comes back untyped. The as bool? cast yields null when that value is
                // null or not a bool, so either case reads as false.
                bool? saveStatus =
                    _nso.Dso.GetPropertyValue(ToolConstants.SaveStatusProperty,
                                              ToolConstants.ToolName) as bool?;
                return saveStatus.HasValue && saveStatus.Value;
            }
            set
            {
                bool? status = value;
                _nso.Dso.AddValueToPropertyTable(ToolConstants.ToolName, ToolConstants.SaveStatusProperty,
                                                 status);
            }
        }

        private void DeleteFileIfExists(string filepath)
        {
            if (System.IO.File.Exists(filepath))
            {
                System.IO.File.Delete(filepath);
            }
        }

        public EventConfiguration LoadFromDatabase()
        {
            EventConfiguration eventConfiguration;
            switch (_databaseType)
            {
                case DatabaseType.None:
                    throw new InvalidOperationException("Database type not set for DataStorage class instance.");
                case DatabaseType.XmlToByte:
                    eventConfiguration = LoadByteFromDataBase();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return eventConfiguration;
        }

        private EventConfiguration LoadByteFromDataBase()
        {
            // The legacy loader comes first and returns null when the tool table already holds an
            // EFT_CONFIG property, which lets the newer loader run. If both loaders return null,
            // the caller still gets an empty configuration rather than null.
            return _loadLegacyConfiguration(_nso) ?? _loadConfiguration(_nso) ?? new EventConfiguration();
        }

        private static EventConfiguration _loadConfiguration(IPCMNavigatorStructureObject iedNso)
        {
            try
            {
                // Any exception from this read produces a Debug-category PCMToolMessage with the
                // message and stack trace. The method then returns null, so the caller can fall
                // back to an empty configuration.
                return iedNso.GetCustomTypeDSOProperty<EventConfiguration>(EFT_CONFIGURATION);
            }
            catch (Exception e)
            {
                new PCMToolMessage(
                    string.Format("Failed to get the EFT configuration from PDS, returning default configuration. {0} {1}.", e.Message, e.StackTrace), 
                    Category.Debug);
                return null;
            }
        }

        private static EventConfiguration _loadLegacyConfiguration(IPCMNavigatorStructureObject iedNso)
        {
            // Legacy data is considered only when the tool's property table exists and does not
            // yet hold EFT_CONFIG.
            if (!iedNso.Dso.HasPropertyTable(ToolConstants.ToolName) ||
                iedNso.Dso.HasProperty(EFT_CONFIGURATION, ToolConstants.ToolName))
            {
                return null;
            }

            var eftConfiguration = new Dictionary<string, bool>();
            int counter = 0;
            // Scans every property in the tool table and keeps each value that is a
            // Dictionary<string, bool>. Only the last match is kept, and counter records how many
            // matched.
            foreach (
                DRAVEVIO.PCM.Data.PropertySpec property in
                    iedNso.Dso.GetPropertyTable(ToolConstants.ToolName).Properties)
            {
                var propertyValue =
                    iedNso.Dso.GetPropertyValue(property.Name, ToolConstants.ToolName) as Dictionary<string, bool>;
                if (propertyValue != null)
                {
                    eftConfiguration = propertyValue;
                    counter++;
                }
            }

            // When two or more dictionaries match, an error naming the object's caption is raised
            // and null is returned, so the custom property is tried next. When none match,
            // eftConfiguration stays the empty dictionary. An empty, non-null configuration is
            // then returned, and the custom property is not read.
            if (counter > 1)
            {
                new PCMToolMessage(Resources.TooManyConfigurations, Category.Error, string.Empty, iedNso.Caption);
                return null;
            }

            var legacyEventConfiguration = new EventConfiguration();
            // Each key becomes an event id and its value the visible flag, so a dictionary holding
            // "X" mapped to true yields one visible event with id X.
            foreach (var keyValuePair in eftConfiguration)
            {
                legacyEventConfiguration.AddDataBaseEvent(new DataBaseEvent{Id= keyValuePair.Key, IsVisible = keyValuePair.Value});
            }
            return legacyEventConfiguration;
        }
    }
}
