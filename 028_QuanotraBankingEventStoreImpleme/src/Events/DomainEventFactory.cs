/*
 * Builds event-store domain events and converts them to and from JSON. Each public factory method
 * stamps a new event with a fresh Guid, the local current time and an integer argument, then
 * forwards its own arguments unchanged. The integer is 1 for most events and 2 for
 * PaymentsRejected, BankCreated, BankUpdated and TransmissionContractCreated; the three
 * status-report methods pass none of these. The constructor fills two read-only properties:
 * serializer settings that ExportToJson uses, and a deserializer that CreateFromJson uses. That
 * deserializer carries converters for model interfaces, and its DomainEvent converter routes into
 * CreateDomainEvent, which picks the concrete event class from the JSON "Type" property.
 */
using System;


namespace Quanotra.Banking.EventStore.Implementation.Events
{
  using System.Collections.Generic;
  using Quanotra.Banking.Base;
  using Quanotra.Banking.Base.Json;
  using Quanotra.Banking.EventStore.Events;
  using Quanotra.Banking.Model;
  using Quanotra.Banking.Model.Account;
  using Quanotra.Banking.Model.Account.Factories;
  using Quanotra.Banking.Model.Clx;
  using Quanotra.Banking.Model.Dynamic;
  using Quanotra.Banking.Model.Dynamic.Factories;
  using Quanotra.Banking.Model.Ebics;
  using Quanotra.Banking.Model.Ebics.Factories;
  using Quanotra.Banking.Model.Payment;
  using Quanotra.Banking.Model.Payment.Factories;
  using Quanotra.Banking.Model.Statement;
  using Quanotra.Banking.Model.Bvr;
  using Quanotra.Banking.Model.Validation;
  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;
  using Newtonsoft.Json.Linq;
  using System.Globalization;
  using Quanotra.Banking.Model.Statement.Factories;
  using Quanotra.Banking.Model.Validation.Factories;
  using Quanotra.Banking.Model.Clx.Factories;
  using Quanotra.Banking.Model.StatusReport;
  using Quanotra.Banking.Model.StatusReport.Factories;

  /// <summary>
  /// Implements both the event-creation interface and the JSON round trip for IDomainEvent, so one
  /// instance both creates events and stores or reloads them.
  /// </summary>
  class DomainEventFactory : IDomainEventFactory, IJsonSerializable<IDomainEvent>
  {
    /// <summary>
    /// The constructor must finish before CreateFromJson or ExportToJson is used, since both read
    /// the properties set here; neither property is changed afterwards.
    /// </summary>
    public DomainEventFactory()
    {
      // Output settings used only by ExportToJson; reading JSON goes through the separate
      // deserializer built below.
      JsonSerializerSettings s = new JsonSerializerSettings();
      // Properties that are null are left out of the JSON instead of being written as null, so
      // optional members of an event may be absent when it is read back.
      s.NullValueHandling = NullValueHandling.Ignore;
      // Enums are written by name rather than by number, so renaming an enum member changes the
      // stored text of new events.
      s.Converters = new JsonConverter[] { new StringEnumConverter() };
      // Invariant culture keeps number and date formatting independent of the machine's regional
      // settings, so output is the same on any host.
      s.Culture = CultureInfo.InvariantCulture;

      this.SerializationSettings = s;
      // Each converter is built for one model interface. FactoryElementConverter entries name the
      // factory interface for that element. LambdaConverter entries hand the JSON object to a
      // private method of this class. IBvrAccount and IIbanAccount share CreateBankAccount, and
      // the two accounting-plan interfaces share CreateAccountingPlan. The last entry registers
      // CreateDomainEvent for DomainEvent, which is the type CreateFromJson asks for. Method-group
      // arguments bind to this instance, so the delegates are valid as soon as the constructor
      // runs.
      this.Deserializer = InterfaceProvider.Provide<IDeserializerFactory>().Create(
        new FactoryElementConverter<IBankFactory, IBank>(),
        new FactoryElementConverter<IBankAccountFactory, IBankAccount>(),
        new FactoryElementConverter<IBvrReferenceFormatFactory, IBvrReferenceFormat>(),
        new FactoryElementConverter<ITransmissionContractFactory, ITransmissionContract>(),
        new FactoryElementConverter<IAccountFactory, IAccount>(),
        new FactoryElementConverter<IAddressFactory, IAddress>(),
        new FactoryElementConverter<IFinancialInstitutionFactory, IFinancialInstitution>(),
        new FactoryElementConverter<IPartyFactory, IParty>(),
        new FactoryElementConverter<IAccountingPlanFactory, IAccountingPlan>(),
        new FactoryElementConverter<IBvrNotificationFactory, IBvrNotification>(),
        new FactoryElementConverter<IEbicsUserFactory, IEbicsUser>(),
        new FactoryElementConverter<IEbicsPartnerFactory, IEbicsPartner>(),
        new FactoryElementConverter<IEbicsBankFactory, IEbicsBank>(),
        new FactoryElementConverter<IEbicsLettersFactory, IEbicsLetters>(),
        new FactoryElementConverter<IClxReportIdFactory, IClxReportId>(),
        new FactoryElementConverter<IOrderInfoFactory, IOrderInfo>(),
        new FactoryElementConverter<IAtomicPaymentFactory, IAtomicPayment>(),
        new FactoryElementConverter<IDynamicFieldFactory, IDynamicField>(),
        new FactoryElementConverter<IPaymentFileDefinitionFactory, IPaymentFileDefinition>(),
        new FactoryElementConverter<IPaymentInfoFactory, IPaymentInfo>(),
        new FactoryElementConverter<IPaymentTransmissionInfoFactory, IPaymentTransmissionInfo>(),
        new FactoryElementConverter<IPaymentExecutionInfoFactory, IPaymentExecutionInfo>(),
        new FactoryElementConverter<IStatementReportFactory, IStatementReport>(),
        new FactoryElementConverter<IValidationReportFactory, IValidationReport>(),
        new FactoryElementConverter<IStatusReportFactory, IStatusReport>(),
        new LambdaConverter<IBvrAccount>(this.CreateBankAccount),
        new LambdaConverter<IIbanAccount>(this.CreateBankAccount),
        new FactoryElementConverter<IAccountingPlanTemplateFactory, IAccountingPlanTemplate>(),
        new LambdaConverter<IBvrAccountingPlan>(this.CreateAccountingPlan),
        new LambdaConverter<IIbanAccountingPlan>(this.CreateAccountingPlan),
        new LambdaConverter<DomainEvent>(this.CreateDomainEvent));
    }

