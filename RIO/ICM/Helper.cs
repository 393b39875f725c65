/*
 * Joins the non-empty messages of an exception and its inner exceptions into one string, outermost
 * first; a null exception yields "".
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ICM
{
	public class Helper
	{
		public static string GetInnerErrors (Exception exception)
		{
			string message = "";
			for (; exception != null; exception = exception.InnerException) {
				if (message.Equals ("") && !exception.Message.Equals ("")) {
					// The first message gets a trailing newline and later ones a leading one, so
					// messages "a" then "b" give "a\n\nb".
					message = exception.Message + "\n";
				} else if (!exception.Message.Equals ("")) {
					message = message + "\n" + exception.Message;
				}
			}
			return message;
		}
	}
}
