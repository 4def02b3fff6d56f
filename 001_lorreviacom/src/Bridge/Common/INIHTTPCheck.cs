/*
 * Reads the redirect settings for HttpCheck from BRGHTTPCheck.ini in the Bridge INI folder once,
 * and shares them through a lazily created single instance.
 */
namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// INIファイル（BRGHTTPCheck.ini）
    /// </summary>
    public class INIHTTPCheck
    {
        //シングルトン
        private static INIHTTPCheck s_INIHTTPCheck;
        /// <summary>
        /// シングルトンアクセサ
        /// </summary>
        public static INIHTTPCheck GetInstance()
        {
            // Created on the first request and never reloaded, so edits to the file after that are
            // not seen by this process.
            if (s_INIHTTPCheck == null)
            {
                s_INIHTTPCheck = new INIHTTPCheck();
            }
            return s_INIHTTPCheck;
        }

        public bool WebRequestAutoRedirect { get; private set; }
        public int WebRequestMaximumRedirectCount { get; private set; }

        private const string c_FileName = "BRGHTTPCheck.ini";

        private const string c_WebRequestAutoRedirect = "WebRequestAutoRedirect";
        private const string c_WebRequestMaximumRedirectCount = "WebRequestMaximumRedirectCount";

        public INIHTTPCheck()
        {
            doLoad();
        }

        private void doLoad()
        {
            INIFile oINIFile = new INIFile(
                new BRGEnvironments(BRGEnvironments.BridgeSystemCD).INIFileFolderPath,
                c_FileName,
                false, false);

            // When a key is missing, automatic redirects default to on with a limit of 50.
            this.WebRequestAutoRedirect = oINIFile[c_WebRequestAutoRedirect].GetBoolSingleValue(true);
            this.WebRequestMaximumRedirectCount = oINIFile[c_WebRequestMaximumRedirectCount].GetIntSingleValue(50);
        }
    }
}
