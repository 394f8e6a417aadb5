/*
 * Holds the read-only description of a mandate configuration: shared data, id, name, description,
 * mandate type, service URI and last sync time, all fixed by the constructor. ConfigurationInfo
 * builds on it with the connection, signature, hash and status.
 */
namespace Quanotra.Mandate.Model
{
    using Quanotra.Mandate.Model.Structure;
    using System;
    using System.Collections.Generic;
    using Quanotra.Bucket.ModelCommon;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class ConfigurationInfoLight : IConfigurationInfo
    {
        /// <summary>
        /// Each argument is stored unchanged; ConfigurationInfo passes its connection's ServiceUri
        /// as Uri.
        /// </summary>
        public ConfigurationInfoLight(SharedInfo shared, string id, string name, string description, MandateType type, string Uri, DateTime lastSync)
        {
            this.Shared = shared;
            this.Id = id;
            this.Name = name;
            this.Description = description;
            this.Type = type;
            this.Uri = Uri;
            this.LastSync = lastSync;
        }

        public SharedInfo Shared
        {
            get;
        }

        public string Id
        {
            get;
        }

        public string Name
        {
            get;
        }

        public string Description
        {
            get;
        }

        /// <summary>
        /// StringEnumConverter makes Json.NET write Type as its enum name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public MandateType Type
        {
            get;
        }

        public string Uri
        {
            get;
        }

        public DateTime LastSync
        {
            get;
        }

        /// <summary>
        /// Connection, FileSignature and Hash have no setter and are not assigned in this class, so
        /// through this type they read null.
        /// </summary>
        public ConnectionInfo Connection
        {
            get;
        }

        public string FileSignature
        {
            get;
        }

        public string Hash
        {
            get;
        }

        /// <summary>
        /// Returns the shared data's text, so a null Shared throws NullReferenceException here.
        /// </summary>
        public override string ToString()
        {
            return this.Shared.ToString();
        }

        public IConfigurationInfo With(SharedInfo shared = default, IEnumerable<string> users = default, ConnectionInfo connection = default, BucketStatus? status = default, MandateType? type = default, DateTime lastSync = default)
        {
            throw new Exception("With not implemented on ConfigInfoLight");
        }
    }
}
