using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// Agent action request: complete, abort or accept cancel, with optional comments.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonUpload_AgentAction : JsonBase
    {
        public static JsonUpload_AgentAction GetObject(string inJsonString)
        {
            return JsonBase.Deserialize<JsonUpload_AgentAction>(inJsonString);
        }

        public static string GetJsonString(JsonUpload_AgentAction inJsonUpload_AgentAction)
        {
            return JsonBase.Serialize<JsonUpload_AgentAction>(inJsonUpload_AgentAction);
        }

        //---Construct---

        public JsonUpload_AgentAction()
            : base()
        { }

        //---Method---

        public override string GetJsonString()
        {
            return GetJsonString(this);
        }

        //---Column---

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public UploadAgentActionCode Action
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string HostID
        {
            get;
            set;
        }

        /// <summary>
        /// Left out of the output when null (Complete sends none).
        /// </summary>
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string Comments
        {
            get;
            set;
        }
    }
}