    #region IDomainEventFactory Members

    /// <summary>
    /// Every factory method below follows this shape: Guid.NewGuid makes each call produce a
    /// distinct event id, even for identical arguments.
    /// </summary>
    public IDomainEvent BvrsCreated(IBvrNotification[] bvrs)
    {
      // DateTime.Now gives a local-time value with Kind Local, not UTC, so the stamp depends on
      // the host's time zone.
      return new BvrsCreated(Guid.NewGuid(), DateTime.Now, 1, bvrs);
    }

    /// <summary>
    /// The acked, unacked, removed, restored and deleted BVR events all take the same string id
    /// array and differ only in the event class built.
    /// </summary>
    public IDomainEvent BvrsAcked(string[] bvrIds)
    {
      return new BvrsAcked(Guid.NewGuid(), DateTime.Now, 1, bvrIds);
    }

    public IDomainEvent BvrsUnacked(string[] bvrIds)
    {
      return new BvrsUnacked(Guid.NewGuid(), DateTime.Now, 1, bvrIds);
    }

    public IDomainEvent BvrsRemoved(string[] bvrIds)
    {
      return new BvrsRemoved(Guid.NewGuid(), DateTime.Now, 1, bvrIds);
    }

    public IDomainEvent BvrsRestored(string[] bvrIds)
    {
      return new BvrsRestored(Guid.NewGuid(), DateTime.Now, 1, bvrIds);
    }

    /// <summary>
    /// Pairs one BVR id with its validation report; the report object is handed to the event as
    /// given.
    /// </summary>
    public IDomainEvent BvrValidated(string bvrId, IValidationReport report)
    {
      return new BvrValidated(Guid.NewGuid(), DateTime.Now, 1, bvrId, report);
    }

    /// <summary>
    /// The three strings are forwarded by position, so a swapped pair still compiles; keep the
    /// order aligned with the BvrUpdated constructor.
    /// </summary>
    public IDomainEvent BvrUpdated(string bvrId, string clientBvrNumber, IParty creditor, string v11Line)
    {
      return new BvrUpdated(Guid.NewGuid(), DateTime.Now, 1, bvrId, clientBvrNumber, creditor, v11Line);
    }

    public IDomainEvent BvrsDeleted(string[] bvrIds)
    {
      return new BvrsDeleted(Guid.NewGuid(), DateTime.Now, 1, bvrIds);
    }
    #endregion
    #region IDomainEventFactory Members

    /// <summary>
    /// Each tuple holds a string and a byte array, passed through with no inspection of either
    /// part.
    /// </summary>
    public IDomainEvent BvImagesCreated(Tuple<string, byte[]>[] images)
    {
      return new BvImagesCreated(Guid.NewGuid(), DateTime.Now, 1, images);
    }

    public IDomainEvent BvImageDeleted(string imageId)
    {
      return new BvImageDeleted(Guid.NewGuid(), DateTime.Now, 1, imageId);
    }

    public IDomainEvent PaymentFileDefinitionCreated(IPaymentFileDefinition definition)
    {
      return new PaymentFileDefinitionCreated(Guid.NewGuid(), DateTime.Now, 1, definition);
    }

    public IDomainEvent PaymentFileDefinitionUpdated(IPaymentFileDefinition definition)
    {
      return new PaymentFileDefinitionUpdated(Guid.NewGuid(), DateTime.Now, 1, definition);
    }

