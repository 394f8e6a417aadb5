// Example of the auth (001+072), JSON (037), net utilities (085), mail/DNS (088) and bus (006) libraries, against the SmtpSink and DnsStub stand-ins.
using System.Security.Cryptography;
using Quanotra.Auth;
using Quanotra.Bus;
using Quanotra.Bus.Schemas;
using Quanotra.Net;
using Quanotra.Net.Json;
using Quanotra.Net.Json.MigrationStrategies;
using Quanotra.Net.Utilities;

// The same clock instance stamps the credential, the PKCE verifiers, both refresh tokens and the
// bus envelope, and its Now plus RefreshToken.DefaultLifeTimeSeconds gives each token's expiry.
var clock = UnixClock.Instance;
// One temporary folder holds the preferences file, the mail sink's folder and the text files that
// MailSender is pointed at.
var folder = Directory.CreateTempSubdirectory("authnet").FullName;

// 072: a user with a password, a scope per persona and a mail claim that applies to one scope.
static byte[] Hash(string password, string salt) => Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(salt), 100_000, HashAlgorithmName.SHA256, 32);
// Sixteen random bytes are kept as Base64, and Hash decodes them again, so the same salt bytes
// feed PBKDF2 (100,000 SHA-256 rounds, 32-byte output) when the user is built and when the
// password is checked below.
var salt = Convert.ToBase64String(TrulyRandom.GetBytes(16));
// The user has one login credential, persona 1 whose claims carry scope "cresus", and two mail
// claims: one limited to the "cresus" resource scope and one with no scope.
var user = new UserIdentity(Guid.NewGuid(), OptimisticLockVersion.First,
	[UserCredential.FromLogin(clock, "anna@example.com", Password.Create(Convert.FromBase64String(salt), Hash("s3cret!", salt)))],
	[new UserPersona(1, new ScopedClaims([new ScopedClaim(new Claim("scope", "cresus"))]))],
	new ScopedClaims([new ScopedClaim(new Claim("mail", "anna@cresus.test"), new ResourceScopeCollection(ResourceScope.FromScope("cresus"))), new ScopedClaim(new Claim("mail", "anna@mail.test"))]));
var users = new Users(user);

// The lookup passes the login, the scope "cresus" and persona number 1, which are the values the
// user above was built with.
var login = await users.FindUserByLogin("anna@example.com", "cresus", 1);
// The bool that FindCredential returns is ignored here, because the user was created with exactly
// this login.
user.FindCredential("anna@example.com", out var credential);
// PBKDF2 gives the same bytes for the same password, salt and parameters, so re-deriving "s3cret!"
// matches the stored hash and "guess" does not. FixedTimeEquals takes the same time wherever the
// bytes differ.
Console.WriteLine($"password ok: {CryptographicOperations.FixedTimeEquals(Hash("s3cret!", credential.Password.Salt), Convert.FromBase64String(credential.Password.Hash))}, wrong password ok: {CryptographicOperations.FixedTimeEquals(Hash("guess", credential.Password.Salt), Convert.FromBase64String(credential.Password.Hash))}");

// PKCE: the client keeps the verifier and sends its challenge; the token is issued only if they match.
var verifier = Pkce.CreateCodeVerifier(clock);
var challenge = verifier.Challenge;
// The verifier is checked against its own challenge, so the program stops with an exception only
// if Verify rejects that pair.
if (!Pkce.Verify(verifier, challenge))
{
	throw new InvalidOperationException("PKCE mismatch");
}
// The first token goes to the user found by login, expires one default lifetime after the clock's
// current time, and is limited to "cresus".
var token = RefreshToken.Create(clock, login, clock.Now + RefreshToken.DefaultLifeTimeSeconds, ResourceScope.FromScope("cresus"));
// The refresh looks the user up from the first token with the same scope, then issues a second
// token with a fresh expiry.
var refreshed = RefreshToken.Create(clock, await users.FindUserByRefreshToken(token, ResourceScope.FromScope("cresus")), clock.Now + RefreshToken.DefaultLifeTimeSeconds, ResourceScope.FromScope("cresus"));
// The last Verify pairs the first verifier with the challenge of a newly created verifier.
Console.WriteLine($"token {token.TokenId} refreshed as {refreshed.TokenId}, other challenge accepted: {Pkce.Verify(verifier, Pkce.CreateCodeVerifier(clock).Challenge)}");
// Only the first mail claim is limited to "cresus"; "web" matches no scoped mail claim.
Console.WriteLine($"mail for cresus: {user.GetCommonClaim("mail", ResourceScope.FromScope("cresus"))}, for web: {user.GetCommonClaim("mail", ResourceScope.FromScope("web"))}");

// 037: a file saved by an older version still holds "theme"; the type drops it on load, and saves its new form.
var path = Path.Combine(folder, "preferences.json");
// "theme" has no property on Preferences, which stands for a file written in an older form.
File.WriteAllText(path, """{"language":"fr","theme":"dark"}""");
// The factory with "de" is the create path. The file written just above already exists.
var preferences = JsonFilePersistence.LoadOrCreate(path, JsonSupport.Instance, () => new Preferences("de"));
// The language read from the file gets "-CH" appended before Save writes the object back.
preferences.Current.Language += "-CH";
preferences.Save();
Console.WriteLine($"preferences migrated: {File.ReadAllText(path)}");

