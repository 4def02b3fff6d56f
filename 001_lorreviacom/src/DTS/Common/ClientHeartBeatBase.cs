/*
 * Runs the periodic heartbeat that supervises one transfer and decides how it ends. Exec polls
 * every half second until the load thread and every worker thread have stopped. After each full
 * interval it calls the abstract heartbeat API. Any result other than Running cancels the queue
 * control and waits for all threads to finish.
 */
using System;

namespace lorrevia.com.DTS.Common
{
	/// <summary>
	/// Subclasses supply the heartbeat call, and ClientQueueControlBase.Exec creates one of these
	/// after the workers have started.
	/// </summary>
	public abstract class ClientHeartBeatBase : DTSWriteMessageBase
	{
		public ClientControlBase ClientControl
		{
			get;
			private set;
		}

		public ClientQueueControlBase ClientQueueControl
		{
			get;
			private set;
		}

		public override string MethodName
		{
			get { return ClientQueueControl.MethodName; }
		}

		public abstract HeartBeatResult CallAPI_HeartBeat();

		public ClientHeartBeatBase(ClientControlBase inClientControl, ClientQueueControlBase inClientQueueControl)
		{
			this.AddRelease(doRelease);
			this.ClientControl = inClientControl;
			this.ClientQueueControl = inClientQueueControl;
		}
		private void doRelease()
		{
		}

		/// <summary>
		/// Blocks the calling thread until the transfer finishes. It returns after normal
		/// completion, after a remote stop, or after an exception has aborted the queue control.
		/// For example, with HeartBeatIntervalSeconds = 30, the inner loop runs 60 half-second
		/// sleeps before each API call.
		/// </summary>
		public void Exec()
		{
			try
			{
				this.WriteInformationMessage("HeartBeat", 4000);
				while (true)
				{
					for (int rWCount = 0; rWCount < this.ClientQueueControl.INIClient.HeartBeatIntervalSeconds * 2; rWCount++)
					{
						System.Threading.Thread.Sleep(500);
						// Checked every 500 ms, so the heartbeat ends within about half a second
						// of the last thread exiting. It does not wait for the rest of the
						// interval.
						if (this.doAllThreadClose())
						{
							// Finished threads after a stop request get a warning, and a normal
							// finish gets an information message.
							if (this.ClientQueueControl.StopRequest)
							{
								this.WriteWarningMessage("HeartBeat", 4910);
							}
							else
							{
								this.WriteInformationMessage("HeartBeat", 4900);
							}
							return;
						}
					}
					if (this.CallAPI_HeartBeat() != HeartBeatResult.Running)
					{
						this.WriteWarningMessage("HeartBeat", 4100);
						// Cancelling makes the load thread and the workers see StopRequest. The
						// Join calls that follow then return once each thread has reached a stop
						// check.
						this.ClientQueueControl.SetCancel();
						this.doWaitAllThreadClose();
						this.WriteWarningMessage("HeartBeat", 4930);
						return;
					}
				}
			}
			catch (Exception rException)
			{
				this.ClientQueueControl.SetAbort(rException);
				this.WriteErrorExceptionMessage("HeartBeat", string.Empty, rException);
				this.doWaitAllThreadClose();
				this.WriteWarningMessage("HeartBeat", 4920);
			}
		}

		/// <summary>
		/// Returns true only when the load thread and every worker have finished.
		/// ClientQueueWorkers is set before the heartbeat is created.
		/// </summary>
		private bool doAllThreadClose()
		{
			if (this.ClientQueueControl.LoadQueueThread.IsAlive)
			{
				return false;
			}
			foreach (ClientQueueWorkerBase rClientQueueWorker in this.ClientQueueControl.ClientQueueWorkers)
			{
				if (rClientQueueWorker.IsAlive)
				{
					return false;
				}
			}
			return true;
		}
		private void doWaitAllThreadClose()
		{
			this.ClientQueueControl.LoadQueueThread.Join();
			foreach (ClientQueueWorkerBase rClientQueueWorker in this.ClientQueueControl.ClientQueueWorkers)
			{
				rClientQueueWorker.Join();
			}
		}
	}
}
