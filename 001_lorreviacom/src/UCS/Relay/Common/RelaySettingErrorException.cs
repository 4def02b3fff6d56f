using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Relay.Common
{
    /// <summary>
    /// The relay settings file lacks a value the relay server needs; the message names them.
    /// </summary>
    public class RelaySettingErrorException : UserException
    {
        public RelaySettingErrorException(string inMessage)
            : base(inMessage)
        {
        }
    }
}
