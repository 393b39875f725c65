using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    public partial class SclEdition
    {
        /// <summary>
        /// Compares the SCL edition of the project with the IED's. When they differ, the message
        /// and both editions are shown under the caption (showDialog) or logged. With
        /// askToContinue the dialog offers Cancel (the default button with defaultToCancel), and
        /// false is returned when it is chosen.
        /// </summary>
        public static bool SclEditionDifferenceCheck(IPCMNavigatorStructureObject nso, string caption, string message, bool askToContinue, bool defaultToCancel, bool showDialog)
        {
            Scl61850Editions pcmSclEdition = nso.GetSclEdition(Of.PCM);
            Scl61850Editions iedSclEdition = nso.GetSclEdition(Of.IED);
            if (iedSclEdition == pcmSclEdition)
                return true;

            string text = (string.IsNullOrEmpty(message) ? "" : message + "\n\n") + "IED:\t" + iedSclEdition + "\nPCM:\t" + pcmSclEdition;
            if (!showDialog)
            {
                new PCMToolMessage(caption + ": " + text.Replace("\n", " ").Replace("\t", " "), Category.Info, "", nso.Caption);
                return true;
            }
            DialogResult result = MessageBox.Show(text, caption, askToContinue ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK,
                MessageBoxIcon.Warning, defaultToCancel ? MessageBoxDefaultButton.Button2 : MessageBoxDefaultButton.Button1);
            return result != DialogResult.Cancel;
        }
    }
}
