/*
 * Carries an update's progress percentage, status and message from the code raising the event to
 * its handlers; the constructor sets all three, and they are read-only afterwards.
 */
using System;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    //##### EventArgs:
    public class UpdateEventEventArgs : EventArgs
    {
        private UpdateStatus _status;
        private string _message = "";
        private int _perc = 0;

        /// <summary>
        /// The percentage is stored as given, with no range check.
        /// </summary>
        public UpdateEventEventArgs(Int32 percentage, UpdateStatus status, string message)
        {
            _perc = percentage;
            _status = status;
            _message = message;
        }



        public Int32 Percentage
        {
            get { return _perc; }
        }

        public UpdateStatus Status
        {
            get { return _status; }
        }

        public string Message
        {
            get { return _message; }
        }

        /// <summary>
        /// Members start at 1, so a default UpdateStatus of 0 matches none of them.
        /// </summary>
        public enum UpdateStatus : int
        {
            OK = 1,
            Failed = 2,
            Completed = 3,
        }

       
    }
}
