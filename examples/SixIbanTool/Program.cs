// Example: loads the bank master data in Data/ and converts a clearing number + account number to an IBAN.
using Quanotra.Pay.SixIbanTool;

IbanResolver.Setup(AppContext.BaseDirectory); // Data/ is copied beside the program
var registry = await BankRegistryLoader.Load();
var resolver = IbanResolver.GetResolver(registry);

var resolution = resolver.Resolve(args.Length > 0 ? args[0] : "0116-2385.295-7", args.Length > 1 ? args[1] : "762");
Console.WriteLine($"{resolution.Status}: {resolution.Entry.Iban} {resolution.Entry.Bank?.Name}");

var bank = resolver.GetBankUpdates("762", 5);
Console.WriteLine($"{bank.Entry.Bank.FullName}, {bank.Entry.Bank.Address.Street} {bank.Entry.Bank.Address.BuildingNumber}, {bank.Entry.Bank.Address.Zip} {bank.Entry.Bank.Address.Town}");
Console.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(bank.Entry.IsoInformation.GetContentAsDictionary()));
