/*
 * Serves as a base for classes that publish items through a live dispatch queue, with each item
 * wrapped together with the current source endpoint and user data. With continuous feeding, Feed
 * forwards items at once. Otherwise items wait in FeedsCache until ReleaseCachedFeeds forwards
 * them in order or ClearCachedFeeds drops them. AvoidNotify and EnsureNotify toggle a flag under
 * which Feed and ReleaseCachedFeeds do nothing. Subclasses expose the queue through
 * SubscribeToFeeds.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;

namespace Quanotra.Banking.Base.Utils
{
    public abstract class FeedsManager<T> : IDisposable
    {
        public FeedsManager(bool continousFeeding = false)
        {
            Feeds = InterfaceProvider.Provide<IDispatchQueueFactory>().Create<Tuple<string, Dictionary<string, string>, T>>(live: true);
            FeedsCache = new List<T>();
            ContinousFeeding = continousFeeding;
        }

        public void Dispose()
        {
            FeedsCache.Clear();
            Feeds.Dispose();
        }

        public void Feed(T item)
        {
            if (!Notify)
            {
                return;
            }

            if (ContinousFeeding)
            {
                AddToFeeds(item);
            }
            else
            {
                FeedsCache.Add(item);
            }
        }

        public void ReleaseCachedFeeds()
        {
            if (ContinousFeeding)
            {
                throw new Exception("Cannot release cached feeds because feeds manager has been instantiated with continuousFeeds");
            }
            // While notifications are off, the cache is kept rather than emptied.
            if (!Notify)
            {
                return;
            }
            // The endpoint and user data are attached at release, so a SetForwarding call made
            // after caching still applies.
            foreach (var item in FeedsCache)
            {
                AddToFeeds(item);
            }
            FeedsCache.Clear();
        }

        public void ClearCachedFeeds()
        {
            if (ContinousFeeding)
            {
                throw new Exception("Cannot clear cached feeds because feeds manager has been instantiated with continuousFeeds");
            }
            FeedsCache.Clear();
        }

        /// <summary>
        /// Cancelling the token sends OperationCanceledException to the observer and disposes the
        /// inner subscription.
        /// </summary>
        protected IObservable<Tuple<string, Dictionary<string, string>, T>> SubscribeToFeeds(CancellationToken token)
        {
            return Observable.Create<Tuple<string, Dictionary<string, string>, T>>(o =>
            {
                var d = Feeds.Get().Publish().RefCount().Subscribe(o);
                token.Register(() =>
                {
                    o.OnError(new OperationCanceledException("Query aborted"));
                    d.Dispose();
                });
                return Disposable.Empty;
            });
        }

        /// <summary>
        /// In caching mode, pending items are dropped, so re-enabling notifications will not
        /// release them.
        /// </summary>
        public void AvoidNotify()
        {
            if (!ContinousFeeding)
            {
                FeedsCache.Clear();
            }
            Notify = false;
        }

        public void EnsureNotify()
        {
            Notify = true;
        }

        public void SetForwarding(string sourceEndpoint, Dictionary<string, string> userData)
        {
            SourceEndpoint = sourceEndpoint;
            // The dictionary is stored by reference, so later changes to it show up in tuples
            // already queued.
            UserData = userData;
        }

        private void AddToFeeds(T item)
        {
            // Blocks until the queue's Feed task completes, so callers return only after each
            // item's Feed call has finished.
            Feeds.Feed(new Tuple<string, Dictionary<string, string>, T>(SourceEndpoint, UserData, item)).Wait();
        }

        private bool Notify = true;

        private string SourceEndpoint = "";

        private Dictionary<string, string> UserData = new Dictionary<string, string>();

        private List<T> FeedsCache;

        private bool ContinousFeeding;

        private readonly IDispatchQueue<Tuple<string, Dictionary<string, string>, T>> Feeds;
    }
}
