using System;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// An expected error the user can act on; it is reported as it is and not retried.
    /// </summary>
    public class UserException : Exception
    {
        public UserException(string inMessage)
            : base(inMessage)
        { }

        public UserException(string inMessage, Exception inInnerException)
            : base(inMessage, inInnerException)
        { }

        /// <summary>
        /// The text of an exception for a log or a message box: the message of a UserException,
        /// the type, message and stack of anything else, with the inner exceptions below it.
        /// </summary>
        public static string GetExceptionMessage(Exception inException)
        {
            if (inException == null)
            {
                return string.Empty;
            }
            if (inException is UserException)
            {
                return inException.Message;
            }
            var sb = new System.Text.StringBuilder();
            for (var ex = inException; ex != null; ex = ex.InnerException)
            {
                if (sb.Length > 0)
                {
                    sb.AppendLine("--- Inner Exception ---");
                }
                sb.AppendLine(ex.GetType().FullName + ": " + ex.Message);
                if (ex.StackTrace != null)
                {
                    sb.AppendLine(ex.StackTrace);
                }
            }
            return sb.ToString().TrimEnd();
        }
    }
}
