/*
 * Builds domestic credit transfers through the model factories and turns them into pain.001 files.
 * It checks the XML, the payment validator, and how pain.002 status reports and camt.054 debit
 * notifications are matched back to a generated file. Party and Domestic assemble payments with
 * fixed address and bank data, and Generate wraps the generator with fixed options and a debtor
 * that has a BIC. The status and notification tests generate a file first, copy its MsgId and
 * PmtInfId into the incoming XML, and pass file.Definition to the classifier so the reply can be
 * tied to the order.
 */
using System.Xml.Linq;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Business.Notification;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Payment.Factories;
using Quanotra.Banking.Business.Payment.Generation;
using Quanotra.Banking.Business.Payment.Validation;
using Quanotra.Banking.Business.StatusReport;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Xunit;

namespace Quanotra.Banking.Business.Implementation.Tests
{
    public class PaymentTests : Fixture
    {
        /// <summary>
        /// Namespace of the generated pain.001 document; lookups on file.Content must qualify
        /// element names with it or they match nothing.
        /// </summary>
        private static readonly XNamespace Six = "http://www.six-interbank-clearing.com/de/pain.001.001.03.ch.02.xsd";
        /// <summary>
        /// Requested execution date shared by every payment, later checked back as ReqdExctnDt.
        /// </summary>
        private static readonly DateTime Execution = new DateTime(2030, 5, 6);

        /// <summary>
        /// Without a BIC the bank is built from a bank code; the debtor passes a BIC, while
        /// creditors do not.
        /// </summary>
        private static IParty Party(string name, string iban, string bic = null)
        {
            var address = Get<IAddressFactory>().CreateStructured("Rue du Lac", "12", "2501", "Biel", "CH", null);
            var bank = bic == null ? Get<IFinancialInstitutionFactory>().CreateFromBankCode("CHBCC", "4835") : Get<IFinancialInstitutionFactory>().CreateFromBic(bic);
            return Get<IPartyFactory>().Create(name, address, Get<IAccountFactory>().CreateFromIban(iban), bank);
        }

        /// <summary>
        /// A domestic CHF payment whose id reappears as its EndToEndId. The amount may be null so
        /// validator tests can omit it, and the fourth argument false is what the salary test flips
        /// to true.
        /// </summary>
        private static IAtomicPayment Domestic(string id, string creditorIban, decimal? amount) =>
            Get<IDomesticPaymentFactory>().Create(id, null, Guid.Empty, false, Party("Robert Schneider AG", creditorIban), amount, "CHF", Execution,
                null, "Invoice " + id, null, null, null, "1020", null, null);

        /// <summary>
        /// Fixed generation options: no advice and the Six specification, the same specification
        /// the first test validates against.
        /// </summary>
        private IPaymentFile Generate(params IAtomicPayment[] payments)
        {
            var options = Get<IOrderGenerationOptionsFactory>().Create(false, false, AdviceMode.NoAdvice, IsoSpecifications.Six, null, null, null, false, false);
            return Get<IPaymentGenerator>().Generate(Config, "Tests", "1.0", Guid.NewGuid(), payments, Party("Acme SA", "CH9300762011623852957", "UBSWCHZH80A"), options, 1);
        }

        [Fact]
        public void Pain001_TwoPaymentsGiveOneValidOrder()
        {
            var file = Generate(Domestic("P1", "CH5604835012345678009", 100.25m), Domestic("P2", "CH9300762011623852957", 50m));

            // ValidatePaymentFile must not throw for the generated file.
            Get<IPaymentFileFactory>().ValidatePaymentFile(Config, file, IsoSpecifications.Six);
            var header = file.Content.Descendants(Six + "GrpHdr").Single();
            Assert.Equal("2", header.Element(Six + "NbOfTxs").Value);
            // CtrlSum is the sum of the amounts, 100.25 + 50 = 150.25. It is parsed with the
            // invariant culture so the decimal point reads the same everywhere.
            Assert.Equal(150.25m, decimal.Parse(header.Element(Six + "CtrlSum").Value, System.Globalization.CultureInfo.InvariantCulture));
            // Both ordinary payments share a single PmtInf.
            var order = file.Content.Descendants(Six + "PmtInf").Single();
            Assert.Equal("CH9300762011623852957", order.Element(Six + "DbtrAcct").Descendants(Six + "IBAN").Single().Value);
            Assert.Equal("2030-05-06", order.Element(Six + "ReqdExctnDt").Value);
            var transactions = order.Elements(Six + "CdtTrfTxInf").ToList();
            // Each payment id becomes its EndToEndId, and transactions follow the order of the
            // arguments.
            Assert.Equal(new[] { "P1", "P2" }, transactions.Select(t => t.Descendants(Six + "EndToEndId").Single().Value));
            Assert.Equal("100.25", transactions[0].Descendants(Six + "InstdAmt").Single().Value);
            Assert.Equal("CH5604835012345678009", transactions[0].Element(Six + "CdtrAcct").Descendants(Six + "IBAN").Single().Value);
            // The definition maps the PmtInfId to the ids of its payments; the status and
            // notification tests rely on this map.
            Assert.Equal(new[] { "P1", "P2" }, file.Definition.Orders[order.Element(Six + "PmtInfId").Value]);
            // GenerateRawFile gives the file a name ending in .pain.001.xml.
            Assert.EndsWith(".pain.001.xml", file.GenerateRawFile(Config).FileName);
        }

