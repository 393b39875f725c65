/*
 * Flattens an exception and its chain of inner exceptions into one string of their non-empty
 * messages, outermost first.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ObjectType
{
    /// <summary>
    /// Class Helper
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Get inner error messages
        /// </summary>
        /// <param name="exception">Exception thrown.</param>
        /// <returns>Error messages.</returns>
        public static string GetInnerErrors(Exception exception)
        {
            string retVal = "";
            while(exception != null)
            {
                // The first message gets a trailing newline and later ones a leading one, so outer
                // "A" and inner "B" give "A\n\nB".
                if (retVal.Equals("") && !exception.Message.Equals(""))
                    retVal = exception.Message + '\n';
                else if (!exception.Message.Equals(""))
                    retVal = retVal + '\n' + exception.Message;

                exception = exception.InnerException;
            }
            return retVal;
        }
    }
}
