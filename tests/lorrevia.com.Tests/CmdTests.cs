using lorrevia.com.Bridge.Common;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace lorrevia.com.Tests
{
    /// <summary>
    /// DTSUploadCmd run as its users start it: mono bin/DTSUploadCmd.exe with switches.
    /// </summary>
    [Collection("DTS")]
    public class CmdTests
    {
        private readonly StandInFixture m_Fixture;

        public CmdTests(StandInFixture inFixture)
        {
            m_Fixture = inFixture;
        }

        private string NewFile(string inName, int inLength)
        {
            string folder = Path.Combine(m_Fixture.RootFolderPath, "cmd", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, inName);
            File.WriteAllBytes(path, new byte[inLength]);
            return path;
        }

        private int Run(string inInput, out string outOutput, params string[] inArguments)
        {
            return m_Fixture.RunProgram("DTSUploadCmd.exe", inInput, out outOutput, inArguments);
        }

        /// <summary>
        /// The relay stand-in's record of the upload of a file, or null.
        /// </summary>
        private string FindUpload(string inFilePath)
        {
            string folder = Path.Combine(m_Fixture.RelayFolderPath, "Uploads");
            string name = "\"FileName\":\"" + Path.GetFileName(inFilePath) + "\"";
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder).Select(File.ReadAllText).FirstOrDefault(r => r.Contains(name) && r.Contains(Path.GetFileName(Path.GetDirectoryName(inFilePath))))
                : null;
        }

        [Fact]
        public void QuietUpload_Completes()
        {
            string path = NewFile("quiet.bin", 1500000);
            Assert.Equal(0, Run("", out string output, "/q:True", "/oc:" + StandInFixture.c_OwnerCD, "/dc:" + StandInFixture.c_DatasetCD, "/if:" + path));
            Assert.Contains("Complete!", output);
            string record = FindUpload(path);
            Assert.Contains("\"UploadStatus\":200", record);
            Assert.Contains("\"DatasetID\":\"" + m_Fixture.DatasetID + "\"", record);
        }

        [Fact]
        public void Interactive_AsksFirst()
        {
            string path = NewFile("asked.bin", 500000);
            Assert.Equal(4, Run("N\n", out string output, "/dc:" + StandInFixture.c_DatasetCD, "/if:" + path));
            Assert.Contains("DatasetName  : Dataset " + StandInFixture.c_DatasetCD, output);
            Assert.Contains("UploadFile   : " + path, output);
            Assert.Contains("Upload Go? [Y/N]", output);
            Assert.Null(FindUpload(path));

            Assert.Equal(0, Run("Y\n", out output, "/dc:" + StandInFixture.c_DatasetCD, "/if:" + path));
            Assert.Contains("100%", output);
            Assert.Contains("Complete!", output);
        }

        [Fact]
        public void DatePlaceholders_NameTheFile()
        {
            DateTime now = DateTime.UtcNow;
            string path = NewFile("log_" + now.ToString("yyyyMMdd") + ".bin", 1000);
            string pattern = Path.Combine(Path.GetDirectoryName(path), "log_%DATE-YYYY%%DATE-MM%%DATE-DD%.bin");
            Assert.Equal(0, Run("", out string output, "/q:True", "/dc:" + StandInFixture.c_DatasetCD, "/if:" + pattern));
            Assert.NotNull(FindUpload(path));
        }

        [Fact]
        public void Options_ReachTheTransfer()
        {
            string path = NewFile("options.bin", 2500000);
            Assert.Equal(0, Run("", out string output, "/q:True", "/dc:" + StandInFixture.c_DatasetCD, "/if:" + path,
                "/pl:1", "/nb:16", "/tc:2", "/cm:64", "/ht:20", "/ta:False"));
            string record = FindUpload(path);
            Assert.Contains("\"PieceLength\":1048576", record);
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(m_Fixture.RootFolderPath, "Log", "DTS", "DTSUploadCmd"), "UTC*.brglog")[0]);
            var messages = new DTS.Resource.DTSResource("DTSCommon");
            Assert.Contains("\t1010\t" + messages.GetMessage(1010, FileControl.EditFileSizeExtension(16 / 8 * 1024 * 1024) + "/sec"), log);
            Assert.Contains("\t1030\t" + messages.GetMessage(1030, "2"), log);
        }

        [Theory]
        [InlineData("/nb:20", StandInFixture.c_DatasetCD, "Multiple of 8")]
        [InlineData("/q:True", "NOSUCH", "7002")]
        [InlineData("/ta:True", StandInFixture.c_DatasetCD_Standard, "Transfer Acceleration")]
        [InlineData("/q:True", StandInFixture.c_DatasetCD_NotAllowed, "Upload Not Allowed")]
        public void ArgumentErrors_Exit8(string inSwitch, string inDatasetCD, string inText)
        {
            string path = NewFile("bad.bin", 1000);
            Assert.Equal(8, Run("", out string output, "/q:True", inSwitch, "/dc:" + inDatasetCD, "/if:" + path));
            Assert.Contains(new DTS.Resource.DTSResource("DTSUploadCmd").GetMessage(997, "").TrimEnd(), output);
            Assert.Contains(inText, output);
            Assert.Null(FindUpload(path));
        }

        [Fact]
        public void MissingFile_Exit8()
        {
            Assert.Equal(8, Run("", out string output, "/q:True", "/dc:" + StandInFixture.c_DatasetCD, "/if:" + Path.Combine(m_Fixture.RootFolderPath, "none.bin")));
            Assert.Contains("Not Found File", output);
        }

        [Fact]
        public void RelaySettingsMissing_Exit12()
        {
            string path = Path.Combine(m_Fixture.RootFolderPath, "INI", "UCS", "Empty.ini");
            File.WriteAllText(path, "");
            Assert.Equal(12, Run("", out string output, "/q:True", "/ini:Empty.ini", "/dc:" + StandInFixture.c_DatasetCD, "/if:" + NewFile("a.bin", 10)));
            Assert.Contains(new DTS.Resource.DTSResource("DTSUploadCmd").GetMessage(996, "").TrimEnd(), output);
            Assert.Contains("FQDN", output);
        }

        [Fact]
        public void StorageRefusal_ShowsTheAbortReason()
        {
            string bucket = m_Fixture.SetRelaySetting("Bucket", "no-such-bucket");
            try
            {
                Assert.Equal(12, Run("Y\n", out string output, "/dc:" + StandInFixture.c_DatasetCD, "/if:" + NewFile("refused.bin", 1000)));
                Assert.Contains("NoSuchBucket", output);
                Assert.DoesNotContain("Progress Thread Error", output);
            }
            finally
            {
                m_Fixture.SetRelaySetting("Bucket", bucket);
            }
        }
    }
}
