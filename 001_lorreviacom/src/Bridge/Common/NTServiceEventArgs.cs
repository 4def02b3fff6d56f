using System;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// The arguments of NTServiceBase.InitializeEvent, MonitorStartEvent and MonitorEvent. A
    /// handler sets Cancel to stop the service: InitializeEvent refuses the start,
    /// MonitorStartEvent and MonitorEvent stop the running service.
    /// </summary>
    public class NTServiceEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// The arguments of NTServiceBase.ThreadCheckEvent, raised after each MonitorEvent.
    /// </summary>
    public class NTServiceThreadCheckEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The arguments of NTServiceBase.StopRequestEvent, raised once when the service stops.
    /// </summary>
    public class NTServiceStopRequestEventArgs : EventArgs
    {
    }
}
