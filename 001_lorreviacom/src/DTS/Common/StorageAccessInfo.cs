/*
 * Carries how a DTS dataset's storage is reached: the access type plus the S3 credentials, region,
 * bucket and flags. It is either filled with empty defaults or built from a JsonAccessInfo, whose
 * credential text AWSCredential parses.
 */
using lorrevia.com.DTS.Json;
using lorrevia.com.AWS.Common;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// ストレージのアクセス情報
    /// </summary>
    public class StorageAccessInfo
    {
        /// <summary>
        /// ストレージのアクセスタイプ
        /// </summary>
        public StorageAccessTypeCode StorageAccessType { get; set; }
        /// <summary>
        /// サーバサイド暗号化するのかどうか
        /// 暗号化はAccessType="AmazonS3"&&"S3ServerSideEncoding"=true のときのみ
        /// </summary>
        public bool ServerSideEncoding
        {
            get
            {
                // True only when the access type is AmazonS3 and S3ServerSideEncoding is set; for
                // any other type the S3 flag has no effect here.
                return (this.StorageAccessType == StorageAccessTypeCode.AmazonS3) && this.S3ServerSideEncoding;
            }
        }
        /// <summary>
        /// S3の場合にサーバサイド暗号化するのかどうか
        /// </summary>
        public bool S3ServerSideEncoding { get; set; }
        /// <summary>
        /// S3の場合に認証に使うAccessKey
        /// </summary>
        public string S3AccessKey { get; set; }
        /// <summary>
        /// S3の場合に認証に使うSecretAccessKey
        /// </summary>
        public string S3SecretAccessKey { get; set; }
        /// <summary>
        /// S3の場合にアクセスするS3リージョンのリージョンシステム名
        /// </summary>
        public string S3RegionSystemName { get; set; }
        /// <summary>
        /// S3の場合にアクセスするS3のバケット名
        /// </summary>
        public string S3BucketName { get; set; }
        /// <summary>
        /// S3の場合に高速化転送を使うかどうか
        /// </summary>
        public bool S3TransferAcceleration { get; set; }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StorageAccessInfo()
        {
            // StorageAccessType is not set here and keeps the enum's default value; the strings
            // start empty rather than null.
            this.S3ServerSideEncoding = false;
            this.S3AccessKey = string.Empty;
            this.S3SecretAccessKey = string.Empty;
            this.S3RegionSystemName = string.Empty;
            this.S3BucketName = string.Empty;
            this.S3TransferAcceleration = false;
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inJsonAccessInfo"></param>
        public StorageAccessInfo(JsonAccessInfo inJsonAccessInfo)
        {
            this.StorageAccessType = inJsonAccessInfo.StorageAccessType;
            // The access key and secret key come from the parsed credential, not straight from the
            // JSON object.
            AWSCredential t_Credential = new AWSCredential(inJsonAccessInfo.StorageCredential);
            // A JSON object with no S3ServerSideEncoding value means no server-side encoding.
            this.S3ServerSideEncoding = inJsonAccessInfo.S3ServerSideEncoding.GetValueOrDefault();
            this.S3AccessKey = t_Credential.AccessKey;
            this.S3SecretAccessKey = t_Credential.SecretAccessKey;
            // Region and bucket names are copied as given.
            this.S3RegionSystemName = inJsonAccessInfo.S3RegionSystemName;
            this.S3BucketName = inJsonAccessInfo.S3BucketName;
            // Transfer acceleration is never turned on by this constructor, whatever the JSON
            // object holds.
            this.S3TransferAcceleration = false;
        }
    }
}
