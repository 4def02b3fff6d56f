/*
 * Derives the working transfer parameters from the user's SpecifiedInfo, falling back to INI
 * defaults, and logs each one through the inherited information-message writer. Subclasses supply
 * the piece length and queue-length rules and must call Load before reading TargetPerformance,
 * PieceLength, WorkerThreadCount or MaximumQueueDataLength, which stay zero until then. Each
 * Edited property formats its value for those log messages.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// 転送情報クラス
    /// </summary>
    public abstract class TransportInfo : DTSWriteMessageBase
    {
        /// <summary>
        /// INIClientを取得します。
        /// </summary>
        public INIClientBase INIClient { get; private set; }

        /// <summary>
        /// 指定値情報を取得します。
        /// </summary>
        public SpecifiedInfo SpecifiedInfo { get; private set; }

        /// <summary>
        /// 目標転送性能[byte/sec]を取得します。
        /// </summary>
        public int TargetPerformance { get; private set; }

        /// <summary>
        /// 編集された目標転送性能
        /// </summary>
        public string EditedTargetPerformance { get { return FileControl.EditFileSizeExtension(this.TargetPerformance) + "/sec"; } }

        /// <summary>
        /// 分割サイズを取得します。
        /// </summary>
        public int PieceLength { get; private set; }

        /// <summary>
        /// 編集された分割サイズ
        /// </summary>
        public string EditedPieceLength { get { return FileControl.EditFileSizeExtension(this.PieceLength); } }

        /// <summary>
        /// 最大キューデータ長を取得します。
        /// </summary>
        public long MaximumQueueDataLength { get; private set; }

        /// <summary>
        /// 編集された最大キューデータ長
        /// </summary>
        public string EditedMaximumQueueDataLength { get { return FileControl.EditFileSizeExtension(this.MaximumQueueDataLength); } }

        /// <summary>
        /// 並列処理スレッド数を取得、設定します。
        /// </summary>
        public int WorkerThreadCount { get; set; }

        /// <summary>
        /// 編集された並列処理スレッド数
        /// </summary>
        public string EditedWorkerThreadCount { get { return WorkerThreadCount.ToString("#,##0"); } }

        /// <summary>
        /// メソッド名を取得します。
        /// </summary>
        public override string MethodName { get { return "TransportInfo"; } }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="inINIClient"></param>
        /// <param name="inSpecifiedInfo"></param>
        public TransportInfo(INIClientBase inINIClient, SpecifiedInfo inSpecifiedInfo)
        {
            // Only stores references; nothing is computed until Load runs.
            this.INIClient = inINIClient;
            this.SpecifiedInfo = inSpecifiedInfo;
        }

        /// <summary>
        /// Load処理を行います。
        /// </summary>
        protected void Load()
        {
            // Each setting is logged after it is assigned, so the messages show the final values.
            WriteInformationMessage("Load", 1000);

            int LocalNetworkBandwidthMbps;
            // A specified value has already been rounded down to a multiple of 8 by SpecifiedInfo;
            // the INI default is used as is.
            if (SpecifiedInfo.NetworkBandwidthMbps == null)
            {
                LocalNetworkBandwidthMbps = this.INIClient.Default_NetworkBandwidthMbps;
            }
            else
            {
                LocalNetworkBandwidthMbps = (int)SpecifiedInfo.NetworkBandwidthMbps;
            }
            // Converts megabits to megabytes per second by integer division. For example, 100 Mbps
            // gives 12. Anything under 8 Mbps gives 0 and is raised to 1, so the target is never
            // zero.
            int LocalNetworkBandwidthMBps = LocalNetworkBandwidthMbps / 8;
            if (LocalNetworkBandwidthMBps < 1)
            {
                LocalNetworkBandwidthMBps = 1;
            }
            // MB/s times 1024×1024 gives bytes per second, for example 12 gives 12,582,912. From
            // 2048 MB/s, about 16 Gbps, the result is held at int.MaxValue.
            this.TargetPerformance = (int)System.Math.Min((long)LocalNetworkBandwidthMBps * 1024 * 1024, int.MaxValue);
            WriteInformationMessage("Load", 1010, EditedTargetPerformance);

            // Computed before the thread count and queue length, so an override of
            // GetMaximumQueueDataLength can use PieceLength and WorkerThreadCount.
            this.PieceLength = GetPieceLength();
            WriteInformationMessage("Load", 1020, EditedPieceLength);

            // The count is taken as given, with no clamping here, and the public setter lets it
            // change after Load.
            if (SpecifiedInfo.WorkerThreadCount == null)
            {
                WorkerThreadCount = INIClient.Default_WorkerThreadCount;
            }
            else
            {
                WorkerThreadCount = (int)SpecifiedInfo.WorkerThreadCount;
            }
            WriteInformationMessage("Load", 1030, EditedWorkerThreadCount);

            this.MaximumQueueDataLength = GetMaximumQueueDataLength();
            WriteInformationMessage("Load", 1040, EditedMaximumQueueDataLength);
        }

        /// <summary>
        /// 分割サイズを取得します。
        /// </summary>
        /// <returns></returns>
        protected abstract int GetPieceLength();

        /// <summary>
        /// 最大キューデータ長を取得します。
        /// </summary>
        /// <returns></returns>
        protected abstract long GetMaximumQueueDataLength();
    }
}
