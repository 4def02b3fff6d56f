using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// Restart reply: the access info to use and the second key file the start request sent.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonUpload_Restart_Result : JsonAccessInfo
    {
        public static JsonUpload_Restart_Result GetObject(string inJsonString)
        {
            return JsonBase.Deserialize<JsonUpload_Restart_Result>(inJsonString);
        }

        public static string GetJsonString(JsonUpload_Restart_Result inJsonUpload_Restart_Result)
        {
            return JsonBase.Serialize<JsonUpload_Restart_Result>(inJsonUpload_Restart_Result);
        }

        //---Construct---

        public JsonUpload_Restart_Result()
            : base()
        { }

        //---Method---

        public override string GetJsonString()
        {
            return GetJsonString(this);
        }

        //---Column---

        /// <summary>
        /// The second key file as Base64, as JsonUpload_Start sent it.
        /// </summary>
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string KeyFileString
        {
            get;
            set;
        }
    }
}
