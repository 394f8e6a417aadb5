/*
 * Holds one bank's host id, name, URL and certificate flag as get-only values set once by the
 * constructor. EntitiesFactory creates it and rebuilds it from JSON.
 */
namespace Quanotra.Ebics.Entities
{
    using Quanotra.Ebics.Interfaces;

    internal class Bank : IBank
    {
        public Bank(string hostId, string name, string url, bool useCertificate)
        {
            this.HostId = hostId;
            this.Name = name;
            this.Url = url;
            this.UseCertificate = useCertificate;
        }

        #region Implementation of IBank

        public string HostId { get; }
        public string Url { get; }
        public bool UseCertificate { get; }
        public string Name { get; }

        #endregion
    }
}
