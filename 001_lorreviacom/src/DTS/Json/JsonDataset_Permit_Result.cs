using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// Permit reply: whether uploads to the dataset are allowed.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonDataset_Permit_Result : JsonBase
    {
        public static JsonDataset_Permit_Result GetObject(string inJsonString)
        {
            return JsonBase.Deserialize<JsonDataset_Permit_Result>(inJsonString);
        }

        public static string GetJsonString(JsonDataset_Permit_Result inJsonDataset_Permit_Result)
        {
            return JsonBase.Serialize<JsonDataset_Permit_Result>(inJsonDataset_Permit_Result);
        }

        //---Construct---

        public JsonDataset_Permit_Result()
            : base()
        { }

        //---Method---

        public override string GetJsonString()
        {
            return GetJsonString(this);
        }

        //---Column---

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public bool AllowUpload
        {
            get;
            set;
        }
    }
}
