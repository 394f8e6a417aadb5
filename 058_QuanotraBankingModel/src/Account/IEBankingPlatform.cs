namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The IEBankingPlatform interface
    /// </summary>
    public interface IEBankingPlatform
    {
        /// <summary>
        /// Gets the url
        /// </summary>
        string Url { get; }

        /// <summary>
        /// Gets the uploadable files
        /// </summary>
        UploadableFiles UploadableFiles { get; }
    }
}
