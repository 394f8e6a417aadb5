/*
 * Exercises the network helpers one test at a time against local endpoints: an in-memory
 * configuration for service URLs, a delegate in place of the HTTP send, a loopback HTTP listener
 * with a temporary cache folder, an SMTP sink fed by files in a temporary folder, and a DNS stub
 * reached through an environment variable. Each test builds its own objects, so the only state
 * shared between tests is that environment variable, which stays set after the email test.
 */
using System.Net;
using System.Net.Sockets;
using Microsoft.Extensions.Configuration;
using Stubs;
using Quanotra.Net.Utilities;
using Xunit;

namespace Quanotra.Net.Json.Tests;

public class NetUtilitiesTests
{
	/// <summary>
	/// Turns key/value tuples into an IConfiguration; colon-separated keys such as
	/// services:orders:url become nested sections.
	/// </summary>
	private static IConfiguration Configuration(params (string Key, string Value)[] values) =>
		new ConfigurationBuilder().AddInMemoryCollection(values.Select(x => KeyValuePair.Create(x.Key, x.Value))).Build();

	[Fact]
	public void ApiProvider_TakesServiceUrlsFromConfiguration()
	{
		var provider = new ApiProvider(Configuration(("services:orders:url", "http://127.0.0.1:1/orders"), ("services:orders:url-v2", "http://127.0.0.1:2/")));

		// The test expects the configured base to gain a trailing slash for v1 (…/orders becomes
		// …/orders/) and the v2 key to carry the -v2 suffix. It also expects a service name
		// differing only in case to throw ArgumentException, and an unconfigured service to throw
		// InvalidOperationException.
		Assert.Equal("http://127.0.0.1:1/orders/", provider.GetServerBaseUrl("orders", "v1").AbsoluteUri);
		Assert.Equal("http://127.0.0.1:2/", provider.GetServerBaseUrl("orders", "v2").AbsoluteUri);
		Assert.Throws<ArgumentException>(() => provider.GetServerBaseUrl("Orders", "v1"));
		Assert.Throws<InvalidOperationException>(() => provider.GetServerBaseUrl("bills", "v1"));
	}

