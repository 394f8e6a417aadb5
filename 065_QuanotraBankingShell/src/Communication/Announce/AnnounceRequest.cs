/*
 * Holds only the announce URL, set once through the constructor.
 */
namespace Quanotra.Banking.Shell.Communication.Announce
{
    internal class AnnounceRequest
    {
        public AnnounceRequest(string announceUrl)
        {
            this.AnnounceUrl = announceUrl;
        }
        
        public string AnnounceUrl { get; }
    }
}
