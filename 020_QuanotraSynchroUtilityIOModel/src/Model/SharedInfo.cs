/*
 * Immutable records for a shared mandate. ConnectionInfo carries the bucket, key and service
 * address, MachineInfo the folders one machine attached, and SharedInfo the machines and the user
 * emails; MandateInfo joins these with catalog fields. Updates go through With, AddFolder,
 * UpdateMachine and UpdateFolders, each of which builds a new object instead of changing the
 * current one. Every constructor that takes lists copies them with ToList, so later changes to a
 * caller's list do not show through.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obretec.Synchro.Model
{
    /// <summary>
    /// Bucket, key and service of a shared mandate.
    /// </summary>
    public class ConnectionInfo
    {
        public ConnectionInfo(string bucketId, string cryptoKey, string serviceUri)
        {
            this.BucketId = bucketId;
            this.CryptoKey = cryptoKey;
            this.ServiceUri = serviceUri;
        }

        public string BucketId { get; }

        public string CryptoKey { get; }

        public string ServiceUri { get; }
    }

    /// <summary>
    /// The folders one machine has attached to a mandate.
    /// </summary>
    public class MachineInfo
    {
        /// <summary>
        /// Wraps the one folder in a one-item array and calls the other constructor, so the host
        /// name becomes the current machine's name.
        /// </summary>
        public MachineInfo(Guid machineId, FolderInfo folder)
            : this(machineId, new[] { folder })
        {
        }

        /// <summary>
        /// Used when reading JSON. A null folder list makes ToList throw. A missing host name is
        /// filled with the name of the machine doing the reading, not the one that wrote it.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public MachineInfo(Guid machineId, IReadOnlyList<FolderInfo> folders, string hostName = null)
        {
            this.MachineId = machineId;
            this.Folders = folders.ToList();
            this.HostName = hostName ?? Environment.MachineName;
        }

        public Guid MachineId { get; }

        public string HostName { get; }

        public IReadOnlyList<FolderInfo> Folders { get; }

        /// <summary>
        /// Keeps the id and host name, so only the folder list changes.
        /// </summary>
        public MachineInfo With(IEnumerable<FolderInfo> folders) => new MachineInfo(this.MachineId, folders.ToList(), this.HostName);

        public MachineInfo AddFolder(FolderInfo folder) => this.With(this.Folders.Append(folder));
    }

    /// <summary>
    /// The machines of a mandate and the users it is shared with.
    /// </summary>
    public class SharedInfo
    {
        /// <summary>
        /// One instance shared by every caller; the update methods leave it as it is and return new
        /// objects.
        /// </summary>
        public static readonly SharedInfo Empty = new SharedInfo(new List<MachineInfo>(), new List<string>());

        public SharedInfo(IReadOnlyList<MachineInfo> machines, IReadOnlyList<string> userEmails)
        {
            this.Machines = machines.ToList();
            this.UserEmails = userEmails.ToList();
        }

        public IReadOnlyList<MachineInfo> Machines { get; }

        public IReadOnlyList<string> UserEmails { get; }

        /// <summary>
        /// Flattens the folders of all machines in machine order; a folder id attached on two
        /// machines appears once per machine.
        /// </summary>
        public IEnumerable<FolderInfo> Folders => this.Machines.SelectMany(m => m.Folders);

        /// <summary>
        /// A null argument keeps the current value.
        /// </summary>
        public SharedInfo With(IEnumerable<MachineInfo> machines, IEnumerable<string> userEmails)
        {
            return new SharedInfo((machines ?? this.Machines).ToList(), (userEmails ?? this.UserEmails).ToList());
        }

        /// <summary>
        /// Replaces the machine with the same id, or adds it.
        /// </summary>
        public SharedInfo UpdateMachine(MachineInfo machine)
        {
            // The replaced machine moves to the end: with machines A, B, C, updating B yields A,
            // C, B'. An id not yet present is simply appended.
            return this.With(this.Machines.Where(m => m.MachineId != machine.MachineId).Append(machine), null);
        }

        /// <summary>
        /// Replaces, on every machine, the folder with the same id.
        /// </summary>
        public SharedInfo UpdateFolders(FolderInfo folder)
        {
            // Every machine is rebuilt, and on each one the matching folders are swapped by id.
            // When no folder has the id, the content stays the same and the folder is not added.
            return this.With(this.Machines.Select(m => m.With(m.Folders.Select(f => f.Id == folder.Id ? folder : f))), null);
        }
    }

    /// <summary>
    /// A mandate as stored in the local catalog.
    /// </summary>
    public class MandateInfo
    {
        /// <summary>
        /// Stores its arguments as given, with no null or range checks.
        /// </summary>
        public MandateInfo(ConnectionInfo connection, SharedInfo shared, string id, string name, string description, MandateType type, string fileSignature, BucketStatus status, DateTime lastSync, long sequenceId)
        {
            this.Connection = connection;
            this.Shared = shared;
            this.Id = id;
            this.Name = name;
            this.Description = description;
            this.Type = type;
            this.FileSignature = fileSignature;
            this.Status = status;
            this.LastSync = lastSync;
            this.SequenceId = sequenceId;
        }

        public ConnectionInfo Connection { get; }

        public SharedInfo Shared { get; }

        public string Id { get; }

        public string Name { get; }

        public string Description { get; }

        public MandateType Type { get; }

        public string FileSignature { get; }

        public BucketStatus Status { get; }

        public DateTime LastSync { get; }

        public long SequenceId { get; }
    }
}
