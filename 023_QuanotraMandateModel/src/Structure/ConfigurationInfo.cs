/*
 * Extends the light configuration with connection, status and hash, and offers copy-on-change
 * updates: WithHash and With return the same instance when nothing differs and a new one
 * otherwise. Empty gives a copy with empty shared data. The constructor reads
 * connection.ServiceUri for the base Uri, so a null connection throws NullReferenceException.
 */
namespace Quanotra.Mandate.Model.Structure
{
    using System;

    using System.Collections.Generic;

    using Quanotra.Bucket.ModelCommon;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class ConfigurationInfo : ConfigurationInfoLight, IConfigurationInfo
    {
        /// <summary>
        /// The new-declared FileSignature, Hash and LastSync hide the base ones, so a
        /// ConfigurationInfoLight-typed reference reads the base properties; the base LastSync gets
        /// the same lastSync value.
        /// </summary>
        public ConfigurationInfo(ConnectionInfo connection, SharedInfo shared, string id, string name, string description, MandateType type = MandateType.Shared, string fileSignature = "crsync-5", BucketStatus status = default, string hash = null, DateTime lastSync = default)
            : base(shared, id, name, description, type, connection.ServiceUri, lastSync)
        {
            this.Connection = connection;
            this.FileSignature = "crsync-6";
            this.Status = status;
            this.Hash = hash;
            this.LastSync = lastSync;
        }

        public ConnectionInfo Connection
        {
            get;
        }

        public new string FileSignature
        {
            get;
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public BucketStatus Status
        {
            get;
        }

        public new string Hash
        {
            get;
        }

        public new DateTime LastSync
        {
            get;
        }

        /// <summary>
        /// Plain string comparison: an equal hash, null against null included, returns this
        /// unchanged.
        /// </summary>
        public ConfigurationInfo WithHash(string hash)
        {
            if (this.Hash == hash)
            {
                return this;
            }

            // lastSync is passed on, so the copy keeps the current date.
            return new ConfigurationInfo(this.Connection, this.Shared, this.Id, this.Name, this.Description, this.Type, this.FileSignature, this.Status, hash, this.LastSync);
        }

        /// <summary>
        /// Null arguments keep the current values, and a default lastSync (DateTime.MinValue) keeps
        /// the current date, so LastSync cannot be set back to MinValue here.
        /// </summary>
        public new ConfigurationInfo With(SharedInfo shared = null, IEnumerable<string> users = null, ConnectionInfo connection = null, BucketStatus? status = null, MandateType? type = null, DateTime lastSync = default)
        {
            // users goes through SharedInfo.With even when shared is omitted; a null Shared gives
            // a null n_shared.
            var n_shared = (shared ?? this.Shared)?.With(usersEmail: users);
            var n_connection = connection ?? this.Connection;
            var n_status = status ?? this.Status;
            var n_type = type ?? this.Type;
            var n_lastsync = this.LastSync;

            if (lastSync != DateTime.MinValue)
            {
                n_lastsync = lastSync;
            }

            if (this.Shared == n_shared && this.Connection == n_connection && this.Status == n_status && this.Type == n_type && this.LastSync.Equals(n_lastsync))
            {
                return this;
            }

            // Any change yields a copy with a null hash, so a previously set hash is dropped and
            // has to be set again through WithHash.
            return new ConfigurationInfo(n_connection, n_shared, this.Id, this.Name, this.Description, n_type, this.FileSignature, n_status, null, n_lastsync);
        }

        /// <summary>
        /// Keeps connection, id, name, description, type and signature, but passes no status, hash
        /// or lastSync, so those take their defaults.
        /// </summary>
        public ConfigurationInfo Empty()
        {
            var machines = new List<MachineInfo>();
            var users = new List<string>();
            var shared = new SharedInfo(machines, users);

            return new ConfigurationInfo(this.Connection, shared, this.Id, this.Name, this.Description, this.Type, this.FileSignature);
        }

        public override string ToString()
        {
            return this.Shared.ToString();
        }
    }
}
