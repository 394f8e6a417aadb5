using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Statement;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Statement
{
    /// <summary>
    /// Stores parsed statement reports; the result counts the reports added and names them.
    /// </summary>
    public interface IStatementReportEngine : IEngine
    {
        Tuple<int, IEnumerable<string>> AddStatementReports(IUserConfig config, params IStatementReport[] statementReports);
    }
}
