/*
 * Message types a status report can refer to, plus Unknown.
 */
namespace Quanotra.Pain.Generator.PaymentStatusReport
{

    public enum MessageType
    {
        Pain0010103,
        Unknown
    }

}
