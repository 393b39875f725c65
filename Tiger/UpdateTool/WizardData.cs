using DRAVEVIO.PCM.PCMInterfaces;
using System.Windows.Forms;


/** \addtogroup DDUpdateTool
*@{
*/
namespace DRAVEVIO.FI.Tiger.UpdateTool

{
     /*! \file
    *  Wizard data holding class that wraps the update tool object and the current wizard state.
    *  This is used by the wizard to get around the lack of support for passing parameters to forms/restoring form state.
    */

    
    /** \brief Wizard data holding class that wraps the update tool object and the current wizard state.
    *
    */
    public class WizardData
    {
        public WizardData(UpdateTool ut)
        {
            tool = ut;
        }

        /// <summary>
        /// Steps run 1 to 4; Cancel is 99, outside that range. FormToShow starts at 0, which names
        /// no member, until set.
        /// </summary>
        public enum wizardForms{ FirstStep = 1, SecondStep = 2, ThirdStep = 3, FourthStep = 4, Cancel = 99}
        UpdateTool tool;
        /** \brief UpdateTool object
        *
        */
        public UpdateTool UpdateTool
        {
            get { return tool; }
        }
        wizardForms formToShow;
        /** \brief Current wizard form
        *
        */
        public wizardForms FormToShow
        {
            get { return formToShow; }
            set { formToShow = value; }
        }

        /// <summary>
        /// Point is a struct, so the getter returns a copy; assign a whole Point to move the stored
        /// location.
        /// </summary>
        System.Drawing.Point wizardLocation;
        /** \brief Wizard location on screen
        *
        */
        public System.Drawing.Point WizardLocation
        {
            get { return wizardLocation; }
            set { wizardLocation = value; }
        }
    }
}
/*@}*/
