// Stand-in for the sign-in servers (sync server account routes, OAuth V2 auth service, its JWK, the synchro login's token endpoint): a small HTTP service on 127.0.0.1 with users from a file.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace AccountServer
{
	public class User
	{
		public string Name { get; set; }
		public string Password { get; set; }
		public string FullName { get; set; }
		public Guid ServerId { get; set; }
	}

	/// <summary>
	/// Account routes of the sync server (sync/v1/account/, account/user, account/logout) check the
	/// name and password the client sends (Authorization header, or x-quanotra-sync-account for OAuth);
	/// OAuth V2 routes (auth/v2/user/authenticate, token/refresh, token/cancel) hand out RS512 access
	/// tokens signed with a key made at start, published at auth/v2/keys/jwk, and refresh tokens kept
	/// in memory; connect/token signs in the synchro login (016/031) with the password grant and
	/// answers the same tokens. Start: dotnet AccountServer.dll --port=5000 --users=users.json
	/// (the client finds it through QUANOTRA_AUTH_URL=http://127.0.0.1:5000/).
	/// </summary>
	public static class Server
	{
		public static void Main(string[] args)
		{
			var configuration = new ConfigurationBuilder().AddCommandLine(args).Build();
			Build(int.Parse(configuration["port"] ?? "5000"), configuration["users"] ?? Path.Combine(AppContext.BaseDirectory, "users.json"),
				int.Parse(configuration["access-token-seconds"] ?? "300")).Run();
		}

		public static WebApplication Build(int port, string usersFile, int accessTokenSeconds = 300, string issuer = "issuer.example", string audience = "audience.example")
		{
			var builder = WebApplication.CreateSlimBuilder();
			builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
			builder.Logging.ClearProviders();
			var app = builder.Build();
			Map(app, usersFile, accessTokenSeconds, issuer, audience);
			return app;
		}

		/// <summary>
		/// Adds the routes to a server, e.g. to the bucket server, which has the same root.
		/// </summary>
		public static void Map(WebApplication app, string usersFile, int accessTokenSeconds = 300, string issuer = "issuer.example", string audience = "audience.example")
		{
			var users = JsonSerializer.Deserialize<User[]>(File.ReadAllText(usersFile));
			var refreshTokens = new ConcurrentDictionary<string, User>();
			var rsa = RSA.Create(2048);
			var keyId = Guid.NewGuid();

			User Find(string name, string password) => users.FirstOrDefault(u => u.Name == name && u.Password == password);

			// The legacy schemes send {"Name","Password",...} as Base64 JSON.
			User Check(HttpRequest request, out bool oauth)
			{
				oauth = request.Headers.ContainsKey("x-quanotra-sync-account");
				var header = oauth ? request.Headers["x-quanotra-sync-account"].ToString() : request.Headers.Authorization.ToString();
				try
				{
					var credential = JsonDocument.Parse(Convert.FromBase64String(header)).RootElement;
					return Find(credential.GetProperty("Name").GetString(), credential.GetProperty("Password").GetString());
				}
				catch (Exception e) when (e is FormatException or JsonException or KeyNotFoundException or InvalidOperationException)
				{
					return null;
				}
			}

			IResult Account(HttpRequest request)
			{
				var user = Check(request, out var oauth);
				if (user == null)
				{
					return Results.Text("Wrong user name or password", statusCode: 401);
				}
				if (oauth)
				{
					var refreshToken = Guid.NewGuid().ToString("N");
					refreshTokens[refreshToken] = user;
					return Results.Json(new { FullName = user.Name, user.ServerId, RefreshToken = refreshToken, AccessToken = Guid.NewGuid().ToString("N") });
				}
				return Results.Json(new { user.ServerId, Identity = new { UserLogin = user.Name, Contact = new { user.FullName } } });
			}

			IResult Tokens(User user, string nonce)
			{
				var refreshToken = Guid.NewGuid().ToString("N");
				refreshTokens[refreshToken] = user;
				var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				string Encode(object value) => WebEncoders.Base64UrlEncode(JsonSerializer.SerializeToUtf8Bytes(value));
				var signed = Encode(new { alg = "RS512", typ = "JWT", kid = keyId.ToString() }) + "." + Encode(new
				{
					iss = issuer, aud = audience, sub = user.Name, iat = now, nbf = now, exp = now + accessTokenSeconds,
					jti = Guid.NewGuid().ToString("N"), scope = "sync", nonce,
				});
				var signature = rsa.SignData(Encoding.ASCII.GetBytes(signed), HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1);
				return Results.Json(new { refresh_token = refreshToken, access_token = signed + "." + WebEncoders.Base64UrlEncode(signature) });
			}

			app.MapGet("/sync/v1/account/", Account);
			app.MapGet("/sync/v1/account/user", Account);
			app.MapGet("/sync/v1/account/logout", (HttpRequest request) => Check(request, out _) == null ? Results.Text("Not logged in", statusCode: 401) : Results.Ok());

			app.MapGet("/auth/v2/user/authenticate/{userId}", (string userId, string nonce, HttpRequest request) =>
			{
				var user = Find(userId, request.Headers["Client-Secret"].ToString());
				return user == null ? Results.Text("Wrong user name or password", statusCode: 401) : Tokens(user, nonce);
			});
			app.MapGet("/auth/v2/token/refresh/{refreshToken}", (string refreshToken, string nonce) =>
				refreshTokens.TryRemove(refreshToken, out var user) ? Tokens(user, nonce) : Results.Text("Unknown refresh token", statusCode: 401));
			app.MapGet("/auth/v2/token/cancel/{refreshToken}", (string refreshToken) =>
				refreshTokens.TryRemove(refreshToken, out _) ? Results.Ok() : Results.NotFound());
			app.MapPost("/connect/token", async (HttpRequest request) =>
			{
				var form = await request.ReadFormAsync();
				var user = form["grant_type"] == "password" ? Find(form["username"], form["password"]) : null;
				return user == null ? Results.Json(new { error = "invalid_grant" }, statusCode: 400) : Tokens(user, null);
			});
			app.MapGet("/auth/v2/keys/jwk", () =>
			{
				var key = rsa.ExportParameters(false);
				return Results.Json(new { keys = new[] { new { kty = "RSA", kid = keyId.ToString(), use = "sig", alg = "RS512", n = WebEncoders.Base64UrlEncode(key.Modulus), e = WebEncoders.Base64UrlEncode(key.Exponent) } } });
			});
		}
	}
}
