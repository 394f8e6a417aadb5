/*
 * Declares two operations. One builds a payment file from atomic payments for one debtor, tagged
 * with software name and version, a file id and a sequence number. The other derives generation
 * options from legacy configuration for salary or non-salary payments.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Payment.Generation
{
    public interface IPaymentGenerator
    {
        IPaymentFile Generate(
            IUserConfig config,
            string softwareName,
            string softwareVersion,
            Guid paymentFileId,
            IEnumerable<IAtomicPayment> payments,
            IParty debtor,
            IOrderGenerationOptions generationOptions,
            int sequenceNumber);

        IOrderGenerationOptions GetCustomOptionsFromLegacyConfig(IUserConfig config, IParty debtor, bool isSalary);
    }
}
