/*
 * Builds an accounting label for a statement transaction or one of its details by filling a text
 * template with the item's dates, amounts, account numbers and counterparty data. Each public
 * entry point gathers its fields and passes them to Synthesize. When no template is given,
 * Synthesize picks a default template by transaction type and user locale. It then substitutes
 * each @-token in a fixed order. Month tokens are derived from the booking date through a
 * relative-month helper limited to plus or minus eleven months.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.AccountingPlan;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;
using System;
using System.Globalization;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation
{
    internal static class ReconciliationSynthesizerExtensions
    {
        public static IStatementTransaction SynthesizeLabel
            (
                this IStatementTransaction transaction,
                IUserConfig config,
                string template
            )
        {
            return transaction.WithSynthesizedAccountingLabel
                (
                    Synthesize
                        (
                            template,
                            config,
                            transaction.Type,
                            transaction.BookingDate,
                            transaction.ValueDate,
                            transaction.AccountingInfo?.GroupNumber,
                            transaction.TotalAmount?.Amount,
                            transaction.TotalAmount?.Currency,
                            transaction.TotalCharges?.Amount,
                            transaction.TotalCharges?.Currency,
                            transaction.Iban,
                            transaction.BvrNumber,
                            null,
                            null,
                            null,
                            null,
                            null,
                            transaction.AdditionalInformation
                        )
                );
        }

        public static IStatementTransactionDetail SynthesizeLabel
            (
                this IStatementTransactionDetail detail,
                IUserConfig config,
                string template,
                DateTime? bookingDate,
                DateTime? valueDate,
                string transactionIban
            )
        {
            return detail.WithSynthesizedAccountingLabel
                (
                    Synthesize
                        (
                            template,
                            config,
                            detail.Type,
                            bookingDate,
                            valueDate,
                            detail.AccountingInfo?.GroupNumber,
                            detail.Amount?.Amount,
                            detail.Amount?.Currency,
                            detail.Charges?.Amount,
                            detail.Charges?.Currency,
                            transactionIban,
                            detail.BvrNumber,
                            detail.RemittanceInformation?.ReferenceNumber,
                            detail.CounterParty?.Name,
                            detail.CounterParty?.Address,
                            detail.CounterParty?.Account,
                            detail.RemittanceInformation?.Communication,
                            detail.AdditionalInformation
                        )
                );
        }

        private static string Synthesize
            (
                this string template,
                IUserConfig config,
                TransactionType transactionType,
                DateTime? bookingDate,
                DateTime? valueDate,
                string groupNumber,
                decimal? amount,
                string currency,
                decimal? charges,
                string chargesCurrency,
                string ownerIban,
                string bvrNumber,
                string referenceNumber,
                string partyName,
                IAddress partyAddress,
                IAccount partyAccount,
                string communication,
                string additionalInformation
            )
        {
            IFinanceUtilsFactory utilsFactory = InterfaceProvider.Provide<IFinanceUtilsFactory>();
            // The key joins the enum name and the locale with a dot. For example, type value X and
            // locale L give "X.L". The key is built even when a template is supplied.
            string defaultTemplateKey = transactionType.ToString() + "." + config.GetStandardLocale();

            string templateToUse = !string.IsNullOrWhiteSpace(template) ? template : DefaultAccountingPlansLabels.DefaultLabels[defaultTemplateKey];

            // Replacements run one after another on the growing string. Inserted text that
            // contains a later token name is therefore substituted again, for example a
            // communication containing "@BankInformation". Dates use the invariant "dd-MM-yy"
            // form. Amounts use the invariant decimal form, which keeps the scale and has no
            // grouping, so 1234.50m gives "1234.50".
            return templateToUse
                .Replace("@BookingDate", bookingDate != null ? bookingDate.Value.ToString("dd-MM-yy", CultureInfo.InvariantCulture) : "")
                .Replace("@ValueDate", valueDate != null ? valueDate.Value.ToString("dd-MM-yy", CultureInfo.InvariantCulture) : "")
                .Replace("@GroupNumber", !string.IsNullOrWhiteSpace(groupNumber) ? groupNumber.Trim(' ', '\t') : "")
                .Replace("@Amount", amount != null ? amount.Value.ToString(CultureInfo.InvariantCulture) : "")
                .Replace("@Currency", !string.IsNullOrWhiteSpace(currency) ? currency : "")
                .Replace("@ChargesAmount", charges != null ? charges.Value.ToString(CultureInfo.InvariantCulture) : "")
                .Replace("@ChargesCurrency", !string.IsNullOrWhiteSpace(chargesCurrency) ? chargesCurrency : "")
                .Replace("@BvrNumber", !string.IsNullOrWhiteSpace(bvrNumber) ? utilsFactory.CreatePostalAccountUtils().Canonicalize(bvrNumber) : "")
                .Replace("@ReferenceNumber", !string.IsNullOrWhiteSpace(referenceNumber) ? utilsFactory.CreateReferenceNumberUtils().Canonicalize(referenceNumber) : "")
                .Replace("@CounterPartyName", partyName.PrettifyAsPartyName(partyAddress))
                .Replace("@CounterPartyAddress", partyAddress.Prettify(partyName))
                .Replace("@CounterPartyAccountNumber", partyAccount.Prettify())
                .Replace("@OwnerAccountNumber", !string.IsNullOrWhiteSpace(ownerIban) ? utilsFactory.CreateIbanUtils().Canonicalize(ownerIban) : "")
                .Replace("@Communication", !string.IsNullOrWhiteSpace(communication) ? communication.Trim(' ', '\t') : "")
                .Replace("@BankInformation", !string.IsNullOrWhiteSpace(additionalInformation) ? additionalInformation.Trim(' ', '\t') : "")
                .Replace("@PreviousMonthTextual", bookingDate != null ? ((DateTime)bookingDate).Prettify(config, -1, isTextual: true) : "")
                .Replace("@PreviousMonthNumerical", bookingDate != null ? ((DateTime)bookingDate).Prettify(config, -1, isTextual: false) : "")
                .Replace("@CurrentMonthTextual", bookingDate != null ? ((DateTime)bookingDate).Prettify(config, 0, isTextual: true) : "")
                .Replace("@CurrentMonthNumerical", bookingDate != null ? ((DateTime)bookingDate).Prettify(config, 0, isTextual: false) : "")
                .Replace("@NextMonthTextual", bookingDate != null ? ((DateTime)bookingDate).Prettify(config, 1, isTextual: true) : "")
                .Replace("@NextMonthNumerical", bookingDate != null ? ((DateTime)bookingDate).Prettify(config, 1, isTextual: false) : "");
        }

        /// <summary>
        /// The numerical form is the month padded to two digits, a dot and the unpadded year, so
        /// month 3 gives "03.&lt;year&gt;". The textual form is the PrettifyMonth result, a space
        /// and the year.
        /// </summary>
        private static string Prettify
            (
                this DateTime date,
                IUserConfig config,
                int monthsToAdd,
                bool isTextual
            )
        {
            DateTime relativeMonth = AddRelativeMonths(date, monthsToAdd);

            return isTextual
                ? $"{relativeMonth.PrettifyMonth(config)} {relativeMonth.Year.ToString(CultureInfo.InvariantCulture)}"
                : $"{relativeMonth.Month.ToString(CultureInfo.InvariantCulture).PadLeftZeroes(2)}.{relativeMonth.Year.ToString(CultureInfo.InvariantCulture)}";
        }

        /// <summary>
        /// Returns the first day of the month that lies noMonths away, or the unchanged date when
        /// noMonths is zero. Prettify reads only Month and Year, so the differing day has no effect
        /// there.
        /// </summary>
        private static DateTime AddRelativeMonths
            (
                this DateTime date,
                int noMonths
            )
        {
            // The plus or minus eleven limit means at most one year boundary is crossed, which the
            // single year adjustment below relies on.
            if (noMonths > 11 || noMonths < -11)
            {
                throw new ArgumentException($"Cannot add or subtract more than 11 months", nameof(noMonths));
            }

            // Works on a zero-based month index from 0 to 11 and adds 1 back when building the
            // result.
            int month = date.Month - 1;
            int year = date.Year;

            if (noMonths > 0)
            {
                // Example: November plus 3 gives index 10 + 3 = 13, which is above 11, so the
                // result is in the next year, with month 13 - 12 + 1 = 2.
                if (month + noMonths > 11)
                {
                    return new DateTime(year + 1, month + noMonths - 12 + 1, 1);
                }
                else
                {
                    return new DateTime(year, month + noMonths + 1, 1);
                }
            }
            else if (noMonths < 0)
            {
                noMonths *= -1;

                if (month - noMonths < 0)
                {
                    // Example: January minus 1 gives index 0 - 1, which is below 0, so the result
                    // is in the previous year, with month 0 - 1 + 12 + 1 = 12.
                    return new DateTime(year - 1, month - noMonths + 12 + 1, 1);
                }
                else
                {
                    return new DateTime(year, month - noMonths + 1, 1);
                }
            }
            else
            {
                return date;
            }
        }
    }
}
