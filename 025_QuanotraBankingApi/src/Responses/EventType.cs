/*
 * Tags IEvent.Type so a reader of IEventResponse.Event can tell event kinds apart; values are
 * implicit, from Warning = 0 to BvrsNotifications = 13.
 */
namespace Quanotra.Banking.Api.Responses
{
    public enum EventType
    {
        Warning,
        ExpiredSessions,
        ImportSummary,
        PostFinanceChallenge,
        MobileSession,
        PostFinanceAppSession,
        FileContent,
        OrderFile,
        EbicsExport,
        CompletionPercentage,
        Setting,
        UpdatesSubscriptionState,
        Url,
        BvrsNotifications,
    }
}
