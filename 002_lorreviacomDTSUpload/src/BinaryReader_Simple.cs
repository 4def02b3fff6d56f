/*
 * Reads a file forward in chunks of at most a caller-given size, stopping at the length captured
 * when the file was opened. The constructor's shared doOpen retries opening until the stream
 * length and the FileInfo length agree, then records length and timestamps and seeks to the start
 * position. Each Read either skips ahead or copies the next chunk into Binary, setting EOF once no
 * bytes remain. Release, registered with the base class, closes the stream.
 */
using System;
using System.IO;
using lorrevia.com.Bridge.Common; using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Upload
{
    public class BinaryReader_Simple : DisposeBase
    {
        /// <summary>
        /// Opened read-only in doOpen and set to null by Release.
        /// </summary>
        private FileStream m_FileStream;

        /// <summary>
        /// Reusable read buffer; it is replaced only when a larger chunk is needed, so it never
        /// shrinks.
        /// </summary>
        private byte[] m_Buffer;

        /// <summary>
        /// Exact-length copy of the last chunk read, so callers never see stale bytes past the
        /// chunk's end.
        /// </summary>
        private byte[] m_Binary;

        public string FilePath { get; private set; }
        public FileShare FileShare { get; private set; }
        /// <summary>
        /// Once true, every later Read returns false and Binary returns null.
        /// </summary>
        public bool EOF { get; private set; }
        /// <summary>
        /// Snapshot taken at open; bytes appended to the file afterwards are never read.
        /// </summary>
        public long FileLength { get; private set; }
        public UTCDateTime FileCreateTime { get; private set; }
        public UTCDateTime FileLastWriteTime { get; private set; }
        public UTCDateTime FileLastAccessTime { get; private set; }

        public long Position
        {
            get
            {
                return m_FileStream.Position;
            }
        }
        /// <summary>
        /// Counts only non-skip reads that returned data.
        /// </summary>
        public int Count { get; private set; }
        public byte[] Binary
        {
            get
            {
                if (EOF)
                {
                    return null;
                }
                return m_Binary;
            }
        }

        public BinaryReader_Simple(string inFilePath)
        {
            doOpen(inFilePath, 0);
        }
        public BinaryReader_Simple(string inFilePath, long inPosision)
        {
            doOpen(inFilePath, inPosision);
        }
        private void doOpen(string inFilePath, long inPosision)
        {
            // Release is registered with the base class before the stream is opened.
            AddRelease(Release);

            FilePath = inFilePath;
            // These share modes let other processes keep writing to, renaming or deleting the file
            // while it is open here.
            FileShare = FileShare.Read | FileShare.Write | FileShare.Delete;

            while (true)
            {
                m_FileStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare);
                FileInfo tFileInfo = new FileInfo(FilePath);

                // If the two lengths differ, the stream is closed and the open is repeated every
                // 100 ms until they agree.
                if (m_FileStream.Length == tFileInfo.Length)
                {
                    FileLength = tFileInfo.Length;
                    FileCreateTime = new UTCDateTime(tFileInfo.CreationTimeUtc);
                    FileLastAccessTime = new UTCDateTime(tFileInfo.LastAccessTimeUtc);
                    FileLastWriteTime = new UTCDateTime(tFileInfo.LastWriteTimeUtc);
                    break;
                }

                m_FileStream.Dispose();
                m_FileStream = null;

                System.Threading.Thread.Sleep(100);  // 0.0.1 ファイルをオープンした時点では、まだ書き込み中の場合がある
            }

            // A start position at or past FileLength makes the first Read set EOF.
            m_FileStream.Position = inPosision;

            Count = 0;
            EOF = false;
            m_Binary = null;
        }
        private void Release()
        {
            if (m_FileStream != null)
            {
                m_FileStream.Close();
                m_FileStream.Dispose();
                m_FileStream = null;
            }
        }

        public bool Read(int inReadSize, bool inSkip)
        {
            // ファイルの読み込みを行う

            if (inReadSize < 1)
            {
                throw new UserException("bunaryreader read method interface error -- readsize invalid");
            }
            if (EOF)
            {
                return false;
            }

            if (Position >= FileLength)
            {
                m_Binary = new byte[0];
                EOF = true;
                return false;
            }

            // Clamps the chunk to what remains, e.g. FileLength 1000, Position 900, inReadSize 256
            // gives 100 bytes.
            long tReadSize = FileLength - Position;
            if (tReadSize > inReadSize)
            {
                tReadSize = inReadSize;
            }

            int tSize = (int)tReadSize;

            // A skip moves the position without reading, leaves Binary null and does not change
            // Count.
            if (inSkip)
            {
                m_FileStream.Position += tSize;
                m_Binary = null;
                return true;
            }
            
            if (m_Buffer == null)
            {
                m_Buffer = new byte[tSize];
            }
            else if (m_Buffer.Length < tSize)
            {
                m_Buffer = new byte[tSize];
            }
            
            int tReadByte = m_FileStream.Read(m_Buffer, 0, tSize);

            // Zero bytes means the file ended before FileLength, so this is treated as end of
            // file.
            if (tReadByte == 0)
            {
                m_Binary = new byte[0];
                EOF = true;
                return false;
            }

            m_Binary = new byte[tReadByte];
            Array.Copy(m_Buffer, m_Binary, tReadByte);
            EOF = false;

            Count += 1;
            return true;
        }
    }
}
