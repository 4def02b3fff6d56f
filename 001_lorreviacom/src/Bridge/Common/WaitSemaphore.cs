using System;
using System.Threading;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Holds one slot of a named semaphore of inMaximumCount slots from construction until
    /// Dispose, waiting for a slot if all are taken.
    /// </summary>
    public class WaitSemaphore : IDisposable
    {
        private Semaphore m_Semaphore;

        public WaitSemaphore(string inName, int inMaximumCount)
        {
            m_Semaphore = new Semaphore(inMaximumCount, inMaximumCount, inName);
            m_Semaphore.WaitOne();
        }

        public void Dispose()
        {
            if (m_Semaphore != null)
            {
                m_Semaphore.Release();
                m_Semaphore.Dispose();
                m_Semaphore = null;
            }
        }
    }
}
