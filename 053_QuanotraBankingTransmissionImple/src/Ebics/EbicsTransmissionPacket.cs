/*
 * Holds one EBICS transfer result as an ITransmissionPacket: the file, the transaction id bytes,
 * the order type and a progression value. All four are set once in the constructor and are
 * read-only afterward.
 */
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Ebics;

namespace Quanotra.Banking.Transmission.Implementation.Ebics
{
    class EbicsTransmissionPacket : ITransmissionPacket
    {
        public EbicsTransmissionPacket(IFile file, byte[] transactionId, OrderType orderType, double progression)
        {
            this.File = file;
            this.TransactionId = transactionId;
            this.OrderType = orderType;
            this.Progression = progression;
        }

        public byte[] TransactionId { get; }

        public IFile File { get; }

        public OrderType OrderType { get; }

        public double Progression { get; }
    }
}
