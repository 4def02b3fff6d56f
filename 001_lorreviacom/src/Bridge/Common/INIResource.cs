namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Product texts shared by the programs.
    /// </summary>
    public static class INIResource
    {
        /// <summary>
        /// The User-Agent of the HTTP clients: the library's name and version.
        /// </summary>
        public static string HTTP_UserAgent
        {
            get
            {
                var name = typeof(INIResource).Assembly.GetName();
                return name.Name + "/" + name.Version;
            }
        }

        /// <summary>
        /// A display text with the product names of this installation put in; this build keeps the
        /// texts as they are written.
        /// </summary>
        public static string ReplaceResourceString(string inString)
        {
            return inString;
        }
    }
}
