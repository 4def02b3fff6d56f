namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// What a key file describes. Written as an int32 in the key head; reading accepts defined values only.
    /// </summary>
    public enum KeyFileTypeCode
    {
        /// <summary>Keys of the pieces of the data file.</summary>
        DataFile = 100,

        /// <summary>Keys of the pieces of the first key file (the second key file).</summary>
        KeyFile = 200
    }
}
