/*
 * Reports whether a user is logged in by asking an account manager, backed by Win32 file-system
 * login storage, whether its login file exists.
 */
namespace Login.Client;

public class AccountClient
{
    private readonly Quanotra.Synchro.Login.Interfaces.IAccountManager accountManager;

    public AccountClient()
    {
        this.accountManager = new Quanotra.Synchro.Login.OAuth_V2.AccountManager(
            new Quanotra.Synchro.Login.Storage.LoginStorage(
                new Quanotra.Synchro.Utility.IO.Platform.Win32.FileSystem()));
    }

    public bool IsLogged()
    {
        return this.accountManager.LoginFileExist();
    }
}
