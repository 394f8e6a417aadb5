/*
 * Holds one payment as an immutable value: the constructor stores every argument in a get-only
 * property, and each With method returns a new AtomicPayment that copies all current values except
 * the one it replaces. Callers must keep the returned object, because the receiver's properties
 * never change. Copies share references rather than cloning them, so the DynamicFields dictionary
 * and the Creditor, RemittanceInformation and Validation objects are the same instances in the
 * original and in every derived payment. Validation passes unchanged through every With method
 * except WithValidation, so a payment edited after validation still holds the earlier report until
 * a new one is set.
 */
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Payment
{
    internal sealed class AtomicPayment : IAtomicPayment
    {
        /// <summary>
        /// Parameter order differs from property order: status sits between ibanAccountId and
        /// isSalary, and the text fields run chargeBearer, reason, paymentMethod, localInstrument,
        /// serviceLevel. Every With method below passes arguments positionally in this order, so
        /// adding or reordering a parameter means updating all of them. Many neighbouring
        /// parameters are strings, so a swapped pair still compiles.
        /// </summary>
        public AtomicPayment(string identification, string customIdentification, string type, Guid ibanAccountId, PaymentStatus status, bool isSalary, IParty creditor, decimal? amount, string currency, IRemittanceInformation remittanceInformation, DateTime? requestedExecutionDate, string chargeBearer, string reason, string paymentMethod, string localInstrument, string serviceLevel, string additionalPayload, string accountingAccount, string customAccountingAccount, Dictionary<string, IDynamicField> dynamicFields, IValidationReport validation)
        {
            this.Identification = identification;
            this.CustomIdentification = customIdentification;
            this.Type = type;
            this.IbanAccountId = ibanAccountId;
            this.IsSalary = isSalary;
            this.Creditor = creditor;
            this.Amount = amount;
            this.Currency = currency;
            this.RemittanceInformation = remittanceInformation;
            this.RequestedExecutionDate = requestedExecutionDate;
            this.PaymentMethod = paymentMethod;
            this.ChargeBearer = chargeBearer;
            this.LocalInstrument = localInstrument;
            this.ServiceLevel = serviceLevel;
            this.Reason = reason;
            this.AdditionalPayload = additionalPayload;
            this.AccountingAccount = accountingAccount;
            this.CustomAccountingAccount = customAccountingAccount;
            this.DynamicFields = dynamicFields;
            this.Status = status;
            this.Validation = validation;
        }

        /// <summary>
        /// Returns a copy with only Type replaced. Status, IsSalary and Validation carry over as
        /// they do in every With method, so changing the type does not replace the existing
        /// validation report.
        /// </summary>
        public IAtomicPayment WithType(string type)
        {
            return new AtomicPayment(this.Identification, this.CustomIdentification, type, this.IbanAccountId, this.Status, this.IsSalary, this.Creditor, this.Amount, this.Currency, this.RemittanceInformation, this.RequestedExecutionDate, this.ChargeBearer, this.Reason, this.PaymentMethod, this.LocalInstrument, this.ServiceLevel, this.AdditionalPayload, this.AccountingAccount, this.CustomAccountingAccount, this.DynamicFields, this.Validation);
        }

        /// <summary>
        /// Replaces the creditor as a whole; to change one part of it, build a new IParty first and
        /// pass that in.
        /// </summary>
        public IAtomicPayment WithCreditor(IParty creditor)
        {
            return new AtomicPayment(this.Identification, this.CustomIdentification, this.Type, this.IbanAccountId, this.Status, this.IsSalary, creditor, this.Amount, this.Currency, this.RemittanceInformation, this.RequestedExecutionDate, this.ChargeBearer, this.Reason, this.PaymentMethod, this.LocalInstrument, this.ServiceLevel, this.AdditionalPayload, this.AccountingAccount, this.CustomAccountingAccount, this.DynamicFields, this.Validation);
        }

        public IAtomicPayment WithRequestedExecutionDate(DateTime? requestedExecutionDate)
        {
            return new AtomicPayment(this.Identification, this.CustomIdentification, this.Type, this.IbanAccountId, this.Status, this.IsSalary, this.Creditor, this.Amount, this.Currency, this.RemittanceInformation, requestedExecutionDate, this.ChargeBearer, this.Reason, this.PaymentMethod, this.LocalInstrument, this.ServiceLevel, this.AdditionalPayload, this.AccountingAccount, this.CustomAccountingAccount, this.DynamicFields, this.Validation);
        }

        public IAtomicPayment WithIbanAccountId(Guid ibanAccountId)
        {
            return new AtomicPayment(this.Identification, this.CustomIdentification, this.Type, ibanAccountId, this.Status, this.IsSalary, this.Creditor, this.Amount, this.Currency, this.RemittanceInformation, this.RequestedExecutionDate, this.ChargeBearer, this.Reason, this.PaymentMethod, this.LocalInstrument, this.ServiceLevel, this.AdditionalPayload, this.AccountingAccount, this.CustomAccountingAccount, this.DynamicFields, this.Validation);
        }

        /// <summary>
        /// A null amount is accepted and stored as null; nothing here checks sign or scale.
        /// </summary>
        public IAtomicPayment WithAmount(decimal? amount)
        {
            return new AtomicPayment(this.Identification, this.CustomIdentification, this.Type, this.IbanAccountId, this.Status, this.IsSalary, this.Creditor, amount, this.Currency, this.RemittanceInformation, this.RequestedExecutionDate, this.ChargeBearer, this.Reason, this.PaymentMethod, this.LocalInstrument, this.ServiceLevel, this.AdditionalPayload, this.AccountingAccount, this.CustomAccountingAccount, this.DynamicFields, this.Validation);
        }

        /// <summary>
        /// Replaces only the communication text by building a new RemittanceInformation and copying
        /// the other three values from the current one. When RemittanceInformation is null, the ?.
        /// operators yield null for ReferenceNumber, CreditorReference and AccountingText, so the
        /// result still gets a new instance holding just the communication. For example, calling
        /// WithCommunication("Invoice 12") on a payment with no remittance info gives Communication
        /// "Invoice 12" and null for the other three.
        /// </summary>
        public IAtomicPayment WithCommunication(string communication)
        {
            return new AtomicPayment(this.Identification, this.CustomIdentification, this.Type, this.IbanAccountId, this.Status, this.IsSalary, this.Creditor, this.Amount, this.Currency, new RemittanceInformation(communication, this.RemittanceInformation?.ReferenceNumber, this.RemittanceInformation?.CreditorReference, this.RemittanceInformation?.AccountingText), this.RequestedExecutionDate, this.ChargeBearer, this.Reason, this.PaymentMethod, this.LocalInstrument, this.ServiceLevel, this.AdditionalPayload, this.AccountingAccount, this.CustomAccountingAccount, this.DynamicFields, this.Validation);
        }

        /// <summary>
        /// The dictionary is stored as passed, not copied, so changes the caller makes to it later
        /// show through this payment and through every copy made from it.
        /// </summary>
        public IAtomicPayment WithFields(Dictionary<string, IDynamicField> fields)
        {
            return new AtomicPayment(this.Identification, this.CustomIdentification, this.Type, this.IbanAccountId, this.Status, this.IsSalary, this.Creditor, this.Amount, this.Currency, this.RemittanceInformation, this.RequestedExecutionDate, this.ChargeBearer, this.Reason, this.PaymentMethod, this.LocalInstrument, this.ServiceLevel, this.AdditionalPayload, this.AccountingAccount, this.CustomAccountingAccount, fields, this.Validation);
        }

        public IAtomicPayment WithAccountingAccount(string accountingAccount)
        {
            return new AtomicPayment(this.Identification, this.CustomIdentification, this.Type, this.IbanAccountId, this.Status, this.IsSalary, this.Creditor, this.Amount, this.Currency, this.RemittanceInformation, this.RequestedExecutionDate, this.ChargeBearer, this.Reason, this.PaymentMethod, this.LocalInstrument, this.ServiceLevel, this.AdditionalPayload, accountingAccount, this.CustomAccountingAccount, this.DynamicFields, this.Validation);
        }

        /// <summary>
        /// The argument goes into the CustomAccountingAccount slot, despite the parameter name;
        /// AccountingAccount is copied unchanged.
        /// </summary>
        public IAtomicPayment WithCustomAccountingAccount(string accountingAccount)
        {
            return new AtomicPayment(this.Identification, this.CustomIdentification, this.Type, this.IbanAccountId, this.Status, this.IsSalary, this.Creditor, this.Amount, this.Currency, this.RemittanceInformation, this.RequestedExecutionDate, this.ChargeBearer, this.Reason, this.PaymentMethod, this.LocalInstrument, this.ServiceLevel, this.AdditionalPayload, this.AccountingAccount, accountingAccount, this.DynamicFields, this.Validation);
        }

        /// <summary>
        /// Only this method gives a derived payment a different report; all other fields, including
        /// DynamicFields, are kept by reference.
        /// </summary>
        public IAtomicPayment WithValidation(IValidationReport validation)
        {
            return new AtomicPayment(this.Identification, this.CustomIdentification, this.Type, this.IbanAccountId, this.Status, this.IsSalary, this.Creditor, this.Amount, this.Currency, this.RemittanceInformation, this.RequestedExecutionDate, this.ChargeBearer, this.Reason, this.PaymentMethod, this.LocalInstrument, this.ServiceLevel, this.AdditionalPayload, this.AccountingAccount, this.CustomAccountingAccount, this.DynamicFields, validation);
        }


        public string Identification { get; }
        public string CustomIdentification { get; }
        public string Type { get; }
        public Guid IbanAccountId { get; }
        public bool IsSalary { get; }
        /// <summary>
        /// Set only through the constructor. No With method changes it, so each copy keeps the
        /// status of the payment it came from.
        /// </summary>
        public PaymentStatus Status { get; }
        public IParty Creditor { get; }
        public decimal? Amount { get; }
        public string Currency { get; }
        public DateTime? RequestedExecutionDate { get; }
        public string PaymentMethod { get; }
        public string Reason { get; }
        public string ChargeBearer { get; }
        public string LocalInstrument { get; }
        public string ServiceLevel { get; }
        public IRemittanceInformation RemittanceInformation { get; }
        public string AdditionalPayload { get; }
        public string AccountingAccount { get; }
        public string CustomAccountingAccount { get; }
        /// <summary>
        /// A mutable dictionary shared by reference with every copy made by a With method other
        /// than WithFields.
        /// </summary>
        public Dictionary<string, IDynamicField> DynamicFields { get; }
        public IValidationReport Validation { get; }
    }
}
