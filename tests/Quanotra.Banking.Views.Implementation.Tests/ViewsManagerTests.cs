/*
 * Checks how domain events fed to a views manager reshape the LiteDB collections it keeps, one
 * scenario per test. The constructor runs the five interface initializers before any
 * InterfaceProvider.Provide call. It then builds a user configuration pointing at a fresh
 * temporary folder, creates the manager from it and blocks on Load; Dispose closes the manager,
 * then removes the folder. Tests build model objects through factories, push events through Apply
 * and read the resulting documents straight from the manager's database, mostly through Rows.
 */
using System.Reactive.Linq;
using LiteDB;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Implementation;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.EventStore.Implementation;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Model.Implementation;
using Quanotra.Banking.Storage.Implementation;
using Quanotra.Banking.Views;
using Quanotra.Banking.Views.Implementation;
using Xunit;

namespace Quanotra.Banking.Views.Implementation.Tests
{
    public sealed class ViewsManagerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own temporary folder
        /// and therefore its own database.
        /// </summary>
        private readonly string DataPath = Directory.CreateTempSubdirectory().FullName;
        private readonly IViewsManager Views;
        private readonly IDomainEventFactory Events;

        public ViewsManagerTests()
        {
            BaseInterfaceInitializer.Initialize();
            StorageInterfaceInitializer.Initialize();
            ModelInterfaceInitializer.Initialize();
            EventStoreInterfaceInitializer.Initialize();
            ViewsInterfaceInitializer.Initialize();
            var config = InterfaceProvider.Provide<IUserConfigFactory>().Create("Acme", dataPath: DataPath);
            Events = InterfaceProvider.Provide<IDomainEventFactory>();
            Views = InterfaceProvider.Provide<IViewsManagerFactory>().Create(config);
            // Waiting here means no test applies an event before the manager has finished loading.
            Views.Load(false).Wait();
        }

        public void Dispose()
        {
            // The manager is disposed before the folder is deleted, so the database it opened
            // under DataPath is released first.
            Views.Dispose();
            Directory.Delete(DataPath, true);
        }

        /// <summary>
        /// All events go through the same OnEvent call with fixed extra arguments, so the tests
        /// differ only in the event they apply.
        /// </summary>
        private void Apply(IDomainEvent evt) => Views.OnEvent("1-0", evt, "test", new Dictionary<string, string>(), true);

        /// <summary>
        /// Reads one field of every document in a collection as a string and sorts the values, so
        /// assertions do not depend on the order in which the collection returns documents.
        /// </summary>
        private string[] Rows(string table, string field) =>
            Views.GetDb().Db.GetCollection(table).FindAll().Select(doc => doc[field].AsString).OrderBy(v => v).ToArray();

        [Fact]
        public void PendingPaymentFollowsItsAccountTitle()
        {
            var id = Guid.NewGuid();
            var account = InterfaceProvider.Provide<IBankAccountFactory>().CreateIban(id, "Main", null, null, null, null, null, null,
                "CH9300762011623852957", "CHF", "Acme SA", null, null, null, null, null);
            // The payment points at the account only through its id, yet its row in
            // PendingPayments is expected to show the account title "Main".
            var payment = InterfaceProvider.Provide<IAtomicPaymentFactory>().Create("p1", null, "Iban", id, false, null, 10m, "CHF",
                null, null, null, null, null, null, null, null, null, null, null);

            Apply(Events.IbanAccountCreated(account));
            Apply(Events.PaymentsCreated(new[] { payment }));
            Assert.Equal(new[] { "Main" }, Rows("PendingPayments", "Title"));

            // Renaming the account to "Salaries" must update both the account row and the title
            // held in the pending payment's row; the second assertion checks that copy.
            Apply(Events.IbanAccountModified(id, "Salaries", null, null, "CHF", null, "Acme SA", null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null));
            Assert.Equal(new[] { "Salaries" }, Rows("IbanAccounts", "Title"));
            Assert.Equal(new[] { "Salaries" }, Rows("PendingPayments", "Title"));
        }

        [Fact]
        public void AnArchivedOrderModifiedWithoutAStatusTakesItsNewTitle()
        {
            var id = Guid.NewGuid();
            var order = InterfaceProvider.Provide<IOrderInfoFactory>().Create(id, Guid.NewGuid(), "Old", null, null,
                Model.Payment.TransmissionStatus.Untransmitted, null, new string[0], false, null);
            // Creation, manual transmission and archiving put the order in the ArchivedOrders
            // collection before the modification is applied.
            Apply(Events.OrderCreated(order));
            Apply(Events.OrderManuallyTransmitted(id, new Tuple<string, string>[0], DateTime.Now));
            Apply(Events.OrderArchived(id, new Tuple<string, string>[0], DateTime.Now));

            Apply(Events.OrderModified(id, DateTime.Now, "New", null, null, true, Guid.NewGuid(), null, null, null, null, null, null));
            Assert.Equal(new[] { "New" }, Rows("ArchivedOrders", "Title"));
        }

