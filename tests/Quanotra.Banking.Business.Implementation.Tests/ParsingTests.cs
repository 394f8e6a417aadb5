/*
 * Runs hand-written bank files through classify-then-parse pipelines and checks the model objects
 * that come out. Each test hands named in-memory files to a classifier, then passes the
 * classifier's result, with the same Config, to the matching parser, whose result carries Items
 * and IgnoredFiles. The camt.053 sample is reused as a camt.052 report by string replacement. The
 * camt.054 and V11 inputs go through the BVR pipeline, and a .crp text export goes through the
 * accounting-plan pipeline.
 */
using Quanotra.Banking.Business.AccountingPlan;
using Quanotra.Banking.Business.Bvr;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Business.Statement;
using Quanotra.Banking.Model.Statement;
using Xunit;

namespace Quanotra.Banking.Business.Implementation.Tests
{
    public class ParsingTests : Fixture
    {
        /// <summary>
        /// One statement with opening and closing balances and two booked entries. The first is a
        /// credit with a single transaction detail holding debtor and remittance text; the second
        /// is a debit whose bank transaction code marks it as charges. Later tests build their
        /// variants from this text with Replace, so changing its exact spelling can silently stop
        /// those replacements from matching.
        /// </summary>
        private const string Camt053 = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<Document xmlns=""urn:iso:std:iso:20022:tech:xsd:camt.053.001.04"">
  <BkToCstmrStmt>
    <GrpHdr><MsgId>MSG-53</MsgId><CreDtTm>2024-03-01T06:00:00</CreDtTm><MsgPgntn><PgNb>1</PgNb><LastPgInd>true</LastPgInd></MsgPgntn></GrpHdr>
    <Stmt>
      <Id>STMT-1</Id><ElctrncSeqNb>7</ElctrncSeqNb><CreDtTm>2024-03-01T06:00:00</CreDtTm>
      <FrToDt><FrDtTm>2024-02-01T00:00:00</FrDtTm><ToDtTm>2024-02-29T23:59:59</ToDtTm></FrToDt>
      <Acct><Id><IBAN>CH9300762011623852957</IBAN></Id><Ccy>CHF</Ccy><Ownr><Nm>Acme SA</Nm></Ownr></Acct>
      <Bal><Tp><CdOrPrtry><Cd>OPBD</Cd></CdOrPrtry></Tp><Amt Ccy=""CHF"">1000.00</Amt><CdtDbtInd>CRDT</CdtDbtInd><Dt><Dt>2024-02-01</Dt></Dt></Bal>
      <Bal><Tp><CdOrPrtry><Cd>CLBD</Cd></CdOrPrtry></Tp><Amt Ccy=""CHF"">1230.50</Amt><CdtDbtInd>CRDT</CdtDbtInd><Dt><Dt>2024-02-29</Dt></Dt></Bal>
      <Ntry>
        <Amt Ccy=""CHF"">250.50</Amt><CdtDbtInd>CRDT</CdtDbtInd><Sts>BOOK</Sts>
        <BookgDt><Dt>2024-02-10</Dt></BookgDt><ValDt><Dt>2024-02-11</Dt></ValDt><AcctSvcrRef>SVC-1</AcctSvcrRef>
        <BkTxCd><Domn><Cd>PMNT</Cd><Fmly><Cd>RCDT</Cd><SubFmlyCd>DMCT</SubFmlyCd></Fmly></Domn></BkTxCd>
        <NtryDtls><TxDtls>
          <Refs><EndToEndId>E2E-1</EndToEndId></Refs><Amt Ccy=""CHF"">250.50</Amt><CdtDbtInd>CRDT</CdtDbtInd>
          <RltdPties><Dbtr><Nm>Client AG</Nm></Dbtr><DbtrAcct><Id><IBAN>CH5604835012345678009</IBAN></Id></DbtrAcct></RltdPties>
          <RmtInf><Ustrd>Invoice 42</Ustrd></RmtInf>
        </TxDtls></NtryDtls>
      </Ntry>
      <Ntry>
        <Amt Ccy=""CHF"">20.00</Amt><CdtDbtInd>DBIT</CdtDbtInd><Sts>BOOK</Sts>
        <BookgDt><Dt>2024-02-29</Dt></BookgDt><ValDt><Dt>2024-02-29</Dt></ValDt><AcctSvcrRef>SVC-2</AcctSvcrRef>
        <BkTxCd><Domn><Cd>ACMT</Cd><Fmly><Cd>MDOP</Cd><SubFmlyCd>CHRG</SubFmlyCd></Fmly></Domn></BkTxCd>
        <AddtlNtryInf>Account fees</AddtlNtryInf>
      </Ntry>
    </Stmt>
  </BkToCstmrStmt>
</Document>";

