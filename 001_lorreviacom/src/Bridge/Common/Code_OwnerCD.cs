using System.Text.RegularExpressions;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Owner codes: 1 to 32 letters, digits, '-', '_' or '.', kept in upper case.
    /// </summary>
    public static class Code_OwnerCD
    {
        public enum CheckResultCode
        {
            OK,
            Empty,
            TooLong,
            InvalidCharacter,
        }

        /// <summary>
        /// Checks a code as typed; gives it trimmed and in upper case.
        /// </summary>
        public static CheckResultCode Check_All(string inOwnerCD, out string outOwnerCD)
        {
            outOwnerCD = (inOwnerCD ?? string.Empty).Trim().ToUpperInvariant();
            if (outOwnerCD.Length == 0)
            {
                return CheckResultCode.Empty;
            }
            if (outOwnerCD.Length > 32)
            {
                return CheckResultCode.TooLong;
            }
            if (!Regex.IsMatch(outOwnerCD, "^[A-Z0-9._-]+$"))
            {
                return CheckResultCode.InvalidCharacter;
            }
            return CheckResultCode.OK;
        }

        /// <summary>
        /// The owner ID of a code: 32 hex characters, the same for the same code in any case.
        /// </summary>
        public static string GetID(string inOwnerCD)
        {
            return ("Owner/" + (inOwnerCD ?? string.Empty).Trim().ToUpperInvariant()).GetMD5_UTF8().Byte2HexString();
        }
    }

    /// <summary>
    /// Dataset codes: 1 to 64 letters, digits, '-', '_' or '.'.
    /// </summary>
    public static class Code_DatasetCD
    {
        public enum CheckResultCode
        {
            OK,
            Empty,
            TooLong,
            InvalidCharacter,
        }

        /// <summary>
        /// Checks a code as typed; gives it trimmed.
        /// </summary>
        public static CheckResultCode Check(string inDatasetCD, out string outDatasetCD)
        {
            outDatasetCD = (inDatasetCD ?? string.Empty).Trim();
            if (outDatasetCD.Length == 0)
            {
                return CheckResultCode.Empty;
            }
            if (outDatasetCD.Length > 64)
            {
                return CheckResultCode.TooLong;
            }
            if (!Regex.IsMatch(outDatasetCD, "^[A-Za-z0-9._-]+$"))
            {
                return CheckResultCode.InvalidCharacter;
            }
            return CheckResultCode.OK;
        }
    }
}
