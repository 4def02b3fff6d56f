using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// Heartbeat request: the host and how far the upload is.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonUpload_HeartBeat : JsonBase
    {
        public static JsonUpload_HeartBeat GetObject(string inJsonString)
        {
            return JsonBase.Deserialize<JsonUpload_HeartBeat>(inJsonString);
        }

        public static string GetJsonString(JsonUpload_HeartBeat inJsonUpload_HeartBeat)
        {
            return JsonBase.Serialize<JsonUpload_HeartBeat>(inJsonUpload_HeartBeat);
        }

        //---Construct---

        public JsonUpload_HeartBeat()
            : base()
        { }

        //---Method---

        public override string GetJsonString()
        {
            return GetJsonString(this);
        }

        //---Column---

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string HostID
        {
            get;
            set;
        }

        /// <summary>
        /// Hundredths of a percent, 0 to 10000.
        /// </summary>
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public int Progress
        {
            get;
            set;
        }
    }
}
