using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.DTS.Upload;
using lorrevia.com.UCS.Relay.Common;
using lorrevia.com.UCS.Rest;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace lorrevia.com.Tests
{
    [Collection("DTS")]
    public class UploadTests
    {
        private readonly StandInFixture m_Fixture;
        private readonly string m_OwnerID = Code_OwnerCD.GetID(StandInFixture.c_OwnerCD);

        public UploadTests(StandInFixture inFixture)
        {
            m_Fixture = inFixture;
        }

        private string NewFile(int inLength)
        {
            string folder = Path.Combine(m_Fixture.RootFolderPath, "in", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "data.bin");
            var data = new byte[inLength];
            new Random(inLength).NextBytes(data);
            File.WriteAllBytes(path, data);
            return path;
        }

        private UploadControl NewControl()
        {
            return new UploadControl(INIRelayENV.GetInstance(), UploadAgentTypeCode.WindowsCommand, m_OwnerID);
        }

        private static SpecifiedInfo OneMBPieces(int? inNetworkBandwidthMbps = null)
        {
            return new SpecifiedInfo(inNetworkBandwidthMbps, null, null, 1, false, 30);
        }

        /// <summary>
        /// The piece's object is stored as KeyRec.Encode of the piece, with the hash of the plain piece.
        /// </summary>
        private void AssertStored(KeyRec inKeyRec, byte[] inPiece)
        {
            byte[] stored = m_Fixture.ReadS3Object(inKeyRec.AccessKey, out string metadata);
            Assert.NotNull(stored);
            Assert.Equal(inKeyRec.Encode(inPiece), stored);
            Assert.Contains("\"" + DTSEnvironments.S3Header_Hash + "\":\"" + DTSEnvironments.GetHash(inPiece) + "\"", metadata.Replace(": ", ":"));
        }

        private static byte[] Piece(byte[] inData, long inPosition, int inLength)
        {
            byte[] piece = new byte[inLength];
            Array.Copy(inData, inPosition, piece, 0, inLength);
            return piece;
        }

        [Fact]
        public void Exec_Start_UploadsEveryPiece()
        {
            string path = NewFile(3 * 1024 * 1024 + 100);
            using (var control = NewControl())
            {
                byte[] keyFile = null;
                control.ProgressStart = () => keyFile = File.ReadAllBytes(control.KeyFilePath);
                Assert.Equal("0.00 %", control.EditedProgress);
                control.Exec_Start(OneMBPieces(), m_Fixture.DatasetID, null, FileCleanTypeCode.NoOperation, path, 0);

                Assert.False(control.Abort, control.AbortComments);
                Assert.False(control.Cancel);
                Assert.Contains("\"UploadStatus\":200", m_Fixture.ReadUpload(control.UploadID));
                Assert.False(File.Exists(UploadContinueFile.GetContinueFilePath(control)));

                byte[] data = File.ReadAllBytes(path);
                var dataKeys = new KeyFile(Convert.ToBase64String(keyFile));
                dataKeys.KeyHead.ServerSideEncode = false;
                Assert.Equal(4, dataKeys.KeyRecs.Length);
                foreach (KeyRec rec in dataKeys.KeyRecs)
                {
                    AssertStored(rec, Piece(data, rec.PiecePosition, rec.PieceLength));
                }
                control.KeyFile2nd.KeyHead.ServerSideEncode = false;
                foreach (KeyRec rec in control.KeyFile2nd.KeyRecs)
                {
                    AssertStored(rec, Piece(keyFile, rec.PiecePosition, rec.PieceLength));
                }
            }
        }

        [Fact]
        public void StorageRefusal_AbortsAndTellsTheServer()
        {
            using (var control = m_Fixture.StartRefusedUpload(NewFile(2 * 1024 * 1024), null))
            {
                Assert.True(control.Abort);
                Assert.Contains("NoSuchBucket", control.AbortComments);
                string record = m_Fixture.ReadUpload(control.UploadID);
                Assert.Contains("\"UploadStatus\":800", record);
                Assert.Contains("NoSuchBucket", record);
                Assert.True(File.Exists(UploadContinueFile.GetContinueFilePath(control)));
            }
        }

        private JsonUpload GetInterruptedUpload(string inUploadID)
        {
            using (var client = INIRelayENV.GetInstance().GetUCSRestClient())
            {
                var query = new Dictionary<string, string>
                {
                    { "HostID", DTSEnvironments.Instance.HostID }, { "Status", "800" }, { "SortOrder", "100" }, { "Skip", "0" }, { "Count", "100" },
                };
                foreach (JsonUpload upload in JsonUploads.GetObject(client.Get(string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads", m_OwnerID), query).Content).Uploads)
                {
                    if (upload.UploadID == inUploadID)
                    {
                        return upload;
                    }
                }
            }
            return null;
        }

        [Fact]
        public void Exec_Restart_SendsOnlyTheMissingPieces()
        {
            string path = NewFile(3 * 1024 * 1024);
            string uploadID;
            KeyRec[] keyRecs;
            using (var refused = m_Fixture.StartRefusedUpload(path, null))
            {
                uploadID = refused.UploadID;
                keyRecs = new KeyFile(Convert.ToBase64String(File.ReadAllBytes(refused.KeyFilePath))).KeyRecs;
                KeyRec sentBefore = keyRecs[0];
                // As if the first piece had gone before the upload was cut off.
                File.AppendAllText(UploadContinueFile.GetContinueFilePath(refused), sentBefore.AccessKey + Environment.NewLine);
            }

            using (var control = NewControl())
            {
                control.Exec_Restart(GetInterruptedUpload(uploadID));

                Assert.False(control.Abort, control.AbortComments);
                Assert.Contains("\"UploadStatus\":200", m_Fixture.ReadUpload(uploadID));
                Assert.Null(m_Fixture.ReadS3Object(keyRecs[0].AccessKey, out string metadata));
                Assert.NotNull(m_Fixture.ReadS3Object(keyRecs[1].AccessKey, out metadata));
                Assert.NotNull(m_Fixture.ReadS3Object(keyRecs[2].AccessKey, out metadata));
            }
        }

        [Fact]
        public void Exec_Restart_RefusesAChangedFile()
        {
            string path = NewFile(2 * 1024 * 1024);
            string uploadID;
            using (var refused = m_Fixture.StartRefusedUpload(path, null))
            {
                uploadID = refused.UploadID;
            }
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(-5));

            using (var control = NewControl())
            {
                control.Exec_Restart(GetInterruptedUpload(uploadID));

                Assert.True(control.Abort);
                Assert.Contains("Unmatch", control.AbortComments);
                Assert.Contains("\"UploadStatus\":800", m_Fixture.ReadUpload(uploadID));
            }
        }

        [Fact]
        public void ServerCancel_CancelsTheTransfer()
        {
            string path = NewFile(4 * 1024 * 1024);
            using (var control = NewControl())
            {
                control.ProgressStart = () => m_Fixture.SetUploadStatus(control.UploadID, 300);
                control.Exec_Start(OneMBPieces(8), m_Fixture.DatasetID, null, FileCleanTypeCode.NoOperation, path, 0);

                Assert.True(control.Cancel);
                Assert.False(control.Abort, control.AbortComments);
                Assert.Equal(INIUpload.INIInstance.AcceptCancelComments, control.CancelComments);
                string record = m_Fixture.ReadUpload(control.UploadID);
                Assert.Contains("\"Action\":300", record);
                Assert.Contains(INIUpload.INIInstance.AcceptCancelComments, record);
            }
        }

        private UCSResultInfo CallDataset(UCSAPIControl inControl, string inDatasetCD)
        {
            return inControl.CallAPI_RetryControl(client => client.Get(string.Format("/dtsapi/2017-12-27/Owners/{0}/Datasets/cd@{1}", m_OwnerID, inDatasetCD)));
        }

        [Fact]
        public void UCSAPIControl_BadRequestUnauthorizedAndDown()
        {
            using (var control = new UCSAPIControl(INIRelayENV.GetInstance()))
            {
                Assert.Equal(System.Net.HttpStatusCode.OK, CallDataset(control, StandInFixture.c_DatasetCD).HttpStatus);
                var badRequest = Assert.Throws<UCSAPIControlBadRequest>(() => CallDataset(control, "NOSUCH"));
                Assert.Contains("[7002]", badRequest.Message);
            }

            string path = m_Fixture.WriteINI("UCS", "Wrong.ini",
                "FQDN=127.0.0.1", "Port=" + m_Fixture.RelayPort, "PrimaryOwnerCD=" + StandInFixture.c_OwnerCD, "AccessID=" + StandInFixture.c_AccessID, "AccessPassword=wrong");
            using (var control = new UCSAPIControl(new INIRelayENV("Wrong.ini")))
            {
                var unauthorized = Assert.Throws<UCSAPIControlBadRequest>(() => CallDataset(control, StandInFixture.c_DatasetCD));
                Assert.True(UCSAPIControl4Enqueue.CheckUnauthorized(unauthorized.InnerException));
            }

            m_Fixture.WriteINI("UCS", "Wrong.ini",
                "FQDN=127.0.0.1", "Port=" + StandInFixture.GetFreePort(), "PrimaryOwnerCD=" + StandInFixture.c_OwnerCD, "AccessID=a", "AccessPassword=b");
            using (var control = new UCSAPIControl(new INIRelayENV("Wrong.ini")))
            {
                int calls = 0;
                Assert.Throws<UCSAPIControlException>(() => control.CallAPI_RetryControl(client => { calls++; return client.Get("/api/2014-11-23/Owners"); }));
                Assert.Equal(INIDTSEnvironments.INIInstance.API_MaximumRetry + 1, calls);
            }
            File.Delete(path);
        }
    }
}
