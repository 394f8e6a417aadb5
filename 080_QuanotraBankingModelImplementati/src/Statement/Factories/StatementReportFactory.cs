/*
 * Produces IStatementReport values as StatementReport objects. The constructor gives the shared
 * Factory base one converter for each nested type a report can carry, from balances and
 * transactions down to parties, addresses and accounting info. Create builds a report directly
 * from its arguments.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Implementation.Payment;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

namespace Quanotra.Banking.Model.Implementation.Statement.Factories
{
    internal class StatementReportFactory :
        Factory<IStatementReport, StatementReport>,
        IStatementReportFactory,
        IJsonSerializable<IStatementReport>
    {
        /// <summary>
        /// Payment.Account and Payment.Address are named through their namespace, and the
        /// validation report uses a FactoryElementConverter keyed on IValidationReportFactory
        /// instead of an interface-to-class pair.
        /// </summary>
        public StatementReportFactory()
            : base(
                  new InterfaceConverter<IBalance, Balance> (),
                  new InterfaceConverter<IStatementTransaction, StatementTransaction> (),
                  new InterfaceConverter<IStatementTransactionDetail, StatementTransactionDetail>(),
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
        /// Every argument, including null dates and null page and sequence numbers, is passed
        /// through unchanged; unlike the transaction factories, no accounting info or validation
        /// report is added here.
        /// </summary>
        public IStatementReport Create(string identification, int? pageNo, int? sequenceNo, IParty owner, DateTime? fromDate, DateTime? toDate, IBalance balance, IEnumerable<IStatementTransaction> transactions, string fileName)
        {
            return new StatementReport(identification, pageNo, sequenceNo, owner, fromDate, toDate, balance, transactions, fileName);
        }
    }
}
