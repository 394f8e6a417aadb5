/*
 * Serializable, immutable event recording that a checkpoint was taken, holding only the model
 * version set in the constructor.
 */
using System;

using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    [Serializable]
    class CheckpointTaken : DomainEvent, ICheckpointTaken
    {
        public const int SupportedVersion = 1;

        /// <summary>
        /// The event type name comes from the class name, not from a literal.
        /// </summary>
        public CheckpointTaken(Guid id, DateTime creationDate, int version, ModelVersion modelVersion)
            : base(id, typeof(CheckpointTaken).Name, creationDate, version)
        {
            this.ModelVersion = modelVersion;
        }

        public ModelVersion ModelVersion { get; }
    }
}
