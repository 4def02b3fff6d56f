using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// The result of a check of the form of a path.
    /// </summary>
    public enum CheckPathResultCode
    {
        OK,
        Empty,
        NotRooted,
        InvalidPath,
    }

    /// <summary>
    /// Files and folders.
    /// </summary>
    public static class FileControl
    {
        /// <summary>
        /// Checks the form of a file path (not whether the file is there) and gives its FileInfo.
        /// </summary>
        public static CheckPathResultCode CheckFilePath(string inPath, out FileInfo outFileInfo)
        {
            outFileInfo = null;
            CheckPathResultCode result = doCheckPath(inPath);
            if (result == CheckPathResultCode.OK)
            {
                outFileInfo = new FileInfo(inPath);
            }
            return result;
        }

        /// <summary>
        /// Checks the form of a folder path (not whether the folder is there) and gives its DirectoryInfo.
        /// </summary>
        public static CheckPathResultCode CheckFolderPath(string inPath, out DirectoryInfo outDirectoryInfo)
        {
            outDirectoryInfo = null;
            CheckPathResultCode result = doCheckPath(inPath);
            if (result == CheckPathResultCode.OK)
            {
                outDirectoryInfo = new DirectoryInfo(inPath);
            }
            return result;
        }

        private static CheckPathResultCode doCheckPath(string inPath)
        {
            if (string.IsNullOrWhiteSpace(inPath))
            {
                return CheckPathResultCode.Empty;
            }
            if (inPath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return CheckPathResultCode.InvalidPath;
            }
            if (!Path.IsPathRooted(inPath))
            {
                return CheckPathResultCode.NotRooted;
            }
            try
            {
                Path.GetFullPath(inPath);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                return CheckPathResultCode.InvalidPath;
            }
            return CheckPathResultCode.OK;
        }

        /// <summary>
        /// A size for people: 1023 B, 1.5 KB, 12.3 MB, 2.0 GB, ...
        /// </summary>
        public static string EditFileSizeExtension(long inSize)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
            double size = inSize;
            int unit = 0;
            while (Math.Abs(size) >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return unit == 0
                ? inSize.ToString(CultureInfo.InvariantCulture) + " B"
                : size.ToString("0.0", CultureInfo.InvariantCulture) + " " + units[unit];
        }

        /// <summary>
        /// The files of the folder itself (not of its subfolders) whose names match the mask
        /// (* and ?), without regard to case.
        /// </summary>
        public static IEnumerable<FileInfo> GetFileInfosWithWildCard(DirectoryInfo inFolder, string inMask)
        {
            var regex = new Regex(
                "^" + Regex.Escape(inMask).Replace("\\*", ".*").Replace("\\?", ".") + "$",
                RegexOptions.IgnoreCase);
            var outFileInfos = new List<FileInfo>();
            foreach (FileInfo fileInfo in inFolder.GetFiles())
            {
                if (regex.IsMatch(fileInfo.Name))
                {
                    outFileInfos.Add(fileInfo);
                }
            }
            return outFileInfos;
        }

        /// <summary>
        /// True when both paths name the same folder, without regard to case or a trailing separator.
        /// </summary>
        public static bool CompareFolderPath(string inPath1, string inPath2)
        {
            return string.Compare(doNormalizeFolderPath(inPath1), doNormalizeFolderPath(inPath2), StringComparison.OrdinalIgnoreCase) == 0;
        }

        private static string doNormalizeFolderPath(string inPath)
        {
            return Path.GetFullPath(inPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