        /// <summary>
        /// Serves as the account IBAN and as the entry reference in the camt.054 samples, and is
        /// expected back as ClientQrIban.
        /// </summary>
        private const string QrIban = "CH4431999123000889012";
        /// <summary>
        /// Expected back unchanged as BvrReferenceNumber; the V11 samples also embed it as their
        /// reference field.
        /// </summary>
        private const string QrReference = "210000000003139471430009017";

        [Fact]
        public void Camt053_StatementGivesEntriesWithAmountsDatesAndTypes()
        {
            var files = Get<IStatementClassifier>().Classify(Config, new[] { File("stmt.xml", Camt053) }, null);
            // Parse takes the classifier's output rather than the raw files, so the two steps must
            // run in this order.
            var result = Get<IStatementParser>().Parse(Config, files);

            Assert.Empty(result.IgnoredFiles);
            var report = Assert.Single(result.Items);
            // SequenceNo is taken from ElctrncSeqNb, which is 7 in the sample.
            Assert.Equal(7, report.SequenceNo);
            Assert.Equal("CH9300762011623852957", report.Owner.Account.Iban);
            Assert.Equal(1000.00m, report.Balance.OpeningAmount);
            Assert.Equal(1230.50m, report.Balance.ClosingAmount);
            // Transactions keep document order: the credit entry comes first and the charges entry
            // second.
            var transactions = report.Transactions.ToList();
            Assert.Equal(2, transactions.Count);

            var credit = transactions[0];
            Assert.True(credit.IsCredit);
            Assert.Equal(250.50m, credit.TotalAmount.Amount);
            Assert.Equal(new DateTime(2024, 2, 10), credit.BookingDate);
            Assert.Equal(new DateTime(2024, 2, 11), credit.ValueDate);
            // The PMNT/RCDT/DMCT code gives UnknownCredit here, while ACMT/MDOP/CHRG on the second
            // entry gives Charges.
            Assert.Equal(TransactionType.UnknownCredit, credit.Type);
            // The single TxDtls block gives exactly one detail: the debtor name and IBAN become
            // the counterparty, and Ustrd becomes the communication.
            var detail = Assert.Single(credit.Details);
            Assert.Equal("Client AG", detail.CounterParty.Name);
            Assert.Equal("CH5604835012345678009", detail.CounterParty.Account.Iban);
            Assert.Equal("Invoice 42", detail.RemittanceInformation.Communication);

            var charges = transactions[1];
            Assert.False(charges.IsCredit);
            Assert.Equal(20.00m, charges.TotalAmount.Amount);
            Assert.Equal(TransactionType.Charges, charges.Type);
        }

        [Fact]
        public void Camt052_ReportGivesTheSameEntries()
        {
            // The two root replacements must run before the bare "Stmt>" one. Otherwise
            // "BkToCstmrStmt>" would already have turned into "BkToCstmrRpt>", and the AcctRpt
            // root would never appear. The last Replace turns both the opening and the closing
            // Stmt tags into Rpt.
            var camt052 = Camt053.Replace("camt.053.001.04", "camt.052.001.04").Replace("BkToCstmrStmt>", "BkToCstmrAcctRpt>").Replace("Stmt>", "Rpt>");
            var files = Get<IStatementClassifier>().Classify(Config, new[] { File("report.xml", camt052) }, null);
            var report = Assert.Single(Get<IStatementParser>().Parse(Config, files).Items);

            // The amounts and types match the camt.053 test, which shows that a report is read
            // with the same entry rules.
            Assert.Equal(new[] { 250.50m, 20.00m }, report.Transactions.Select(t => t.TotalAmount.Amount));
            Assert.Equal(new[] { TransactionType.UnknownCredit, TransactionType.Charges }, report.Transactions.Select(t => t.Type));
            Assert.Equal(1230.50m, report.Balance.ClosingAmount);
        }

