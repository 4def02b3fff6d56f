using Microsoft.Win32;
using System;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// The registry key of a system: Software\lorrevia.com\Bridge\&lt;SystemCD&gt; under the current user
    /// or the machine. Mono keeps the registry in files.
    /// </summary>
    public abstract class RegBase : IDisposable
    {
        public enum RegTypeCode
        {
            User,
            Machine,
        }

        protected RegistryKey m_Key;

        protected RegBase(RegTypeCode inRegType, string inSystemCD, bool inWritable)
        {
            RegistryKey root = inRegType == RegTypeCode.User ? Registry.CurrentUser : Registry.LocalMachine;
            string path = @"Software\lorrevia.com\Bridge\" + inSystemCD;
            m_Key = inWritable ? root.CreateSubKey(path) : root.OpenSubKey(path, false);
        }

        public void Dispose()
        {
            if (m_Key != null)
            {
                m_Key.Dispose();
                m_Key = null;
            }
        }
    }

    public class RegReader : RegBase
    {
        public RegReader(RegTypeCode inRegType, string inSystemCD)
            : base(inRegType, inSystemCD, false)
        { }

        /// <summary>
        /// The stored string, or the default when the key or the value is not there.
        /// </summary>
        public string GetString(string inName, string inDefault)
        {
            return m_Key == null ? inDefault : (m_Key.GetValue(inName, inDefault) as string ?? inDefault);
        }
    }

    public class RegWriter : RegBase
    {
        public RegWriter(RegTypeCode inRegType, string inSystemCD)
            : base(inRegType, inSystemCD, true)
        { }

        public void SaveString(string inName, string inValue)
        {
            m_Key.SetValue(inName, inValue ?? string.Empty, RegistryValueKind.String);
        }
    }
}
