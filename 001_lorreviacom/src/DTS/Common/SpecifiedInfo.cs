/*
 * Carries the transfer settings a user may specify, each left null to mean "use the default", plus
 * the acceleration flag and the HTTP timeout. The backing fields store values exactly as given.
 * Bandwidth, cache length and piece length are normalized only when read, through the public
 * static Amend_ methods, which other code can also call directly. EncodeString turns the raw
 * values into a six-slot BSTRX string in Base64Extension form, and the string constructor rebuilds
 * an instance from it. Because the raw fields are what gets encoded, normalization is applied
 * again after a round trip rather than being baked in.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// 指定値情報クラス
    /// </summary>
    public class SpecifiedInfo
    {
        /// <summary>
        /// ネットワーク帯域幅[Mbps]
        /// </summary>
        public int? NetworkBandwidthMbps
        {
            // Reads are normalized while the field keeps the raw value; for example a stored 100
            // reads as 96.
            get { return Amend_NetworkBandwidthMbps(m_NetworkBandwidthMbps); }
            internal set { m_NetworkBandwidthMbps = value; }
        }

        /// <summary>
        /// ネットワーク帯域幅[Mbps]
        /// </summary>
        private int? m_NetworkBandwidthMbps;

        /// <summary>
        /// 並列処理スレッド数
        /// </summary>
        public int? WorkerThreadCount { get; internal set; }

        /// <summary>
        /// データキャッシュ長[MB]
        /// </summary>
        public int? DataCacheLengthMB
        {
            // A stored 10 reads as 64; null stays null.
            get { return Amend_DataCacheLengthMB(m_DataCacheLengthMB); }
            internal set { m_DataCacheLengthMB = value; }
        }

        /// <summary>
        /// データキャッシュ長[MB]
        /// </summary>
        private int? m_DataCacheLengthMB;

        /// <summary>
        /// 分割サイズ[MB]
        /// </summary>
        public int? PieceLengthMB
        {
            get { return Amend_PieceLengthMB(m_PieceLengthMB); }
            internal set { m_PieceLengthMB = value; }
        }

        /// <summary>
        /// 分割サイズ[MB]
        /// </summary>
        private int? m_PieceLengthMB;

        /// <summary>
        /// 転送促進機構使用フラグを取得します。
        /// </summary>
        public bool TransferAcceleration { get; set; }

        /// <summary>
        /// HTTPタイムアウトSeconds
        /// </summary>
        public int HttpTimeoutSeconds { get; private set; }

        /// <summary>
        /// HTTPタイムアウトMilliseconds
        /// </summary>
        public int HttpTimeoutMilliseconds { get { return this.HttpTimeoutSeconds * 1000; } }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public SpecifiedInfo(int inHttpTimeoutSeconds)
        {
            // Null for the three nullable settings means unspecified, letting consumers substitute
            // their own defaults.
            this.NetworkBandwidthMbps = null;
            this.WorkerThreadCount = null;
            this.DataCacheLengthMB = null;
            this.PieceLengthMB = null;
            this.TransferAcceleration = false;
            this.HttpTimeoutSeconds = inHttpTimeoutSeconds;
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="inNetworkBandwidthMbps"></param>
        /// <param name="inWorkerThreadCount"></param>
        /// <param name="inDataCacheLengthMB"></param>
        /// <param name="inPieceLengthMB"></param>
        /// <param name="inTransferAcceleration"></param>
        /// <param name="inHttpTimeoutSeconds"></param>
        public SpecifiedInfo(
            int? inNetworkBandwidthMbps,
            int? inWorkerThreadCount,
            int? inDataCacheLengthMB,
            int? inPieceLengthMB,
            bool inTransferAcceleration,
            int inHttpTimeoutSeconds)
        {
            // The backing fields are assigned directly; no normalization happens until a getter is
            // called.
            this.m_NetworkBandwidthMbps = inNetworkBandwidthMbps;
            this.WorkerThreadCount = inWorkerThreadCount;
            this.m_DataCacheLengthMB = inDataCacheLengthMB;
            this.m_PieceLengthMB = inPieceLengthMB;
            this.TransferAcceleration = inTransferAcceleration;
            this.HttpTimeoutSeconds = inHttpTimeoutSeconds;
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="inEncodeString"></param>
        public SpecifiedInfo(string inEncodeString)
        {
            // All state comes from the encoded string. A malformed integer slot or a boolean slot
            // other than True or False makes parsing throw.
            this.EncodeString = inEncodeString;
        }

        /// <summary>
        /// エンコード文字列を取得します。
        /// </summary>
        public string EncodeString
        {
            get
            {
                // Slot order is fixed and must match the setter: bandwidth, thread count, cache
                // length, piece length, acceleration flag, timeout seconds. Null integers become
                // empty slots.
                return new BSTRX(6)
                {                   
                    [0] = doGetIntString(this.m_NetworkBandwidthMbps),
                    [1] = doGetIntString(this.WorkerThreadCount),
                    [2] = doGetIntString(this.m_DataCacheLengthMB),
                    [3] = doGetIntString(this.m_PieceLengthMB),
                    [4] = this.TransferAcceleration.ToString(),
                    [5] = this.HttpTimeoutSeconds.ToString()
                }.Base64Extension;
            }
            private set
            {
                BSTRX LocalBSTRX = new BSTRX(value, BSTRX.StringStyle.Base64Extension);
                this.m_NetworkBandwidthMbps = doGetInt(LocalBSTRX[0]);
                this.WorkerThreadCount = doGetInt(LocalBSTRX[1]);
                this.m_DataCacheLengthMB = doGetInt(LocalBSTRX[2]);
                this.m_PieceLengthMB = doGetInt(LocalBSTRX[3]);
                // bool.ToString writes True or False, which bool.Parse accepts back.
                this.TransferAcceleration = bool.Parse(LocalBSTRX[4]);
                this.HttpTimeoutSeconds = int.Parse(LocalBSTRX[5]);
            }
        }

        /// <summary>
        /// InぢゃなOut用
        /// </summary>
        /// <param name="inInt"></param>
        /// <returns></returns>
        private string doGetIntString(int? inInt)
        {
            if(inInt.HasValue == false)
            {
                return string.Empty;
            }

            // Only reached with a value, so the result is a plain integer string that doGetInt can
            // parse back.
            return inInt.ToString();
        }

        /// <summary>
        /// Out出力用
        /// </summary>
        /// <param name="inString"></param>
        /// <returns></returns>
        private int? doGetInt(string inString)
        {
            // Empty slots decode back to null, mirroring doGetIntString. An empty timeout slot
            // would still fail in int.Parse, since that slot has no null form.
            if (string.IsNullOrEmpty(inString) == true)
            {
                return null;
            }

            return int.Parse(inString);
        }

        /// <summary>
        /// 入力値のネットワーク帯域幅[Mbps]を正規化します。
        /// </summary>
        /// <param name="inNetworkBandwidthMbps"></param>
        /// <returns></returns>
        public static int? Amend_NetworkBandwidthMbps(int? inNetworkBandwidthMbps)
        {
            if (inNetworkBandwidthMbps.HasValue == false)
            {
                return null;
            }

            // Integer division truncates toward zero, rounding down to a multiple of 8. For
            // example, 100 gives 12 × 8 = 96 and 7 gives 0.
            return inNetworkBandwidthMbps.Value / 8 * 8;
        }

        /// <summary>
        /// 入力値のデータキャッシュ長[MB]を正規化します。
        /// </summary>
        /// <param name="inDataCacheLengthMB"></param>
        /// <returns></returns>
        public static int? Amend_DataCacheLengthMB(int? inDataCacheLengthMB)
        {
            if (inDataCacheLengthMB.HasValue == false)
            {
                return null;
            }

            int LocalDataCacheLengthMB = inDataCacheLengthMB.Value;
            // Values below 64 are raised to 64 (for example 10 gives 64); larger values pass
            // through unchanged.
            if (LocalDataCacheLengthMB < 64)
            {
                LocalDataCacheLengthMB = 64;
            }
            return LocalDataCacheLengthMB;
        }

        /// <summary>
        /// 入力値の分割サイズ[MB]を正規化します。
        /// </summary>
        /// <param name="inPieceLengthMB"></param>
        /// <returns></returns>
        public static int? Amend_PieceLengthMB(int? inPieceLengthMB)
        {
            if (inPieceLengthMB.HasValue == false)
            {
                return null;
            }

            int LocalPieceLengthMB = inPieceLengthMB.Value;
            // Rounds down to the nearest of 32, 16, 8, 4 or 1, with 32 as the cap. For example,
            // 100 gives 32, 20 gives 16 and 5 gives 4. Anything of 3 or less, including zero and
            // negatives, gives 1.
            if (LocalPieceLengthMB > 31)
            {
                LocalPieceLengthMB = 32;
            }
            else if (LocalPieceLengthMB > 15)
            {
                LocalPieceLengthMB = 16;
            }
            else if (LocalPieceLengthMB > 7)
            {
                LocalPieceLengthMB = 8;
            }
            else if (LocalPieceLengthMB > 3)
            {
                LocalPieceLengthMB = 4;
            }
            else
            {
                LocalPieceLengthMB = 1;
            }
            return LocalPieceLengthMB;
        }
    }
}
