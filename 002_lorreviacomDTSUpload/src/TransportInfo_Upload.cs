/*
 * Works out upload transfer sizes: the piece length of each chunk and the largest amount of data
 * to queue. Values come from the SpecifiedInfo, capped by the upload defaults and
 * TargetPerformance. A restart can fix the piece length instead.
 */
using lorrevia.com.DTS.Common;


namespace lorrevia.com.DTS.Upload
{
    /// <summary>
    /// Upload側 転送情報
    /// </summary>
    public class TransportInfo_Upload : TransportInfo
    {
        /// <summary>
        /// 再送信の場合の分割サイズ
        /// </summary>
        public int? RestartPieceLength { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inINIClient">INIClientBase</param>
        /// <param name="inSpecifiedInfo">指定情報</param>
        public TransportInfo_Upload( INIClientBase inINIClient, SpecifiedInfo inSpecifiedInfo )
            : base( inINIClient, inSpecifiedInfo )
        {
            // Null means the piece length is computed. It is assigned before base.Load(), so
            // GetPieceLength already sees it if loading calls it.
            RestartPieceLength = null;
            base.Load();
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inINIClient">INIClientBase</param>
        /// <param name="inSpecifiedInfo">指定情報</param>
        /// <param name="inRestartPieceLength">再送信の場合の分割サイズ</param>
        public TransportInfo_Upload( INIClientBase inINIClient, SpecifiedInfo inSpecifiedInfo, int inRestartPieceLength )
            : base( inINIClient, inSpecifiedInfo )
        {
            RestartPieceLength = inRestartPieceLength;
            base.Load();
        }

        /// <summary>
        /// 分割サイズを取得します。
        /// </summary>
        /// <returns>分割サイズ</returns>
        protected override int GetPieceLength()
        {
            // A restart length is returned as given, with neither cap applied.
            if ( RestartPieceLength.HasValue == true )
            {
                return ( RestartPieceLength.Value );
            }

            int tPieceSize;
            if ( !base.SpecifiedInfo.PieceLengthMB.HasValue )
            {
                tPieceSize = INIUpload.INIInstance.Default_PieceLength;
            }
            else
            {
                tPieceSize = base.SpecifiedInfo.PieceLengthMB.Value;
                // Megabytes become bytes, capped by Default_PieceLength and then by
                // TargetPerformance. For example, 16 gives 16,777,216, which is kept only if both
                // limits are at least that large. In the default unchecked context, 2048 or more
                // overflows int.
                tPieceSize = tPieceSize * 1024 * 1024;
                if ( tPieceSize > INIUpload.INIInstance.Default_PieceLength )
                {
                    tPieceSize = INIUpload.INIInstance.Default_PieceLength;
                }
            }
            if ( tPieceSize > this.TargetPerformance )
            {
                tPieceSize = this.TargetPerformance;
            }

            return ( tPieceSize );
        }

        /// <summary>
        /// 最大キュー取込みサイズを取得します
        /// </summary>
        /// <returns>最大キュー取込みサイズ</returns>
        protected override long GetMaximumQueueDataLength()
        {
            // The queue limit is the piece length times the worker thread count, capped by the
            // cache size in bytes, computed as long. For example, 8 MB pieces with 4 threads give
            // 32 MB, and a 16 MB cache cuts that to 16 MB.
            long tQueueMaxSize = base.PieceLength;
            {
                tQueueMaxSize *= base.WorkerThreadCount;

                long tDataCacheLength;
                if ( !base.SpecifiedInfo.DataCacheLengthMB.HasValue )
                {
                    tDataCacheLength = INIUpload.INIInstance.Default_DataCacheLengthMB;
                }
                else
                {
                    tDataCacheLength = base.SpecifiedInfo.DataCacheLengthMB.Value;
                }
                tDataCacheLength = tDataCacheLength * 1024 * 1024;

                if ( tQueueMaxSize > tDataCacheLength )
                {
                    tQueueMaxSize = tDataCacheLength;
                }
            }

            return ( tQueueMaxSize );
        }
    }
}
