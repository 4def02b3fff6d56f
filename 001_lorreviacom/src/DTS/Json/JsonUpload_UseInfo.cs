/*
 * Carries upload usage totals: the number of hosts, the number of uploads and the total size.
 * Every field is required, and zero values are still written out. GetObject deserializes without
 * any field checks.
 */
using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json
{
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonUpload_UseInfo : JsonBase
    {
        public static JsonUpload_UseInfo GetObject(string inJsonString)
        {
            return JsonBase.Deserialize<JsonUpload_UseInfo>(inJsonString);
        }

        public static string GetJsonString(JsonUpload_UseInfo inJsonUpload_UseInfo)
        {
            return JsonBase.Serialize<JsonUpload_UseInfo>(inJsonUpload_UseInfo);
        }

        //---Construct---

        public JsonUpload_UseInfo()
            : base()
        { }

        //---Method---

        public override string GetJsonString()
        {
            return GetJsonString(this);
        }

        //---Column---

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public int UploadHostCount
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public int UploadCount
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public long UploadSize
        {
            get;
            set;
        }
    }
}
