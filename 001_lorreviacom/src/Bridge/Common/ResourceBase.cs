using System.Globalization;
using System.Resources;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Numbered message texts of a module: the resource string msgNNNN, with the values put in
    /// for {0}, {1}, ...
    /// </summary>
    public abstract class ResourceBase
    {
        private ResourceManager m_ResourceManager;

        public string ModuleName { get; private set; }

        protected ResourceBase(string inModuleName, ResourceManager inResourceManager)
        {
            this.ModuleName = inModuleName;
            m_ResourceManager = inResourceManager;
        }

        /// <summary>
        /// The text of a message number; a number the resource lacks gives the number and the
        /// values as they are.
        /// </summary>
        public string GetMessage(int inMessageCD, params string[] inValues)
        {
            string format = m_ResourceManager.GetString("msg" + inMessageCD.ToString("0000", CultureInfo.InvariantCulture));
            if (format == null)
            {
                return "[" + this.ModuleName + ":" + inMessageCD + "] " + string.Join(", ", inValues ?? new string[0]);
            }
            return string.Format(format, inValues ?? new string[0]);
        }
    }
}
