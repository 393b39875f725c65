/*
 * Carries progress reports (percentage, status, message) as event arguments, keeps identifying
 * names for a connectable object, and flattens an exception chain into one text.
 * UpdateEventEventArgs is filled once by its constructor and read through getters only.
 * Helper.GetInnerErrors walks from an exception down through its InnerException links and joins
 * each non-empty message.
 */
using System;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using System.Windows.Forms;
using System.Diagnostics;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Arguments for the Update Event.
    /// </summary>
    public class UpdateEventEventArgs : EventArgs
    {
        /// <summary>
        /// All three fields are set only by the constructor and have no setters, so the arguments
        /// cannot change after construction.
        /// </summary>
        private UpdateStatus _status;
        private string _message;
        private int _perc = 0;

        /// <summary>
        /// Constructor for the event arguments.
        /// </summary>
        /// <param name="percentage">The progress in percent</param>
        /// <param name="status">The update status</param>
        /// <param name="message">The message</param>
        public UpdateEventEventArgs(int percentage, UpdateStatus status, string message)
        {
            _perc = percentage;
            _status = status;
            _message = message;
        }
        /// <summary>
        /// Done and UploadCompleted share the value 3 with Completed, and Fail shares 2 with
        /// Failed. A Status of Done therefore compares equal to UploadCompleted, and a switch
        /// cannot have separate case labels for these aliases.
        /// </summary>
        public enum UpdateStatus
        {
            OK = 1,
            Failed = 2,
            Completed = 3,
            Done = Completed,
            Fail = Failed,
            UploadCompleted = Completed,
            UploadMaintained = 4
        }

        /// <summary>
        /// Read only property for the progress percentage.
        /// </summary>
        public int Percentage { get { return _perc; } }

        /// <summary>
        /// Read only property for the status.
        /// </summary>
        public UpdateStatus Status { get { return _status; } }

        /// <summary>
        /// Read only property for the message.
        /// </summary>
        public string Message { get { return _message; } }
    }

    /// <summary>
    /// The one-argument constructor sets only the name and leaves IED and CompleteName null. The
    /// two-argument constructor also builds CompleteName.
    /// </summary>
    internal class GooseConnectable : IConnectableObject
    {
        string _name;
        string _ied;
        string _completeName;
        string comment;
        /// <summary>
        /// Has no setter and is never reassigned, so IsGoose returns true for every instance.
        /// </summary>
        bool isGoose = true;

        public GooseConnectable(string name)
        {
            _name = name;
           
        }

        public GooseConnectable(string name, string ied)
        {
            _name = name;
            _ied = ied;
            // Joins the two parts with a dot, so name "Q1" and ied "IED1" give "IED1.Q1". This
            // happens only here, so later changes to Name or IED do not update CompleteName.
            _completeName = ied + "." + name;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string IED
        {
            get { return _ied; }
            set { _ied = value; }
        }

        public string CompleteName
        {
            get { return _completeName; }
            set { _completeName = value; }
        }

        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
        public bool IsGoose
        {
            get { return isGoose; }
        }
        
        #region IConnectableObject Members

        public void Connect(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject obj)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Disconnect(DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject obj)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void DisconnectAll()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject[] GetSourceObjects()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IConnectableObject[] GetTargetObjects()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.PCMLockType InstanceLock
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public bool IsConnected()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool IsConnectedTo(Guid objectId)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }

    internal class Helper
    {
       
        /// <summary>
        /// Returns an empty string for a null exception or a chain whose messages are all empty.
        /// Messages are collected from the outer exception inward.
        /// </summary>
        public static string GetInnerErrors(Exception exception)
        {
            string msg = "";
            while (exception != null)
            {
                // The first non-empty message gets a trailing newline, and each later one is
                // preceded by another newline. For an outer "A" with an inner "B", the result is
                // "A\n" and then "A\n\nB". A single message "A" gives "A\n".
                if (msg.Equals("") && !exception.Message.Equals(""))
                    msg = exception.Message + "\n";
                else if (!exception.Message.Equals(""))
                    msg = msg + "\n" + exception.Message;
                // Moves to the next exception in the chain, and the loop stops once there is no
                // further inner exception.
                exception = exception.InnerException;
            }
            return msg;
        }

    }
}
