using System.Threading.Tasks;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Commands.Internals
{
    /// <summary>
    /// Contract passwords kept per identity in the encrypted store.
    /// </summary>
    public interface IPasswordsStore
    {
        Task<bool> SetPassword(IUserConfig config, string identity, string password);
        Task<bool> RemovePassword(IUserConfig config, string identity);
        Task<bool> IdentityExists(IUserConfig config, string identity);
        Task<string> GetIdentity(IUserConfig config, string identity);
    }
}
