/*
 * Builds, stores and parses key files. A key file is a 40-byte header (KeyHead) followed by one
 * 32-byte record (KeyRec) for each piece of an upload, and each record holds an access key and an
 * encryption key. KeyFile holds a whole file in memory and converts it to and from bytes or
 * Base64. SaveKeyFile writes a new file to disk, and KeyFileReader reads the records back from
 * disk one at a time. Every KeyRec takes its piece position and length from the KeyHead it shares.
 * That head's ServerSideEncode flag must be assigned before a record can encrypt or decrypt,
 * because the padded piece length depends on it.
 */
using lorrevia.com.Bridge.Common;
using System;

namespace lorrevia.com.DTS.Common
{
    //キーファイルの例外
    public class InvalidKeyFileException : UserException
    {
        public InvalidKeyFileException(string inMessage)
            : base(inMessage)
        { }
    }

    //キーファイル
    public class KeyFile
    {
        //拡張子
        public const string c_KeyFileExtension = ".keyfile";

        //内容を保存する
        public static void SaveKeyFile(string inSaveKeyFilePath, KeyFileTypeCode inKeyFileType, long inFileLength, int inPieceLength)
        {
            using (var bw = new BinaryWriter(inSaveKeyFilePath, System.IO.FileShare.None, System.IO.FileMode.Create))
            {
                // The file gets the header and then PieceCount records, so its size is 40 +
                // PieceCount * 32 bytes, which is the layout the Binary setter and KeyFileReader
                // expect.
                KeyHead head = new KeyHead(inKeyFileType, inFileLength, inPieceLength);

                bw.Write(head.Binay);

                for (int n = 0; n < head.PieceCount; n++)
                {
                    // Each record is built by the two-argument constructor, which draws new keys,
                    // so two calls with the same arguments write different keys.
                    KeyRec rec = new KeyRec(head, n);
                    bw.Write(rec.Binary);
                }
            }
        }

        //キーのヘッド部分
        public KeyHead KeyHead
        {
            get;
            private set;
        }

        //各キーの情報
        public KeyRec[] KeyRecs
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds a new key file in memory with fresh keys for every piece; for example, 1000 bytes
        /// split into 300-byte pieces gives 4 records.
        /// </summary>
        public KeyFile(KeyFileTypeCode inKeyFileType, long inFileLength, int inPieceLength)
        {
            this.KeyHead = new KeyHead(inKeyFileType, inFileLength, inPieceLength);
            this.KeyRecs = new KeyRec[this.KeyHead.PieceCount];
            for (int pieceNumber = 0; pieceNumber < this.KeyHead.PieceCount; pieceNumber++)
            {
                this.KeyRecs[pieceNumber] = new KeyRec(this.KeyHead, pieceNumber);
            }
        }

        /// <summary>
        /// Parses a Base64 string through the Binary setter, which throws InvalidKeyFileException
        /// if the header or total length does not check out.
        /// </summary>
        public KeyFile(string inKeyFileString)
        {
            this.KeyFileString = inKeyFileString;
        }

        //キーファイルの内容を取得/設定する
        public string KeyFileString
        {
            get
            {
                // The string is re-encoded from Binary on every read, so it always reflects the
                // current KeyHead and KeyRecs.
                return ConvertMethod.Byte2Base64(this.Binary);
            }
            private set
            {
                this.Binary = ConvertMethod.Base642Byte(value);
            }
        }

