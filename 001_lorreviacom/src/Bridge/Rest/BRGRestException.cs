using System;
using System.Net;

namespace lorrevia.com.Bridge.Rest
{
    /// <summary>
    /// The answer of a REST call: its HTTP status and its body as text.
    /// </summary>
    public class BRGResultInfo
    {
        /// <summary>
        /// The HTTP status the server answered with.
        /// </summary>
        public HttpStatusCode HttpStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// The body of the answer (JSON for the relay server); empty when there was none.
        /// </summary>
        public string Content
        {
            get;
            private set;
        }

        public BRGResultInfo(HttpStatusCode inHttpStatus, string inContent)
        {
            this.HttpStatus = inHttpStatus;
            this.Content = inContent ?? string.Empty;
        }
    }

    /// <summary>
    /// A REST call whose answer the caller does not accept. The answer is kept, so a handler can
    /// tell the status (e.g. 401) from it.
    /// </summary>
    public class BRGRestException : Exception
    {
        /// <summary>
        /// The answer that caused the exception.
        /// </summary>
        public BRGResultInfo BRGResultInfo
        {
            get;
            private set;
        }

        public BRGRestException(BRGResultInfo inBRGResultInfo, string inMessage)
            : base(inMessage)
        {
            this.BRGResultInfo = inBRGResultInfo;
        }
    }
}
