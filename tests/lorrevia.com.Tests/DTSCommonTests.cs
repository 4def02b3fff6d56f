using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.DTS.Upload;
using System;
using System.IO;
using System.Text;
using Xunit;

namespace lorrevia.com.Tests
{
    [Collection("DTS")]
    public class DTSCommonTests
    {
        private readonly StandInFixture m_Fixture;

        public DTSCommonTests(StandInFixture inFixture)
        {
            m_Fixture = inFixture;
        }

        private string NewFolder()
        {
            string path = Path.Combine(m_Fixture.RootFolderPath, "work", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void KeyFile_IsReadBackRecordByRecord()
        {
            string path = Path.Combine(NewFolder(), "a" + KeyFile.c_KeyFileExtension);
            KeyFile.SaveKeyFile(path, KeyFileTypeCode.DataFile, 1000000, 524288);
            Assert.Equal(40 + 2 * 32, new FileInfo(path).Length);

            using (var reader = new KeyFileReader(path))
            {
                Assert.Equal(2, reader.KeyHead.PieceCount);
                Assert.True(reader.Read());
                Assert.Equal(0, reader.KeyRec.PiecePosition);
                Assert.Equal(524288, reader.KeyRec.PieceLength);
                string firstKey = reader.KeyRec.AccessKey;
                Assert.True(reader.Read());
                Assert.Equal(524288, reader.KeyRec.PiecePosition);
                Assert.Equal(1000000 - 524288, reader.KeyRec.PieceLength);
                Assert.NotEqual(firstKey, reader.KeyRec.AccessKey);
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void KeyFile_StringRoundTripsAndDamageIsRefused()
        {
            var keyFile = new KeyFile(KeyFileTypeCode.KeyFile, 3000, 1024);
            var rebuilt = new KeyFile(keyFile.KeyFileString);
            Assert.Equal(keyFile.KeyFileString, rebuilt.KeyFileString);
            Assert.Equal(3, rebuilt.KeyHead.PieceCount);
            Assert.Equal(KeyFileTypeCode.KeyFile, rebuilt.KeyHead.KeyFileType);

            byte[] damaged = keyFile.Binary;
            damaged[0] ^= 0xFF;
            Assert.Throws<InvalidKeyFileException>(() => new KeyFile(Convert.ToBase64String(damaged)));
            byte[] cut = new byte[damaged.Length - 5];
            Array.Copy(keyFile.Binary, cut, cut.Length);
            Assert.Throws<InvalidKeyFileException>(() => new KeyFile(Convert.ToBase64String(cut)));
        }

        [Fact]
        public void KeyRec_EncodeHidesThePieceAndDecodesIt()
        {
            var keyFile = new KeyFile(KeyFileTypeCode.DataFile, 1000, 1000);
            keyFile.KeyHead.ServerSideEncode = false;
            KeyRec rec = keyFile.KeyRecs[0];
            byte[] piece = Encoding.ASCII.GetBytes(new string('x', 1000));
            byte[] encoded = rec.Encode(piece);
            Assert.Equal(1024, encoded.Length);
            Assert.NotEqual(piece, new ArraySegment<byte>(encoded, 0, 1000));
            Assert.Equal(encoded, rec.Encode(piece));
            Assert.Equal(piece, rec.Decode(encoded));
        }

        [Fact]
        public void AnonymosDownload_KeyRoundTripsOnlyWithTheSameTimeAndPassword()
        {
            string ownerID = GUID.GetGUID();
            string uploadID = GUID.GetGUID();
            UTCDateTime time = UTCDateTime.NowDateTime;
            string key = new AnonymosDownload().EncodeKey(ownerID, uploadID, time, "pw");

            Assert.True(AnonymosDownload.DecodeKey(key, time.SaveDateTimeWithMillisec, "pw", out string owner, out string upload));
            Assert.Equal(ownerID, owner);
            Assert.Equal(uploadID, upload);

            Assert.False(AnonymosDownload.DecodeKey(key, time.SaveDateTimeWithMillisec, "other", out owner, out upload) && owner == ownerID);
            Assert.False(AnonymosDownload.DecodeKey(key, time.SaveDateTimeWithMillisec.Substring(1), "pw", out owner, out upload));
            Assert.False(AnonymosDownload.DecodeKey(key, "2024010112000000X", "pw", out owner, out upload));
        }

        [Fact]
        public void CommandInfo_EncodeStringRoundTrips()
        {
            var info = new CommandInfo(true, "/bin/echo", "/tmp", "a \"b\"\tc", true, Encoding.UTF8, Encoding.ASCII, "0,1,16");
            var back = new CommandInfo(info.EncodeString);
            Assert.Equal(info.EncodeString, back.EncodeString);
            Assert.Equal("a \"b\"\tc", back.Arguments);
            Assert.Equal(new[] { 0, 1, 16 }, back.AcceptReturnCDs);
            Assert.False(new CommandInfo(new CommandInfo(false, "/bin/echo", "", "", true, Encoding.UTF8, Encoding.UTF8, "0").EncodeString).UseCommand);
        }

        [Fact]
        public void GetUploadFilePath_ReplacesDatePlaceholders()
        {
            var now = new UTCDateTime(new DateTime(2024, 3, 2, 10, 0, 0, DateTimeKind.Utc));
            string local = now.LocalDateTime.ToString("MM");
            Assert.Equal(
                "/in/2024/" + local + "/01/2023",
                DTSUploadFunc.GetUploadFilePath(now, "/in/%DATE-YYYY%/%LDATE-MM%", "%date-d01-dd%/%DATE-M12-YYYY%"));
            Assert.Equal("/in/2024-02-28.csv", DTSUploadFunc.GetUploadFilePath(now, "/in/%DATE-D03-YYYY%-%DATE-D03-MM%-%DATE-D03-DD%.csv"));
        }

        [Fact]
        public void RemoveBridgeFile_DeletesOldLogsOfMatchingModulesOnly()
        {
            string logRoot = BRGEnvironments.GetLogFolderPath();
            string module = Path.Combine(logRoot, "DTS", "DTSUploadClean");
            string otherModule = Path.Combine(logRoot, "DTS", "OtherModule");
            Directory.CreateDirectory(module);
            Directory.CreateDirectory(otherModule);
            DateTime old = DateTime.UtcNow.AddDays(-10);
            string oldLog = Touch(Path.Combine(module, "UTC20200101.brglog"), old);
            string newLog = Touch(Path.Combine(module, "UTC20990101.brglog"), DateTime.UtcNow);
            string oldOther = Touch(Path.Combine(module, "notes.txt"), old);
            string oldOtherModule = Touch(Path.Combine(otherModule, "UTC20200101.brglog"), old);

            DTSClientFunc.RemoveBridgeFile(() => true, 5, "DTS", "^DTSUploadClean$");
            Assert.True(File.Exists(oldLog));

            DTSClientFunc.RemoveBridgeFile(() => false, 5, "dts", "^DTSUploadClean$");
            Assert.False(File.Exists(oldLog));
            Assert.True(File.Exists(newLog));
            Assert.True(File.Exists(oldOther));
            Assert.True(File.Exists(oldOtherModule));
        }

        private static string Touch(string inPath, DateTime inUtc)
        {
            File.WriteAllText(inPath, "x");
            File.SetLastWriteTimeUtc(inPath, inUtc);
            return inPath;
        }

        [Fact]
        public void JsonUpload_Start_ChecksTheRequest()
        {
            var start = new JsonUpload_Start
            {
                DatasetID = GUID.GetGUID(),
                UploadAgentType = UploadAgentTypeCode.WindowsCommand,
                HostID = GUID.GetGUID(),
                HostName = "host",
                FileID = GUID.GetGUID(),
                FileLength = 3000,
                FolderPath = "/in",
                FileName = "a.bin",
                UploadPosition = 0,
                UploadLength = 3000,
                FileCreateTime = 1,
                FileUpdateTime = 2,
                PieceLength = 1024,
                KeyFile = new KeyFile(KeyFileTypeCode.KeyFile, 3000, 1024),
            };
            string json = start.GetJsonString();
            var parsed = JsonUpload_Start.GetObject(json);
            Assert.Equal(start.KeyFileString, parsed.KeyFile.KeyFileString);
            Assert.Equal(start.HostID, parsed.HostID);

            Assert.Throws<JsonCheckException>(() => JsonUpload_Start.GetObject(json.Replace(start.HostID, "NOT-A-GUID")));
            start.UploadLength = -1;
            Assert.Throws<JsonCheckException>(() => JsonUpload_Start.GetObject(start.GetJsonString()));
        }

        [Fact]
        public void StorageAccessInfo_ReadsAMissingEncodingFlagAsFalse()
        {
            var result = new JsonUpload_Start_Result
            {
                UploadID = GUID.GetGUID(),
                StorageAccessType = StorageAccessTypeCode.AmazonS3,
                StorageCredential = lorrevia.com.AWS.Common.AWSCredential.GetCredentialString("AKIA0123", "secret"),
                S3RegionSystemName = "us-east-1",
                S3BucketName = "bucket",
            };
            string json = result.GetJsonString().Replace("\"S3ServerSideEncoding\":null,", "");
            Assert.DoesNotContain("S3ServerSideEncoding", json);
            var info = new StorageAccessInfo(JsonUpload_Start_Result.GetObject(json));
            Assert.False(info.S3ServerSideEncoding);
            Assert.Equal("AKIA0123", info.S3AccessKey);
        }

        private class MessageWriter : DTSWriteMessageBase
        {
            public override string MethodName { get { return "MessageTest"; } }
        }

        [Fact]
        public void DTSWriteMessageBase_WritesTheResourceTextToTheModuleLog()
        {
            var writer = new BRGLogWriter("DTS", "DTSMessageTest");
            using (var message = new MessageWriter())
            {
                message.WriteInformationMessage("Run", 2110, "KEY1", "1 MB", "250");
                message.WriteErrorExceptionMessage("Run", "label", new UserException("broken"));
            }
            string text = File.ReadAllText(Directory.GetFiles(BRGLogWriter.FirstBRGLogWriter.LogFolderPath, "UTC*.brglog")[0]);
            string expected = new DTS.Resource.DTSResource("DTSCommon").GetMessage(2110, "KEY1", "1 MB", "250");
            Assert.Contains("KEY1", expected);
            Assert.Contains("MessageTest/Run(", text);
            Assert.Contains("\t2110\t" + expected, text);
            Assert.Contains("broken", text);
        }

        [Fact]
        public void INIDTSEnvironments_DefaultsOrTheFile()
        {
            string path = Path.Combine(DTSEnvironments.Instance.INIFolderInfo.FullName, INIDTSEnvironments.c_FileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string kept = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                File.Delete(path);
                var defaults = (INIDTSEnvironments)Activator.CreateInstance(typeof(INIDTSEnvironments), true);
                Assert.Equal(120000, defaults.API_HttpTimeoutMilliseconds);
                Assert.Equal(24, defaults.API_MaximumRetry);
                Assert.Equal(1024, defaults.MaximumNetworkBandwidthMbps);

                File.WriteAllLines(path, new[] { "API_MaximumRetry=3", "MaximumNetworkBandwidthMbps=64" });
                var read = (INIDTSEnvironments)Activator.CreateInstance(typeof(INIDTSEnvironments), true);
                Assert.Equal(3, read.API_MaximumRetry);
                Assert.Equal(64, read.MaximumNetworkBandwidthMbps);
                Assert.Equal(500, read.API_RetryIntervalMilliseconds);
            }
            finally
            {
                if (kept == null) File.Delete(path); else File.WriteAllText(path, kept);
            }
        }

        [Fact]
        public void SpecifiedInfo_AmendsAndRoundTrips()
        {
            Assert.Equal(96, SpecifiedInfo.Amend_NetworkBandwidthMbps(100));
            Assert.Null(SpecifiedInfo.Amend_NetworkBandwidthMbps(null));
            Assert.Equal(64, SpecifiedInfo.Amend_DataCacheLengthMB(10));
            Assert.Equal(128, SpecifiedInfo.Amend_DataCacheLengthMB(128));
            Assert.Equal(16, SpecifiedInfo.Amend_PieceLengthMB(20));
            Assert.Equal(32, SpecifiedInfo.Amend_PieceLengthMB(100));
            Assert.Equal(1, SpecifiedInfo.Amend_PieceLengthMB(3));

            var info = new SpecifiedInfo(96, null, 128, 16, true, 30);
            var back = new SpecifiedInfo(info.EncodeString);
            Assert.Equal(96, back.NetworkBandwidthMbps);
            Assert.Null(back.WorkerThreadCount);
            Assert.Equal(16, back.PieceLengthMB);
            Assert.True(back.TransferAcceleration);
            Assert.Equal(30000, back.HttpTimeoutMilliseconds);
        }
    }
}
