/*
 * Declares a factory for IStatementReport that also inherits IJsonSerializable<IStatementReport>.
 * Create takes the owner, an optional page, sequence number and date range, a balance, the
 * transactions and a file name.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Model.Statement.Factories;

public interface IStatementReportFactory : IJsonSerializable<IStatementReport>
{
    IStatementReport Create(
        string identification,
        int? pageNo,
        int? sequenceNo,
        IParty owner,
        DateTime? fromDate,
        DateTime? toDate,
        IBalance balance,
        IEnumerable<IStatementTransaction> transactions,
        string fileName
    );
}
