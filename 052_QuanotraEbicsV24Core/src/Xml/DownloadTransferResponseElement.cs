/*
 * Reads a download transfer response and takes that segment's order data once base.Build has
 * filled Response.
 */
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Core.Interfaces;

namespace Quanotra.Ebics.V24.Core.Xml
{

    public class DownloadTransferResponseElement : TransferResponseElement
    {
        public DownloadTransferResponseElement(EbicsCoreSession session, OrderType orderType, IContentFactory factory, string name)
            : base(session, orderType, factory, name)
        { }

        public override void Build()
        {
            base.Build();

            // Stores the segment's raw bytes unchanged; Response must already be set by
            // base.Build.
            this.OrderData = base.Response.body.DataTransfer.OrderData.Value;
        }

        public byte[] OrderData { get; private set; }
    }
}
