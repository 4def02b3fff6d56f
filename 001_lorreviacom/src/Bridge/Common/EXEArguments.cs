using System;
using System.Collections.Generic;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// A command line that does not fit the switches the program knows.
    /// </summary>
    public class EXEArgumentsErrorException : UserException
    {
        public EXEArgumentsErrorException(string inMessage)
            : base(inMessage)
        { }
    }

    /// <summary>
    /// The switches of the command line (Environment.GetCommandLineArgs without the program), each
    /// written /name:value. Names are matched without regard to case; the value is everything after
    /// the first ':' and may itself hold ':'; a switch written without ':' has the empty value. A
    /// switch given twice keeps the later value.
    /// </summary>
    public class EXEArguments
    {
        private Dictionary<string, string> m_Values;

        /// <summary>
        /// Reads the command line against the known switches, each with the value used when it is
        /// not given. A switch whose default is null must be given. An unknown switch, an argument
        /// that is not a switch, or a missing required switch throws EXEArgumentsErrorException.
        /// </summary>
        public EXEArguments(Dictionary<string, string> inKnownSwitches)
        {
            m_Values = new Dictionary<string, string>(inKnownSwitches, StringComparer.OrdinalIgnoreCase);
            HashSet<string> givenNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            string[] args = Environment.GetCommandLineArgs();
            for (int i = 1; i < args.Length; i++)
            {
                string arg = args[i];
                int colon = arg.IndexOf(':');
                string name = colon < 0 ? arg : arg.Substring(0, colon);
                string value = colon < 0 ? string.Empty : arg.Substring(colon + 1);
                if (!name.StartsWith("/") || !m_Values.ContainsKey(name))
                {
                    throw new EXEArgumentsErrorException("Unknown Argument : " + arg);
                }
                m_Values[name] = value;
                givenNames.Add(name);
            }

            foreach (KeyValuePair<string, string> known in inKnownSwitches)
            {
                if (known.Value == null && !givenNames.Contains(known.Key))
                {
                    throw new EXEArgumentsErrorException("Not Specified " + known.Key);
                }
            }
        }

        /// <summary>
        /// The value given for a known switch, or its default when it was not given.
        /// </summary>
        public string this[string inName]
        {
            get { return m_Values[inName]; }
        }
    }
}
