/*
 * Sends each dequeued piece to storage. With server-side encoding the bytes go as they are, with
 * encryption headers; otherwise the key record encodes them first. The object name is the piece's
 * AccessKey. After a put, the piece's length is subtracted from the queue's count, its key is
 * recorded in the continue file, and the rest of its progress is added.
 */
using lorrevia.com.AWS.Common;
using lorrevia.com.DTS.Common;
using System.Collections.Generic;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Upload
{
	/// <summary>
	/// アップロードのキューワーカー
	/// </summary>
	public class UploadQueueWorker : ClientQueueWorkerBase
	{
		#region Properties

		/// <summary>
		/// アップロードコントロール
		/// </summary>
		public UploadControl UploadControl { get; private set; }

		#endregion Properties


		//------------------------------------------------------------

		/// <summary>
		/// コンストラクター
		/// </summary>
		public UploadQueueWorker(string inMethodName,UploadControl inUploadControl)
			: base(inMethodName)
		{
			UploadControl = inUploadControl;
		}

		//------------------------------------------------------------

		public override void CallS3_1st(ClientQueueInstanceBase inClientQueueInstance)
		{
            // Both upload queue controls enqueue only UploadQueueInstance, so this cast matches
            // what they produce.
            UploadQueueInstance aUploadQueueInstance = (UploadQueueInstance)inClientQueueInstance;

            byte[] aPiece;
            // S3ServerSideEncoding picks the path: send the raw piece and let the headers carry
            // the key, or encode the piece here with the key record.
            if (UploadControl.StorageAccessInfo.S3ServerSideEncoding)
            {
                //Encryption
                aPiece = aUploadQueueInstance.Piece;
            }
            else
            {
                //SSE-Encrypt
                aPiece = aUploadQueueInstance.KeyRec.Encode(aUploadQueueInstance.Piece);
            }

			// The hash header is taken from the raw Piece even when the body sent is the encoded
			// bytes.
			var aHeader = doS3GetHeader(aUploadQueueInstance);
			// The object name is "/" plus the AccessKey, the same key GetSkip looks up on restart.
			S3Client.Put(UploadControl.StorageAccessInfo.S3BucketName
						, "/" + aUploadQueueInstance.KeyRec.AccessKey
                        , null
						, aHeader
                        , aPiece);
		}

		/// <summary>
		/// S3へのアップロードヘッダー
		/// </summary>
		public Dictionary<string,string> doS3GetHeader(UploadQueueInstance inUploadQueueInstance)
		{
			Dictionary<string,string> aDic = new Dictionary<string, string>();

            // Encryption headers are added only for server-side encoding, using the key record's
            // EncodeKey.
            if (UploadControl.StorageAccessInfo.S3ServerSideEncoding)
            {
                // Encryption
				S3Client.SetEncryptHeaders(inUploadQueueInstance.KeyRec.EncodeKey,aDic);
            }

			//自EdgeAntの追加ヘッダー
			aDic.Add(DTSEnvironments.S3Header_Hash,DTSEnvironments.GetHash(inUploadQueueInstance.Piece));

			//戻値作成
			return aDic;
		}

		/// <summary>
		/// Uploading needs no second storage call.
		/// </summary>
		public override void CallS3_2nd(ClientQueueInstanceBase inClientQueueInstance)
		{
            // Nothing
		}

        public override void AfterS3(ClientQueueInstanceBase inClientQueueInstance)
        {
            // Takes the piece's PieceLength off the queue's current data length.
            ClientQueueControl.SubtractCurrentQueueDataLength(inClientQueueInstance.KeyRec.PieceLength);

			//アップロード成功
			//再開ファイルのIDリストにkeyrec_AccessKeyを追加する
			lock (UploadControl.UploadContinueFile)
			{
				// Workers can finish at the same time, so adding the key and saving the file
				// happen under one lock on the continue file. The saved list then always holds
				// whole entries. After this, progress grows by nine times the PieceLength, which
				// with the one times added at enqueue makes ten.
				UploadControl.UploadContinueFile.CompletePieceIDList.Add(inClientQueueInstance.KeyRec.AccessKey);
				UploadControl.SaveContinueFile();
			}

            // プログレスを増やす
            // 実際のログに合わせて、10倍になるように
            UploadControl.AddProgressCurrentLength(inClientQueueInstance.KeyRec.PieceLength * 9);
        }
	}
}
