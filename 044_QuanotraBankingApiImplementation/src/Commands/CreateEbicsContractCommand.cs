/*
 * Carries every value needed to create an EBICS contract: contract and bank ids, the platform, the
 * EBICS user and partner ids, a password with an optional save flag, and the user's name, email,
 * country and organization. Check runs the inherited validation first. It then tests seven strings
 * in a fixed order and throws on the first that is null, empty or whitespace, naming that
 * property. The Guids, platform and nullable flags are passed through unchecked.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Creates a contract for EBICS.
    /// </summary>
    internal sealed class CreateEbicsContractCommand : Command
    {
        /// <summary>
        /// Each property is get-only and assigned only here, so a command's values cannot change
        /// after construction.
        /// </summary>
        public CreateEbicsContractCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, Guid bankId, PlatformType platform, string userId, string partnerId, string password, bool? savePassword, string userName, string userEmail, string userCountry, string userOrganization, bool? useBankSigningService) :
            base(identification, userConfig, context, CommandType.CreateEbicsContract)
        {
            this.ContractId = contractId;
            this.BankId = bankId;
            this.Platform = platform;
            this.UserId = userId;
            this.PartnerId = partnerId;
            this.Password = password;
            this.SavePassword = savePassword;
            this.UserName = userName;
            this.UserEmail = userEmail;
            this.UserCountry = userCountry;
            this.UserOrganization = userOrganization;
            this.UseBankSigningService = useBankSigningService;
        }

        /// <summary>
        /// Checks stop at the first failure, so a command missing both PartnerId and UserEmail
        /// reports only PartnerId.
        /// </summary>
        public override void Check()
        {
            base.Check();

            if (string.IsNullOrWhiteSpace(this.UserId))
            {
                throw new ArgumentNullException(nameof(this.UserId));
            }

            if (string.IsNullOrWhiteSpace(this.PartnerId))
            {
                throw new ArgumentNullException(nameof(this.PartnerId));
            }

            // A password of spaces only, such as "   ", is rejected like an empty one.
            if (string.IsNullOrWhiteSpace(this.Password))
            {
                throw new ArgumentNullException(nameof(this.Password));
            }

            if (string.IsNullOrWhiteSpace(this.UserName))
            {
                throw new ArgumentNullException(nameof(this.UserName));
            }

            if (string.IsNullOrWhiteSpace(this.UserEmail))
            {
                throw new ArgumentNullException(nameof(this.UserEmail));
            }

            if (string.IsNullOrWhiteSpace(this.UserCountry))
            {
                throw new ArgumentNullException(nameof(this.UserCountry));
            }

            if (string.IsNullOrWhiteSpace(this.UserOrganization))
            {
                throw new ArgumentNullException(nameof(this.UserOrganization));
            }
        }

        public Guid ContractId { get; }

        public Guid BankId { get; }

        public PlatformType Platform { get; }

        public string UserId { get; }

        public string PartnerId { get; }

        public string Password { get; }

        /// <summary>
        /// Nullable: null stands for no stated preference and is stored without being turned into
        /// false.
        /// </summary>
        public bool? SavePassword { get; }

        public string UserName { get; }

        public string UserEmail { get; }

        public string UserCountry { get; }

        public string UserOrganization { get; }

        /// <summary>
        /// Unlike ModifyEbicsContractCommand, where the same flag is a plain bool, this flag may be
        /// null.
        /// </summary>
        public bool? UseBankSigningService { get; }
    }
}
