using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// Restart request: the host that asks to go on with an interrupted upload.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonUpload_Restart : JsonBase
    {
        public static JsonUpload_Restart GetObject(string inJsonString)
        {
            return JsonBase.Deserialize<JsonUpload_Restart>(inJsonString);
        }

        public static string GetJsonString(JsonUpload_Restart inJsonUpload_Restart)
        {
            return JsonBase.Serialize<JsonUpload_Restart>(inJsonUpload_Restart);
        }

        //---Construct---

        public JsonUpload_Restart()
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

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string HostName
        {
            get;
            set;
        }
    }
}
