/*
 * Runs UCS REST requests with lazy client creation, retries and logging. A caller passes a CallAPI
 * delegate that makes one request with the given client; CallAPI_RetryControl creates the client
 * when it is missing, treats OK and BadRequest as a finished call, and turns bad-request and
 * unauthorized exceptions straight into UCSAPIControlBadRequest. Any other failure disposes the
 * client, logs a warning and sleeps before trying again, until the API_MaximumRetry limit from
 * INIDTSEnvironments is passed. UCSAPIControl4Enqueue keeps the GET arguments in fields so that
 * its delegate can reach them, and the exception classes report the two outcomes.
 */
using System.Net;
using System.Text;
using System.Threading;

using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Rest;
using lorrevia.com.UCS.Relay.Common;

namespace lorrevia.com.DTS.Common
{
    public class UCSAPIControl : DTSWriteMessageBase
    {
        /// <summary>
        /// The delegate may run several times for one CallAPI_RetryControl call, and after a failed
        /// attempt it receives a newly created client.
        /// </summary>
        public delegate UCSResultInfo CallAPI(UCSRestClient inUCSRestClient);

        public INIRelayENV INIRelayENV { get; private set; }
        public string APIPrimaryOwnerCD { get; private set; }
        public string APIAccessID { get; private set; }
        public string APIAccessPassword { get; private set; }
        /// <summary>
        /// Copied onto each client as it is created, so a change of client keeps the same
        /// bad-request behaviour.
        /// </summary>
        public bool BadRequest2Throw { get; private set; }

        /// <summary>
        /// Null until the first call, and set back to null after any retried failure and on
        /// release.
        /// </summary>
        private UCSRestClient m_UCSRestClient;

        public override string MethodName
        {
            get { return "UCSAPIControl"; }
        }

        /// <summary>
        /// Credential-based form, defaulting BadRequest2Throw to true.
        /// </summary>
        public UCSAPIControl(string inAPIPrimaryOwnerCD, string inAPIAccessID, string inAPIAccessPassword)
            : this(true, inAPIPrimaryOwnerCD, inAPIAccessID, inAPIAccessPassword)
        {
        }

        /// <summary>
        /// INIRelayENV is left unset here; with a non-null access ID, doCreateUCSRestClient builds
        /// clients from these credentials.
        /// </summary>
        public UCSAPIControl(bool inBadRequest2Throw, string inAPIPrimaryOwnerCD, string inAPIAccessID, string inAPIAccessPassword)
        {
            this.AddRelease(new ReleaseMethod(this.doRelease));
            this.BadRequest2Throw = inBadRequest2Throw;
            this.APIPrimaryOwnerCD = inAPIPrimaryOwnerCD;
            this.APIAccessID = inAPIAccessID;
            this.APIAccessPassword = inAPIAccessPassword;
            this.m_UCSRestClient = null;
        }

        public UCSAPIControl(INIRelayENV inINIRelayENV)
            : this(inINIRelayENV, true)
        {
        }

        /// <summary>
        /// Relay-settings form: the credentials stay null, which sends doCreateUCSRestClient down
        /// the INIRelayENV branch. CheckSetting2Throw runs here, at construction, before any
        /// request is made.
        /// </summary>
        public UCSAPIControl(INIRelayENV inINIRelayENV, bool inBadRequest2Throw)
        {
            this.AddRelease(new ReleaseMethod(this.doRelease));
            this.INIRelayENV = inINIRelayENV;
            this.BadRequest2Throw = inBadRequest2Throw;
            this.APIPrimaryOwnerCD = null;
            this.APIAccessID = null;
            this.APIAccessPassword = null;
            this.INIRelayENV.CheckSetting2Throw();
            this.m_UCSRestClient = null;
        }

        private void doCreateUCSRestClient()
        {
            if (this.APIAccessID == null)
            {
                this.m_UCSRestClient = this.INIRelayENV.GetUCSRestClient();
            }
            else
            {
                this.m_UCSRestClient = new UCSRestClient("127.0.0.1", 80, INIDTSEnvironments.INIInstance.API_HttpTimeoutMilliseconds, this.APIPrimaryOwnerCD, this.APIAccessID, this.APIAccessPassword);
            }
            this.m_UCSRestClient.BadRequest2Throw = this.BadRequest2Throw;
        }

        /// <summary>
        /// Clearing the field after disposal makes the next attempt in CallAPI_RetryControl create
        /// a new client.
        /// </summary>
        private void doDisposeUCSRestClient()
        {
            if (this.m_UCSRestClient != null)
            {
                this.m_UCSRestClient.Dispose();
                this.m_UCSRestClient = null;
            }
        }

        //Release処理
        private void doRelease()
        {
            this.doDisposeUCSRestClient();
        }

