/*
 * Checks that an MX lookup moves past a DNS server that gives no answer to the next one in the
 * list and returns the stub's single record.
 */
using System.Net;
using System.Net.Sockets;
using Quanotra.Net.Internal;
using Stubs;
using Xunit;

namespace Quanotra.Net.Tests;

public class DnsLiteTests
{
	[Fact]
	public async Task GetMXRecords_AsksTheNextServerWhenOneRefuses()
	{
		using var dns = new DnsStub(new Dictionary<string, string> { ["good.test"] = "mx.good.test" });
		int closedPort;
		// Binding a UDP client and then disposing it yields a loopback port with nothing
		// listening, which is used as the first server.
		using (var closed = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
		{
			closedPort = ((IPEndPoint)closed.Client.LocalEndPoint!).Port;
		}
		var lite = new DnsLite();
		lite.SetDnsServers("127.0.0.1:" + closedPort, dns.Address);

		var records = await lite.GetMXRecords("good.test");

		Assert.Equal("mx.good.test", Assert.Single(records).Exchange);
	}
}
