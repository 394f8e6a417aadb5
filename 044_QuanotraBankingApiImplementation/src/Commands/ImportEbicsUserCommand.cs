/*
 * Collects what an EBICS user import needs: main bank code, user, partner and host ids, the
 * platform, an optional bank-signing flag and the archive file. Check runs the inherited
 * validation and then rejects null for the four strings and the archive. It tests them in the
 * order UserId, PartnerId, HostId, MainBankCode, Archive and stops at the first missing one.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Imports an EBICS's user.
    /// </summary>
    internal sealed class ImportEbicsUserCommand : Command
    {
        /// <summary>
        /// The parameter order differs from the property order, with mainBankCode first here and
        /// fourth among the properties, so positional callers must follow this list.
        /// </summary>
        public ImportEbicsUserCommand(
            Guid identification,
            IUserConfig userConfig,
            IContext context,
            string mainBankCode,
            string userId,
            string partnerId,
            string hostId,
            PlatformType platform,
            bool? useBankSigningService,
            IFile archive) :
            base(identification, userConfig, context, CommandType.ImportEbicsUser)
        {
            this.MainBankCode = mainBankCode;
            this.UserId = userId;
            this.PartnerId = partnerId;
            this.HostId = hostId;
            this.Platform = platform;
            this.UseBankSigningService = useBankSigningService;
            this.Archive = archive;
        }

        public override void Check()
        {
            base.Check();

            // These are plain null tests, so empty or whitespace strings such as "" pass, unlike
            // the IsNullOrWhiteSpace checks in CreateEbicsContractCommand.
            if (this.UserId is null)
            {
                throw new ArgumentNullException(nameof(this.UserId));
            }

            if (this.PartnerId is null)
            {
                throw new ArgumentNullException(nameof(this.PartnerId));
            }

            if (this.HostId is null)
            {
                throw new ArgumentNullException(nameof(this.HostId));
            }

            if (this.MainBankCode is null)
            {
                throw new ArgumentNullException(nameof(this.MainBankCode));
            }

            if (this.Archive is null)
            {
                throw new ArgumentNullException(nameof(this.Archive));
            }
        }

        public string UserId { get; }

        public string PartnerId { get; }

        public string HostId { get; }

        public string MainBankCode { get; }

        /// <summary>
        /// Platform is never validated.
        /// </summary>
        public PlatformType Platform { get; }

        /// <summary>
        /// The bank-signing flag is never validated either, and null is kept as given.
        /// </summary>
        public bool? UseBankSigningService { get; }

        public IFile Archive { get; }
    }
}
