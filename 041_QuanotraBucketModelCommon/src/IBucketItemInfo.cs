/*
 * Item metadata where only MainSequenceId and Prefix may be reassigned through the interface.
 */
namespace Quanotra.Bucket.ModelCommon
{
    public interface IBucketItemInfo
    {
        string ItemName   { get; }
        string ItemId     { get; }
        long SequenceId   { get; }
        long MainSequenceId { get; set; }
        string Prefix { get; set; }
    }
}
