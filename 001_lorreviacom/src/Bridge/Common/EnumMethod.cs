using System;

namespace lorrevia.com.Bridge.Common
{
    public static class EnumMethod
    {
        /// <summary>
        /// True, with the member, when the number is a defined member of the enum T.
        /// </summary>
        public static bool TryParse_Number<T>(int inValue, out T outResult) where T : struct
        {
            outResult = default(T);
            if (!Enum.IsDefined(typeof(T), inValue))
            {
                return false;
            }
            outResult = (T)Enum.ToObject(typeof(T), inValue);
            return true;
        }
    }
}
