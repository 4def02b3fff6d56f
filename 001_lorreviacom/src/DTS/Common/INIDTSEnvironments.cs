/*
 * Holds four integer settings read from DTSEnvironments.ini in the INI folder given by
 * DTSEnvironments.Instance, exposed through one lazily created instance. Each setting is a value
 * field plus a changed flag: the setter raises the flag only when the value actually differs, and
 * doLoad and Save both clear every flag. Save writes back just the flagged keys, so unchanged
 * values are not rewritten. Creation of the instance is serialized with a named WaitMutex.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    public class INIDTSEnvironments
    {
        /// <summary>
        /// Name of the WaitMutex that guards first creation of the instance in INIInstance.
        /// </summary>
        private const string c_WaitMutexString = "lorrevia.com.DTS.Common.INIDTSEnvironments";
        private static INIDTSEnvironments s_INIDTSEnvironments;

        public const string c_FileName = "DTSEnvironments.ini";

        /// <summary>
        /// Double-checked creation: the outer null test skips the mutex once the instance exists,
        /// and the inner test stops a second instance when two threads pass the outer test
        /// together.
        /// </summary>
        public static INIDTSEnvironments INIInstance
        {
            get
            {
                if (s_INIDTSEnvironments == null)
                {
                    using (new WaitMutex(c_WaitMutexString))
                    {
                        if (s_INIDTSEnvironments == null)
                        {
                            s_INIDTSEnvironments = new INIDTSEnvironments();
                        }
                    }
                }
               return s_INIDTSEnvironments;
            }
        }

        /// <summary>
        /// Opened in the constructor, read by doLoad and written by Save; all four settings live in
        /// this one file.
        /// </summary>
        private INIFile m_INIFile;

        // API_HttpTimeout
        private const string c_API_HttpTimeoutMilliseconds = "API_HttpTimeoutMilliseconds";
        private int m_API_HttpTimeoutMilliseconds;
        /// <summary>
        /// Changed flag for the timeout: set only by the setter, cleared by doLoad and Save, and
        /// read by Save to decide whether to write the key.
        /// </summary>
        private bool m_UpdatedAPI_HttpTimeoutMilliseconds;
        public int API_HttpTimeoutMilliseconds
        {
            get
            {
                return this.m_API_HttpTimeoutMilliseconds;
            }
            set
            {
                // Assigning the current value returns early, so the flag stays false and Save
                // leaves the key alone.
                if (this.m_API_HttpTimeoutMilliseconds == value)
                {
                    return;
                }
                this.m_API_HttpTimeoutMilliseconds = value;
                this.m_UpdatedAPI_HttpTimeoutMilliseconds = true;
            }
        }

        // API_MaximumRetry
        private const string c_API_MaximumRetry = "API_MaximumRetry";
        private int m_API_MaximumRetry;
        private bool m_UpdatedAPI_MaximumRetry;
        public int API_MaximumRetry
        {
            get
            {
                return this.m_API_MaximumRetry;
            }
            set
            {
                if (this.m_API_MaximumRetry == value)
                {
                    return;
                }
                this.m_API_MaximumRetry = value;
                this.m_UpdatedAPI_MaximumRetry = true;
            }
        }

        // API_RetryIntervalMilliseconds
        private const string c_API_RetryIntervalMilliseconds = "API_RetryIntervalMilliseconds";
        private int m_API_RetryIntervalMilliseconds;
        private bool m_UpdatedAPI_RetryIntervalMilliseconds;
        public int API_RetryIntervalMilliseconds
        {
            get
            {
                return this.m_API_RetryIntervalMilliseconds;
            }
            set
            {
                if (this.m_API_RetryIntervalMilliseconds == value)
                {
                    return;
                }
                this.m_API_RetryIntervalMilliseconds = value;
                this.m_UpdatedAPI_RetryIntervalMilliseconds = true;
            }
        }

        // MaximumNetworkBandwidthMbps
        private const string c_MaximumNetworkBandwidthMbps = "MaximumNetworkBandwidthMbps";
        private int m_MaximumNetworkBandwidthMbps;
        private bool m_UpdatedMaximumNetworkBandwidthMbps;
        public int MaximumNetworkBandwidthMbps
        {
            get
            {
                return this.m_MaximumNetworkBandwidthMbps;
            }
            set
            {
                if (this.m_MaximumNetworkBandwidthMbps == value)
                {
                    return;
                }
                this.m_MaximumNetworkBandwidthMbps = value;
                this.m_UpdatedMaximumNetworkBandwidthMbps = true;
            }
        }

        /// <summary>
        /// Private so INIInstance is the only way to get an object; the file is read once here, and
        /// later edits to it are not picked up by this instance.
        /// </summary>
        private INIDTSEnvironments()
        {
            this.m_INIFile = new INIFile(DTSEnvironments.Instance.INIFolderInfo.FullName, c_FileName, false, false);
            this.doLoad();
        }

        /// <summary>
        /// Each read passes its own default: 120000 ms (two minutes) for the HTTP timeout, 24
        /// retries, 500 ms between retries and 1024 Mbps for bandwidth.
        /// </summary>
        private void doLoad()
        {
            this.m_API_HttpTimeoutMilliseconds = this.m_INIFile[c_API_HttpTimeoutMilliseconds].GetIntSingleValue(120000);
            this.m_API_MaximumRetry = this.m_INIFile[c_API_MaximumRetry].GetIntSingleValue(24);
            this.m_API_RetryIntervalMilliseconds = this.m_INIFile[c_API_RetryIntervalMilliseconds].GetIntSingleValue(500);
            this.m_MaximumNetworkBandwidthMbps = this.m_INIFile[c_MaximumNetworkBandwidthMbps].GetIntSingleValue(1024);
            // The fields are assigned directly rather than through the setters, and the flags are
            // then cleared, so freshly loaded values are never treated as changes.
            this.doClearUpdate();
        }

        private void doClearUpdate()
        {
            this.m_UpdatedAPI_HttpTimeoutMilliseconds = false;
            this.m_UpdatedAPI_MaximumRetry = false;
            this.m_UpdatedAPI_RetryIntervalMilliseconds = false;
            this.m_UpdatedMaximumNetworkBandwidthMbps = false;
        }

        /// <summary>
        /// Example: changing API_MaximumRetry from 24 to 30 flags only that key, so only it is
        /// written. The file's Save("DTS") still runs when no flag is set, and the flags are
        /// cleared after it.
        /// </summary>
        public void Save()
        {
            if (this.m_UpdatedAPI_HttpTimeoutMilliseconds)
            {
                this.m_INIFile[c_API_HttpTimeoutMilliseconds].SetIntSingleValue(this.m_API_HttpTimeoutMilliseconds);
            }
            if (this.m_UpdatedAPI_MaximumRetry)
            {
                this.m_INIFile[c_API_MaximumRetry].SetIntSingleValue(this.m_API_MaximumRetry);
            }
            if (this.m_UpdatedAPI_RetryIntervalMilliseconds)
            {
                this.m_INIFile[c_API_RetryIntervalMilliseconds].SetIntSingleValue(this.m_API_RetryIntervalMilliseconds);
            }
            if (this.m_UpdatedMaximumNetworkBandwidthMbps)
            {
                this.m_INIFile[c_MaximumNetworkBandwidthMbps].SetIntSingleValue(this.m_MaximumNetworkBandwidthMbps);
            }
            this.m_INIFile.Save("DTS");
            this.doClearUpdate();
        }
    }
}