        public byte[] Binary
        {
            get
            {
                // Total size is the 40-byte header plus 32 bytes per piece; with 3 pieces that is
                // 40 + 96 = 136 bytes.
                byte[] wByte = new byte[KeyHead.RecLength + this.KeyHead.PieceCount * KeyRec.RecLength];

                // p is the write offset into wByte; it advances by each block's size so the
                // records follow the header back to back.
                long p = 0;
                {
                    Array.Copy(this.KeyHead.Binay, 0, wByte, p, KeyHead.RecLength);
                    p += KeyHead.RecLength;
                }

                for (int n = 0; n < this.KeyHead.PieceCount; n++)
                {
                    Array.Copy(this.KeyRecs[n].Binary, 0, wByte, p, KeyRec.RecLength);
                    p += KeyRec.RecLength;
                }

                return wByte;
            }
            private set
            {
                // This is rejected before any copy, so the header parse below never reads past the
                // end of the input.
                if (value.Length < KeyHead.RecLength)
                {
                    throw new InvalidKeyFileException("Invalid Header Length");
                }

                //キーファイルのヘッド部分の解析
                {
                    byte[] wBytes = new byte[KeyHead.RecLength];
                    Array.Copy(value, 0, wBytes, 0, KeyHead.RecLength);
                    // The KeyHead byte constructor checks the file ID, version, type, lengths and
                    // piece count, and throws on the first mismatch.
                    this.KeyHead = new KeyHead(wBytes);
                }

                //キーファイルの全体の長さの検査
                {
                    // The sum is built in a long starting from PieceCount, so a large count times
                    // 32 cannot overflow int; for example, 3 pieces need exactly 136 bytes, and
                    // any other length is rejected.
                    long length = this.KeyHead.PieceCount;
                    length *= KeyRec.RecLength;
                    length += KeyHead.RecLength;
                    if (value.Length != length)
                    {
                        throw new InvalidKeyFileException("Invalid Rec Length");
                    }
                }

                long x;
                {
                    x = KeyHead.RecLength;

                    this.KeyRecs = new KeyRec[this.KeyHead.PieceCount];

                    // One buffer is reused for every record; this works because the KeyRec Binary
                    // setter copies the key bytes out into arrays of its own.
                    byte[] wBytes = new byte[KeyRec.RecLength];

                    for (int n = 0; n < this.KeyHead.PieceCount; n++)
                    {
                        Array.Copy(value, x, wBytes, 0, KeyRec.RecLength);

                        // Passing n lets each record work out its own position and length within
                        // the upload from the shared head.
                        this.KeyRecs[n] = new KeyRec(this.KeyHead, n, wBytes);

                        x += KeyRec.RecLength;
                    }
                }
            }
        }
    }

    //キーファイルを読み込む
    public class KeyFileReader : DisposeBase
    {
        private BinaryReader m_BinaryReader = null;
        /// <summary>
        /// Counts the records read so far, so each new KeyRec gets its piece number in file order,
        /// starting at 0.
        /// </summary>
        private int m_PieceNumber;

        public string FilePath
        {
            get
            {
                return this.m_BinaryReader.FilePath;
            }
        }

        public long FileLength
        {
            get
            {
                return this.m_BinaryReader.FileLength;
            }
        }

        public KeyHead KeyHead
        {
            get;
            private set;
        }

        public KeyRec KeyRec
        {
            get;
            private set;
        }

        public KeyFileReader(string inKeyFilePath)
            : base()
        {
            // doRelease is registered with DisposeBase before the file is opened, so disposing
            // this reader also releases the BinaryReader.
            this.AddRelease(new ReleaseMethod(this.doRelease));

            {
                // The sharing flags let other handles read, write or delete the file while this
                // reader has it open.
                this.m_BinaryReader = new BinaryReader(inKeyFilePath, System.IO.FileShare.Read | System.IO.FileShare.Write | System.IO.FileShare.Delete);

                // If the 40 header bytes cannot be read, the file is rejected before any record is
                // read.
                if (this.m_BinaryReader.Read(KeyHead.RecLength) == false)
                {
                    throw new InvalidKeyFileException("Header Record Not Found:" + inKeyFilePath);
                }

                this.KeyHead = new KeyHead(this.m_BinaryReader.Binary);
            }

            this.m_PieceNumber = 0;
        }

        private void doRelease()
        {
            // The null check covers a release that runs before the reader was assigned.
            if (this.m_BinaryReader != null)
            {
                this.m_BinaryReader.Dispose();
            }
        }

        /// <summary>
        /// Reads the next 32-byte record into KeyRec and returns true, or returns false when no
        /// record could be read; the number of records is not compared with KeyHead.PieceCount.
        /// </summary>
        public bool Read()
        {
            bool rt;

            if (this.m_BinaryReader.Read(KeyRec.RecLength) == false)
            {
                rt = false;
            }
            else
            {
                this.KeyRec = new KeyRec(this.KeyHead, this.m_PieceNumber, this.m_BinaryReader.Binary);

                this.m_PieceNumber++;

                rt = true;
            }

            return rt;
        }
    }

    //キーファイル ヘッド部分
    public class KeyHead
    {
        //キーファイルのファイルID
        public const string c_KeyFileID = "Bridge KeyFile";

        //キーファイルのバージョン 010000
        public const string c_KeyFileVersion_010000 = "010000";

        //固定長サイズ
        public static int RecLength
        {
            // 14 + 6 + 4 + 8 + 4 + 4 = 40; the Binay getter and setter use these same offsets.
            get
            {
                //ファイルID              14
                //ファイルバージョン       6
                //キーファイルの種類 int    4
                //アップロード容量  long    8
                //分割サイズ          int    4
                //分割数              int    4
                return 40;
            }
        }

