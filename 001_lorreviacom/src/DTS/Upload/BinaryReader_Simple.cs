/*
 * Reads a file forward in chunks of a size the caller chooses. The file is opened read-only, and
 * other processes may still read, write and delete it while it is open. Opening retries until the
 * stream's length matches the length FileInfo reports; FileLength and the UTC timestamps are then
 * fixed at that moment. Each Read either skips ahead or copies up to the requested number of bytes
 * into a fresh array exposed through Binary. It counts successful reads in Count and sets EOF once
 * FileLength is reached. Release, registered through AddRelease, closes the stream.
 */
using lorrevia.com.Bridge.Common;
using System;
using System.IO;

namespace lorrevia.com.DTS.Upload
{
    public class BinaryReader_Simple : DisposeBase
    {
        FileStream m_FileStream;
        /// <summary>
        /// Scratch buffer reused across reads. It only grows, to the largest chunk read so far, and
        /// is never handed to callers.
        /// </summary>
        byte[] m_Buffer;
        byte[] m_Binary;

        public string FilePath { get; private set; }

        public FileShare FileShare { get; private set; }

        public bool EOF { get; private set; }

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

        public int Count { get; private set; }

        /// <summary>
        /// Returns null once EOF is set, even though Read stores an empty array at that point. It
        /// is also null right after a skipped read.
        /// </summary>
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

        void doOpen(string inFilePath, long inPosision)
        {
            // Release is registered before the stream is opened. Because it checks m_FileStream
            // for null, it is harmless if opening fails.
            AddRelease(new ReleaseMethod(Release));

            this.FilePath = inFilePath;
            this.FileShare = FileShare.Delete | FileShare.Read | FileShare.Write;
            // Opens the stream, then compares its length with a fresh FileInfo, retrying every 100
            // ms until both agree. This way the recorded length and times describe one consistent
            // state. An exception from the FileStream constructor leaves the loop.
            while (true)
            {
                m_FileStream = new FileStream(this.FilePath, FileMode.Open, FileAccess.Read, this.FileShare);

                System.IO.FileInfo wFileInfo = new System.IO.FileInfo(this.FilePath);
                if (m_FileStream.Length == wFileInfo.Length)
                {
                    this.FileLength = wFileInfo.Length;
                    this.FileCreateTime = new UTCDateTime(wFileInfo.CreationTimeUtc);
                    this.FileLastAccessTime = new UTCDateTime(wFileInfo.LastAccessTimeUtc);
                    this.FileLastWriteTime = new UTCDateTime(wFileInfo.LastWriteTimeUtc);
                    break;
                }
                m_FileStream.Dispose();
                m_FileStream = null;
                System.Threading.Thread.Sleep(100);
            }

            // An offset at or past FileLength makes the first Read report EOF.
            m_FileStream.Position = inPosision;
            this.Count = 0;
            this.EOF = false;
            m_Binary = null;
        }

        void Release()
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
            if (inReadSize < 1)
            {
                throw new UserException("bunaryreader read method interface error -- readsize invalid");
            }

            if (this.EOF)
            {
                return false;
            }
            // FileLength is fixed at open time, so bytes appended to the file later are not read.
            if (this.Position >= this.FileLength)
            {
                m_Binary = new byte[0];
                this.EOF = true;
                return false;
            }
            // Caps the chunk at the bytes left. For example, with FileLength 1000, Position 900
            // and inReadSize 256, wSize becomes 100. The int cast cannot overflow because wSize is
            // at most inReadSize.
            long wSize = this.FileLength - this.Position;
            if (wSize > inReadSize)
            {
                wSize = inReadSize;
            }

            int wReadSize = (int)wSize;

            // Skipping moves the position without reading and leaves Count and EOF unchanged.
            if (inSkip)
            {
                m_FileStream.Position += wReadSize;
                m_Binary = null;
                return true;
            }

            if (m_Buffer == null)
            {
                m_Buffer = new byte[wReadSize];
            }
            else if (m_Buffer.Length < wReadSize)
            {
                m_Buffer = new byte[wReadSize];
            }

            int wResult = m_FileStream.Read(m_Buffer, 0, wReadSize);
            if (wResult == 0)
            {
                m_Binary = new byte[0];
                this.EOF = true;
                return false;
            }

            // Each result gets its own array of exactly wResult bytes, so a later Read does not
            // overwrite a Binary array a caller still holds. The stream may return fewer bytes
            // than asked.
            m_Binary = new byte[wResult];
            System.Array.Copy(m_Buffer, m_Binary, wResult);

            this.EOF = false;
            this.Count++;
            return true;
        }

    }
}