        [Fact]
        public void Pain001_SalaryAndOrdinaryPaymentsGoToSeparateOrders()
        {
            // Same as Domestic except that the fourth argument, the salary flag, is true.
            var salary = Get<IDomesticPaymentFactory>().Create("P2", null, Guid.Empty, true, Party("Robert Schneider AG", "CH9300762011623852957"), 50m, "CHF", Execution,
                null, "Salary P2", null, null, null, "1020", null, null);
            var file = Generate(Domestic("P1", "CH5604835012345678009", 100.25m), salary);

            // The salary payment gets its own PmtInf, so two orders come out.
            Assert.Equal(2, file.Content.Descendants(Six + "PmtInf").Count());
        }

        [Fact]
        public void Pain001_WithoutGenerationOptionsUsesTheDefaults()
        {
            // Null options make the generator fall back to its defaults.
            var file = Get<IPaymentGenerator>().Generate(Config, "Tests", "1.0", Guid.NewGuid(), new[] { Domestic("P1", "CH5604835012345678009", 100.25m) }, Party("Acme SA", "CH9300762011623852957", "UBSWCHZH80A"), null, 1);

            // With default options the batch booking element is written as false.
            Assert.Equal("false", file.Content.Descendants(Six + "BtchBookg").Single().Value);
        }

        [Fact]
        public void Validator_RefusesABadIbanAndAMissingAmount()
        {
            // Joining field name and code makes a failing assertion show which errors were found.
            var good = Get<IPaymentValidator>().Validate(Config, PaymentType.Domestic, Domestic("P1", "CH5604835012345678009", 10m), "CH9300762011623852957", null, false);
            Assert.Empty(good.Errors.Select(e => e.FieldName + ":" + e.Code));

            // The IBAN differs from a valid one only in its last digits, so the check fails, and
            // the amount is null.
            var bad = Get<IPaymentValidator>().Validate(Config, PaymentType.Domestic, Domestic("P2", "CH5604835012345678000", null), "CH9300762011623852957", null, false);
            Assert.Contains(bad.Errors, e => e.Code == ValidationErrorCodes.IbanFormat.ToString() && e.FieldName.EndsWith("Iban"));
            Assert.Contains(bad.Errors, e => e.Code == ValidationErrorCodes.DoesNotExist.ToString() && e.FieldName.EndsWith("Amount"));
        }

        [Fact]
        public void Validator_AppliesTheRulesOfThePaymentType()
        {
            // An amount of 0.001 breaks the amount rule of domestic payments.
            var tooSmall = Get<IPaymentValidator>().Validate(Config, PaymentType.Domestic, Domestic("P1", "CH5604835012345678009", 0.001m), "CH9300762011623852957", null, false);
            Assert.Contains(tooSmall.Errors, e => e.Code == ValidationErrorCodes.Amount.ToString());

            // SEPA takes euros only, and an ISR needs a reference number.
            var sepa = Get<IPaymentValidator>().Validate(Config, PaymentType.Sepa, Domestic("P2", "CH5604835012345678009", 10m), "CH9300762011623852957", null, false);
            Assert.Contains(sepa.Errors, e => e.FieldName.EndsWith("Currency") && e.Code == ValidationErrorCodes.Equal.ToString());
            var isr = Get<IPaymentValidator>().Validate(Config, PaymentType.Isr, Domestic("P3", "CH5604835012345678009", 10m), "CH9300762011623852957", null, false);
            Assert.Contains(isr.Errors, e => e.FieldName.EndsWith("ReferenceNumber") && e.Code == ValidationErrorCodes.DoesNotExist.ToString());

            // A 36-character id breaks the XML schema; this surfaces as an XmlValidationException
            // thrown by Validate rather than as a returned error.
            Assert.Throws<XmlValidationException>(() => Get<IPaymentValidator>().Validate(Config, PaymentType.Domestic, Domestic(new string('X', 36), "CH5604835012345678009", 10m), "CH9300762011623852957", null, false));
        }

