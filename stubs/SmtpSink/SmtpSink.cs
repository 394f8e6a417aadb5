// Stand-in for the SMTP server that the mail clients (088 MailClient, 085 MailSender) send to: accepts every message on 127.0.0.1 and writes it to a folder.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Channels;

namespace Stubs;

/// <summary>
/// An SMTP server on 127.0.0.1 (port 0 takes a free one) that accepts every message and writes its
/// text (headers and body) to a file "NNNN.eml" in the folder.
/// </summary>
public sealed class SmtpSink : IDisposable
{
	public SmtpSink(string folder, int port = 0)
	{
		this.Folder = Directory.CreateDirectory(folder).FullName;
		this.listener = new TcpListener(IPAddress.Loopback, port);
		this.listener.Start();
		this.Port = ((IPEndPoint)this.listener.LocalEndpoint).Port;
		_ = Task.Run(this.Serve);
	}

	public int Port { get; }

	public string Folder { get; }

	/// <summary>The text of each message, in the order received.</summary>
	public ChannelReader<string> Messages => this.messages.Reader;

	public static void Main(string[] args)
	{
		if (args.Length != 2)
		{
			Console.Error.WriteLine("SmtpSink <folder> <port>");
			Environment.Exit(1);
		}
		using var sink = new SmtpSink(args[0], int.Parse(args[1]));
		Console.WriteLine($"SmtpSink listening on 127.0.0.1:{sink.Port}, folder {sink.Folder}");
		Thread.Sleep(Timeout.Infinite);
	}

	private async Task Serve()
	{
		while (true)
		{
			TcpClient client;
			try
			{
				client = await this.listener.AcceptTcpClientAsync();
			}
			catch (Exception)
			{
				return; // listener stopped
			}
			_ = Task.Run(() => this.Session(client));
		}
	}

	private async Task Session(TcpClient client)
	{
		using var _ = client;
		using var stream = client.GetStream();
		using var reader = new StreamReader(stream, Encoding.ASCII);
		using var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
		await writer.WriteLineAsync("220 localhost SmtpSink");
		while (await reader.ReadLineAsync() is { } line)
		{
			switch (line.Split(' ')[0].ToUpperInvariant())
			{
				case "DATA":
					await writer.WriteLineAsync("354 end with <CRLF>.<CRLF>");
					var data = new StringBuilder();
					while (await reader.ReadLineAsync() is { } text && text != ".")
					{
						// A leading dot was doubled by the sender.
						data.AppendLine(text.StartsWith("..") ? text[1..] : text);
					}
					var file = Path.Combine(this.Folder, $"{Interlocked.Increment(ref this.count):D4}.eml");
					await File.WriteAllTextAsync(file, data.ToString());
					this.messages.Writer.TryWrite(data.ToString());
					await writer.WriteLineAsync("250 queued as " + Path.GetFileName(file));
					break;
				case "QUIT":
					await writer.WriteLineAsync("221 bye");
					return;
				default:
					await writer.WriteLineAsync("250 ok");
					break;
			}
		}
	}

	public void Dispose() => this.listener.Stop();

	private readonly TcpListener listener;
	private readonly Channel<string> messages = Channel.CreateUnbounded<string>();
	private int count;
}
