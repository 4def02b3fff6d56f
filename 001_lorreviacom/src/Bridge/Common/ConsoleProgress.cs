using System;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// A progress bar on one console line ("title [#####.....]  50%"), redrawn with '\r' when the
    /// count changes the line. Quiet draws nothing. Dispose ends the line.
    /// </summary>
    public class ConsoleProgress : IDisposable
    {
        /// <summary>
        /// The line width used when the console gives none (Mono gives 0 for redirected output).
        /// </summary>
        private const int c_DefaultWidth = 80;

        private const int c_MinimumBarWidth = 10;

        private string m_Title;
        private long m_Maximum;
        private bool m_Quiet;
        private long m_CurrentCount = 0;
        private string m_LastLine = null;

        public ConsoleProgress(string inTitle, long inMaximum, bool inQuiet)
        {
            m_Title = inTitle;
            m_Maximum = inMaximum;
            m_Quiet = inQuiet;
            doDraw();
        }

        /// <summary>
        /// The count reached, out of the maximum; setting it redraws the bar.
        /// </summary>
        public long CurrentCount
        {
            get { return m_CurrentCount; }
            set
            {
                m_CurrentCount = value;
                doDraw();
            }
        }

        public void Dispose()
        {
            if (!m_Quiet && m_LastLine != null)
            {
                Console.WriteLine();
                m_LastLine = null;
            }
        }

        private void doDraw()
        {
            if (m_Quiet)
            {
                return;
            }

            int width = Console.IsOutputRedirected ? 0 : Console.WindowWidth;
            if (width <= 0)
            {
                width = c_DefaultWidth;
            }

            // A maximum of 0 (nothing to do) shows 0%; the percentage stays within 0..100.
            double rate = m_Maximum > 0 ? (double)m_CurrentCount / m_Maximum : 0;
            rate = Math.Max(0, Math.Min(1, rate));

            // One column is left free so the line does not wrap in the last column; in a narrow
            // console the title is cut to leave the bar its minimum width.
            int freeWidth = width - 1 - " [] 100%".Length;
            string title = m_Title.Substring(0, Math.Max(0, Math.Min(m_Title.Length, freeWidth - c_MinimumBarWidth)));
            int barWidth = Math.Max(c_MinimumBarWidth, freeWidth - title.Length);
            int done = (int)(barWidth * rate);
            string line = title + " [" + new string('#', done) + new string('.', barWidth - done) + "] "
                + ((int)(rate * 100)).ToString().PadLeft(3) + "%";

            if (line != m_LastLine)
            {
                Console.Write("\r" + line);
                m_LastLine = line;
            }
        }
    }
}
