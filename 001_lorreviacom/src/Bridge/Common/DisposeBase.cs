using System;
using System.Collections.Generic;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// A clean-up step registered with DisposeBase.AddRelease.
    /// </summary>
    public delegate void ReleaseMethod();

    /// <summary>
    /// Runs the registered clean-up steps once on Dispose, the last registered first, so a
    /// subclass releases its parts before its base class does.
    /// </summary>
    public class DisposeBase : IDisposable
    {
        private List<ReleaseMethod> m_ReleaseMethods = new List<ReleaseMethod>();

        public void AddRelease(ReleaseMethod inReleaseMethod)
        {
            m_ReleaseMethods.Add(inReleaseMethod);
        }

        public void Dispose()
        {
            List<ReleaseMethod> releaseMethods = m_ReleaseMethods;
            m_ReleaseMethods = new List<ReleaseMethod>();
            for (int i = releaseMethods.Count - 1; i >= 0; i--)
            {
                releaseMethods[i]();
            }
        }
    }
}
