/*
 * Points XDG_DATA_HOME at an empty temporary folder, so IsLogged is false until a token.login file
 * exists under Quanotra/Cresus Synchro/Tokens, and true after.
 */
using Login.Client;

namespace Login.Client.Tests
{
    public class AccountClientTests
    {
        [Fact]
        public void UserIsLogged_OnlyWhileALoginIsSaved()
        {
            var home = Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);

            var client = new AccountClient();
            Assert.False(client.IsLogged());

            File.WriteAllText(Path.Combine(home, "Quanotra", "Cresus Synchro", "Tokens", "token.login"), "user@example.com");
            Assert.True(client.IsLogged());
        }
    }
}