    /// <summary>
    /// The event is keyed by an order id Guid rather than by a definition object, unlike the create
    /// and update methods above.
    /// </summary>
    public IDomainEvent PaymentFileDefinitionDeleted(Guid orderId)
    {
      return new PaymentFileDefinitionDeleted(Guid.NewGuid(), DateTime.Now, 1, orderId);
    }

    /// <summary>
    /// Raw file content travels as a byte array together with the order id it belongs to; the
    /// update method takes the same pair.
    /// </summary>
    public IDomainEvent RawPaymentFileCreated(Guid orderId, byte[] content)
    {
      return new RawPaymentFileCreated(Guid.NewGuid(), DateTime.Now, 1, orderId, content);
    }

    public IDomainEvent RawPaymentFileUpdated(Guid orderId, byte[] content)
    {
      return new RawPaymentFileUpdated(Guid.NewGuid(), DateTime.Now, 1, orderId, content);
    }

    public IDomainEvent RawPaymentFileDeleted(Guid orderId)
    {
      return new RawPaymentFileDeleted(Guid.NewGuid(), DateTime.Now, 1, orderId);
    }

    public IDomainEvent ReconciliationEnabled(string crbDocumentId)
    {
      return new ReconciliationEnabled(Guid.NewGuid(), DateTime.Now, 1, crbDocumentId);
    }

    /// <summary>
    /// Carries nothing beyond the id, timestamp and integer, since disabling takes no argument.
    /// </summary>
    public IDomainEvent ReconciliationDisabled()
    {
      return new ReconciliationDisabled(Guid.NewGuid(), DateTime.Now, 1);
    }

    public IDomainEvent StatementReportsCreated(IStatementReport[] reports)
    {
      return new StatementReportsCreated(Guid.NewGuid(), DateTime.Now, 1, reports);
    }

    /// <summary>
    /// Transactions are addressed by pairs of strings, the same tuple shape used by the removed,
    /// restored, unreconciliated and deleted variants.
    /// </summary>
    public IDomainEvent StatementTransactionsReconciliated(Tuple<string, string>[] transactionIds)
    {
      return new StatementTransactionsReconciliated(Guid.NewGuid(), DateTime.Now, 1, transactionIds);
    }

    public IDomainEvent StatementTransactionsRemoved(Tuple<string, string>[] transactionIds)
    {
      return new StatementTransactionsRemoved(Guid.NewGuid(), DateTime.Now, 1, transactionIds);
    }

    public IDomainEvent StatementTransactionsRestored(Tuple<string, string>[] transactionIds)
    {
      return new StatementTransactionsRestored(Guid.NewGuid(), DateTime.Now, 1, transactionIds);
    }

    public IDomainEvent StatementTransactionsUnreconciliated(Tuple<string, string>[] transactionIds)
    {
      return new StatementTransactionsUnreconciliated(Guid.NewGuid(), DateTime.Now, 1, transactionIds);
    }

    /// <summary>
    /// Every parameter is forwarded positionally in declaration order. Most neighbours are strings
    /// or nullable decimals of the same type, so the compiler cannot catch a misplaced argument.
    /// Adding or moving a field means changing this signature, the call below and the event
    /// constructor together.
    /// </summary>
    public IDomainEvent StatementTransactionModified(
      string identification,
      string transactionIdentification,
      TransactionType transactionType,
      string matchingRule,
      string bvrNumber,
      TransactionManagement management,
      CustomTransactionManagement customManagement,
      string transitAccount,
      string customTransitAccount,
      string assetsAccount,
      string customAssetsAccount,
      string groupNumber,
      string customGroupNumber,
      string pieceNumber,
      string customPieceNumber,
      string customAccountingLabel,
      string synthesizedAccountingLabel,
      string vatCode,
      string customVatCode,
      decimal? vatRate,
      decimal? customVatRate,
      string analyticCode,
      string customAnalyticCode,
      AccountingTextType accountingTextType,
      string accountingPeriod,
      string templateIdentification,
      IValidationReport validation)
    {
      // The first three arguments are the shared stamp; the rest mirror the parameter list one for
      // one.
      return new StatementTransactionModified(
        Guid.NewGuid(),
        DateTime.Now,
        1,
        identification,
        transactionIdentification,
        transactionType,
        matchingRule,
        bvrNumber,
        management,
        customManagement,
        transitAccount,
        customTransitAccount,
        assetsAccount,
        customAssetsAccount,
        groupNumber,
        customGroupNumber,
        pieceNumber,
        customPieceNumber,
        customAccountingLabel,
        synthesizedAccountingLabel,
        vatCode,
        customVatCode,
        vatRate,
        customVatRate,
        analyticCode,
        customAnalyticCode,
        accountingTextType,
        accountingPeriod,
        templateIdentification,
        validation);
    }

    public IDomainEvent StatementTransactionsDeleted(Tuple<string, string>[] transactionIds)
    {
      return new StatementTransactionsDeleted(Guid.NewGuid(), DateTime.Now, 1, transactionIds);
    }