        [Fact]
        public void Camt052_DetailWithoutItsOwnIndicatorTakesTheDebitOfItsEntry()
        {
            // The entry-level CRDT is switched to DBIT first, so the next Replace can only match
            // the detail's amount and strip its own indicator. In the other order, it would also
            // match the entry. Renaming Dbtr to Cdtr makes the counterparty the creditor, as it is
            // on a debit.
            var camt052 = Camt053.Replace("camt.053.001.04", "camt.052.001.04").Replace("BkToCstmrStmt>", "BkToCstmrAcctRpt>").Replace("Stmt>", "Rpt>")
                .Replace("<CdtDbtInd>CRDT</CdtDbtInd><Sts>", "<CdtDbtInd>DBIT</CdtDbtInd><Sts>").Replace("250.50</Amt><CdtDbtInd>CRDT</CdtDbtInd>", "250.50</Amt>").Replace("Dbtr", "Cdtr");
            var files = Get<IStatementClassifier>().Classify(Config, new[] { File("report.xml", camt052) }, null);
            var detail = Assert.Single(Assert.Single(Get<IStatementParser>().Parse(Config, files).Items).Transactions.First().Details);

            // With no indicator of its own, the detail takes DBIT from its entry, and the renamed
            // creditor still supplies the counterparty name.
            Assert.False(detail.IsCredit);
            Assert.Equal("Client AG", detail.CounterParty.Name);
        }

        [Fact]
        public void Camt053_FileThatIsNotAStatementIsUnsupported()
        {
            // The root namespace is not a camt one, so the classifier lists the file as
            // unsupported instead of passing it on.
            var files = Get<IStatementClassifier>().Classify(Config, new[] { File("other.xml", "<Document xmlns=\"urn:other\"/>") }, null);
            Assert.Equal("other.xml", Assert.Single(files.UnsupportedFiles).FileName);
        }

        [Fact]
        public void Camt054_QrPaymentBecomesBvrNotificationWithItsV11Line()
        {
            // A QR credit: the account and NtryRef hold the QR IBAN, and the detail carries a QRR
            // structured reference. Booking, value and acceptance dates all differ, so the test
            // can tell which one becomes ProcessingDate.
            var camt054 = $@"<?xml version=""1.0"" encoding=""UTF-8""?>
<Document xmlns=""urn:iso:std:iso:20022:tech:xsd:camt.054.001.04"">
  <BkToCstmrDbtCdtNtfctn>
    <GrpHdr><MsgId>MSG-54</MsgId><CreDtTm>2024-03-01T06:00:00</CreDtTm></GrpHdr>
    <Ntfctn>
      <Id>NTF-1</Id><Acct><Id><IBAN>{QrIban}</IBAN></Id></Acct>
      <Ntry>
        <NtryRef>{QrIban}</NtryRef><Amt Ccy=""CHF"">1949.75</Amt><CdtDbtInd>CRDT</CdtDbtInd><Sts>BOOK</Sts>
        <BookgDt><Dt>2024-03-01</Dt></BookgDt><ValDt><Dt>2024-03-02</Dt></ValDt>
        <BkTxCd><Domn><Cd>PMNT</Cd><Fmly><Cd>RCDT</Cd><SubFmlyCd>VCOM</SubFmlyCd></Fmly></Domn></BkTxCd>
        <NtryDtls><TxDtls>
          <Refs><AcctSvcrRef>SVC-54</AcctSvcrRef></Refs><Amt Ccy=""CHF"">1949.75</Amt><CdtDbtInd>CRDT</CdtDbtInd>
          <RltdPties><Dbtr><Nm>Pia Rutschmann</Nm></Dbtr></RltdPties>
          <RmtInf><Strd><CdtrRefInf><Tp><CdOrPrtry><Prtry>QRR</Prtry></CdOrPrtry></Tp><Ref>{QrReference}</Ref></CdtrRefInf></Strd></RmtInf>
          <RltdDts><AccptncDtTm>2024-02-29T10:00:00</AccptncDtTm></RltdDts>
        </TxDtls></NtryDtls>
      </Ntry>
    </Ntfctn>
  </BkToCstmrDbtCdtNtfctn>
</Document>";
            // Unlike the statement classifier, the BVR classifier is called without a third
            // argument.
            var files = Get<IBvrClassifier>().Classify(Config, new[] { File("notification.xml", camt054) });
            var result = Get<IBvrParser>().Parse(Config, files, false);

            Assert.Empty(result.IgnoredFiles);
            var bvr = Assert.Single(result.Items);
            Assert.True(bvr.IsCredit);
            Assert.Equal(QrIban, bvr.ClientQrIban);
            Assert.Equal(QrReference, bvr.BvrReferenceNumber);
            Assert.Equal(1949.75m, bvr.Amount);
            Assert.Equal("CHF", bvr.Currency);
            Assert.Equal("Pia Rutschmann", bvr.Debtor.Name);
            // ProcessingDate is expected to be the booking date, not the value date or the
            // acceptance date.
            Assert.Equal(new DateTime(2024, 3, 1), bvr.ProcessingDate);
            // The XML holds no V11 text, so the parser builds a V11 line for the notification, and
            // that line must contain the reference.
            Assert.Contains(QrReference, bvr.V11Line);
        }

