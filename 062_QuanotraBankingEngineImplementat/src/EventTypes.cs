/*
 * Event type names that a domain event's Type string is compared against. Each constant's value is
 * spelled exactly like its own name, so matching is exact and case-sensitive.
 */
namespace Quanotra.Banking.Engine.Implementation
{
    /// <summary>
    /// The IDomainEvent.Type names that the engines switch on.
    /// </summary>
    internal static class EventTypes
    {
        public const string BvrsCreated = "BvrsCreated";
        public const string BvrsAcked = "BvrsAcked";
        public const string BvrsRemoved = "BvrsRemoved";
        public const string BvrsUnacked = "BvrsUnacked";
        public const string BvrsRestored = "BvrsRestored";
        /// <summary>
        /// BvrValidated and BvrUpdated use the singular Bvr, unlike the other Bvrs constants here.
        /// </summary>
        public const string BvrValidated = "BvrValidated";
        public const string BvrUpdated = "BvrUpdated";
        public const string BvrsDeleted = "BvrsDeleted";
        public const string ClxAccessCreated = "ClxAccessCreated";
        public const string ClxAccessUpdated = "ClxAccessUpdated";
        public const string ClxAccessDeleted = "ClxAccessDeleted";
    }
}
