namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// How the storage handed out for an upload is reached.
    /// </summary>
    public enum StorageAccessTypeCode
    {
        AmazonS3 = 100
    }
}
