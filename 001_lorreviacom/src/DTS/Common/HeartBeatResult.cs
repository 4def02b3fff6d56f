namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// What a heartbeat tells the transfer: go on, or stop because the server cancelled the upload.
    /// </summary>
    public enum HeartBeatResult
    {
        Running = 100,
        Cancel = 200
    }
}
