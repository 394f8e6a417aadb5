using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Quanotra.Tests;

/// <summary>
/// An SMTP listener on 127.0.0.1 that accepts every message and keeps its DATA text.
/// </summary>
public sealed class LocalSmtpServer : IDisposable
{
	public LocalSmtpServer()
	{
		this.listener = new TcpListener(IPAddress.Loopback, 0);
		this.listener.Start();
		this.Port = ((IPEndPoint)this.listener.LocalEndpoint).Port;
		this.Message = Task.Run(this.ReceiveOne);
	}

	public int Port { get; }

	public Task<string> Message { get; }

	private async Task<string> ReceiveOne()
	{
		using var client = await this.listener.AcceptTcpClientAsync();
		using var stream = client.GetStream();
		using var reader = new StreamReader(stream, Encoding.ASCII);
		using var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
		var data = new StringBuilder();
		await writer.WriteLineAsync("220 localhost");
		while (await reader.ReadLineAsync() is { } line)
		{
			var command = line.Split(' ')[0].ToUpperInvariant();
			if (command == "DATA")
			{
				await writer.WriteLineAsync("354 go on");
				while (await reader.ReadLineAsync() is { } text && text != ".")
				{
					data.AppendLine(text);
				}
				await writer.WriteLineAsync("250 ok");
				return data.ToString();
			}
			await writer.WriteLineAsync("250 ok");
		}
		return data.ToString();
	}

	public void Dispose() => this.listener.Stop();

	private readonly TcpListener listener;
}

/// <summary>
/// A DNS server on 127.0.0.1 that answers MX queries from a table of domain names and mail hosts.
/// </summary>
public sealed class LocalDnsServer : IDisposable
{
	public LocalDnsServer(Dictionary<string, string> mailHosts)
	{
		this.mailHosts = mailHosts;
		this.client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
		this.Address = "127.0.0.1:" + ((IPEndPoint)this.client.Client.LocalEndPoint!).Port;
		_ = Task.Run(this.Serve);
	}

	public string Address { get; }

	private async Task Serve()
	{
		while (true)
		{
			var request = await this.client.ReceiveAsync();
			var query = request.Buffer;
			var labels = new List<string>();
			var position = 12;
			while (query[position] != 0)
			{
				labels.Add(Encoding.ASCII.GetString(query, position + 1, query[position]));
				position += query[position] + 1;
			}
			var question = query[12..(position + 5)];
			var answer = new List<byte>(query[..2]) { 0x81, 0x80, 0, 1, 0, 0, 0, 0, 0, 0 };
			answer.AddRange(question);
			if (this.mailHosts.TryGetValue(string.Join('.', labels), out var host))
			{
				answer[7] = 1;
				var exchange = host.Split('.').SelectMany(x => new[] { (byte)x.Length }.Concat(Encoding.ASCII.GetBytes(x))).Append((byte)0).ToArray();
				answer.AddRange(new byte[] { 0xc0, 12, 0, 15, 0, 1, 0, 0, 0, 60, 0, (byte)(exchange.Length + 2), 0, 10 });
				answer.AddRange(exchange);
			}
			await this.client.SendAsync(answer.ToArray(), answer.Count, request.RemoteEndPoint);
		}
	}

	public void Dispose() => this.client.Dispose();

	private readonly Dictionary<string, string> mailHosts;
	private readonly UdpClient client;
}
