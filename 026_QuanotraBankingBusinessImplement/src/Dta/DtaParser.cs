/*
 * Parses a DTA file into the debtor IBAN it draws on and one atomic payment per record group.
 * Parse wraps ParseFile, which decodes the bytes and splits them into lines. ExtractPayments then
 * groups the lines with GroupAtomicPayments, builds each payment in ExtractPayment from the
 * DtaExtensions readers, and requires every group to name the same debtor IBAN.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Dta;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Business.Exceptions;

namespace Quanotra.Banking.Business.Implementation.Dta
{
    internal class DtaParser : IDtaParser
    {
        public Tuple<string, IEnumerable<IAtomicPayment>> Parse(IUserConfig config, IFile dtaFile)
        {
            try
            {
                return ParseFile(config, dtaFile);
            }
            catch (Exception e)
            {
                // Any failure, including a DtaException or a missing-field exception from the
                // readers, reaches callers as a ProcessingException with the original as its inner
                // exception.
                throw new ProcessingException("The DTA file could not be processed", e);
            }
        }

        private Tuple<string, IEnumerable<IAtomicPayment>> ParseFile(IUserConfig config, IFile file)
        {
            var content = file.Content.ToWin1252String();
            // Records are separated by CRLF, and blank entries are removed.
            var lines = content.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // A single line means the content had no CRLF breaks, so it is cut into records of 128
            // characters.
            if (lines.Count() == 1)
            {
                lines = content.SplitIntoChunks(128).ToList();
            }
            return ExtractPayments(lines);
        }

        private Tuple<string, IEnumerable<IAtomicPayment>> ExtractPayments(IEnumerable<string> lines)
        {
            // This query is deferred, so each ToList below runs ExtractPayment again for every
            // group.
            var atomicPayments = lines.GroupAtomicPayments().Select(group => ExtractPayment(group));
            var ibans = atomicPayments.Select(r => r.Item1).Distinct().ToList();
            var payments = atomicPayments.Select(r => r.Item2).ToList();
            if (ibans.Count() > 1)
            {
                throw new DtaException("Dta lines contain different ibans", DtaException.Errors.IbansMissmatch);
            }
            // Single throws when no groups remain, for example for empty content, and the parser
            // then reports a ProcessingException.
            var iban = ibans.Single();
            return Tuple.Create(iban, (IEnumerable<IAtomicPayment>)payments);
        }

        private Tuple<string, IAtomicPayment> ExtractPayment(IEnumerable<string> group)
        {
            var atomicPaymentProvider = InterfaceProvider.Provide<IAtomicPaymentFactory>();
            var id = group.ExtractIdentification();
            var debtor = group.ExtractDebtor();
            var creditor = group.ExtractCreditor();
            var amount = group.ExtractAmount();
            var currency = group.ExtractCurrency();
            var remittanceInformation = group.ExtractRemittanceInformation();
            var requestedDate = group.ExtractRequestedDate();
            var chargeBearer = group.ExtractChargeBearer();
            var reason = group.ExtractReason();
            var atomicPayment = atomicPaymentProvider.Create
                (
                    id,
                    customIdentification: null,
                    type: null,
                    ibanAccountId: Guid.Empty,
                    isSalary: false,
                    creditor: creditor,
                    amount: amount,
                    currency: currency,
                    remittanceInformation: remittanceInformation,
                    requestedExecutionDate: requestedDate,
                    localInstrument: null,
                    chargeBearer: chargeBearer,
                    serviceLevel: null,
                    paymentMethod: null,
                    reason: reason,
                    additionalPayload: null,
                    accountingAccount: null,
                    customAccountingAccount: null,
                    dynamicFields: null
                );
            // The payment is created before this check, but a group whose debtor account or IBAN
            // is null is still rejected here.
            if (debtor.Account?.Iban == null)
            {
                throw new DtaException("Dta line does not contain an Iban", DtaException.Errors.MissingIban);
            }
            return Tuple.Create(debtor.Account.Iban, atomicPayment);
        }
    }
}
