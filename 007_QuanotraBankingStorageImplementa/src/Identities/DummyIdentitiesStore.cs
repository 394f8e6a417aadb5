/*
 * Implements the identities store with no backing storage: every call finishes at once and reports
 * false, or a null identity, so callers see each operation as unsupported and each identity as
 * absent.
 */
using System.Threading.Tasks;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Identities;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Storage.Implementation.Identities
{
	internal class DummyIdentitiesStore : IIdentitiesStore
	{
		public async Task<bool> SetPassword(IUserConfig config, string identity, string password)
		{
			return await Task.FromResult(false);  //	Doesn't handle setpassword
		}

		public async Task<bool> RemovePassword(IUserConfig config, string identity)
		{
			return await Task.FromResult(false);  //	Doesn't handle "RemovePassword"
		}

		public async Task<bool> IdentityExists(IUserConfig config, string identity)
		{
			return await Task.FromResult(false);  //	Doesn't handle "IdentityExists"
		}

		public async Task<string> GetIdentity(IUserConfig config, string identity)
		{
			// The cast gives Task.FromResult a string type argument, which a bare null could not
			// supply.
			return await Task.FromResult((string) null);  //	Doesn't handle "GetIdentity"
		}

	}
}
