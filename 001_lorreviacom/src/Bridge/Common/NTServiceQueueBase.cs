using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// A service that works off a queue. After MonitorStartEvent has passed, it starts
    /// WorkerThreadCount worker threads and one CheckEnqueue thread (background threads, so a job
    /// in progress does not hold up the end of the process). Each worker gets its own
    /// NTServiceQueueWorker from GetQueueWorker, takes the instances off the queue one by one and
    /// gives each to ExecQueue; when the queue is empty it waits WorkerThreadIntervalMilliseconds.
    /// The CheckEnqueue thread calls CheckEnqueue at once and then every
    /// CheckEnqueueIntervalMilliseconds. An exception from either is written as error 999 and the
    /// thread goes on.
    /// </summary>
    public abstract class NTServiceQueueBase : NTServiceBase
    {
        private readonly ConcurrentQueue<NTServiceQueueInstance> m_Queue = new ConcurrentQueue<NTServiceQueueInstance>();
        private readonly List<Thread> m_Threads = new List<Thread>();

        protected NTServiceQueueBase()
        {
        }

        protected NTServiceQueueBase(string inSystemCD, ResourceBase inResource)
            : base(inSystemCD, inResource)
        {
        }

        /// <summary>The number of worker threads (1 by default).</summary>
        public int WorkerThreadCount { get; set; } = 1;

        /// <summary>How long an idle worker waits before it looks at the queue again (1000 by default).</summary>
        public int WorkerThreadIntervalMilliseconds { get; set; } = 1000;

        /// <summary>The time between two CheckEnqueue calls (60000 by default).</summary>
        public int CheckEnqueueIntervalMilliseconds { get; set; } = 60000;

        /// <summary>
        /// Adds an instance to the end of the queue (safe from any thread).
        /// </summary>
        public void Enqueue(NTServiceQueueInstance inInstance)
        {
            m_Queue.Enqueue(inInstance);
        }

        /// <summary>
        /// Makes the worker of one worker thread; called once on each worker thread.
        /// </summary>
        public abstract NTServiceQueueWorker GetQueueWorker();

        /// <summary>
        /// Called on the CheckEnqueue thread every CheckEnqueueIntervalMilliseconds.
        /// </summary>
        public virtual void CheckEnqueue()
        {
        }

        internal override void StartMonitorThreads()
        {
            for (int i = 0; i < WorkerThreadCount; i++)
            {
                doStartThread(doWorkerThread, "NTServiceQueueWorker" + (i + 1));
            }
            doStartThread(doCheckEnqueueThread, "NTServiceCheckEnqueue");
        }

        internal override void JoinMonitorThreads(DateTime inDeadline)
        {
            foreach (Thread thread in m_Threads)
            {
                JoinThread(thread, inDeadline);
            }
        }

        private void doStartThread(ThreadStart inStart, string inName)
        {
            Thread thread = new Thread(inStart);
            thread.IsBackground = true;
            thread.Name = inName;
            m_Threads.Add(thread);
            thread.Start();
        }

        private void doWorkerThread()
        {
            NTServiceQueueWorker worker = null;
            while (!StopRequested)
            {
                try
                {
                    if (worker == null)
                    {
                        worker = GetQueueWorker();
                    }
                    NTServiceQueueInstance instance;
                    if (m_Queue.TryDequeue(out instance))
                    {
                        worker.ExecQueue(instance);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    WriteExceptionMessage(ex);
                }
                if (WaitStop(TimeSpan.FromMilliseconds(WorkerThreadIntervalMilliseconds)))
                {
                    break;
                }
            }
        }

        private void doCheckEnqueueThread()
        {
            do
            {
                try
                {
                    CheckEnqueue();
                }
                catch (Exception ex)
                {
                    WriteExceptionMessage(ex);
                }
            }
            while (!WaitStop(TimeSpan.FromMilliseconds(CheckEnqueueIntervalMilliseconds)));
        }
    }

    /// <summary>
    /// The worker of one worker thread of an NTServiceQueueBase.
    /// </summary>
    public abstract class NTServiceQueueWorker
    {
        protected NTServiceQueueWorker(NTServiceQueueBase inService)
        {
            this.Service = inService;
        }

        /// <summary>The service the worker works for.</summary>
        public NTServiceQueueBase Service { get; private set; }

        /// <summary>
        /// Does the job of one instance taken off the queue.
        /// </summary>
        public abstract void ExecQueue(NTServiceQueueInstance inInstance);
    }

    /// <summary>
    /// One job in the queue of an NTServiceQueueBase.
    /// </summary>
    public class NTServiceQueueInstance
    {
    }
}
