/*
 * Read-only user data from CreateUser: identification, partner id, name and Dn.
 */
namespace Quanotra.Ebics.Interfaces
{
	public interface IUser
	{
		string Identification { get; }
		
		string PartnerId { get; }

		string Name { get; }

		string Dn { get; }
	}
}
