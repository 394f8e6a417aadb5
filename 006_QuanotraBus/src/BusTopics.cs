// ReSharper disable InconsistentNaming

namespace Quanotra.Bus;

/// <summary>
/// The topics are parsed once when this type initializes. A name that fails BusTopic validation
/// would make the initializer throw, and every topic here would then be unusable.
/// </summary>
public static class BusTopics
{
    public static readonly BusTopic Billing				= BusTopic.Parse ("billing");
    public static readonly BusTopic BillingDebt			= BusTopic.Parse ("billing-debt");
    public static readonly BusTopic BillingDebtor		= BusTopic.Parse ("billing-debtor");
    public static readonly BusTopic ClimaPortfolio		= BusTopic.Parse ("clima-portfolio");
    public static readonly BusTopic AuthUserActivities	= BusTopic.Parse ("auth-user-activities");
    public static readonly BusTopic CirrusActivities	= BusTopic.Parse ("cirrus-activities");
}
