using System;
using System.IO;
using Xunit;

namespace lorrevia.com.Tests
{
    /// <summary>
    /// Every test class runs in this one collection: one Bridge root for the whole run, in a fresh
    /// temporary folder named by LORREVIA_BRIDGE_ROOT before any settings are read.
    /// </summary>
    [CollectionDefinition("DTS")]
    public class DTSCollection : ICollectionFixture<StandInFixture>
    {
    }

    public class StandInFixture : IDisposable
    {
        public string RootFolderPath { get; private set; }

        /// <summary>
        /// The S3 service URL of the region us-east-1 in AWSEnvironments.ini.
        /// </summary>
        public string S3URL { get; private set; }

        public StandInFixture()
        {
            this.RootFolderPath = Path.Combine(Path.GetTempPath(), "dts-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.RootFolderPath);
            Environment.SetEnvironmentVariable("LORREVIA_BRIDGE_ROOT", this.RootFolderPath);

            this.S3URL = "http://127.0.0.1:" + GetFreePort();
            WriteINI("AWS", "AWSEnvironments.ini",
                "Endpoints=Local S3,us-east-1,True," + this.S3URL,
                "Endpoints=Asia Pacific (Tokyo),ap-northeast-1");
        }

        public static int GetFreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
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
