// Stand-in for the relay (DTS API) server, written for this project's tests and try-outs; not the
// real server. This file reads and writes its data folder (layout: see Program.cs).

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.Json;
using lorrevia.com.DTS.Json;

namespace DTSRelayServer
{
    /// <summary>
    /// relay.ini: the credentials accepted, the owners and the storage handed out.
    /// </summary>
    public class RelaySettings
    {
        public string AccessID { get; private set; }
        public string AccessPassword { get; private set; }

        /// <summary>
        /// The owner codes, trimmed and in upper case as Code_OwnerCD keeps them.
        /// </summary>
        public string[] OwnerCDs { get; private set; }

        public string Bucket { get; private set; }
        public string Region { get; private set; }
        public string StorageAccessKey { get; private set; }
        public string StorageSecretKey { get; private set; }
        public bool S3ServerSideEncoding { get; private set; }

        public RelaySettings(string inDataFolder)
        {
            INIFile tINIFile = new INIFile(inDataFolder, "relay.ini", true, false);
            this.AccessID = tINIFile["AccessID"].SingleValue.Trim();
            this.AccessPassword = tINIFile["AccessPassword"].SingleValue;
            List<string> tOwnerCDs = new List<string>();
            foreach (string tOwnerCD in tINIFile["Owner"].Params)
            {
                tOwnerCDs.Add(tOwnerCD.Trim().ToUpperInvariant());
            }
            this.OwnerCDs = tOwnerCDs.ToArray();
            this.Bucket = tINIFile["Bucket"].SingleValue.Trim();
            this.Region = tINIFile["Region"].SingleValue.Trim();
            this.StorageAccessKey = tINIFile["StorageAccessKey"].SingleValue.Trim();
            this.StorageSecretKey = tINIFile["StorageSecretKey"].SingleValue.Trim();
            this.S3ServerSideEncoding = tINIFile["S3ServerSideEncoding"].GetBoolSingleValue(false);
        }

