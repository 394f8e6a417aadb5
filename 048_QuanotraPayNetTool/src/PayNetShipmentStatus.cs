/*
 * Holds the result read from one shipment reply: Ok or Error, the shipment and referenced document
 * IDs, and the error code, text and position, which are null when absent.
 */
namespace Quanotra.PayNetTool
{
    public class PayNetShipmentStatus
    {
        public PayNetStatus StatusCode
        {
            get;
            set;
        }

        public string ErrorCode
        {
            get;
            set;
        }

        public string ErrorText
        {
            get;
            set;
        }

        public string ErrorPos
        {
            get;
            set;
        }

        public string ShipmentID
        {
            get;
            set;
        }

        public string DocumentID
        {
            get;
            set;
        }
    }
}
