// Stand-in for the sync server's bucket store ({root}sync/v1/buckets/...): a small HTTP service on 127.0.0.1 keeping items in a folder.
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace BucketServer
{
	/// <summary>
	/// Each bucket is a folder &lt;folder&gt;/&lt;id&gt; with bucket.json (its description, items and sequence
	/// numbers) and data/ (one file per item). Every write takes the next bucket sequence number; an
	/// item is only replaced when the client names the sequence number it last read (409 otherwise).
	/// Start: dotnet BucketServer.dll --port=4321 --folder=DIR [--users=users.json], the last to serve the
	/// account routes of the same root too (see AccountServer).
	/// </summary>
	public static class Server
	{
		public static void Main(string[] args)
		{
			var configuration = new ConfigurationBuilder().AddCommandLine(args).Build();
			var app = Build(int.Parse(configuration["port"] ?? "4321"), configuration["folder"] ?? Path.Combine(Path.GetTempPath(), "BucketServer"));
			if (configuration["users"] != null)
			{
				AccountServer.Server.Map(app, configuration["users"]);
			}
			app.Run();
		}

		public static WebApplication Build(int port, string folder)
		{
			var builder = WebApplication.CreateSlimBuilder();
			builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
			builder.Logging.ClearProviders();
			var app = builder.Build();
			var store = new Store(folder);

			app.MapPut("/sync/v1/buckets/", async (HttpRequest request) =>
			{
				var description = await JsonSerializer.DeserializeAsync<Bucket>(request.Body);
				return Results.Json(store.Create(description));
			});
			app.MapPut("/sync/v1/buckets/{id}", async (string id, HttpRequest request) =>
			{
				var description = await JsonSerializer.DeserializeAsync<Bucket>(request.Body);
				return store.Change(id, bucket => { bucket.Name = description.Name; bucket.Description = description.Description; bucket.OwnerEmail = description.OwnerEmail; bucket.Status = description.Status; return Results.Json(bucket); });
			});
			app.MapGet("/sync/v1/buckets/{id}/items/{name}", (string id, string name, HttpResponse response) => store.Change(id, bucket =>
			{
				if (!bucket.Items.TryGetValue(name, out var item))
				{
					return Results.NotFound($"Item {name} not found");
				}
				response.Headers["x-item-seq"] = item.Seq.ToString();
				response.Headers["x-item-name"] = name;
				return Results.Bytes(File.ReadAllBytes(store.DataPath(id, name)));
			}));
			app.MapPut("/sync/v1/buckets/{id}/items/{name}", async (string id, string name, long seq, HttpRequest request) =>
			{
				var data = await ReadAll(request.Body);
				return store.Change(id, bucket =>
				{
					var current = bucket.Items.TryGetValue(name, out var item) ? item.Seq : 0;
					if (current != seq)
					{
						return Results.Json(new { ItemName = name, ItemId = name, SequenceId = current }, statusCode: 409);
					}
					return Results.Json(new { ItemName = name, ItemId = name, SequenceId = store.Put(bucket, name, "", data) });
				});
			});
			app.MapPut("/sync/v1/buckets/{id}/multiItems/{prefix}", async (string id, string prefix, HttpRequest request) =>
			{
				var reader = new MultipartReader(MediaTypeHeaderValue.Parse(request.ContentType).Parameters.First(p => p.Name == "boundary").Value.Trim('"'), request.Body);
				var parts = new List<(string Name, byte[] Data)>();
				for (var section = await reader.ReadNextSectionAsync(); section != null; section = await reader.ReadNextSectionAsync())
				{
					var name = ContentDispositionHeaderValue.Parse(section.ContentDisposition).Name.Trim('"');
					parts.Add((name, await ReadAll(section.Body)));
				}
				return store.Change(id, bucket =>
				{
					foreach (var part in parts)
					{
						store.Put(bucket, part.Name, prefix, part.Data);
					}
					return Results.Json(bucket);
				});
			});
			app.MapGet("/sync/v1/buckets/{id}/multiItems/{prefix}", async (string id, string prefix, long after, long before, long without, HttpResponse response) =>
			{
				var content = new MultipartContent("mixed");
				var found = store.Change(id, bucket =>
				{
					// after: newer than; before: older than (0: no bound); without: all but that sequence number.
					foreach (var (key, item) in bucket.Items.Where(x => x.Value.Prefix != "" && (prefix == "*" || x.Value.Prefix == prefix)
						&& x.Value.Seq > after && (before <= 0 || x.Value.Seq < before) && x.Value.Seq != without))
					{
						var part = new ByteArrayContent(File.ReadAllBytes(store.DataPath(id, key)));
						part.Headers.Add("x-item-name", key);
						part.Headers.Add("x-item-prefix", item.Prefix);
						content.Add(part);
					}
					response.Headers["x-bucket-seq"] = bucket.SequenceId.ToString();
					return null;
				});
				if (found != null)
				{
					return found;
				}
				response.ContentType = content.Headers.ContentType.ToString();
				await content.CopyToAsync(response.Body);
				return Results.Empty;
			});
			return app;
		}

		static async Task<byte[]> ReadAll(Stream stream)
		{
			using var memory = new MemoryStream();
			await stream.CopyToAsync(memory);
			return memory.ToArray();
		}
	}

	public class Item
	{
		public long Seq { get; set; }
		public string Prefix { get; set; }
	}

	public class Bucket
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string OwnerEmail { get; set; }
		public int Status { get; set; }
		public long SequenceId { get; set; }
		public Dictionary<string, Item> Items { get; set; } = new Dictionary<string, Item>();
	}

	class Store
	{
		readonly string folder;
		readonly object locker = new object();

		public Store(string folder)
		{
			this.folder = folder;
			Directory.CreateDirectory(folder);
		}

		public string DataPath(string id, string key) => Path.Combine(this.folder, id, "data", Uri.EscapeDataString(key));

		public string Create(Bucket bucket)
		{
			bucket.Id = Guid.NewGuid().ToString("N");
			Directory.CreateDirectory(Path.Combine(this.folder, bucket.Id, "data"));
			this.Save(bucket);
			return bucket.Id;
		}

		/// <summary>
		/// Runs the change on the bucket under the store's lock and saves it; 404 for an unknown bucket.
		/// </summary>
		public IResult Change(string id, Func<Bucket, IResult> change)
		{
			lock (this.locker)
			{
				var path = Path.Combine(this.folder, Path.GetFileName(id), "bucket.json");
				if (!File.Exists(path))
				{
					return Results.NotFound($"Bucket {id} not found");
				}
				var bucket = JsonSerializer.Deserialize<Bucket>(File.ReadAllText(path));
				var result = change(bucket);
				this.Save(bucket);
				return result;
			}
		}

		public long Put(Bucket bucket, string key, string prefix, byte[] data)
		{
			File.WriteAllBytes(this.DataPath(bucket.Id, key), data);
			bucket.SequenceId++;
			bucket.Items[key] = new Item { Seq = bucket.SequenceId, Prefix = prefix };
			return bucket.SequenceId;
		}

		void Save(Bucket bucket) => File.WriteAllText(Path.Combine(this.folder, bucket.Id, "bucket.json"), JsonSerializer.Serialize(bucket));
	}
}