        /// <summary>
        /// The counter rises before each attempt and is compared after a failure. With
        /// API_MaximumRetry 24: attempts 1 to 24 fail, log and sleep; attempt 25 fails with count
        /// 25 &gt; 24 and throws. That is 25 attempts in all, and 24 sleeps of 500 ms (12 s) at the
        /// defaults.
        /// </summary>
        public UCSResultInfo CallAPI_RetryControl(CallAPI inCallAPI)
        {
            UCSResultInfo tUCSResultInfo;
            long tRetryCount = 0;
            while (true)
            {
                tRetryCount++;
                try
                {
                    if (this.m_UCSRestClient == null)
                    {
                        this.doCreateUCSRestClient();
                    }
                    tUCSResultInfo = inCallAPI(this.m_UCSRestClient);
                    // Any status other than OK or BadRequest is thrown as its BRGRestException,
                    // which lands in the general catch and is retried. A BadRequest that comes
                    // back without an exception is returned as a normal result.
                    if ((tUCSResultInfo.HttpStatus != HttpStatusCode.OK) && (tUCSResultInfo.HttpStatus != HttpStatusCode.BadRequest))
                    {
                        throw tUCSResultInfo.BRGRestException;
                    }
                    break;
                }
                catch (UCSBadRequestException ex)
                {
                    // Not retried: logs code 5000 with the error code, description and message,
                    // then throws without the inner exception. The client is kept for later calls.
                    this.WriteErrorMessage("CallAPI", 5000, ex.UCSResultInfo.BadRequest_ErrorCD.ToString(), ex.UCSResultInfo.BadRequest_Description, ex.Message);
                    throw new UCSAPIControlBadRequest(
                          "API BadRequest" + System.Environment.NewLine
                        + "[" + ex.UCSResultInfo.BadRequest_ErrorCD.ToString() + "]" + ex.UCSResultInfo.BadRequest_Description
                        );

                }
                catch (UCSUnauthorizedException ex)
                {
                    // Also not retried. It is wrapped as UCSAPIControlBadRequest with the original
                    // as inner exception, so callers see both failure kinds as one type.
                    this.WriteErrorMessage("CallAPI", 5010, ex.Message);
                    throw new UCSAPIControlBadRequest("API Unauthorized Exception", ex);
                }
                catch (System.Exception ex)
                {
                    // The client is dropped before logging so that the next attempt starts with a
                    // new one.
                    this.doDisposeUCSRestClient();
                    StringBuilder tSB = new StringBuilder();
                    // %RetryMode% is a placeholder, replaced below by "Retry Over" when the limit
                    // is passed or "Retry" otherwise.
                    tSB.Append("Occurred Exception (%RetryMode%) ");
                    tSB.Append("CallAPI");
                    tSB.Append(System.Environment.NewLine);
                    tSB.Append(ex.Message);
                    string tMessage = tSB.ToString();

                    // The limit is read again on each failure, so a change to the instance's value
                    // takes effect at once.
                    if (tRetryCount > INIDTSEnvironments.INIInstance.API_MaximumRetry)
                    {
                        tMessage = tMessage.Replace("%RetryMode%", "Retry Over");
                        this.WriteErrorExceptionMessage("CallAPI", tMessage, ex);
                        throw new UCSAPIControlException(tMessage);
                    }
                    tMessage = tMessage.Replace("%RetryMode%", "Retry");
                    this.WriteWarningExceptionMessage("CallAPI", tMessage, ex);
                    Thread.Sleep(INIDTSEnvironments.INIInstance.API_RetryIntervalMilliseconds);
                }
            }
            return tUCSResultInfo;
        }
    }

    /// <summary>
    /// Owns a UCSAPIControl built from relay settings and releases it with itself. Get keeps its
    /// arguments in fields because the CallAPI delegate receives only the client.
    /// </summary>
    public class UCSAPIControl4Enqueue : DisposeBase
    {
        private UCSAPIControl m_UCSAPIControl;
        private string m_URI;
        private System.Collections.Generic.Dictionary<string, string> m_ArgumentDictionary;

        public UCSAPIControl4Enqueue(INIRelayENV inINIRelayENV)
        {
            this.AddRelease(new ReleaseMethod(this.doRelease));
            this.m_UCSAPIControl = new UCSAPIControl(inINIRelayENV);
        }
        private void doRelease()
        {
            if (this.m_UCSAPIControl != null)
            {
                this.m_UCSAPIControl.Dispose();
                this.m_UCSAPIControl = null;
            }
        }

        public UCSResultInfo Get(string inURL, System.Collections.Generic.Dictionary<string, string> inArgumentDictionary)
        {
            this.m_URI = inURL;
            this.m_ArgumentDictionary = inArgumentDictionary;
            // doCallAPI_Get reads m_URI and m_ArgumentDictionary, which hold whatever the latest
            // Get stored.
            return this.m_UCSAPIControl.CallAPI_RetryControl(this.doCallAPI_Get);
        }

        private UCSResultInfo doCallAPI_Get(UCSRestClient inUCSRestClient)
        {
            return inUCSRestClient.Get(this.m_URI, this.m_ArgumentDictionary);
        }

        /// <summary>
        /// Returns true only for a BRGRestException whose result has HTTP status 401; null and
        /// every other exception type give false.
        /// </summary>
        public static bool CheckUnauthorized(System.Exception inException)
        {
            if (inException == null)
            {
                return false;
            }
            if ((inException is lorrevia.com.Bridge.Rest.BRGRestException) == false)
            {
                return false;
            }
            lorrevia.com.Bridge.Rest.BRGRestException tBRGRestException = (lorrevia.com.Bridge.Rest.BRGRestException)inException;
            if (tBRGRestException.BRGResultInfo.HttpStatus != HttpStatusCode.Unauthorized)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Thrown when retries run out. It is also the base of UCSAPIControlBadRequest, so catching it
    /// covers bad-request and unauthorized failures as well.
    /// </summary>
    public class UCSAPIControlException : UserException
    {
        public UCSAPIControlException(string inMessage)
            : base(inMessage)
        {
        }

        public UCSAPIControlException(string inMessage, System.Exception inInnerException)
            : base(inMessage, inInnerException)
        {
        }
    }

    public class UCSAPIControlBadRequest : UCSAPIControlException
    {
        public UCSAPIControlBadRequest(string inMessage)
            : base(inMessage)
        {
        }

        public UCSAPIControlBadRequest(string inMessage, System.Exception inInnerException)
            : base(inMessage, inInnerException)
        {
        }
    }
}