// 085/088: a notification mail through the SMTP stand-in, and an address checked through the DNS stand-in.
using var smtp = new Stubs.SmtpSink(Path.Combine(folder, "mail"));
using var dns = new Stubs.DnsStub(new Dictionary<string, string> { ["mail.test"] = "mx.mail.test" });
// MailSender gets this folder, and these three files give it the sink's loopback address and port,
// a password, and the recipient.
File.WriteAllText(Path.Combine(folder, "smtp-server.txt"), $"127.0.0.1:{smtp.Port}");
File.WriteAllText(Path.Combine(folder, "gmail-password.txt"), "secret");
// The recipient is the user's mail claim for the "web" scope.
File.WriteAllText(Path.Combine(folder, "gmail-to-auth.txt"), user.GetCommonClaim("mail", ResourceScope.FromScope("web")));
new MailSender(folder).Send("auth", "token", $"refresh token {refreshed.TokenId} issued");
// Single throws unless the sink folder holds exactly one file.
Console.WriteLine($"mail written to {Directory.GetFiles(smtp.Folder).Single()}");
Environment.SetEnvironmentVariable("QUANOTRA_DNS_SERVERS", dns.Address);
Console.WriteLine($"anna@mail.test valid: {await EmailValidator.IsValidEmailAndHost("anna@mail.test")}, anna@nomail.test valid: {await EmailValidator.IsValidEmailAndHost("anna@nomail.test")}");

// 006: an envelope is built, serialised to the JSON sent over the bus, and dispatched to a listener.
var bus = new LocalBus();
// The listener is disposed at the end of the program by the using declaration.
using var listener = new BusEventListener(BusTopics.AuthUserActivities, bus);
listener.OnEvent<UserLoggedIn>(e => Console.WriteLine($"listener received login of {e.Login}"));
// The envelope carries message id 1 and the clock's time. Dispatch prints its serialised form,
// then calls the handler registered above.
bus.Dispatch<UserLoggedIn>(BusTopics.AuthUserActivities, BusEnvelope.CreateTimed(new UserLoggedIn("anna@example.com"), clock, new MessageId(1)));

/// <summary>
/// An in-memory user manager over a fixed array.
/// </summary>
sealed class Users(params UserIdentity[] users) : IReadOnlyUserManager
{
	/// <summary>
	/// When no id matches, FirstOrDefault yields null, which is wrapped in a completed task.
	/// </summary>
	public Task<UserIdentity> TryGetUser(Guid id) => Task.FromResult(users.FirstOrDefault(x => x.Id == id));

	/// <summary>
	/// The first user whose FindCredential succeeds for the login is returned, or null when none
	/// does.
	/// </summary>
	public Task<UserIdentity> TryGetUser(string login) => Task.FromResult(users.FirstOrDefault(x => x.FindCredential(login, out _)));
}

sealed class Preferences(string language) : JsonFilePersistable<Preferences>
{
	public string Language { get; set; } = language;

	/// <summary>
	/// The state reported is the language string alone.
	/// </summary>
	public override object GetState() => this.Language;

	public static IMigrationStrategy GetMigrationStrategy() => MigrationStrategyProvider.Resolve<IgnoreUnknownPropsMigrationStrategy>();
}

[SchemaSubject("user-logged-in")]
sealed record UserLoggedIn(string Login);

/// <summary>An in-process bus: serialises each envelope, then hands it to the subscribed handlers.</summary>
sealed class LocalBus : IBusConsumer, IBusEnvelopeSerializer
{
	/// <summary>
	/// Handlers are stored as untyped delegates with their topic. Dispatch casts them back to the
	/// TEvent it is called with, so dispatching a different event type on a topic throws
	/// InvalidCastException.
	/// </summary>
	private readonly List<(BusTopic Topic, Delegate Handler)> handlers = [];

	/// <summary>
	/// Start positions are ignored: this bus keeps no history to resume from.
	/// </summary>
	public void ConfigureStartMessageId(BusTopic topic, MessageId messageId) { }

	public IDisposable Subscribe<TEvent>(BusTopic topic, Func<TimedBusEnvelope<TEvent>, CancellationToken, ValueTask> handler)
		where TEvent : class, IEquatable<TEvent>
	{
		this.handlers.Add((topic, handler));
		return new CancellationTokenSource();
	}

	/// <summary>
	/// This method always succeeds. Only the message is serialised, with JsonSupport's options, and
	/// the schema id is fixed at 1.
	/// </summary>
	public bool TryToData(BusTopic busTopic, UnixSeconds time, BusEnvelope envelope, out BusEnvelopeData data)
	{
		var json = System.Text.Json.JsonSerializer.Serialize(((IBusEnvelope)envelope).Message, JsonSupport.Instance.SerializerOptions);
		data = new BusEnvelopeData(time, new SchemaId(1), envelope.MessageId, envelope.GetMessageType().GetSubject(), json);
		return true;
	}

	public void Dispatch<TEvent>(BusTopic topic, TimedBusEnvelope envelope) where TEvent : class, IEquatable<TEvent>
	{
		// The converted data is only printed. Handlers receive the original envelope, not one
		// rebuilt from the JSON.
		this.TryToData(topic, envelope, out var data);
		Console.WriteLine($"bus {topic}: #{data.MessageId.Value} {data.Subject} {data.Json}");
		// Handlers on the topic run in subscription order. Each ValueTask they return is discarded
		// without being awaited.
		foreach (var (_, handler) in this.handlers.Where(x => x.Topic == topic))
		{
			((Func<TimedBusEnvelope<TEvent>, CancellationToken, ValueTask>)handler)(new TimedBusEnvelope<TEvent>(envelope.Time, envelope.Envelope.AsType<TEvent>()), default);
		}
	}
}