	[Fact]
	public async Task RetryPolicy_RetriesServerErrorsButNotNotFound()
	{
		var provider = new ApiProvider("http://127.0.0.1/");
		var codes = new Queue<HttpStatusCode>([HttpStatusCode.InternalServerError, HttpStatusCode.OK]);
		var calls = 0;

		// The queue answers 500 and then 200, so the policy must call twice; a third call would
		// empty the queue and throw. The 404 delegate must be called once, which gives the
		// expected total of 3.
		var response = await provider.RetryPolicy((_, _) => { calls++; return Task.FromResult(new HttpResponseMessage(codes.Dequeue())); }, default);
		var notFound = await provider.RetryPolicy((_, _) => { calls++; return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound)); }, default);

		Assert.Equal(HttpStatusCode.OK, response.StatusCode);
		Assert.Equal(HttpStatusCode.NotFound, notFound.StatusCode);
		Assert.Equal(3, calls);
	}

	[Fact]
	public async Task HttpCache_ServesFreshCopiesAndFallsBackToDiskWhenServerIsGone()
	{
		// A listener bound to port 0 gets a free port from the system. It is stopped at once so
		// that HttpListener, which needs an explicit port in its prefix, can take that port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		var uri = new Uri($"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/data");
		probe.Stop();
		var hits = 0;
		var server = new HttpListener();
		server.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
		server.Start();
		// Each request gets a new body (v1, v2, and so on), so the text returned shows how many
		// times the server was reached.
		_ = Task.Run(async () =>
		{
			while (server.IsListening)
			{
				var context = await server.GetContextAsync();
				var body = System.Text.Encoding.UTF8.GetBytes("v" + ++hits);
				await context.Response.OutputStream.WriteAsync(body);
				context.Response.Close();
			}
		});
		var path = Directory.CreateTempSubdirectory().FullName;
		var cache = HttpCache.Create(path);

		// Both UseCache fetches read v1, so the second is served without a request; BypassCache
		// then reaches the server and gets v2.
		Assert.Equal("v1", System.Text.Encoding.UTF8.GetString((await cache.Fetch(uri, HttpCacheFetchMode.UseCache)).Span));
		Assert.Equal("v1", System.Text.Encoding.UTF8.GetString((await cache.Fetch(uri, HttpCacheFetchMode.UseCache)).Span));
		Assert.Equal("v2", System.Text.Encoding.UTF8.GetString((await cache.Fetch(uri, HttpCacheFetchMode.BypassCache)).Span));
		server.Close();
		// With the server closed, a new cache over the same folder still returns v2, so the last
		// response was kept on disk and is used when the server cannot be reached.
		Assert.Equal("v2", System.Text.Encoding.UTF8.GetString((await HttpCache.Create(path).Fetch(uri, HttpCacheFetchMode.BypassCache)).Span));
	}

	[Fact]
	public async Task MailTopicSender_SendsToTheRecipientsOfTheSource()
	{
		var folder = Directory.CreateTempSubdirectory().FullName;
		using var smtp = new SmtpSink(Path.Combine(folder, "mail"));
		File.WriteAllText(Path.Combine(folder, "smtp-server.txt"), $"127.0.0.1:{smtp.Port}");
		File.WriteAllText(Path.Combine(folder, "gmail-password.txt"), "secret\n");
		File.WriteAllLines(Path.Combine(folder, "gmail-to-billing.txt"), ["ops@example.com", "", " cfo@example.com "]);

		// The sender reads the server address from smtp-server.txt and the recipients from the
		// file named after the topic. The expected To line shows the empty line skipped and the
		// surrounding spaces trimmed.
		new MailTopicSender(new Root(folder)).Send("billing", "failed", "3 invoices failed");

		// Messages is read as a channel; WaitAsync turns a mail that never arrives into a
		// TimeoutException after ten seconds instead of a hung test.
		var message = await smtp.Messages.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));
		Assert.Contains("To: ops@example.com, cfo@example.com", message);
		Assert.Contains("Subject: billing failed", message);
		Assert.Contains("3 invoices failed", message);
		// With no recipients file for the topic other, sending throws FileNotFoundException.
		Assert.Throws<FileNotFoundException>(() => new MailSender(folder).Send("other", "t", "x"));
	}

	[Fact]
	public async Task EmailValidator_ChecksSyntaxThenTheMxRecordOfTheHost()
	{
		using var dns = new DnsStub(new Dictionary<string, string> { ["good.test"] = "mx.good.test" });
		// Points the validator's MX lookups at the stub, which knows only good.test.
		Environment.SetEnvironmentVariable("QUANOTRA_DNS_SERVERS", dns.Address);

		Assert.True(await EmailValidator.IsValidEmailAndHost("anna@good.test"));
		Assert.False(await EmailValidator.IsValidEmailAndHost("anna@bad.test"));
		Assert.False(await EmailValidator.IsValidEmailAndHost("anna.good.test"));
		// An address passes only with valid syntax and an MX record for its host. The expected
		// list leaves out the good address and puts the invalid ones in alphabetical order, not
		// input order.
		Assert.Equal(["anna@bad.test", "not an address"], await EmailValidator.GetInvalidEmails(["not an address", "anna@good.test", "anna@bad.test"]));
	}

	[Fact]
	public void LanguageValidator_AppliesTheValidationRule()
	{
		// Codes are case-sensitive, and AcceptEmpty admits an empty string but not null. Verify
		// still throws FormatException for an unknown code even when null and empty are accepted.
		Assert.True(LanguageValidator.IsValid("fr"));
		Assert.False(LanguageValidator.IsValid("FR"));
		Assert.True(LanguageValidator.IsValid("", ValidationRule.AcceptEmpty));
		Assert.False(LanguageValidator.IsValid(null, ValidationRule.AcceptEmpty));
		Assert.Throws<FormatException>(() => LanguageValidator.Verify("xx", ValidationRule.AcceptNullOrEmpty));
	}

	[Fact]
	public void IslandPersistence_NeverExpiresOrExpiresAfterItsDelay()
	{
		var never = IslandPersistence.New(Expiration.Never);
		var minute = IslandPersistence.New(Expiration.Minute, UnixClock.Instance);

		// Never does not expire even at UnixSeconds.Infinite. A one-minute persistence made now is
		// live now and expired two minutes later. An expiring kind built with UnixSeconds.Empty as
		// its start is refused.
		Assert.False(never.HasExpired(UnixSeconds.Infinite));
		Assert.False(minute.HasExpired(UnixClock.Instance));
		Assert.True(minute.HasExpired(UnixClock.Instance.Now + TimeSpan.FromMinutes(2)));
		Assert.Throws<ArgumentException>(() => new IslandPersistence(Expiration.Hour, UnixSeconds.Empty));
	}

	[Fact]
	public void IslandCollection_KeepsTheStoredIslandWhenAnotherIsRemoved()
	{
		var island = new Island("a", "Alpha", "ann", IslandPersistence.New(Expiration.Never));
		var islands = new IslandCollection([island]);

		// An equal but distinct Island is refused with ArgumentException and the stored instance
		// stays in place, so removal accepts only the very instance that is stored.
		Assert.Throws<ArgumentException>(() => islands.TryRemove(new Island("a", "Alpha", "ann", IslandPersistence.New(Expiration.Never))));

		Assert.Same(island, islands.Find("a"));
		Assert.True(islands.TryRemove(island));
	}

	[Fact]
	public void MalformedNames_AreAnsweredWithoutThrowing()
	{
		// Both calls must answer odd input rather than throw. ToWords splits at the underscore and
		// keeps the run of capitals together.
		Assert.False(Base64UrlConverter.IsValidEncodedGuid("AAAA", null));
		Assert.Equal(["ABC", "d"], LanguageSyntax.ToWords("ABC_d"));
	}
}
