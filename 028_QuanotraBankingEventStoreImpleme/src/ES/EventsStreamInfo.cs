/*
 * Carries bookkeeping for one event stream; every value is set at construction and only the last
 * event sequence number can change afterwards.
 */
namespace Quanotra.Banking.EventStore.Implementation.ES
{
    internal class EventsStreamInfo
    {
        public EventsStreamInfo(string streamId, int? lastRevision, int checkpointOffset, string lastEventSequenceNumber)
        {
            this.StreamId = streamId;
            this.LastRevision = lastRevision;
            this.CheckpointOffset = checkpointOffset;
            this.LastEventSequenceNumber = lastEventSequenceNumber;
        }



        public string StreamId { get; }
        public int? LastRevision { get; }
        public int CheckpointOffset { get; }
        public string LastEventSequenceNumber { get; private set; }

        /// <summary>
        /// Overwrites the stored value without comparing it to the previous one, so any ordering is
        /// left to callers.
        /// </summary>
        public void UpdateLastEventSequenceNumber(string lastEventSequenceNumber)
        {
            this.LastEventSequenceNumber = lastEventSequenceNumber;
        }
    }
}
