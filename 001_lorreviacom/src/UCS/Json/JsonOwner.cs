using lorrevia.com.Bridge.Json;

namespace lorrevia.com.UCS.Json
{
    /// <summary>
    /// One owner: its ID (used in URLs) and its code.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonOwner : JsonBase
    {
        public static JsonOwner GetObject(string inJsonString)
        {
            return JsonBase.Deserialize<JsonOwner>(inJsonString);
        }

        public static string GetJsonString(JsonOwner inJsonOwner)
        {
            return JsonBase.Serialize<JsonOwner>(inJsonOwner);
        }

        //---Construct---

        public JsonOwner()
            : base()
        { }

        //---Method---

        public override string GetJsonString()
        {
            return GetJsonString(this);
        }

        //---Column---

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string OwnerID
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string OwnerCD
        {
            get;
            set;
        }
    }
}
