/*
 * Carries an archive path and an optional flag for leaving out EBICS certificates for the SaveData
 * command type, and reports itself as asynchronous.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class SaveDataCommand : Command
    {
        public SaveDataCommand(Guid identification, IUserConfig userConfig, IContext context, string archivePath, bool? excludeEbicsCertificates)
            : base(identification, userConfig, context, CommandType.SaveData)
        {
            this.ArchivePath = archivePath;
            this.ExcludeEbicsCertificates = excludeEbicsCertificates;
        }

        public string ArchivePath { get; }
        public bool? ExcludeEbicsCertificates { get; }

        public override bool IsAsync()
        {
            return true;
        }

        /// <summary>
        /// Only the base checks run. ArchivePath is not validated, and ExcludeEbicsCertificates may
        /// stay null.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }
    }
}
