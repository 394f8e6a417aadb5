using System;
using Quanotra.Banking.Base.Utils;



using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;


namespace Quanotra.Banking.Storage.Implementation.LocalStorage
{
    /// <summary>
    /// This class manages the FeedManager of all the entries
    /// </summary>
    internal class EntriesFeedsManager : FeedsManager<Tuple<string, string, string>>
    {
        public EntriesFeedsManager()
            : base(false)
        {
            
        }

        public IObservable<Tuple<string, Dictionary<string, string>, Tuple<string, string, string>>> SubscribeToDiffs(
            string key, CancellationToken token)
        {
            // Only the last change for the key within a 50 ms quiet period reaches subscribers;
            // rapid intermediate values are dropped.
            return this.SubscribeToFeeds(token)
                .Where(change => change.Item3.Item1 == key)
                // throttle the flow of observed changes
                .Throttle(TimeSpan.FromMilliseconds(50));
        }
    }
}