        //キーファイルのバージョン
        public static string CurrentKeyFileVersion
        {
            get
            {
                return c_KeyFileVersion_010000;
            }
        }

        /// <summary>
        /// This flag is not part of the 40 bytes, so every head, whether built or parsed, starts
        /// with it unset until a caller assigns it.
        /// </summary>
        private bool? m_ServerSideEncode = null;

        public string KeyFileID
        {
            get;
            private set;
        }

        public string KeyFileVersion
        {
            get;
            private set;
        }

        //キーファイルの種類 ByteMatch 等
        public KeyFileTypeCode KeyFileType
        {
            get;
            private set;
        }

        public long UploadLength
        {
            get;
            private set;
        }

        public int PieceLength
        {
            get;
            private set;
        }

        public int PieceCount
        {
            get;
            private set;
        }

        //キーファイルのヘッダーがサーバー暗号方式の場合，KeyRec も対応しているサーバー暗号方式
        public bool ServerSideEncode
        {
            // Reading the flag throws UserException until a value has been assigned, and so does
            // KeyRec.SavePieceLength, which reads it.
            get
            {
                if (this.m_ServerSideEncode == null)
                {
                    throw new UserException("ServerSideEncode Not Available");
                }
                return this.m_ServerSideEncode.Value;
            }
            set
            {
                this.m_ServerSideEncode = value;
            }
        }

        public KeyHead(KeyFileTypeCode inKeyFileType, long inUploadLength, int inPieceLength)
        {
            this.KeyFileID = c_KeyFileID;
            this.KeyFileVersion = CurrentKeyFileVersion;
            this.KeyFileType = inKeyFileType;
            this.UploadLength = inUploadLength;
            this.PieceLength = inPieceLength;
            // PieceCount is always derived here rather than passed in, so a newly built head is
            // consistent by construction.
            this.PieceCount = GetPieceCount(this.UploadLength, this.PieceLength);
        }

        /// <summary>
        /// Ceiling division: 1000 / 300 gives c = 3, and 900 ≠ 1000, so c becomes 4. 900 / 300
        /// stays 3. A length of 0 gives 0 pieces.
        /// </summary>
        public static int GetPieceCount(long inFileLength, int inPieceLength)
        {
            long c = inFileLength / inPieceLength;

            if ((c * inPieceLength) != inFileLength)
            {
                c++;
            }

            return (int)c;
        }

        public KeyHead(byte[] inBinary)
        {
            this.Binay = inBinary;
        }

