using System;
using System.IO;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Reads a text file line by line: Read moves to the next line, Line holds it.
    /// </summary>
    public class TextReader : IDisposable
    {
        private StreamReader m_StreamReader;

        public string Line { get; private set; }

        public TextReader(string inFilePath, FileShare inFileShare, Encoding inEncoding)
        {
            m_StreamReader = new StreamReader(new FileStream(inFilePath, FileMode.Open, FileAccess.Read, inFileShare), inEncoding);
        }

        /// <summary>
        /// False at the end of the file.
        /// </summary>
        public bool Read()
        {
            this.Line = m_StreamReader.ReadLine();
            return this.Line != null;
        }

        public void Dispose()
        {
            m_StreamReader.Dispose();
        }
    }

    /// <summary>
    /// Writes a text file line by line.
    /// </summary>
    public class TextWriter : IDisposable
    {
        private StreamWriter m_StreamWriter;

        public TextWriter(string inFilePath, FileShare inFileShare, FileMode inFileMode, Encoding inEncoding)
        {
            m_StreamWriter = new StreamWriter(new FileStream(inFilePath, inFileMode, FileAccess.Write, inFileShare), inEncoding);
        }

        /// <summary>
        /// Writes the text as one line.
        /// </summary>
        public void Write(string inLine)
        {
            m_StreamWriter.WriteLine(inLine);
        }

        public void Dispose()
        {
            m_StreamWriter.Dispose();
        }
    }
}
