using System;
using System.IO;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Reads a binary file record by record: Read(length) reads the next record into Binary.
    /// </summary>
    public class BinaryReader : IDisposable
    {
        private FileStream m_FileStream;

        public string FilePath { get; private set; }

        public byte[] Binary { get; private set; }

        public long FileLength
        {
            get { return m_FileStream.Length; }
        }

        public BinaryReader(string inFilePath, FileShare inFileShare)
        {
            this.FilePath = inFilePath;
            m_FileStream = new FileStream(inFilePath, FileMode.Open, FileAccess.Read, inFileShare);
        }

        /// <summary>
        /// False when no whole record of the length is left.
        /// </summary>
        public bool Read(int inLength)
        {
            byte[] buffer = new byte[inLength];
            int read = 0;
            while (read < inLength)
            {
                int n = m_FileStream.Read(buffer, read, inLength - read);
                if (n == 0)
                {
                    return false;
                }
                read += n;
            }
            this.Binary = buffer;
            return true;
        }

        public void Dispose()
        {
            m_FileStream.Dispose();
        }
    }

    /// <summary>
    /// Writes a binary file; each Write appends.
    /// </summary>
    public class BinaryWriter : IDisposable
    {
        private FileStream m_FileStream;

        public BinaryWriter(string inFilePath, FileShare inFileShare, FileMode inFileMode)
        {
            m_FileStream = new FileStream(inFilePath, inFileMode, FileAccess.Write, inFileShare);
        }

        public void Write(byte[] inBytes)
        {
            m_FileStream.Write(inBytes, 0, inBytes.Length);
        }

        public void Dispose()
        {
            m_FileStream.Dispose();
        }
    }
}
