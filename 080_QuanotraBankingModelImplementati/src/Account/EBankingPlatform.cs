/*
 * Immutable pairing of an e-banking platform URL with its UploadableFiles setting, both stored as
 * given.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    public class EBankingPlatform : IEBankingPlatform
    {
        public EBankingPlatform(string url, UploadableFiles uploadableFiles)
        {
            this.Url = url;
            this.UploadableFiles = uploadableFiles;
        }

        public string Url { get; }
        public UploadableFiles UploadableFiles { get; }
    }
}
