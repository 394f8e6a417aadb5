/*
 * Runs BatchActions.Sync and Import against an in-process SecureFormsServer, using employees files
 * built from field lists and written as UTF-16 JSON. Sync uploads forms under the manager key and
 * writes an access file listing employee ids. Import, given the same key, writes one .import file
 * per employee, which the helper reads back by the NAME field. Each test instance gets its own
 * temporary folder and key through the field initialisers.
 */
using System.Text;
using SecureFormsClient.Actions;
using SecureFormsClient.Model;
using ServiceStack;
using Stubs;
using Xunit;

namespace SecureFormsClient.Tests;

public class BatchActionsTests
{
	private readonly string folder = Directory.CreateTempSubdirectory().FullName;
	/// <summary>
	/// A fresh key per test instance; Import must use this same key to read the forms back.
	/// </summary>
	private readonly string managerKey = BatchActions.GenerateStringKey();

	/// <summary>The employees file that Crésus Salaire writes: id, up-to-date flag, form URL and a name field.</summary>
	private FileInfo EmployeesFile(params (string Id, string UpToDate, string Url, string Name)[] employees)
	{
		var file = new FileInfo(Path.Combine(this.folder, "employees.json"));
		var model = new CresusSalaireDataModel
		{
			employees = employees.Select(e => new Employee
			{
				fields =
				[
					new Field { id = "33FKL1EN5", value = e.Id },
					new Field { id = "JQ16PXRQ1", value = e.UpToDate },
					new Field { id = "YWF22T1T1", value = e.Url },
					new Field { id = "NAME", value = e.Name, labels = new Labels { fr = "Nom", de = "Name" } },
				]
			}).ToArray()
		};
		File.WriteAllText(file.FullName, model.ToJson(), Encoding.Unicode);
		return file;
	}

	private Dictionary<string, string> ImportNames(string url)
	{
		var dir = Directory.CreateTempSubdirectory();
		Assert.Equal(0, BatchActions.Import(url, "mandate-key", this.managerKey, dir));
		// Maps each file name without its extension, which is the employee id, to the value of the
		// NAME field in its UTF-16 JSON.
		return dir.GetFiles("*.import").ToDictionary(
			f => Path.GetFileNameWithoutExtension(f.Name),
			f => File.ReadAllText(f.FullName, Encoding.Unicode).FromJson<JsonFormData>().fields.Single(x => x.id == "NAME").value);
	}

	[Fact]
	public void Import_DecryptsTheFormsThatSyncExported()
	{
		using var server = new SecureFormsServer(Path.Combine(this.folder, "server"));
		var access = new FileInfo(Path.Combine(this.folder, "access.json"));

		Assert.Equal(0, BatchActions.Sync(server.Url, "mandate-key", this.managerKey, this.EmployeesFile(("42", "1.00", "", "Anna"), ("43", "1.00", "", "Ben")), access));

		Assert.Equal(["42", "43"], File.ReadAllText(access.FullName).FromJson<List<EmployeeAccessData>>().Select(x => x.EmployeeId));
		Assert.Equal(new Dictionary<string, string> { ["42"] = "Anna", ["43"] = "Ben" }, this.ImportNames(server.Url));
		// A newly generated key that never synced the forms makes Import return 500.
		Assert.Equal(500, BatchActions.Import(server.Url, "mandate-key", BatchActions.GenerateStringKey(), Directory.CreateTempSubdirectory()));
	}

	[Fact]
	public void Sync_UpdatesEmployeesMarkedOutOfDateAndRemovesThoseGoneLocally()
	{
		using var server = new SecureFormsServer(Path.Combine(this.folder, "server"));
		var access = new FileInfo(Path.Combine(this.folder, "access.json"));
		BatchActions.Sync(server.Url, "mandate-key", this.managerKey, this.EmployeesFile(("42", "1.00", "", "Anna"), ("43", "1.00", "", "Ben"), ("44", "1.00", "", "Cleo")), access);

		// Employee 42 is flagged 0.00, employee 43 is flagged 1.00 and employee 44 is gone, so the
		// second sync should refresh only 42's name and drop 44.
		var employees = this.EmployeesFile(("42", "0.00", "url", "Anna B"), ("43", "1.00", "url", "Ben B"));
		Assert.Equal(0, BatchActions.Sync(server.Url, "mandate-key", this.managerKey, employees, access));

		Assert.Equal(new Dictionary<string, string> { ["42"] = "Anna B", ["43"] = "Ben" }, this.ImportNames(server.Url));
		// Sync also deletes the employees file it read.
		Assert.False(employees.Exists);
	}
}
