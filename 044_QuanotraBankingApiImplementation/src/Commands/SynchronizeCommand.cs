/*
 * Carries the inputs of a Synchronize command: files, file paths, an online switch, an optional
 * source contract and three optional flags for file acknowledgement, archived downloads and
 * logout. Check adds no validation to the inherited one.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Synchronizes the database.
    /// </summary>
    internal sealed class SynchronizeCommand : Command
    {
        /// <summary>
        /// Only files and filePaths are required. online defaults to true and fromContractId to
        /// null, while the three nullable flags default to false, so omitted flags arrive as false
        /// rather than null.
        /// </summary>
        public SynchronizeCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<IFile> files, IEnumerable<string> filePaths, bool online = true, Guid? fromContractId = default, bool? noFileAcknowledgement = false, bool? downloadArchivedFiles = false, bool? logout = false) :
            base(identification, userConfig, context, CommandType.Synchronize)
        {
            this.Files = files;
            this.FilePaths = filePaths;
            this.Online = online;
            this.FromContractId = fromContractId;
            this.NoFileAcknowledgement = noFileAcknowledgement;
            this.DownloadArchivedFiles = downloadArchivedFiles;
            this.Logout = logout;
        }

        /// <summary>
        /// Neither Files nor FilePaths is tested, so both may be null or empty.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }

        public IEnumerable<IFile> Files { get; }

        public IEnumerable<string> FilePaths { get; }

        /// <summary>
        /// The only non-nullable flag, so it always holds true or false.
        /// </summary>
        public bool Online { get; }

        public Guid? FromContractId { get; }

        public bool? NoFileAcknowledgement { get; }

        public bool? DownloadArchivedFiles { get; }

        public bool? Logout { get; }
    }
}
