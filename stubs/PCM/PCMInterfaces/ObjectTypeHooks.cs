// Stand-in for the PCM host's object type hooks and services (DRAVEVIO.PCM.PCMInterfaces): what an object type answers
// when the host changes, creates or opens objects and projects, and asks it for texts, cultures, protocols, documents
// and the connection state of an IED.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    public enum HookPhase { PRE, POST }

    public interface IPCMStructureHooks
    {
        void PropertyChange(string tableName, string propertyName, object oldPropertyValue, object newPropertyValue, IPCMNavigatorStructureObject selectedNso);
        void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, HookPhase phase);
        void InitializePropertyAttributes(IDataStructureObject dso, IPCMObjectType objectType);
    }

    public interface IPCMProjectHooks
    {
        void ProjectOpen(string serverName, string projectName, string projectGuidValue, HookPhase phase);
    }

    public interface IPCMLanguageMappingBroker
    {
        Hashtable GetCommunicationEventDescriptions(CultureInfo culture, string standard);
        ArrayList GetSupportedCultures();
    }

    public interface IPCMLocalization
    {
        string GetString(string name, CultureInfo currentCulture, Terminology symbolStandard);
    }

    public interface IPCMLocalization_v2 : IPCMLocalization
    {
        List<PCMCultureInfo> GetSupportedCultures();
    }

    public interface IPCMLocalization_v3 : IPCMLocalization_v2
    {
        string GetString(string name, CultureInfo currentCulture, Terminology symbolStandard, IPCMNavigatorStructureObject iedNso);
        List<PCMCultureInfo> GetSupportedCultures(IPCMNavigatorStructureObject iedNso);
    }

    public interface IPCMIEDConnectionStatus
    {
        bool GetConnectionStatus(IPCMNavigatorStructureObject nso);
        IEDHealthStatus GetIEDHealth(IPCMNavigatorStructureObject nso);
    }

    public interface IPCMCommunicationMode_v2
    {
        PCMProtocolDefinition_v2[] SupportedProtocols { get; }
    }

    public interface IPCMDocumentViewer
    {
        PCMDocumentVerbCollection GetDocumentVerbs(IPCMNavigatorStructureObject nso);
    }

    /// <summary>A document the host offers to open for an object: its menu text and the file (or command) it opens.</summary>
    public class PCMDocumentVerb
    {
        public PCMDocumentVerb(string text, string path) { Text = text; Path = path; }
        public string Text { get; }
        public string Path { get; }
    }

    public class PCMDocumentVerbCollection : List<PCMDocumentVerb> { }

    /// <summary>Marks an object type property whose content the host appends to (e.g. the object tools).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PCMPropertyAppendContentAttribute : Attribute
    {
        public PCMPropertyAppendContentAttribute(bool append) { Append = append; }
        public bool Append { get; }
    }
}
