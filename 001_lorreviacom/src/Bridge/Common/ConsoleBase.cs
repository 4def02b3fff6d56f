using System;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// The host of a console program: Run_Control runs Run with the module's log writer made
    /// first, and reports what Run lets escape. Messages are the numbered texts of the module's
    /// resource.
    /// </summary>
    public abstract class ConsoleBase
    {
        private string m_SystemCD;
        private ResourceBase m_Resource;
        private bool m_WriteConsole;
        private bool m_WriteLogFile;
        private bool m_WriteEventLog;
        private BRGLogWriter m_BRGLogWriter = null;

        /// <summary>
        /// inWriteConsole: error messages are written to the console (standard output, in red).
        /// inWriteLogFile: error messages are written to the module's log file.
        /// inWriteEventLog: the first value of WriteEventLog (messages also go to the event log).
        /// </summary>
        protected ConsoleBase(string inSystemCD, ResourceBase inResource, bool inWriteConsole, bool inWriteLogFile, bool inWriteEventLog)
        {
            m_SystemCD = inSystemCD;
            m_Resource = inResource;
            m_WriteConsole = inWriteConsole;
            m_WriteLogFile = inWriteLogFile;
            m_WriteEventLog = inWriteEventLog;
        }

        /// <summary>
        /// Whether the messages written to the log file also go to the event log.
        /// </summary>
        public bool WriteEventLog
        {
            get { return m_WriteEventLog; }
            set
            {
                m_WriteEventLog = value;
                if (m_BRGLogWriter != null)
                {
                    m_BRGLogWriter.WriteEventLog = value;
                }
            }
        }

        /// <summary>
        /// The work of the program.
        /// </summary>
        public abstract void Run();

        /// <summary>
        /// Makes the module's log writer (the first one becomes BRGLogWriter.FirstBRGLogWriter),
        /// runs Run, and reports an exception it lets escape as message 999 with exit code 12.
        /// </summary>
        public void Run_Control()
        {
            m_BRGLogWriter = new BRGLogWriter(m_SystemCD, m_Resource.ModuleName);
            m_BRGLogWriter.WriteEventLog = m_WriteEventLog;
            try
            {
                Run();
            }
            catch (Exception inEx)
            {
                Console.WriteLine();
                WriteErrorMessage(999, UserException.GetExceptionMessage(inEx));
                Environment.ExitCode = 12;
            }
        }

        /// <summary>
        /// Writes a numbered message of the module as an error: in red on standard output, and to
        /// the log (and the event log when WriteEventLog is set), as the constructor chose.
        /// </summary>
        public void WriteErrorMessage(int inMessageCD, params string[] inValues)
        {
            if (m_WriteConsole)
            {
                ConsoleCommon.WriteLine(m_Resource.GetMessage(inMessageCD, inValues), ConsoleColor.Red);
            }
            if (m_WriteLogFile && m_BRGLogWriter != null)
            {
                m_BRGLogWriter.WriteLogErrorMessage(null, null, m_Resource, inMessageCD, inValues);
            }
        }

        /// <summary>
        /// Reports an exception as message 999 of the module: in red on standard output when
        /// inWriteConsole is set, and always to the module's log file.
        /// </summary>
        public static void WriteExceptionMessage(bool inWriteConsole, string inSystemCD, ResourceBase inResource, Exception inException)
        {
            string text = UserException.GetExceptionMessage(inException);
            if (inWriteConsole)
            {
                ConsoleCommon.WriteLine(inResource.GetMessage(999, text), ConsoleColor.Red);
            }
            new BRGLogWriter(inSystemCD, inResource.ModuleName).WriteLogErrorMessage(null, null, inResource, 999, text);
        }
    }
}
