// Example of the secure-forms client (074): exports an employee's form to the SecureFormsServer stand-in, mails the link through the SmtpSink stand-in, then imports the decrypted form.
using System.Text;
using SecureFormsClient.Actions;
using SecureFormsClient.Model;
using ServiceStack;

var folder = Directory.CreateTempSubdirectory("secureforms").FullName;
using var server = new Stubs.SecureFormsServer(Path.Combine(folder, "server"));
using var smtp = new Stubs.SmtpSink(Path.Combine(folder, "mail"));
var managerKey = BatchActions.GenerateStringKey();

// The employees file that Crésus Salaire writes (UTF-16): id, up-to-date flag, form URL, then the form's fields.
var employees = new FileInfo(Path.Combine(folder, "employees.json"));
var model = new CresusSalaireDataModel
{
	employees = [new Employee { fields = [
		new Field { id = "33FKL1EN5", value = "42" },
		new Field { id = "JQ16PXRQ1", value = "1.00" },
		new Field { id = "YWF22T1T1", value = "" },
		new Field { id = "IBAN", value = "CH93 0076 2011 6238 5295 7", labels = new Labels { fr = "IBAN", de = "IBAN" } }] }]
};
File.WriteAllText(employees.FullName, model.ToJson(), Encoding.Unicode);

var access = new FileInfo(Path.Combine(folder, "access.json"));
Console.WriteLine($"sync: {BatchActions.Sync(server.Url, "mandate-key", managerKey, employees, access)}");
var employee = File.ReadAllText(access.FullName).FromJson<List<EmployeeAccessData>>().Single();

Mail.Server = new Mail.MailServer { name = "127.0.0.1", port = smtp.Port.ToString(), user = "hr", password = "secret" };
Mail.SendTextMessage("hr@example.com", "anna@example.com", null, null, "Your form", employee.EmployeeUrl, null);
Console.WriteLine($"link mailed: {Directory.GetFiles(smtp.Folder).Single()}");

var results = Directory.CreateDirectory(Path.Combine(folder, "import"));
Console.WriteLine($"import: {BatchActions.Import(server.Url, "mandate-key", managerKey, results)}");
Console.WriteLine(File.ReadAllText(Path.Combine(results.FullName, "42.import"), Encoding.Unicode));
