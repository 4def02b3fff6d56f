using System;
using System.Globalization;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// A point in time kept in UTC.
    /// </summary>
    public class UTCDateTime
    {
        private DateTime m_DateTime;

        public UTCDateTime(DateTime inDateTime)
        {
            m_DateTime = inDateTime.Kind == DateTimeKind.Local ? inDateTime.ToUniversalTime() : DateTime.SpecifyKind(inDateTime, DateTimeKind.Utc);
        }

        public static UTCDateTime NowDateTime
        {
            get { return new UTCDateTime(DateTime.UtcNow); }
        }

        /// <summary>
        /// The time in UTC.
        /// </summary>
        public DateTime DateTime
        {
            get { return m_DateTime; }
        }

        public DateTime LocalDateTime
        {
            get { return m_DateTime.ToLocalTime(); }
        }

        /// <summary>
        /// yyyyMMddHHmmssfff: 17 digits, milliseconds kept.
        /// </summary>
        public string SaveDateTimeWithMillisec
        {
            get { return m_DateTime.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// yyyy/MM/dd HH:mm:ss.fff in local time when inLocal is true, otherwise in UTC.
        /// </summary>
        public string ToDisplayDateTimeWithMillisec(bool inLocal)
        {
            return (inLocal ? this.LocalDateTime : m_DateTime).ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
    }
}
