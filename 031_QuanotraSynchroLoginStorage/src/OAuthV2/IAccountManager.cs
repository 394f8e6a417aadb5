/*
 * Contracts for the signed-in account and for signing in, checking and clearing it; AccountManager
 * implements the manager over a login storage.
 */
namespace Quanotra.Synchro.Login.Interfaces
{
    using System.Threading.Tasks;

    public interface IAccount
    {
        string UserName { get; }

        string AccessToken { get; }
    }

    public interface IAccountManager
    {
        Task Login(string username, string password, string scope);

        Task Logout();

        Task<bool> UserIsLogged();

        Task<IAccount> GetLoggedUser();

        string ExtractUserFromToken(string accessToken);

        Task<bool> ValidateToken(string jwt);

        bool LoginFileExist();
    }
}
