using Quanotra.Banking.Base.Config;
using System.Threading.Tasks;

namespace Quanotra.Banking.Storage.Identities
{
	/// <summary>
	/// Interface for identities store
	/// </summary>
	public interface IIdentitiesStore
	{
		/// <summary>
		/// Set password
		/// </summary>
		/// <param name="config">The config</param>
		/// <param name="identity">The identity (alias)</param>
		/// <param name="password">The password</param>
		/// <returns>Returns true when the password is set, false otherwise</returns>
		Task<bool> SetPassword(IUserConfig config, string identity, string password);

		/// <summary>
		/// Remove password
		/// </summary>
		/// <param name="config">The config</param>
		/// <param name="identity">The identity (alias)</param>
		/// <returns>Returns true when the password is removed, false otherwise</returns>
		Task<bool> RemovePassword(IUserConfig config, string identity);

		/// <summary>
		/// Check if identity exists
		/// </summary>
		/// <param name="config">The config</param>
		/// <param name="identity">The identity (alias)</param>
		Task<bool> IdentityExists(IUserConfig config, string identity);

		/// <summary>
		/// Get identity
		/// </summary>
		/// <param name="config">The config</param>
		/// <param name="identity">The identity (alias)</param>
		Task<string> GetIdentity(IUserConfig config, string identity);
	}
}