        public byte[] Binay
        {
            get
            {
                // Fields are written at fixed offsets, with the numbers in big-endian order; the
                // ID and version constants are exactly 14 and 6 characters long, so they fill
                // their slots.
                byte[] wBytes = new byte[KeyHead.RecLength];

                Array.Copy(ConvertMethod.String2UTF8Byte(this.KeyFileID), 0, wBytes, 0, 14);
                Array.Copy(ConvertMethod.String2UTF8Byte(this.KeyFileVersion), 0, wBytes, 14, 6);
                Array.Copy(ConvertMethod.Int2BigEndianBytes((int)this.KeyFileType), 0, wBytes, 20, 4);
                Array.Copy(ConvertMethod.Long2BigEndianBytes(this.UploadLength), 0, wBytes, 24, 8);
                Array.Copy(ConvertMethod.Int2BigEndianBytes(this.PieceLength), 0, wBytes, 32, 4);
                Array.Copy(ConvertMethod.Int2BigEndianBytes(this.PieceCount), 0, wBytes, 36, 4);

                return wBytes;
            }
            private set
            {
                // Only an exact 40-byte block is accepted.
                if (value.Length != KeyHead.RecLength)
                {
                    throw new InvalidKeyFileException("Invalid KeyFile RecLength:" + value.Length.ToString("#,##0"));
                }

                byte[] fId = new byte[14];
                byte[] fVersion = new byte[6];
                byte[] type = new byte[4];
                byte[] length = new byte[8];
                byte[] pLength = new byte[4];
                byte[] pCount = new byte[4];

                Array.Copy(value, 0, fId, 0, 14);
                Array.Copy(value, 14, fVersion, 0, 6);
                Array.Copy(value, 20, type, 0, 4);
                Array.Copy(value, 24, length, 0, 8);
                Array.Copy(value, 32, pLength, 0, 4);
                Array.Copy(value, 36, pCount, 0, 4);

                // Fields are checked in layout order, and the first failure throws
                // InvalidKeyFileException.
                this.KeyFileID = ConvertMethod.UTF8Byte2String(fId);
                if (this.KeyFileID != c_KeyFileID)
                {
                    throw new InvalidKeyFileException("Invalid KeyFile FileID:" + this.KeyFileID);
                }

                this.KeyFileVersion = ConvertMethod.UTF8Byte2String(fVersion);
                if (this.KeyFileVersion != c_KeyFileVersion_010000)
                {
                    throw new InvalidKeyFileException("Unknown KeyFile FileVersion:" + this.KeyFileVersion);
                }

                int n = ConvertMethod.BigEndianBytes2Int(type);
                if (EnumMethod.TryParse_Number<KeyFileTypeCode>(n, out KeyFileTypeCode t) == false)
                {
                    throw new InvalidKeyFileException("Unknown KeyFile FileType:" + n.ToString());
                }
                this.KeyFileType = t;

                this.UploadLength = ConvertMethod.BigEndianBytes2Long(length);
                if (this.UploadLength < 0)
                {
                    throw new InvalidKeyFileException("Invalid Upload Length:" + this.UploadLength.ToString("#,##0"));
                }

                this.PieceLength = ConvertMethod.BigEndianBytes2Int(pLength);
                // PieceLength is required to be at least 1 before the count check below divides by
                // it in GetPieceCount.
                if (this.PieceLength < 1)
                {
                    throw new InvalidKeyFileException("Invalid Piece Length:" + this.PieceLength.ToString("#,##0"));
                }

                this.PieceCount = ConvertMethod.BigEndianBytes2Int(pCount);
                if (this.PieceCount < 0)
                {
                    throw new InvalidKeyFileException("Invalid Piece Count:" + this.PieceCount.ToString("#,##0"));
                }

                // The stored count must equal the count recomputed from the upload and piece
                // lengths, so 1000 and 300 only pass with a stored count of 4.
                if (this.PieceCount != GetPieceCount(this.UploadLength, this.PieceLength))
                {
                    throw new InvalidKeyFileException("Unmatch Piece Count:" + this.PieceCount.ToString("#,##0")
                        + "=" + this.UploadLength.ToString("#,##0") + "/" + this.PieceLength.ToString("#,##0"));
                }
            }
        }
    }

    //キーファイル データ部分
    public class KeyRec
    {
        //固定長サイズ
        public static int RecLength
        {
            // 16 + 16 = 32 bytes: the access key followed by the encryption key.
            get
            {
                //アクセスキー    16
                //暗号化キー      16
                return 32;
            }
        }

        //キーファイルのヘッド部分
        public KeyHead KeyHead
        {
            get;
            private set;
        }

        //分割番号
        public int PieceNumber
        {
            get;
            private set;
        }

        //分割データの位置
        public Int64 PiecePosition
        {
            get;
            private set;
        }

        //分割サイズ
        public int PieceLength
        {
            get;
            private set;
        }

        /// <summary>
        /// Caches the rounded length; it is only used when ServerSideEncode is false.
        /// </summary>
        private int? m_SavePieceLength = null;
        public int SavePieceLength
        {
            get
            {
                // With server-side encoding the piece is stored at its real length; otherwise the
                // length is rounded up to a multiple of 32.
                if (this.KeyHead.ServerSideEncode == true) //サーバー暗号方式の場合
                {
                    return this.PieceLength;
                }
                if (this.m_SavePieceLength != null)
                {
                    return this.m_SavePieceLength.Value;
                }

                // For example, PieceLength 100 gives m = 96, which is not equal, so the stored
                // length is 128; PieceLength 64 stays 64.
                int m = this.PieceLength / 32 * 32;
                if (this.PieceLength == m)
                {
                    this.m_SavePieceLength = this.PieceLength;
                }
                else
                {
                    this.m_SavePieceLength = m + 32;
                }

                return this.m_SavePieceLength.Value;
            }
        }

        //アクセスキー
        public string AccessKey
        {
            get;
            private set;
        }

        //暗号化キー
        public string EncodeKey
        {
            get;
            private set;
        }

        //パディングの長さが足りない時に与えるデータ (処理Ｆ58 「524288 bytes ファイルの暗号化に失敗(1)」の不具合対応のため)
        private readonly byte[] c_PaddingData
            = new byte[]{0, 1, 2, 3, 4, 5, 6, 7, 8, 9
                    , 16, 17, 18, 19, 20, 21, 22, 23, 24, 25
                    , 32, 33, 34, 35, 36, 37, 38, 39, 40, 41
                    , 48, 49 };

