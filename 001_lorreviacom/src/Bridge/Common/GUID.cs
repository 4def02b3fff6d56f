using System;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// New identifiers.
    /// </summary>
    public class GUID
    {
        /// <summary>
        /// A new GUID as 32 upper-case hex characters without dashes (the case ConvertMethod.Byte2HexString gives).
        /// </summary>
        public static string GetGUID()
        {
            return Guid.NewGuid().ToString("N").ToUpperInvariant();
        }
    }
}
