using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Upload;
using System;
using System.IO;
using Xunit;

namespace lorrevia.com.Tests
{
    [Collection("DTS")]
    public class UploadSettingsTests
    {
        private static T NewInstance<T>()
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }

        private static string INIPath(string inFileName)
        {
            return Path.Combine(DTSEnvironments.Instance.INIFolderInfo.FullName, inFileName);
        }

        [Fact]
        public void INIUpload_KeepsOtherKeysWhenSaving()
        {
            string path = INIPath("DTSUpload.ini");
            string kept = File.ReadAllText(path);
            try
            {
                var upload = NewInstance<INIUpload>();
                Assert.Equal(8, upload.Default_PieceLengthMB);
                Assert.Equal(1, upload.MaximumRunCount);
                Assert.Equal(1, upload.HeartBeatIntervalSeconds);

                upload.Default_PieceLengthMB = 16;
                upload.Save();
                var reloaded = NewInstance<INIUpload>();
                Assert.Equal(16, reloaded.Default_PieceLengthMB);
                Assert.Equal(1, reloaded.HeartBeatIntervalSeconds);
            }
            finally
            {
                File.WriteAllText(path, kept);
            }
        }

        [Fact]
        public void INIUploadSRV_SavesWatchersAndTracksEveryChange()
        {
            string path = INIPath(INIUploadSRV.c_FileName);
            Assert.False(File.Exists(path));
            INIUploadSRV_Setting_Watcher saved = null;
            try
            {
                var srv = NewInstance<INIUploadSRV>();
                Assert.Equal(60, srv.ServiceStartWaitSeconds_Boot);
                Assert.Equal("Uploading", srv.UploadFolderName);
                Assert.Empty(srv.INIUploadSRV_Setting_Watchers);
                Assert.False(srv.Updated);

                srv.HttpTimeoutSeconds = 77;
                Assert.True(srv.Updated);
                saved = new INIUploadSRV_Setting_Watcher();
                saved.FolderPath = "/data/in";
                saved.FileMask = "*.csv";
                saved.OwnerCD = StandInFixture.c_OwnerCD;
                saved.NetworkBandwidthMbps = 64;
                srv.AddINIUploadSRV_Setting_Watcher(saved);
                srv.Save();
                Assert.False(srv.Updated);

                var reloaded = NewInstance<INIUploadSRV>();
                Assert.Equal(77, reloaded.HttpTimeoutSeconds);
                INIUploadSRV_Setting_Watcher watcher = Assert.Single(reloaded.INIUploadSRV_Setting_Watchers);
                Assert.Equal(saved.WatcherID, watcher.WatcherID);
                Assert.Equal("/data/in", watcher.FolderPath);
                Assert.Equal("*.csv", watcher.FileMask);
                Assert.Equal(64, watcher.NetworkBandwidthMbps);
                Assert.Null(watcher.PieceSizeMB);
                Assert.Equal(FileCleanTypeCode.Backup, watcher.FileCleanType);

                reloaded.CheckEnqueueIntervalMilliSeconds = 5000;
                Assert.True(reloaded.Updated);
                reloaded = NewInstance<INIUploadSRV>();
                reloaded.UploadFileWriteCheckIntervalSeconds = 3;
                Assert.True(reloaded.Updated);
                reloaded = NewInstance<INIUploadSRV>();
                reloaded.INIUploadSRV_Setting_Watchers[0].WriteWatchSeconds = 5;
                Assert.True(reloaded.Updated);

                File.AppendAllText(path, "WatcherIDs=ADDED" + Environment.NewLine);
                Assert.True(reloaded.Refresh());
                Assert.Equal(2, reloaded.INIUploadSRV_Setting_Watchers.Length);
            }
            finally
            {
                File.Delete(path);
                if (saved != null)
                {
                    File.Delete(INIPath(string.Format(INIUploadSRV_Setting_Watcher.c_FileName, saved.WatcherID)));
                }
            }
        }
    }
}
