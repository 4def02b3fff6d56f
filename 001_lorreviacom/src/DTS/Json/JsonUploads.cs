using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// One page of upload records; hasNext tells whether another page follows.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonUploads : JsonBase
    {
        public static JsonUploads GetObject(string inJsonString)
        {
            return JsonBase.Deserialize<JsonUploads>(inJsonString);
        }

        public static string GetJsonString(JsonUploads inJsonUploads)
        {
            return JsonBase.Serialize<JsonUploads>(inJsonUploads);
        }

        //---Construct---

        public JsonUploads()
            : base()
        { }

        //---Method---

        public override string GetJsonString()
        {
            return GetJsonString(this);
        }

        //---Column---

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public JsonUpload[] Uploads
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public bool hasNext
        {
            get;
            set;
        }
    }
}
