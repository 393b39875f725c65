/*
 * Lists the FTP security modes that FTPMode stores per IED object.
 */
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.FTPHelper
{
    public enum FTPSecurityMode
    {
        Automatic,
        Explicit,
        Implicit,        
        None
    }
}
