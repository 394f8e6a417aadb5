/*
 * Carries an archive path and optional Force and Ignore flags for the RestoreData command type,
 * which reports itself as asynchronous.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class RestoreDataCommand : Command
    {
        public RestoreDataCommand(Guid identification, IUserConfig userConfig, IContext context, string archivePath, bool? force, bool? ignore)
            : base(identification, userConfig, context, CommandType.RestoreData)
        {
            this.ArchivePath = archivePath;
            this.Force = force;
            this.Ignore = ignore;
        }

        public string ArchivePath { get; }
        public bool? Force { get; }
        public bool? Ignore { get; }

        public override bool IsAsync()
        {
            return true;
        }

        /// <summary>
        /// Adds no checks of its own, so a null or blank ArchivePath and unset Force or Ignore
        /// flags are accepted.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }
    }
}
