// Example for 005 (a library nothing in the program calls): writes a Swiss pain.001 with two
// payments, then prints the statuses of a pain.002 file when one is given.
// Usage: dotnet run --project examples/PainGenerator -- [pain.002 file, e.g. examples/PainGenerator/pain.002.xml]
using System;
using System.Linq;
using System.Xml.Linq;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Generator.PaymentStatusReport;
using Quanotra.Pain.Generator.Tools;

var debtor = new Debtor(new ExtendedSwiftString1To70("Example Ltd"), new IbanAccount(new Iban("CH9300762011623852957")),
    new SepaFinancialInstitution(new Bic("UBSWCHZH80A")));
Payment Pay(string id, decimal amount) => new PostalIsPayment(id, debtor, new Creditor(new ExtendedSwiftString1To70("Supplier " + id)),
    new PostalAccount(new ExtendedSwiftString1To34("01-12345-6")), new SwissFrancAmount(new AmountValue(amount)),
    new SwiftString1To35("E2E-" + id), new Date(DateTime.Today), new Communication(new ExtendedSwiftString1To140("Invoice " + id)));

var message = new CreditTransferMessage(new SwiftString1To35("EXAMPLE1"), new ExtendedSwiftString1To70("Example Ltd"),
    new Software(new ExtendedSwiftString1To70("Example"), new ExtendedSwiftString1To35("1.0")), new[] { Pay("1", 120.50m), Pay("2", 80m) });
Console.WriteLine(message.BuildXmlForMessage());

if (args.Length > 0)
{
    var report = MessageReport.Parse(XDocument.Load(args[0]));
    Console.WriteLine("{0}: {1}", report.MessageId, report.Status);
    foreach (var payment in report.GroupReports.SelectMany(g => g.PaymentReports))
    {
        Console.WriteLine("  {0}: {1} {2}", payment.InstructionId, payment.Status, string.Join(", ", payment.StatusReasons.Select(r => r.ReasonCode)));
    }
}
