using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine.Statement;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Statement;

namespace Quanotra.Banking.Engine.Implementation.Statement
{
    /// <summary>
    /// Emits the parsed statement reports; StatementEngine stores their transactions when the event
    /// comes back.
    /// </summary>
    internal class StatementReportEngine : Engine, IStatementReportEngine
    {
        public StatementReportEngine(IEngineProvider engineProvider, EngineContext context)
            : base(engineProvider, context)
        {
        }

        public override void OnEvent(string evtId, IDomainEvent evt)
        {
        }

        /// <summary>
        /// Keeps only the transactions not stored yet (once each) and the reports that still hold
        /// some. Returns their number and the names of the files that brought nothing new.
        /// </summary>
        public Tuple<int, IEnumerable<string>> AddStatementReports(IUserConfig config, params IStatementReport[] statementReports)
        {
            var statementEngine = this.EngineProvider.Get<IStatementEngine>();
            var seen = new HashSet<string>();

            var toAdd = statementReports
                .Select(report => report.WithTransactions(report.Transactions
                    .Where(transaction => seen.Add(transaction.Identification) && !statementEngine.StatementTransactionExists(config, transaction.Identification))
                    .ToList()))
                .Where(report => report.Transactions.Any())
                .ToArray();

            var duplicates = statementReports
                .Select(report => report.FileName)
                .Except(toAdd.Select(report => report.FileName))
                .Distinct()
                .ToList();

            if (toAdd.Any())
            {
                this.EmitEvent(config, EventFactory.StatementReportsCreated(toAdd));
            }

            return new Tuple<int, IEnumerable<string>>(toAdd.Sum(report => report.Transactions.Count()), duplicates);
        }
    }
}
