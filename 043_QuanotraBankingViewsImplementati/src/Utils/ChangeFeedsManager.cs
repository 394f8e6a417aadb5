/*
 * Carries table change notifications from the views database to subscribers. Writers call Feed
 * with a table name and optional old and new values. Readers get a throttled stream for a single
 * table, built on the FeedsManager base.
 */
using Quanotra.Banking.Base.Utils;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;

namespace Quanotra.Banking.Views.Implementation.Utils
{
    /// <summary>
    /// Immutable record of one change. OldVal and NewVal are null for a bare "table changed"
    /// notice, such as the ones NotifyAllTables sends.
    /// </summary>
    internal class Change
    {
        public Change(string table, string oldVal, string newVal)
        {
            this.Table                              = table;
            this.OldVal                             = oldVal;
            this.NewVal                             = newVal;
        }
        public string                               Table           { get; }
        public string                               OldVal          { get; }
        public string                               NewVal          { get; }
    }

    internal class ChangeFeedsManager
        : FeedsManager<Change>
    {
        public ChangeFeedsManager()
            : base(false)
        {
        }

        // Send a Change notification through all feeds that are subscribed
        public void Feed(string table, string oldVal = null, string newVal = null)
        {
            this.Feed(new Change(table, oldVal, newVal));
        }

        public IObservable<Tuple<string, Dictionary<string, string>, Change>>                          SubscribeToChanges(string table, CancellationToken token)
        {
            // The filter keeps only the exact, case-sensitive table name. Throttle then emits a
            // value only after 50 ms pass with no newer one, so ten changes within 50 ms reach the
            // subscriber as just the last.
            return this.SubscribeToFeeds(token)
                .Where(tuple => tuple.Item3.Table == table)
                .Throttle(TimeSpan.FromMilliseconds(50));
        }
    }
}
