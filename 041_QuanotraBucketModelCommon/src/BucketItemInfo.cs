/*
 * Settable implementation of IBucketItemInfo holding an item's id, name, both sequence numbers and
 * prefix.
 */
namespace Quanotra.Bucket.ModelCommon
{
    public class BucketItemInfo : IBucketItemInfo
    {
        public string ItemId { get; set; }

        public string ItemName { get; set; }

        public long SequenceId { get; set; }

        public long MainSequenceId { get; set; }

        public string Prefix { get; set; }
    }
}
