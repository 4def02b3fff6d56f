using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// The storage access the relay server hands out for an upload. It never travels alone: the
    /// start and restart replies derive from it, and StorageAccessInfo is built from it.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public abstract class JsonAccessInfo : JsonBase
    {
        //---Construct---

        protected JsonAccessInfo()
            : base()
        { }

        //---Column---

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public StorageAccessTypeCode StorageAccessType
        {
            get;
            set;
        }

        /// <summary>
        /// The access keys as AWSCredential.GetCredentialString makes them.
        /// </summary>
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string StorageCredential
        {
            get;
            set;
        }

        /// <summary>
        /// May be left out: StorageAccessInfo then reads it as false.
        /// </summary>
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = false)]
        public bool? S3ServerSideEncoding
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string S3RegionSystemName
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string S3BucketName
        {
            get;
            set;
        }
    }
}