    #endregion
    #region IDomainEventFactory Members

    /// <summary>
    /// Payments are created as a batch array in one event rather than one event per payment.
    /// </summary>
    public IDomainEvent PaymentsCreated(IAtomicPayment[] payments)
    {
      return new PaymentsCreated(Guid.NewGuid(), DateTime.Now, 1, payments);
    }

    /// <summary>
    /// The amount is nullable and the fields dictionary maps string keys to dynamic fields; both
    /// are passed through as given, including null.
    /// </summary>
    public IDomainEvent PaymentModified(
      string paymentId,
      string customIdentification,
      DateTime requestedExecutionDate,
      Guid ibanAccountId,
      decimal? amount,
      string communication,
      string accountingAccount,
      string customAccountingAccount,
      System.Collections.Generic.Dictionary<string, global::Quanotra.Banking.Model.Dynamic.IDynamicField> fields)
    {
      return new PaymentModified(Guid.NewGuid(), DateTime.Now, 1, paymentId, customIdentification, requestedExecutionDate, ibanAccountId, amount, communication, accountingAccount, customAccountingAccount, fields);
    }

    /// <summary>
    /// The order id is nullable, so a payment can be validated without naming an order.
    /// </summary>
    public IDomainEvent PaymentValidated(string paymentId, string customIdentification, Guid? orderId, IValidationReport validation)
    {
      return new PaymentValidated(Guid.NewGuid(), DateTime.Now, 1, paymentId, customIdentification, orderId, validation);
    }

    /// <summary>
    /// The single execution date applies to every payment pair in the array.
    /// </summary>
    public IDomainEvent PaymentsExecutionDateChanged(Tuple<string, string>[] paymentIds, DateTime requestedExecutionDate)
    {
      return new PaymentsExecutionDateChanged(Guid.NewGuid(), DateTime.Now, 1, paymentIds, requestedExecutionDate);
    }

    /// <summary>
    /// Applies one IBAN account id and one accounting account to the whole batch of payment pairs.
    /// </summary>
    public IDomainEvent PaymentsIbanAccountChanged(Tuple<string, string>[] paymentIds, Guid ibanAccountId, string accountingAccount)
    {
      return new PaymentsIbanAccountChanged(Guid.NewGuid(), DateTime.Now, 1, paymentIds, ibanAccountId, accountingAccount);
    }

    public IDomainEvent PaymentsDeleted(Tuple<string, string>[] paymentIds)
    {
      return new PaymentsDeleted(Guid.NewGuid(), DateTime.Now, 1, paymentIds);
    }

    public IDomainEvent PaymentsTransmitted(IPaymentTransmissionInfo[] payments)
    {
      return new PaymentsTransmitted(Guid.NewGuid(), DateTime.Now, 1, payments);
    }

    /// <summary>
    /// Accepted, rejected and executed events all carry the order id and the file names, but their
    /// payment payloads differ: id pairs here, info and execution objects in the next two.
    /// </summary>
    public IDomainEvent PaymentsAccepted(Guid orderId, Tuple<string, string>[] paymentIds, IEnumerable<string> fileNames)
    {
      return new PaymentsAccepted(Guid.NewGuid(), DateTime.Now, 1, orderId, paymentIds, fileNames);
    }

    public IDomainEvent PaymentsRejected(Guid orderId, IPaymentInfo[] payments, IEnumerable<string> fileNames)
    {
      // The integer argument is 2 here, unlike the 1 passed by the neighbouring accepted and
      // executed methods.
      return new PaymentsRejected(Guid.NewGuid(), DateTime.Now, 2, orderId, payments, fileNames);
    }

    public IDomainEvent PaymentsExecuted(Guid orderId, IPaymentExecutionInfo[] payments, IEnumerable<string> fileNames)
    {
      return new PaymentsExecuted(Guid.NewGuid(), DateTime.Now, 1, orderId, payments, fileNames);
    }

    public IDomainEvent OrderCreated(IOrderInfo info)
    {
      return new OrderCreated(Guid.NewGuid(), DateTime.Now, 1, info);
    }

    public IDomainEvent OrderDeleted(Guid orderId)
    {
      return new OrderDeleted(Guid.NewGuid(), DateTime.Now, 1, orderId);
    }

    public IDomainEvent OrderPaymentsAdded(Guid orderId, Tuple<string, string>[] paymentIds)
    {
      return new OrderPaymentsAdded(Guid.NewGuid(), DateTime.Now, 1, orderId, paymentIds);
    }

    public IDomainEvent OrderPaymentsRemoved(Guid orderId, Tuple<string, string>[] paymentIds)
    {
      return new OrderPaymentsRemoved(Guid.NewGuid(), DateTime.Now, 1, orderId, paymentIds);
    }

