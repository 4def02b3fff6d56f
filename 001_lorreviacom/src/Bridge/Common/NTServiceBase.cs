using System;
using System.Diagnostics;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// The host of a Windows service (under Mono: of a service run by mono-service).
    /// OnStart raises InitializeEvent on the starting thread (Cancel refuses the start), then a
    /// background main thread waits ServiceStartWaitSeconds, raises MonitorStartEvent once (Cancel
    /// stops the service), and then every MonitorEventIntervalSeconds raises MonitorEvent (Cancel
    /// stops the service) followed by ThreadCheckEvent. OnStop sets StopRequested, raises
    /// StopRequestEvent once (if MonitorStartEvent was raised, once it has returned) and joins the
    /// threads, both within 15 seconds. Messages are the numbered texts of the module's resource,
    /// written to Log/&lt;SystemCD&gt;/&lt;Module&gt;/.
    /// </summary>
    public class NTServiceBase : ServiceBase
    {
        /// <summary>How long OnStop waits for the service's threads to end.</summary>
        private const int c_StopJoinSeconds = 15;
        /// <summary>How long StopMyService waits, under Mono, for mono-service to catch SIGTERM.</summary>
        private const int c_SignalReadySeconds = 10;

        private ResourceBase m_Resource = null;
        private BRGLogWriter m_BRGLogWriter = null;
        private string[] m_StartArguments = new string[0];
        private Thread m_MainThread = null;
        private readonly ManualResetEvent m_StopEvent = new ManualResetEvent(false);
        private readonly ManualResetEvent m_MonitorStartEnded = new ManualResetEvent(false);
        private readonly object m_StopLock = new object();
        private volatile bool m_StopRequested = false;
        private bool m_MonitorStarted = false;
        private int m_StopMyServiceCalled = 0;

        /// <summary>
        /// For the designer: a service made so writes no messages.
        /// </summary>
        public NTServiceBase()
        {
            this.CanShutdown = true;
        }

        /// <summary>
        /// Makes the module's log writer (inResource.ModuleName below the system inSystemCD; the
        /// first writer made becomes BRGLogWriter.FirstBRGLogWriter).
        /// </summary>
        public NTServiceBase(string inSystemCD, ResourceBase inResource)
        {
            this.CanShutdown = true;
            m_Resource = inResource;
            m_BRGLogWriter = new BRGLogWriter(inSystemCD, inResource.ModuleName);
        }

        #region Settings and state

        /// <summary>Seconds between the start and MonitorStartEvent (0 by default).</summary>
        public int ServiceStartWaitSeconds { get; set; } = 0;

        /// <summary>Seconds between two MonitorEvents (60 by default).</summary>
        public int MonitorEventIntervalSeconds { get; set; } = 60;

        /// <summary>True from the moment the service is asked to stop.</summary>
        public bool StopRequested
        {
            get { return m_StopRequested; }
        }

        /// <summary>
        /// Whether inArgument is among the start arguments (ignoring case).
        /// </summary>
        protected bool CheckStartArguments(string inArgument)
        {
            foreach (string argument in m_StartArguments)
            {
                if (string.Compare(argument, inArgument, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Event hooks

        /// <summary>
        /// Raised by OnStart on the starting thread. Set e.Cancel to refuse the start.
        /// </summary>
        public virtual void InitializeEvent(object sender, NTServiceEventArgs e)
        {
        }

        /// <summary>
        /// Raised once on the main thread after ServiceStartWaitSeconds. Set e.Cancel to stop the
        /// service.
        /// </summary>
        public virtual void MonitorStartEvent(object sender, NTServiceEventArgs e)
        {
        }

        /// <summary>
        /// Raised on the main thread every MonitorEventIntervalSeconds. Set e.Cancel to stop the
        /// service.
        /// </summary>
        public virtual void MonitorEvent(object sender, NTServiceEventArgs e)
        {
        }

        /// <summary>
        /// Raised on the main thread after each MonitorEvent.
        /// </summary>
        public virtual void ThreadCheckEvent(object sender, NTServiceThreadCheckEventArgs e)
        {
        }

        /// <summary>
        /// Raised once when the service stops, after StopRequested has become true, if
        /// MonitorStartEvent was raised.
        /// </summary>
        public virtual void StopRequestEvent(object sender, NTServiceStopRequestEventArgs e)
        {
        }

        #endregion

        #region Start and stop

        protected override void OnStart(string[] args)
        {
            if (!doStart(args))
            {
                // A failing OnStart is how a Windows service refuses to start. Under mono-service
                // the exception ends ServiceBase.Run, so the process ends and its lock file goes.
                throw new UserException("The service " + this.ServiceName + " was not started.");
            }
        }

        protected override void OnStop()
        {
            doStop();
        }

        protected override void OnShutdown()
        {
            doStop();
        }

        /// <summary>
        /// Stops the service from inside. Under Mono it sends SIGTERM to its own process (mono-service
        /// then calls OnStop and ends the process; ServiceBase.Stop() would leave the process
        /// running); on Windows it calls ServiceBase.Stop(). Only the first call acts.
        /// </summary>
        public void StopMyService()
        {
            if (Interlocked.Exchange(ref m_StopMyServiceCalled, 1) != 0)
            {
                return;
            }
            if (NTService.IsMono)
            {
                // mono-service catches SIGTERM only once OnStart has returned; before that, SIGTERM
                // would end the process at once, without OnStop and leaving the lock file.
                Stopwatch stopwatch = Stopwatch.StartNew();
                int pid = Process.GetCurrentProcess().Id;
                while (!NTService.IsSIGTERMCaught(pid) && stopwatch.Elapsed.TotalSeconds < c_SignalReadySeconds)
                {
                    Thread.Sleep(100);
                }
                NTService.SendSIGTERM(pid);
                return;
            }
            this.Stop();
        }

        private bool doStart(string[] inArguments)
        {
            m_StartArguments = inArguments ?? new string[0];

            NTServiceEventArgs e = new NTServiceEventArgs();
            InitializeEvent(this, e);
            if (e.Cancel)
            {
                return false;
            }

            m_MainThread = new Thread(doMainThread);
            m_MainThread.IsBackground = true;
            m_MainThread.Name = "NTServiceMain";
            m_MainThread.Start();
            return true;
        }

        private void doMainThread()
        {
            if (WaitStop(TimeSpan.FromSeconds(ServiceStartWaitSeconds)))
            {
                return;
            }

            lock (m_StopLock)
            {
                if (m_StopRequested)
                {
                    return;
                }
                m_MonitorStarted = true;
            }

            NTServiceEventArgs startArgs = new NTServiceEventArgs();
            try
            {
                MonitorStartEvent(this, startArgs);
            }
            catch (Exception ex)
            {
                WriteExceptionMessage(ex);
                startArgs.Cancel = true;
            }
            finally
            {
                m_MonitorStartEnded.Set();
            }
            if (startArgs.Cancel)
            {
                StopMyService();
                return;
            }

            lock (m_StopLock)
            {
                if (m_StopRequested)
                {
                    return;
                }
                StartMonitorThreads();
            }

            while (!WaitStop(TimeSpan.FromSeconds(MonitorEventIntervalSeconds)))
            {
                try
                {
                    NTServiceEventArgs monitorArgs = new NTServiceEventArgs();
                    MonitorEvent(this, monitorArgs);
                    if (monitorArgs.Cancel)
                    {
                        StopMyService();
                        return;
                    }
                    ThreadCheckEvent(this, new NTServiceThreadCheckEventArgs());
                }
                catch (Exception ex)
                {
                    WriteExceptionMessage(ex);
                }
            }
        }

        private void doStop()
        {
            bool monitorStarted;
            lock (m_StopLock)
            {
                if (m_StopRequested)
                {
                    return;
                }
                m_StopRequested = true;
                monitorStarted = m_MonitorStarted;
            }
            m_StopEvent.Set();

            DateTime deadline = DateTime.UtcNow.AddSeconds(c_StopJoinSeconds);
            if (monitorStarted)
            {
                // MonitorStartEvent may still be making what StopRequestEvent releases.
                m_MonitorStartEnded.WaitOne(deadline - DateTime.UtcNow);
                try
                {
                    StopRequestEvent(this, new NTServiceStopRequestEventArgs());
                }
                catch (Exception ex)
                {
                    WriteExceptionMessage(ex);
                }
            }

            JoinThread(m_MainThread, deadline);
            JoinMonitorThreads(deadline);
        }

        /// <summary>
        /// Called once, under the stop lock, after MonitorStartEvent has passed: the place for a
        /// subclass to start its own threads.
        /// </summary>
        internal virtual void StartMonitorThreads()
        {
        }

        /// <summary>
        /// Called once when the service stops: the place for a subclass to join its threads.
        /// </summary>
        internal virtual void JoinMonitorThreads(DateTime inDeadline)
        {
        }

        /// <summary>
        /// Waits inTimeout or until the service is asked to stop; true when it is.
        /// </summary>
        internal bool WaitStop(TimeSpan inTimeout)
        {
            return m_StopEvent.WaitOne(inTimeout);
        }

        internal static void JoinThread(Thread inThread, DateTime inDeadline)
        {
            if (inThread == null || inThread == Thread.CurrentThread)
            {
                return;
            }
            TimeSpan rest = inDeadline - DateTime.UtcNow;
            inThread.Join(rest > TimeSpan.Zero ? rest : TimeSpan.Zero);
        }

        #endregion

        #region Messages

        public void WriteInformationMessage(int inMessageCD, params string[] inValues)
        {
            WriteInformationMessage(null, null, inMessageCD, inValues);
        }

        public void WriteWarningMessage(int inMessageCD, params string[] inValues)
        {
            WriteWarningMessage(null, null, inMessageCD, inValues);
        }

        public void WriteErrorMessage(int inMessageCD, params string[] inValues)
        {
            WriteErrorMessage(null, null, inMessageCD, inValues);
        }

        /// <summary>
        /// inSubModule is written after the module name ("FileWatch", "ThreadID:n"); inOwnerCD is
        /// the owner code of the line (null: BRGLogWriter.DefaultOwnerCD).
        /// </summary>
        public void WriteInformationMessage(string inSubModule, string inOwnerCD, int inMessageCD, params string[] inValues)
        {
            if (m_BRGLogWriter != null)
            {
                m_BRGLogWriter.WriteLogInformationMessage(inSubModule, inOwnerCD, m_Resource, inMessageCD, inValues);
            }
        }

        public void WriteWarningMessage(string inSubModule, string inOwnerCD, int inMessageCD, params string[] inValues)
        {
            if (m_BRGLogWriter != null)
            {
                m_BRGLogWriter.WriteLogWarningMessage(inSubModule, inOwnerCD, m_Resource, inMessageCD, inValues);
            }
        }

        public void WriteErrorMessage(string inSubModule, string inOwnerCD, int inMessageCD, params string[] inValues)
        {
            if (m_BRGLogWriter != null)
            {
                m_BRGLogWriter.WriteLogErrorMessage(inSubModule, inOwnerCD, m_Resource, inMessageCD, inValues);
            }
        }

        /// <summary>
        /// Writes an exception as error 999 of the module (values: an empty string and the
        /// exception's text).
        /// </summary>
        public void WriteExceptionMessage(Exception inException)
        {
            WriteErrorMessage(999, string.Empty, UserException.GetExceptionMessage(inException));
        }

        /// <summary>
        /// Writes an exception as error 999 of the module, without a service (for Program.Main).
        /// mono-service calls OnStart by reflection, so what OnStart throws reaches Main wrapped in a
        /// TargetInvocationException; the exception inside it is written.
        /// </summary>
        public static void WriteExceptionMessage(string inSystemCD, ResourceBase inResource, Exception inException)
        {
            if (inException is TargetInvocationException && inException.InnerException != null)
            {
                inException = inException.InnerException;
            }
            new BRGLogWriter(inSystemCD, inResource.ModuleName)
                .WriteLogErrorMessage(null, null, inResource, 999, string.Empty, UserException.GetExceptionMessage(inException));
        }

        #endregion
    }
}