        [Fact]
        public void Pain002_RejectedTransactionGivesAnErrorOnItsPayment()
        {
            var file = Generate(Domestic("P1", "CH5604835012345678009", 100.25m), Domestic("P2", "CH9300762011623852957", 50m));
            var msgId = file.Content.Descendants(Six + "MsgId").Single().Value;
            var pmtInfId = file.Content.Descendants(Six + "PmtInfId").Single().Value;
            // Rejects P1 with reason AC01 and leaves P2 out. OrgnlMsgId and OrgnlPmtInfId are
            // copied from the generated file so the report can be matched to it.
            var pain002 = $@"<?xml version=""1.0"" encoding=""UTF-8""?>
<Document xmlns=""http://www.six-interbank-clearing.com/de/pain.002.001.03.ch.02.xsd"">
  <CstmrPmtStsRpt>
    <GrpHdr><MsgId>STS-1</MsgId><CreDtTm>2030-05-06T08:00:00</CreDtTm></GrpHdr>
    <OrgnlGrpInfAndSts><OrgnlMsgId>{msgId}</OrgnlMsgId><OrgnlMsgNmId>pain.001.001.03.ch.02</OrgnlMsgNmId><GrpSts>PART</GrpSts></OrgnlGrpInfAndSts>
    <OrgnlPmtInfAndSts>
      <OrgnlPmtInfId>{pmtInfId}</OrgnlPmtInfId><PmtInfSts>PART</PmtInfSts>
      <TxInfAndSts>
        <OrgnlInstrId>INSP1</OrgnlInstrId><OrgnlEndToEndId>P1</OrgnlEndToEndId><TxSts>RJCT</TxSts>
        <StsRsnInf><Rsn><Cd>AC01</Cd></Rsn><AddtlInf>X01;Account unknown</AddtlInf></StsRsnInf>
        <OrgnlTxRef><CdtrAcct><Id><IBAN>CH5604835012345678009</IBAN></Id></CdtrAcct></OrgnlTxRef>
      </TxInfAndSts>
    </OrgnlPmtInfAndSts>
  </CstmrPmtStsRpt>
</Document>";

            // The definitions passed here are what the classifier matches the report against.
            var files = Get<IStatusReportClassifier>().Classify(Config, new[] { File("status.xml", pain002) }, new[] { file.Definition });
            var result = Get<IStatusReportParser>().Parse(Config, files);

            Assert.Empty(result.IgnoredFiles);
            // Each item is a tuple of payment id, order id, status report and file names; P1 and
            // P2 each get one.
            var (paymentId, orderId, report, fileNames) = Assert.Single(result.Items, item => item.Item1 == "P1");
            Assert.Equal(file.Definition.OrderId, orderId);
            Assert.Equal(new[] { "status.xml" }, fileNames);
            var error = Assert.Single(report.Errors);
            // AC01 is reported against the creditor account with the code Unrecognized.
            Assert.Equal("Payment.Creditor.Account", error.FieldName);
            Assert.Equal("Unrecognized", error.Code);
            // From "X01;Account unknown" only the text after the semicolon is kept, and the
            // creditor IBAN from OrgnlTxRef is appended in parentheses.
            Assert.Equal("Account unknown (CH5604835012345678009)", error.AdditionalInfo);
            // P2 is absent from the report, yet it still gets an item, with no errors.
            Assert.Empty(Assert.Single(result.Items, item => item.Item1 == "P2").Item3.Errors);
        }

        [Fact]
        public void Camt054_DebitNotificationTellsWhichPaymentsWereExecuted()
        {
            var file = Generate(Domestic("P1", "CH5604835012345678009", 100.25m), Domestic("P2", "CH9300762011623852957", 50m));
            var msgId = file.Content.Descendants(Six + "MsgId").Single().Value;
            var pmtInfId = file.Content.Descendants(Six + "PmtInfId").Single().Value;
            // A debit notification whose Btch block carries the generated MsgId and PmtInfId, with
            // one TxDtls for P1.
            var camt054 = $@"<?xml version=""1.0"" encoding=""UTF-8""?>
<Document xmlns=""urn:iso:std:iso:20022:tech:xsd:camt.054.001.04"">
  <BkToCstmrDbtCdtNtfctn>
    <GrpHdr><MsgId>NTF-1</MsgId><CreDtTm>2030-05-06T18:00:00</CreDtTm></GrpHdr>
    <Ntfctn><Id>N1</Id><Acct><Id><IBAN>CH9300762011623852957</IBAN></Id></Acct>
      <Ntry><Amt Ccy=""CHF"">100.25</Amt><CdtDbtInd>DBIT</CdtDbtInd><Sts>BOOK</Sts><BookgDt><Dt>2030-05-06</Dt></BookgDt>
        <NtryDtls><Btch><MsgId>{msgId}</MsgId><PmtInfId>{pmtInfId}</PmtInfId></Btch>
          <TxDtls><Refs><EndToEndId>P1</EndToEndId></Refs><Amt Ccy=""CHF"">100.25</Amt><CdtDbtInd>DBIT</CdtDbtInd></TxDtls>
        </NtryDtls>
      </Ntry>
    </Ntfctn>
  </BkToCstmrDbtCdtNtfctn>
</Document>";

            var files = Get<INotificationClassifier>().Classify(Config, new[] { File("executed.xml", camt054) }, new[] { file.Definition });
            var report = Assert.Single(Get<INotificationParser>().Parse(Config, files).Items);

            Assert.Equal(file.Definition.OrderId, report.OrderId);
            // Only P1 is listed as executed, paired with the entry's booking date.
            Assert.Equal(Tuple.Create("P1", (DateTime?)new DateTime(2030, 5, 6)), Assert.Single(report.ExecutedPayments));
        }
    }
}