    /// <summary>
    /// The date parameter is caller-supplied and distinct from the DateTime.Now stamp, so an event
    /// can record an order date other than its creation time. Nullable flags and enums are
    /// forwarded as given, null included.
    /// </summary>
    public IDomainEvent OrderModified(
      Guid orderId,
      DateTime date,
      string title,
      string description,
      TransmissionStatus? status,
      bool? isArchived,
      Guid ibanAccountId,
      bool? isSalary,
      bool? batchBooking,
      AdviceMode? adviceMode,
      IsoSpecifications? isoSpecifications,
      string chargeBearer,
      bool? expressExecution)
    {
      return new OrderModified(Guid.NewGuid(), DateTime.Now, 1, orderId, date, title, description, status, isArchived, ibanAccountId, isSalary, batchBooking, adviceMode, isoSpecifications, chargeBearer, expressExecution);
    }

    /// <summary>
    /// The archive, unarchive, untransmit and transmit events share this shape: order id, payment
    /// id pairs and an explicit date separate from the event stamp.
    /// </summary>
    public IDomainEvent OrderArchived(Guid orderId, Tuple<string, string>[] paymentIds, DateTime date)
    {
      return new OrderArchived(Guid.NewGuid(), DateTime.Now, 1, orderId, paymentIds, date);
    }

    public IDomainEvent OrderUnarchived(Guid orderId, Tuple<string, string>[] paymentIds, DateTime date)
    {
      return new OrderUnarchived(Guid.NewGuid(), DateTime.Now, 1, orderId, paymentIds, date);
    }

    public IDomainEvent OrderUntransmitted(Guid orderId, Tuple<string, string>[] paymentIds, DateTime date)
    {
      return new OrderUntransmitted(Guid.NewGuid(), DateTime.Now, 1, orderId, paymentIds, date);
    }

    public IDomainEvent OrderAutomaticallyTransmitted(Guid orderId, Tuple<string, string>[] paymentIds, DateTime date)
    {
      return new OrderAutomaticallyTransmitted(Guid.NewGuid(), DateTime.Now, 1, orderId, paymentIds, date);
    }

    public IDomainEvent OrderManuallyTransmitted(Guid orderId, Tuple<string, string>[] paymentIds, DateTime date)
    {
      return new OrderManuallyTransmitted(Guid.NewGuid(), DateTime.Now, 1, orderId, paymentIds, date);
    }

    #endregion
    #region IDomainEventFactory Members

    /// <summary>
    /// The deactivation flag is nullable while the login method is not, so every such event carries
    /// a login method.
    /// </summary>
    public IDomainEvent EFinanceContractModified(Guid contractId, bool? desactivated, EFinanceLoginMethod loginMethod)
    {
      return new EFinanceContractModified(Guid.NewGuid(), DateTime.Now, 1, contractId, desactivated, loginMethod);
    }

    #endregion
    #region IDomainEventFactory Members

    /// <summary>
    /// The explicit date is stored alongside the event's own timestamp; user, partner and bank
    /// objects are forwarded as given.
    /// </summary>
    public IDomainEvent EbicsUserCreated(Guid ebicsId, IEbicsUser user, IEbicsPartner partner, IEbicsBank bank, DateTime date)
    {
      return new EbicsUserCreated(Guid.NewGuid(), DateTime.Now, 1, ebicsId, user, partner, bank, date);
    }

    public IDomainEvent EbicsUserDeleted(Guid ebicsId)
    {
      return new EbicsUserDeleted(Guid.NewGuid(), DateTime.Now, 1, ebicsId);
    }

    /// <summary>
    /// Unlike creation, restoring takes plain string ids plus letters and a validated flag rather
    /// than user, partner and bank objects.
    /// </summary>
    public IDomainEvent EbicsUserRestored(Guid ebicsId, string userId, string partnerId, string hostId, IEbicsLetters letters, bool validated)
    {
      return new EbicsUserRestored(Guid.NewGuid(), DateTime.Now, 1, ebicsId, userId, partnerId, hostId, letters, validated);
    }

    public IDomainEvent EbicsContractModified(Guid contractId, bool? desactivated, bool useBankSigningService)
    {
      return new EbicsContractModified(Guid.NewGuid(), DateTime.Now, 1, contractId, desactivated, useBankSigningService);
    }

    /// <summary>
    /// Two key and digest byte-array pairs are forwarded in the order e002 key, e002 digest, x002
    /// key, x002 digest; swapping them still compiles.
    /// </summary>
    public IDomainEvent EbicsBankKeysSaved(Guid ebicsId, byte[] e002Key, byte[] e002Digest, byte[] x002Key, byte[] x002Digest)
    {
      return new EbicsBankKeysSaved(Guid.NewGuid(), DateTime.Now, 1, ebicsId, e002Key, e002Digest, x002Key, x002Digest);
    }

    /// <summary>
    /// The key store is a single opaque byte array tied to an EBICS id.
    /// </summary>
    public IDomainEvent EbicsKeyStoreSaved(Guid ebicsId, byte[] store)
    {
      return new EbicsKeyStoreSaved(Guid.NewGuid(), DateTime.Now, 1, ebicsId, store);
    }

