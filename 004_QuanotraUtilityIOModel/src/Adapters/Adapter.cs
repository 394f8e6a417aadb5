using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Utility.IO.Model.Adapters
{
	public static class Adapter
	{
		/// <summary>
		/// The returned output flushes and disposes the stream on Close.
		/// </summary>
		public static IOutputStream ToOutput(Stream stream)
		{
			return new StreamToOutputAdapter (stream);
		}

		public static Stream ToStream(IOutputStream output)
		{
			return new InputStreamAdapter (output);
		}

		public static IOutputStream ToOutput(Func<Stream, CancellationToken, Task> push)
		{
			return new OutputStreamAdapter (push);
		}

		/// <summary>
		/// The wrapping stream is disposed when the copy ends, in a 10240-byte buffer.
		/// </summary>
		public static async Task Forward(Stream stream, IOutputStream output, CancellationToken ct)
		{
			using (var target = Adapter.ToStream(output))
			{
				await stream.CopyToAsync (target, 10240, ct);
			}
		}
	}

	/// <summary>
	/// Buffers every write in memory and hands the whole content to push only on Close.
	/// </summary>
	class OutputStreamAdapter : IOutputStream
	{
		private readonly Stream stream;
		private readonly Func<Stream, CancellationToken, Task> push;

		public OutputStreamAdapter(Func<Stream, CancellationToken, Task> push)
		{
			this.push = push;
			this.stream = new MemoryStream ();
		}

		public Task Close(CancellationToken ct)
		{
			// Rewinding lets push read from the start of the buffered data.
			this.stream.Position = 0;
			return this.push (stream, ct);
		}

		public Task Write(byte[] buffer, int length, CancellationToken ct)
		{
			this.stream.Write(buffer, 0, length);
			// Writes finish synchronously into memory, so an already completed task is returned.
			return Task.FromResult (true);
		}
	}

	class StreamToOutputAdapter : IOutputStream
	{
		readonly Stream stream;

		public StreamToOutputAdapter(Stream stream)
		{
			this.stream = stream;
		}

		public async Task Close(CancellationToken ct)
		{
			await this.stream.FlushAsync (ct);
			// Closing this output also disposes the wrapped stream.
			this.stream.Dispose ();
		}

		public async Task Write(byte[] buffer, int length, CancellationToken ct)
		{
			await this.stream.WriteAsync (buffer, 0, length, ct);
		}
	}
}
