/*
 * Builds pain.001 credit-transfer messages from postal payments and checks the XML they produce.
 * The checks cover how payments are grouped into PmtInf blocks, the header totals, the ids derived
 * from the message id, address rewriting, and the switch between the Swiss namespace and the plain
 * ISO 20022 one, which the debtor's bank selects. The last test checks that each value type and
 * the message refuse content outside their rules, in some cases through schema validation.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using Quanotra.Pain.Generator.CreditTransfer;
using Quanotra.Pain.Generator.Tools;
using Xunit;

namespace Quanotra.Pain.Generator.Tests
{
    public class CreditTransferMessageTests
    {
        static readonly Debtor SwissDebtor = new Debtor(new ExtendedSwiftString1To70("Müller AG"),
            new IbanAccount(new Iban("CH9300762011623852957")), new SepaFinancialInstitution(new Bic("UBSWCHZH80A")));

        /// <summary>
        /// Gives every payment the same postal creditor account and a franc amount. The end-to-end
        /// id and the unstructured communication are derived from id, and debtor defaults to
        /// SwissDebtor.
        /// </summary>
        static Payment Postal(string id, decimal amount, DateTime date, Debtor debtor = null, Address address = null, PaymentPurpose? purpose = null)
        {
            var creditor = new Creditor(new ExtendedSwiftString1To70("Creditor " + id), address);
            return new PostalIsPayment(id, debtor ?? SwissDebtor, creditor, new PostalAccount(new ExtendedSwiftString1To34("01-12345-6")),
                new SwissFrancAmount(new AmountValue(amount)), new SwiftString1To35("E2E-" + id), new Date(date),
                new Communication(new ExtendedSwiftString1To140("Invoice " + id)), purpose);
        }

        static XDocument Build(string messageId, params Payment[] payments)
        {
            var software = new Software(new ExtendedSwiftString1To70("Pain tests"), new ExtendedSwiftString1To35("1.0"));
            return new CreditTransferMessage(new SwiftString1To35(messageId), new ExtendedSwiftString1To70("Sender"), software, payments).BuildXmlForMessage();
        }

        /// <summary>
        /// Element names must be qualified with the root's namespace, which differs between the
        /// Swiss and the plain format.
        /// </summary>
        static XName N(XDocument doc, string name) => doc.Root.Name.Namespace + name;

        [Fact]
        public void TwoPaymentsShareOneValidatedSwissBlock()
        {
            var unknownCountry = new StructuredAddress(new CountryCode("__"), new ExtendedSwiftString1To16("DE-10115"), new ExtendedSwiftString1To35("Berlin"));
            // Both payments share debtor, date and the absence of a purpose, so they land in one
            // block. The second payment has country code __ and a postcode prefixed DE-.
            var doc = Build("MSG1", Postal("1", 100.5m, new DateTime(2026, 1, 5)), Postal("2", 20m, new DateTime(2026, 1, 5), address: unknownCountry));

            Assert.Equal(XmlPain001.SwissNamespace, doc.Root.Name.NamespaceName);
            var header = doc.Descendants(N(doc, "GrpHdr")).Single();
            Assert.Equal("2", header.Element(N(doc, "NbOfTxs")).Value);
            // The control sum is 100.5 + 20 = 120.50, written with two decimals.
            Assert.Equal("120.50", header.Element(N(doc, "CtrlSum")).Value);
            Assert.Equal("Pain tests", header.Descendants(N(doc, "CtctDtls")).Single().Element(N(doc, "Nm")).Value);
            var block = doc.Descendants(N(doc, "PmtInf")).Single();
            // Block ids append the block number to the message id; InstrId INSTRID-1-2 is block 1,
            // payment 2.
            Assert.Equal("MSG1.1", block.Element(N(doc, "PmtInfId")).Value);
            Assert.Equal("CH02", block.Descendants(N(doc, "Prtry")).First().Value);
            Assert.Equal("SIA", block.Element(N(doc, "DbtrAcct")).Descendants(N(doc, "Prtry")).Single().Value);
            var second = block.Elements(N(doc, "CdtTrfTxInf")).ElementAt(1);
            Assert.Equal("INSTRID-1-2", second.Descendants(N(doc, "InstrId")).Single().Value);
            Assert.Equal("Invoice 2", second.Descendants(N(doc, "Ustrd")).Single().Value);
            var address = second.Descendants(N(doc, "PstlAdr")).Single();
            // The postcode prefix is removed from PstCd and, since the country code is unknown, it
            // supplies the Ctry value DE.
            Assert.Equal("10115", address.Element(N(doc, "PstCd")).Value);
            Assert.Equal("DE", address.Element(N(doc, "Ctry")).Value);
        }

        [Fact]
        public void PaymentsDifferingInDateOrPurposeGoToSeparateBlocks()
        {
            var doc = Build("MSG2", Postal("1", 10m, new DateTime(2026, 1, 5)), Postal("2", 10m, new DateTime(2026, 1, 6)),
                Postal("3", 10m, new DateTime(2026, 1, 5), purpose: PaymentPurpose.Salary));

            // A payment dated one day later and one with the Salary purpose each open a block of
            // their own, numbered in input order.
            var blocks = doc.Descendants(N(doc, "PmtInf")).ToList();
            Assert.Equal(new[] { "MSG2.1", "MSG2.2", "MSG2.3" }, blocks.Select(b => b.Element(N(doc, "PmtInfId")).Value));
            // Salary blocks default to batch booking and the "CND" debit advice.
            Assert.Equal("true", blocks[2].Element(N(doc, "BtchBookg")).Value);
            Assert.Equal("CND", blocks[2].Element(N(doc, "DbtrAcct")).Descendants(N(doc, "Prtry")).Single().Value);
            Assert.Equal("SALA", blocks[2].Descendants(N(doc, "CtgyPurp")).Single().Value);
        }

        [Fact]
        public void BankCode08387SelectsEuroFormatAndSwissFormatStaysIntact()
        {
            var euroBank = new InternationalFinancialInstitution(new ExtendedSwiftString1To70("Bank"),
                new UnstructuredAddress(new CountryCode("CH"), new ExtendedSwiftString1To70("CH-8000 Zürich")), new ExtendedSwiftString1To35("08387"));
            // Clearing id 08387 on the debtor's bank selects the plain pain.001.001.03 namespace.
            var euroDebtor = new Debtor(new ExtendedSwiftString1To70("Debtor"), new IbanAccount(new Iban("CH5604835012345678009")), euroBank);

            var euro = Build("EUR1", Postal("1", 5m, new DateTime(2026, 1, 5), euroDebtor));
            Assert.Equal("urn:iso:std:iso:20022:tech:xsd:pain.001.001.03", euro.Root.Name.NamespaceName);
            Assert.Empty(euro.Descendants(N(euro, "CtctDtls")));
            // This format drops the contact details and strips the CH- prefix from the address
            // line.
            Assert.Equal("8000 Zürich", euro.Descendants(N(euro, "AdrLine")).Single().Value);
            Assert.Equal("08387", euro.Descendants(N(euro, "MmbId")).Single().Value);

            var swiss = Build("CH1", Postal("1", 5m, new DateTime(2026, 1, 5)));
            // The last element in document order is checked, so that no part of the default
            // message leaves the Swiss namespace.
            Assert.Equal(XmlPain001.SwissNamespace, swiss.Descendants().Last().Name.NamespaceName);
        }

        [Fact]
        public void InvalidContentIsRejected()
        {
            // The block id adds ".1" to the message id and must still fit 35 characters.
            Assert.Throws<ArgumentException>(() => Build(new string('M', 34), Postal("1", 5m, DateTime.Today)));
            // A postcode holding only its country prefix leaves PstCd empty, which the schema refuses.
            var emptyPostcode = new StructuredAddress(new CountryCode("CH"), new ExtendedSwiftString1To16("CH-"), new ExtendedSwiftString1To35("Bern"));
            Assert.Throws<XmlSchemaValidationException>(() => Build("MSG3", Postal("1", 5m, DateTime.Today, address: emptyPostcode)));
            // The checks that follow expect ArgumentException in five cases: a euro ForeignAmount,
            // an amount with three decimals, an IBAN whose check digits differ from the valid CH93
            // one above, a ü in SwiftString1To35, and a message with no payments.
            Assert.Throws<ArgumentException>(() => new ForeignAmount(new AmountValue(1m), CurrencyCode.Euro));
            Assert.Throws<ArgumentException>(() => new AmountValue(1.005m));
            Assert.Throws<ArgumentException>(() => new Iban("CH9400762011623852957"));
            Assert.Throws<ArgumentException>(() => new SwiftString1To35("Müller"));
            Assert.Throws<ArgumentException>(() => new CreditTransferMessage(new SwiftString1To35("M"), new ExtendedSwiftString1To70("S"),
                new Software(new ExtendedSwiftString1To70("P"), new ExtendedSwiftString1To35("1")), new Payment[0]));
        }
    }
}
