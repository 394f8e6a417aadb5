/*
 * A single factory for every domain event kind. Each method takes the event's data as parameters
 * and returns it typed only as IDomainEvent, so callers never depend on a concrete event class.
 * Where a matching event interface is declared here, the parameters line up with its properties by
 * name, type and order; for example, BvrUpdated(bvrId, clientBvrNumber, creditor, v11Line) matches
 * IBvrUpdated. The factory also extends IJsonSerializable<IDomainEvent>, so an implementation must
 * provide that contract for events as well.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Clx;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Ebics;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.StatusReport;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IDomainEventFactory : IJsonSerializable<IDomainEvent>
	{
		/// <summary>
		/// Creation takes full notification objects, while the acknowledge, remove, restore and
		/// delete methods that follow take only string ids.
		/// </summary>
		public IDomainEvent BvrsCreated(IBvrNotification[] bvrs);

		/// <summary>
		/// BvrsAcked and BvrsUnacked share one signature, a string id array, which matches
		/// IBvrsAcked and IBvrsUnacked.
		/// </summary>
		public IDomainEvent BvrsAcked(string[] bvrIds);

		public IDomainEvent BvrsUnacked(string[] bvrIds);

		/// <summary>
		/// BvrsRemoved, BvrsRestored and BvrsDeleted also take only ids, so the three events differ
		/// by kind, not by shape.
		/// </summary>
		public IDomainEvent BvrsRemoved(string[] bvrIds);

		/// <summary>
		/// Pairs one string id with a validation report, as IBvrValidated exposes them.
		/// </summary>
		public IDomainEvent BvrValidated(string bvrId, IValidationReport report);

		/// <summary>
		/// The parameters follow IBvrUpdated's properties in order; creditor is a party object and
		/// the others are strings.
		/// </summary>
		public IDomainEvent BvrUpdated(string bvrId, string clientBvrNumber, IParty creditor, string v11Line);

		public IDomainEvent BvrsRestored(string[] bvrIds);

		public IDomainEvent BvrsDeleted(string[] bvrIds);

		/// <summary>
		/// Each image is a pair of a string and its byte content. BvImageDeleted takes one string
		/// named imageId, while IBvImageDeleted's single string property is named BvrId.
		/// </summary>
		public IDomainEvent BvImagesCreated(Tuple<string, byte[]>[] images);

		public IDomainEvent BvImageDeleted(string imageId);

		/// <summary>
		/// Creating and updating a definition take the whole definition, while deleting it and all
		/// three raw file methods identify the file by an order Guid. Raw create and raw update
		/// both carry the full byte content.
		/// </summary>
		public IDomainEvent PaymentFileDefinitionCreated(IPaymentFileDefinition definition);
		public IDomainEvent PaymentFileDefinitionUpdated(IPaymentFileDefinition definition);
		public IDomainEvent PaymentFileDefinitionDeleted(Guid orderId);
		public IDomainEvent RawPaymentFileCreated(Guid orderId, byte[] content);
		public IDomainEvent RawPaymentFileUpdated(Guid orderId, byte[] content);
		public IDomainEvent RawPaymentFileDeleted(Guid orderId);

		/// <summary>
		/// Enabling takes a crbDocumentId string, while ReconciliationDisabled takes no argument at
		/// all.
		/// </summary>
		public IDomainEvent ReconciliationEnabled(string crbDocumentId);

		public IDomainEvent ReconciliationDisabled();

		public IDomainEvent StatementReportsCreated(IStatementReport[] reports);

		/// <summary>
		/// Each statement transaction is named by a pair of strings. Reconciliate, remove, restore,
		/// unreconciliate and StatementTransactionsDeleted all share this array-of-pairs shape.
		/// </summary>
		public IDomainEvent StatementTransactionsReconciliated(Tuple<string, string>[] transactionIds);

		public IDomainEvent StatementTransactionsRemoved(Tuple<string, string>[] transactionIds);

		public IDomainEvent StatementTransactionsRestored(Tuple<string, string>[] transactionIds);

		public IDomainEvent StatementTransactionsUnreconciliated(Tuple<string, string>[] transactionIds);

		/// <summary>
		/// One call describes one transaction change. Most settings come as a plain value and its
		/// custom counterpart, such as transitAccount and customTransitAccount or vatRate and
		/// customVatRate. The nullable decimal rates allow no rate at all, and the validation
		/// report comes last.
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
			IValidationReport validation);

		public IDomainEvent StatementTransactionsDeleted(Tuple<string, string>[] transactionIds);
		public IDomainEvent PaymentsCreated(IAtomicPayment[] payments);
		/// <summary>
		/// Edits one payment addressed by a single string id. The amount is nullable, and extra
		/// data arrive as a string-keyed dictionary of dynamic fields.
		/// </summary>
		public IDomainEvent PaymentModified(string paymentId,
			string customIdentification,
			DateTime requestedExecutionDate,
			Guid ibanAccountId,
			decimal? amount,
			string communication,
			string accountingAccount,
			string customAccountingAccount,
			Dictionary<string, IDynamicField> fields);

		/// <summary>
		/// orderId is nullable, so the type lets a payment be validated with no order id.
		/// </summary>
		public IDomainEvent PaymentValidated(string paymentId, string customIdentification, Guid? orderId, IValidationReport validation);
		/// <summary>
		/// Batch payment changes take string pairs per payment plus one shared value for the whole
		/// batch. The IBAN change also carries one accounting account string.
		/// </summary>
		public IDomainEvent PaymentsExecutionDateChanged(Tuple<string, string>[] paymentIds, DateTime requestedExecutionDate);

		public IDomainEvent PaymentsIbanAccountChanged(Tuple<string, string>[] paymentIds, Guid ibanAccountId, string accountingAccount);

		public IDomainEvent PaymentsDeleted(Tuple<string, string>[] paymentIds);

		/// <summary>
		/// Transmission takes info objects. Acceptance takes id pairs, and rejection and execution
		/// take info objects; these last three also carry the order Guid and the file names.
		/// </summary>
		public IDomainEvent PaymentsTransmitted(IPaymentTransmissionInfo[] payments);

		public IDomainEvent PaymentsAccepted(Guid orderId, Tuple<string, string>[] paymentIds, IEnumerable<string> fileNames);

		public IDomainEvent PaymentsRejected(Guid orderId, IPaymentInfo[] payments, IEnumerable<string> fileNames);

		public IDomainEvent PaymentsExecuted(Guid orderId, IPaymentExecutionInfo[] payments, IEnumerable<string> fileNames);

		public IDomainEvent OrderCreated(IOrderInfo info);

		public IDomainEvent OrderDeleted(Guid orderId);

		/// <summary>
		/// Payments are added to and removed from an order by string id pairs.
		/// </summary>
		public IDomainEvent OrderPaymentsAdded(Guid orderId, Tuple<string, string>[] paymentIds);

		public IDomainEvent OrderPaymentsRemoved(Guid orderId, Tuple<string, string>[] paymentIds);

		/// <summary>
		/// date and ibanAccountId are plain value types and must always be given, while status,
		/// isArchived, isSalary, batchBooking, adviceMode, isoSpecifications and expressExecution
		/// are nullable.
		/// </summary>
		public IDomainEvent OrderModified(Guid orderId,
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
			bool? expressExecution);

		/// <summary>
		/// Archive, unarchive, untransmit and both transmit variants share one shape: an order
		/// Guid, payment id pairs and a date.
		/// </summary>
		public IDomainEvent OrderArchived(Guid orderId, Tuple<string, string>[] paymentIds, DateTime date);

		public IDomainEvent OrderUnarchived(Guid orderId, Tuple<string, string>[] paymentIds, DateTime date);

		public IDomainEvent OrderUntransmitted(Guid orderId, Tuple<string, string>[] paymentIds, DateTime date);

		public IDomainEvent OrderAutomaticallyTransmitted(Guid orderId, Tuple<string, string>[] paymentIds, DateTime date);

		public IDomainEvent OrderManuallyTransmitted(Guid orderId, Tuple<string, string>[] paymentIds, DateTime date);

		/// <summary>
		/// desactivated is nullable, while loginMethod is a required enum value.
		/// </summary>
		public IDomainEvent EFinanceContractModified(Guid contractId, bool? desactivated, EFinanceLoginMethod loginMethod);

		/// <summary>
		/// Creation bundles user, partner and bank objects with a date, whereas restoration carries
		/// user, partner and host id strings, letters and a validated flag.
		/// </summary>
		public IDomainEvent EbicsUserCreated(Guid ebicsId, IEbicsUser user, IEbicsPartner partner, IEbicsBank bank, DateTime date);

		public IDomainEvent EbicsUserDeleted(Guid ebicsId);

		public IDomainEvent EbicsUserRestored(Guid ebicsId, string userId, string partnerId, string hostId, IEbicsLetters letters, bool validated);

		/// <summary>
		/// Unlike desactivated, useBankSigningService is a plain bool, so every call must state it.
		/// </summary>
		public IDomainEvent EbicsContractModified(Guid contractId, bool? desactivated, bool useBankSigningService);

		/// <summary>
		/// The key store arrives as one opaque byte array.
		/// </summary>
		public IDomainEvent EbicsKeyStoreSaved(Guid ebicsId, byte[] store);

		/// <summary>
		/// Each bank key comes with its own digest, all as byte arrays, in the same order as
		/// IEbicsBankKeysSaved.
		/// </summary>
		public IDomainEvent EbicsBankKeysSaved(Guid ebicsId, byte[] e002Key, byte[] e002Digest, byte[] x002Key, byte[] x002Digest);

		public IDomainEvent EbicsLettersSaved(Guid ebicsId, IEbicsLetters letters);

		public IDomainEvent EbicsSynchronized(Guid ebicsId, DateTime date);

		/// <summary>
		/// Access creation takes client id and contract number strings; the update carries
		/// synchronization dates and report ids as two string-keyed dictionaries.
		/// </summary>
		public IDomainEvent ClxAccessCreated(Guid accessId, string clientId, string contractNumber);

		public IDomainEvent ClxAccessDeleted(Guid accessId);

		public IDomainEvent ClxAccessUpdated(Guid accessId, Dictionary<string, DateTime> lastSynchronizationDates, Dictionary<string, IEnumerable<IClxReportId>> reportIds);

		/// <summary>
		/// Has the same shape as EFinanceContractModified without the login method.
		/// </summary>
		public IDomainEvent ClxContractModified(Guid contractId, bool? desactivated);

		/// <summary>
		/// Template methods take whole templates, except migration, which pairs each template with
		/// a string, and deletion, which takes string ids.
		/// </summary>
		public IDomainEvent AccountingPlanTemplatesCreated(IAccountingPlanTemplate[] templates);

		public IDomainEvent AccountingPlanTemplatesMigrated(Tuple<string, IAccountingPlanTemplate>[] templateMigrations);

		public IDomainEvent AccountingPlanTemplatesUpdated(IAccountingPlanTemplate[] templates);

		public IDomainEvent AccountingPlanTemplatesObsolete(IAccountingPlanTemplate[] templates);

		public IDomainEvent AccountingPlanTemplatesDeleted(string[] templateIds);

		/// <summary>
		/// IBAN account creation takes the whole account, while deletion and validation take only
		/// its Guid.
		/// </summary>
		public IDomainEvent IbanAccountCreated(IIbanAccount account);

		/// <summary>
		/// The parameters follow IIbanAccountModified's properties in the same order; the nullable
		/// flags and enums let a call pass null for those options.
		/// </summary>
		public IDomainEvent IbanAccountModified(Guid accountId,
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
			IValidationReport report);

		public IDomainEvent IbanAccountDeleted(Guid accountId);

		public IDomainEvent IbanAccountValidated(Guid accountId, IValidationReport report);
		/// <summary>
		/// BVR account methods follow the IBAN pattern: the whole account on create, and only the
		/// Guid on delete and validate.
		/// </summary>
		public IDomainEvent BvrAccountCreated(IBvrAccount account);

		/// <summary>
		/// The parameters follow IBvrAccountModified's properties in the same order and end with
		/// the validation report.
		/// </summary>
		public IDomainEvent BvrAccountModified(Guid accountId,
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
			IValidationReport report);

		public IDomainEvent BvrAccountDeleted(Guid accountId);

		public IDomainEvent BvrAccountValidated(Guid accountId, IValidationReport report);

		/// <summary>
		/// Banks are created and updated from the whole object but deleted by Guid.
		/// </summary>
		public IDomainEvent BankCreated(IBank bank);

		public IDomainEvent BankUpdated(IBank bank);

		public IDomainEvent BankDeleted(Guid bankId);

		/// <summary>
		/// A contract update carries only the contract Guid and an isPasswordStored flag.
		/// </summary>
		public IDomainEvent TransmissionContractCreated(ITransmissionContract contract);

		public IDomainEvent TransmissionContractUpdated(Guid contractId, bool isPasswordStored);

		public IDomainEvent TransmissionContractDeleted(Guid contractId);

		/// <summary>
		/// Service creation and deletion take the same three values, matching
		/// IBankingServiceCreated and IBankingServiceDeleted.
		/// </summary>
		public IDomainEvent BankingServiceCreated(Guid bankAccountId, Guid contractId, ServiceType service);

		public IDomainEvent BankingServiceDeleted(Guid bankAccountId, Guid contractId, ServiceType service);

		/// <summary>
		/// Notifications are added for element ids under one namespace but deleted by an array of
		/// namespaces, with a childrenDeleted flag.
		/// </summary>
		public IDomainEvent ElementsNotificationsAdded(string nameSpace, string[] elementsIds);

		public IDomainEvent NotificationsDeleted(string[] namespaces, bool childrenDeleted);

		/// <summary>
		/// A setting is set with a key, a value and an isPublic flag, and deleted by its key alone.
		/// </summary>
		public IDomainEvent SettingSet(string key, string value, bool isPublic);

		public IDomainEvent SettingDeleted(string key);

		/// <summary>
		/// Status reports are created and updated as arrays but deleted one at a time by a payment
		/// id string.
		/// </summary>
		public IDomainEvent StatusReportsCreated(IStatusReport[] reports);

		public IDomainEvent StatusReportsUpdated(IStatusReport[] reports);

		public IDomainEvent StatusReportDeleted(string paymentId);
	}
}
