using System.Collections.Generic;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Rest;

namespace lorrevia.com.UCS.Relay.Common
{
    /// <summary>
    /// How to reach the relay (DTS API) server: a settings file in the UCS system's INI folder
    /// (RelayENV.ini unless another name is given) with the keys FQDN, Port (80), PrimaryOwnerCD,
    /// AccessID, AccessPassword and HttpTimeoutMilliseconds (120000). Values are read once, when
    /// the object is made.
    /// </summary>
    public class INIRelayENV
    {
        /// <summary>
        /// The system code whose INI folder holds the file.
        /// </summary>
        public const string c_SystemCD = "UCS";

        /// <summary>
        /// The file read by GetInstance and by the programs when no other is named.
        /// </summary>
        public const string DefaultFileName = "RelayENV.ini";

        private const string c_FQDN = "FQDN";
        private const string c_Port = "Port";
        private const string c_PrimaryOwnerCD = "PrimaryOwnerCD";
        private const string c_AccessID = "AccessID";
        private const string c_AccessPassword = "AccessPassword";
        private const string c_HttpTimeoutMilliseconds = "HttpTimeoutMilliseconds";

        private static INIRelayENV s_INIRelayENV;

        /// <summary>
        /// The settings of the default file, read on first use.
        /// </summary>
        public static INIRelayENV GetInstance()
        {
            if (s_INIRelayENV == null)
            {
                s_INIRelayENV = new INIRelayENV(DefaultFileName);
            }
            return s_INIRelayENV;
        }

        private string m_INIFilePath;
        private int m_Port;
        private string m_AccessID;
        private string m_AccessPassword;
        private int m_HttpTimeoutMilliseconds;

        /// <summary>
        /// The relay server's host name, or its base URL with a scheme; empty when not set up.
        /// </summary>
        public string FQDN
        {
            get;
            private set;
        }

        /// <summary>
        /// The owner code the requests are made as, and the owner used when none is given; empty
        /// when not set.
        /// </summary>
        public string PrimaryOwnerCD
        {
            get;
            private set;
        }

        /// <param name="inFileName">a file name in the UCS INI folder, or a full path</param>
        public INIRelayENV(string inFileName)
        {
            INIFile tINIFile = new INIFile(new BRGEnvironments(c_SystemCD).INIFileFolderPath, inFileName, true, false);

            this.m_INIFilePath = tINIFile.INIFilePath;
            this.FQDN = tINIFile[c_FQDN].SingleValue.Trim();
            this.m_Port = tINIFile[c_Port].GetIntSingleValue(80);
            this.PrimaryOwnerCD = tINIFile[c_PrimaryOwnerCD].SingleValue.Trim();
            this.m_AccessID = tINIFile[c_AccessID].SingleValue.Trim();
            this.m_AccessPassword = tINIFile[c_AccessPassword].SingleValue;
            this.m_HttpTimeoutMilliseconds = tINIFile[c_HttpTimeoutMilliseconds].GetIntSingleValue(120000);
        }

        /// <summary>
        /// Throws RelaySettingErrorException naming every missing value (FQDN, PrimaryOwnerCD,
        /// AccessID, AccessPassword) and the file.
        /// </summary>
        public void CheckSetting2Throw()
        {
            List<string> tMissing = new List<string>();
            if (this.FQDN.Length == 0)
            {
                tMissing.Add(c_FQDN);
            }
            if (this.PrimaryOwnerCD.Length == 0)
            {
                tMissing.Add(c_PrimaryOwnerCD);
            }
            if (this.m_AccessID.Length == 0)
            {
                tMissing.Add(c_AccessID);
            }
            if (this.m_AccessPassword.Length == 0)
            {
                tMissing.Add(c_AccessPassword);
            }
            if (tMissing.Count > 0)
            {
                throw new RelaySettingErrorException(
                    "Relay setting missing: " + string.Join(", ", tMissing.ToArray()) + " (" + this.m_INIFilePath + ")");
            }
        }

        /// <summary>
        /// A new client for the relay server with these settings.
        /// </summary>
        public UCSRestClient GetUCSRestClient()
        {
            return new UCSRestClient(this.FQDN, this.m_Port, this.m_HttpTimeoutMilliseconds, this.PrimaryOwnerCD, this.m_AccessID, this.m_AccessPassword);
        }
    }
}
