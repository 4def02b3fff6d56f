using lorrevia.com.Bridge.Rest;

namespace lorrevia.com.UCS.Rest
{
    /// <summary>
    /// The relay server refused a request as bad (HTTP 400), or a caller did not accept an answer's
    /// status. UCSResultInfo holds the answer with its error code and description.
    /// </summary>
    public class UCSBadRequestException : BRGRestException
    {
        /// <summary>
        /// The answer that caused the exception.
        /// </summary>
        public UCSResultInfo UCSResultInfo
        {
            get;
            private set;
        }

        public UCSBadRequestException(UCSResultInfo inUCSResultInfo)
            : base(inUCSResultInfo, inUCSResultInfo.GetMessage())
        {
            this.UCSResultInfo = inUCSResultInfo;
        }
    }

    /// <summary>
    /// The relay server did not accept the owner code, access ID or access password (HTTP 401).
    /// UCSRestClient throws it for every 401.
    /// </summary>
    public class UCSUnauthorizedException : BRGRestException
    {
        public UCSUnauthorizedException(UCSResultInfo inUCSResultInfo)
            : base(inUCSResultInfo, inUCSResultInfo.GetMessage())
        {
        }
    }
}
