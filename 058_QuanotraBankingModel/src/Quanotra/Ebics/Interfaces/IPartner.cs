/*
 * Partner identification and host id, as built by IEbicsClient.CreatePartner.
 */
namespace Quanotra.Ebics.Interfaces
{
	public interface IPartner
	{
		string Identification { get; }

		string HostId { get; }
	}
}
