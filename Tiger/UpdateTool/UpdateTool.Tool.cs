/** \addtogroup DDUpdateTool
*@{
*/
namespace DRAVEVIO.FI.Tiger.UpdateTool
{
    /** \brief The update tool object the wizard steps share through WizardData.
    *  Absent from the package's sources; its callers use no member of it.
    */
    public class UpdateTool
    {
    }

    /** \brief A file of the IED's image list (IEDIdentity.extraFiles); no member of it is used.
    */
    public class TigerFile
    {
    }
}
/*@}*/
