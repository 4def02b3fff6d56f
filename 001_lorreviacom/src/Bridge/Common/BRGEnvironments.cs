using System;
using System.IO;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// The folders of a system below the Bridge root: INI/&lt;SystemCD&gt;, Log/&lt;SystemCD&gt;,
    /// Temp/&lt;SystemCD&gt;. The root is &lt;CommonApplicationData&gt;/lorrevia.com/Bridge, or the folder
    /// the environment variable LORREVIA_BRIDGE_ROOT names.
    /// </summary>
    public class BRGEnvironments
    {
        private const string c_RootVariable = "LORREVIA_BRIDGE_ROOT";

        /// <summary>
        /// The system code of the Bridge framework itself.
        /// </summary>
        public const string BridgeSystemCD = "BRG";

        private static string s_MyComputerSID = null;

        public static string RootFolderPath
        {
            get
            {
                string root = Environment.GetEnvironmentVariable(c_RootVariable);
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        "lorrevia.com",
                        "Bridge");
                }
                return root;
            }
        }

        /// <summary>
        /// The folder that holds each system's log folder.
        /// </summary>
        public static string GetLogFolderPath()
        {
            return Path.Combine(RootFolderPath, "Log");
        }

        public static string ComputerName
        {
            get { return Environment.MachineName; }
        }

        /// <summary>
        /// The machine SID on Windows; elsewhere the machine ID of /etc/machine-id, or a GUID kept
        /// below the root. The same on every run.
        /// </summary>
        public static string MyComputerSID
        {
            get
            {
                if (s_MyComputerSID == null)
                {
                    s_MyComputerSID = doGetComputerSID();
                }
                return s_MyComputerSID;
            }
        }

        private static string doGetComputerSID()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                var account = new System.Security.Principal.NTAccount(ComputerName + "$");
                var sid = (System.Security.Principal.SecurityIdentifier)account.Translate(typeof(System.Security.Principal.SecurityIdentifier));
                return sid.AccountDomainSid.Value;
            }
            const string c_MachineIDPath = "/etc/machine-id";
            if (File.Exists(c_MachineIDPath))
            {
                string id = File.ReadAllText(c_MachineIDPath).Trim();
                if (id.Length > 0)
                {
                    return id;
                }
            }
            string path = Path.Combine(RootFolderPath, "MachineID");
            using (new WaitMutex("lorrevia.com.Bridge.Common.BRGEnvironments"))
            {
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(RootFolderPath);
                    File.WriteAllText(path, GUID.GetGUID());
                }
                return File.ReadAllText(path).Trim();
            }
        }

        private string m_SystemCD;

        public BRGEnvironments(string inSystemCD)
        {
            m_SystemCD = inSystemCD;
        }

        public string INIFileFolderPath
        {
            get { return Path.Combine(RootFolderPath, "INI", m_SystemCD); }
        }

        public string LogFolderPath
        {
            get { return Path.Combine(GetLogFolderPath(), m_SystemCD); }
        }

        public string TempFolderPath
        {
            get { return Path.Combine(RootFolderPath, "Temp", m_SystemCD); }
        }
    }
}
