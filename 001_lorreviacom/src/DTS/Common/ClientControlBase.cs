/*
 * Shared state for a client job that a monitor can watch: whether it is running, whether it was
 * aborted or cancelled and why, and byte-based progress. SetAbort and SetCancel clear Running and
 * store their reason. Workers add bytes with AddProgressCurrentLength, and Progress and
 * EditedProgress derive a percentage from the total that a subclass sets in ProgressMaximumLength.
 */
using System;
using System.Threading;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// クライアント処理制御基盤クラス（モニタからは、このクラスの参照だけでよい）
    /// </summary>
    public abstract class ClientControlBase : DTSWriteMessageBase
    {
        /// <summary>
        /// 進捗開始時に使用する処理デリゲート
        /// </summary>
        public delegate void ProgressStartMethod();

        /// <summary>
        /// 進捗開始時処理
        /// </summary>
        public ProgressStartMethod ProgressStart { get; set; }

        /// <summary>
        /// プロセス可動中
        /// </summary>
        public bool Running { get; set; }

        /// <summary>
        /// 異常終了？
        /// </summary>
        public bool Abort { get; private set; }
        private string m_AbortComments;
        /// <summary>
        /// 異常終了の理由
        /// </summary>
        public string AbortComments { get { return m_AbortComments; } }
        /// <summary>
        /// 異常終了を指示
        /// </summary>
        public void SetAbort(string inAbortComments)
        {
            // Abort and Cancel are separate flags, so both can end up true if both methods are
            // called.
            Running = false;
            Abort = true;
            m_AbortComments = inAbortComments;
        }

        /// <summary>
        /// 中止？
        /// </summary>
        public bool Cancel { get; private set; }
        private string m_CancelComments;
        /// <summary>
        /// 中止の理由
        /// </summary>
        public string CancelComments { get { return m_CancelComments; } }
        /// <summary>
        /// 中止を指示
        /// </summary>
        public void SetCancel(string inCancelComments)
        {
            Running = false;
            Cancel = true;
            m_CancelComments = inCancelComments;
        }

        /// <summary>
        /// 進捗の最大バイト数
        /// </summary>
        public long ProgressMaximumLength { get; protected set; }
        /// <summary>
        /// After construction it changes only through Interlocked.Add.
        /// </summary>
        private long m_ProgressCurrentLenth;
        /// <summary>
        /// 進捗現状バイト数
        /// </summary>
        public long ProgressCurrentLenth { get { return m_ProgressCurrentLenth; } }
        /// <summary>
        /// 現状バイト数加算
        /// </summary>
        public void AddProgressCurrentLength(int inPieceLength)
        {
            // Interlocked.Add keeps concurrent additions from being lost.
            Interlocked.Add(ref m_ProgressCurrentLenth, inPieceLength);
        }
        /// <summary>
        /// 進捗（0 ～ 10,000）（最大バイト数が未設定か0の間は0）
        /// </summary>
        public int Progress { get { return ProgressMaximumLength == 0 ? 0 : (int)(ProgressCurrentLenth * 10000 / ProgressMaximumLength); } }
        /// <summary>
        /// 進捗（0.00 ～ 100.00）
        /// </summary>
        public string EditedProgress
        {
            get
            {
                // Progress is on a 0 to 10,000 scale: a maximum of 2,000 and a current of 500 give
                // 500 * 10000 / 2000 = 2500, shown as 25.00 %; a current above the maximum gives
                // more than 100 %.
                double dblEditedProgress = Progress;
                dblEditedProgress = dblEditedProgress / 100.0;
                // The separators follow the current culture.
                return dblEditedProgress.ToString("#,##0.00") + " %";
            }
        }

        /// <summary>
        /// A new instance starts out running with no progress, and Progress reports 0 until a
        /// subclass sets ProgressMaximumLength.
        /// </summary>
        public ClientControlBase()
            : base()
        {
            ProgressStart = null;
            Running = true;
            Abort = false;
            m_AbortComments = string.Empty;
            Cancel = false;
            m_CancelComments = string.Empty;
            ProgressMaximumLength = 0;
            m_ProgressCurrentLenth = 0;
        }
    }
}
