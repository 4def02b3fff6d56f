namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// The state of an upload on the relay server, as a heartbeat reply reports it.
    /// </summary>
    public enum UploadStatusCode
    {
        /// <summary>The upload goes on.</summary>
        Uploading = 100,

        /// <summary>The agent reported the upload complete.</summary>
        Complete = 200,

        /// <summary>The server cancelled the upload.</summary>
        Cancel = 300,

        /// <summary>The agent aborted the upload; it waits to be restarted (the restart list asks for Status=800).</summary>
        Aborted = 800
    }
}
