/*
 * Carries the bank account to mark as an IBAN account, together with one optional contract id for
 * each transfer kind (payment upload and BVR, status report, notification, statement and
 * e-document download) and an optional salary flag. Check runs the inherited validation and then
 * requires only a non-null account.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Sets a bank account to be a IBAN account.
    /// </summary>
    internal sealed class SetIbanAccountCommand : Command
    {
        public SetIbanAccountCommand(Guid identification, IUserConfig userConfig, IContext context, IBankAccount account, Guid? uploadPaymentsContractId, Guid? downloadBvrsContractId, Guid? downloadStatusReportsContractId, Guid? downloadNotificationsContractId, Guid? downloadStatementsContractId, Guid? downloadEDocumentsContractId, bool? isSalary) :
            base(identification, userConfig, context, CommandType.SetIbanAccount)
        {
            this.Account = account;
            this.UploadPaymentsContractId = uploadPaymentsContractId;
            this.DownloadBvrsContractId = downloadBvrsContractId;
            this.DownloadStatusReportsContractId = downloadStatusReportsContractId;
            this.DownloadNotificationsContractId = downloadNotificationsContractId;
            this.DownloadStatementsContractId = downloadStatementsContractId;
            this.DownloadEDocumentsContractId = downloadEDocumentsContractId;
            this.IsSalary = isSalary;
        }

        public override void Check()
        {
            base.Check();

            // The six contract ids are not checked, so any mix of null and set values passes,
            // including all null.
            if (this.Account is null)
            {
                throw new ArgumentNullException(nameof(this.Account));
            }
        }

        public IBankAccount Account { get; }

        /// <summary>
        /// Nullable: null means no contract is given for this transfer kind, which is distinct from
        /// Guid.Empty.
        /// </summary>
        public Guid? UploadPaymentsContractId { get; }

        public Guid? DownloadBvrsContractId { get; }

        public Guid? DownloadStatusReportsContractId { get; }

        public Guid? DownloadNotificationsContractId { get; }

        public Guid? DownloadStatementsContractId { get; }

        public Guid? DownloadEDocumentsContractId { get; }

        public bool? IsSalary { get; }
    }
}
