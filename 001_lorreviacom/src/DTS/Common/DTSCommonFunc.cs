/*
 * Builds the table of date placeholders and their values used to put dates into file paths. It is
 * built once for the UTC date and once for the local date, whose keys carry an "L" after the
 * percent sign. Each date adds three entries, for year, month and day, covering today, each of the
 * 10 previous days and each of the 12 previous months.
 */
using lorrevia.com.Bridge.Common;
using System;
using System.Collections.Generic;

namespace lorrevia.com.DTS.Common
{
    public class DTSCommonFunc
    {
        #region GetFilePathReplaceDictionary DTSファイルのパスの日付置換え値を取得する
        public static Dictionary<string, string> GetFilePathReplaceDictionary(UTCDateTime inNow)
        {
            Dictionary<string, string> t_FilePathReplaceDictionary = new Dictionary<string, string>();
            doSetFilePathReplaceDictionary(inNow.DateTime, string.Empty, t_FilePathReplaceDictionary);
            doSetFilePathReplaceDictionary(inNow.LocalDateTime, "L", t_FilePathReplaceDictionary);
            return t_FilePathReplaceDictionary;
        }
        private static void doSetFilePathReplaceDictionary(DateTime inRoot, string inPrefixString, Dictionary<string, string> inFilePathReplaceDictionary)
        {
            string t_KeyMask = "%" + inPrefixString + "DATE-{0}%";

            // 今日
            doSetFilePathReplaceDictionary_YYYYMMDD(inRoot, t_KeyMask, inFilePathReplaceDictionary);
            // n日前
            for (int t_Index = 1; t_Index <= 10; t_Index++)
            {
                DateTime t_CurrentTime = inRoot.AddDays(t_Index * -1);

                // Keys look like %DATE-YYYY% for today and, for example, %LDATE-D03-MM% for the
                // local month three days back. The prefix and two-digit index keep every key
                // distinct, so Dictionary.Add never meets a duplicate.
                string t_DKeyMask = "%" + inPrefixString + "DATE-D" + t_Index.ToString("00") + "-{0}%";
                doSetFilePathReplaceDictionary_YYYYMMDD(t_CurrentTime, t_DKeyMask, inFilePathReplaceDictionary);
            }
            // nケ月前
            for (int t_Index = 1; t_Index <= 12; t_Index++)
            {
                // AddMonths keeps the day where it can and otherwise clamps it to the month's last
                // day, so one month before 31 March gives 28 or 29 February.
                DateTime t_CurrentTime = inRoot.AddMonths(t_Index * -1);

                string t_DKeyMask = "%" + inPrefixString + "DATE-M" + t_Index.ToString("00") + "-{0}%";
                doSetFilePathReplaceDictionary_YYYYMMDD(t_CurrentTime, t_DKeyMask, inFilePathReplaceDictionary);
            }
        }
        private static void doSetFilePathReplaceDictionary_YYYYMMDD(DateTime inTime, string inMask, Dictionary<string, string> inFilePathReplaceDictionary)
        {
            // Year is padded to four digits and month and day to two, so year 987 becomes 0987 and
            // month 3 becomes 03.
            inFilePathReplaceDictionary.Add(string.Format(inMask, "YYYY"), inTime.Year.ToString("0000"));
            inFilePathReplaceDictionary.Add(string.Format(inMask, "MM"), inTime.Month.ToString("00"));
            inFilePathReplaceDictionary.Add(string.Format(inMask, "DD"), inTime.Day.ToString("00"));
        }
        #endregion
    }
}
