/*
 * Read-only bank description that IEbicsClient.CreateBank builds from host id, URL, name and
 * certificate flag.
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
