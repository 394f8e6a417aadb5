/*
 * Public bank description: host identifier, URL, name and certificate flag.
 */
namespace Quanotra.Ebics.Interfaces
{
    public interface IBank
    {
        string HostId { get; }
        string Url { get; }
        bool UseCertificate { get; }
        string Name { get; }
    }
}
