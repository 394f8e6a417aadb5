/*
 * Drives the engines of a loaded engine provider, wired to a real event store on a temporary
 * folder, and checks projections, event emission and CRB files. Every event an engine emits goes
 * through the constructor's callback. The callback records the event's type, lets the store assign
 * an id, and has the provider apply the event under that id. Queries therefore see a change as
 * soon as the command returns. Tests read state back through engine queries and compare Emitted to
 * tell commands that emitted from commands that were no-ops.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Implementation;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Implementation;
using Quanotra.Banking.Engine.Notification;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Engine.Statement;
using Quanotra.Banking.EventStore.ES;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.EventStore.Implementation;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Model.Implementation;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;
using Quanotra.Banking.Storage.Implementation;
using Xunit;

namespace Quanotra.Banking.Engine.Implementation.Tests
{
    public sealed class EngineTests : IDisposable
    {
        private readonly string DataPath = Directory.CreateTempSubdirectory().FullName;
        private readonly IUserConfig Config;
        private readonly IEventStore Store;
        private readonly IEngineProvider Provider;
        private readonly List<string> Emitted = new List<string>();

        public EngineTests()
        {
            BaseInterfaceInitializer.Initialize();
            StorageInterfaceInitializer.Initialize();
            ModelInterfaceInitializer.Initialize();
            EventStoreInterfaceInitializer.Initialize();
            EngineInterfaceInitializer.Initialize();
            Config = InterfaceProvider.Provide<IUserConfigFactory>().Create("Acme", dataPath: DataPath);

            // Joined as the infrastructure joins them: each emitted event is stored, then applied.
            Store = InterfaceProvider.Provide<IEventStoreFactory>().Create(Config);
            Store.Load();
            // The callback reads the Provider field, so it only works once Create has returned and
            // the field is set.
            Provider = InterfaceProvider.Provide<IEngineProviderFactory>().Create(Config, (evt, source, userData) =>
            {
                Emitted.Add(evt.Type);
                // The id returned by EmitEvent is passed on, and the final true is the force flag,
                // so each stored event is applied whatever its id.
                Provider.OnEvent(Store.EmitEvent(evt, source, userData), evt, source, userData, true);
            });
            Provider.Load(false);
        }

        public void Dispose()
        {
            // The provider is disposed before the store, and both before the temporary folder is
            // deleted.
            Provider.Dispose();
            Store.Dispose();
            Directory.Delete(DataPath, true);
        }

        private static IAtomicPayment Payment(string id)
        {
            // Builds a 12.5 CHF payment whose second argument is the id prefixed with C-, with a
            // fresh Guid and account 1020; only the id varies between calls.
            return InterfaceProvider.Provide<IAtomicPaymentFactory>().Create(id, "C-" + id, "Iban", Guid.NewGuid(), false, null, 12.5m, "CHF", null,
                new DateTime(2026, 12, 20), null, null, null, null, null, null, "1020", null, null);
        }

        [Fact]
        public void CreatedPaymentIsProjectedAndFoundByQueries()
        {
            var engine = Provider.Get<IPaymentEngine>();
            engine.CreatePayments(Config, Payment("p1"), Payment("p2"));
            // Creating p1 again adds no event. One PaymentsCreated covers the first batch of two,
            // and the duplicate is dropped.
            engine.CreatePayments(Config, Payment("p1"));

            Assert.Equal(new[] { "PaymentsCreated" }, Emitted);
            Assert.Equal(new[] { "p1", "p2" }, engine.GetPendingPayments(Config).Select(p => p.Identification).OrderBy(id => id));
            // New payments are in Released status. p3 was never created, so it is simply absent
            // from the result.
            Assert.Equal("p2", engine.GetPaymentsWithStatus(Config, new[] { "p2", "p3" }, PaymentStatus.Released).Single().Identification);
            // True because Released, p1's status, is among the given statuses; false for Rejected
            // alone.
            Assert.True(engine.PaymentsWithStatusesExist(Config, new[] { "p1" }, PaymentStatus.Released, PaymentStatus.Accepted));
            Assert.False(engine.PaymentsWithStatusesExist(Config, new[] { "p1" }, PaymentStatus.Rejected));
        }

        [Fact]
        public void EventOlderThanTheModelIsSkippedUnlessForced()
        {
            var events = InterfaceProvider.Provide<IDomainEventFactory>();
            var engine = Provider.Get<IPaymentEngine>();
            engine.CreatePayments(Config, Payment("p1"));

            // After a real event has been applied, the id 0-5 ranks before the model's position,
            // so without forcing the event is skipped and no payment named old is created.
            Provider.OnEvent("0-5", events.PaymentsCreated(new[] { Payment("old") }), "test", new Dictionary<string, string>(), false);
            Assert.False(engine.PaymentExists(Config, "old"));

            // The same event with force set is applied despite its id.
            Provider.OnEvent("0-5", events.PaymentsCreated(new[] { Payment("old") }), "test", new Dictionary<string, string>(), true);
            Assert.True(engine.PaymentExists(Config, "old"));
        }

        [Fact]
        public void CrbFileWrittenByCrbManagerIsReadBack()
        {
            var documentId = Guid.NewGuid().ToString("N");
            // The content is written to disk because GetCrbFileDocumentId reads the document id
            // from a file path.
            var file = Provider.GetCrbManager().NewCrbFile("Acme.crb", documentId);
            var path = Path.Combine(DataPath, "Acme.crb");
            File.WriteAllBytes(path, file.Content);

            Assert.Equal(documentId, file.FileName);
            Assert.Equal(documentId, Provider.GetCrbManager().GetCrbFileDocumentId(path));
        }

        [Fact]
        public void ReconciliatedTransactionIsWrittenToTheExchangeFile()
        {
            // The template places its CRP file in the temporary folder. Its id, tpl, is what
            // WithTemplate links the transaction to.
            Provider.Get<IAccountingPlanTemplateEngine>().CreateAccountingPlanTemplates(Config, new[] { InterfaceProvider.Provide<IAccountingPlanTemplateFactory>()
                .Create("tpl", new DateTime(2026, 1, 1), new DateTime(2026, 12, 31), "CHF", null, null, null, null, null, null, null, Path.Combine(DataPath, "Compta.crp"), "h") });
            var transaction = InterfaceProvider.Provide<IStatementTransactionFactory>()
                .Create("t1", TransactionStatus.Pending, TransactionType.UnknownCredit, null, "CH9300762011623852957", null, null, true, null, null, new DateTime(2026, 3, 10), null, null, null, "Rent March", null)
                .WithAmount(1250.40m, "CHF").WithAccountingNumbers("1020", "3200").WithTemplate("tpl");
            Provider.Get<IStatementReportEngine>().AddStatementReports(Config, InterfaceProvider.Provide<IStatementReportFactory>()
                .Create("r1", null, null, null, null, null, null, new[] { transaction }, "camt.xml"));
            // Reconciling t1, with no second tuple item, must put an exchange entry for it into
            // the CRB file read next.
            Provider.Get<IStatementEngine>().ReconciliateTransactions(Config, new Tuple<string, string>("t1", null));

            var file = Provider.GetCrbManager().GetExchangeFiles(Path.Combine(DataPath, "Acme.crb"), "").Single();
            // The exchange file is decoded as Latin-1, and the amount must appear with two
            // decimals.
            var text = System.Text.Encoding.Latin1.GetString(file.Content);
            Assert.Contains("1250.40", text);
            Assert.Contains("Rent March", text);
            // A second read finds nothing, so GetExchangeFiles hands out each exchange file only
            // once.
            Assert.Empty(Provider.GetCrbManager().GetExchangeFiles(Path.Combine(DataPath, "Acme.crb"), ""));
        }

        [Fact]
        public void StatementReportsKeepOnlyNewTransactions()
        {
            var transactions = InterfaceProvider.Provide<IStatementTransactionFactory>();
            var reports = InterfaceProvider.Provide<IStatementReportFactory>();
            // Local helper: a report named after its file, holding one pending unknown credit on a
            // single IBAN for each given id.
            IStatementReport Report(string file, params string[] ids) => reports.Create(file, null, null, null, null, null, null,
                ids.Select(id => transactions.Create(id, TransactionStatus.Pending, TransactionType.UnknownCredit, null, "CH9300762011623852957", null, null, true, null, null, null, null, null, null, null, null)).ToList(), file);

            var engine = Provider.Get<IStatementReportEngine>();
            var first = engine.AddStatementReports(Config, Report("a.xml", "t1", "t2"), Report("b.xml", "t2"));
            var second = engine.AddStatementReports(Config, Report("c.xml", "t1"), Report("d.xml", "t3"));

            // First batch: a.xml brings t1 and t2, so Item1 counts 2 new transactions. b.xml only
            // repeats t2 from the same batch, so Item2 lists it as bringing nothing new.
            Assert.Equal(2, first.Item1);
            Assert.Equal(new[] { "b.xml" }, first.Item2);
            // Second batch: c.xml repeats the stored t1 and is listed, while d.xml adds t3, so the
            // count is 1. All three ids end up pending exactly once.
            Assert.Equal(1, second.Item1);
            Assert.Equal(new[] { "c.xml" }, second.Item2);
            Assert.Equal(new[] { "t1", "t2", "t3" }, Provider.Get<IStatementEngine>().GetPendingStatementTransactionsFromIban(Config, "CH9300762011623852957").Select(t => t.Identification).OrderBy(id => id));
        }

        [Fact]
        public void BankingServiceLinksAccountToContractPerServiceType()
        {
            var engine = Provider.Get<IBankingServiceEngine>();
            Guid account = Guid.NewGuid(), contract = Guid.NewGuid();
            engine.SetService(Config, account, contract, ServiceType.DownloadStatements);
            // Setting the same account, contract and service type twice leaves a single service.
            engine.SetService(Config, account, contract, ServiceType.DownloadStatements);

            Assert.Single(engine.GetAllServices(Config));
            Assert.Equal(contract, engine.GetContract(Config, account, ServiceType.DownloadStatements));
            // Links are kept per service type, so another type on the same account has no
            // contract.
            Assert.Null(engine.GetContract(Config, account, ServiceType.UploadPaymentOrders));

            engine.DeleteService(Config, account, contract, ServiceType.DownloadStatements);
            Assert.Empty(engine.GetServicesFromBankAccount(Config, account));
        }

        [Fact]
        public void ContractChangesAreProjected()
        {
            var engine = Provider.Get<ITransmissionContractEngine>();
            Guid bank = Guid.NewGuid(), contractId = Guid.NewGuid();
            engine.CreateContract(Config, InterfaceProvider.Provide<ITransmissionContractFactory>().CreateEbics(contractId, bank, "Main", Guid.NewGuid(), PlatformType.Production, false));
            // After both modifications, the deactivated, bank-signing and password-stored flags
            // must all read true.
            engine.ModifyEbicsContract(Config, contractId, true, true);
            engine.ModifyContract(Config, contractId, true);

            var contract = (IEbicsContract)engine.GetContract(Config, contractId);
            Assert.Equal(new bool?[] { true, true }, new[] { contract.Desactivated, contract.UseBankSigningService });
            Assert.True(contract.PasswordStored);
            Assert.True(engine.ContractsWithBankIdExist(Config, bank));

            // Deleting the bank's only contract makes ContractsWithBankIdExist false again.
            engine.DeleteContract(Config, contractId);
            Assert.False(engine.ContractsWithBankIdExist(Config, bank));
        }

        [Fact]
        public void NotificationsAreDeletedOnlyWhenANamespaceMatches()
        {
            var engine = Provider.Get<INotificationEngine>();
            engine.AddElementsNotifications(Config, "Bvrs-Pending", new[] { "b1" });
            // Elements-Orders matches nothing that was added, so it emits no event. Elements-Bvrs
            // matches the Bvrs-Pending notification and emits NotificationsDeleted once. The
            // repeat finds nothing left and emits nothing.
            engine.DeleteNotifications(Config, new[] { "Elements-Orders" }, true);
            engine.DeleteNotifications(Config, new[] { "Elements-Bvrs" }, true);
            engine.DeleteNotifications(Config, new[] { "Elements-Bvrs" }, true);

            Assert.Equal(new[] { "ElementsNotificationsAdded", "NotificationsDeleted" }, Emitted);
        }
    }
}
