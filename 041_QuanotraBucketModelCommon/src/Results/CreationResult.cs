/*
 * Result of creating a bucket, pairing its description with a separately passed bucket id, both
 * fixed at construction.
 */
namespace Quanotra.Bucket.ModelCommon.Results
{
    public class CreationResult
    {
        public CreationResult(BucketDescription description, string bucketId)
        {
            this.Description = description;
            this.BucketId = bucketId;
        }

        public string BucketId { get; }

        public BucketDescription Description { get; }
    }

}