        [Fact]
        public void AnOrderLosingSomePaymentsKeepsTheHeadersOfThoseLeft()
        {
            var id = Guid.NewGuid();
            var orderId = Guid.NewGuid();
            // Builds a payment on the test account carrying one text dynamic field with the given
            // name and the value "x"; the two payments differ only in that name.
            Model.Payment.IAtomicPayment Payment(string paymentId, string field) => InterfaceProvider.Provide<IAtomicPaymentFactory>().Create(paymentId, null, "Iban", id,
                false, null, 10m, "CHF", null, null, null, null, null, null, null, null, null, null, new Dictionary<string, Model.Dynamic.IDynamicField>
                { { field, InterfaceProvider.Provide<Model.Dynamic.Factories.IDynamicFieldFactory>().Create(new Dictionary<string, string>(),
                    Model.Dynamic.DynamicFieldType.TextField, "x", Model.Dynamic.DynamicValueType.String, null) } });
            Apply(Events.IbanAccountCreated(InterfaceProvider.Provide<IBankAccountFactory>().CreateIban(id, "Main", null, null, null, null, null, null,
                "CH9300762011623852957", "CHF", "Acme SA", null, null, null, null, null)));
            Apply(Events.PaymentsCreated(new[] { Payment("p1", "kept"), Payment("p2", "removed") }));
            Apply(Events.OrderCreated(InterfaceProvider.Provide<IOrderInfoFactory>().Create(orderId, id, "Order", null, null,
                Model.Payment.TransmissionStatus.Untransmitted, null, new string[0], false, null)));
            Apply(Events.OrderPaymentsAdded(orderId, new[] { Tuple.Create("p1", "p1"), Tuple.Create("p2", "p2") }));

            // After p2 leaves the order only p1's field remains, so DynamicHeaders must list just
            // DynamicFields.kept and drop DynamicFields.removed.
            Apply(Events.OrderPaymentsRemoved(orderId, new[] { Tuple.Create("p2", "p2") }));
            var headers = Views.GetDb().Db.GetCollection("PendingOrders").FindAll().Single()["DynamicHeaders"].AsArray;
            Assert.Equal(new[] { "DynamicFields.kept" }, headers.Select(header => header["Field"].AsString));
        }

        [Fact]
        public void ANumberFieldWithADecimalPointKeepsItsValueUnderACommaCulture()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // Under de-DE the comma is the decimal separator and the dot groups digits, so parsing
            // "1.5" with the current culture would not give 1.5; the finally block restores the
            // previous culture for whatever runs next on this thread.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var field = InterfaceProvider.Provide<Model.Dynamic.Factories.IDynamicFieldFactory>().Create(new Dictionary<string, string>(),
                    Model.Dynamic.DynamicFieldType.TextField, "1.5", Model.Dynamic.DynamicValueType.Number, null);
                var id = Guid.NewGuid();
                var payment = InterfaceProvider.Provide<IAtomicPaymentFactory>().Create("p1", null, "Iban", id, false, null, 10m, "CHF",
                    null, null, null, null, null, null, null, null, null, null, new Dictionary<string, Model.Dynamic.IDynamicField> { { "rate", field } });

                Apply(Events.IbanAccountCreated(InterfaceProvider.Provide<IBankAccountFactory>().CreateIban(id, "Main", null, null, null, null, null, null,
                    "CH9300762011623852957", "CHF", "Acme SA", null, null, null, null, null)));
                Apply(Events.PaymentsCreated(new[] { payment }));

                // The stored value must be the number 1.5 read back as a double.
                Assert.Equal(1.5, Views.GetDb().Db.GetCollection("PendingPayments").FindAll().Single()["DynamicFields"]["rate"]["Value"].AsDouble);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DeletingANamespaceKeepsItsChildrenUnlessAsked()
        {
            // Three element notifications under the namespaces Payments, Payments.Pending and
            // Orders; Rows sorts their element ids, giving o1 before p2.
            Apply(Events.ElementsNotificationsAdded("Payments", new[] { "p1" }));
            Apply(Events.ElementsNotificationsAdded("Payments.Pending", new[] { "p2" }));
            Apply(Events.ElementsNotificationsAdded("Orders", new[] { "o1" }));

            // Deleting the single notification Elements-Payments-p1 with the flag false leaves the
            // child namespace's p2 and the unrelated o1 in place.
            Apply(Events.NotificationsDeleted(new[] { "Elements-Payments-p1" }, false));
            Assert.Equal(new[] { "o1", "p2" }, Rows("Notifications", "ElementId"));

            // With the flag set, deleting the Payments namespace also removes Payments.Pending and
            // its p2, leaving only o1.
            Apply(Events.NotificationsDeleted(new[] { "Elements-Payments" }, true));
            Assert.Equal(new[] { "o1" }, Rows("Notifications", "ElementId"));
        }
    }
}
