/*
 * Creates AnalyticCode objects from a code and its names.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal class AnalyticCodeFactory : Factory<IAnalyticCode, AnalyticCode>, IAnalyticCodeFactory
    {
        /// <summary>
        /// Passes the names dictionary reference on as given and checks nothing.
        /// </summary>
        public IAnalyticCode Create(string code, IDictionary<string, string> names)
        {
            return new AnalyticCode(code, names);
        }
    }
}
