using System.Net;
using lorrevia.com.Bridge.Rest;
using lorrevia.com.DTS.Json;

namespace lorrevia.com.UCS.Rest
{
    /// <summary>
    /// The answer of a relay (DTS API) call. A 400 answer carries a JsonErrorResult, whose error
    /// code and description are read into BadRequest_ErrorCD and BadRequest_Description.
    /// </summary>
    public class UCSResultInfo : BRGResultInfo
    {
        /// <summary>
        /// The error code of a 400 answer (e.g. 9202 owner unknown, 7002 dataset unknown); 0 for
        /// any other status and for a 400 whose body is no JsonErrorResult.
        /// </summary>
        public int BadRequest_ErrorCD
        {
            get;
            private set;
        }

        /// <summary>
        /// The description of a 400 answer; the whole body when it is no JsonErrorResult; empty
        /// for any other status.
        /// </summary>
        public string BadRequest_Description
        {
            get;
            private set;
        }

        /// <summary>
        /// A new exception for this answer, for a caller that does not accept its status.
        /// </summary>
        public BRGRestException BRGRestException
        {
            get { return new BRGRestException(this, this.GetMessage()); }
        }

        /// <summary>
        /// A new UCSBadRequestException for this answer (callers throw it for any status they do
        /// not accept, not only for 400).
        /// </summary>
        public UCSBadRequestException UCSBadRequestException
        {
            get { return new UCSBadRequestException(this); }
        }

        public UCSResultInfo(HttpStatusCode inHttpStatus, string inContent)
            : base(inHttpStatus, inContent)
        {
            this.BadRequest_ErrorCD = 0;
            this.BadRequest_Description = string.Empty;
            if (inHttpStatus == HttpStatusCode.BadRequest)
            {
                this.doParseErrorResult();
            }
        }

        private void doParseErrorResult()
        {
            try
            {
                JsonErrorResult tJsonErrorResult = JsonErrorResult.GetObject(this.Content);
                this.BadRequest_ErrorCD = tJsonErrorResult.ErrorCD;
                this.BadRequest_Description = tJsonErrorResult.Description ?? string.Empty;
            }
            catch (System.Exception)
            {
                // Not a JsonErrorResult (e.g. a proxy's error page, or "null"): no code, the body as
                // text. The serializer's exception type varies (Mono wraps some in
                // TargetInvocationException), so every one is taken here.
                this.BadRequest_ErrorCD = 0;
                this.BadRequest_Description = this.Content;
            }
        }

        /// <summary>
        /// The text of an exception for this answer: the status, then the error code and
        /// description of a 400, or the body of any other status.
        /// </summary>
        internal string GetMessage()
        {
            string tMessage = "HttpStatus=" + this.HttpStatus.ToString() + "(" + ((int)this.HttpStatus).ToString() + ")";
            if (this.HttpStatus == HttpStatusCode.BadRequest)
            {
                return tMessage + " [" + this.BadRequest_ErrorCD.ToString() + "]" + this.BadRequest_Description;
            }
            if (this.Content.Length == 0)
            {
                return tMessage;
            }
            return tMessage + " " + this.Content;
        }
    }
}
