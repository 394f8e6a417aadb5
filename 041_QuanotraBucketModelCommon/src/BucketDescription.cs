/*
 * Immutable description of a bucket, with its identity, name, owner email, status and sequence
 * number all fixed by the constructor. With derives a copy that differs only in status and
 * sequence number.
 */
namespace Quanotra.Bucket.ModelCommon
{
    public class BucketDescription
    {
        public BucketDescription (
            string id,
            string name,
            string description,
            string ownerEmail,
            BucketStatus status,
            long sequenceId)
        {
            this.Id = id;
            this.Name = name;
            this.Description = description;
            this.OwnerEmail = ownerEmail;
            this.Status = status;
            this.SequenceId = sequenceId;
        }

        public string Id { get; }

        public string Name { get; }

        public string Description { get; }

        public string OwnerEmail { get; }

        public BucketStatus Status { get; }

        public long SequenceId { get; }

        /// <summary>
        /// A null argument keeps this instance's value, so With(null, 5) on a description with
        /// sequence 3 yields a new one with sequence 5 and the same status.
        /// </summary>
        public BucketDescription With (BucketStatus? status = BucketStatus.Enabled, long? sequenceId = 0L)
        {
            var st = status ?? this.Status;
            var seq = sequenceId ?? this.SequenceId;

            // When neither value changes, the same instance is returned instead of allocating a
            // copy.
            if ((st == this.Status) && (seq == this.SequenceId))
            {
                return this;
            }

            return new BucketDescription(this.Id, this.Name, this.Description, this.OwnerEmail, st, seq);
        }
    }

}
