/*
 * Coordinates one piece-based transfer. A load thread fills a bounded in-memory queue, and a pool
 * of worker threads drains it. Exec creates the queue, starts the load thread, sizes and starts
 * the workers, then blocks in the heartbeat until everything has stopped. Abort and Cancel are
 * shared stop flags that every thread polls through StopRequest. CurrentQueueDataLength caps how
 * many bytes may wait in the queue. AvailableWorkerThreadCount and PerformanceList are read and
 * rewritten by the workers under a lock on the ClientQueueWorkers array.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using lorrevia.com.AWS.Common;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    public abstract class ClientQueueControlBase : DTSWriteMessageBase
    {
        /// <summary>
        /// True once either Abort or Cancel has been set; every loop in these classes polls it to
        /// stop.
        /// </summary>
        public bool StopRequest
        {
            get
            {
                if (Abort)
                {
                    return true;
                }
                if (Cancel)
                {
                    return true;
                }
                return false;
            }
        }

        public bool Abort
        {
            get;
            private set;
        }

        public string AbortComments
        {
            get;
            private set;
        }

        /// <summary>
        /// The first abort wins, and later calls are ignored. An abort replaces any earlier cancel
        /// by clearing Cancel and its comments, so Abort and Cancel are never both true after this
        /// runs.
        /// </summary>
        public void SetAbort(string inMessage)
        {
            if (Abort)
            {
                return;
            }
            Abort = true;
            AbortComments = inMessage;
            Cancel = false;
            CancelComments = string.Empty;
        }

        /// <summary>
        /// Same first-wins rule as the string overload. The comment text is built from the
        /// exception: an AWSRestException contributes its status name, its numeric code and the AWS
        /// error message, and any other exception contributes only its Message.
        /// </summary>
        public void SetAbort(Exception inException)
        {
            if (Abort)
            {
                return;
            }
            Abort = true;
            Cancel = false;
            CancelComments = string.Empty;
            StringBuilder rBuilder = new StringBuilder();
            if (inException is AWSRestException)
            {
                rBuilder.Append("Occurred AWS Access Error");
                rBuilder.Append(Environment.NewLine);
                AWSRestException rAWSRestException = (AWSRestException)inException;
                rBuilder.Append("HttpStatus : ");
                rBuilder.Append(rAWSRestException.HttpStatus.ToString());
                rBuilder.Append("(" + ((int)rAWSRestException.HttpStatus).ToString() + ")");
                rBuilder.Append(Environment.NewLine);
                rBuilder.Append(rAWSRestException.AWSErrorMessage);
            }
            else
            {
                rBuilder.Append("Occurred Exception");
                rBuilder.Append(Environment.NewLine);
                rBuilder.Append(inException.Message);
            }
            AbortComments = rBuilder.ToString();
        }

        public bool Cancel
        {
            get;
            private set;
        }

        public string CancelComments
        {
            get;
            private set;
        }

        /// <summary>
        /// Ignored once an abort or an earlier cancel has been recorded, so neither can be
        /// overwritten by a later cancel.
        /// </summary>
        public void SetCancel(string inCancelComments)
        {
            if (Abort)
            {
                return;
            }
            if (Cancel)
            {
                return;
            }
            Cancel = true;
            CancelComments = inCancelComments;
        }

        /// <summary>
        /// Cancels with the configured AcceptCancelComments text; the heartbeat uses this overload
        /// when the API stops reporting Running.
        /// </summary>
        public void SetCancel()
        {
            if (Abort)
            {
                return;
            }
            if (Cancel)
            {
                return;
            }
            Cancel = true;
            CancelComments = INIClient.AcceptCancelComments;
        }

        /// <summary>
        /// Set by the load thread in its finally block. Workers use it to tell "queue empty for
        /// now" apart from "no more pieces will arrive".
        /// </summary>
        public bool EnqueueComplete
        {
            get;
            private set;
        }

        public INIDTSEnvironments INIDTSEnvironments
        {
            get;
            private set;
        }

        public INIClientBase INIClient
        {
            get;
            private set;
        }

        public TransportInfo TransportInfo
        {
            get;
            private set;
        }

        public StorageAccessInfo StorageAccessInfo
        {
            get;
            private set;
        }

        public KeyHead KeyHead
        {
            get;
            private set;
        }

        /// <summary>
        /// The number of workers that may process pieces at the same time. Workers rewrite it after
        /// each piece from the measured throughput, so read it under the ClientQueueWorkers lock.
        /// </summary>
        public int AvailableWorkerThreadCount
        {
            get;
            set;
        }
        public string EditedAvailableWorkerThreadCount
        {
            get { return AvailableWorkerThreadCount.ToString("#,##0"); }
        }

        /// <summary>
        /// How many workers currently have Enable set. It is changed only by workers while they
        /// hold the lock on ClientQueueWorkers.
        /// </summary>
        public int EnableWorkerThreadCount
        {
            get;
            set;
        }
        public string EditedEnableWorkerThreadCount
        {
            get { return EnableWorkerThreadCount.ToString("#,##0"); }
        }

        public System.Threading.Thread LoadQueueThread
        {
            get;
            private set;
        }

        public ClientQueueWorkerBase[] ClientQueueWorkers
        {
            get;
            private set;
        }

        /// <summary>
        /// A sliding window of per-piece throughput samples added by the workers. It is created in
        /// Exec before any worker starts.
        /// </summary>
        public List<double> PerformanceList
        {
            get;
            private set;
        }

        /// <summary>
        /// Plain arithmetic mean of the samples, for example (8,000,000 + 4,000,000) / 2 =
        /// 6,000,000.
        /// </summary>
        public double PerformanceAverage
        {
            get
            {
                double rValue = 0;
                foreach (double rWPerformance in PerformanceList)
                {
                    rValue += rWPerformance;
                }
                return rValue / PerformanceList.Count;
            }
        }

        public ClientQueueControlBase(TransportInfo inTransportInfo, INIClientBase inINIClient, StorageAccessInfo inStorageAccessInfo, KeyHead inKeyHead)
        {
            this.AddRelease(doRelease);

            TransportInfo = inTransportInfo;
            INIClient = inINIClient;
            StorageAccessInfo = inStorageAccessInfo;
            KeyHead = inKeyHead;
            CancelComments = INIClient.AcceptCancelComments;

            this.WriteInformationMessage("QueueControl", 1000);

            Abort = false;
            Cancel = false;
            EnqueueComplete = false;

            // Starting parallelism is the target throughput divided by one piece's length. For
            // example, 40,000,000 / 8,000,000 gives 5 workers, and a result below 1 is raised to
            // 1.
            AvailableWorkerThreadCount = TransportInfo.TargetPerformance / TransportInfo.PieceLength;
            if (AvailableWorkerThreadCount < 1)
            {
                AvailableWorkerThreadCount = 1;
            }
            this.WriteInformationMessage("QueueControl", 1050, EditedAvailableWorkerThreadCount);
        }
        private void doRelease()
        {
        }

        public abstract void LoadQueue(int inPieceNumber);

        public abstract void EndQueue();

        /// <summary>
        /// Shared between the load thread (Enqueue) and the workers (Dequeue, QueueCount); every
        /// access after Exec goes through a lock on this instance.
        /// </summary>
        Queue<ClientQueueInstanceBase> m_Queue;
        /// <summary>
        /// Byte total of queued instances. It is changed only through Interlocked so both sides can
        /// adjust it without the queue lock.
        /// </summary>
        long m_CurrentQueueDataLength;
        /// <summary>
        /// Runs the whole transfer on the caller's thread. The queue and its byte counter must
        /// exist before the load thread starts, and PerformanceList must exist before any worker
        /// starts. The call returns only when the heartbeat has seen every thread finish.
        /// </summary>
        public void Exec(string inParantTheadName)
        {
            string rMethodName = inParantTheadName + "/Exec";

            m_Queue = new Queue<ClientQueueInstanceBase>();
            m_CurrentQueueDataLength = 0;

            this.WriteInformationMessage(rMethodName, 3010);
            LoadQueueThread = new Thread(doLoadQueue);
            LoadQueueThread.Start();

            EnableWorkerThreadCount = 0;

            // The thread count is capped at the number of pieces, so no worker is created without
            // a piece to take. The starting parallelism is then capped at that thread count.
            int rWorkerThreadCount = TransportInfo.WorkerThreadCount;
            if (rWorkerThreadCount > KeyHead.PieceCount)
            {
                rWorkerThreadCount = KeyHead.PieceCount;
                this.WriteInformationMessage(rMethodName, 3030, rWorkerThreadCount.ToString());
            }

            if (AvailableWorkerThreadCount > rWorkerThreadCount)
            {
                AvailableWorkerThreadCount = rWorkerThreadCount;

                this.WriteInformationMessage(rMethodName, 3040, rWorkerThreadCount.ToString());
            }

            ClientQueueWorkerBase[] rClientQueueWorkers = new ClientQueueWorkerBase[rWorkerThreadCount];
            for (int rWCount = 0; rWCount < rWorkerThreadCount; rWCount++)
            {
                rClientQueueWorkers[rWCount] = CreateQueueWorker();
            }
            ClientQueueWorkers = rClientQueueWorkers;

            PerformanceList = new List<double>();
            foreach (ClientQueueWorkerBase rClientQueueWorker in ClientQueueWorkers)
            {
                rClientQueueWorker.Start(this);
            }

            // The heartbeat blocks here until all threads are done, and the using block disposes
            // it on return.
            using (ClientHeartBeatBase rClientHeartBeat = CreateHeartBeat())
            {
                rClientHeartBeat.Exec();
            }
        }

        /// <summary>
        /// Feeds pieces 0 to PieceCount-1 to LoadQueue in order and checks StopRequest before each
        /// one. EndQueue runs only when every piece has been loaded. An exception aborts the whole
        /// transfer.
        /// </summary>
        private void doLoadQueue()
        {
            try
            {
                this.WriteInformationMessage("LoadQueue", 3000);
                for (int rWCount = 0; rWCount < KeyHead.PieceCount; rWCount++)
                {
                    if (StopRequest)
                    {
                        this.WriteWarningMessage("LoadQueue", 3910);
                        return;
                    }

                    LoadQueue(rWCount);
                }
                this.WriteInformationMessage("LoadQueue", 3020);
                EndQueue();
                this.WriteInformationMessage("LoadQueue", 3900);
            }
            catch (Exception rException)
            {
                SetAbort(rException);
                this.WriteErrorExceptionMessage("LoadQueue", string.Empty, rException);
                this.WriteWarningMessage("LoadQueue", 3920);
            }
            finally
            {
                // Set on every exit path: success, stop or exception. Otherwise idle workers would
                // keep polling an empty queue forever.
                EnqueueComplete = true;
            }
        }

        public long CurrentQueueDataLength
        {
            get { return m_CurrentQueueDataLength; }
        }
        public string EditedCurrentQueueDataLength
        {
            get { return FileControl.EditFileSizeExtension(CurrentQueueDataLength); }
        }

        public void AddCurrentQueueDataLength(long inEnqueueDataLength)
        {
            Interlocked.Add(ref m_CurrentQueueDataLength, inEnqueueDataLength);
        }
        public void SubtractCurrentQueueDataLength(long inDequeueLength)
        {
            // Negates the length and adds it atomically, because Interlocked has a signed Add here
            // and no subtract.
            long rValue = inDequeueLength * -1;
            Interlocked.Add(ref m_CurrentQueueDataLength, rValue);
        }

        /// <summary>
        /// Applies back-pressure: blocks while adding this instance would push the queued bytes
        /// past MaximumQueueDataLength, logging and sleeping between checks. For example, with a
        /// maximum of 64 MB, 60 MB queued and an 8 MB piece, 68 MB is over the limit, so it waits.
        /// When a stop is requested it returns without queuing the instance.
        /// </summary>
        public void Enqueue(ClientQueueInstanceBase inClientQueueInstance)
        {
            while (true)
            {
                if (StopRequest)
                {
                    return;
                }

                if (m_CurrentQueueDataLength + inClientQueueInstance.EnqueueDataLength <= TransportInfo.MaximumQueueDataLength)
                {
                    break;
                }
                this.WriteWarningMessage("LoadQueue/Enqueue", 3100, TransportInfo.EditedMaximumQueueDataLength, EditedCurrentQueueDataLength, inClientQueueInstance.EditedEnqueueDataLength);
                Thread.Sleep(INIClient.EnqueueIntervalMilliseconds);
            }

            lock (m_Queue)
            {
                m_Queue.Enqueue(inClientQueueInstance);
                AddCurrentQueueDataLength(inClientQueueInstance.EnqueueDataLength);
            }
        }

        public int QueueCount
        {
            get
            {
                lock (m_Queue)
                {
                    return m_Queue.Count;
                }
            }
        }

        /// <summary>
        /// Never blocks: it returns null when the queue is empty, and callers decide whether to
        /// sleep or exit.
        /// </summary>
        public ClientQueueInstanceBase Dequeue()
        {
            lock (m_Queue)
            {
                if (m_Queue.Count == 0)
                {
                    return null;
                }
                return m_Queue.Dequeue();
            }
        }

        public abstract ClientQueueWorkerBase CreateQueueWorker();

        public abstract ClientHeartBeatBase CreateHeartBeat();
    }
}
