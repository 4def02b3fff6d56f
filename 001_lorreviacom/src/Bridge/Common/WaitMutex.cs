using System;
using System.Threading;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Holds a named mutex from construction until Dispose, waiting for it if another holds it.
    /// </summary>
    public class WaitMutex : IDisposable
    {
        private Mutex m_Mutex;

        public WaitMutex(string inName)
        {
            m_Mutex = new Mutex(false, inName);
            try
            {
                m_Mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                // The holder ended without releasing it; the mutex is now ours.
            }
        }

        public void Dispose()
        {
            if (m_Mutex != null)
            {
                m_Mutex.ReleaseMutex();
                m_Mutex.Dispose();
                m_Mutex = null;
            }
        }
    }
}
