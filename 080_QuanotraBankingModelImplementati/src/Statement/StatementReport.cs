/*
 * Holds one statement report as an immutable object with its identification, numbering, owner,
 * date range, balance, transactions and file name. Each With method returns a new report: one
 * swaps in a transaction list, the other stamps an IBAN onto the owner and onto every transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quanotra.Banking.Model.Implementation.Payment;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;

namespace Quanotra.Banking.Model.Implementation.Statement
{
    internal class StatementReport
        : IStatementReport
    {
        /// <summary>
        /// Stores every argument as given; the transactions sequence is kept by reference, so a
        /// lazy sequence runs again on each read.
        /// </summary>
        public StatementReport
        (
            string identification,
            int? pageNo,
            int? sequenceNo,
            IParty owner,
            DateTime? fromDate,
            DateTime? toDate,
            IBalance balance,
            IEnumerable<IStatementTransaction> transactions,
            string fileName
        )
        {
            Identification = identification;
            PageNo = pageNo;
            SequenceNo = sequenceNo;
            Owner = owner;
            FromDate = fromDate;
            ToDate = toDate;
            Balance = balance;
            Transactions = transactions;
            FileName = fileName;
        }

        /// <summary>
        /// Transactions must not be null here, since Select throws on a null source; ToList fixes
        /// each transaction's WithIban result once instead of rebuilding it on every enumeration.
        /// </summary>
        public IStatementReport WithIban(string iban)
        {
            // The owner is rebuilt, not edited: the old name, address and institution are kept,
            // and a new account gets the IBAN plus the old account number. Because of the
            // null-conditional reads, a missing owner or account yields null parts instead of
            // throwing.
            return new StatementReport
            (
                Identification,
                PageNo,
                SequenceNo,
                new Party(Owner?.Name, Owner?.Address, new Payment.Account(iban, Owner?.Account?.Number), Owner?.FinancialInstitution),
                FromDate,
                ToDate,
                Balance,
                Transactions.Select(transaction => transaction.WithIban(iban)).ToList(),
                FileName
            );
        }

        public IStatementReport WithTransactions(IEnumerable<IStatementTransaction> transactions)
        {
            return new StatementReport
            (
                Identification,
                PageNo,
                SequenceNo,
                Owner,
                FromDate,
                ToDate,
                Balance,
                transactions,
                FileName
            );
        }

        public string Identification
        {
            get;
        }

        public int? PageNo
        {
            get;
        }

        public int? SequenceNo
        {
            get;
        }

        public IParty Owner
        {
            get;
        }

        public DateTime? FromDate
        {
            get;
        }

        public DateTime? ToDate
        {
            get;
        }

        public IBalance Balance
        {
            get;
        }

        public IEnumerable<IStatementTransaction> Transactions
        {
            get;
        }

        public string FileName
        {
            get;
        }
    }
}
