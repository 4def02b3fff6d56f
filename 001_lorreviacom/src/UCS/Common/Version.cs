namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// The product version shown by the programs.
    /// </summary>
    public static class Version
    {
        /// <summary>
        /// The version of the lorrevia.com assembly, e.g. "1.0.0.0".
        /// </summary>
        public static string VersionString
        {
            get { return typeof(Version).Assembly.GetName().Version.ToString(); }
        }
    }
}
