/*
 * Runs queued upload jobs on behalf of the service. ExecQueue casts the item to QueueInstance and
 * sends Restart jobs to doWorkerThread_Restart and all others to doWorkerThread_Upload. Both
 * helpers open an UploadControl for the job's owner, run it, and log abort, cancel or success.
 * ExecQueue owns the cleanup: it logs exceptions and removes the job from the restart list or from
 * the watcher's status record.
 */
using System;
using System.Collections.Generic;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.DTS.Upload;

namespace DTSUploadSRV
{
    public class QueueWorker : NTServiceQueueWorker
    {
        private UCSAPIControl m_UCSAPIControl;
        private UTCDateTime m_Now;

        public QueueWorker(Service1 inService1) : base(inService1)
        {
            m_UCSAPIControl = new UCSAPIControl(inService1.INIRelayENV, false);
        }
        
        /// <summary>
        /// The current job is kept in a field shared with the helper methods, so one worker must
        /// not run ExecQueue for two jobs at once.
        /// </summary>
        private QueueInstance m_QueueInstance;
        public override void ExecQueue(NTServiceQueueInstance inNTServiceQueueInstance)
        {
            m_Now = UTCDateTime.NowDateTime;
            m_QueueInstance = (QueueInstance)inNTServiceQueueInstance;

            if (m_QueueInstance.RunMode == QueueInstance.RunModeCode.Restart)
            {
                try
                {
                    doWorkerThread_Restart();
                }
                catch (Exception ex)
                {
                    m_QueueInstance.WriteErrorMessage(999, m_QueueInstance.GetInstanceInfo(), UserException.GetExceptionMessage(ex));
                }
                finally
                {
                    // This runs in finally, so a Restart job leaves RestartInstanceList whether it
                    // succeeded or threw. The list is shared through Service1, so the removal is
                    // done under a lock on it.
                    lock (m_QueueInstance.Service1.RestartInstanceList)
                    {
                        m_QueueInstance.Service1.RestartInstanceList.Remove(m_QueueInstance);
                    }
                }
            }
            else
            {
                try
                {
                    doWorkerThread_Upload();
                    m_QueueInstance.INIUploadSRV_Setting_Watcher.INIUploadSRV_Status_Watcher.RemoveInstance(m_QueueInstance.UploadID);
                }
                catch (UCSAPIControlBadRequest ex)
                {
                    m_QueueInstance.WriteErrorMessage(999, m_QueueInstance.GetInstanceInfo(), UserException.GetExceptionMessage(ex));
                    m_QueueInstance.WriteErrorMessage(131, m_QueueInstance.GetInstanceInfo());
                    m_QueueInstance.INIUploadSRV_Setting_Watcher.INIUploadSRV_Status_Watcher.RemoveInstance(m_QueueInstance.UploadID);
                }
                catch (Exception ex)
                {
                    m_QueueInstance.WriteErrorMessage(999, m_QueueInstance.GetInstanceInfo(), UserException.GetExceptionMessage(ex));
                    m_QueueInstance.WriteErrorMessage(130, m_QueueInstance.GetInstanceInfo());
                }
            }
        }

        private void doWorkerThread_Upload()
        {
            m_QueueInstance.WriteInformationMessage(200, m_QueueInstance.GetInstanceInfo());
            using (UploadControl wUploadControl = new UploadControl(m_QueueInstance.Service1.INIRelayENV, UploadAgentTypeCode.DTSUploadSRV, m_QueueInstance.OwnerID))
            {
                // The upload settings, dataset ID and clean type come from the watcher, so this
                // path needs a Simple job; a Restart job has no watcher.
                wUploadControl.Exec_Start(m_QueueInstance.INIUploadSRV_Setting_Watcher.SpecifiedInfo
                                            , m_QueueInstance.INIUploadSRV_Setting_Watcher.DatasetID
                                            , m_QueueInstance.UploadID
                                            , m_QueueInstance.INIUploadSRV_Setting_Watcher.FileCleanType
                                            , m_QueueInstance.FilePath
                                            , 0);
                
                // Abort is checked before Cancel, so a run with both set logs only 291. These
                // branches only log and do not throw, so ExecQueue still removes the status entry
                // afterwards.
                if (wUploadControl.Abort)
                {
                    m_QueueInstance.WriteErrorMessage(291, m_QueueInstance.GetInstanceInfo(), wUploadControl.AbortComments);
                }
                else if (wUploadControl.Cancel)
                {
                    m_QueueInstance.WriteErrorMessage(292, m_QueueInstance.GetInstanceInfo(), wUploadControl.CancelComments);
                }
                else
                {
                    m_QueueInstance.WriteInformationMessage(290, m_QueueInstance.GetInstanceInfo());
                }
            }
        }
        private void doWorkerThread_Restart()
        {
            m_QueueInstance.WriteInformationMessage(201, m_QueueInstance.GetInstanceInfo());
            using (UploadControl wUploadControl = new UploadControl(m_QueueInstance.Service1.INIRelayENV, UploadAgentTypeCode.DTSUploadSRV, m_QueueInstance.OwnerID))
            {
                // The restart run takes all its details from the stored JsonUpload instead of from
                // watcher settings.
                wUploadControl.Exec_Restart(m_QueueInstance.JsonUpload);

                if (wUploadControl.Abort)
                {
                    m_QueueInstance.WriteErrorMessage(291, m_QueueInstance.GetInstanceInfo(), wUploadControl.AbortComments);
                }
                else if (wUploadControl.Cancel)
                {
                    m_QueueInstance.WriteErrorMessage(292, m_QueueInstance.GetInstanceInfo(), wUploadControl.CancelComments);
                }
                else
                {
                    m_QueueInstance.WriteInformationMessage(290, m_QueueInstance.GetInstanceInfo());
                }
            }
        }
    }
}
