using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// The body of an HTTP 400 reply of the relay server: an error code and its description.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonErrorResult : JsonBase
    {
        /// <summary>
        /// Error codes the client tests.
        /// </summary>
        public enum ApiErrorCodeValue
        {
            /// <summary>No dataset with that ID or code.</summary>
            DatasetUnknown = 7002,

            /// <summary>No owner with that ID.</summary>
            OwnerUnknown = 9202
        }

        public static JsonErrorResult GetObject(string inJsonString)
        {
            return JsonBase.Deserialize<JsonErrorResult>(inJsonString);
        }

        public static string GetJsonString(JsonErrorResult inJsonErrorResult)
        {
            return JsonBase.Serialize<JsonErrorResult>(inJsonErrorResult);
        }

        //---Construct---

        public JsonErrorResult()
            : base()
        { }

        //---Method---

        public override string GetJsonString()
        {
            return GetJsonString(this);
        }

        //---Column---

        /// <summary>
        /// A number, so codes the client does not name still come through; compare with (int)ApiErrorCodeValue.
        /// </summary>
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public int ErrorCD
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string Description
        {
            get;
            set;
        }
    }
}
