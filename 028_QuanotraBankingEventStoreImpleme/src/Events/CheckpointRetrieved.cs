/*
 * Serializable, immutable event recording a checkpoint retrieval, holding a model version and a
 * temporary folder path that are set once in the constructor.
 */
using System;

using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    [Serializable]
    class CheckpointRetrieved : DomainEvent, ICheckpointRetrieved
    {
        public const int SupportedVersion = 1;

        /// <summary>
        /// typeof(...).Name gives the bare class name, so renaming the class changes the event type
        /// string handed to the base.
        /// </summary>
        public CheckpointRetrieved(Guid id, DateTime creationDate, int version, ModelVersion modelVersion, string tempFolder)
            : base(id, typeof(CheckpointRetrieved).Name, creationDate, version)
        {
            this.ModelVersion = modelVersion;
            this.TempFolder = tempFolder;
        }

        public ModelVersion ModelVersion { get; }

        public string TempFolder { get; }
    }
}
