/*
 * Creates new AtomicPayment instances and, through the Factory base constructor, registers
 * converters for the interface-typed members a payment holds.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Dynamic.Factories;
using Quanotra.Banking.Model.Implementation.Dynamic;
using Quanotra.Banking.Model.Implementation.Validation;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Payment.Factories
{
    internal sealed class AtomicPaymentFactory : Factory<IAtomicPayment, AtomicPayment>, IAtomicPaymentFactory
    {
        /// <summary>
        /// Each InterfaceConverter pairs an interface with its concrete class in this assembly, and
        /// each FactoryElementConverter pairs a factory interface with the element type it builds.
        /// Together they cover accounts, financial institutions, remittance information, validation
        /// reports, dynamic fields, parties and addresses.
        /// </summary>
        public AtomicPaymentFactory() : base
        (
            new InterfaceConverter<IAccount, Account>(),
            new InterfaceConverter<IFinancialInstitution, FinancialInstitution>(),
            new InterfaceConverter<IRemittanceInformation, RemittanceInformation>(),
            new FactoryElementConverter<IValidationReportFactory, IValidationReport>(),
            new FactoryElementConverter<IDynamicFieldFactory, IDynamicField>(),
            new InterfaceConverter<IParty, Party>(),
            new InterfaceConverter<IAddress, Address>()
        )
        {
        }

        /// <summary>
        /// New payments always start with PaymentStatus.Released and an empty ValidationReport. The
        /// arguments are reordered to match the AtomicPayment constructor, for example
        /// localInstrument comes before chargeBearer here but after it there.
        /// </summary>
        public IAtomicPayment Create(string identification, string customIdentification, string type, Guid ibanAccountId, bool isSalary, IParty creditor, decimal? amount, string currency, IRemittanceInformation remittanceInformation, DateTime? requestedExecutionDate, string localInstrument, string chargeBearer, string serviceLevel, string paymentMethod, string reason, string additionalPayload, string accountingAccount, string customAccountingAccount, Dictionary<string, IDynamicField> dynamicFields)
        {
            // The dynamicFields dictionary and the other reference arguments are stored as given,
            // so the new payment shares them with the caller.
            return new AtomicPayment(identification, customIdentification, type, ibanAccountId, PaymentStatus.Released, isSalary, creditor, amount, currency, remittanceInformation, requestedExecutionDate, chargeBearer, reason, paymentMethod, localInstrument, serviceLevel, additionalPayload, accountingAccount, customAccountingAccount, dynamicFields, new ValidationReport());
        }
    }
}
