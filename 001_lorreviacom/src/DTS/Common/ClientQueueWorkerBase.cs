/*
 * Worker threads that drain the shared piece queue. Each worker passes each piece through
 * CallS3_1st, CallS3_2nd and AfterS3, each with its own S3 client and retry rules. Workers also
 * tune concurrency as they go. Each measures its own throughput, adds it to the shared sample
 * window, and recomputes how many workers should be active. Each worker then enables or disables
 * itself under a lock on the ClientQueueWorkers array to match that number. Any unrecoverable
 * error aborts the whole queue control, which stops every other thread.
 */
using System;
using System.Text;
using System.Net;
using lorrevia.com.AWS.Common;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
	public abstract class ClientQueueWorkerBase : DTSWriteMessageBase
	{
		private string m_MethodName;
		public override string MethodName
		{
			get { return m_MethodName; }
		}

		public ClientQueueControlBase ClientQueueControl
		{
			get;
			private set;
		}

		public bool Enable
		{
			get;
			private set;
		}

		public double Performance
		{
			get;
			private set;
		}
		/// <summary>
		/// The thread is created here but only started by Start, after the queue control has been
		/// attached.
		/// </summary>
		public ClientQueueWorkerBase(string inMethodName)
		{
			this.AddRelease(doRelase);

			Enable = false;
			m_MethodName = inMethodName;

			m_Thread = new System.Threading.Thread(doLoop);
		}
		private void doRelase()
		{
			this.doDisposeS3Client();
		}

		private System.Threading.Thread m_Thread;

		public delegate void StorageAccess(ClientQueueInstanceBase inClientQueueInstance);

		/// <summary>
		/// Seeds Performance with one piece length before the thread starts, then starts it. The
		/// control must already have its TransportInfo.
		/// </summary>
		public void Start(ClientQueueControlBase inClientQueueControl)
		{
			ClientQueueControl = inClientQueueControl;
			Performance = ClientQueueControl.TransportInfo.PieceLength;
			m_Thread.Start();
		}

		public void Join()
		{
			m_Thread.Join();
		}
		public bool IsAlive
		{
			get { return m_Thread.IsAlive; }
		}

		/// <summary>
		/// Each pass first reconciles Enable with AvailableWorkerThreadCount. A disabled worker
		/// only sleeps, and exits once loading is complete and the queue is empty. An enabled
		/// worker takes one piece and runs the three steps, checking StopRequest between them. It
		/// then records its throughput and recomputes the shared worker target.
		/// </summary>
		private void doLoop()
		{
			try
			{
				this.WriteInformationMessage("ClientQueueWorker", 2000);
				while (true)
				{
					if (ClientQueueControl.StopRequest)
					{
						this.WriteWarningMessage("ClientQueueWorker", 2910);
						return;
					}

					// The enabled count is changed under one lock shared by all workers, so the
					// switch-on and switch-off decisions cannot overshoot
					// AvailableWorkerThreadCount.
					lock (ClientQueueControl.ClientQueueWorkers)
					{
						if (Enable)
						{
							if (ClientQueueControl.EnableWorkerThreadCount > ClientQueueControl.AvailableWorkerThreadCount)
							{
								Enable = false;
								ClientQueueControl.EnableWorkerThreadCount--;
								this.WriteWarningMessage("ClientQueueWorker", 2010, ClientQueueControl.EditedEnableWorkerThreadCount);
							}
						}
						else
						{
							if (ClientQueueControl.EnableWorkerThreadCount < ClientQueueControl.AvailableWorkerThreadCount)
							{
								Enable = true;
								ClientQueueControl.EnableWorkerThreadCount++;
								this.WriteInformationMessage("ClientQueueWorker", 2020, ClientQueueControl.EditedEnableWorkerThreadCount);
							}
						}
					}

					if (!Enable)
					{
						if (ClientQueueControl.EnqueueComplete)
						{
							if (ClientQueueControl.QueueCount == 0)
							{
								this.WriteInformationMessage("ClientQueueWorker", 2900);
								return;
							}
						}
						System.Threading.Thread.Sleep(ClientQueueControl.INIClient.QueueIntervalMilliseconds);
						continue;
					}

					ClientQueueInstanceBase rClientQueueInstance = ClientQueueControl.Dequeue();
					// An empty queue is final only after loading has completed; otherwise more
					// pieces may still arrive, so the worker sleeps and polls again.
					if (rClientQueueInstance == null)
					{
						if (ClientQueueControl.EnqueueComplete)
						{
							this.WriteInformationMessage("ClientQueueWorker", 2900);
							return;
						}

						System.Threading.Thread.Sleep(ClientQueueControl.INIClient.QueueIntervalMilliseconds);
						continue;
					}

					this.WriteInformationMessage("ClientQueueWorker", 2100, rClientQueueInstance.KeyRec.AccessKey);

					UTCDateTime rUTCStart = UTCDateTime.NowDateTime;

					if (!this.doStorageAccess_RetryControl("CallS3_1st", CallS3_1st, rClientQueueInstance))
					{
						return;
					}

					if (ClientQueueControl.StopRequest)
					{
						this.WriteWarningMessage("ClientQueueWorker", 2910);
						return;
					}

					if (!this.doStorageAccess_RetryControl("CallS3_2nd", CallS3_2nd, rClientQueueInstance))
					{
						return;
					}

					if (ClientQueueControl.StopRequest)
					{
						this.WriteWarningMessage("ClientQueueWorker", 2910);
						return;
					}

					AfterS3(rClientQueueInstance);

					if (ClientQueueControl.StopRequest)
					{
						this.WriteWarningMessage("ClientQueueWorker", 2910);
						return;
					}

					TimeSpan rTimeSpan = UTCDateTime.NowDateTime.DateTime - rUTCStart.DateTime;

					this.WriteInformationMessage("ClientQueueWorker", 2110, rClientQueueInstance.KeyRec.AccessKey, rClientQueueInstance.EditedAccessDataLength, rTimeSpan.TotalMilliseconds.ToString("#,##0"));

					// Each piece takes at least one second. A fast piece sleeps out the rest of
					// the second, and its data length becomes its throughput. For example,
					// 8,000,000 bytes in 400 ms sleeps 600 ms and gives 8,000,000. A slow piece
					// divides by elapsed seconds: 8,000,000 bytes in 2.5 s gives 3,200,000.
					if (rTimeSpan.TotalMilliseconds < 1000)
					{
						int rSleepMS = (int)rTimeSpan.TotalMilliseconds;
						rSleepMS = 1000 - rSleepMS;
						if (rSleepMS >= 1)
						{
							System.Threading.Thread.Sleep(rSleepMS);
						}
						Performance = rClientQueueInstance.AccessDataLength;
					}
					else
					{
						double rValue = rClientQueueInstance.AccessDataLength;
						rValue /= rTimeSpan.TotalSeconds;
						Performance = rValue;
					}

					if (ClientQueueControl.EnqueueComplete)
					{
						if (ClientQueueControl.QueueCount == 0)
						{
							// End
							this.WriteInformationMessage("ClientQueueWorker", 2900);
							return;
						}
					}

					// Lock
					lock (ClientQueueControl.ClientQueueWorkers)
					{
						// The oldest sample is dropped only when the count already exceeds
						// PerformanceAverageCount, so the window holds up to
						// PerformanceAverageCount + 1 samples.
						if (ClientQueueControl.PerformanceList.Count > ClientQueueControl.INIClient.PerformanceAverageCount)
						{
							ClientQueueControl.PerformanceList.RemoveAt(0);
						}
						ClientQueueControl.PerformanceList.Add(Performance);
						double rPreAvePerformance = ClientQueueControl.PerformanceAverage;
						// Estimated total throughput at the current parallelism, used only in the
						// log messages below.
						double rPrePerformance = rPreAvePerformance * ClientQueueControl.AvailableWorkerThreadCount;

						// The new worker target is the target throughput divided by the average
						// per-worker throughput, truncated and kept between 1 and the number of
						// workers. For example, 40,000,000 / 3,200,000 = 12.5 gives 12, and with
						// 10 workers the result is 10.
						int rWorkerThreadCountAfter = (int)(ClientQueueControl.TransportInfo.TargetPerformance / rPreAvePerformance);
						if (rWorkerThreadCountAfter < 1)
						{
							rWorkerThreadCountAfter = 1;
						}
						else if (rWorkerThreadCountAfter > ClientQueueControl.ClientQueueWorkers.Length)
						{
							rWorkerThreadCountAfter = ClientQueueControl.ClientQueueWorkers.Length;
						}

						if (ClientQueueControl.AvailableWorkerThreadCount == rWorkerThreadCountAfter)
						{
							this.WriteInformationMessage("ClientQueueWorker", 2220, ClientQueueControl.TransportInfo.EditedTargetPerformance, FileControl.EditFileSizeExtension((long)rPrePerformance), ClientQueueControl.EditedAvailableWorkerThreadCount, rWorkerThreadCountAfter.ToString("#,##0"));
						}
						else if (ClientQueueControl.AvailableWorkerThreadCount > rWorkerThreadCountAfter)
						{
							this.WriteWarningMessage("ClientQueueWorker", 2200, ClientQueueControl.TransportInfo.EditedTargetPerformance, FileControl.EditFileSizeExtension((long)rPrePerformance), ClientQueueControl.EditedAvailableWorkerThreadCount, rWorkerThreadCountAfter.ToString("#,##0"));
						}
						else
						{
							this.WriteWarningMessage("ClientQueueWorker", 2210, ClientQueueControl.TransportInfo.EditedTargetPerformance, FileControl.EditFileSizeExtension((long)rPrePerformance), ClientQueueControl.EditedAvailableWorkerThreadCount, rWorkerThreadCountAfter.ToString("#,##0"));
						}
						ClientQueueControl.AvailableWorkerThreadCount = rWorkerThreadCountAfter;
					}

					continue;
				}
			}
			catch (Exception rException)
			{
				// If another thread has already aborted, this exception is only logged as a
				// warning, so the first abort's comments are kept.
				if (ClientQueueControl.Abort)
				{
					this.WriteWarningExceptionMessage("ClientQueueWorker", string.Empty, rException);
				}
				else
				{
					ClientQueueControl.SetAbort(rException);
					this.WriteErrorExceptionMessage("ClientQueueWorker", string.Empty, rException);
				}
				this.WriteWarningMessage("ClientQueueWorker", 2920);
			}
		}

		/// <summary>
		/// Returns true once the step succeeds, and false when the worker should stop. False is
		/// returned on a stop request or after this call records an abort. Each failure disposes
		/// the S3 client, so the next attempt builds a fresh one. AWS 500 and 503 errors and
		/// non-user exceptions are retried. Other AWS errors and any UserException abort at once.
		/// The count is increased before each attempt, so with MaximumRetry = 3 the fourth failure
		/// aborts, for at most four attempts.
		/// </summary>
		private bool doStorageAccess_RetryControl(string inThreadName, StorageAccess inStorageAccess, ClientQueueInstanceBase inClientQueueInstance)
		{
			long rRetryCount = 0;
			while (true)
			{
				rRetryCount++;
				try
				{
					if (ClientQueueControl.StopRequest)
					{
						return false;
					}

					if (S3Client == null)
					{
						doCreateS3Client();
					}

					inStorageAccess(inClientQueueInstance);

					break;
				}
				catch (Exception rException)
				{
					doDisposeS3Client();

					StringBuilder rBuilder = new StringBuilder();
					rBuilder.Append("Occurred Exception (%RetryMode%) ");
					rBuilder.Append(ClientQueueControl.MethodName);
					rBuilder.Append(Environment.NewLine);
					rBuilder.Append(rException.Message);
					rBuilder.Append(Environment.NewLine);
					rBuilder.Append("Key;");
					rBuilder.Append(inClientQueueInstance.KeyRec.AccessKey);

					string rMessage = rBuilder.ToString();

					if (rException is AWSRestException)
					{
						AWSRestException rAWSRestException = (AWSRestException)rException;
						// Internal server error and service unavailable fall through to the retry
						// counting below instead of aborting.
						if ((rAWSRestException.HttpStatus == HttpStatusCode.InternalServerError) || (rAWSRestException.HttpStatus == HttpStatusCode.ServiceUnavailable))
						{
						}
						else
						{
							rMessage = rMessage.Replace("%RetryMode%", "AWS Access Error");

							if (ClientQueueControl.Abort)
							{
								this.WriteWarningExceptionMessage(inThreadName, rMessage, rException);
							}
							else
							{
								ClientQueueControl.SetAbort(rException);
								this.WriteErrorExceptionMessage(inThreadName, rMessage, rException);
							}
							return false;
						}
					}
					else if (rException is UserException)
					{
						// Main
						rMessage = rMessage.Replace("%RetryMode%", "Occurrd UserException");

						if (ClientQueueControl.Abort)
						{
							this.WriteWarningExceptionMessage(inThreadName, rMessage, rException);
						}
						else
						{
							ClientQueueControl.SetAbort(rException);
							this.WriteErrorExceptionMessage(inThreadName, rMessage, rException);
						}
						return false;
					}

					// Sub
					if (rRetryCount > ClientQueueControl.INIClient.MaximumRetry)
					{
						rMessage = rMessage.Replace("%RetryMode%", "Retry Over");

						if (ClientQueueControl.Abort)
						{
							this.WriteWarningExceptionMessage(inThreadName, rMessage, rException);
						}
						else
						{
							ClientQueueControl.SetAbort(rException);
							this.WriteErrorExceptionMessage(inThreadName, rMessage, rException);
						}
						return false;
					}
					rMessage = rMessage.Replace("%RetryMode%", "Retry[" + rRetryCount.ToString() + "/" + ClientQueueControl.INIClient.MaximumRetry.ToString() + "]");
					this.WriteWarningExceptionMessage(inThreadName, rMessage, rException);
					System.Threading.Thread.Sleep(ClientQueueControl.INIClient.RetryIntervalMilliseconds);
					continue;
				}
			}
			return true;
		}
		public S3Client S3Client
		{
			get;
			private set;
		}
		/// <summary>
		/// Built from the queue control's storage credentials and region, plus the
		/// transfer-acceleration flag and HTTP timeout.
		/// </summary>
		private void doCreateS3Client()
		{
			S3Client = new S3Client(ClientQueueControl.StorageAccessInfo.S3AccessKey, ClientQueueControl.StorageAccessInfo.S3SecretAccessKey, ClientQueueControl.StorageAccessInfo.S3RegionSystemName, ClientQueueControl.TransportInfo.SpecifiedInfo.TransferAcceleration, ClientQueueControl.TransportInfo.SpecifiedInfo.HttpTimeoutMilliseconds);
		}

		private void doDisposeS3Client()
		{
			if (S3Client == null)
			{
				return;
			}
			S3Client.Dispose();
			S3Client = null;
		}

		public abstract void CallS3_1st(ClientQueueInstanceBase inClientQueueInstance);

		public abstract void CallS3_2nd(ClientQueueInstanceBase inClientQueueInstance);

		public abstract void AfterS3(ClientQueueInstanceBase inClientQueueInstance);
	}

	/// <summary>
	/// Being a UserException, this aborts the transfer at once when thrown from a storage step,
	/// with no retry.
	/// </summary>
	public class HashErrorException : UserException
	{
		public HashErrorException(string inMessage) : base(inMessage)
		{
		}
	}
}
