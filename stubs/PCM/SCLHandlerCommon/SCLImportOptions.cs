// Stand-in for the options of the host's SCL import and export, and the import's progress event
// (DRAVEVIO.PCM.SCLHandlerCommon, an assembly of that name: the packages load it by name).
using System;

namespace DRAVEVIO.PCM.SCLHandlerCommon
{
    public class SCLImportOptions
    {
        public SCLImportOptions(enumImportType importType, enumTechKeyDesignation techKeyDesignation, enumObjectTypeHandling objectTypeHandling)
        {
            ImportType = importType; TechKeyDesignation = techKeyDesignation; ObjectTypeHandling = objectTypeHandling;
        }
        public SCLImportOptions(enumImportType importType, enumTechKeyDesignation techKeyDesignation, enumObjectTypeHandling objectTypeHandling,
            string accessPoint, bool keepExisting, bool showDialog) : this(importType, techKeyDesignation, objectTypeHandling)
        {
            AccessPoint = accessPoint; KeepExisting = keepExisting; ShowDialog = showDialog;
        }
        public string AccessPoint { get; }
        public bool KeepExisting { get; }
        public bool ShowDialog { get; }
        public enumImportType ImportType { get; }
        public enumTechKeyDesignation TechKeyDesignation { get; }
        public enumObjectTypeHandling ObjectTypeHandling { get; }
    }
    public class SCLProgressEventArgs : EventArgs
    {
        public SCLProgressEventArgs(int currentStep, int maxSteps) { CurrentStep = currentStep; MaxSteps = maxSteps; }
        public int CurrentStep { get; }
        public int MaxSteps { get; }
    }
    public class SCLExportOptions
    {
        public SCLExportOptions(SCLObjectNaming naming, bool exportPrivates, bool exportHistory, bool exportCommunication, bool exportDataTypeTemplates)
        {
            Naming = naming; ExportPrivates = exportPrivates; ExportHistory = exportHistory; ExportCommunication = exportCommunication;
            ExportDataTypeTemplates = exportDataTypeTemplates;
        }
        public SCLExportOptions(SCLObjectNaming naming, bool exportPrivates, bool exportHistory, bool exportCommunication, bool exportDataTypeTemplates, SCLVersion Edition_2_Support)
            : this(naming, exportPrivates, exportHistory, exportCommunication, exportDataTypeTemplates)
        {
            Version = Edition_2_Support;
        }
        public SCLObjectNaming Naming { get; }
        public bool ExportPrivates { get; }
        public bool ExportHistory { get; }
        public bool ExportCommunication { get; }
        public bool ExportDataTypeTemplates { get; }
        public SCLVersion Version { get; }
    }
    public enum SCLObjectNaming { TechnicalKey, PCMTechnicalKey, BusinessOriented }
    public enum enumImportType { Mixed, Update, Partial }
    public enum SCLVersion { v2003, v2006, Edition1, Edition2 }
    public enum enumTechKeyDesignation { OnlyInTimeIndex, UseSCLNames, Host }
    public enum enumObjectTypeHandling { UseCatalogIfPresent, DontImportUnknown, ProceedWithoutErrors }
}
