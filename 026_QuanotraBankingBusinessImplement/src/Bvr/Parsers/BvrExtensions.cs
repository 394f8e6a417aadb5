/*
 * Pulls BVR- and QR-related values out of camt.052, camt.053 and camt.054 report types: rejection
 * codes, client BVR numbers, client QR-IBANs, creditor reference numbers, transaction identifiers,
 * image references and the debtor and creditor parties. Each overload applies the same logic to
 * one schema version's generated classes. The schema-specific overloads only navigate the nested,
 * nullable structures and then delegate to the string-level overloads of the same name or to
 * BvrCommonExtensions. Party extraction gets its IPartyFactory from InterfaceProvider and combines
 * the name, address, account and agent into one IParty. No state is kept between calls, so the
 * methods can be called in any order.
 */
using Camt052V4 = Quanotra.Banking.Business.Implementation.Resources.Camt052.V4;
using Camt053V4 = Quanotra.Banking.Business.Implementation.Resources.Camt053.V4;
using Camt054V2 = Quanotra.Banking.Business.Implementation.Resources.Camt054.V2;
using Camt054V4 = Quanotra.Banking.Business.Implementation.Resources.Camt054.V4;
using Quanotra.Banking.Base;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Bvr.Parsers
{
    /// <summary>
    /// Every member tolerates a null receiver: the explicit null checks and null-conditional chains
    /// make a null input return null instead of throwing.
    /// </summary>
    internal static class BvrExtensions
    {
        /// <summary>
        /// The camt.054 V2 entry point for rejection codes. Structured remittance lines are
        /// searched first, and unstructured lines only when that search yields null. A null
        /// remittanceInfo makes both sources null, so the result is null.
        /// </summary>
        public static string ExtractRejectionCode(this Camt054V2.RemittanceInformation5 remittanceInfo)
        {
            string[]? unstructured = remittanceInfo?.Ustrd;
            // Blocks without AddtlRmtInf are dropped here because SelectMany would fail when it
            // enumerated a null inner array. The query is deferred and runs only when the
            // string-level overload enumerates it.
            IEnumerable<Camt054V2.StructuredRemittanceInformation7>? structured = remittanceInfo?.Strd?.Where(structured => structured?.AddtlRmtInf is not null);
            IEnumerable<string>? fullStructured = structured?.SelectMany(structured => structured.AddtlRmtInf);

            // The ?? means unstructured text is a fallback, not a merge. If Strd exists but every
            // block is filtered out, an empty sequence is still searched first, and the fallback
            // runs only if that search returns null.
            string? possibleCode = fullStructured?.ExtractRejectionCode()
                ?? unstructured?.ExtractRejectionCode();

            return possibleCode;
        }

        /// <summary>
        /// Same structured-then-unstructured lookup as the camt.054 V2 overload, against the
        /// camt.054 V4 types.
        /// </summary>
        public static string ExtractRejectionCode(this Camt054V4.RemittanceInformation7 remittanceInfo)
        {
            string[]? unstructured = remittanceInfo?.Ustrd;
            IEnumerable<Camt054V4.StructuredRemittanceInformation9>? structured = remittanceInfo?.Strd?.Where(structured => structured?.AddtlRmtInf is not null);
            IEnumerable<string>? fullStructured = structured?.SelectMany(structured => structured.AddtlRmtInf);

            string? possibleCode = fullStructured?.ExtractRejectionCode()
                ?? unstructured?.ExtractRejectionCode();

            return possibleCode;
        }

        /// <summary>
        /// Same lookup again, for camt.053 V4 remittance information.
        /// </summary>
        public static string ExtractRejectionCode(this Camt053V4.RemittanceInformation7 remittanceInfo)
        {
            string[]? unstructured = remittanceInfo?.Ustrd;
            IEnumerable<Camt053V4.StructuredRemittanceInformation9>? structured = remittanceInfo?.Strd?.Where(structured => structured?.AddtlRmtInf is not null);
            IEnumerable<string>? fullStructured = structured?.SelectMany(structured => structured.AddtlRmtInf);

            string? possibleCode = fullStructured?.ExtractRejectionCode()
                ?? unstructured?.ExtractRejectionCode();

            return possibleCode;
        }

        /// <summary>
        /// Only a null entry short-circuits to null. A null NtryRef on a non-null entry is still
        /// passed to the string-level overload, which decides the result.
        /// </summary>
        public static string ExtractClientBvrNumber(this Camt054V2.ReportEntry2 entry) => entry?.NtryRef.ExtractClientBvrNumber();

        /// <summary>
        /// Same delegation of NtryRef for camt.054 V4 entries.
        /// </summary>
        public static string ExtractClientBvrNumber(this Camt054V4.ReportEntry4 entry) => entry?.NtryRef.ExtractClientBvrNumber();

        public static string ExtractClientBvrNumber(this Camt053V4.ReportEntry4 entry) => entry?.NtryRef.ExtractClientBvrNumber();

        /// <summary>
        /// camt.052 V4 entries take part in the BVR-number and QR-IBAN lookups only, using the same
        /// NtryRef delegation.
        /// </summary>
        public static string ExtractClientBvrNumber(this Camt052V4.ReportEntry4 entry) => entry?.NtryRef.ExtractClientBvrNumber();

        /// <summary>
        /// The QR-IBAN comes from the same NtryRef field as the BVR number. Which of the two the
        /// reference yields is decided by the string-level overload.
        /// </summary>
        public static string ExtractClientQrIban(this Camt054V2.ReportEntry2 entry) => entry?.NtryRef.ExtractClientQrIban();

        public static string ExtractClientQrIban(this Camt054V4.ReportEntry4 entry) => entry?.NtryRef.ExtractClientQrIban();

        public static string ExtractClientQrIban(this Camt053V4.ReportEntry4 entry) => entry?.NtryRef.ExtractClientQrIban();

        public static string ExtractClientQrIban(this Camt052V4.ReportEntry4 entry) => entry?.NtryRef.ExtractClientQrIban();

        /// <summary>
        /// Each structured block is projected to its creditor reference. Null blocks or blocks
        /// without CdtrRefInf become null elements rather than being skipped, so the string-level
        /// overload must handle nulls in the sequence. A null array short-circuits the whole chain
        /// to null.
        /// </summary>
        public static string ExtractBvrReferenceNumber(this Camt054V2.StructuredRemittanceInformation7[] structuredRemittanceInfo) => structuredRemittanceInfo?.Select(
            rmtInfo => rmtInfo?.CdtrRefInf?.Ref
        ).ExtractBvrReferenceNumber();

        public static string ExtractBvrReferenceNumber(this Camt054V4.StructuredRemittanceInformation9[] structuredRemittanceInfo) => structuredRemittanceInfo?.Select(
            rmtInfo => rmtInfo?.CdtrRefInf?.Ref
        ).ExtractBvrReferenceNumber();

        public static string ExtractBvrReferenceNumber(this Camt053V4.StructuredRemittanceInformation9[] structuredRemittanceInfo) => structuredRemittanceInfo?.Select(
            rmtInfo => rmtInfo?.CdtrRefInf?.Ref
        ).ExtractBvrReferenceNumber();

        /// <summary>
        /// Builds a transaction identifier from the message id, notification id, the transaction's
        /// references and a positional suffix. Forward slashes are turned into hyphens. It returns
        /// null when there is no transaction or nothing identifies it.
        /// </summary>
        public static string ExtractIdentification(
           this Camt054V2.EntryTransaction2 details,
           string clientBvrNumber,
           string clientQrIban,
           string msgId,
           string ntfcId,
           int ntfcIndex,
           int entryIndex,
           int entryDetailsIndex,
           int txIndex
        )
        {
            // An identifier is produced only if details exists and at least one of these is
            // present: the client BVR number, the client QR-IBAN, the proprietary reference or the
            // account-servicer reference. The two client values act only as a gate and never
            // appear in the output.
            if (details is not null && (clientBvrNumber is not null || clientQrIban is not null || details?.Refs?.Prtry?.Ref is not null || details?.Refs?.AcctSvcrRef is not null))
            {
                // References are joined without separators in a fixed order, with missing ones as
                // empty. Reordering or adding fields changes every identifier produced.
                string entryRefs =
                    (details?.Refs?.Prtry?.Ref ?? "") +
                    (details?.Refs?.AcctSvcrRef ?? "") +
                    (details?.Refs?.EndToEndId ?? "") +
                    (details?.Refs?.InstrId ?? "") +
                    (details?.Refs?.MndtId ?? "") +
                    (details?.Refs?.MsgId ?? "") +
                    (details?.Refs?.PmtInfId ?? "") +
                    (details?.Refs?.TxId ?? "") +
                    (details?.Refs?.ClrSysRef ?? "");
                // With no usable references, the full position (notification, entry, entry detail,
                // transaction) keeps identifiers apart. With references present, only txIndex is
                // appended. Invariant culture fixes how the numbers are formatted.
                string index = string.IsNullOrWhiteSpace(entryRefs) ?
                    $"-{ntfcIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}-{entryIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}-{entryDetailsIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}-{txIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}" :
                    $"-{txIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}";

                // Example: msgId "M1", ntfcId "N/2", only AcctSvcrRef "A/9" set, txIndex 0. That
                // gives "M1N/2A/9-0", which becomes "M1N-2A-9-0". With no references and indices
                // 0,1,2,3 it gives "M1N-2-0-1-2-3".
                return ((msgId ?? "") + (ntfcId ?? "") + entryRefs + index).Replace("/", "-");
            }

            return null;
        }

        /// <summary>
        /// The camt.054 V4 variant differs from V2 in two ways. Prtry is an array, and only its
        /// first element is used. Four extra reference fields (AcctOwnrTxId, AcctSvcrTxId,
        /// MktInfrstrctrTxId, PrcgId) join the concatenation.
        /// </summary>
        public static string ExtractIdentification(
            this Camt054V4.EntryTransaction4 details,
            string clientBvrNumber,
            string clientQrIban,
            string msgId,
            string ntfcId,
            int ntfcIndex,
            int entryIndex,
            int entryDetailsIndex,
            int txIndex
        )
        {
            // The gate reads only the first proprietary reference. Later Prtry elements neither
            // enable the identifier nor appear in it.
            if (details is not null && (clientBvrNumber is not null || clientQrIban is not null || details?.Refs?.Prtry?[0]?.Ref is not null || details?.Refs?.AcctSvcrRef is not null))
            {
                string entryRefs =
                    (details?.Refs?.Prtry?[0]?.Ref ?? "") +
                    (details?.Refs?.AcctSvcrRef ?? "") +
                    (details?.Refs?.AcctOwnrTxId ?? "") +
                    (details?.Refs?.AcctSvcrTxId ?? "") +
                    (details?.Refs?.EndToEndId ?? "") +
                    (details?.Refs?.InstrId ?? "") +
                    (details?.Refs?.MktInfrstrctrTxId ?? "") +
                    (details?.Refs?.MndtId ?? "") +
                    (details?.Refs?.MsgId ?? "") +
                    (details?.Refs?.PmtInfId ?? "") +
                    (details?.Refs?.PrcgId ?? "") +
                    (details?.Refs?.TxId ?? "") +
                    (details?.Refs?.ClrSysRef ?? "");
                // Same suffix rule as the V2 overload: the full position when no references exist,
                // otherwise only the transaction index.
                string index = string.IsNullOrWhiteSpace(entryRefs) ?
                    $"-{ntfcIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}-{entryIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}-{entryDetailsIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}-{txIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}" :
                    $"-{txIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}";

                return ((msgId ?? "") + (ntfcId ?? "") + entryRefs + index).Replace("/", "-");
            }

            return null;
        }

        /// <summary>
        /// Same algorithm and field order as the camt.054 V4 overload, applied to camt.053 V4
        /// transactions.
        /// </summary>
        public static string ExtractIdentification(
            this Camt053V4.EntryTransaction4 details,
            string clientBvrNumber,
            string clientQrIban,
            string msgId,
            string ntfcId,
            int ntfcIndex,
            int entryIndex,
            int entryDetailsIndex,
            int txIndex
        )
        {
            if (details is not null && (clientBvrNumber is not null || clientQrIban is not null || details?.Refs?.Prtry?[0]?.Ref is not null || details?.Refs?.AcctSvcrRef is not null))
            {
                string entryRefs =
                    (details?.Refs?.Prtry?[0]?.Ref ?? "") +
                    (details?.Refs?.AcctSvcrRef ?? "") +
                    (details?.Refs?.AcctOwnrTxId ?? "") +
                    (details?.Refs?.AcctSvcrTxId ?? "") +
                    (details?.Refs?.EndToEndId ?? "") +
                    (details?.Refs?.InstrId ?? "") +
                    (details?.Refs?.MktInfrstrctrTxId ?? "") +
                    (details?.Refs?.MndtId ?? "") +
                    (details?.Refs?.MsgId ?? "") +
                    (details?.Refs?.PmtInfId ?? "") +
                    (details?.Refs?.PrcgId ?? "") +
                    (details?.Refs?.TxId ?? "") +
                    (details?.Refs?.ClrSysRef ?? "");
                string index = string.IsNullOrWhiteSpace(entryRefs) ?
                    $"-{ntfcIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}-{entryIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}-{entryDetailsIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}-{txIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}" :
                    $"-{txIndex.ToString(System.Globalization.CultureInfo.InvariantCulture)}";

                // Slashes in the ids or references are replaced here too, so every identifier from
                // these overloads is free of "/".
                return ((msgId ?? "") + (ntfcId ?? "") + entryRefs + index).Replace("/", "-");
            }

            return null;
        }

        /// <summary>
        /// Passes the proprietary reference, the account-servicer reference and the client BVR
        /// number to the shared implementation. A null transaction returns null without calling it.
        /// </summary>
        public static string ExtractBvImageRef(this Camt054V2.EntryTransaction2 details, string clientBvrNumber) => details is not null ?
            BvrCommonExtensions.ExtractBvImageRef(details?.Refs?.Prtry?.Ref, details?.Refs?.AcctSvcrRef, clientBvrNumber)
            :
            null;

        /// <summary>
        /// For V4 only the first Prtry element's reference is passed on.
        /// </summary>
        public static string ExtractBvImageRef(this Camt054V4.EntryTransaction4 details, string clientBvrNumber) => details is not null ?
            BvrCommonExtensions.ExtractBvImageRef(details?.Refs?.Prtry?[0]?.Ref, details?.Refs?.AcctSvcrRef, clientBvrNumber)
            :
            null;


        public static string ExtractBvImageRef(this Camt053V4.EntryTransaction4 details, string clientBvrNumber) => details is not null ?
            BvrCommonExtensions.ExtractBvImageRef(details?.Refs?.Prtry?[0]?.Ref, details?.Refs?.AcctSvcrRef, clientBvrNumber)
            :
            null;

        /// <summary>
        /// Builds the debtor from the related parties (name, postal address, account) and the
        /// debtor agent. It returns null when none of these four is present, so callers never
        /// receive an empty party.
        /// </summary>
        public static IParty? ExtractDebtor(this Camt054V2.EntryTransaction2 details)
        {
            if (details is not null)
            {
                // The factory is resolved before it is known whether a party will be built. The
                // null-forgiving operator relies on InterfaceProvider having an IPartyFactory
                // registered.
                IPartyFactory factory = InterfaceProvider.Provide<IPartyFactory>()!;

                string? name = details.RltdPties?.Dbtr?.Nm;
                IAddress? address = details.RltdPties?.Dbtr?.PstlAdr?.ExtractAddress();
                IFinancialInstitution? financialInstitution = details.RltdAgts?.DbtrAgt?.ExtractFinancialInstitution();
                IAccount? account = details.RltdPties?.DbtrAcct?.ExtractAccount();

                // Any single component is enough to create a party, so the party passed to Create
                // can have nulls for the other three.
                if ((name is not null)
                    || (address is not null)
                    || (account is not null)
                    || (financialInstitution is not null))
                {
                    return factory.Create(name, address, account, financialInstitution);
                }
            }

            return null;
        }

        /// <summary>
        /// Same debtor assembly for camt.054 V4 transactions.
        /// </summary>
        public static IParty? ExtractDebtor(this Camt054V4.EntryTransaction4 details)
        {
            if (details is not null)
            {
                IPartyFactory factory = InterfaceProvider.Provide<IPartyFactory>()!;

                string? name = details.RltdPties?.Dbtr?.Nm;
                IAddress? address = details.RltdPties?.Dbtr?.PstlAdr?.ExtractAddress();
                IFinancialInstitution? financialInstitution = details.RltdAgts?.DbtrAgt?.ExtractFinancialInstitution();
                IAccount? account = details.RltdPties?.DbtrAcct?.ExtractAccount();

                if ((name is not null)
                    || (address is not null)
                    || (account is not null)
                    || (financialInstitution is not null))
                {
                    return factory.Create(name, address, account, financialInstitution);
                }
            }

            return null;
        }

        /// <summary>
        /// Same debtor assembly for camt.053 V4 transactions.
        /// </summary>
        public static IParty? ExtractDebtor(this Camt053V4.EntryTransaction4 details)
        {
            if (details is not null)
            {
                IPartyFactory factory = InterfaceProvider.Provide<IPartyFactory>()!;

                string? name = details.RltdPties?.Dbtr?.Nm;
                IAddress? address = details.RltdPties?.Dbtr?.PstlAdr?.ExtractAddress();
                IFinancialInstitution? financialInstitution = details.RltdAgts?.DbtrAgt?.ExtractFinancialInstitution();
                IAccount? account = details.RltdPties?.DbtrAcct?.ExtractAccount();

                if ((name is not null)
                    || (address is not null)
                    || (account is not null)
                    || (financialInstitution is not null))
                {
                    return factory.Create(name, address, account, financialInstitution);
                }
            }

            return null;
        }

        /// <summary>
        /// Mirror of ExtractDebtor using the Cdtr, CdtrAcct and CdtrAgt fields. It follows the same
        /// any-component rule and returns null when everything is absent.
        /// </summary>
        public static IParty? ExtractCreditor(this Camt054V2.EntryTransaction2 details)
        {
            if (details is not null)
            {
                IPartyFactory factory = InterfaceProvider.Provide<IPartyFactory>()!;

                string? name = details.RltdPties?.Cdtr?.Nm;
                IAddress? address = details.RltdPties?.Cdtr?.PstlAdr?.ExtractAddress();
                IFinancialInstitution? financialInstitution = details.RltdAgts?.CdtrAgt?.ExtractFinancialInstitution();
                IAccount? account = details.RltdPties?.CdtrAcct?.ExtractAccount();

                if ((name is not null)
                    || (address is not null)
                    || (account is not null)
                    || (financialInstitution is not null))
                {
                    return factory.Create(name, address, account, financialInstitution);
                }
            }

            return null;
        }

        /// <summary>
        /// Creditor assembly for camt.054 V4 transactions.
        /// </summary>
        public static IParty? ExtractCreditor(this Camt054V4.EntryTransaction4 details)
        {
            if (details is not null)
            {
                IPartyFactory factory = InterfaceProvider.Provide<IPartyFactory>()!;

                string? name = details.RltdPties?.Cdtr?.Nm;
                IAddress? address = details.RltdPties?.Cdtr?.PstlAdr?.ExtractAddress();
                IFinancialInstitution? financialInstitution = details.RltdAgts?.CdtrAgt?.ExtractFinancialInstitution();
                IAccount? account = details.RltdPties?.CdtrAcct?.ExtractAccount();

                if ((name is not null)
                    || (address is not null)
                    || (account is not null)
                    || (financialInstitution is not null))
                {
                    return factory.Create(name, address, account, financialInstitution);
                }
            }

            return null;
        }

        /// <summary>
        /// Creditor assembly for camt.053 V4 transactions.
        /// </summary>
        public static IParty? ExtractCreditor(this Camt053V4.EntryTransaction4 details)
        {
            if (details is not null)
            {
                IPartyFactory factory = InterfaceProvider.Provide<IPartyFactory>()!;

                string? name = details.RltdPties?.Cdtr?.Nm;
                IAddress? address = details.RltdPties?.Cdtr?.PstlAdr?.ExtractAddress();
                IFinancialInstitution? financialInstitution = details.RltdAgts?.CdtrAgt?.ExtractFinancialInstitution();
                IAccount? account = details.RltdPties?.CdtrAcct?.ExtractAccount();

                // As in every party overload here, the party is created only when at least one of
                // name, address, account or agent was found.
                if ((name is not null)
                    || (address is not null)
                    || (account is not null)
                    || (financialInstitution is not null))
                {
                    return factory.Create(name, address, account, financialInstitution);
                }
            }

            return null;
        }
    }
}
