using System;
using System.Net;

namespace lorrevia.com.AWS.Common
{
    /// <summary>
    /// AWSのサービスがエラー(HTTPステータス)を返した時の例外
    /// </summary>
    public class AWSRestException : Exception
    {
        /// <summary>
        /// AWSが返したHTTPステータス
        /// </summary>
        public HttpStatusCode HttpStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// AWSが返したエラーメッセージ(エラーコードとメッセージ)
        /// </summary>
        public string AWSErrorMessage
        {
            get;
            private set;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inHttpStatus">AWSが返したHTTPステータス</param>
        /// <param name="inAWSErrorMessage">AWSが返したエラーメッセージ</param>
        /// <param name="inInnerException">元の例外</param>
        public AWSRestException(
            HttpStatusCode inHttpStatus,
            string inAWSErrorMessage,
            Exception inInnerException)
            : base("AWS Error HttpStatus=" + inHttpStatus.ToString() + "(" + ((int)inHttpStatus).ToString() + ") " + inAWSErrorMessage, inInnerException)
        {
            this.HttpStatus = inHttpStatus;
            this.AWSErrorMessage = inAWSErrorMessage;
        }
    }
}