    public IDomainEvent EbicsLettersSaved(Guid ebicsId, IEbicsLetters letters)
    {
      return new EbicsLettersSaved(Guid.NewGuid(), DateTime.Now, 1, ebicsId, letters);
    }

    /// <summary>
    /// The date parameter is recorded separately from the DateTime.Now stamp.
    /// </summary>
    public IDomainEvent EbicsSynchronized(Guid ebicsId, DateTime date)
    {
      return new EbicsSynchronized(Guid.NewGuid(), DateTime.Now, 1, ebicsId, date);
    }

    #endregion
    #region IDomainEventFactory Members

    public IDomainEvent ClxAccessCreated(Guid accessId, string clientId, string contractNumber)
    {
      return new ClxAccessCreated(Guid.NewGuid(), DateTime.Now, 1, accessId, clientId, contractNumber);
    }

    public IDomainEvent ClxAccessDeleted(Guid accessId)
    {
      return new ClxAccessDeleted(Guid.NewGuid(), DateTime.Now, 1, accessId);
    }

    /// <summary>
    /// Both dictionaries are keyed by strings: one maps keys to synchronization dates, the other to
    /// sequences of report ids.
    /// </summary>
    public IDomainEvent ClxAccessUpdated(Guid accessId, System.Collections.Generic.Dictionary<string, DateTime> lastSynchronizationDates, System.Collections.Generic.Dictionary<string, System.Collections.Generic.IEnumerable<IClxReportId>> reportIds)
    {
      return new ClxAccessUpdated(Guid.NewGuid(), DateTime.Now, 1, accessId, lastSynchronizationDates, reportIds);
    }

    public IDomainEvent ClxContractModified(Guid contractId, bool? desactivated)
    {
      return new ClxContractModified(Guid.NewGuid(), DateTime.Now, 1, contractId, desactivated);
    }

    #endregion
    #region IDomainEventFactory Members

    public IDomainEvent AccountingPlanTemplatesCreated(IAccountingPlanTemplate[] templates)
    {
      return new AccountingPlanTemplatesCreated(Guid.NewGuid(), DateTime.Now, 1, templates);
    }

    /// <summary>
    /// Each migration pairs a string with the template it maps to, forwarded as an array of tuples.
    /// </summary>
    public IDomainEvent AccountingPlanTemplatesMigrated(Tuple<string, IAccountingPlanTemplate>[] templateMigrations)
    {
      return new AccountingPlanTemplatesMigrated(Guid.NewGuid(), DateTime.Now, 1, templateMigrations);
    }

    public IDomainEvent AccountingPlanTemplatesUpdated(IAccountingPlanTemplate[] templates)
    {
      return new AccountingPlanTemplatesUpdated(Guid.NewGuid(), DateTime.Now, 1, templates);
    }

    public IDomainEvent AccountingPlanTemplatesObsolete(IAccountingPlanTemplate[] templates)
    {
      return new AccountingPlanTemplatesObsolete(Guid.NewGuid(), DateTime.Now, 1, templates);
    }

    /// <summary>
    /// Deletion names templates by string id only, while the other template events carry whole
    /// template objects.
    /// </summary>
    public IDomainEvent AccountingPlanTemplatesDeleted(string[] templateIds)
    {
      return new AccountingPlanTemplatesDeleted(Guid.NewGuid(), DateTime.Now, 1, templateIds);
    }

    #endregion
    #region IDomainEventFactory Members

    /// <summary>
    /// The account object itself is the payload; modifications below are sent as separate field
    /// values instead.
    /// </summary>
    public IDomainEvent IbanAccountCreated(IIbanAccount account)
    {
      return new IbanAccountCreated(Guid.NewGuid(), DateTime.Now, 1, account);
    }

    /// <summary>
    /// Like the other modified events, every argument is forwarded by position. Many are adjacent
    /// strings or nullable flags, so their order must match the event constructor exactly.
    /// </summary>
    public IDomainEvent IbanAccountModified(
      Guid accountId,
      string title,
      string description,
      IFinancialInstitution bankBranch,
      string currency,
      IParty party,
      string ownerName,
      IAddress ownerAddress,
      string importPath,
      bool? isSalary,
      bool? batchBooking,
      AdviceMode? adviceMode,
      IsoSpecifications? isoSpecifications,
      string chargeBearer,
      bool? loadedFromLegacyConfig,
      string exportPath,
      ExecutionStatusStrategy? executionStatusStrategy,
      string downloadsPath,
      bool? ignoreReconciliation,
      IEnumerable<IIbanAccountingPlan> accountingPlans,
      IIbanAccountingPlan defaultAccountingPlan,
      string eBankingUrl,
      IValidationReport report)
    {
      // Nullable members such as isSalary and adviceMode may be null and are forwarded untouched.
      return new IbanAccountModified(
        Guid.NewGuid(),
        DateTime.Now,
        1,
        accountId,
        title,
        description,
        bankBranch,
        currency,
        party,
        ownerName,
        ownerAddress,
        importPath,
        isSalary,
        batchBooking,
        adviceMode,
        isoSpecifications,
        chargeBearer,
        loadedFromLegacyConfig,
        exportPath,
        executionStatusStrategy,
        downloadsPath,
        ignoreReconciliation,
        accountingPlans,
        defaultAccountingPlan,
        eBankingUrl,
        report);
    }

