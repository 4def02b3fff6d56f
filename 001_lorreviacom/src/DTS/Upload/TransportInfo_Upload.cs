/*
 * Upload-side transfer settings on top of TransportInfo: the base class takes the client INI and
 * the specified values, and this class overrides the piece size and the limit on queued data. A
 * resumed upload passes in its earlier piece size, which takes priority over every other rule.
 */
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Upload
{
	/// <summary>
	/// 転送情報
	/// </summary>
	public class TransportInfo_Upload
		: TransportInfo
	{
		#region 構築
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inINIClient">指定情報を含むINIClientInfo</param>
		/// <param name="inSpecifiedInfo">指定情報</param>
		public TransportInfo_Upload(INIClientBase inINIClient, SpecifiedInfo inSpecifiedInfo)
			: base(inINIClient, inSpecifiedInfo)
		{
			RestartPieceLength = null;
			Load();
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inINIClient">指定情報を含むINIClientInfo</param>
		/// <param name="inSpecifiedInfo">指定情報</param>
		/// <param name="inRestartPieceLength">継続処理時のピースサイズ</param>
		public TransportInfo_Upload(INIClientBase inINIClient, SpecifiedInfo inSpecifiedInfo, int inRestartPieceLength)
			: base(inINIClient, inSpecifiedInfo)
		{
			// When it is set, GetPieceLength returns this size as it is, without the default-size
			// and TargetPerformance caps that apply to a new upload.
			RestartPieceLength = inRestartPieceLength;
			Load();
		}

		#endregion
		#region 独自情報
		/// <summary>
		/// 継続処理の場合のピースサイズ
		/// </summary>
		public int? RestartPieceLength { get; private set; }
		#endregion

		#region override
		/// <summary>
		/// ピースサイズの取得
		/// </summary>
		/// <returns>ピースサイズ</returns>
		protected override int GetPieceLength()
		{
			//継続処理の場合はそちらを使う
			if(RestartPieceLength != null) { return RestartPieceLength.Value; }

			//指定があったらそれ
			int pieceLength = SpecifiedInfo.PieceLengthMB != null ? SpecifiedInfo.PieceLengthMB.Value * 1024 * 1024 : INIUpload.INIInstance.Default_PieceLength;
			//基本ピースサイズより大きい値はキャップ
			if(pieceLength > INIUpload.INIInstance.Default_PieceLength) { pieceLength = INIUpload.INIInstance.Default_PieceLength; }

			//上でセットされたものが接続数に対して大きすぎたら、分割損を避けるため合わせる
			if(pieceLength > TargetPerformance) { pieceLength = TargetPerformance; }

			// For a new upload, the specified MB are turned into bytes (4 MB is 4,194,304) or the
			// default is used, and the result is then capped first by the default piece length and
			// then by TargetPerformance.
			return pieceLength;
		}

		/// <summary>
		/// アップロード/ダウンロードデータの最大長を求める
		/// </summary>
		/// <returns>最大長</returns>
		protected override long GetMaximumQueueDataLength()
		{
			long value = PieceLength;
			// The product is taken in long and capped by the cache size, e.g. 4,194,304 × 8
			// threads = 33,554,432, which a 16 MB cache cuts to 16,777,216.
			value *= WorkerThreadCount;
			long dataCacheLength = (SpecifiedInfo.DataCacheLengthMB != null ? (long)SpecifiedInfo.DataCacheLengthMB : INIUpload.INIInstance.Default_DataCacheLengthMB);
			dataCacheLength = dataCacheLength * 1024 * 1024;//メガバイトだから、1024×1024をかける。
			if(value > dataCacheLength) { value = dataCacheLength; }
			return value;
		}
		#endregion
	}
}
