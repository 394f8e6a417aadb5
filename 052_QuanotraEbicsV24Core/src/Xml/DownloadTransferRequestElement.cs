/*
 * Builds a follow-up request that fetches a later segment of a download. The mutable header is
 * marked "Transfer" with the segment number and last-segment flag, and the static header carries
 * only the host id and transaction id. The request body is empty, and the result is serialized
 * into Document.
 */
using Quanotra.Ebics.Core.Interfaces.Xsd;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.V24.Core.Defaults;

namespace Quanotra.Ebics.V24.Core.Xml
{
    public class DownloadTransferRequestElement : TransferRequestElement
    {
        public DownloadTransferRequestElement(EbicsCoreSession session, OrderType type, int segmentNumber, bool lastSegment, byte[] transactionId)
            : base(session, type, segmentNumber, lastSegment, transactionId)
        { }

        public override void BuildTransfer()
        {
            // The segment number and last flag come from the caller, for example 2 and true for
            // the final segment of a two-segment download.
            var segmentNumberObj = EbicsXmlFactory.CreateSegmentNumber(SegmentNumber, LastSegment);
            var mutableHeader = EbicsXmlFactory.CreateMutableHeaderType("Transfer", segmentNumberObj);
            // This static header carries only the host id and transaction id; no nonce, user or
            // digests are sent.
            var staticHeader = EbicsXmlFactory.CreateStaticHeaderType(Session.BankID, TransactionId);

            var header = EbicsXmlFactory.CreateEbicsRequestHeader(true, mutableHeader, staticHeader);
            var body = EbicsXmlFactory.CreateEbicsRequestBody();
            var ebicsRequest = EbicsXmlFactory.CreateEbicsRequest(Configuration.Settings.Revision, Configuration.Settings.Version, header, body);

            Document = SerializeObject(ebicsRequest);
        }

    }
}
