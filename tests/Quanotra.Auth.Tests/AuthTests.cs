/*
 * Unit tests of the authentication model, run against a clock frozen at Unix second 1,700,000,000
 * and an in-memory user manager. They cover PKCE challenges, credential policies, refresh tokens,
 * scoped claims, JSON round trips and RS512-signed JWTs checked against a generated JWK set.
 * CreateUser builds one user with one login and one persona (id 1) whose scope claim is the
 * argument and whose refresh-token type is unique. The user also has two mail claims, one limited
 * to the Cresus scope and one unscoped.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Quanotra.Auth.JsonConverters;
using Quanotra.Auth.Policies;
using Quanotra.Net.Json;
using Quanotra.Net.Utilities;
using Quanotra.Net.Utilities.Exceptions;
using Xunit;

namespace Quanotra.Auth.Tests;

public class AuthTests
{
	/// <summary>
	/// A clock frozen at the given time; tests move time by building a new Clock.
	/// </summary>
	private sealed class Clock(UnixSeconds now) : IUnixClock
	{
		public UnixSeconds Now { get; } = now;
	}

	private sealed class Users(params UserIdentity[] users) : IReadOnlyUserManager
	{
		/// <summary>
		/// Both lookups give null when nothing matches; GetUserIdentity turns that into
		/// NotFoundException, as the refresh-token test shows.
		/// </summary>
		public Task<UserIdentity> TryGetUser(Guid id) => Task.FromResult(users.FirstOrDefault(x => x.Id == id));

		public Task<UserIdentity> TryGetUser(string login) => Task.FromResult(users.FirstOrDefault(x => x.FindCredential(login, out _)));
	}

	private static readonly IUnixClock Now = new Clock(UnixSeconds.FromSeconds(1_700_000_000));

	private static UserIdentity CreateUser(string scope) => new UserIdentity(
		Guid.NewGuid(), OptimisticLockVersion.First,
		[UserCredential.FromLogin(Now, "anna@example.com")],
		[new UserPersona(1, new ScopedClaims([new ScopedClaim(new Claim("scope", scope)), new ScopedClaim(new Claim("persona.rttype", "unique"))]))],
		new ScopedClaims([new ScopedClaim(new Claim("mail", "anna@cresus.test"), new ResourceScopeCollection(ResourceScope.FromScope(ScopeNames.Cresus))), new ScopedClaim(new Claim("mail", "anna@web.test"))]));

	[Fact]
	public void Pkce_VerifiesOnlyTheMatchingChallenge()
	{
		var verifier = Pkce.CreateCodeVerifier(Now);

		Assert.True(Pkce.ValidateLength(verifier.Verifier));
		Assert.True(Pkce.Verify(verifier, verifier.Challenge));
		// A second verifier has its own challenge, which the first one rejects.
		Assert.False(Pkce.Verify(verifier, Pkce.CreateCodeVerifier(Now).Challenge));
	}

	[Fact]
	public void Policies_DisableRegistrationAndExpirePasswordResets()
	{
		var reset = PasswordResetPolicy.Create(Now);
		var registration = UserRegistrationPolicy.Create(Now);
		var credential = UserCredential.FromLogin(Now, "anna@example.com");

		// With a registration policy the credential is disabled; with a password-reset policy it
		// stays enabled.
		Assert.False(credential.WithPolicy(registration).IsEnabled(Now));
		Assert.True(credential.WithPolicy(reset).IsEnabled(Now));
		// The reset challenge is accepted 59 minutes later and refused at 61, so it expires
		// between the two.
		Assert.True(reset.VerifyChallenge(new Clock(Now.Now + TimeSpan.FromMinutes(59)), reset.GetChallenge()));
		Assert.False(reset.VerifyChallenge(new Clock(Now.Now + TimeSpan.FromMinutes(61)), reset.GetChallenge()));
		// An expiration time equal to now already disables the credential.
		Assert.False(credential.WithExpirationTime(Now.Now).IsEnabled(Now));
	}

	[Fact]
	public void CredentialPolicy_IsStoredWithItsRuntimeTypeId()
	{
		var settings = new Newtonsoft.Json.JsonSerializerSettings { Converters = { new UserCredentialPolicyConverter() } };
		var credential = UserCredential.FromLogin(Now, "anna@example.com").WithPolicy(PasswordResetPolicy.Create(Now));

		var json = Newtonsoft.Json.JsonConvert.SerializeObject(credential.Policy, settings);
		// Read back through the interface, the policy must come out as a PasswordResetPolicy with
		// the same challenge.
		var policy = Newtonsoft.Json.JsonConvert.DeserializeObject<IUserCredentialPolicy>(json, settings);

		Assert.Equal(((PasswordResetPolicy)credential.Policy).GetChallenge(), Assert.IsType<PasswordResetPolicy>(policy).GetChallenge());
	}

	[Fact]
	public async Task RefreshToken_IsIssuedForTheScopeOfThePersona()
	{
		var user = CreateUser("cresus login");
		// The persona scope 'cresus login' contains 'cresus', so persona 1 is found for that
		// scope.
		var login = await new Users(user).FindUserByLogin("anna@example.com", "cresus", 1);

		var token = RefreshToken.Create(Now, login, Now.Now + RefreshToken.DefaultLifeTimeSeconds, ResourceScope.FromScope("cresus"));
		// The thumbprint carries both the user id and the token id, read back here.
		token.GetThumbprint().GetLoginAndTokenId(out var userId, out var tokenId);

		Assert.Equal((user.Id, token.TokenId), (userId, tokenId));
		Assert.Equal(RefreshTokenType.Unique, login.GetRefreshTokenType());
		Assert.False(token.AboutToExpire(Now));
		// With the default lifetime counted from now, the token is not about to expire at once,
		// but it is 20 days later.
		Assert.True(token.AboutToExpire(new Clock(Now.Now + TimeSpan.FromDays(20))));
		// The login was found for 'cresus', so a token for 'web' is refused with InvalidScope.
		var error = Assert.Throws<AuthorizationException>(() => RefreshToken.Create(Now, login, Now.Now, ResourceScope.FromScope("web")));
		Assert.Equal(AuthorizationError.InvalidScope, error.Error);
		Assert.Null(await new Users(user).FindUserByLogin("anna@example.com", "web", 1));
		await Assert.ThrowsAsync<NotFoundException>(() => new Users(user).GetUserIdentity(Guid.NewGuid()));
	}

	[Fact]
	public void ScopedClaims_ApplyOnlyInsideTheirFilterAndSurviveJson()
	{
		var user = CreateUser("cresus");
		// A round trip through the shared System.Text.Json options must keep every claim with its
		// scope.
		var json = JsonSerializer.Serialize(user.CommonClaims, JsonSupport.Instance.SerializerOptions);
		var claims = JsonSerializer.Deserialize<ScopedClaims>(json, JsonSupport.Instance.DeserializerOptions);

		Assert.Equal(user.CommonClaims.Select(x => x.ToString()), claims.Select(x => x.ToString()));
		// A scope containing the Cresus scope picks the scoped mail; for 'web' only the unscoped
		// mail applies.
		Assert.Equal("anna@cresus.test", user.GetCommonClaim("mail", ResourceScope.FromScope("cresus login")));
		Assert.Equal("anna@web.test", user.GetCommonClaim("mail", ResourceScope.FromScope("web")));
		// The common claims hold no persona.rttype, and the type comes out Shared; an unknown
		// value such as 'forever' throws.
		Assert.Equal(RefreshTokenType.Shared, claims.GetRefreshTokenType());
		Assert.Throws<ArgumentException>(() => new ScopedClaims([new ScopedClaim(new Claim("persona.rttype", "forever"))]).GetRefreshTokenType());
	}

	[Fact]
	public void WebToken_IsReadAndCheckedAgainstTheServerJwk()
	{
		using var rsa = RSA.Create(2048);
		var parameters = rsa.ExportParameters(false);
		// A one-key JWK set with a random kid and the public modulus and exponent in base64url.
		var jwks = JsonSerializer.Serialize(new { keys = new[] { new { kty = "RSA", kid = Guid.NewGuid().ToString(), n = Base64UrlConverter.Encode(parameters.Modulus), e = Base64UrlConverter.Encode(parameters.Exponent) } } });
		string Sign(object payload)
		{
			// Header and payload are base64url JSON joined by a dot; the signature is RSA PKCS#1
			// with SHA-512 over the ASCII bytes of that text, as RS512 specifies.
			var body = Base64UrlConverter.Encode("""{"alg":"RS512","typ":"JWT"}""") + "." + Base64UrlConverter.Encode(JsonSerializer.Serialize(payload));
			return body + "." + Base64UrlConverter.Encode(rsa.SignData(Encoding.ASCII.GetBytes(body), HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1));
		}
		// The token expires 300 seconds after the frozen now.
		var jwt = Sign(new { iss = "issuer.example", aud = "audience.example", sub = "uid.x", exp = Now.Now.Seconds + 300, scope = "cresus" });

		Assert.True(WebKeyFactory.TryParse(jwks, out var key, out _));
		Assert.True(WebTokenFactory.TryParse(key.ToRSA(), jwt, out var token, out _));
		Assert.Equal("uid.x", token.Subject);
		Assert.Equal(Now.Now + TimeSpan.FromSeconds(300), token.ExpirationTime);
		Assert.True(ResourceScope.FromScope(token).ContainsToken("cresus"));
		Assert.True(JwtReader.Parse(jwt).CheckValidity("issuer.example", "audience.example", key.CreateJwk(), Now));
		// Six minutes later the 5-minute token has expired, so the check fails.
		Assert.False(JwtReader.Parse(jwt).CheckValidity("issuer.example", "audience.example", key.CreateJwk(), new Clock(Now.Now + TimeSpan.FromMinutes(6))));
		// Replacing the last four signature characters breaks the signature: parsing fails and
		// reports an error.
		Assert.False(WebTokenFactory.TryParse(key.ToRSA(), jwt[..^4] + "AAAA", out _, out var error));
		Assert.NotNull(error);
	}

	[Fact]
	public void Filter_WithoutPersonaIdKeepsThePersonaeOfTheScope()
	{
		var user = CreateUser("cresus");

		// Persona id 0 keeps every persona of the scope, an explicit id 1 keeps that persona, and
		// a scope the user lacks gives null.
		Assert.Equal([1], user.Filter(ResourceScope.FromScope("cresus"), 0).Personae.Select(p => p.Id));
		Assert.Equal([1], user.Filter(ResourceScope.FromScope("cresus"), 1).Personae.Select(p => p.Id));
		Assert.Null(user.Filter(ResourceScope.FromScope("web"), 0));
	}

	[Fact]
	public void ScopedClaimCollection_KeepsTheScopeOfAnEmptyValueAndHashesByContent()
	{
		var settings = new Newtonsoft.Json.JsonSerializerSettings { Converters = { new ScopedClaimCollectionNewtonsoftJsonConverter() } };
		// An empty claim value must keep its scope through the Newtonsoft round trip.
		var claims = new ScopedClaimCollection(new ScopedClaim(new Claim("mail", ""), new ResourceScopeCollection(ResourceScope.FromScope("cresus"))));

		var read = Newtonsoft.Json.JsonConvert.DeserializeObject<ScopedClaimCollection>(Newtonsoft.Json.JsonConvert.SerializeObject(claims, settings), settings);

		Assert.Equal(claims.ToString(), read.ToString());
		// Two collections built from the same claim count as one set element, so equality and hash
		// code follow the content.
		Assert.Single(new HashSet<ScopedClaimCollection> { new(claims.Claims[0]), new(claims.Claims[0]) });
	}
}
