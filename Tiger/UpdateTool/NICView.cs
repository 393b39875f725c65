using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net.Sockets;

/** \addtogroup DDUpdateTool
*@{
*/

namespace DRAVEVIO.FI.Tiger.UpdateTool
{
    /** \brief Class for dealing NIC related matters on the first step.
    *
    */
    public partial class NICView : Form
    {
    }
}

/*@}*/