        [Fact]
        public void Camt054_ChddEndToEndIdWithoutReferenceFallsBackToTheRemittanceReference()
        {
            // Same shape as the QR sample, but the EndToEndId starts with chdd- and there is no
            // value date or bank transaction code.
            var camt054 = $@"<?xml version=""1.0"" encoding=""UTF-8""?>
<Document xmlns=""urn:iso:std:iso:20022:tech:xsd:camt.054.001.04"">
  <BkToCstmrDbtCdtNtfctn>
    <GrpHdr><MsgId>MSG-55</MsgId><CreDtTm>2024-03-01T06:00:00</CreDtTm></GrpHdr>
    <Ntfctn>
      <Id>NTF-2</Id><Acct><Id><IBAN>{QrIban}</IBAN></Id></Acct>
      <Ntry>
        <NtryRef>{QrIban}</NtryRef><Amt Ccy=""CHF"">10.00</Amt><CdtDbtInd>CRDT</CdtDbtInd><Sts>BOOK</Sts>
        <BookgDt><Dt>2024-03-01</Dt></BookgDt>
        <NtryDtls><TxDtls>
          <Refs><AcctSvcrRef>SVC-55</AcctSvcrRef><EndToEndId>chdd-123</EndToEndId></Refs><Amt Ccy=""CHF"">10.00</Amt><CdtDbtInd>CRDT</CdtDbtInd>
          <RmtInf><Strd><CdtrRefInf><Tp><CdOrPrtry><Prtry>QRR</Prtry></CdOrPrtry></Tp><Ref>{QrReference}</Ref></CdtrRefInf></Strd></RmtInf>
        </TxDtls></NtryDtls>
      </Ntry>
    </Ntfctn>
  </BkToCstmrDbtCdtNtfctn>
</Document>";
            var result = Get<IBvrParser>().Parse(Config, Get<IBvrClassifier>().Classify(Config, new[] { File("chdd.xml", camt054) }), false);

            Assert.Empty(result.IgnoredFiles);
            // The reference still comes from the QRR remittance reference, not from the
            // EndToEndId.
            Assert.Equal(QrReference, Assert.Single(result.Items).BvrReferenceNumber);
        }

        [Fact]
        public void V11_Type3LinesBecomeNotificationsAndTheTotalRecordIsSkipped()
        {
            // The pieces of one fixed-width type 3 record, in order: record code, participant
            // number, 27-digit reference, and an amount in hundredths (0000012345 gives 123.45).
            // Then come a field of zeros, three six-digit dates and trailing fields.
            var credit = "002" + "010001628" + QrReference + "0000012345" + "0000000000" + "240210" + "240211" + "240212" + "000000000" + "0" + "000000000" + "0000";
            // The same record under code 005 with 500 hundredths; the parser reads it as a debit
            // of 5.00.
            var reversal = "005" + "010001628" + QrReference + "0000000500" + "0000000000" + "240210" + "240211" + "240212" + "000000000" + "0" + "000000000" + "0000";
            // A total record with code 999 and a reference of 27 nines; it yields no notification,
            // so only two items come out.
            var total = "999" + "010001628" + new string('9', 27) + "000001284500000000002402130000000000000000000000000000000000000000000";
            // The three records are joined with CRLF into a single file.
            var files = Get<IBvrClassifier>().Classify(Config, new[] { File("esr.v11", string.Join("\r\n", credit, reversal, total)) });
            var result = Get<IBvrParser>().Parse(Config, files, false);

            Assert.Empty(result.IgnoredFiles);
            var bvrs = result.Items.ToList();
            Assert.Equal(2, bvrs.Count);
            Assert.True(bvrs[0].IsCredit);
            Assert.False(bvrs[1].IsCredit);
            Assert.Equal("010001628", bvrs[0].ClientBvrNumber);
            Assert.Equal(QrReference, bvrs[0].BvrReferenceNumber);
            Assert.Equal(123.45m, bvrs[0].Amount);
            Assert.Equal(5.00m, bvrs[1].Amount);
            // ProcessingDate is taken from the second of the three dates in the record.
            Assert.Equal(new DateTime(2024, 2, 11), bvrs[0].ProcessingDate);
            // V11Line keeps the raw record text exactly as it was read.
            Assert.Equal(credit, bvrs[0].V11Line);
        }

