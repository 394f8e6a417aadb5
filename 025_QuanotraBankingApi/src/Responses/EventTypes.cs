/*
 * Ten event kinds, implicitly numbered IssuerInfo 0 to BvrNotifications 9; reordering shifts later
 * values.
 */
namespace Quanotra.Banking.Api.Responses
{
    public enum EventTypes
    {
        IssuerInfo,

        ValidationReport,

        ExpiredSessions,

        PostFinanceChallenge,

        MobileSession,

        FileContent,

        OrderFile,

        EbicsExport,

        CompletionPercentage,

        BvrNotifications,
    }
}
