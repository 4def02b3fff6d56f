using lorrevia.com.Bridge.Common;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using System;
using System.Collections.Generic;
using System.IO;

namespace lorrevia.com.AWS.Common
{
    /// <summary>
    /// Amazon S3へのアクセスクラス(AWSSDK.S3を使用する)
    /// </summary>
    public class S3Client : IDisposable
    {
        /// <summary>
        /// SSE-C(お客様が用意した鍵によるサーバー側暗号化)のアルゴリズムヘッダー
        /// </summary>
        private const string c_Header_SSECustomerAlgorithm = "x-amz-server-side-encryption-customer-algorithm";

        /// <summary>
        /// SSE-Cの鍵ヘッダー
        /// </summary>
        private const string c_Header_SSECustomerKey = "x-amz-server-side-encryption-customer-key";

        /// <summary>
        /// SSE-Cの鍵のMD5ヘッダー
        /// </summary>
        private const string c_Header_SSECustomerKeyMD5 = "x-amz-server-side-encryption-customer-key-MD5";

        /// <summary>
        /// ユーザー定義メタデータヘッダーの接頭辞
        /// </summary>
        private const string c_Header_MetaPrefix = "x-amz-meta-";

        /// <summary>
        /// AWSSDKのS3クライアント
        /// </summary>
        private AmazonS3Client m_AmazonS3Client = null;

        /// <summary>
        /// コンストラクタ.
        /// 接続先はAWSEndpointのS3Endpointで、スキーム付き(例 http://127.0.0.1:4568)ならそのままサービスURL、
        /// スキームなしなら https://S3Endpoint とする.
        /// </summary>
        /// <param name="inAccessKey">AWS AccessKey</param>
        /// <param name="inSecretAccessKey">AWS SecretAccessKey</param>
        /// <param name="inRegionSystemName">RegionのSystemName(例 ap-northeast-1)</param>
        /// <param name="inTransferAcceleration">Transfer Accelerationを使うかどうか(スキーム付きS3Endpointでは使わない)</param>
        /// <param name="inHttpTimeoutMilliseconds">HTTPタイムアウト(ミリ秒)</param>
        public S3Client(
            string inAccessKey,
            string inSecretAccessKey,
            string inRegionSystemName,
            bool inTransferAcceleration,
            int inHttpTimeoutMilliseconds)
        {
            AWSEndpoint inEndpoint = AWSEndpoint.GetAWSEndpoint(inRegionSystemName);
            string inS3Endpoint = (inEndpoint == null) ? "s3-" + inRegionSystemName + ".amazonaws.com" : inEndpoint.S3Endpoint;

            AmazonS3Config inConfig = new AmazonS3Config();
            if (inS3Endpoint.Contains("://"))
            {
                inConfig.ServiceURL = inS3Endpoint;
                inConfig.AuthenticationRegion = inRegionSystemName;
                inConfig.ForcePathStyle = true;
            }
            else if (inTransferAcceleration)
            {
                // Transfer AccelerationはPath形式・独自のサービスURLとは併用できない
                inConfig.RegionEndpoint = RegionEndpoint.GetBySystemName(inRegionSystemName);
                inConfig.UseAccelerateEndpoint = true;
            }
            else
            {
                inConfig.ServiceURL = "https://" + inS3Endpoint;
                inConfig.AuthenticationRegion = inRegionSystemName;
                inConfig.ForcePathStyle = true;
            }
            inConfig.Timeout = TimeSpan.FromMilliseconds(inHttpTimeoutMilliseconds);
            inConfig.ReadWriteTimeout = TimeSpan.FromMilliseconds(inHttpTimeoutMilliseconds);
            // 再送は呼び出し元(ClientQueueWorkerBase)が行う
            inConfig.MaxErrorRetry = 0;

            m_AmazonS3Client = new AmazonS3Client(
                new BasicAWSCredentials(inAccessKey, inSecretAccessKey),
                inConfig);
        }

        /// <summary>
        /// オブジェクトをPUTする.
        /// x-amz-meta-*ヘッダーはメタデータとして、SSE-Cヘッダーは暗号化指定として、その他はそのままヘッダーとして送る.
        /// S3がエラーを返した場合はAWSRestExceptionを投げる.
        /// </summary>
        /// <param name="inBucketName">Bucket名</param>
        /// <param name="inObjectPath">オブジェクトのパス("/" + Key)</param>
        /// <param name="inQuery">クエリ(呼び出し元は常にnull.使用しない)</param>
        /// <param name="inHeaders">追加ヘッダー</param>
        /// <param name="inBody">オブジェクトの内容</param>
        public void Put(
            string inBucketName,
            string inObjectPath,
            Dictionary<string, string> inQuery,
            Dictionary<string, string> inHeaders,
            byte[] inBody)
        {
            PutObjectRequest inRequest = new PutObjectRequest();
            inRequest.BucketName = inBucketName;
            inRequest.Key = inObjectPath.StartsWith("/") ? inObjectPath.Substring(1) : inObjectPath;
            inRequest.InputStream = new MemoryStream(inBody);
            inRequest.UseChunkEncoding = false;

            foreach (KeyValuePair<string, string> inHeader in inHeaders)
            {
                if (inHeader.Key.StartsWith(c_Header_MetaPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    inRequest.Metadata.Add(inHeader.Key, inHeader.Value);
                }
                else if (string.Compare(inHeader.Key, c_Header_SSECustomerAlgorithm, true) == 0)
                {
                    inRequest.ServerSideEncryptionCustomerMethod = ServerSideEncryptionCustomerMethod.FindValue(inHeader.Value);
                }
                else if (string.Compare(inHeader.Key, c_Header_SSECustomerKey, true) == 0)
                {
                    inRequest.ServerSideEncryptionCustomerProvidedKey = inHeader.Value;
                }
                else if (string.Compare(inHeader.Key, c_Header_SSECustomerKeyMD5, true) == 0)
                {
                    inRequest.ServerSideEncryptionCustomerProvidedKeyMD5 = inHeader.Value;
                }
                else
                {
                    inRequest.Headers[inHeader.Key] = inHeader.Value;
                }
            }

            try
            {
                m_AmazonS3Client.PutObject(inRequest);
            }
            catch (AmazonServiceException ex) when (ex.StatusCode != 0)
            {
                throw new AWSRestException(ex.StatusCode, ex.ErrorCode + " : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// SSE-C(お客様が用意した鍵によるサーバー側暗号化)のヘッダーを追加する.
        /// EncodeKey(16進32文字)の32バイト(ASCII)をAES-256の鍵とする.
        /// </summary>
        /// <param name="inEncodeKey">暗号鍵(16進32文字)</param>
        /// <param name="inHeaders">追加先のヘッダー</param>
        public static void SetEncryptHeaders(
            string inEncodeKey,
            Dictionary<string, string> inHeaders)
        {
            inHeaders.Add(c_Header_SSECustomerAlgorithm, "AES256");
            inHeaders.Add(c_Header_SSECustomerKey, ConvertMethod.String2UTF8Byte(inEncodeKey).Byte2Base64());
            inHeaders.Add(c_Header_SSECustomerKeyMD5, inEncodeKey.GetMD5_UTF8().Byte2Base64());
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose()
        {
            if (m_AmazonS3Client != null)
            {
                m_AmazonS3Client.Dispose();
                m_AmazonS3Client = null;
            }
        }
    }
}
