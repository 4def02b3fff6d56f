/*
 * Builds an upload file path by applying the replacement dictionary that DTSCommonFunc builds for
 * a given time.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using System.IO;

namespace lorrevia.com.DTS.Upload
{
    public class DTSUploadFunc
    {
        /// <summary>
        /// Joins folder and file name with Path.Combine, then applies the same replacement as the
        /// two-argument overload.
        /// </summary>
        public static string GetUploadFilePath(UTCDateTime inNow, string inFolderPath, string inFileName)
        {
            string wFilePath = Path.Combine(inFolderPath, inFileName);
            return GetUploadFilePath(inNow, wFilePath);
        }
        public static string GetUploadFilePath(UTCDateTime inNow, string inFilePath)
        {
            var wReplaceDictionary = DTSCommonFunc.GetFilePathReplaceDictionary(inNow);
            return ConvertMethod.StringReplace(inFilePath, wReplaceDictionary, true);
        }
    }
}
