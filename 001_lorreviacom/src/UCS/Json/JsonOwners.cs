using lorrevia.com.Bridge.Json;

namespace lorrevia.com.UCS.Json
{
    /// <summary>
    /// One page of owners; hasNext tells whether another page follows.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonOwners : JsonBase
    {
        public static JsonOwners GetObject(string inJsonString)
        {
            return JsonBase.Deserialize<JsonOwners>(inJsonString);
        }

        public static string GetJsonString(JsonOwners inJsonOwners)
        {
            return JsonBase.Serialize<JsonOwners>(inJsonOwners);
        }

        //---Construct---

        public JsonOwners()
            : base()
        { }

        //---Method---

        public override string GetJsonString()
        {
            return GetJsonString(this);
        }

        //---Column---

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public JsonOwner[] Owners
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
