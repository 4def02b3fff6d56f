/*
 * Binds the proxy INI loader to the Bridge system code and the file BRGWebProxy.ini.
 */
namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// INIファイル（BRGWebProxy.ini）
    /// </summary>
    public class INIWebProxy : INIWebProxyBase
    {
        private const string c_FileName = "BRGWebProxy.ini";

        public INIWebProxy()
            : base(BRGEnvironments.BridgeSystemCD, c_FileName)
        {
        }
    }
}
