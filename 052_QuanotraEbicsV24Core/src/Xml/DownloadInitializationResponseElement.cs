/*
 * Reads the first response of a download. After base.Build fills Response, it copies the total
 * segment count, the current segment number and last-segment flag, the transaction key and the
 * first chunk of order data.
 */
using System;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Core.Helpers;
using Quanotra.Ebics.Core.Interfaces;
using Quanotra.Ebics.V24.Core.Defaults;

namespace Quanotra.Ebics.V24.Core.Xml
{
    public class DownloadInitializationResponseElement : InitializationResponseElement
    {
        public DownloadInitializationResponseElement(EbicsCoreSession session, IContentFactory factory, OrderType orderType, string name)
            : base(session, factory, orderType, name)
        { }

        public override void Build()
        {
            base.Build();

            // NumSegments comes from the static header and is converted to an int; later segments
            // are fetched with transfer requests.
            this.numSegments = Convert.ToInt32(this.Response.header.@static.NumSegments);
            this.segmentNumber = Convert.ToInt32(this.Response.header.mutable.SegmentNumber.Value);
            this.lastSegment = this.Response.header.mutable.SegmentNumber.lastSegment;
            // The transaction key and the order data come from the body's DataTransfer and are
            // kept as raw bytes.
            this.transactionKey = this.Response.body.DataTransfer.DataEncryptionInfo.TransactionKey;
            this.orderData = this.Response.body.DataTransfer.OrderData.Value;
        }

        public int NumSegments => this.numSegments;
        public int SegmentNumber => this.segmentNumber;
        public byte[] OrderData => this.orderData;
        public byte[] TransactionKey => this.transactionKey;

        private int numSegments;
        private int segmentNumber;
        private bool lastSegment;
        private byte[] transactionKey;
        private byte[] orderData;
    }
}
