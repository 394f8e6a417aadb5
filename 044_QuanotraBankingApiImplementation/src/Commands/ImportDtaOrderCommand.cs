/*
 * Carries a request to import an order from a DTA file, together with an optional account, a
 * salary flag and optional batch-booking and advice-mode settings, tagged as an ImportDtaOrder
 * command.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Payment;
using System;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class ImportDtaOrderCommand : Command
    {

        public ImportDtaOrderCommand(Guid identification, IUserConfig userConfig, Guid? instanceId, Guid orderId, IFile dtaFile, Guid? ibanAccountId, bool isSalary, bool? batchBooking, AdviceModes? adviceMode)
            : base(identification, userConfig, instanceId, CommandTypes.ImportDtaOrder)
        {
            OrderId = orderId;
            IbanAccountId = ibanAccountId;
            DtaFile = dtaFile;
            IsSalary = isSalary;
            BatchBooking = batchBooking;
            AdviceMode = adviceMode;
        }

        public override void Check()
        {
            base.Check();

            // Only the file is required here; the nullable IbanAccountId, BatchBooking and
            // AdviceMode may stay null and are not checked, and OrderId is not validated either.
            if (DtaFile == null)
            {
                throw new System.ArgumentNullException(nameof(DtaFile));
            }
        }

        public Guid OrderId { get; }
        public Guid? IbanAccountId { get; }
        public IFile DtaFile { get; }
        public bool IsSalary { get; }
        public bool? BatchBooking { get; }
        public AdviceModes? AdviceMode { get; }
    }
}
