// Example for 016 Quanotra.Synchro.Login (nothing in the program calls it): signs in through 031's OAuth V2 account
// manager, reads the signed-in user, shows a wrong password refused and signs out. The identity server is the one set
// by QUANOTRA_OAUTH_AUTHORITY (the AccountServer stand-in).
using Quanotra.Synchro.Login;
using Quanotra.Synchro.Login.Storage;
using Quanotra.Synchro.Utility.IO.Platform.Win32;

var name = args.Length > 0 ? args[0] : "demo@example.com";
var password = args.Length > 1 ? args[1] : "demo";
var login = new Login_API(LoginType.OAuth_V2, new LoginStorage(new FileSystem()));

await login.ExecuteLogin(name, password, "sync");
var user = await login.GetLoggedUser();
Console.WriteLine($"signed in: {await login.UserIsLogged()}, user {await login.GetLoggedUserName()}, token valid: {await login.ValidateToken(user.AccessToken)}");

try
{
    await login.ExecuteLogin(name, password + "-wrong", "sync");
    Console.WriteLine("wrong password accepted");
}
catch (UnauthorizedAccessException e)
{
    Console.WriteLine($"wrong password refused: {e.Message}");
}
Console.WriteLine($"still signed in as {await login.GetLoggedUserName()}");

await login.ExecuteLogout();
Console.WriteLine($"signed out, signed in: {await login.UserIsLogged()}");
