using System.Text.RegularExpressions;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Checks on strings.
    /// </summary>
    public static class CheckMethod
    {
        public static bool IsHexString(string inString)
        {
            return inString != null && Regex.IsMatch(inString, "^[0-9A-Fa-f]*$");
        }

        /// <summary>
        /// True when the string holds digits 0-9 only.
        /// </summary>
        public static bool IsSuji(string inString)
        {
            return inString != null && Regex.IsMatch(inString, "^[0-9]*$");
        }

        public static bool RegularExpression(string inString, string inPattern, bool inIgnoreCase)
        {
            return Regex.IsMatch(inString, inPattern, inIgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
        }

        /// <summary>
        /// True when both arrays hold the same strings in the same order.
        /// </summary>
        public static bool CompareStrings(string[] inStrings1, string[] inStrings2)
        {
            if (inStrings1 == null || inStrings2 == null)
            {
                return inStrings1 == inStrings2;
            }
            if (inStrings1.Length != inStrings2.Length)
            {
                return false;
            }
            for (int i = 0; i < inStrings1.Length; i++)
            {
                if (inStrings1[i] != inStrings2[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
