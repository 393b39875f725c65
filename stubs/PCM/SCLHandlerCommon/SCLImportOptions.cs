// Stand-in for the options of the host's SCL import, and its progress event (DRAVEVIO.PCM.SCLHandlerCommon).
using System;

namespace DRAVEVIO.PCM.SCLHandlerCommon
{
    public class SCLImportOptions
    {
        public SCLImportOptions(enumImportType importType, enumTechKeyDesignation techKeyDesignation, enumObjectTypeHandling objectTypeHandling)
        {
            ImportType = importType; TechKeyDesignation = techKeyDesignation; ObjectTypeHandling = objectTypeHandling;
        }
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
    public enum enumImportType { Mixed }
    public enum SCLVersion { v2003, v2006, Edition1, Edition2 }
    public enum enumTechKeyDesignation { OnlyInTimeIndex }
    public enum enumObjectTypeHandling { UseCatalogIfPresent }
}
