/*
 * One status reason: the joined additional information text and the reason code, which is null
 * when no reason is given.
 */
namespace Quanotra.Banking.Business.Implementation.StatusReport
{
    internal class StatusReportMessage
    {
        public StatusReportMessage(string information, string code)
        {
            Information = information;
            Code = code;
        }

        public string Information { get; }
        public string Code { get; }
    }
}
