/*
 * Carries one piece through the queue: the key record kept by the base class and the bytes read
 * for it. AccessDataLength reports how many bytes it actually holds.
 */
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Upload
{
	//--------------------------------------------------------------------

	/// <summary>
	/// アップロードのキューインスタンス
	/// </summary>
	public class UploadQueueInstance : ClientQueueInstanceBase
	{
		#region Properties

		/// <summary>
		/// キーファイルから取得したkeyrecを、_KeyRecに代入する
		/// また、このObjectが1Pieceデータの配列を保持する。
		/// </summary>
		public byte[] Piece { get; private set; }

		/// <summary>アクセス用データ転送量(byte)</summary>
		public override int AccessDataLength
		{
			// The length of the bytes actually read, not the key record's PieceLength.
			get { return Piece.Length; }
		}

		public override long EnqueueDataLength
		{
			// Keeps the base value without change.
			get { return base.EnqueueDataLength; }
		}
		#endregion Properties

		/// <summary>
		/// コンストラクター
		/// </summary>
		public UploadQueueInstance(KeyRec inKeyRec,byte[] inPiece)
			: base(inKeyRec)
		{
			// The byte array is stored as given.
			Piece = inPiece;
		}
	}
}