        /// <summary>
        /// The configured owner code (upper case) whose OwnerID this is; null when none.
        /// </summary>
        public string GetOwnerCD(string inOwnerID)
        {
            foreach (string tOwnerCD in this.OwnerCDs)
            {
                if (string.Equals(Code_OwnerCD.GetID(tOwnerCD), inOwnerID, StringComparison.OrdinalIgnoreCase))
                {
                    return tOwnerCD;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A dataset file: the JsonDataset fields plus the code of the owner it belongs to.
    /// </summary>
    [DataContract]
    public class StoredDataset : JsonDataset
    {
        [DataMember(IsRequired = true)]
        public string OwnerCD { get; set; }

        /// <summary>
        /// The dataset as the API answers it (without the owner).
        /// </summary>
        public JsonDataset ToJsonDataset()
        {
            JsonDataset tJsonDataset = new JsonDataset();
            tJsonDataset.DatasetID = this.DatasetID;
            tJsonDataset.DatasetCD = this.DatasetCD;
            tJsonDataset.DatasetName = this.DatasetName;
            tJsonDataset.DatasetType = this.DatasetType;
            tJsonDataset.StorageType = this.StorageType;
            tJsonDataset.AllowUpload = this.AllowUpload;
            return tJsonDataset;
        }
    }

    /// <summary>
    /// One agent action as the upload record keeps it.
    /// </summary>
    [DataContract]
    public class StoredAction
    {
        [DataMember]
        public string Time { get; set; }

        [DataMember]
        public UploadAgentActionCode Action { get; set; }

        [DataMember]
        public string HostID { get; set; }

        [DataMember]
        public string Comments { get; set; }
    }

    /// <summary>
    /// An upload file: the JsonUpload fields plus what the server keeps about the upload.
    /// </summary>
    [DataContract]
    public class StoredUpload : JsonUpload
    {
        [DataMember]
        public string OwnerCD { get; set; }

        [DataMember]
        public string HostID { get; set; }

        [DataMember]
        public string HostName { get; set; }

        [DataMember]
        public string FileID { get; set; }

        [DataMember]
        public UploadAgentTypeCode UploadAgentType { get; set; }

        /// <summary>
        /// The second key file as the start request sent it; the restart answer gives it back.
        /// </summary>
        [DataMember]
        public string KeyFileString { get; set; }

        [DataMember]
        public UploadStatusCode UploadStatus { get; set; }

        /// <summary>
        /// The progress of the last heartbeat.
        /// </summary>
        [DataMember]
        public int Progress { get; set; }

        [DataMember]
        public string StartTime { get; set; }

        [DataMember]
        public string HeartBeatTime { get; set; }

        [DataMember]
        public List<StoredAction> Actions { get; set; }

        public override string GetJsonString()
        {
            return JsonBase.Serialize<StoredUpload>(this);
        }

        /// <summary>
        /// The upload as the list answers it.
        /// </summary>
        public JsonUpload ToJsonUpload()
        {
            JsonUpload tJsonUpload = new JsonUpload();
            tJsonUpload.DatasetID = this.DatasetID;
            tJsonUpload.UploadID = this.UploadID;
            tJsonUpload.FolderPath = this.FolderPath;
            tJsonUpload.FileName = this.FileName;
            tJsonUpload.FileLength = this.FileLength;
            tJsonUpload.UploadPosition = this.UploadPosition;
            tJsonUpload.UploadLength = this.UploadLength;
            tJsonUpload.PieceLength = this.PieceLength;
            tJsonUpload.FileCreateTime = this.FileCreateTime;
            tJsonUpload.FileUpdateTime = this.FileUpdateTime;
            return tJsonUpload;
        }
    }

    /// <summary>
    /// The data folder.
    /// </summary>
    public class RelayData
    {
        private string m_DataFolder;

        public RelayData(string inDataFolder)
        {
            m_DataFolder = inDataFolder;
        }

        private string UploadFolder
        {
            get { return Path.Combine(m_DataFolder, "Uploads"); }
        }

        public RelaySettings ReadSettings()
        {
            return new RelaySettings(m_DataFolder);
        }

        /// <summary>
        /// Every dataset file of the folder.
        /// </summary>
        public List<StoredDataset> ReadDatasets()
        {
            List<StoredDataset> tDatasets = new List<StoredDataset>();
            string tFolder = Path.Combine(m_DataFolder, "Datasets");
            if (Directory.Exists(tFolder))
            {
                foreach (string tPath in Directory.GetFiles(tFolder, "*.json"))
                {
                    tDatasets.Add(JsonBase.Deserialize<StoredDataset>(File.ReadAllText(tPath, Encoding.UTF8)));
                }
            }
            return tDatasets;
        }

        /// <summary>
        /// The upload with this ID (32 upper-case hex characters); null when there is none.
        /// </summary>
        public StoredUpload ReadUpload(string inUploadID)
        {
            string tPath = Path.Combine(this.UploadFolder, inUploadID + ".json");
            if (File.Exists(tPath) == false)
            {
                return null;
            }
            return JsonBase.Deserialize<StoredUpload>(File.ReadAllText(tPath, Encoding.UTF8));
        }

        /// <summary>
        /// Every upload, oldest start first.
        /// </summary>
        public List<StoredUpload> ReadUploads()
        {
            List<StoredUpload> tUploads = new List<StoredUpload>();
            if (Directory.Exists(this.UploadFolder))
            {
                foreach (string tPath in Directory.GetFiles(this.UploadFolder, "*.json"))
                {
                    tUploads.Add(JsonBase.Deserialize<StoredUpload>(File.ReadAllText(tPath, Encoding.UTF8)));
                }
            }
            tUploads.Sort((a, b) => string.CompareOrdinal(a.StartTime + a.UploadID, b.StartTime + b.UploadID));
            return tUploads;
        }

        public void SaveUpload(StoredUpload inUpload)
        {
            Directory.CreateDirectory(this.UploadFolder);
            File.WriteAllText(Path.Combine(this.UploadFolder, inUpload.UploadID + ".json"), inUpload.GetJsonString(), new UTF8Encoding(false));
        }

        /// <summary>
        /// Now as the record's times are written: UTC, ISO 8601 with milliseconds (sorts as text).
        /// </summary>
        public static string GetNowText()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
        }
    }
}
