/*
 * Describes a mandate configuration as read-only identity, sharing, connection, hash and sync
 * data. Changes go through With, which returns an IConfigurationInfo instead of changing the
 * object in place.
 */
using System;
using System.Collections.Generic;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Mandate.Model.Structure;

namespace Quanotra.Mandate.Model
{
    public interface IConfigurationInfo
    {
        SharedInfo Shared { get; }

        string Id { get; }

        string Name { get; }

        string Description { get; }

        MandateType Type { get; }

        string Uri { get; }

        DateTime LastSync { get; }

        ConnectionInfo Connection { get; }

        string FileSignature { get; }

        string Hash { get; }

        /// <summary>
        /// Every parameter is optional, defaulting to null or to DateTime.MinValue, so a caller
        /// names only the values it wants to set.
        /// </summary>
        IConfigurationInfo With(SharedInfo shared = null, IEnumerable<string> users = null, ConnectionInfo connection = null, BucketStatus? status = null, MandateType? type = null, DateTime lastSync = new DateTime ());
    }
}
