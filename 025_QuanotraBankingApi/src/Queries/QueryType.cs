namespace Quanotra.Banking.Api.Queries
{
    public enum QueryType
    {
        /// <summary>
        /// This type is not used anywhere, but just to signal the connectivity with the API endpoints when testing them
        /// It is the first type to be added into the dark side, so any further typoe needs to be added after this one
        /// </summary>
        Ping,
        /// <summary>
        /// Values are implicit, so inserting a member shifts every later value.
        /// </summary>
        Views,
        Settings,
        Diffs,
    }
}
