using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.Bridge.Json
{
    /// <summary>
    /// Base of every JSON message class. Text is read and written with DataContractJsonSerializer
    /// as UTF-8, and times travel as long numbers (milliseconds since 1970-01-01 UTC).
    /// </summary>
    [DataContract]
    public abstract class JsonBase
    {
        private static readonly DateTime s_Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Reads a JSON text into a new object of type T.
        /// </summary>
        public static T Deserialize<T>(string inJsonString)
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(inJsonString)))
            {
                return (T)serializer.ReadObject(ms);
            }
        }

        /// <summary>
        /// Writes an object as JSON text.
        /// </summary>
        public static string Serialize<T>(T inObject)
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            using (var ms = new MemoryStream())
            {
                serializer.WriteObject(ms, inObject);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// The time a time number stands for (milliseconds since 1970-01-01 UTC).
        /// </summary>
        public static UTCDateTime GetUTCDateTime(long inTimeNumber)
        {
            return new UTCDateTime(s_Epoch.AddTicks(inTimeNumber * TimeSpan.TicksPerMillisecond));
        }

        /// <summary>
        /// The time number of a time: milliseconds since 1970-01-01 UTC; parts of a millisecond are dropped.
        /// </summary>
        public static long GetTimeNumber(UTCDateTime inUTCDateTime)
        {
            return (inUTCDateTime.DateTime - s_Epoch).Ticks / TimeSpan.TicksPerMillisecond;
        }

        //---Construct---

        protected JsonBase()
        { }

        //---Method---

        /// <summary>
        /// This object as JSON text.
        /// </summary>
        public abstract string GetJsonString();
    }
}
