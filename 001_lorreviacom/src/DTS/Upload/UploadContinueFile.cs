/*
 * Keeps the state needed to resume an interrupted upload in a UTF-8 text file in the upload temp
 * folder. Line one holds a version, line two a Base64-extension record with the key file path, the
 * cleanup type, the upload file path and the encoded SpecifiedInfo, and each later line holds one
 * finished piece ID. One constructor starts a new record that Save writes out, and the other reads
 * an existing file. Delete does the final cleanup: it removes the key file, backs up or deletes
 * the uploaded file and its folder, and removes the continue file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using TextReader = lorrevia.com.Bridge.Common.TextReader;
using TextWriter = lorrevia.com.Bridge.Common.TextWriter;

namespace lorrevia.com.DTS.Upload
{
	/// <summary>
	/// アップロード継続用のファイル
	/// </summary>
	public class UploadContinueFile
	{
		#region 構築
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inUploadControl">アップロード制御</param>
		/// <param name="inKeyFilePath">キーファイルのパス</param>
		/// <param name="inFileCleanType">継続後ファイル処理</param>
		/// <param name="inUploadFilePath">アップロードファイルのフルパス</param>
		/// <param name="inSpecifiedInfo">指定情報</param>
		public UploadContinueFile(UploadControl inUploadControl, string inKeyFilePath, FileCleanTypeCode inFileCleanType, string inUploadFilePath, SpecifiedInfo inSpecifiedInfo)
		{
			// A new record starts with an empty piece list and is not written to disk until Save
			// is called.
			this.UploadContinueFilePath = GetContinueFilePath(inUploadControl);
			this.CompletePieceIDList = new List<string>();
			this.KeyFilePath = inKeyFilePath;
			this.FileCleanType = inFileCleanType;
			this.UploadFilePath = inUploadFilePath;
			this.SpecifiedInfo = inSpecifiedInfo;
		}
		/// <summary>
		/// アップロード継続用ファイルパスの取得
		/// </summary>
		/// <returns>ファイルパス</returns>
		public static string GetContinueFilePath(UploadControl inUploadControl)
		{
		    // The file name joins owner and upload IDs, e.g. owner "o1" and upload "u9" give
		    // o1_u9.uploadcontinue in the temp folder.
		    return Path.Combine(INIUpload.INIInstance.TempFolderInfo.FullName, inUploadControl.OwnerID + "_" + inUploadControl.UploadID + c_ContinueFileExtension);
		}
		/// <summary>
		/// アップロード継続の拡張子
		/// </summary>
		public const string c_ContinueFileExtension = ".uploadcontinue";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inFilePath">ファイルパス</param>
		public UploadContinueFile(string inFilePath)
		{
			this.UploadContinueFilePath = inFilePath;
			doLoad();
		}
		/// <summary>
		/// ファイルから読み込む
		/// </summary>
		private void doLoad()
		{
			this.CompletePieceIDList = new List<string>();
			using(TextReader reader = new TextReader(this.UploadContinueFilePath, FileShare.ReadWrite | FileShare.Delete, System.Text.Encoding.UTF8))
			{
				// A missing first or second line, or a version other than c_CurrentFileVersion,
				// raises UserException, so a resume never runs on a partial or foreign file.
				if(reader.Read() == false) { throw new UserException("Continue File 1st Read Error : " + this.UploadContinueFilePath); }
				//バージョンチェック
				if(reader.Line != c_CurrentFileVersion) { throw new UserException("Continue File Version Error : " + this.UploadContinueFilePath); }
				if(reader.Read() == false) { throw new UserException("Continue File 2nd Read Error : " + this.UploadContinueFilePath); }
				this.Record2ndString = reader.Line;
				while(reader.Read() == true)
				{
					this.CompletePieceIDList.Add(reader.Line);
				}
				// The IDs are sorted and then copied into the array that Contains binary-searches,
				// which only gives correct answers on sorted input. The array is filled only here,
				// so IDs added to CompletePieceIDList later are written by Save but not seen by
				// Contains.
				this.CompletePieceIDList.Sort(string.Compare);//ソートする
				m_CompletePieces = this.CompletePieceIDList.ToArray();
			}
		}
		/// <summary>
		/// 現在のファイルバージョン
		/// </summary>
		private const string c_CurrentFileVersion = "010000";
		#endregion

		#region プロパティ
		/// <summary>
		/// アップロード継続用ファイルのパス
		/// </summary>
		public string UploadContinueFilePath { get; private set; }
		/// <summary>
		/// キーファイルのパス
		/// </summary>
		public string KeyFilePath { get; private set; }
		/// <summary>
		/// アップロード完了後にファイルをどうするか
		/// </summary>
		public FileCleanTypeCode FileCleanType { get; private set; }
		/// <summary>
		/// ファイルパス
		/// </summary>
		public string UploadFilePath { get; private set; }
		/// <summary>
		/// 指定情報
		/// </summary>
		public SpecifiedInfo SpecifiedInfo { get; private set; }
		/// <summary>
		/// 既に完了した部分ID一覧
		/// </summary>
		public List<string> CompletePieceIDList { get; private set; }

		/// <summary>
		/// 検索用に最適化してある完了リストの配列
		/// </summary>
		private string[] m_CompletePieces;

		/// <summary>
		/// 指定の文字列が完了リストに含まれているかどうか
		/// </summary>
		/// <param name="inPieceID">検索する部分ID</param>
		/// <returns>含まれていればtrue</returns>
		public bool Contains(string inPieceID)
		{
			return SearchMethod.BinarySearch_String(m_CompletePieces, inPieceID);
		}
		#endregion

		#region 第2行レコード文字列の取り扱い
		/// <summary>
		/// 第2行レコード文字列の取得
		/// </summary>
		private string Record2ndString
		{
			get
			{
				// The field order must match the setter below, and SpecifiedInfo must round-trip
				// through EncodeString and its string constructor.
				BSTRX bstr = new BSTRX(4);
				bstr[0] = this.KeyFilePath;
				bstr[1] = ((int)this.FileCleanType).ToString();
				bstr[2] = this.UploadFilePath;
				bstr[3] = this.SpecifiedInfo.EncodeString;
				return bstr.Base64Extension;
			}
			set
			{
				BSTRX bstr = new BSTRX(value, BSTRX.StringStyle.Base64Extension);
				this.KeyFilePath = bstr[0];
				this.FileCleanType = (FileCleanTypeCode)int.Parse(bstr[1]);
				this.UploadFilePath= bstr[2];
				this.SpecifiedInfo = new SpecifiedInfo(bstr[3]);
			}
		}
		#endregion

		#region ファイルへの保存/削除
		/// <summary>
		/// ファイルに保存
		/// </summary>
		public void Save()
		{
			// FileMode.Create overwrites any earlier file, and the piece IDs are written in list
			// order, which is sorted only if they came from doLoad.
			using(TextWriter writer = new TextWriter(this.UploadContinueFilePath, FileShare.None, FileMode.Create, System.Text.Encoding.UTF8))
			{
				writer.Write(c_CurrentFileVersion);
				writer.Write(this.Record2ndString);
				foreach(string pieceID in this.CompletePieceIDList)
				{
					writer.Write(pieceID);
				}
			}
		}
		/// <summary>
		/// ファイルを削除して後始末
		/// </summary>
		public void Delete()
		{
			if(File.Exists(KeyFilePath) == true) { File.Delete(KeyFilePath); }
			if(FileCleanType == FileCleanTypeCode.Backup)
			{
				FileInfo targetFile = new FileInfo(UploadFilePath);
				// The folder path is taken before MoveTo, because a FileInfo points at its new
				// location once it has moved.
				string parentFolderPath = targetFile.Directory.FullName;
				if(targetFile.Exists == true)
				{
					string sourceFolderName = targetFile.Directory.Name;
					DirectoryInfo backupDirectoryInfo = new DirectoryInfo(Path.Combine(targetFile.Directory.Parent.Parent.FullName, INIUploadSRV.INIInstance.BackupFolderName, sourceFolderName));
					//バックアップ先フォルダを作る
					if(backupDirectoryInfo.Exists == false) { backupDirectoryInfo.Create(); }
					string toPath = Path.Combine(backupDirectoryInfo.FullName, targetFile.Name);
					targetFile.MoveTo(toPath);
				}
				// The whole source folder is deleted recursively, together with anything else
				// still in it; clean types other than Backup and Delete leave the file and folder
				// in place.
				doDeleteFolder(parentFolderPath);
			}
			else if(FileCleanType == FileCleanTypeCode.Delete)
			{
				FileInfo targetFile = new FileInfo(UploadFilePath);
				if(targetFile.Exists == true) { targetFile.Delete(); }
				doDeleteFolder(targetFile.Directory.FullName);
			}
			// The continue file goes last, so if an earlier step throws, the record stays on disk.
			if(File.Exists(UploadContinueFilePath) == true) { File.Delete(UploadContinueFilePath); }
		}
		/// <summary>
		/// フォルダを削除
		/// </summary>
		/// <param name="inFolderPath">削除するフォルダのパス</param>
		private void doDeleteFolder(string inFolderPath)
		{
			// A folder that is already gone counts as success. An IOException is retried every 500
			// ms: six failures are followed by a wait, and the seventh is rethrown, about 3
			// seconds in all. Any other exception is rethrown at once.
			int count = 0;
			while(true)
			{
				try
				{
					if(Directory.Exists(inFolderPath) == true) { Directory.Delete(inFolderPath, true); }
					break;
				}
				catch(IOException)
				{
					if(count > 5) { throw; }//何回か繰り返してだめならあきらめる
					count++;
					Thread.Sleep(500);
					continue;
				}
				catch
				{
					throw;//IO例外でなければ即エラーにする。
				}
			}
		}
		#endregion
	}
}
