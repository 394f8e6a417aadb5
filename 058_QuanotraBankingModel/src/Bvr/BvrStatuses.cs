namespace Quanotra.Banking.Model.Bvr
{
    /// <summary>
    /// BVR Notification status
    /// </summary>
    public enum BvrStatuses
    {
        /// <summary>
        /// Notification is pending
        /// </summary>
        Pending,
        /// <summary>
        /// Notification has been acknowledged
        /// </summary>
        Acknowledged,
        /// <summary>
        /// Notification has been removed.
        /// </summary>
        Removed
    }
}
