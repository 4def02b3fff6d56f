/*
 * Builds an upload file path, expanding placeholders in the combined folder and file name with the
 * replacement table DTSCommonFunc derives from the given time.
 */
using lorrevia.com.Bridge.Common; using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Upload
{
    public class DTSUploadFunc
    {
        public static string GetUploadFilePath(UTCDateTime inNow, string inFolderPath, string inFileName)
        {
            string tFilePath = System.IO.Path.Combine(inFolderPath, inFileName);

            return GetUploadFilePath(inNow, tFilePath);
        }

        public static string GetUploadFilePath(UTCDateTime inNow, string inFilePath)
        {
            // The table depends on inNow, so the same path text gives different results at
            // different times.
            var tReplaceDictionary = DTSCommonFunc.GetFilePathReplaceDictionary(inNow);

            return ConvertMethod.StringReplace(inFilePath, tReplaceDictionary, true);
        }
    }
}
