using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.DTS.Upload;
using lorrevia.com.UCS.Relay.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace lorrevia.com.Tests
{
    /// <summary>
    /// DTSUploadSRV run under mono-service, started and stopped with NTService as the Setting
    /// program does, against the stand-ins.
    /// </summary>
    [Collection("DTS")]
    public class ServiceTests : IDisposable
    {
        private readonly StandInFixture m_Fixture;
        private readonly string m_LogPath;
        private readonly long m_LogStart;
        private readonly string m_INIFolder;
        private NTService m_Service;

        public ServiceTests(StandInFixture inFixture)
        {
            m_Fixture = inFixture;
            m_Fixture.CloseInterruptedUploads();
            m_INIFolder = DTSEnvironments.Instance.INIFolderInfo.FullName;
            foreach (string path in Directory.GetFiles(m_INIFolder, "DTSUploadSRV*.ini"))
            {
                File.Delete(path);
            }
            WriteSRV();
            m_LogPath = Path.Combine(m_Fixture.RootFolderPath, "Log", "DTS", "DTSUploadSRV", "UTC" + DateTime.UtcNow.ToString("yyyyMMdd") + ".brglog");
            m_LogStart = File.Exists(m_LogPath) ? new FileInfo(m_LogPath).Length : 0;
        }

        public void Dispose()
        {
            if (m_Service != null && m_Service.Status != NTService.NTServiceStatus.Stopped)
            {
                m_Service.Stop_NoWait();
                m_Service.Wait();
            }
        }

        private void WriteSRV(params string[] inWatcherIDs)
        {
            string[] lines = { "ServiceStartWaitSeconds_Quick=0", "ServiceStartWaitSeconds_Boot=60", "UploadFileWriteCheckIntervalSeconds=1", "CheckEnqueueIntervalMilliSeconds=1000" };
            File.WriteAllLines(Path.Combine(m_INIFolder, INIUploadSRV.c_FileName), lines);
            File.AppendAllLines(Path.Combine(m_INIFolder, INIUploadSRV.c_FileName), Array.ConvertAll(inWatcherIDs, id => "WatcherIDs=" + id));
        }

        /// <summary>
        /// A watcher of a new folder; gives the folder.
        /// </summary>
        private string WriteWatcher(string inWatcherID, string inDatasetCD, string inDatasetID, params string[] inLines)
        {
            string folder = Path.Combine(m_Fixture.RootFolderPath, "watch", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The lines given come first: the first value of a key counts.
            File.WriteAllLines(Path.Combine(m_INIFolder, string.Format(INIUploadSRV_Setting_Watcher.c_FileName, inWatcherID)), inLines);
            File.AppendAllLines(Path.Combine(m_INIFolder, string.Format(INIUploadSRV_Setting_Watcher.c_FileName, inWatcherID)), new[]
            {
                "FolderPath=" + folder, "FileMask=*.csv", "WriteWatchSeconds=1", "OwnerCD=" + StandInFixture.c_OwnerCD,
                "DatasetID=" + inDatasetID, "DatasetCD=" + inDatasetCD,
            });
            return folder;
        }

        private string NewLog()
        {
            return StandInFixture.ReadFrom(m_LogPath, m_LogStart);
        }

        private static bool WaitFor(Func<bool> inCondition, int inSeconds)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!inCondition())
            {
                if (stopwatch.Elapsed.TotalSeconds > inSeconds)
                {
                    return false;
                }
                Thread.Sleep(200);
            }
            return true;
        }

        private void AssertMessage(int inMessageCD, int inSeconds = 60)
        {
            Assert.True(WaitFor(() => NewLog().Contains("\t" + inMessageCD + "\t"), inSeconds), "No message " + inMessageCD + " in:\n" + NewLog());
        }

        private void StartService(params string[] inArguments)
        {
            m_Service = NTService.GetNTService(BRGEnvironments_Service.DTSUploadSRV);
            Assert.NotNull(m_Service);
            m_Service.Start(inArguments);
        }

        private void StopService()
        {
            m_Service.Stop_NoWait();
            m_Service.Wait();
            Assert.Equal(NTService.NTServiceStatus.Stopped, m_Service.Status);
        }

        [Fact]
        public void Start_RefusedWithoutFQDN_AndWaitsAsTheStartKindSays()
        {
            string path = Path.Combine(m_Fixture.RootFolderPath, "INI", "UCS", INIRelayENV.DefaultFileName);
            string kept = File.ReadAllText(path);
            File.WriteAllText(path, kept.Replace("FQDN=127.0.0.1", "FQDN="));
            try
            {
                StartService(BRGEnvironments_Service.Argument_QuickStart);
                AssertMessage(900);
                Assert.True(WaitFor(() => m_Service.Status == NTService.NTServiceStatus.Stopped, 30));
            }
            finally
            {
                File.WriteAllText(path, kept);
            }

            WriteSRV("OFF");
            WriteWatcher("OFF", StandInFixture.c_DatasetCD, m_Fixture.DatasetID, "Enable=False");
            StartService();
            m_Service.Wait();
            Thread.Sleep(3000);
            Assert.DoesNotContain("\t905\t", NewLog());
            StopService();

            StartService(BRGEnvironments_Service.Argument_QuickStart);
            AssertMessage(905, 20);
            StopService();
        }

        [Fact]
        public void WatchedFile_IsUploadedThenBackedUpOrDeleted()
        {
            WriteSRV("BACKUP", "DELETE");
            string backupFolder = WriteWatcher("BACKUP", StandInFixture.c_DatasetCD, m_Fixture.DatasetID, "FileCleanType=100");
            string deleteFolder = WriteWatcher("DELETE", StandInFixture.c_DatasetCD, m_Fixture.DatasetID, "FileCleanType=200");
            File.WriteAllBytes(Path.Combine(backupFolder, "a.CSV"), new byte[300000]);
            File.WriteAllBytes(Path.Combine(backupFolder, "b.txt"), new byte[10]);
            File.WriteAllBytes(Path.Combine(deleteFolder, "c.csv"), new byte[1000]);
            StartService(BRGEnvironments_Service.Argument_QuickStart);

            Assert.True(WaitFor(() => NewLog().Split('\n').Length > 2 && System.Text.RegularExpressions.Regex.Matches(NewLog(), "\t290\t").Count == 2, 60), NewLog());
            string[] backedUp = Directory.GetFiles(Path.Combine(backupFolder, "Backup"), "a.CSV", SearchOption.AllDirectories);
            string uploadID = Path.GetFileName(Path.GetDirectoryName(Assert.Single(backedUp)));
            string record = m_Fixture.ReadUpload(uploadID);
            Assert.Contains("\"UploadStatus\":200", record);
            Assert.Contains(Path.Combine("Uploading", uploadID).Replace("/", "\\/"), record);
            Assert.True(File.Exists(Path.Combine(backupFolder, "b.txt")));
            Assert.Empty(Directory.GetFiles(deleteFolder, "*", SearchOption.AllDirectories));
            Assert.DoesNotContain(uploadID, File.ReadAllText(Path.Combine(m_INIFolder, string.Format(INIUploadSRV_Status_Watcher.c_FileName, "BACKUP"))));
            StopService();
        }

        [Fact]
        public void FileStillWritten_DisabledWatcher_ClosedDataset_AreNotTaken()
        {
            WriteSRV("SLOW", "OFF", "CLOSED");
            string slowFolder = WriteWatcher("SLOW", StandInFixture.c_DatasetCD, m_Fixture.DatasetID, "WriteWatchSeconds=4");
            WriteWatcher("OFF", StandInFixture.c_DatasetCD, m_Fixture.DatasetID, "Enable=False");
            string closedFolder = WriteWatcher("CLOSED", StandInFixture.c_DatasetCD_NotAllowed, m_Fixture.DatasetID_NotAllowed);
            string slowFile = Path.Combine(slowFolder, "slow.csv");
            File.WriteAllBytes(slowFile, new byte[100]);
            File.WriteAllBytes(Path.Combine(closedFolder, "closed.csv"), new byte[100]);
            StartService(BRGEnvironments_Service.Argument_QuickStart);

            AssertMessage(905);
            AssertMessage(113);
            File.AppendAllText(slowFile, "more");
            AssertMessage(111);
            File.SetLastWriteTimeUtc(slowFile, DateTime.UtcNow.AddMinutes(-1));
            AssertMessage(112);
            AssertMessage(122);
            AssertMessage(290);
            Assert.True(File.Exists(Path.Combine(closedFolder, "closed.csv")));
            StopService();
        }

        [Fact]
        public void SavedInstances_AreQueuedAgainAtStart()
        {
            WriteSRV("SAVED");
            string folder = WriteWatcher("SAVED", StandInFixture.c_DatasetCD, m_Fixture.DatasetID, "FileCleanType=200");
            string savedID = GUID.GetGUID();
            string savedFile = Path.Combine(folder, "Uploading", savedID, "saved.csv");
            Directory.CreateDirectory(Path.GetDirectoryName(savedFile));
            File.WriteAllBytes(savedFile, new byte[2000]);
            string goneID = GUID.GetGUID();
            File.WriteAllLines(Path.Combine(m_INIFolder, string.Format(INIUploadSRV_Status_Watcher.c_FileName, "SAVED")), new[]
            {
                "SavedInstances=100," + savedID + "," + savedFile,
                "SavedInstances=100," + goneID + "," + Path.Combine(folder, "Uploading", goneID, "gone.csv"),
            });
            StartService(BRGEnvironments_Service.Argument_QuickStart);

            AssertMessage(123);
            AssertMessage(290);
            Assert.Contains("\"UploadStatus\":200", m_Fixture.ReadUpload(savedID));
            Assert.False(File.Exists(savedFile));
            string status = File.ReadAllText(Path.Combine(m_INIFolder, string.Format(INIUploadSRV_Status_Watcher.c_FileName, "SAVED")));
            Assert.DoesNotContain(savedID, status);
            Assert.DoesNotContain(goneID, status);
            StopService();
        }

        /// <summary>
        /// An upload that storage refused: the server lists it for restart (800) for this host.
        /// </summary>
        private UploadControl StartRefused(int inLength, int? inNetworkBandwidthMbps)
        {
            string path = Path.Combine(m_Fixture.RootFolderPath, "in", Guid.NewGuid().ToString("N"), "cut.bin");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[inLength]);
            UploadControl control = m_Fixture.StartRefusedUpload(path, inNetworkBandwidthMbps);
            Assert.True(control.Abort);
            return control;
        }

        [Fact]
        public void InterruptedUploads_AreRestartedOnce()
        {
            string slowID;
            string waitingID;
            using (var slow = StartRefused(4 * 1024 * 1024, 8))
            {
                slowID = slow.UploadID;
            }
            using (var waiting = StartRefused(1000, null))
            {
                waitingID = waiting.UploadID;
            }
            StartService(BRGEnvironments_Service.Argument_QuickStart);

            // One worker: the second upload waits in the queue while the first is sent, and the
            // server keeps listing it.
            Assert.True(WaitFor(() => System.Text.RegularExpressions.Regex.Matches(NewLog(), "\t290\t").Count == 2, 60), NewLog());
            Assert.Contains("\"UploadStatus\":200", m_Fixture.ReadUpload(slowID));
            Assert.Contains("\"UploadStatus\":200", m_Fixture.ReadUpload(waitingID));
            Assert.Matches("\t120\t[^\n]*" + waitingID, NewLog());
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(NewLog(), "\t201\t[^\n]*" + waitingID));
            StopService();
        }

        [Fact]
        public void Timers_CleanOldContinueAndLogFiles()
        {
            string continueFile;
            string keyFile;
            using (var control = StartRefused(1000, null))
            {
                continueFile = UploadContinueFile.GetContinueFilePath(control);
                keyFile = control.KeyFilePath;
            }
            m_Fixture.CloseInterruptedUploads();
            DateTime old = DateTime.UtcNow.AddDays(-30);
            File.SetLastWriteTimeUtc(continueFile, old);
            string otherKeyFile = Path.Combine(Path.GetDirectoryName(keyFile), "old" + KeyFile.c_KeyFileExtension);
            File.WriteAllText(otherKeyFile, "x");
            File.SetLastWriteTimeUtc(otherKeyFile, old);
            string oldLog = Path.Combine(m_Fixture.RootFolderPath, "Log", "DTS", "DTSUploadOld", "UTC20200101.brglog");
            Directory.CreateDirectory(Path.GetDirectoryName(oldLog));
            File.WriteAllText(oldLog, "x");
            File.SetLastWriteTimeUtc(oldLog, old);
            StartService(BRGEnvironments_Service.Argument_QuickStart);

            AssertMessage(490);
            Assert.False(File.Exists(continueFile));
            Assert.False(File.Exists(keyFile));
            Assert.False(File.Exists(otherKeyFile));
            AssertMessage(590, 90);
            Assert.False(File.Exists(oldLog));
            Assert.True(File.Exists(m_LogPath));
            StopService();
        }

        [Fact]
        public void Unauthorized_StopsTheService()
        {
            string path = Path.Combine(m_Fixture.RootFolderPath, "INI", "UCS", INIRelayENV.DefaultFileName);
            string kept = File.ReadAllText(path);
            File.WriteAllText(path, kept.Replace("AccessPassword=" + StandInFixture.c_AccessPassword, "AccessPassword=wrong"));
            try
            {
                StartService(BRGEnvironments_Service.Argument_QuickStart);
                AssertMessage(5010);
                Assert.True(WaitFor(() => m_Service.Status == NTService.NTServiceStatus.Stopped, 60));
            }
            finally
            {
                File.WriteAllText(path, kept);
            }
        }

        [Fact]
        public void Stop_DisposesTheWatchersAndEnds()
        {
            WriteSRV("STOP");
            WriteWatcher("STOP", StandInFixture.c_DatasetCD, m_Fixture.DatasetID);
            StartService(BRGEnvironments_Service.Argument_QuickStart);
            AssertMessage(600);
            int pid = int.Parse(File.ReadAllText(NTService.GetLockFilePath(BRGEnvironments_Service.DTSUploadSRV)).Trim());

            StopService();
            AssertMessage(690);
            Assert.False(File.Exists(NTService.GetLockFilePath(BRGEnvironments_Service.DTSUploadSRV)));
            // Ended: gone, or a zombie its parent (this test host, which started it) has not reaped.
            string procStatus = "/proc/" + pid + "/status";
            Assert.True(WaitFor(() => !File.Exists(procStatus) || File.ReadAllText(procStatus).Contains("State:\tZ"), 10));
        }
    }
}
