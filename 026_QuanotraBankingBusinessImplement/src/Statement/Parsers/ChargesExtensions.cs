/*
 * Normalizes charge information from camt.053 and camt.052 V4 statements onto parsed statement
 * transactions and their details. The public overloads flatten each schema's amount and charges
 * elements into plain values and ChargeRecord lists, then forward to one of two private workers:
 * one for a whole transaction, one for a single detail. The workers use ComputeCharges to split
 * the charges into inclusive and non-inclusive sums and record them with WithCharges. When
 * inclusive charges or a hidden gap between a detail amount and the transaction total are found,
 * they also correct the amount and add a Charges-typed detail. That detail's identification is the
 * SHA-256 encoding of the source identification plus "-charges".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;

namespace Quanotra.Banking.Business.Implementation.Statement.Parsers;

/// <summary>
/// Adjusts Values on Parsed Camt053-Statements that have Charge information included in the Amount or Details.
/// Also creates a separate transaction-/detail item for Charge-records, to correctly record the information from the file.
/// </summary>
internal static class ChargesExtensions
{
    /// <summary>
    /// camt.053 entry point for a whole transaction. Null-conditional access turns any missing
    /// element into null, and a null Rcrd makes the whole records argument null, so the worker must
    /// cope with absent totals and records.
    /// </summary>
    public static IStatementTransaction HandleCharges(this IStatementTransaction transaction, bool isGrouped, Resources.Camt053.V4.AmountAndCurrencyExchange3 totalAmountDetails, Resources.Camt053.V4.Charges4 totalCharges)
    {
        return transaction.HandleCharges(
            isGrouped,
            totalAmountDetails?.TxAmt?.Amt?.Value,
            totalAmountDetails?.TxAmt?.Amt?.Ccy,
            totalCharges?.TtlChrgsAndTaxAmt?.Value,
            totalCharges?.TtlChrgsAndTaxAmt?.Ccy,
            totalCharges?.Rcrd?.Ensure().Select(@record => @record.ToGeneric()).ToList()
        );
    }

    /// <summary>
    /// camt.052 counterpart of the transaction overload above, with identical flattening.
    /// </summary>
    public static IStatementTransaction HandleCharges(this IStatementTransaction transaction, bool isGrouped, Resources.Camt052.V4.AmountAndCurrencyExchange3 totalAmountDetails, Resources.Camt052.V4.Charges4 totalCharges)
    {
        return transaction.HandleCharges(
            isGrouped,
            totalAmountDetails?.TxAmt?.Amt?.Value,
            totalAmountDetails?.TxAmt?.Amt?.Ccy,
            totalCharges?.TtlChrgsAndTaxAmt?.Value,
            totalCharges?.TtlChrgsAndTaxAmt?.Ccy,
            totalCharges?.Rcrd?.Ensure().Select(@record => @record.ToGeneric()).ToList()
        );
    }

    /// <summary>
    /// camt.053 entry point for one detail. It passes both the transaction-level and the
    /// detail-level amounts and charges, so the worker can fall back to the transaction-level
    /// values when the transaction has only one detail.
    /// </summary>
    public static IEnumerable<IStatementTransactionDetail> HandleCharges(this IStatementTransactionDetail detail, bool isSingleDetail, IAmountInfo transactionTotalAmount, Resources.Camt053.V4.AmountAndCurrencyExchange3 totalAmountDetails, Resources.Camt053.V4.AmountAndCurrencyExchange3 detailAmountDetails, Resources.Camt053.V4.Charges4 totalCharges, Resources.Camt053.V4.Charges4 detailCharges)
    {
        return detail.HandleCharges(
            isSingleDetail,
            transactionTotalAmount,
            totalAmountDetails?.TxAmt?.Amt?.Value,
            totalAmountDetails?.TxAmt?.Amt?.Ccy,
            detailAmountDetails?.TxAmt?.Amt?.Value,
            detailAmountDetails?.TxAmt?.Amt?.Ccy,
            totalCharges?.TtlChrgsAndTaxAmt?.Value,
            totalCharges?.TtlChrgsAndTaxAmt?.Ccy,
            totalCharges?.Rcrd?.Ensure().Select(@record => @record.ToGeneric()).ToList(),
            detailCharges?.TtlChrgsAndTaxAmt?.Value,
            detailCharges?.TtlChrgsAndTaxAmt?.Ccy,
            detailCharges?.Rcrd?.Ensure().Select(@record => @record.ToGeneric()).ToList()
        );
    }

    /// <summary>
    /// camt.052 counterpart of the detail overload above, with identical flattening.
    /// </summary>
    public static IEnumerable<IStatementTransactionDetail> HandleCharges(this IStatementTransactionDetail detail, bool isSingleDetail, IAmountInfo transactionTotalAmount, Resources.Camt052.V4.AmountAndCurrencyExchange3 totalAmountDetails, Resources.Camt052.V4.AmountAndCurrencyExchange3 detailAmountDetails, Resources.Camt052.V4.Charges4 totalCharges, Resources.Camt052.V4.Charges4 detailCharges)
    {
        return detail.HandleCharges(
            isSingleDetail,
            transactionTotalAmount,
            totalAmountDetails?.TxAmt?.Amt?.Value,
            totalAmountDetails?.TxAmt?.Amt?.Ccy,
            detailAmountDetails?.TxAmt?.Amt?.Value,
            detailAmountDetails?.TxAmt?.Amt?.Ccy,
            totalCharges?.TtlChrgsAndTaxAmt?.Value,
            totalCharges?.TtlChrgsAndTaxAmt?.Ccy,
            totalCharges?.Rcrd?.Ensure().Select(@record => @record.ToGeneric()).ToList(),
            detailCharges?.TtlChrgsAndTaxAmt?.Value,
            detailCharges?.TtlChrgsAndTaxAmt?.Ccy,
            detailCharges?.Rcrd?.Ensure().Select(@record => @record.ToGeneric()).ToList()
        );
    }

    /// <summary>
    /// Maps a schema charge record to ChargeRecord. An unspecified inclusion indicator counts as
    /// not inclusive, and an unspecified credit/debit indicator counts as debit. Only an explicit
    /// credit code gives IsDebit false, which makes ComputeCharges subtract that record.
    /// </summary>
    private static ChargeRecord ToGeneric(this Resources.Camt053.V4.ChargesRecord2 @record)
    {
        return new ChargeRecord(
            @record.Amt?.Value,
            @record.Amt?.Ccy,
            @record.ChrgInclIndSpecified ? @record.ChrgInclInd : false,
            @record.CdtDbtIndSpecified ? @record.CdtDbtInd == Resources.Camt053.V4.CreditDebitCode.DBIT : true);
    }

    /// <summary>
    /// Same mapping as the camt.053 version, using the camt.052 enum for the debit check.
    /// </summary>
    private static ChargeRecord ToGeneric(this Resources.Camt052.V4.ChargesRecord2 @record)
    {
        return new ChargeRecord(
            @record.Amt?.Value,
            @record.Amt?.Ccy,
            @record.ChrgInclIndSpecified ? @record.ChrgInclInd : false,
            @record.CdtDbtIndSpecified ? @record.CdtDbtInd == Resources.Camt052.V4.CreditDebitCode.DBIT : true);
    }

    /// <summary>
    /// Only acts on grouped transactions; a non-grouped transaction is returned unchanged, and its
    /// charges are left to the per-detail worker.
    /// </summary>
    private static IStatementTransaction HandleCharges(this IStatementTransaction transaction, bool isGrouped, decimal? totalTxAmount, string totalTxAmountCurrency, decimal? totalChargesAmount, string totalChargesCurrency, IEnumerable<ChargeRecord> totalChargesRecords)
    {
        var transactionDetailFactory = InterfaceProvider.Provide<IStatementTransactionDetailFactory>();
        var hashEncoder = InterfaceProvider.Provide<IHashEncoder>();

        if (isGrouped)
        {
            // Both sums are taken in the transaction's total currency, so charge records in any
            // other currency are ignored.
            var chargesNotInclusive = totalChargesAmount.ComputeCharges(totalChargesCurrency, totalChargesRecords, transaction.TotalAmount?.Currency, false);
            var chargesInclusive = totalChargesAmount.ComputeCharges(totalChargesCurrency, totalChargesRecords, transaction.TotalAmount?.Currency, true);

            // Only non-inclusive charges are present, so they are recorded on the transaction and
            // the amount stays as booked.
            if (chargesNotInclusive > 0.0m && chargesInclusive == 0.0m)
            {
                return transaction.WithCharges(chargesNotInclusive, transaction.TotalAmount?.Currency);
            }
            else if (chargesInclusive > 0.0m)
            {
                // Inclusive charges replace the transaction's details with two items. The first is
                // a copy of the transaction carrying all charges and an amount corrected for the
                // inclusive part. The second is a Charges item for the inclusive sum. Example:
                // debit of 100 with 2 inclusive gives a first detail of 98 and a charges detail of
                // 2.
                return transaction.WithDetails(new List<IStatementTransactionDetail>
                {
                    transactionDetailFactory.Create(
                        transaction.Identification,
                        transaction.Status,
                        transaction.Type,
                        transaction.MatchingRule,
                        transaction.IsCredit,
                        transaction.TransactionCodes,
                        null,
                        default,
                        default,
                        transaction.BvrNumber,
                        transaction.QrIban,
                        default,
                        transaction.AdditionalInformation
                    )
                        .WithAmount(
                            transaction.TotalAmount.Amount,
                            transaction.TotalAmount?.Currency
                        )
                        .WithCharges(
                            chargesNotInclusive + chargesInclusive,
                            transaction.TotalAmount?.Currency
                        )
                        .AdjustAmountOnInclusiveCharges(
                            chargesInclusive,
                            totalTxAmount,
                            totalTxAmountCurrency
                        ),
                    transactionDetailFactory.Create(
                        hashEncoder.EncodeWithSha256(transaction.Identification + "-charges"),
                        transaction.Status,
                        TransactionType.Charges,
                        null,
                        false,
                        null,
                        null,
                        null,
                        null,
                        transaction.BvrNumber,
                        transaction.QrIban,
                        null,
                        null
                    )
                        .WithAmount(
                            chargesInclusive,
                            transaction.TotalAmount?.Currency
                        )
                        .WithPieceNumber(
                            $"charges-{transaction.Identification}"
                        )
                });
            }
        }

        // Reached when the transaction is not grouped, or when neither sum is positive (including
        // negative sums from credit records).
        return transaction;
    }

    /// <summary>
    /// Returns the detail, possibly with charges set or its amount corrected, plus an optional
    /// separate Charges item for the caller to store in place of the original detail.
    /// </summary>
    private static IEnumerable<IStatementTransactionDetail> HandleCharges(this IStatementTransactionDetail detail, bool isSingleDetail, IAmountInfo transactionTotalAmount, decimal? totalTxAmount, string totalTxAmountCurrency, decimal? detailTxAmount, string detailTxAmountCurrency, decimal? totalChargesAmount, string totalChargesCurrency, IEnumerable<ChargeRecord> totalChargesRecords, decimal? detailChargesAmount, string detailChargesCurrency, IEnumerable<ChargeRecord> detailChargesRecords)
    {
        var transactionDetailFactory = InterfaceProvider.Provide<IStatementTransactionDetailFactory>();
        var hashEncoder = InterfaceProvider.Provide<IHashEncoder>();
        // Detail-level charges come first and are computed in the detail's own currency.
        var chargesNotInclusive = detailChargesAmount.ComputeCharges(detailChargesCurrency, detailChargesRecords, detail.Amount?.Currency, false);
        var chargesInclusive = detailChargesAmount.ComputeCharges(detailChargesCurrency, detailChargesRecords, detail.Amount?.Currency, true);
        // Falls back to the transaction-level charges only for a single-detail transaction, and
        // only when the detail-level sum is not positive. Otherwise the value is 0.
        var detailChargesNotInclusive = chargesNotInclusive > 0.0m ? chargesNotInclusive : isSingleDetail ? totalChargesAmount.ComputeCharges(totalChargesCurrency, totalChargesRecords, detail.Amount?.Currency, false) : 0.0m;
        var detailChargesInclusive = chargesInclusive > 0.0m ? chargesInclusive : isSingleDetail ? totalChargesAmount.ComputeCharges(totalChargesCurrency, totalChargesRecords, detail.Amount?.Currency, true) : 0.0m;
        // Same fallback for the reported transaction amount: detail value first, then the total
        // when single, else null.
        decimal? effectiveDetailTxAmount = detailTxAmount is null ? isSingleDetail ? totalTxAmount : null : detailTxAmount;
        // A blank detail currency counts as missing, so the transaction-level currency is used for
        // a single detail.
        var effectiveDetailTxCurrency = !string.IsNullOrWhiteSpace(detailTxAmountCurrency) ? detailTxAmountCurrency : isSingleDetail ? totalTxAmountCurrency : null;

        // Branch for non-inclusive charges only.
        if (detailChargesNotInclusive > 0.0m && detailChargesInclusive == 0.0m)
        {
            // A hidden gap means the transaction total already differs from the detail amount by
            // some charge.
            if (HiddenInclusiveChargesExist(detail, isSingleDetail, transactionTotalAmount))
            {
                var hiddenInclusiveCharges = detail.ComputeHiddenInclusiveCharges(transactionTotalAmount);

                // When the reported charge equals the gap, the charge is taken as already
                // accounted for and split out. Example: debit detail 100 with total 102 gives a
                // gap of 2; a charge of 2 matches, so the detail keeps 100 and a charges item of 2
                // is added.
                if (detailChargesNotInclusive == hiddenInclusiveCharges)
                {
                    return new List<IStatementTransactionDetail>
                    {
                        detail
                            .WithCharges(
                                hiddenInclusiveCharges,
                                detail.Amount?.Currency
                            ),
                        transactionDetailFactory.Create(
                            hashEncoder.EncodeWithSha256(detail.Identification + "-charges"),
                            detail.Status,
                            TransactionType.Charges,
                            null,
                            false,
                            null,
                            null,
                            null,
                            null,
                            detail.BvrNumber,
                            detail.QrIban,
                            null,
                            null
                        )
                            .WithAmount(
                                hiddenInclusiveCharges,
                                detail.Amount?.Currency
                            )
                            .WithPieceNumber(
                                $"charges-{detail.Identification}"
                            )
                    };
                }
                else
                {
                    // The gap does not match the reported charge, so only the reported charge is
                    // recorded and no split item is made.
                    return new List<IStatementTransactionDetail>
                    {
                        detail
                            .WithCharges(
                                detailChargesNotInclusive,
                                detail.Amount?.Currency
                            )
                    };
                }
            }
            else
            {
                return new List<IStatementTransactionDetail>
                {
                    detail
                        .WithCharges(
                            detailChargesNotInclusive,
                            detail.Amount?.Currency
                        )
                };
            }
        }
        else if (detailChargesInclusive > 0.0m)
        {
            // Inclusive branch: the recorded charges are the sum of both kinds, while only the
            // inclusive part moves the amount.
            var finalDetail = detail
                .WithCharges(
                    detailChargesNotInclusive + detailChargesInclusive,
                    detail.Amount?.Currency
                );

            // Starts as the unadjusted detail, which is kept when the gap shows the amount already
            // excludes the inclusive charges.
            var pDetail = finalDetail;

            if (HiddenInclusiveChargesExist(detail, isSingleDetail, transactionTotalAmount))
            {
                var hiddenInclusiveCharges = detail.ComputeHiddenInclusiveCharges(transactionTotalAmount);
                // If the gap equals the inclusive charges, the booked amount already reflects
                // them, and adjusting again would count them twice.
                if (detailChargesInclusive != hiddenInclusiveCharges)
                {
                    pDetail = finalDetail.AdjustAmountOnInclusiveCharges(detailChargesInclusive, effectiveDetailTxAmount, effectiveDetailTxCurrency);
                }
            }
            else
            {
                pDetail = finalDetail.AdjustAmountOnInclusiveCharges(detailChargesInclusive, effectiveDetailTxAmount, effectiveDetailTxCurrency);
            }


            // The charges item always carries the inclusive sum, whether or not the amount was
            // adjusted.
            return new List<IStatementTransactionDetail>
            {
                pDetail,
                transactionDetailFactory.Create(
                    hashEncoder.EncodeWithSha256(detail.Identification + "-charges"),
                    detail.Status,
                    TransactionType.Charges,
                    null,
                    false,
                    null,
                    null,
                    null,
                    null,
                    detail.BvrNumber,
                    detail.QrIban,
                    null,
                    null
                )
                    .WithAmount(
                        detailChargesInclusive,
                        detail.Amount?.Currency
                    )
                    .WithPieceNumber(
                        $"charges-{detail.Identification}"
                    )
            };
        }
        else
        {
            // No positive charges were reported, but a hidden gap is still turned into charges.
            // Example: credit detail 100 with total 97 records 3 and adds a charges item of 3.
            if (HiddenInclusiveChargesExist(detail, isSingleDetail, transactionTotalAmount))
            {
                var hiddenInclusiveCharges = detail.ComputeHiddenInclusiveCharges(transactionTotalAmount);

                return new List<IStatementTransactionDetail>
                {
                    detail
                        .WithCharges(
                            hiddenInclusiveCharges,
                            detail.Amount?.Currency
                        ),
                    transactionDetailFactory.Create(
                        hashEncoder.EncodeWithSha256(detail.Identification + "-charges"),
                        detail.Status,
                        TransactionType.Charges,
                        null,
                        false,
                        null,
                        null,
                        null,
                        null,
                        detail.BvrNumber,
                        detail.QrIban,
                        null,
                        null
                    )
                        .WithAmount(
                            hiddenInclusiveCharges,
                            detail.Amount?.Currency
                        )
                        .WithPieceNumber(
                            $"charges-{detail.Identification}"
                        )
                };
            }
            else
            {
                // No reported charges and no gap, so the detail passes through untouched.
                return new List<IStatementTransactionDetail> { detail };
            }
        }
    }

    /// <summary>
    /// Uses the reported total only if it is present in the requested currency and every record,
    /// with at least one present, has the requested inclusiveness. Otherwise it sums matching
    /// records, with debits positive and credits negative. With no records at all the result is 0,
    /// even if a total exists.
    /// </summary>
    private static decimal ComputeCharges(this decimal? totalChargesAmount, string totalChargesCurrency, IEnumerable<ChargeRecord> records, string currency, bool inclusive)
    {
        var _records = records.Ensure();

        return totalChargesAmount.HasValue && totalChargesCurrency == currency && _records.Any() && _records.All(record => inclusive == record.IsInclusive)
            ? totalChargesAmount.Value
            : _records
                .Where(record => record.Amount.HasValue && record.Currency == currency && inclusive == record.IsInclusive)
                .Select(record => record.Amount.Value * (record.IsDebit ? 1.0m : -1.0m))
                .Sum();
    }

    /// <summary>
    /// Moves the amount by the inclusive charges: added for credits, subtracted for debits.
    /// Example: credit 100 with 2 gives 102. A reported transaction amount in the same currency
    /// replaces the result when it lies in the charge direction from the booked amount and within
    /// 1.0 of it. Example: 102.004 computed against 102.00 reported gives 102.00.
    /// </summary>
    private static IStatementTransactionDetail AdjustAmountOnInclusiveCharges(this IStatementTransactionDetail detail, decimal inclusiveCharges, decimal? txAmount, string txAmountCurrency)
    {
        var amount = detail.Amount.Amount + (detail.IsCredit ? 1.0m : -1.0m) * inclusiveCharges;

        // Without both a reported amount and a non-blank currency, the computed amount is used as
        // is.
        if (txAmount.HasValue && !string.IsNullOrWhiteSpace(txAmountCurrency))
        {
            if (txAmountCurrency == detail.Amount?.Currency)
            {
                // A reported amount on the wrong side of the booked amount means it does not
                // include these charges, so it cannot replace the result.
                if ((detail.IsCredit && txAmount.Value > detail.Amount.Amount) || (!detail.IsCredit && txAmount.Value < detail.Amount.Amount))
                {
                    if (Math.Abs(amount - txAmount.Value) < 1.0m)
                    {
                        return detail.WithAmount(txAmount.Value, detail.Amount?.Currency);
                    }
                }
            }
        }

        return detail.WithAmount(amount, detail.Amount?.Currency);
    }

    /// <summary>
    /// Checks for a gap only for a single-detail transaction whose total has the same non-blank
    /// currency as the detail. For a credit the gap exists when the total is below the detail
    /// amount; for a debit, when it is above. Expects detail.Amount to be set.
    /// </summary>
    private static bool HiddenInclusiveChargesExist(this IStatementTransactionDetail detail, bool isSingleDetail, IAmountInfo transactionTotalAmount)
    {
        if (isSingleDetail && transactionTotalAmount is not null && !string.IsNullOrWhiteSpace(transactionTotalAmount.Currency) && transactionTotalAmount.Currency == detail.Amount.Currency)
        {
            if (detail.IsCredit)
            {
                return transactionTotalAmount.Amount < detail.Amount.Amount;
            }
            else
            {
                return transactionTotalAmount.Amount > detail.Amount.Amount;
            }
        }

        return false;
    }

    /// <summary>
    /// The gap is taken as an absolute value, so callers get a positive charge regardless of
    /// direction. Example: 100 against 102 gives 2.
    /// </summary>
    private static decimal ComputeHiddenInclusiveCharges(this IStatementTransactionDetail detail, IAmountInfo transactionTotalAmount)
    {
        return Math.Abs(detail.Amount.Amount - transactionTotalAmount.Amount);
    }
}

/// <summary>
/// Immutable, schema-independent form of one charge record, so both camt versions share the same
/// summing logic.
/// </summary>
internal class ChargeRecord
{
    public ChargeRecord(decimal? amount, string currency, bool isInclusive, bool isDebit)
    {
        Amount = amount;
        Currency = currency;
        IsInclusive = isInclusive;
        IsDebit = isDebit;
    }

    /// <summary>
    /// Records with no Amount are skipped by ComputeCharges when summing.
    /// </summary>
    public decimal? Amount { get; }

    /// <summary>
    /// Compared by plain string equality with the target currency, so only exact matches count.
    /// </summary>
    public string Currency { get; }

    /// <summary>
    /// Selects whether ComputeCharges counts the record in the inclusive or the non-inclusive sum.
    /// </summary>
    public bool IsInclusive { get; }

    /// <summary>
    /// Sets the sign in ComputeCharges: debits add, credits subtract.
    /// </summary>
    public bool IsDebit { get; }
}
