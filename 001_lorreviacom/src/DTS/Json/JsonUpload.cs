using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.Json;

namespace lorrevia.com.DTS.Json
{
    /// <summary>
    /// One upload record, as the restart list gives it. Times are carried as in JsonUpload_Start.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonUpload : JsonBase
    {
        public static JsonUpload GetObject(string inJsonString)
        {
            return JsonBase.Deserialize<JsonUpload>(inJsonString);
        }

        public static string GetJsonString(JsonUpload inJsonUpload)
        {
            return JsonBase.Serialize<JsonUpload>(inJsonUpload);
        }

        //---Construct---

        public JsonUpload()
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
        public string UploadID
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string FolderPath
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string FileName
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public long FileLength
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public long UploadPosition
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public long UploadLength
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public int PieceLength
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public long FileCreateTime
        {
            get;
            set;
        }

        /// <summary>
        /// Not serialized. It reads and writes FileCreateTime through the JsonBase time conversion.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public UTCDateTime FileCreateTime_UTCDateTime
        {
            get
            {
                return JsonBase.GetUTCDateTime(this.FileCreateTime);
            }
            set
            {
                this.FileCreateTime = JsonBase.GetTimeNumber(value);
            }
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public long FileUpdateTime
        {
            get;
            set;
        }

        /// <summary>
        /// Not serialized. It reads and writes FileUpdateTime through the JsonBase time conversion.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public UTCDateTime FileUpdateTime_UTCDateTime
        {
            get
            {
                return JsonBase.GetUTCDateTime(this.FileUpdateTime);
            }
            set
            {
                this.FileUpdateTime = JsonBase.GetTimeNumber(value);
            }
        }
    }
}