    public IDomainEvent IbanAccountDeleted(Guid accountId)
    {
      return new IbanAccountDeleted(Guid.NewGuid(), DateTime.Now, 1, accountId);
    }

    public IDomainEvent IbanAccountValidated(Guid accountId, IValidationReport report)
    {
      return new IbanAccountValidated(Guid.NewGuid(), DateTime.Now, 1, accountId, report);
    }

    /// <summary>
    /// Mirrors the IBAN account group, with BVR account, plan and reference-format types.
    /// </summary>
    public IDomainEvent BvrAccountCreated(IBvrAccount account)
    {
      return new BvrAccountCreated(Guid.NewGuid(), DateTime.Now, 1, account);
    }

    public IDomainEvent BvrAccountModified(
      Guid accountId,
      string title,
      string description,
      string qrIban,
      IFinancialInstitution bankBranch,
      string cresusFilePrefix,
      IBvrReferenceFormat referenceFormat,
      IParty party,
      string beneficiaryName,
      IAddress beneficiaryAddress,
      string importPath,
      IEnumerable<IBvrAccountingPlan> accountingPlans,
      IBvrAccountingPlan defaultAccountingPlan,
      IValidationReport report)
    {
      // Seventeen arguments go by position in one call: the three stamp values, then the fourteen
      // parameters in declaration order.
      return new BvrAccountModified(Guid.NewGuid(), DateTime.Now, 1, accountId, title, description, qrIban, bankBranch, cresusFilePrefix, referenceFormat, party, beneficiaryName, beneficiaryAddress, importPath, accountingPlans, defaultAccountingPlan, report);
    }

    public IDomainEvent BvrAccountDeleted(Guid accountId)
    {
      return new BvrAccountDeleted(Guid.NewGuid(), DateTime.Now, 1, accountId);
    }

    public IDomainEvent BvrAccountValidated(Guid accountId, IValidationReport report)
    {
      return new BvrAccountValidated(Guid.NewGuid(), DateTime.Now, 1, accountId, report);
    }
    #endregion
    #region IDomainEventFactory Members

    public IDomainEvent BankCreated(IBank bank)
    {
      // Bank creation and update pass 2 as the integer, while deletion below passes 1.
      return new BankCreated(Guid.NewGuid(), DateTime.Now, 2, bank);
    }

    public IDomainEvent BankUpdated(IBank bank)
    {
      return new BankUpdated(Guid.NewGuid(), DateTime.Now, 2, bank);
    }

    public IDomainEvent BankDeleted(Guid bankId)
    {
      return new BankDeleted(Guid.NewGuid(), DateTime.Now, 1, bankId);
    }
    #endregion
    #region IDomainEventFactory Members

    public IDomainEvent TransmissionContractCreated(ITransmissionContract contract)
    {
      // Contract creation passes 2, while update and deletion pass 1.
      return new TransmissionContractCreated(Guid.NewGuid(), DateTime.Now, 2, contract);
    }

    public IDomainEvent TransmissionContractUpdated(Guid contractId, bool isPasswordStored)
    {
      return new TransmissionContractUpdated(Guid.NewGuid(), DateTime.Now, 1, contractId, isPasswordStored);
    }

    public IDomainEvent TransmissionContractDeleted(Guid contractId)
    {
      return new TransmissionContractDeleted(Guid.NewGuid(), DateTime.Now, 1, contractId);
    }
    #endregion
    #region IDomainEventFactory Members

    /// <summary>
    /// A banking service is identified by the triple of bank account id, contract id and service
    /// type; deletion takes the same triple.
    /// </summary>
    public IDomainEvent BankingServiceCreated(Guid bankAccountId, Guid contractId, ServiceType service)
    {
      return new BankingServiceCreated(Guid.NewGuid(), DateTime.Now, 1, bankAccountId, contractId, service);
    }

    public IDomainEvent BankingServiceDeleted(Guid bankAccountId, Guid contractId, ServiceType service)
    {
      return new BankingServiceDeleted(Guid.NewGuid(), DateTime.Now, 1, bankAccountId, contractId, service);
    }

    #endregion
    #region IDomainEventFactory Members

    /// <summary>
    /// One namespace string plus the element ids under it.
    /// </summary>
    public IDomainEvent ElementsNotificationsAdded(string nameSpace, string[] elementsIds)
    {
      return new ElementsNotificationsAdded(Guid.NewGuid(), DateTime.Now, 1, nameSpace, elementsIds);
    }

