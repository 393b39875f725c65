/*
 * Picks the FTP client for a navigator node: PCMFtpClient when the node supports the newer PCM
 * features, otherwise RIOFtpClient, each built with the given resource manager.
 */
using System.Resources;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.FTPHelper
{
    class FTPFactory
    {
        public static IFtpHelper GetFtpHelper(IPCMNavigatorStructureObject nso, ResourceManager resourceManager)
        {
            IFtpHelper ftpHelper;

            if (ConPackUtilitiesRIO.IsNewPCMFeaturesSupported(nso))
            {
                ftpHelper = new PCMFtpClient(resourceManager);
            }
            else
            {
                ftpHelper = new RIOFtpClient(resourceManager);
            }

            return ftpHelper;
        }
    }
}
