/*
 * Produces IStatementTransaction values as StatementTransaction objects, both through the shared
 * Factory base and through Create. The constructor registers converters for the nested types a
 * transaction can carry, which is the report factory's list without Balance and
 * StatementTransaction. Create fills in the members its caller does not supply.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Implementation.Payment;
using Quanotra.Banking.Model.Implementation.Validation;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

namespace Quanotra.Banking.Model.Implementation.Statement.Factories
{
    internal class StatementTransactionFactory :
                          Factory<IStatementTransaction, StatementTransaction>,
                          IStatementTransactionFactory,
                          IJsonSerializable<IStatementTransaction>
    {
        /// <summary>
        /// Next to the plain interface-to-class pairs, validation reports go through a
        /// FactoryElementConverter keyed on IValidationReportFactory.
        /// </summary>
        public StatementTransactionFactory()
            : base(
                  new InterfaceConverter<IStatementTransactionDetail, StatementTransactionDetail> (),
                  new InterfaceConverter<IAccount, Payment.Account>(),
                  new InterfaceConverter<IParty, Party>(),
                  new InterfaceConverter<IAddress, Payment.Address>(),
                  new InterfaceConverter<IFinancialInstitution, FinancialInstitution>(),
                  new InterfaceConverter<IRemittanceInformation, RemittanceInformation>(),
                  new FactoryElementConverter<IValidationReportFactory, IValidationReport> (),
                  new InterfaceConverter<IAmountInfo, AmountInfo>(),
                  new InterfaceConverter<IBankTransactionCodes, BankTransactionCodes>(),
                  new InterfaceConverter<IAccountingInfo, AccountingInfo>()
              )
        {
        }

        /// <summary>
        /// Callers cannot set accounting info, template or validation here. Each call adds a new
        /// AccountingInfo with Accounted, Automatic and Communication text and 0.1m as its
        /// thirteenth argument, plus a null templateIdentification and a new ValidationReport. The
        /// details sequence is passed on as the same reference, not copied, and a null value is not
        /// replaced.
        /// </summary>
        public IStatementTransaction Create(string identification, TransactionStatus status, TransactionType type, string matchingRule, string iban, string bvrNumber, string qrIban, bool isCredit, bool? reversalIndicator, IBankTransactionCodes transactionCodes, DateTime? bookingDate, DateTime? valueDate, IAmountInfo totalAmount, IAmountInfo totalCharges, string additionalInformation, IEnumerable<IStatementTransactionDetail> details)
        {
            return new StatementTransaction(identification, status, type, matchingRule, iban, bvrNumber, qrIban, isCredit, reversalIndicator, transactionCodes, bookingDate, valueDate, totalAmount, totalCharges, additionalInformation, accountingInfo: new AccountingInfo(TransactionManagement.Accounted, CustomTransactionManagement.Automatic, null, null, null, null, null, null, null, null, null, null, 0.1m, null, null, null, null, null, AccountingTextType.Communication, null), templateIdentification: null, details: details, validation: new ValidationReport());
        }
    }
}
