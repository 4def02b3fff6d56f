namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// The program that uploads.
    /// </summary>
    public enum UploadAgentTypeCode
    {
        /// <summary>The console program DTSUploadCmd.</summary>
        WindowsCommand = 100,

        /// <summary>The service DTSUploadSRV.</summary>
        DTSUploadSRV = 200
    }
}
