namespace lorrevia.com.Bridge.Common
{
    public static class SearchMethod
    {
        /// <summary>
        /// True when the array, sorted with string.Compare, holds the value.
        /// </summary>
        public static bool BinarySearch_String(string[] inSortedStrings, string inValue)
        {
            return System.Array.BinarySearch(inSortedStrings, inValue, System.StringComparer.CurrentCulture) >= 0;
        }
    }
}
