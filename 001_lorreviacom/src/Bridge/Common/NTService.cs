using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Text;
using System.Threading;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Status, start and stop of an installed service. It never throws for a service that is not
    /// there: GetNTService gives null.
    /// On Windows it is a ServiceController. Under Mono a service is run by mono-service:
    /// - installed: the service's program (DTSUploadSRV.exe for BRGEnvironments_Service.DTSUploadSRV,
    ///   UCSConditionSRV.exe for UCSConditionSRV) stands in the folder of the running program, the
    ///   folder of the programs;
    /// - lock file: GetLockFilePath, &lt;BRGEnvironments.RootFolderPath&gt;/Temp/BRG/&lt;service name&gt;.lock;
    ///   mono-service writes its process ID in it and removes it when it ends;
    /// - Running: the lock file names a live mono-service process that catches SIGTERM (mono-service
    ///   does so once OnStart has returned); Pending: that process does not catch SIGTERM yet, or a
    ///   start of this process has not yet written the lock file, or a stop of this process has not
    ///   yet ended it; Stopped: otherwise;
    /// - Start: mono &lt;mono-service.exe beside the running mscorlib&gt; -d:&lt;program folder&gt;
    ///   -l:&lt;lock file&gt; -n:&lt;service name&gt; &lt;program&gt; &lt;arguments&gt;, in a session of its own,
    ///   without standard input and output;
    /// - Stop: SIGTERM to the process the lock file names (mono-service then calls OnStop), once it
    ///   catches SIGTERM: before that, SIGTERM would end it at once, without OnStop.
    /// </summary>
    public class NTService
    {
        /// <summary>
        /// Pending: starting or stopping. Paused: paused (Windows only).
        /// </summary>
        public enum NTServiceStatus
        {
            Stopped,
            Running,
            Pending,
            Paused,
        }

        private const int c_PollMilliseconds = 250;
        /// <summary>How long Stop_NoWait waits, at most, for a starting service to catch SIGTERM.</summary>
        private const int c_SignalReadySeconds = 30;

        private static readonly bool s_IsMono = Type.GetType("Mono.Runtime") != null;

        private static readonly Dictionary<string, string> s_ProgramFileNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { BRGEnvironments_Service.DTSUploadSRV, "DTSUploadSRV.exe" },
            { BRGEnvironments_Service.UCSConditionSRV, "UCSConditionSRV.exe" },
        };

        private static readonly object s_Lock = new object();
        /// <summary>Under Mono: the process ID of a start or a stop of this process, by service name.</summary>
        private static readonly Dictionary<string, int> s_StartingPIDs = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, int> s_StoppingPIDs = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        private string m_ServiceName;
        private string m_ProgramFilePath;

        private NTService(string inServiceName, string inProgramFilePath)
        {
            m_ServiceName = inServiceName;
            m_ProgramFilePath = inProgramFilePath;
        }

        /// <summary>
        /// The longest time Wait waits, in seconds (60 by default).
        /// </summary>
        public int WaitSeconds { get; set; } = 60;

        internal static bool IsMono
        {
            get { return s_IsMono; }
        }

        /// <summary>
        /// The installed service of that name, or null.
        /// </summary>
        public static NTService GetNTService(string inServiceName)
        {
            if (s_IsMono)
            {
                string fileName;
                if (!s_ProgramFileNames.TryGetValue(inServiceName, out fileName))
                {
                    return null;
                }
                string programFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
                if (!File.Exists(programFilePath))
                {
                    return null;
                }
                return new NTService(inServiceName, programFilePath);
            }

            ServiceController[] services = ServiceController.GetServices();
            try
            {
                foreach (ServiceController service in services)
                {
                    if (string.Compare(service.ServiceName, inServiceName, true) == 0)
                    {
                        return new NTService(service.ServiceName, null);
                    }
                }
                return null;
            }
            finally
            {
                foreach (ServiceController service in services)
                {
                    service.Dispose();
                }
            }
        }

        /// <summary>
        /// Under Mono: the lock file of a service, &lt;BRGEnvironments.RootFolderPath&gt;/Temp/BRG/&lt;service name&gt;.lock.
        /// </summary>
        public static string GetLockFilePath(string inServiceName)
        {
            return Path.Combine(new BRGEnvironments(BRGEnvironments.BridgeSystemCD).TempFolderPath, inServiceName + ".lock");
        }

        /// <summary>
        /// The status now (asked afresh on every read).
        /// </summary>
        public NTServiceStatus Status
        {
            get
            {
                if (!s_IsMono)
                {
                    return doGetWindowsStatus();
                }
                lock (s_Lock)
                {
                    int lockPID = doReadLockPID();
                    if (lockPID > 0 && doIsServiceProcess(lockPID))
                    {
                        s_StartingPIDs.Remove(m_ServiceName);
                        int stoppingPID;
                        if (s_StoppingPIDs.TryGetValue(m_ServiceName, out stoppingPID) && stoppingPID == lockPID)
                        {
                            return NTServiceStatus.Pending;
                        }
                        if (!IsSIGTERMCaught(lockPID))
                        {
                            return NTServiceStatus.Pending;
                        }
                        return NTServiceStatus.Running;
                    }
                    int startingPID;
                    if (s_StartingPIDs.TryGetValue(m_ServiceName, out startingPID))
                    {
                        if (doIsAlive(startingPID))
                        {
                            return NTServiceStatus.Pending;
                        }
                        s_StartingPIDs.Remove(m_ServiceName);
                    }
                    return NTServiceStatus.Stopped;
                }
            }
        }

        /// <summary>
        /// Waits until the status is no longer Pending, for at most WaitSeconds.
        /// </summary>
        public void Wait()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            TimeSpan limit = TimeSpan.FromSeconds(WaitSeconds);
            while (Status == NTServiceStatus.Pending && stopwatch.Elapsed < limit)
            {
                Thread.Sleep(c_PollMilliseconds);
            }
        }

        /// <summary>
        /// Starts the service with these start arguments (OnStart gets them), without waiting.
        /// Under Mono a service that is not Stopped is left as it is.
        /// </summary>
        public void Start(params string[] inArguments)
        {
            if (inArguments == null)
            {
                inArguments = new string[0];
            }
            if (!s_IsMono)
            {
                using (ServiceController service = new ServiceController(m_ServiceName))
                {
                    service.Start(inArguments);
                }
                return;
            }
            lock (s_Lock)
            {
                if (Status != NTServiceStatus.Stopped)
                {
                    return;
                }
                // No live process names the lock file, so it is left over from a process that was
                // killed; mono-service refuses to start while it is there.
                string lockFilePath = GetLockFilePath(m_ServiceName);
                if (File.Exists(lockFilePath))
                {
                    File.Delete(lockFilePath);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(lockFilePath));

                List<string> arguments = new List<string>();
                arguments.Add("-c");
                arguments.Add("exec setsid mono \"$@\" </dev/null >/dev/null 2>&1");
                arguments.Add("sh");
                arguments.Add(Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "mono-service.exe"));
                arguments.Add("-d:" + Path.GetDirectoryName(m_ProgramFilePath));
                arguments.Add("-l:" + lockFilePath);
                arguments.Add("-n:" + m_ServiceName);
                arguments.Add(m_ProgramFilePath);
                arguments.AddRange(inArguments);

                ProcessStartInfo startInfo = new ProcessStartInfo("/bin/sh", doJoinArguments(arguments));
                startInfo.UseShellExecute = false;
                using (Process process = Process.Start(startInfo))
                {
                    s_StartingPIDs[m_ServiceName] = process.Id;
                }
                s_StoppingPIDs.Remove(m_ServiceName);
            }
        }

        /// <summary>
        /// Asks the service to stop, without waiting for it to end. A service that is not running is
        /// left as it is. Under Mono a service that is still starting is first waited for until it
        /// catches SIGTERM (at most 30 seconds).
        /// </summary>
        public void Stop_NoWait()
        {
            if (!s_IsMono)
            {
                using (ServiceController service = new ServiceController(m_ServiceName))
                {
                    service.Stop();
                }
                return;
            }
            int lockPID = doReadLockPID();
            if (lockPID <= 0 || !doIsServiceProcess(lockPID))
            {
                return;
            }
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (!IsSIGTERMCaught(lockPID) && doIsServiceProcess(lockPID) && stopwatch.Elapsed.TotalSeconds < c_SignalReadySeconds)
            {
                Thread.Sleep(c_PollMilliseconds);
            }
            lock (s_Lock)
            {
                s_StoppingPIDs[m_ServiceName] = lockPID;
            }
            SendSIGTERM(lockPID);
        }

        /// <summary>
        /// Sends SIGTERM to a process (with kill, as Mono.Posix is not referenced).
        /// </summary>
        internal static void SendSIGTERM(int inPID)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("kill", "-TERM " + inPID);
            startInfo.UseShellExecute = false;
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Whether a process catches SIGTERM (bit 15 of SigCgt in /proc/&lt;pid&gt;/status).
        /// </summary>
        internal static bool IsSIGTERMCaught(int inPID)
        {
            try
            {
                foreach (string line in File.ReadAllLines("/proc/" + inPID + "/status"))
                {
                    if (line.StartsWith("SigCgt:"))
                    {
                        return ((Convert.ToUInt64(line.Substring(7).Trim(), 16) >> 14) & 1) == 1;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return false;
        }

        private NTServiceStatus doGetWindowsStatus()
        {
            using (ServiceController service = new ServiceController(m_ServiceName))
            {
                try
                {
                    switch (service.Status)
                    {
                        case ServiceControllerStatus.Running:
                            return NTServiceStatus.Running;
                        case ServiceControllerStatus.Stopped:
                            return NTServiceStatus.Stopped;
                        case ServiceControllerStatus.Paused:
                            return NTServiceStatus.Paused;
                        default:
                            return NTServiceStatus.Pending;
                    }
                }
                catch (InvalidOperationException)
                {
                    // The service was removed since GetNTService.
                    return NTServiceStatus.Stopped;
                }
            }
        }

        /// <summary>
        /// The process ID in the lock file; 0 when there is none.
        /// </summary>
        private int doReadLockPID()
        {
            try
            {
                int pid;
                if (int.TryParse(File.ReadAllText(GetLockFilePath(m_ServiceName)).Trim(), out pid))
                {
                    return pid;
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return 0;
        }

        /// <summary>
        /// The command line of a live process (empty for a process that has ended, a zombie too).
        /// </summary>
        private static string doGetCommandLine(int inPID)
        {
            try
            {
                return File.ReadAllText("/proc/" + inPID + "/cmdline").Replace('\0', ' ').Trim();
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return string.Empty;
        }

        private static bool doIsAlive(int inPID)
        {
            return doGetCommandLine(inPID).Length > 0;
        }

        /// <summary>
        /// Whether the process is alive and a mono-service (not a later process that got the ID of
        /// an ended one).
        /// </summary>
        private static bool doIsServiceProcess(int inPID)
        {
            return doGetCommandLine(inPID).Contains("mono-service");
        }

        /// <summary>
        /// One argument string as Mono splits it (shell quoting): each argument in single quotes.
        /// </summary>
        private static string doJoinArguments(List<string> inArguments)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string argument in inArguments)
            {
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }
                sb.Append('\'').Append(argument.Replace("'", "'\\''")).Append('\'');
            }
            return sb.ToString();
        }
    }
}
