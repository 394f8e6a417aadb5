/*
 * Registers a creation delegate with InterfaceProvider for each model factory interface, in one
 * call, so that code resolving these interfaces gets the classes from Model.Implementation. Each
 * lambda is only stored here, and no factory object is built until InterfaceProvider runs it. Each
 * line pairs an interface with the class of the same name minus the leading I, grouped by model
 * area. The registrations exist only once Initialize has run.
 */
using Quanotra.Banking.Base;

namespace Quanotra.Banking.Model.Implementation {
    /// <summary>
    /// The class is public and static while DeserializerFactory is internal, so Initialize is how
    /// outside code reaches that implementation through IDeserializerFactory.
    /// </summary>
    public static class ModelInterfaceInitializer {
        public static void Initialize() {
            // Converters are passed on each Create call rather than fixed here, so the lambda
            // takes no arguments. Each deserializer it yields starts from the caller's converters
            // followed by the default list.
            InterfaceProvider.Register<IDeserializerFactory>(() => new DeserializerFactory());

            // The payment area has thirteen registrations. Interfaces live in
            // Model.Payment.Factories and implementations in
            // Model.Implementation.Payment.Factories. Names are written in full so each line stays
            // unambiguous without a using directive per area, and several areas share the segment
            // Factories.
            InterfaceProvider.Register<Model.Payment.Factories.IAccountFactory>(() => new Model.Implementation.Payment.Factories.AccountFactory());
            InterfaceProvider.Register<Model.Payment.Factories.IAddressFactory>(() => new Model.Implementation.Payment.Factories.AddressFactory());
            InterfaceProvider.Register<Model.Payment.Factories.IAtomicPaymentFactory>(() => new Model.Implementation.Payment.Factories.AtomicPaymentFactory());
            InterfaceProvider.Register<Model.Payment.Factories.IOrderInfoFactory>(() => new Model.Implementation.Payment.Factories.OrderInfoFactory());
            InterfaceProvider.Register<Model.Payment.Factories.IOrderDatesFactory>(() => new Model.Implementation.Payment.Factories.OrderDatesFactory());
            InterfaceProvider.Register<Model.Payment.Factories.IOrderGenerationOptionsFactory>(() => new Model.Implementation.Payment.Factories.OrderGenerationOptionsFactory());
            InterfaceProvider.Register<Model.Payment.Factories.IFinancialInstitutionFactory>(() => new Model.Implementation.Payment.Factories.FinancialInstitutionFactory());
            InterfaceProvider.Register<Model.Payment.Factories.IPartyFactory>(() => new Model.Implementation.Payment.Factories.PartyFactory());
            InterfaceProvider.Register<Model.Payment.Factories.IRemittanceInformationFactory>(() => new Model.Implementation.Payment.Factories.RemittanceInformationFactory());
            InterfaceProvider.Register<Model.Payment.Factories.IPaymentFileDefinitionFactory>(() => new Model.Implementation.Payment.Factories.PaymentFileDefinitionFactory());
            InterfaceProvider.Register<Model.Payment.Factories.IPaymentInfoFactory>(() => new Model.Implementation.Payment.Factories.PaymentInfoFactory());
            InterfaceProvider.Register<Model.Payment.Factories.IPaymentTransmissionInfoFactory>(() => new Model.Implementation.Payment.Factories.PaymentTransmissionInfoFactory());
            InterfaceProvider.Register<Model.Payment.Factories.IPaymentExecutionInfoFactory>(() => new Model.Implementation.Payment.Factories.PaymentExecutionInfoFactory());
            
            // Notification reports follow the same Factories layout as the payment area, with a
            // single registration.
            InterfaceProvider.Register<Model.Notification.Factories.INotificationReportFactory>(() => new Model.Implementation.Notification.Factories.NotificationReportFactory());

            // Bvr does not follow the pattern: the interface and its implementation sit directly
            // in the Bvr namespaces with no Factories segment, so a rename or move must keep that
            // path.
            InterfaceProvider.Register<Model.Bvr.IBvrNotificationFactory>(() => new Model.Implementation.Bvr.BvrNotificationFactory());

            // Status reports read back by the engine.
            InterfaceProvider.Register<Model.StatusReport.Factories.IStatusReportFactory>(() => new Model.Implementation.StatusReport.Factories.StatusReportFactory());

            // The statement area has seven registrations covering the report, its transactions and
            // details, balances, amounts, transaction codes and accounting info. A new statement
            // factory interface gets no registration from this method unless a line is added here.
            InterfaceProvider.Register<Model.Statement.Factories.IStatementReportFactory>(() => new Model.Implementation.Statement.Factories.StatementReportFactory());
            InterfaceProvider.Register<Model.Statement.Factories.IStatementTransactionFactory>(() => new Model.Implementation.Statement.Factories.StatementTransactionFactory());
            InterfaceProvider.Register<Model.Statement.Factories.IStatementTransactionDetailFactory>(() => new Model.Implementation.Statement.Factories.StatementTransactionDetailFactory());
            InterfaceProvider.Register<Model.Statement.Factories.IBalanceFactory>(() => new Model.Implementation.Statement.Factories.BalanceFactory());
            InterfaceProvider.Register<Model.Statement.Factories.IAmountInfoFactory>(() => new Model.Implementation.Statement.Factories.AmountInfoFactory());
            InterfaceProvider.Register<Model.Statement.Factories.IBankTransactionCodesFactory>(() => new Model.Implementation.Statement.Factories.BankTransactionCodesFactory());
            InterfaceProvider.Register<Model.Statement.Factories.IAccountingInfoFactory>(() => new Model.Implementation.Statement.Factories.AccountingInfoFactory());

            // The account area has nineteen registrations, from here through the transaction rule
            // matcher, all under Model.Account.Factories. Blank lines split them into banks and
            // accounts, the reference format, the banking service, and accounting plans with their
            // rates, codes, periods, contracts and rules.
            InterfaceProvider.Register<Model.Account.Factories.IBankAccountFactory>(() => new Model.Implementation.Account.Factories.BankAccountFactory());
            InterfaceProvider.Register<Model.Account.Factories.IBankFactory>(() => new Model.Implementation.Account.Factories.BankFactory());
            InterfaceProvider.Register<Model.Account.Factories.IAccountingOptionsFactory>(() => new Model.Implementation.Account.Factories.AccountingOptionsFactory());

            // Bvr reference formats belong to the account area's Factories namespace, unlike the
            // Bvr notification factory registered above.
            InterfaceProvider.Register<Model.Account.Factories.IBvrReferenceFormatFactory>(() => new Model.Implementation.Account.Factories.BvrReferenceFormatFactory());

            InterfaceProvider.Register<Model.Account.Factories.IBankingServiceFactory>(() => new Model.Implementation.Account.Factories.BankingServiceFactory());

            // The plan template configuration, template and plan factories sit side by side. Each
            // lambda is only stored, none of these lines builds an object, and no interface
            // appears twice in this method.
            InterfaceProvider.Register<Model.Account.Factories.IAccountingPlanTemplateConfigurationFactory>(() => new Model.Implementation.Account.Factories.AccountingPlanTemplateConfigurationFactory());
            InterfaceProvider.Register<Model.Account.Factories.IAccountingPlanTemplateFactory>(() => new Model.Implementation.Account.Factories.AccountingPlanTemplateFactory());
            InterfaceProvider.Register<Model.Account.Factories.IAccountingPlanFactory>(() => new Model.Implementation.Account.Factories.AccountingPlanFactory());
            InterfaceProvider.Register<Model.Account.Factories.IAccountingSettingsFactory>(() => new Model.Implementation.Account.Factories.AccountingSettingsFactory());
            InterfaceProvider.Register<Model.Account.Factories.IAccountingAccountFactory>(() => new Model.Implementation.Account.Factories.AccountingAccountFactory());
            InterfaceProvider.Register<Model.Account.Factories.IForeignCurrencyFactory>(() => new Model.Implementation.Account.Factories.ForeignCurrencyFactory());
            InterfaceProvider.Register<Model.Account.Factories.IVatRateFactory>(() => new Model.Implementation.Account.Factories.VatRateFactory());
            InterfaceProvider.Register<Model.Account.Factories.ITimeRateFactory>(() => new Model.Implementation.Account.Factories.TimeRateFactory());
            InterfaceProvider.Register<Model.Account.Factories.IVatCodeFactory>(() => new Model.Implementation.Account.Factories.VatCodeFactory());
            InterfaceProvider.Register<Model.Account.Factories.IAnalyticCodeFactory>(() => new Model.Implementation.Account.Factories.AnalyticCodeFactory());
            InterfaceProvider.Register<Model.Account.Factories.IAccountingPeriodFactory>(() => new Model.Implementation.Account.Factories.AccountingPeriodFactory());
            InterfaceProvider.Register<Model.Account.Factories.ITransmissionContractFactory>(() => new Model.Implementation.Account.Factories.TransmissionContractFactory());
            InterfaceProvider.Register<Model.Account.Factories.ITransactionRuleFactory>(() => new Model.Implementation.Account.Factories.TransactionRuleFactory());
            InterfaceProvider.Register<Model.Account.Factories.ITransactionRuleMatcherFactory>(() => new Model.Implementation.Account.Factories.TransactionRuleMatcherFactory());

            // The Ebics area has eight registrations, for users, partners, banks, key stores, bank
            // keys, and the letter types with their fields. Interface and implementation again sit
            // in matching Factories namespaces.
            InterfaceProvider.Register<Model.Ebics.Factories.IEbicsUserFactory>(() => new Model.Implementation.Ebics.Factories.EbicsUserFactory());
            InterfaceProvider.Register<Model.Ebics.Factories.IEbicsPartnerFactory>(() => new Model.Implementation.Ebics.Factories.EbicsPartnerFactory());
            InterfaceProvider.Register<Model.Ebics.Factories.IEbicsBankFactory>(() => new Model.Implementation.Ebics.Factories.EbicsBankFactory());
            InterfaceProvider.Register<Model.Ebics.Factories.IEbicsKeyStoreFactory>(() => new Model.Implementation.Ebics.Factories.EbicsKeyStoreFactory());
            InterfaceProvider.Register<Model.Ebics.Factories.IEbicsBankKeysFactory>(() => new Model.Implementation.Ebics.Factories.EbicsBankKeysFactory());
            InterfaceProvider.Register<Model.Ebics.Factories.IEbicsLettersFactory>(() => new Model.Implementation.Ebics.Factories.EbicsLettersFactory());
            InterfaceProvider.Register<Model.Ebics.Factories.IEbicsStructuredLetterFactory>(() => new Model.Implementation.Ebics.Factories.EbicsStructuredLetterFactory());
            InterfaceProvider.Register<Model.Ebics.Factories.IEbicsLetterFieldFactory>(() => new Model.Implementation.Ebics.Factories.EbicsLetterFieldFactory());

            // The Clx area has two registrations, for access and for report identifiers.
            InterfaceProvider.Register<Model.Clx.Factories.IClxAccessFactory>(() => new Model.Implementation.Clx.Factories.ClxAccessFactory());
            InterfaceProvider.Register<Model.Clx.Factories.IClxReportIdFactory>(() => new Model.Implementation.Clx.Factories.ClxReportIdFactory());

            // Serializable files have a single registration, and the File area's interface and
            // implementation namespaces mirror each other like the others.
            InterfaceProvider.Register<Model.File.Factories.ISerializableFileFactory>(() => new Model.Implementation.File.Factories.SerializableFileFactory());

            // The Pay area has two response factories, for IBAN and for updates. The three
            // validation registrations for reports, field names and messages follow without a
            // blank line.
            InterfaceProvider.Register<Model.Pay.Factories.IIbanResponseFactory>(() => new Model.Implementation.Pay.Factories.IbanResponseFactory());
            InterfaceProvider.Register<Model.Pay.Factories.IUpdatesResponseFactory>(() => new Model.Implementation.Pay.Factories.UpdatesResponseFactory());
            InterfaceProvider.Register<Model.Validation.Factories.IValidationReportFactory>(() => new Model.Implementation.Validation.Factories.ValidationReportFactory());
            InterfaceProvider.Register<Model.Validation.Factories.IValidationReportFieldNameFactory>(() => new Model.Implementation.Validation.Factories.ValidationReportFieldNameFactory());
            InterfaceProvider.Register<Model.Validation.Factories.IValidationReportMessageFactory>(() => new Model.Implementation.Validation.Factories.ValidationReportMessageFactory());

            // Dynamic fields and save content each get one registration, which ends the list. A
            // new model factory interface is added by appending another Register line in its area.
            InterfaceProvider.Register<Model.Dynamic.Factories.IDynamicFieldFactory>(() => new Model.Implementation.Dynamic.Factories.DynamicFieldFactory());

            InterfaceProvider.Register<Model.Save.Factories.ISaveContentFactory>(() => new Model.Implementation.Save.Factories.SaveContentFactory());
        }
    }
}
