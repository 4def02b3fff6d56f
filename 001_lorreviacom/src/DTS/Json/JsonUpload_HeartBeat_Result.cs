using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// Heartbeat reply: the state of the upload on the server.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonUpload_HeartBeat_Result : JsonBase
    {
        public static JsonUpload_HeartBeat_Result GetObject(string inJsonString)
        {
            return JsonBase.Deserialize<JsonUpload_HeartBeat_Result>(inJsonString);
        }

        public static string GetJsonString(JsonUpload_HeartBeat_Result inJsonUpload_HeartBeat_Result)
        {
            return JsonBase.Serialize<JsonUpload_HeartBeat_Result>(inJsonUpload_HeartBeat_Result);
        }

        //---Construct---

        public JsonUpload_HeartBeat_Result()
            : base()
        { }

        //---Method---

        public override string GetJsonString()
        {
            return GetJsonString(this);
        }

        //---Column---

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public UploadStatusCode UploadStatus
        {
            get;
            set;
        }
    }
}
