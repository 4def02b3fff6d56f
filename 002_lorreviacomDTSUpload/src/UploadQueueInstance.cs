/*
 * Pairs a piece's KeyRec with its raw bytes. AccessDataLength reports the byte count of those
 * bytes, while EnqueueDataLength defers unchanged to the base class.
 */
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Upload
{
    public class UploadQueueInstance : ClientQueueInstanceBase
    {
        public byte[] Piece { get; private set; }

        public override int AccessDataLength { get { return this.Piece.Length; } }
        public override long EnqueueDataLength
        {
            get
            {
                return base.EnqueueDataLength;
            }
        }
        public UploadQueueInstance(KeyRec inKeyRec, byte[] inPiece)
            : base(inKeyRec)
        {
            this.Piece = inPiece;
        }
    }
}
