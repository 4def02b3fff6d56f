/*
 * Carries the request that starts an upload: dataset, host, file identity, file times, upload
 * range, piece length and the key file as a Base64 string. GetObject deserializes the JSON and
 * then runs each field through JsonCommon checks, replacing several fields with their checked
 * values and turning KeyFileString into a parsed KeyFile. GetJsonString does the reverse and
 * refreshes KeyFileString from KeyFile before serializing. The piece length check runs after
 * KeyFile is set, because it needs the key file.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.Json;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Json
{
    //アップロード開始情報
    [System.Runtime.Serialization.DataContractAttribute]
    public class JsonUpload_Start : JsonBase
    {
        public static JsonUpload_Start GetObject(string inJsonString)
        {
            var v = JsonBase.Deserialize<JsonUpload_Start>(inJsonString);

            // KeyFile is not serialized, so it is rebuilt from KeyFileString here; it must be set
            // before the PieceLength check at the end.
            v.KeyFile = JsonCommon.CheckKeyFile(v.KeyFileString);
            v.DatasetID = JsonCommon.CheckGUID("DatasetID", v.DatasetID);
            // UploadID is optional: it is only checked when present, and null or empty values pass
            // as they are.
            if (string.IsNullOrEmpty(v.UploadID) == false)
            {
                v.UploadID = JsonCommon.CheckGUID("UploadID", v.UploadID);
            }
            v.UploadAgentType = JsonCommon.CheckUploadAgentType(v.UploadAgentType);
            v.HostID = JsonCommon.CheckGUID("HostID", v.HostID);
            JsonCommon.CheckHostName(v.HostName);
            v.FileID = JsonCommon.CheckGUID("FileID", v.FileID);
            JsonCommon.CheckFilePath(v.FolderPath, v.FileName);
            JsonCommon.CheckTimeNumber("CreateTime", v.FileCreateTime);
            JsonCommon.CheckTimeNumber("UpdateTime", v.FileUpdateTime);
            JsonCommon.CheckUploadPosition(v.UploadPosition);
            JsonCommon.CheckUploadLength(v.UploadLength);
            // The requested piece length is checked against the parsed key file, so this call has
            // to come after KeyFile is assigned.
            JsonCommon.CheckPieceLength(v.KeyFile, v.PieceLength);

            return v;
        }

        public static string GetJsonString(JsonUpload_Start inJsonUploadStart)
        {
            // KeyFile must be set here, since only its Base64 string goes into the JSON.
            inJsonUploadStart.KeyFileString = inJsonUploadStart.KeyFile.KeyFileString;

            return JsonBase.Serialize<JsonUpload_Start>(inJsonUploadStart);
        }

        //---Construct---

        public JsonUpload_Start()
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

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string UploadID
        {
            get;
            set;
        }

        /// <summary>
        /// EmitDefaultValue = true means zero-valued numbers and enums are still written, and
        /// IsRequired makes them mandatory when reading.
        /// </summary>
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public UploadAgentTypeCode UploadAgentType
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string HostID
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string HostName
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string FileID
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
        public long FileCreateTime
        {
            get;
            set;
        }

        [System.Runtime.Serialization.IgnoreDataMember]
        public UTCDateTime FileCreateTime_UTCDateTime
        {
            get
            {
                // Converts the stored time number into a UTCDateTime; the setter does the reverse,
                // so FileCreateTime stays the single stored value.
                return JsonBase.GetUTCDateTime(this.FileCreateTime);
            }
            set
            {
                this.FileCreateTime = JsonBase.GetTimeNumber( value);
            }
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public long FileUpdateTime
        {
            get;
            set;
        }

        [System.Runtime.Serialization.IgnoreDataMember]
        public UTCDateTime FileUpdateTime_UTCDateTime
        {
            get
            {
                return JsonBase.GetUTCDateTime(this.FileUpdateTime);
            }
            set
            {
                this.FileUpdateTime = JsonBase.GetTimeNumber( value);
            }
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = true)]
        public int PieceLength
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string KeyFileString
        {
            get;
            set;
        }

        [System.Runtime.Serialization.IgnoreDataMember]
        public KeyFile KeyFile
        {
            get;
            set;
        }
    }
}
