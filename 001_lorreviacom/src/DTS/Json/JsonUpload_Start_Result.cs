/*
 * Carries the reply to an upload start request, adding a required UploadID to the fields of
 * JsonAccessInfo. GetObject only deserializes and runs no field checks, unlike the request class.
 */
using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json
{
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonUpload_Start_Result : JsonAccessInfo
    {
        public static JsonUpload_Start_Result GetObject(string inJsonString)
        {
            return JsonBase.Deserialize<JsonUpload_Start_Result>(inJsonString);
        }

        public static string GetJsonString(JsonUpload_Start_Result inJsonUpload_Start_Result)
        {
            return JsonBase.Serialize<JsonUpload_Start_Result>(inJsonUpload_Start_Result);
        }

        //---Construct---

        public JsonUpload_Start_Result()
            : base()
        { }

        //---Method---

        public override string GetJsonString()
        {
            return GetJsonString(this);
        }

        //---Column---

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string UploadID
        {
            get;
            set;
        }
    }
}
