/*
 * Partner identification together with a host identifier.
 */
namespace Quanotra.Ebics.Interfaces
{
    public interface IPartner
    {
        string Identification { get; }

        string HostId { get; }
    }
}
