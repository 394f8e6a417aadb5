/*
 * Carries an All flag, optional transaction id pairs, an IBAN and a synchro URL for the
 * Reconciliate command type.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class ReconciliateCommand : Command
    {
        public ReconciliateCommand(Guid identification, IUserConfig userConfig, IContext context, bool all, IEnumerable<Tuple<string, string>> transactionsIds, string iban, string synchroUrl)
            : base(identification, userConfig, context, CommandType.Reconciliate)
        {
            this.All = all;
            this.TransactionsIds = transactionsIds;
            this.Iban = iban;
            this.SynchroUrl = synchroUrl;
        }

        public bool All { get; }
        public IEnumerable<Tuple<string, string>> TransactionsIds { get; }
        public string Iban { get; }
        public string SynchroUrl { get; }

        /// <summary>
        /// Unlike the other commands here that take id pairs, this one does not reject a null
        /// TransactionsIds. No rule ties TransactionsIds to All, so All true with ids, or All false
        /// with null ids, both pass.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }
    }
}
