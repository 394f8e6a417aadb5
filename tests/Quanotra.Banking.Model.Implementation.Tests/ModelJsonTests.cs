/*
 * Checks that model objects stored as JSON come back intact when exported and read again through
 * the factories that ModelInterfaceInitializer registers. RoundTrip resolves a factory from
 * InterfaceProvider and feeds its ExportToJson output straight into CreateFromJson. Each test
 * builds an object, round-trips it and then inspects it through interfaces, covering nested
 * matcher trees, plans inside accounts, rate timelines and flag enums.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Model.Clx;
using Quanotra.Banking.Model.Clx.Factories;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Model.Ebics.Factories;
using Quanotra.Banking.Model.Implementation;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.StatusReport;
using Quanotra.Banking.Model.StatusReport.Factories;
using Quanotra.Ebics.Entities;
using Xunit;

namespace Quanotra.Banking.Model.Implementation.Tests
{
    public class ModelJsonTests
    {
        /// <summary>
        /// A minimal IStatusReportMessage used to hand a message to the status report factory.
        /// </summary>
        private class Message : IStatusReportMessage
        {
            public string Information { get; set; }
            public string Code { get; set; }
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so the registrations are in place before any
        /// test calls InterfaceProvider.
        /// </summary>
        public ModelJsonTests()
        {
            ModelInterfaceInitializer.Initialize();
        }

        /// <summary>
        /// TFactory both serializes and deserializes T, and the same factory instance writes and
        /// reads.
        /// </summary>
        private static T RoundTrip<TFactory, T>(T element) where TFactory : IJsonSerializable<T>
        {
            var factory = InterfaceProvider.Provide<TFactory>();
            return factory.CreateFromJson(factory.ExportToJson(element));
        }

        [Fact]
        public void StoredModelObjectsSurviveJsonThroughRegisteredFactories()
        {
            var id = Guid.NewGuid();
            var ebicsId = Guid.NewGuid();
            // Created as an EBICS contract but read back through ITransmissionContract; the type
            // check shows that the JSON keeps the concrete kind.
            var contract = RoundTrip<ITransmissionContractFactory, ITransmissionContract>(
                InterfaceProvider.Provide<ITransmissionContractFactory>().CreateEbics(id, Guid.NewGuid(), "Main bank", ebicsId, PlatformType.Production, true));
            var ebics = Assert.IsAssignableFrom<IEbicsContract>(contract);
            Assert.Equal((id, ContractType.Ebics, ebicsId, true), (ebics.Identification, ebics.Type, ebics.EbicsId, ebics.UseBankSigningService));

            var settings = InterfaceProvider.Provide<IAccountingSettingsFactory>();
            var matchers = InterfaceProvider.Provide<ITransactionRuleMatcherFactory>();
            // An And node holding a leaf and an Or node with one leaf. After the round trip the
            // first child must still be a leaf and the last a node, so both nesting and order
            // survive.
            var rule = RoundTrip<ITransactionRuleFactory, ITransactionRule>(InterfaceProvider.Provide<ITransactionRuleFactory>().Create("Rent",
                matchers.CreateNode(RuleMatcherOperator.And, new List<ITransactionRuleMatcher> {
                    matchers.CreateLeaf(RuleMatcherFieldName.IsCredit, RuleMatcherPredicate.IsEqualTo, "false"),
                    matchers.CreateNode(RuleMatcherOperator.Or, new List<ITransactionRuleMatcher> { matchers.CreateLeaf(RuleMatcherFieldName.Amount, RuleMatcherPredicate.IsEqualTo, "1200") }) }),
                settings.CreateRule("6000", false, "Rent {0}", "V77", 7.7m, null)));
            var node = Assert.IsAssignableFrom<ITransactionRuleMatcherNode>(rule.Matcher);
            var leaf = Assert.IsAssignableFrom<ITransactionRuleMatcherLeaf>(node.SubMatchers.First());
            Assert.Equal((RuleMatcherFieldName.IsCredit, "false"), (leaf.FieldName, leaf.Value));
            Assert.IsAssignableFrom<ITransactionRuleMatcherNode>(node.SubMatchers.Last());
            // The settings come back as rule settings and keep the VAT code.
            Assert.Equal("V77", Assert.IsAssignableFrom<IRuleAccountingSettings>(rule.Settings).VatCode);

            // The plan is stored inside the account twice: in its plan list and as the default
            // plan.
            var plan = InterfaceProvider.Provide<IAccountingPlanFactory>().CreateIban("template", settings.CreateAssets("1020"),
                settings.CreateCash("1000", true, false, "Deposit", "Withdrawal"), null, null, null, null, null, null, null, new[] { rule });
            var account = Assert.IsAssignableFrom<IIbanAccount>(RoundTrip<IBankAccountFactory, IBankAccount>(InterfaceProvider.Provide<IBankAccountFactory>().CreateIban(id, "Main", null, null, null, null,
                new[] { plan }, plan, "CH9300762011623852957", "CHF", "Owner", null, null, null, null, null)));
            var readPlan = Assert.IsAssignableFrom<IIbanAccountingPlan>(account.DefaultAccountingPlan);
            // DepositIgnore reads back the first bool given to CreateCash, which is true.
            Assert.Equal(("CH9300762011623852957", "1020", true), (account.Iban, Assert.IsAssignableFrom<IAssetsAccountingSettings>(readPlan.Assets).AccountNumber, Assert.IsAssignableFrom<ICashAccountingSettings>(readPlan.Cash).DepositIgnore));
            Assert.Equal("Rent", readPlan.Rules.Single().Title);

            var timeRates = InterfaceProvider.Provide<ITimeRateFactory>();
            // Two time rates, the last one undated, must come back in the same order.
            var vatCode = RoundTrip<IVatCodeFactory, IVatCode>(InterfaceProvider.Provide<IVatCodeFactory>().Create("V77", "Normal",
                InterfaceProvider.Provide<IVatRateFactory>().Create(new[] { timeRates.Create(7.7m, new DateTime(2023, 12, 31)), timeRates.Create(8.1m, null) }, false)));
            Assert.Equal(new decimal?[] { 7.7m, 8.1m }, vatCode.Rate.Timeline.Select(rate => (decimal?)rate.Rate));

            // The inner user from EntitiesFactory is serialized as part of the EBICS user.
            var user = RoundTrip<IEbicsUserFactory, IEbicsUser>(InterfaceProvider.Provide<IEbicsUserFactory>().Create("USER1", "a@b.ch", "Org", "CH",
                EntitiesFactory.Instance.CreateUser("USER1", "PARTNER1", "Name", "CN=Name")));
            Assert.Equal(("PARTNER1", "CN=Name"), (user.User.PartnerId, user.User.Dn));

            var report = RoundTrip<IStatusReportFactory, IStatusReport>(InterfaceProvider.Provide<IStatusReportFactory>().Create(id, "PMT-1", StatusReportTypes.Rejected,
                new[] { new Message { Information = "Account closed", Code = "AC04" } }));
            Assert.Equal("AC04", report.Messages.Single().Code);
        }

        [Fact]
        public void ABankPlatformTakingOnlyPain001IsNotReadAsTakingDta()
        {
            var bank = RoundTrip<IBankFactory, IBank>(InterfaceProvider.Provide<IBankFactory>().Create(Guid.NewGuid(), 1, 1, null, new ContractType[0],
                eBankingPlatform: new Implementation.Account.EBankingPlatform("https://ebanking.example", UploadableFiles.Pain001)));
            // UploadableFiles is a flag set; HasFlag(Dta) being false shows that Pain001 alone is
            // not read back as including Dta.
            Assert.False(bank.EBankingPlatform.UploadableFiles.HasFlag(UploadableFiles.Dta));
        }

        [Fact]
        public void AClxAccessEqualsItsCopyReadBackFromJson()
        {
            var factory = InterfaceProvider.Provide<IClxAccessFactory>();
            var access = factory.Create(Guid.NewGuid(), "client", "C-1", new Dictionary<string, DateTime>(),
                new Dictionary<string, IEnumerable<IClxReportId>> { ["camt"] = new[] { InterfaceProvider.Provide<IClxReportIdFactory>().Create("R-1", "https://clx/delete/R-1") } });
            // AreEqual compares the original with the copy read back, nested report-id dictionary
            // included.
            Assert.True(factory.AreEqual(access, RoundTrip<IClxAccessFactory, IClxAccess>(access)));
        }
    }
}
