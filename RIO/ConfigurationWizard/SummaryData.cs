namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard
{
    /// <summary>Module and channel counts of the order code, shown on the wizard's finish page.</summary>
    public class SummaryData
    {
        public int DigitalInputModules;
        public int DigitalInputChannels;
        public int DigitalOutputModules;
        public int DigitalOutputChannels;
        public int RTDModules;
        public int RTDmAinChannels;
        public int AnalogOutputModules;
        public int mAoutChannels;
        public int SIM8FModules;
        public int SIM4FMODULES;
        public int SCMModules;
        public int SCMChannels;
    }
}
