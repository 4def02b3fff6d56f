using lorrevia.com.Bridge.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace lorrevia.com.Tests
{
    /// <summary>
    /// Every test class runs in this one collection: one Bridge root for the whole run, in a fresh
    /// temporary folder named by LORREVIA_BRIDGE_ROOT before any settings are read, with the relay
    /// stand-in (stubs/DTSRelayServer) and s3rver started on free loopback ports.
    /// </summary>
    [CollectionDefinition("DTS")]
    public class DTSCollection : ICollectionFixture<StandInFixture>
    {
    }

    public class StandInFixture : IDisposable
    {
        public const string c_OwnerCD = "OWNER01";
        public const string c_AccessID = "test-id";
        public const string c_AccessPassword = "test-pw";
        public const string c_Bucket = "dts-test-bucket";
        public const string c_DatasetCD = "DS01";
        public const string c_DatasetCD_Standard = "DSSTD";
        public const string c_DatasetCD_NotAllowed = "DSNO";

        public string RootFolderPath { get; private set; }
        public string RepositoryPath { get; private set; }

        /// <summary>
        /// The S3 service URL of the region us-east-1 in AWSEnvironments.ini.
        /// </summary>
        public string S3URL { get; private set; }
        public string S3FolderPath { get; private set; }
        public string RelayFolderPath { get; private set; }
        public int RelayPort { get; private set; }
        public string DatasetID { get; private set; }
        public string DatasetID_Standard { get; private set; }
        public string DatasetID_NotAllowed { get; private set; }

        private Process m_S3rver;
        private Process m_Relay;

        public StandInFixture()
        {
            this.RootFolderPath = Path.Combine(Path.GetTempPath(), "dts-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.RootFolderPath);
            Environment.SetEnvironmentVariable("LORREVIA_BRIDGE_ROOT", this.RootFolderPath);
            // As the programs' hosts do before anything else, the first log writer is made here.
            new BRGLogWriter("DTS", "DTSUploadTests");
            this.RepositoryPath = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(this.RepositoryPath, "DTSUpload.sln")))
            {
                this.RepositoryPath = Path.GetDirectoryName(this.RepositoryPath.TrimEnd('/'));
            }

            int s3Port = GetFreePort();
            this.S3URL = "http://127.0.0.1:" + s3Port;
            this.S3FolderPath = Path.Combine(this.RootFolderPath, "s3");
            Directory.CreateDirectory(this.S3FolderPath);
            WriteINI("AWS", "AWSEnvironments.ini",
                "Endpoints=Local S3,us-east-1,True," + this.S3URL,
                "Endpoints=Asia Pacific (Tokyo),ap-northeast-1");
            m_S3rver = Start(Path.Combine(this.RepositoryPath, "stubs", "node_modules", ".bin", "s3rver"),
                "-d \"" + this.S3FolderPath + "\" -p " + s3Port + " -a 127.0.0.1 --silent --configure-bucket " + c_Bucket);

            this.RelayPort = GetFreePort();
            this.RelayFolderPath = Path.Combine(this.RootFolderPath, "relay");
            Directory.CreateDirectory(Path.Combine(this.RelayFolderPath, "Datasets"));
            File.WriteAllLines(Path.Combine(this.RelayFolderPath, "relay.ini"), new[]
            {
                "AccessID=" + c_AccessID, "AccessPassword=" + c_AccessPassword, "Owner=" + c_OwnerCD,
                "Bucket=" + c_Bucket, "Region=us-east-1", "StorageAccessKey=S3RVER", "StorageSecretKey=S3RVER",
                "S3ServerSideEncoding=False",
            });
            this.DatasetID = WriteDataset(c_DatasetCD, 100, true);
            this.DatasetID_Standard = WriteDataset(c_DatasetCD_Standard, 200, true);
            this.DatasetID_NotAllowed = WriteDataset(c_DatasetCD_NotAllowed, 100, false);
            WriteINI("UCS", "RelayENV.ini",
                "FQDN=127.0.0.1", "Port=" + this.RelayPort, "PrimaryOwnerCD=" + c_OwnerCD,
                "AccessID=" + c_AccessID, "AccessPassword=" + c_AccessPassword);
            WriteINI("DTS", "DTSEnvironments.ini", "API_MaximumRetry=2", "API_RetryIntervalMilliseconds=100");
            WriteINI("DTS", "DTSUpload.ini", "HeartBeatIntervalSeconds=1");
            m_Relay = Start("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DTSRelayServer.exe") + "\" " + this.RelayPort + " \"" + this.RelayFolderPath + "\"");

            WaitForPort(s3Port);
            WaitForPort(this.RelayPort);
        }

        public string WriteDataset(string inDatasetCD, int inDatasetType, bool inAllowUpload)
        {
            string id = GUID.GetGUID();
            File.WriteAllText(Path.Combine(this.RelayFolderPath, "Datasets", inDatasetCD + ".json"),
                "{\"OwnerCD\":\"" + c_OwnerCD + "\",\"DatasetID\":\"" + id + "\",\"DatasetCD\":\"" + inDatasetCD
                + "\",\"DatasetName\":\"Dataset " + inDatasetCD + "\",\"DatasetType\":" + inDatasetType
                + ",\"AllowUpload\":" + (inAllowUpload ? "true" : "false") + "}");
            return id;
        }

        /// <summary>
        /// The relay stand-in's record of an upload.
        /// </summary>
        public string ReadUpload(string inUploadID)
        {
            return File.ReadAllText(Path.Combine(this.RelayFolderPath, "Uploads", inUploadID + ".json"));
        }

        /// <summary>
        /// Replaces a line of relay.ini, such as "Bucket=...", and gives back the line it replaced.
        /// </summary>
        public string SetRelaySetting(string inKey, string inValue)
        {
            string path = Path.Combine(this.RelayFolderPath, "relay.ini");
            string[] lines = File.ReadAllLines(path);
            string old = null;
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].StartsWith(inKey + "="))
                {
                    old = lines[i].Substring(inKey.Length + 1);
                    lines[i] = inKey + "=" + inValue;
                }
            }
            File.WriteAllLines(path, lines);
            return old;
        }

        /// <summary>
        /// The stored object of an S3 key with its metadata file, or null when it is not there.
        /// </summary>
        public byte[] ReadS3Object(string inKey, out string outMetadata)
        {
            string path = Path.Combine(this.S3FolderPath, c_Bucket, inKey + "._S3rver_object");
            outMetadata = File.Exists(path) ? File.ReadAllText(path.Replace("._S3rver_object", "._S3rver_metadata.json")) : null;
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        /// <summary>
        /// Sets the uploads the server lists for restart (status 800) to cancelled, so that a
        /// service started next restarts only what its test leaves.
        /// </summary>
        public void CloseInterruptedUploads()
        {
            string folder = Path.Combine(this.RelayFolderPath, "Uploads");
            if (Directory.Exists(folder))
            {
                foreach (string path in Directory.GetFiles(folder))
                {
                    File.WriteAllText(path, File.ReadAllText(path).Replace("\"UploadStatus\":800", "\"UploadStatus\":300"));
                }
            }
        }

        /// <summary>
        /// Starts an upload of a file that storage refuses (no such bucket), as a cut off upload
        /// is left: the continue file kept and the server listing it for restart (800).
        /// </summary>
        public DTS.Upload.UploadControl StartRefusedUpload(string inPath, int? inNetworkBandwidthMbps)
        {
            string bucket = SetRelaySetting("Bucket", "no-such-bucket");
            try
            {
                var control = new DTS.Upload.UploadControl(UCS.Relay.Common.INIRelayENV.GetInstance(), DTS.Json.UploadAgentTypeCode.WindowsCommand, Code_OwnerCD.GetID(c_OwnerCD));
                control.Exec_Start(new DTS.Common.SpecifiedInfo(inNetworkBandwidthMbps, null, null, 1, false, 30), this.DatasetID, null, DTS.Upload.FileCleanTypeCode.NoOperation, inPath, 0);
                return control;
            }
            finally
            {
                SetRelaySetting("Bucket", bucket);
            }
        }

        /// <summary>
        /// A file's text from a position on, while another process may be writing it.
        /// </summary>
        public static string ReadFrom(string inPath, long inStart)
        {
            if (!File.Exists(inPath))
            {
                return string.Empty;
            }
            using (var stream = new FileStream(inPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Position = inStart;
                return new StreamReader(stream).ReadToEnd();
            }
        }

        public void SetUploadStatus(string inUploadID, int inStatus)
        {
            string path = Path.Combine(this.RelayFolderPath, "Uploads", inUploadID + ".json");
            File.WriteAllText(path, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(path), "\"UploadStatus\":\\d+", "\"UploadStatus\":" + inStatus));
        }

        public static int GetFreePort()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static Process Start(string inFileName, string inArguments)
        {
            var info = new ProcessStartInfo(inFileName, inArguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            var process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        private static void WaitForPort(int inPort)
        {
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", inPort))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("Nothing listens on port " + inPort);
        }

        /// <summary>
        /// Runs a program of bin/ at the root under mono, with the given standard input; gives its
        /// exit code and its output.
        /// </summary>
        public int RunProgram(string inProgram, string inInput, out string outOutput, params string[] inArguments)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(this.RepositoryPath, "bin", inProgram) + "\" " + string.Join(" ", Array.ConvertAll(inArguments, a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(info))
            {
                process.StandardInput.Write(inInput);
                process.StandardInput.Close();
                outOutput = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Writes a settings file of the INI folder of a system.
        /// </summary>
        public string WriteINI(string inSystemCD, string inFileName, params string[] inLines)
        {
            string folder = Path.Combine(this.RootFolderPath, "INI", inSystemCD);
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, inFileName);
            File.WriteAllLines(path, inLines);
            return path;
        }

        public void Dispose()
        {
            foreach (var process in new[] { m_Relay, m_S3rver })
            {
                try
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
                catch (InvalidOperationException)
                {
                }
            }
            try
            {
                Directory.Delete(this.RootFolderPath, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
