/*
 * Bundles the database and change-feed manager that one ViewsManager.Load creates and hands to
 * every aggregate. All aggregates therefore write to the same database and publish to the same
 * feeds.
 */
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Views.Implementation.Utils;

namespace Quanotra.Banking.Views.Implementation
{
    internal class AggregateContext
    {
        public AggregateContext(ILiteDatabase database, ChangeFeedsManager changeFeeds)
        {
            this.Database                                   = database;
            this.ChangeFeeds                                = changeFeeds;
        }

        public ILiteDatabase                               Database         { get; }
        public ChangeFeedsManager                          ChangeFeeds      { get; }
    }
}
