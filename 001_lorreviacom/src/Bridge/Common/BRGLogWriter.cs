using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Writes numbered messages of a module, one line each (UTC time, level, module/sub-module,
    /// owner code, number, text), to Log/&lt;SystemCD&gt;/&lt;Module&gt;/UTCyyyymmdd.brglog, and to the event
    /// log when WriteEventLog is set. The first writer made is shared as FirstBRGLogWriter.
    /// </summary>
    public class BRGLogWriter
    {
        private static readonly object s_Lock = new object();

        public static BRGLogWriter FirstBRGLogWriter { get; private set; }

        /// <summary>
        /// The owner code written when a message names none.
        /// </summary>
        public static string DefaultOwnerCD { get; set; }

        private string m_SystemCD;
        private string m_ModuleName;

        public bool OmitSubModuleInEventLog { get; set; }

        public bool WriteEventLog { get; set; }

        public BRGLogWriter(string inSystemCD, string inModuleName)
        {
            m_SystemCD = inSystemCD;
            m_ModuleName = inModuleName;
            lock (s_Lock)
            {
                if (FirstBRGLogWriter == null)
                {
                    FirstBRGLogWriter = this;
                }
            }
        }

        public string LogFolderPath
        {
            get { return Path.Combine(new BRGEnvironments(m_SystemCD).LogFolderPath, m_ModuleName); }
        }

        public void WriteLogInformationMessage(string inSubModule, string inOwnerCD, ResourceBase inResource, int inMessageCD, params string[] inValues)
        {
            doWrite(EventLogEntryType.Information, inSubModule, inOwnerCD, inResource, inMessageCD, inValues);
        }

        public void WriteLogWarningMessage(string inSubModule, string inOwnerCD, ResourceBase inResource, int inMessageCD, params string[] inValues)
        {
            doWrite(EventLogEntryType.Warning, inSubModule, inOwnerCD, inResource, inMessageCD, inValues);
        }

        public void WriteLogErrorMessage(string inSubModule, string inOwnerCD, ResourceBase inResource, int inMessageCD, params string[] inValues)
        {
            doWrite(EventLogEntryType.Error, inSubModule, inOwnerCD, inResource, inMessageCD, inValues);
        }

        private void doWrite(EventLogEntryType inLevel, string inSubModule, string inOwnerCD, ResourceBase inResource, int inMessageCD, string[] inValues)
        {
            DateTime now = DateTime.UtcNow;
            string text = inResource.GetMessage(inMessageCD, inValues);
            string module = string.IsNullOrEmpty(inSubModule) ? m_ModuleName : m_ModuleName + "/" + inSubModule;
            string line = string.Join("\t",
                now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                inLevel.ToString(),
                module,
                inOwnerCD ?? DefaultOwnerCD ?? string.Empty,
                inMessageCD.ToString(CultureInfo.InvariantCulture),
                text.Replace("\r", " ").Replace("\n", " "));
            lock (s_Lock)
            {
                Directory.CreateDirectory(this.LogFolderPath);
                File.AppendAllText(
                    Path.Combine(this.LogFolderPath, "UTC" + now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".brglog"),
                    line + Environment.NewLine,
                    new UTF8Encoding(false));
            }
            if (this.WriteEventLog)
            {
                string source = this.OmitSubModuleInEventLog ? m_ModuleName : module;
                EventLog.WriteEntry(m_ModuleName, "[" + inMessageCD + "] " + source + Environment.NewLine + text, inLevel, inMessageCD);
            }
        }
    }
}
