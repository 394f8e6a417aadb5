namespace Quanotra.Bucket.ModelCommon.Results
{
    /// <summary>
    /// A list of possible results, used with different types of responses.
    /// </summary>
    public enum ResultCode
    {
        /// <summary>
        /// The request was successful.
        /// </summary>
        Success,

        /// <summary>
        /// This result code is used when the requested file has a different
        /// sequence id.
        /// </summary>
        SequenceMismatch,

        /// <summary>
        /// This result code is used when the requested file does not exist on
        /// the server.
        /// </summary>
        FileNotFound,

        /// <summary>
        /// This result code is used when a local item is missing and is handed back as an empty
        /// file.
        /// </summary>
        EmptyFile,
    }
}