        [Fact]
        public void V11_Type4LineGivesTheDatesInTheOrderTheGeneratorWritesThem()
        {
            // A type 4 record built from fixed-width pieces, including currency codes, space
            // padding and three eight-digit dates.
            var line = "01" + "1" + "01" + "1" + "010001628" + QrReference + "CHF" + "00" + "0000012345" + new string(' ', 35)
                + "20240210" + "20240211" + "20240212" + "0" + "CHF" + "00" + "0000" + new string(' ', 74);
            var bvr = Assert.Single(Get<IBvrParser>().Parse(Config, Get<IBvrClassifier>().Classify(Config, new[] { File("esr4.v11", line) }), false).Items);

            // SubmissionDate comes from the first written date and AccountingDate from the third.
            Assert.Equal(new DateTime(2024, 2, 10), bvr.SubmissionDate);
            Assert.Equal(new DateTime(2024, 2, 12), bvr.AccountingDate);
        }

        [Fact]
        public void AccountingPlanExport_GivesItsAccountsInTheirCurrencies()
        {
            // A .crp text export: header keys, then BEGIN/END blocks of ENTRY records for
            // languages, currencies, accounts and periods.
            var crp = string.Join("\r\n", "FLAGS=536870912", "DATEBEG=01.01.2024", "DATEEND=31.12.2024", "REFCURRENCY=CHF",
                "BEGIN=LANGUAGES", "ENTRY", "NUM=1", "ISOCODE=fr", "END=LANGUAGES",
                "BEGIN=CURRENCIES", "ENTRY", "NUM=1", "NAME=EUR", "COURS=0.95", "END=CURRENCIES",
                "BEGIN=COMPTES",
                "ENTRY", "NUM=1020", "NAME=Bank", "NAME.1=Banque", "STATUS=0", "CAT=2", "BOUCLE=9100",
                "ENTRY", "NUM=1021", "NAME=Banque EUR", "STATUS=0", "CAT=2", "CURRENCY=1",
                "ENTRY", "NUM=3200", "NAME=Ventes", "STATUS=0", "CAT=16", "VATCODE=TVA81",
                "ENTRY", "NUM=3300", "NAME=Ancien", "STATUS=1", "CAT=16",
                "ENTRY", "NUM=9100", "NAME=Bilan", "STATUS=0", "CAT=32",
                "END=COMPTES",
                "BEGIN=PERIODES", "ENTRY", "NUM=1", "NAME=Janvier", "STARTDATE=01.01.2024", "END=PERIODES");
            // The file name starts with 32 hexadecimal characters; the expected FilePath shows
            // that the parser drops this prefix.
            var files = Get<IAccountingPlanClassifier>().Classify(Config, new[] { File("0123456789abcdef0123456789abcdefAcme 2024.crp", crp) });
            var plan = Assert.Single(Get<IAccountingPlanParser>().Parse(Config, files).Items);

            Assert.Equal("Acme 2024.crp", plan.FilePath);
            Assert.Equal(new DateTime(2024, 12, 31), plan.EndDate);
            Assert.Equal("CHF", plan.Currency);
            Assert.True(plan.Configuration.VatHandled);
            // Accounts 3300 (STATUS=1) and 9100 (CAT=32) are missing from the expected list, so
            // the parser leaves them out.
            Assert.Equal(new[] { "1020", "1021", "3200" }, plan.Accounts.Select(a => a.Number));
            // Account 1021 has CURRENCY=1, the NUM of the EUR currency entry; accounts without
            // CURRENCY take the REFCURRENCY, CHF.
            Assert.Equal(new[] { "CHF", "EUR", "CHF" }, plan.Accounts.Select(a => a.Currency));
            // CAT=2 maps to Assets and CAT=16 maps to Products.
            Assert.Equal(new[] { AccountingAccountCategory.Assets, AccountingAccountCategory.Assets, AccountingAccountCategory.Products }, plan.Accounts.Select(a => a.Category));
            // NAME.1 belongs to language entry NUM=1, whose ISOCODE is fr, and is stored under the
            // fr-CH key.
            Assert.Equal("Banque", plan.Accounts.First().Names["fr-CH"]);
            Assert.Equal("Janvier", Assert.Single(plan.Periods).Name);
        }
    }
}