        /// <summary>
        /// Creates a record for a new key file, with fresh access and encryption keys.
        /// </summary>
        public KeyRec(KeyHead inKeyHead, int inPieceNumber)
        {
            this.KeyHead = inKeyHead;
            this.PieceNumber = inPieceNumber;

            this.doSetPiecePositionLength();

            this.AccessKey = GUID.GetGUID();
            this.EncodeKey = GUID.GetGUID();
        }

        private void doSetPiecePositionLength()
        {
            // The position is multiplied as Int64, so a large piece number times the piece length
            // cannot overflow int.
            this.PiecePosition = this.PieceNumber;
            this.PiecePosition *= this.KeyHead.PieceLength;

            long wLength = this.KeyHead.UploadLength - this.PiecePosition;

            // Only the last piece can be shorter: an upload of 1000 bytes with 300-byte pieces
            // puts piece 3 at 900 and gives it 100 bytes.
            if (wLength < this.KeyHead.PieceLength)
            {
                this.PieceLength = (int)wLength;
            }
            else
            {
                this.PieceLength = this.KeyHead.PieceLength;
            }
        }

        /// <summary>
        /// Rebuilds a record from a file; position and length come from the head, and both keys
        /// come from the 32 bytes.
        /// </summary>
        public KeyRec(KeyHead inKeyHead, int inPieceNumber, byte[] inBinary)
        {
            this.KeyHead = inKeyHead;
            this.PieceNumber = inPieceNumber;

            this.doSetPiecePositionLength();

            this.Binary = inBinary;
        }

        //バイナリデータ
        public byte[] Binary
        {
            get
            {
                byte[] wByte = new byte[RecLength];

                // Each key string is decoded from hex, and its first 16 bytes fill its slot.
                byte[] aKey = ConvertMethod.HexString2Byte(this.AccessKey);
                byte[] eKey = ConvertMethod.HexString2Byte(this.EncodeKey);

                Array.Copy(aKey, 0, wByte, 0, 16);
                Array.Copy(eKey, 0, wByte, 16, 16);

                return wByte;
            }
            private set
            {
                // Only the first 32 bytes of value are read, and they are copied into new arrays,
                // so the caller may reuse its buffer.
                byte[] aKey = new byte[16];
                byte[] eKey = new byte[16];

                Array.Copy(value, 0, aKey, 0, 16);
                Array.Copy(value, 16, eKey, 0, 16);

                this.AccessKey = ConvertMethod.Byte2HexString(aKey);
                this.EncodeKey = ConvertMethod.Byte2HexString(eKey);
            }
        }

        /// <summary>
        /// Encrypts one piece with EncodeKey. A piece whose stored length is larger is padded
        /// first, so the cipher, which is built without padding, receives SavePieceLength bytes.
        /// </summary>
        public byte[] Encode(byte[] inBytes)
        {
            byte[] pieceData;

            if (this.SavePieceLength == this.PieceLength) //処理Ｆ58 「524288 bytes ファイルの暗号化に失敗(1)」の不具合対応 (パディングが必要ない場合)
            {
                pieceData = inBytes;
            }
            else
            {
                // The gap is between 1 and 31 bytes, and it is filled from the start of
                // c_PaddingData, which has 32 entries, so there is always enough.
                pieceData = new byte[this.SavePieceLength];
                Array.Copy(inBytes, 0, pieceData, 0, this.PieceLength); //受け取った本来のデータ
                Array.Copy(this.c_PaddingData, 0, pieceData, this.PieceLength, this.SavePieceLength - this.PieceLength); //終端のパディング データ
            }

            CryptoP2 cp = new CryptoP2(this.EncodeKey, CryptoP2.PaddingCode.None);
            return cp.Encode(pieceData);
        }

        /// <summary>
        /// Decrypts a stored piece and cuts it back to PieceLength, which removes the padding that
        /// Encode added.
        /// </summary>
        public byte[] Decode(byte[] inBytes)
        {
            CryptoP2 cp = new CryptoP2(this.EncodeKey, CryptoP2.PaddingCode.None);

            byte[] pieceData = cp.Decode(inBytes);

            if (this.SavePieceLength == this.PieceLength) //処理Ｆ58 「524288 bytes ファイルの暗号化に失敗(1)」の不具合対応 (パディングが必要ない場合)
            {
                return pieceData;
            }

            byte[] returnData = new byte[this.PieceLength];

            Array.Copy(pieceData, 0, returnData, 0, this.PieceLength);

            return returnData;
        }
    }
}
