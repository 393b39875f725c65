/*
 * Joins the messages of an exception and its inner exceptions, outermost first, and skips empty
 * messages.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    internal class Helper
    {
        public static string GetInnerErrors(Exception exception)
        {
            string msg = "";
            while (exception != null)
            {
                // E.g. the messages "A" then "B" give "A\n\nB"; a null exception gives "".
                if (msg.Equals("") && !exception.Message.Equals(""))
                    msg = exception.Message + "\n";
                else if (!exception.Message.Equals(""))
                    msg = msg + "\n" + exception.Message;
                exception = exception.InnerException;
            }
            return msg;
        }
    }
}
