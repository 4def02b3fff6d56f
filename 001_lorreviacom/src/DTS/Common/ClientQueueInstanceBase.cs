/*
 * Base for one queued unit of work tied to a KeyRec. Its queued size defaults to the record's
 * PieceLength, and the bytes actually transferred are left to each subclass.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
	public abstract class ClientQueueInstanceBase
	{
		public KeyRec KeyRec
		{
			get;
			private set;
		}
		public abstract int AccessDataLength
		{
			get;
		}

		public string EditedAccessDataLength
		{
			get { return FileControl.EditFileSizeExtension(AccessDataLength); }
		}

		/// <summary>
		/// The value ClientQueueControlBase.Enqueue counts against the queue's byte limit;
		/// subclasses may override it.
		/// </summary>
		public virtual long EnqueueDataLength
		{
			get { return KeyRec.PieceLength; }
		}
		public string EditedEnqueueDataLength
		{
			get { return FileControl.EditFileSizeExtension(EnqueueDataLength); }
		}

		public ClientQueueInstanceBase(KeyRec inKeyRec)
		{
			KeyRec = inKeyRec;
		}
	}
}
