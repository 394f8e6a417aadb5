// Stand-in for the YellowConnection B2B list entries returned by the B2B service.
using System;

namespace YellowConnection.YellowWorld.B2B
{
    public class Report
    {
        public DateTime DeliveryDate { get; set; }
        public string BillerId { get; set; }
        public string TransactionId { get; set; }
        public string FileType { get; set; }
    }

    public class DeliveryInfo
    {
        public DateTime DeliveryDate { get; set; }
        public int Count { get; set; }
        public string FileType { get; set; }
    }

    public class ProcessInfo
    {
        public DateTime CreationDate { get; set; }
        public string FileType { get; set; }
    }
}
