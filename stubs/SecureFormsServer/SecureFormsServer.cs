// Stand-in for the secure-forms cloud service that 074 BatchActions calls: keeps each mandate's encrypted employee forms in a folder, served on 127.0.0.1.
using System.Net;
using System.Text;
using SecureDataManager.Security;
using SecureDataManager.ServiceModel;
using ServiceStack;

namespace Stubs;

/// <summary>
/// Answers POST "/json/reply/{Request}" on 127.0.0.1 (port 0 takes a free one). Each API key is a
/// mandate of its own; its employees are kept in "{folder}/mandates.json". It never decrypts.
/// </summary>
public sealed class SecureFormsServer : IDisposable
{
	public SecureFormsServer(string folder, int port = 0)
	{
		this.file = Path.Combine(Directory.CreateDirectory(folder).FullName, "mandates.json");
		this.mandates = File.Exists(this.file) ? File.ReadAllText(this.file).FromJson<List<Mandate>>() : [];
		this.http = new LoopbackHttpServer(port, this.Handle).Start();
	}

	public int Port => this.http.Port;

	public string Url => this.http.Url;

	public static void Main(string[] args)
	{
		if (args.Length != 2)
		{
			Console.Error.WriteLine("SecureFormsServer <folder> <port>");
			Environment.Exit(1);
		}
		using var server = new SecureFormsServer(args[0], int.Parse(args[1]));
		Console.WriteLine($"SecureFormsServer listening on {server.Url}, folder {args[0]}");
		Thread.Sleep(Timeout.Infinite);
	}

	public sealed class Mandate
	{
		public long Id { get; set; }
		public string ApiKey { get; set; }
		public List<MandateEmployee> Employees { get; set; } = [];
	}

	private void Handle(HttpListenerContext context)
	{
		var body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
		try
		{
			string answer;
			lock (this.mandates)
			{
				answer = this.Answer(context.Request.Url.Segments[^1], body);
				File.WriteAllText(this.file, this.mandates.ToJson());
			}
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer));
		}
		catch (Exception ex)
		{
			context.Response.StatusCode = ex is KeyNotFoundException ? 404 : 400;
			context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(ex.Message));
		}
		context.Response.Close();
	}

	private string Answer(string request, string body)
	{
		switch (request)
		{
			case nameof(GetEmployeesWithActivityFromMandate):
				return this.GetMandate(body.FromJson<GetEmployeesWithActivityFromMandate>().ApiKey).Employees.ToJson();
			case nameof(GetEmployeesIdsFromMandate):
				return this.GetMandate(body.FromJson<GetEmployeesIdsFromMandate>().ApiKey).Employees.Select(x => x.LegacyEmployeeId.ToString()).ToList().ToJson();
			case nameof(AddEmployeesToMandate):
			{
				var dto = body.FromJson<AddEmployeesToMandate>();
				var mandate = this.GetMandate(dto.ApiKey);
				var added = dto.Employees.Select(x => new MandateEmployee { CustomerId = mandate.Id, MandateId = mandate.Id, LegacyEmployeeId = x.LegacyEmployeeId, UrlId = x.UrlId, SecuredFormData = x.SecureFormData }).ToList();
				mandate.Employees.RemoveAll(x => added.Any(a => a.LegacyEmployeeId == x.LegacyEmployeeId));
				mandate.Employees.AddRange(added);
				return added.ToJson();
			}
			case nameof(UpdateEmployeesSecureData):
			{
				var dto = body.FromJson<UpdateEmployeesSecureData>();
				var mandate = this.GetMandate(dto.ApiKey);
				foreach (var employee in dto.Employees)
				{
					mandate.Employees.Single(x => x.LegacyEmployeeId == employee.LegacyEmployeeId).SecuredFormData.EncryptedPayload = employee.SecureFormData.EncryptedPayload;
				}
				return "";
			}
			case nameof(RemoveEmployeesFromMandate):
			{
				var dto = body.FromJson<RemoveEmployeesFromMandate>();
				this.GetMandate(dto.ApiKey).Employees.RemoveAll(x => dto.LegacyEmployeeIds.Contains(x.LegacyEmployeeId));
				return "";
			}
			case nameof(GetManagerDecryptionKitForEmployees):
			{
				var dto = body.FromJson<GetManagerDecryptionKitForEmployees>();
				// The manager's wrapped key is the one with the "Manager" role.
				return this.GetMandate(dto.ApiKey).Employees
					.Where(x => dto.EmployeeIds.Contains(x.LegacyEmployeeId))
					.Select(x => (Employee: x, Key: x.SecuredFormData.EncryptedKeys.Single(k => k.Role == "Manager")))
					.Select(x => new ManagerDecryptionKit
					{
						LegacyEmployeeId = x.Employee.LegacyEmployeeId,
						EncryptedMasterKey = x.Key.Key,
						ManagerIv = x.Key.Iv,
						MasterIv = x.Employee.SecuredFormData.MasterIv,
						PayloadMD5 = Md5.Hash(x.Employee.SecuredFormData.EncryptedPayload),
					}).ToList().ToJson();
			}
			default:
				throw new KeyNotFoundException("Unknown request " + request);
		}
	}

	/// <summary>The mandate of the API key; a new key opens a new mandate.</summary>
	private Mandate GetMandate(string apiKey)
	{
		if (string.IsNullOrEmpty(apiKey))
		{
			throw new ArgumentException("ApiKey is required");
		}
		var mandate = this.mandates.FirstOrDefault(x => x.ApiKey == apiKey);
		if (mandate is null)
		{
			mandate = new Mandate { Id = this.mandates.Count + 1, ApiKey = apiKey };
			this.mandates.Add(mandate);
		}
		return mandate;
	}

	public void Dispose() => this.http.Dispose();

	private readonly string file;
	private readonly List<Mandate> mandates;
	private readonly LoopbackHttpServer http;
}
