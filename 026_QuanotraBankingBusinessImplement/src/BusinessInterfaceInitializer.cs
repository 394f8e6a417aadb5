/*
 * Registers, with the shared InterfaceProvider, one construction delegate for each business
 * interface of this library, pairing it with its concrete implementation: account validation,
 * payment factories and processing, QR bills, and the parsers, classifiers and validators for
 * status reports, notifications, BVR, accounting plans, statements and DTA files, plus shared
 * utilities. Nothing is built here; each lambda only records how to create an instance. Initialize
 * has to run before any caller asks InterfaceProvider.Provide for one of these interfaces, because
 * Provide can only hand out what has been registered.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Account.Validation;
using Quanotra.Banking.Business.AccountingPlan;
using Quanotra.Banking.Business.Bvr;
using Quanotra.Banking.Business.Dta;
using Quanotra.Banking.Business.Implementation.Account.Validation;
using Quanotra.Banking.Business.Implementation.AccountingPlan;
using Quanotra.Banking.Business.Implementation.Bvr;
using Quanotra.Banking.Business.Implementation.Dta;
using Quanotra.Banking.Business.Implementation.Notification;
using Quanotra.Banking.Business.Implementation.Payment;
using Quanotra.Banking.Business.Implementation.Payment.Factories;
using Quanotra.Banking.Business.Implementation.Payment.Generation;
using Quanotra.Banking.Business.Implementation.Payment.Validation;
using Quanotra.Banking.Business.Implementation.QRBill;
using Quanotra.Banking.Business.Implementation.StatusReport;
using Quanotra.Banking.Business.Implementation.Statement;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Notification;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Payment.Factories;
using Quanotra.Banking.Business.Payment.Generation;
using Quanotra.Banking.Business.Payment.Validation;
using Quanotra.Banking.Business.QRBill;
using Quanotra.Banking.Business.StatusReport;
using Quanotra.Banking.Business.Statement;
using Quanotra.Banking.Business.Utils;

namespace Quanotra.Banking.Business.Implementation
{
    /// <summary>
    /// This class holds methods to initialize all interfaces inside Business.Implementation library.
    /// </summary>
    public sealed class BusinessInterfaceInitializer
    {
        /// <summary>
        /// One pass over all registrations of this library; the groups are independent of each
        /// other, so their order here does not matter to callers.
        /// </summary>
        public static void Initialize()
        {
            // Each Register call stores a lambda rather than an object, so the implementation is
            // only constructed when InterfaceProvider invokes the lambda on a request.
            InterfaceProvider.Register<IBankAccountValidator>(() => new BankAccountValidator());

            // One factory per payment kind, each behind its own interface; the payment type
            // factory, validator, generator, file factory and guesser registered after them
            // complete the payment group.
            InterfaceProvider.Register<IBankIsPaymentFactory>(() => new BankIsPaymentFactory());
            InterfaceProvider.Register<IChequePaymentFactory>(() => new ChequePaymentFactory());
            InterfaceProvider.Register<IDomesticForeignCurrencyPaymentFactory>(() => new DomesticForeignCurrencyPaymentFactory());
            InterfaceProvider.Register<IDomesticPaymentFactory>(() => new DomesticPaymentFactory());
            InterfaceProvider.Register<IDomesticQrIbanPaymentFactory>(() => new DomesticQrIbanPaymentFactory());
            InterfaceProvider.Register<IDomesticPostalOrderPaymentFactory>(() => new DomesticPostalOrderPaymentFactory());
            InterfaceProvider.Register<IInternationalPaymentFactory>(() => new InternationalPaymentFactory());
            InterfaceProvider.Register<IIsrPaymentFactory>(() => new IsrPaymentFactory());
            InterfaceProvider.Register<IPostalIsPaymentFactory>(() => new PostalIsPaymentFactory());
            InterfaceProvider.Register<ISepaPaymentFactory>(() => new SepaPaymentFactory());
            InterfaceProvider.Register<IPaymentTypeFactory>(() => new PaymentTypeFactory());
            InterfaceProvider.Register<IPaymentValidator>(() => new PaymentValidator());
            InterfaceProvider.Register<IPaymentGenerator>(() => new PaymentGenerator());
            InterfaceProvider.Register<IPaymentFileFactory>(() => new PaymentFileFactory());
            InterfaceProvider.Register<IPaymentGuesser>(() => new PaymentGuesser());

            // QR bill generation is the only member of its group.
            InterfaceProvider.Register<IQRBillGenerator>(() => new QRBillGenerator());

            // Input kinds are handled by a parser paired with a classifier, and each pair is
            // registered together; status reports come first, then notifications, BVR, accounting
            // plans and statements.
            InterfaceProvider.Register<IStatusReportParser>(() => new StatusReportParser());
            InterfaceProvider.Register<IStatusReportClassifier>(() => new StatusReportClassifier());
            
            InterfaceProvider.Register<INotificationParser>(() => new NotificationParser());
            InterfaceProvider.Register<INotificationClassifier>(() => new NotificationClassifier());

            InterfaceProvider.Register<IBvrParser>(() => new BvrParser());
            InterfaceProvider.Register<IBvrValidator>(() => new BvrValidator());
            InterfaceProvider.Register<IBvrClassifier>(() => new BvrClassifier());

            InterfaceProvider.Register<IAccountingPlanParser>(() => new AccountingPlanParser());
            InterfaceProvider.Register<IAccountingPlanClassifier>(() => new AccountingPlanClassifier());

            InterfaceProvider.Register<IStatementParser>(() => new StatementParser());
            InterfaceProvider.Register<IStatementClassifier>(() => new StatementClassifier());
            // Statements are the only input kind here whose group also registers a validator next
            // to the parser and classifier.
            InterfaceProvider.Register<IStatementValidator>(() => new StatementValidator());

            // DTA files get a parser only; no classifier or validator is registered for them.
            InterfaceProvider.Register<IDtaParser>(() => new DtaParser());

            // Shared helpers for finance values, parse error creation and checksums, resolved by
            // other parts of the library through the same provider.
            InterfaceProvider.Register<IFinanceUtilsFactory>(() => new FinanceUtilsFactory());
            InterfaceProvider.Register<IParsingFileErrorFactory>(() => new ParsingFileErrorFactory());
            InterfaceProvider.Register<IChecksumUtils>(() => new ChecksumUtils());
        }
    }
}
