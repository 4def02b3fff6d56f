using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// A dataset as the relay server describes it.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonDataset : JsonBase
    {
        public static JsonDataset GetObject(string inJsonString)
        {
            return JsonBase.Deserialize<JsonDataset>(inJsonString);
        }

        public static string GetJsonString(JsonDataset inJsonDataset)
        {
            return JsonBase.Serialize<JsonDataset>(inJsonDataset);
        }

        //---Construct---

        public JsonDataset()
            : base()
        { }

        //---Method---

        public override string GetJsonString()
        {
            return GetJsonString(this);
        }

        //---Column---

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string DatasetID
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string DatasetCD
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string DatasetName
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public DatasetTypeCode DatasetType
        {
            get;
            set;
        }

        /// <summary>
        /// Left out when the dataset names no storage.
        /// </summary>
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = false)]
        public StorageTypeCode? StorageType
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public bool AllowUpload
        {
            get;
            set;
        }
    }
}
