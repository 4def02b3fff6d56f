/*
 * UserException subclass carrying only a message, named for JSON check failures.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Json
{
    public class JsonCheckException : UserException
    {
        public JsonCheckException(string inMessage)
            : base(inMessage)
        {
        }
    }
}
