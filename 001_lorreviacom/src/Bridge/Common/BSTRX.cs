using System.Text;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// A record of a fixed number of string fields kept as one line of text. Plain joins the
    /// fields with tabs, each field escaped (\\, \t, \r, \n); Base64Extension is the Base64 of the
    /// UTF-8 Plain text. Any strings, empty ones included, come back as they went in.
    /// </summary>
    public class BSTRX
    {
        public enum StringStyle
        {
            Plain,
            Base64Extension,
        }

        private string[] m_Items;

        public BSTRX(int inCount)
        {
            m_Items = new string[inCount];
            for (int i = 0; i < inCount; i++)
            {
                m_Items[i] = string.Empty;
            }
        }

        public BSTRX(string inString, StringStyle inStringStyle)
        {
            string plain = inStringStyle == StringStyle.Base64Extension
                ? ConvertMethod.UTF8Byte2String(ConvertMethod.Base642Byte(inString))
                : inString;
            var items = new System.Collections.Generic.List<string>();
            var sb = new StringBuilder();
            for (int i = 0; i < plain.Length; i++)
            {
                char c = plain[i];
                if (c == '\t')
                {
                    items.Add(sb.ToString());
                    sb.Clear();
                }
                else if (c == '\\' && i + 1 < plain.Length)
                {
                    i++;
                    char e = plain[i];
                    sb.Append(e == 't' ? '\t' : e == 'r' ? '\r' : e == 'n' ? '\n' : e);
                }
                else
                {
                    sb.Append(c);
                }
            }
            items.Add(sb.ToString());
            m_Items = items.ToArray();
        }

        public string this[int inIndex]
        {
            get { return m_Items[inIndex]; }
            set { m_Items[inIndex] = value ?? string.Empty; }
        }

        public string Plain
        {
            get
            {
                var sb = new StringBuilder();
                for (int i = 0; i < m_Items.Length; i++)
                {
                    if (i > 0)
                    {
                        sb.Append('\t');
                    }
                    sb.Append(m_Items[i].Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n"));
                }
                return sb.ToString();
            }
        }

        public string Base64Extension
        {
            get { return ConvertMethod.String2UTF8Byte(this.Plain).Byte2Base64(); }
        }
    }
}
