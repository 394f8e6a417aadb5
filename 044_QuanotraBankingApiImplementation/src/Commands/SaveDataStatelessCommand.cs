/*
 * Holds the same data as SaveDataCommand, an archive path and an optional EBICS certificate
 * exclusion flag, but uses the SaveDataStateless command type and reports itself as both stateless
 * and asynchronous.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class SaveDataStatelessCommand : Command
    {
        public SaveDataStatelessCommand(Guid identification, IUserConfig userConfig, IContext context, string archivePath, bool? excludeEbicsCertificates)
            : base(identification, userConfig, context, CommandType.SaveDataStateless)
        {
            this.ArchivePath = archivePath;
            this.ExcludeEbicsCertificates = excludeEbicsCertificates;
        }

        public string ArchivePath { get; }
        public bool? ExcludeEbicsCertificates { get; }

        /// <summary>
        /// Both overrides return true, whereas SaveDataCommand overrides only IsAsync.
        /// </summary>
        public override bool IsStateless()
        {
            return true;
        }

        public override bool IsAsync()
        {
            return true;
        }

        /// <summary>
        /// Adds nothing to the base checks, so ArchivePath may be null or blank.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }
    }
}
