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
        Unacked,
        /// <summary>
        /// Notification has been acknowledged
        /// </summary>
        Acked,
        /// <summary>
        /// Notification has been removed.
        /// </summary>
        Removed
    }
}
