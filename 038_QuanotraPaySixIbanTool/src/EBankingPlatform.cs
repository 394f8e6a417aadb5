/*
 * Immutable pair of a platform URL and its uploadable files, both stored as passed without null
 * checks.
 */
namespace Quanotra.Pay.SixIbanTool
{
    public class EBankingPlatform : IEBankingPlatform
    {
        public EBankingPlatform(string url, UploadableFiles uploadableFiles)
        {
            Url = url;
            UploadableFiles = uploadableFiles;
        }

        public string Url { get; }

        public UploadableFiles UploadableFiles { get; }
    }
}