    /// <summary>
    /// The flag states whether children were deleted along with the listed namespaces.
    /// </summary>
    public IDomainEvent NotificationsDeleted(string[] namespaces, bool childrenDeleted)
    {
      return new NotificationsDeleted(Guid.NewGuid(), DateTime.Now, 1, namespaces, childrenDeleted);
    }

    #region IDomainEventFactory Members

    /// <summary>
    /// Stores a key, its value and a public flag; deleting a setting needs only the key.
    /// </summary>
    public IDomainEvent SettingSet(string key, string value, bool isPublic)
    {
      return new SettingSet(Guid.NewGuid(), DateTime.Now, 1, key, value, isPublic);
    }

    public IDomainEvent SettingDeleted(string key)
    {
      return new SettingDeleted(Guid.NewGuid(), DateTime.Now, 1, key);
    }

    public IDomainEvent StatusReportsCreated(IStatusReport[] reports)
    {
      // Unlike the other methods, no Guid, timestamp or integer is passed here, so whatever the
      // event holds for those comes from its own constructor; the same holds for the next two
      // methods.
      return new StatusReportsCreated(reports);
    }

    public IDomainEvent StatusReportsUpdated(IStatusReport[] reports)
    {
      return new StatusReportsUpdated(reports);
    }

    public IDomainEvent StatusReportDeleted(string paymentId)
    {
      return new StatusReportDeleted(paymentId);
    }

    /// <summary>
    /// Records the model version at which a checkpoint was taken.
    /// </summary>
    public IDomainEvent CheckpointTaken(ModelVersion modelVersion)
    {
      return new CheckpointTaken(Guid.NewGuid(), DateTime.Now, 1, modelVersion);
    }

    /// <summary>
    /// Retrieving a checkpoint also records the temporary folder path given by the caller.
    /// </summary>
    public IDomainEvent CheckpointRetrieved(ModelVersion modelVersion, string tempFolder)
    {
      return new CheckpointRetrieved(Guid.NewGuid(), DateTime.Now, 1, modelVersion, tempFolder);
    }

    #endregion

    /// <summary>
    /// Reads JSON back through the deserializer built in the constructor. Asking for DomainEvent
    /// sends the object into CreateDomainEvent, which selects the concrete class. That is why a
    /// single entry point can return any event type.
    /// </summary>
    public IDomainEvent CreateFromJson(string json)
    {
      return this.Deserializer.Deserialize<DomainEvent>(json);
    }

    /// <summary>
    /// Json.NET serializes the runtime type of evt, so all members of the concrete event are
    /// written. CreateFromJson can read the result only if it contains a Type property naming the
    /// event class.
    /// </summary>
    public string ExportToJson(IDomainEvent evt)
    {
      return JsonConvert.SerializeObject(evt, this.SerializationSettings);
    }

    #endregion

    /// <summary>
    /// Handles IBvrAccount and IIbanAccount members. It turns the JSON object back into text and
    /// lets the bank account factory parse it, so account parsing lives in one place. The cast
    /// throws InvalidCastException if the provided factory does not also implement the JSON
    /// interface.
    /// </summary>
    private object CreateBankAccount(
       JObject jo,
       JsonSerializer serializer)
    {
      var factory = (IJsonSerializable<IBankAccount>)InterfaceProvider.Provide<IBankAccountFactory>();
      return factory.CreateFromJson(jo.ToString());
    }

    /// <summary>
    /// Same pattern as CreateBankAccount, for the two accounting-plan interfaces, using the
    /// accounting-plan factory's own JSON parsing.
    /// </summary>
    private object CreateAccountingPlan(
       JObject jo,
       JsonSerializer serializer)
    {
      var factory = (IJsonSerializable<IAccountingPlan>)InterfaceProvider.Provide<IAccountingPlanFactory>();
      return factory.CreateFromJson(jo.ToString());
    }

    /// <summary>
    /// Chooses the concrete event class by name and lets the given serializer fill it, so nested
    /// interface members go through the same converters.
    /// </summary>
    private object CreateDomainEvent(
       JObject jo,
       JsonSerializer serializer)
    {
      // Reading a missing property gives null rather than throwing, which leads to an unresolvable
      // type name below.
      var type = (string)jo["Type"];
      // For example, a Type of "BankCreated" becomes DomainEvent's namespace, a dot, then
      // "BankCreated". The name carries no assembly, so Type.GetType searches only the calling
      // assembly and the core library; event classes elsewhere, or an unknown name, give null.
      var t = Type.GetType(String.Format(CultureInfo.InvariantCulture, "{0}.{1}", typeof(DomainEvent).Namespace, type));
      // Deserializes into the resolved class using the caller's serializer, so its converters and
      // settings apply to the event's members.
      return ((JToken)jo).ToObject(t, serializer);
    }

    /// <summary>
    /// Set once in the constructor and read only by ExportToJson.
    /// </summary>
    JsonSerializerSettings SerializationSettings { get; }

    /// <summary>
    /// Set once in the constructor with the full converter list and read only by CreateFromJson.
    /// </summary>
    IDeserializer Deserializer { get; }
  }
}
