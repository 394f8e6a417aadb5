/*
 * Starts one in-process account server on a free loopback port, with a single user and 2-second
 * access tokens, and drives the Libcreact, OAuth and OAuthV2 account services against it. The
 * three login tests save a login and password through their account manager, log in, and save the
 * returned user under the server's root URL. They then read the user back through a fresh manager,
 * fetch it and log out. The fixture sets HOME and QUANOTRA_AUTH_URL for the whole process, so
 * token storage and the server address are shared by every test.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Quanotra.Account.Common;
using Quanotra.Account.Model;
using Quanotra.Bucket.HttpClient;
using Quanotra.Configuration.Model;
using Xunit;

namespace Quanotra.Account.Communication.Tests
{
    /// <summary>
    /// One account server for all tests: the client reads its address once.
    /// </summary>
    public sealed class ServerFixture : IAsyncLifetime
    {
        public WebApplication Server;
        public Uri Root;

        public async Task InitializeAsync()
        {
            // Tokens are kept under $HOME/.local/share.
            System.Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory().FullName);
            // Binding to port 0 lets the system pick a free port; the listener is stopped so the
            // server can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var users = Path.GetTempFileName();
            // The users file holds the single account the tests log in with; its ServerId is new
            // on each run.
            File.WriteAllText(users, "[{\"Name\":\"ann@example.com\",\"Password\":\"pw\",\"FullName\":\"Ann\",\"ServerId\":\"" + Guid.NewGuid() + "\"}]");
            // Access tokens last 2 seconds, so the 3-second waits in the OAuthV2 test outlast
            // them.
            this.Server = AccountServer.Server.Build(port, users, accessTokenSeconds: 2);
            await this.Server.StartAsync();
            this.Root = new Uri($"http://127.0.0.1:{port}/");
            System.Environment.SetEnvironmentVariable("QUANOTRA_AUTH_URL", this.Root.ToString());
        }

        public async Task DisposeAsync() => await this.Server.DisposeAsync();
    }

    /// <summary>
    /// One class, so the tests that share the token folder run one after the other.
    /// </summary>
    public class AccountServiceTests : IClassFixture<ServerFixture>
    {
        static readonly CancellationToken ct = CancellationToken.None;
        readonly Uri root;

        public AccountServiceTests(ServerFixture fixture)
        {
            this.root = fixture.Root;
        }

        class Configuration : IConfiguration
        {
            public Configuration(AuthType auth) { this.Auth = auth; }
            public AuthType Auth { get; }
            /// <summary>
            /// The auth type is written as its integer enum value inside a one-field JSON object.
            /// </summary>
            public string Serialize() => "{\"Auth\":" + (int)this.Auth + "}";
        }

        [Fact]
        public async Task Libcreact_LogsIn_GetsUser_LogsOut()
        {
            var manager = new Libcreact.AccountManager();
            var service = new RequestsOAuth.AccountService(this.root, Guid.NewGuid(), manager, new Configuration(AuthType.Libcreact));
            // Login uses the credentials saved in the manager: saving a wrong password later makes
            // the same call fail with 401.
            manager.SaveToken("ann@example.com", "pw");

            var user = (Libcreact.User)await service.AccountLogin(ct).GetResult(ct);
            Assert.Equal("Ann", user.Identity.Contact.FullName);
            // The server id is stored keyed by the root URL, and a fresh manager that initializes
            // from storage finds the same id.
            manager.SaveToken(user, this.root.ToString());
            var stored = new Libcreact.AccountManager();
            stored.InitializeAccount();
            Assert.Equal(user.ServerId, stored.Account.ServerIds[this.root.ToString()]);
            Assert.Equal("ann@example.com", ((Libcreact.User)await service.AccountGetter(ct).GetResult(ct)).Identity.UserLogin);
            await service.AccountLogout(ct).GetResult(ct);

            manager.SaveToken("ann@example.com", "wrong");
            var refused = await Assert.ThrowsAsync<RequestException>(() => service.AccountLogin(ct).GetResult(ct));
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
        }

        [Fact]
        public async Task OAuth_LogsIn_KeepsTokens_LogsOut()
        {
            var manager = new OAuth.AccountManager();
            var service = new RequestsOAuth.AccountService(this.root, Guid.NewGuid(), manager, new Configuration(AuthType.OAuthV1));
            manager.SaveToken("ann@example.com", "pw");

            var user = (OAuth.User)await service.AccountLogin(ct).GetResult(ct);
            manager.SaveToken(user, this.root.ToString());
            // A fresh manager rebuilds the header from the stored tokens, including the refresh
            // token and the per-server ids saved above.
            var header = (OAuth.Header)new OAuth.AccountManager().GetHeaderValue();
            Assert.Equal(user.RefreshToken, header.RefreshToken);
            Assert.Equal(user.ServerId, header.ServerIds[this.root.ToString()]);
            Assert.Equal("ann@example.com", ((OAuth.User)await service.AccountGetter(ct).GetResult(ct)).FullName);
            await service.AccountLogout(ct).GetResult(ct);
        }

        [Fact]
        public async Task OAuthV2_LogsIn_RefreshesToken_LogsOut()
        {
            var validator = new TokenValidator();
            var manager = new OAuthV2.AccountManager();
            var service = new RequestsOAuthV2.AccountService(this.root, manager, validator);

            manager.SaveToken("ann@example.com", "wrong");
            await Assert.ThrowsAsync<RequestException>(() => service.AccountLogin(ct).GetResult(ct));

            manager.SaveToken("ann@example.com", "pw");
            var user = (OAuthV2.User)await service.AccountLogin(ct).GetResult(ct);
            // The validator keeps the last token it parsed, whose subject is the login name.
            Assert.Equal("ann@example.com", validator.ParsedToken.Subject);
            manager.SaveToken(user, this.root.ToString());

            // A later start knows no password: once the access token has expired, the refresh token renews it.
            var later = new RequestsOAuthV2.AccountService(this.root, new OAuthV2.AccountManager(), validator);
            // Before expiry, the fresh service returns the stored access token unchanged.
            Assert.Equal(user.AccessToken, ((OAuthV2.User)await later.AccountGetter(ct).GetResult(ct)).AccessToken);
            // Three seconds is longer than the 2-second access-token lifetime set by the fixture.
            await Task.Delay(3000);
            var renewed = (OAuthV2.User)await later.AccountGetter(ct).GetResult(ct);
            Assert.NotEqual(user.AccessToken, renewed.AccessToken);
            Assert.True(await validator.Validate(renewed.AccessToken));

            // Logout cancels the refresh token, which can then renew nothing.
            new OAuthV2.AccountManager().SaveToken(renewed, this.root.ToString());
            await later.AccountLogout(ct).GetResult(ct);
            await Task.Delay(3000);
            // Once the access token has expired, the getter would need the cancelled refresh
            // token, so it throws.
            await Assert.ThrowsAsync<RequestException>(() => later.AccountGetter(ct).GetResult(ct));
        }

        [Fact]
        public async Task TokenValidator_RefusesTamperedToken()
        {
            var validator = new TokenValidator();
            var manager = new OAuthV2.AccountManager();
            manager.SaveToken("ann@example.com", "pw");
            var user = (OAuthV2.User)await new RequestsOAuthV2.AccountService(this.root, manager, validator).AccountLogin(ct).GetResult(ct);
            Assert.True(await validator.Validate(user.AccessToken));

            // A JWT is header.payload.signature in base64url. Only the payload is changed, from
            // ann@ to bob@, and the old signature is kept, so validation must fail.
            var parts = user.AccessToken.Split('.');
            var payload = System.Text.Encoding.UTF8.GetString(Microsoft.AspNetCore.WebUtilities.WebEncoders.Base64UrlDecode(parts[1]));
            var forged = Microsoft.AspNetCore.WebUtilities.WebEncoders.Base64UrlEncode(System.Text.Encoding.UTF8.GetBytes(payload.Replace("ann@", "bob@")));
            Assert.False(await validator.Validate(parts[0] + "." + forged + "." + parts[2]));
            // A string that is not a JWT gives false rather than an exception.
            Assert.False(await validator.Validate("not-a-token"));
        }
    }
}
