/*
 * Feeds the key-file phase, which uploads the first key file itself in pieces. For each piece
 * number, the record comes from the second key file by index, and the bytes come from a sequential
 * reader over the first key file. Skipping and progress work as in the data phase, using the same
 * continue-file list. The reader is opened and disposed here, apart from
 * UploadControl.KeyFileReader.
 */
using lorrevia.com.DTS.Common;
using System;
using System.Linq;
using System.Text;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Upload
{
	/// <summary>
	/// アップロードのキーファイル用キュー制御
	/// </summary>
	public class UploadQueueControl_KeyFile : UploadQueueControlBase
	{
		#region Properties

		/// <summary>
		/// 第2キーファイル読込みのIDisposableインスタンス
		/// </summary>
		public KeyFile KeyFile2nd { get; private set; }

		/// <summary>
		/// ファイルのリーダー
		/// 第一キーファイルの各PieceをQueueControlに送るため、
		/// 第一キーファイルのReaderを送る
		/// </summary>
		public BinaryReader_Simple DataReader { get; private set; }

		//---------------------------------------------------
		public override string MethodName
		{
			get
			{
				return "Upload KeyFile";
			}
		}

		#endregion Properties

		//----------------------------------------------------------

		/// <summary>
		/// コンストラクター
		/// </summary>
		public UploadQueueControl_KeyFile(
							UploadControl inUploadControl,KeyFile inKeyFile2nd,string inKeyFilePath)
			: base(inUploadControl, inUploadControl.StorageAccessInfo, inKeyFile2nd.KeyHead)
		{
			// Opens its own reader over the first key file. doRelease disposes it.
			AddRelease(doRelease);
			KeyFile2nd = inKeyFile2nd;
			DataReader = new BinaryReader_Simple(inKeyFilePath);
		}

		/// <summary>
		/// Disposeの主な部分
		/// </summary>
		private void doRelease()
		{
			if (DataReader != null)
			{
				DataReader.Dispose();
				DataReader = null;
			}
		}

		//------------------------------------------------------------

		public override void LoadQueue(int inPieceNumber)
		{
			//寄る先の第2キーファイルより指定された配列番目のキーレコードを取得する
			KeyRec aKeyRec = KeyFile2nd.KeyRecs[inPieceNumber];

			//アクセス順読込み&キューコントロールのインスタンス生成

			//skip判定
			bool aSkip = GetSkip(aKeyRec);

			//第1キーファイルは、skip判定に関わらず、必ず読まなければならない
			if (!DataReader.Read(KeyHead.PieceLength,aSkip))
			{
				// The record is chosen by index while the bytes are read by position, so the two
				// match only when calls come in piece order starting at 0.
				throw new UserException("KeyFile Read Error:" + DataReader.FilePath + "/PieceNumber:" + inPieceNumber.ToString());
			}

			// すでに処理済みならスキップ
			if (aSkip)
			{
				// プログレスを増やす
				// 実際のログに合わせて、10倍にする
				UploadControl.AddProgressCurrentLength(aKeyRec.PieceLength * 10);

				// ログ記録
				var aMessage = new StringBuilder();
				// A skipped piece adds its full ten-times weight, as in the data phase. Message
				// 8000 records it.
				aMessage.Append("PieceNumber : " + inPieceNumber.ToString("#,##0") + Environment.NewLine);
				aMessage.Append("Progress    : " + UploadControl.EditedProgress);
				WriteInformationMessage(MethodName, 8000, aMessage.ToString());

				// スキップ
				return;
			}

			//Queueに入れるインスタンスを作る
			//第1キーファイルの情報を送る
			UploadQueueInstance aQueueInstance = new UploadQueueInstance(aKeyRec,DataReader.Binary);

			//Queue投入
			base.Enqueue(aQueueInstance);

			//進歩状況の設定
			UploadControl.AddProgressCurrentLength(DataReader.Binary.Length);
		}

		public override void EndQueue()
		{
			// Ending the queue closes the key-file reader.
			doRelease();
		}

		//--------------------------------------------------------------

		public override ClientQueueWorkerBase CreateQueueWorker()
		{
			// Uses the same worker type as the data phase, so both phases put their pieces to
			// storage the same way.
			return new UploadQueueWorker(MethodName
										, UploadControl);
		}

		//-------------------------------------------------------------

		public override ClientHeartBeatBase CreateHeartBeat()
		{
			// The heartbeat reports progress for the whole upload while this phase runs.
			return new UploadHeartBeat(UploadControl, this);
		}
	}
}
