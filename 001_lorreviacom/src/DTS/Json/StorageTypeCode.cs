namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// The storage a dataset is kept in.
    /// </summary>
    public enum StorageTypeCode
    {
        AmazonS3 = 100
    }
}
