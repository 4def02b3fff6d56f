namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// What the upload agent reports to the relay server at the end of a transfer.
    /// </summary>
    public enum UploadAgentActionCode
    {
        Complete = 100,
        Abort = 200,

        /// <summary>The agent stopped because the server cancelled the upload.</summary>
        AcceptCancel = 300
    }
}
