/*
 * A statement report: identification, optional page and sequence numbers, owner party, period,
 * balance, transactions and file name. WithIban and WithTransactions return an IStatementReport,
 * so the calls can be chained.
 */
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Statement
{
    public interface IStatementReport
    {
        IStatementReport WithIban(string iban);

        IStatementReport WithTransactions(IEnumerable<IStatementTransaction> transactions);

        string Identification { get; }

        int? PageNo { get; }

        int? SequenceNo { get; }

        IParty Owner { get; }

        DateTime? FromDate { get; }

        DateTime? ToDate { get; }

        IBalance Balance { get; }

        IEnumerable<IStatementTransaction> Transactions { get; }

        string FileName { get; }
    }
}
