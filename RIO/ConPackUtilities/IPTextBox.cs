using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>Text box for a dotted IPv4 address (address, subnet mask, gateway) in IEDIPSetter.</summary>
    public class IPTextBox : TextBox
    {
        public IPTextBox()
        {
            MaxLength = 15;
        }
    }
}
