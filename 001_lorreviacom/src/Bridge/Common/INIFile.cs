using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// A settings file of UTF-8 "Key=Value" lines. A key with several values stands on several
    /// lines, in order. Keys that are not in the file read as their defaults.
    /// </summary>
    public class INIFile
    {
        private string m_FolderPath;
        private string m_FileName;
        private bool m_ReadOnly;
        private Dictionary<string, List<string>> m_Values;
        private HashSet<string> m_ChangedKeys;
        private string m_LoadedStamp;

        /// <param name="inReadOnly">Save is refused when true</param>
        /// <param name="inCaseSensitive">keys are told apart by case when true</param>
        public INIFile(string inFolderPath, string inFileName, bool inReadOnly, bool inCaseSensitive)
        {
            m_FolderPath = inFolderPath;
            m_FileName = inFileName;
            m_ReadOnly = inReadOnly;
            var comparer = inCaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
            m_Values = new Dictionary<string, List<string>>(comparer);
            m_ChangedKeys = new HashSet<string>(comparer);
            doLoad();
        }

        public string INIFilePath
        {
            get { return Path.Combine(m_FolderPath, m_FileName); }
        }

        public INIAttribute INIAttribute
        {
            get { return new INIAttribute(this.INIFilePath); }
        }

        /// <summary>
        /// The handle of a key, also of a key that is not in the file.
        /// </summary>
        public INIKey this[string inKey]
        {
            get { return new INIKey(this, inKey); }
        }

        internal List<string> GetValues(string inKey)
        {
            List<string> values;
            return m_Values.TryGetValue(inKey, out values) ? values : null;
        }

        internal void SetValues(string inKey, List<string> inValues)
        {
            if (inValues == null)
            {
                m_Values.Remove(inKey);
            }
            else
            {
                m_Values[inKey] = inValues;
            }
            m_ChangedKeys.Add(inKey);
        }

        /// <summary>
        /// True, with every value read again, when the file changed since it was read.
        /// </summary>
        public bool Refresh()
        {
            if (doGetStamp() == m_LoadedStamp)
            {
                return false;
            }
            doLoad();
            return true;
        }

        /// <summary>
        /// Writes the keys set since the file was read into the file as it is now; keys that other
        /// processes changed and that were not set here stay as they are.
        /// </summary>
        public void Save(string inSystemCD)
        {
            if (m_ReadOnly)
            {
                throw new InvalidOperationException("INIFile is read only: " + this.INIFilePath);
            }
            using (new WaitMutex("lorrevia.com.Bridge.Common.INIFile." + inSystemCD))
            {
                var lines = new List<string>();
                var written = new HashSet<string>(m_ChangedKeys.Comparer);
                foreach (string line in doReadLines())
                {
                    string key = doGetKey(line);
                    if (key == null || !m_ChangedKeys.Contains(key))
                    {
                        lines.Add(line);
                    }
                    else if (written.Add(key))
                    {
                        doAddLines(lines, key);
                    }
                }
                foreach (string key in m_ChangedKeys)
                {
                    if (written.Add(key))
                    {
                        doAddLines(lines, key);
                    }
                }
                Directory.CreateDirectory(m_FolderPath);
                string tempPath = this.INIFilePath + ".tmp";
                File.WriteAllLines(tempPath, lines, new UTF8Encoding(false));
                if (File.Exists(this.INIFilePath))
                {
                    File.Delete(this.INIFilePath);
                }
                File.Move(tempPath, this.INIFilePath);
                doLoad();
            }
        }

        private void doAddLines(List<string> inLines, string inKey)
        {
            List<string> values = this.GetValues(inKey);
            if (values != null)
            {
                foreach (string value in values)
                {
                    inLines.Add(inKey + "=" + value);
                }
            }
        }

        private void doLoad()
        {
            m_Values.Clear();
            m_ChangedKeys.Clear();
            m_LoadedStamp = doGetStamp();
            foreach (string line in doReadLines())
            {
                string key = doGetKey(line);
                if (key == null)
                {
                    continue;
                }
                List<string> values;
                if (!m_Values.TryGetValue(key, out values))
                {
                    values = new List<string>();
                    m_Values.Add(key, values);
                }
                values.Add(line.Substring(line.IndexOf('=') + 1));
            }
        }

        private string[] doReadLines()
        {
            return File.Exists(this.INIFilePath) ? File.ReadAllLines(this.INIFilePath, Encoding.UTF8) : new string[0];
        }

        /// <summary>
        /// The key of a "Key=Value" line; null for a blank line, a comment (;) or a section.
        /// </summary>
        private static string doGetKey(string inLine)
        {
            int pos = inLine.IndexOf('=');
            if (pos <= 0 || inLine.StartsWith(";") || inLine.StartsWith("["))
            {
                return null;
            }
            return inLine.Substring(0, pos).Trim();
        }

        private string doGetStamp()
        {
            var info = new FileInfo(this.INIFilePath);
            return info.Exists ? info.Length + "/" + info.LastWriteTimeUtc.Ticks : "-";
        }
    }

    /// <summary>
    /// One key of an INIFile.
    /// </summary>
    public class INIKey
    {
        private INIFile m_INIFile;
        private string m_Key;

        internal INIKey(INIFile inINIFile, string inKey)
        {
            m_INIFile = inINIFile;
            m_Key = inKey;
        }

        /// <summary>
        /// Every value of the key in order; none when the key is not there. Null removes it.
        /// </summary>
        public string[] Params
        {
            get
            {
                List<string> values = m_INIFile.GetValues(m_Key);
                return values == null ? new string[0] : values.ToArray();
            }
            set
            {
                m_INIFile.SetValues(m_Key, value == null ? null : new List<string>(value));
            }
        }

        /// <summary>
        /// The first value, or empty when the key is not there.
        /// </summary>
        public string SingleValue
        {
            get
            {
                List<string> values = m_INIFile.GetValues(m_Key);
                return values == null || values.Count == 0 ? string.Empty : values[0];
            }
        }

        private bool doHasValue()
        {
            List<string> values = m_INIFile.GetValues(m_Key);
            return values != null && values.Count > 0;
        }

        public string GetStringSingleValue(string inDefault)
        {
            return doHasValue() ? this.SingleValue : inDefault;
        }

        public bool GetBoolSingleValue(bool inDefault)
        {
            bool value;
            return bool.TryParse(this.SingleValue.Trim(), out value) ? value : inDefault;
        }

        public int GetIntSingleValue(int inDefault)
        {
            int value;
            return int.TryParse(this.SingleValue.Trim(), out value) ? value : inDefault;
        }

        /// <summary>
        /// The number, or null when the key is not there or holds no number.
        /// </summary>
        public int? GetIntSingleValue_Nullable()
        {
            int value;
            return int.TryParse(this.SingleValue.Trim(), out value) ? value : (int?)null;
        }

        public void SetStringSingleValue(string inValue)
        {
            m_INIFile.SetValues(m_Key, new List<string> { inValue ?? string.Empty });
        }

        public void SetBoolSingleValue(bool inValue)
        {
            this.SetStringSingleValue(inValue.ToString());
        }

        public void SetIntSingleValue(int inValue)
        {
            this.SetStringSingleValue(inValue.ToString());
        }

        /// <summary>
        /// Null removes the key.
        /// </summary>
        public void SetIntSingleValue_Nullable(int? inValue)
        {
            if (inValue.HasValue)
            {
                this.SetIntSingleValue(inValue.Value);
            }
            else
            {
                this.Params = null;
            }
        }
    }

    /// <summary>
    /// The file behind an INIFile.
    /// </summary>
    public class INIAttribute
    {
        internal INIAttribute(string inFilePath)
        {
            this.FilePath = inFilePath;
        }

        public string FilePath { get; private set; }

        public bool Exists
        {
            get { return File.Exists(this.FilePath); }
        }
    }
}
