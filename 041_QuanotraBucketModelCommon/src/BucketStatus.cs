namespace Quanotra.Bucket.ModelCommon
{
    /// <summary>
    /// This enumeration represents the various states for a bucket regarding
    /// its accessibility and usage for creating new entries.
    /// </summary>
    public enum BucketStatus
    {
        /// <summary>
        /// If the status is `Enabled`, the bucket is enabled, meaning that its
        /// data is available and usable as new entries can be added (i.e. this
        /// is a *Read-Write* bucket)
        /// </summary>
        Enabled,

        /// <summary>
        /// This status is used to mark the bucket as temporarily unavailable.
        /// For example, the bucket might be unavailable for maintenance reasons
        /// (such as compression or transfer to a different container).
        /// </summary>
        Unavailable,

        /// <summary>
        /// Status `Disabled` means that the bucket data is available but it
        /// cannot be used to add new entries (i.e. this is a *Read-Only* bucket)
        /// </summary>
        Disabled,

        /// <summary>
        /// If the status is `Unaccessible`, none of the bucket data is
        /// accessible and no new entry may be added.
        ///
        /// > **Note:** This is the most stringent state.
        /// </summary>
        Unaccessible,
        /// <summary>
        /// If the status is `Inactive`, normal queries will not see entries in
        /// this bucket. An additional option is required to access it.
        ///
        /// > **Note:** This is an inactive state.
        /// </summary>
        Inactive,

        /// <summary>
        /// No status is known, e.g. for a configuration prepared for a ticket.
        /// </summary>
        None,
    }

}
