using System.Collections.Generic;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// One line of comma separated values. A field holding a comma, a double quote or a line break
    /// is written in double quotes, with its double quotes doubled.
    /// </summary>
    public class CSV
    {
        public enum StringStyle
        {
            Plain,
            CanEmptyWithoutQuartationConma_EncodeComma,
        }

        private string[] m_Items;

        public CSV(int inCount)
        {
            m_Items = new string[inCount];
            for (int i = 0; i < inCount; i++)
            {
                m_Items[i] = string.Empty;
            }
        }

        public CSV(string inString, StringStyle inStringStyle)
        {
            var items = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < inString.Length; i++)
            {
                char c = inString[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < inString.Length && inString[i + 1] == '"')
                    {
                        sb.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    items.Add(sb.ToString());
                    sb.Clear();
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

        public string[] Items
        {
            get { return m_Items; }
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
                        sb.Append(',');
                    }
                    string item = m_Items[i];
                    if (item.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
                    {
                        sb.Append('"').Append(item.Replace("\"", "\"\"")).Append('"');
                    }
                    else
                    {
                        sb.Append(item);
                    }
                }
                return sb.ToString();
            }
        }
    }
}
