// Stand-in for the public DNS server that 088 DnsMailResolver asks: answers MX queries on 127.0.0.1 from a small table.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Stubs;

/// <summary>
/// A DNS server on UDP 127.0.0.1 (port 0 takes a free one) that answers MX queries from a table of
/// domain names and their mail hosts; other names get an answer with no record.
/// </summary>
public sealed class DnsStub : IDisposable
{
	public DnsStub(IReadOnlyDictionary<string, string> mailHosts, int port = 0)
	{
		this.mailHosts = mailHosts;
		this.client = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
		this.Address = "127.0.0.1:" + ((IPEndPoint)this.client.Client.LocalEndPoint).Port;
		_ = Task.Run(this.Serve);
	}

	/// <summary>"127.0.0.1:port", the form that QUANOTRA_DNS_SERVERS takes.</summary>
	public string Address { get; }

	/// <summary>The table file holds one "domain mailhost" pair a line.</summary>
	public static void Main(string[] args)
	{
		if (args.Length != 2)
		{
			Console.Error.WriteLine("DnsStub <table file> <port>");
			Environment.Exit(1);
		}
		var table = File.ReadAllLines(args[0])
			.Select(x => x.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			.Where(x => x.Length == 2)
			.ToDictionary(x => x[0], x => x[1], StringComparer.OrdinalIgnoreCase);
		using var stub = new DnsStub(table, int.Parse(args[1]));
		Console.WriteLine($"DnsStub answering on {stub.Address}");
		Thread.Sleep(Timeout.Infinite);
	}

	private async Task Serve()
	{
		while (true)
		{
			UdpReceiveResult request;
			try
			{
				request = await this.client.ReceiveAsync();
			}
			catch (Exception)
			{
				return; // closed
			}
			var answer = this.Answer(request.Buffer);
			await this.client.SendAsync(answer, answer.Length, request.RemoteEndPoint);
		}
	}

	private byte[] Answer(byte[] query)
	{
		var labels = new List<string>();
		var position = 12;
		while (query[position] != 0)
		{
			labels.Add(Encoding.ASCII.GetString(query, position + 1, query[position]));
			position += query[position] + 1;
		}
		var question = query[12..(position + 5)];
		var type = (query[position + 1] << 8) | query[position + 2];
		// Same id, response with recursion available, one question and no answer yet.
		var answer = new List<byte>(query[..2]) { 0x81, 0x80, 0, 1, 0, 0, 0, 0, 0, 0 };
		answer.AddRange(question);
		if (type == MxType && this.mailHosts.TryGetValue(string.Join('.', labels), out var host))
		{
			answer[7] = 1;
			var exchange = host.Split('.').SelectMany(x => new[] { (byte)x.Length }.Concat(Encoding.ASCII.GetBytes(x))).Append((byte)0).ToArray();
			// Name pointer to the question, type MX, class IN, TTL 60, data length, preference 10.
			answer.AddRange([0xc0, 12, 0, MxType, 0, 1, 0, 0, 0, 60, 0, (byte)(exchange.Length + 2), 0, 10]);
			answer.AddRange(exchange);
		}
		return answer.ToArray();
	}

	public void Dispose() => this.client.Dispose();

	private const byte MxType = 15;
	private readonly IReadOnlyDictionary<string, string> mailHosts;
	private readonly UdpClient client;
}
