using System.IO;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Locates the configuration files of the IED that owns a navigator object: its output SCL
    /// (the application design file, which also holds the commonSA and tACT descriptions) and
    /// the package's temporary guid storage.
    /// </summary>
    public class ConfigurationFileManager
    {
        private readonly IPCMNavigatorStructureObject _nso;

        public ConfigurationFileManager(IPCMNavigatorStructureObject nso)
        {
            _nso = nso;
        }

        public string GetConfigurationFilePath(ConfigurationFile configurationFile)
        {
            switch (configurationFile)
            {
                case ConfigurationFile.TempGuids:
                    return Path.Combine(Directory.GetParent(ConPackUtilities.GetDescriptionFileDirectory(_nso)).FullName, Constants.ACT, Constants.TempGuidStorageFile);
                default:
                    return ConPackUtilities.GetADFilePath(_nso);
            }
        }
    }
}
