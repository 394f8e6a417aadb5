/*
 * Turns camt.054 notification documents, in the v2 and v4 object models, into tuples of order
 * Guid, payment id, file name and booking date. Parse walks each document down through
 * notifications, entries, entry details and transaction details. It keeps only debit transactions
 * whose message or payment-information id gives a non-empty Guid, and asks
 * NotificationExtensions.ExtractPaymentsIds for the payment ids. A document that throws while
 * being walked is logged and listed as an Invalid, non-blocking error, and later documents are
 * still parsed. The two parser classes differ mainly in where they read the credit/debit
 * indicator: v2 per entry, v4 per transaction.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Implementation.Resources.Camt054.V2;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Storage.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Notification.Parsers
{
    internal class NotificationCamt054v2Parser
    {
        /// <summary>
        /// Parse the documents given as parameter and output notifications
        /// </summary>
        /// <param name="config">User config</param>
        /// <param name="documents">The files to parse</param>
        /// <param name="definitions">Definitions matching the paymentRequestMessageId</param>
        /// <param name="onProgression">The progression in % for the onProgression delegate</param>
        /// <returns>The parsing result, a list of notifications and the ignored files</returns>
        public IParsingResult<Tuple<Guid, string, string, DateTime?>> Parse(
            IUserConfig config,
            IEnumerable<DocumentFile> documents,
            IEnumerable<IPaymentFileDefinition> definitions,
            Action<double> onProgression
        )
        {
            // The result is rebuilt with Concat for each document; every appended piece is already
            // a list, so the chain only links finished lists.
            IEnumerable<Tuple<Guid, string, string, DateTime?>> notifs = new List<Tuple<Guid, string, string, DateTime?>>();
            var ignoredFiles = new List<IParsingFileError>();
            // The per-document work runs in the callback handed to Progress together with
            // onProgression, so errors and results are gathered through the captured notifs and
            // ignoredFiles.
            documents.Progress(onProgression, doc =>
            {
                try
                {
                    // ToList forces the lazy SelectMany and yield chain to run here, inside the
                    // try, so an exception from deep in a document is caught for this file.
                    // Without it the error would surface later, outside the try. The Select moves
                    // the booking date to Item4 and puts the file name in Item3, e.g. (g, "P1", d)
                    // from file "a.xml" becomes (g, "P1", "a.xml", d).
                    notifs = notifs.Concat(
                            ParseDocument(config, (Document)doc.Document, definitions)
                            .Where(id => id != null)
                            .Select(tuple => new Tuple<Guid, string, string, DateTime?>(tuple.Item1, tuple.Item2, doc.FileName, tuple.Item3))
                            .ToList());
                }
                catch (Exception e)
                {
                    // Any exception, whatever its cause, is recorded as Invalid with the
                    // non-blocking flag.
                    ignoredFiles.Add(new ParsingFileError(doc.FileName, ParsingError.Invalid.ToString(), false));
                    // Two log lines are written per rejected file: the message with its name, then
                    // the exception itself.
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Notification - File {0} does not have a valid camt format and is ignored", doc.FileName);
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, e);
                }
            });
            // Tuples from all documents that parsed come back together with the files that failed.
            return new ParsingResult<Tuple<Guid, string, string, DateTime?>>(notifs, ignoredFiles);
        }

        /// <summary>
        /// A null document or a missing notification list gives an empty result rather than an
        /// error. Otherwise the notifications are flattened lazily into one sequence.
        /// </summary>
        private IEnumerable<Tuple<Guid, string, DateTime?>> ParseDocument(IUserConfig config, Document document, IEnumerable<IPaymentFileDefinition> definitions)
        {
            if (document?.BkToCstmrDbtCdtNtfctn?.Ntfctn == null)
            {
                return new List<Tuple<Guid, string, DateTime?>>();
            }
            return document?.BkToCstmrDbtCdtNtfctn?
                .Ntfctn
                .Ensure()
                .SelectMany(ntfc => ParseNotification(config, ntfc, definitions));
        }

        /// <summary>
        /// A notification without entries contributes nothing; the entries of the others are
        /// flattened in order.
        /// </summary>
        private IEnumerable<Tuple<Guid, string, DateTime?>> ParseNotification(IUserConfig config, AccountNotification2 notification, IEnumerable<IPaymentFileDefinition> definitions)
        {
            if (notification?.Ntry == null)
            {
                return new List<Tuple<Guid, string, DateTime?>>();
            }
            return
                notification?
                    .Ntry
                    .Ensure()
                    .SelectMany(entry => ParseEntry(config, entry, definitions));
        }

        /// <summary>
        /// An entry without details contributes nothing. The booking date and the indicator are
        /// read once here and passed down to every transaction of the entry.
        /// </summary>
        private IEnumerable<Tuple<Guid, string, DateTime?>> ParseEntry(IUserConfig config, ReportEntry2 entry, IEnumerable<IPaymentFileDefinition> definitions)
        {
            if (entry?.NtryDtls == null)
            {
                return new List<Tuple<Guid, string, DateTime?>>();
            }
            // The date stays null when BookgDt is absent, and that null is carried into the
            // tuples.
            DateTime? bookingDate = entry?.BookgDt?.Item.ToNullable();
            // Only CRDT counts as credit, and ParseEntryDetails drops every transaction of a
            // credit entry, so only non-credit entries produce notifications.
            bool isCredit = entry?.CdtDbtInd == CreditDebitCode.CRDT;

            return entry?
                .NtryDtls
                .Ensure()
                .SelectMany(entryDetails => ParseEntryDetails(config, entryDetails, isCredit, bookingDate, definitions));
        }

        /// <summary>
        /// This is an iterator, so nothing runs until the caller enumerates it. Transactions
        /// without Refs are skipped.
        /// </summary>
        private IEnumerable<Tuple<Guid, string, DateTime?>> ParseEntryDetails(IUserConfig config, EntryDetails1 entryDetails, bool isCredit, DateTime? bookingDate, IEnumerable<IPaymentFileDefinition> definitions)
        {
            if (entryDetails.TxDtls != null)
            {
                foreach (var txDtls in entryDetails.TxDtls)
                {
                    if (txDtls.Refs != null)
                    {
                        // Batch-level ids take precedence over those of the transaction: with
                        // Btch.MsgId "A" and Refs.MsgId "B", msgId is "A".
                        var msgId = entryDetails.Btch?.MsgId ?? txDtls.Refs?.MsgId;
                        var pmtInfId = entryDetails.Btch?.PmtInfId ?? txDtls.Refs?.PmtInfId;
                        var instrId = txDtls.Refs?.InstrId;
                        var endToEndId = txDtls.Refs?.EndToEndId;
                        if (!isCredit)
                        {
                            // A Guid.Empty result means no order could be recognised, and the
                            // transaction yields nothing.
                            var orderId = IdExtensions.TryExtractGuid(msgId, pmtInfId);
                            if (orderId != Guid.Empty)
                            {
                                // Each payment id found gives one tuple sharing the same order
                                // Guid and booking date.
                                foreach (var paymentId in NotificationExtensions.ExtractPaymentsIds(definitions, msgId, pmtInfId, instrId, endToEndId))
                                {
                                    yield return new Tuple<Guid, string, DateTime?>(orderId, paymentId, bookingDate);
                                }
                            }
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Has the same flow as the v2 parser over the v4 types. The credit/debit check sits at
    /// transaction level here, so an entry can mix kept and dropped transactions.
    /// </summary>
    internal class NotificationCamt054v4Parser
    {
        /// <summary>
        /// Parse the documents given as parameter and output notifications
        /// </summary>
        /// <param name="config">User config</param>
        /// <param name="documents">The files to parse</param>
        /// <param name="definitions">Definitions matching the paymentRequestMessageId</param>
        /// <param name="onProgression">The progression in % for the onProgression delegate</param>
        /// <returns>The parsing result, a list of notifications and the ignored files</returns>
        public IParsingResult<Tuple<Guid, string, string, DateTime?>> Parse(
            IUserConfig config,
            IEnumerable<DocumentFile> documents,
            IEnumerable<IPaymentFileDefinition> definitions,
            Action<double> onProgression
        )
        {
            IEnumerable<Tuple<Guid, string, string, DateTime?>> notifs = new List<Tuple<Guid, string, string, DateTime?>>();
            var ignoredFiles = new List<IParsingFileError>();
            documents.Progress(onProgression, doc =>
            {
                try
                {
                    // ToList again pulls the iterator chain inside the try, so failures are caught
                    // for this file.
                    notifs = notifs.Concat(
                            ParseDocument(config, (Resources.Camt054.V4.Document)doc.Document, definitions)
                            .Where(id => id != null)
                            .Select(tuple => new Tuple<Guid, string, string, DateTime?>(tuple.Item1, tuple.Item2, doc.FileName, tuple.Item3))
                            .ToList());
                }
                catch (Exception e)
                {
                    ignoredFiles.Add(new ParsingFileError(doc.FileName, ParsingError.Invalid.ToString(), false));
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Business::Notification - File {0} does not have a valid camt format and is ignored", doc.FileName);
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, e);
                }
            });
            return new ParsingResult<Tuple<Guid, string, string, DateTime?>>(notifs, ignoredFiles);
        }

        private IEnumerable<Tuple<Guid, string, DateTime?>> ParseDocument(IUserConfig config, Resources.Camt054.V4.Document document, IEnumerable<IPaymentFileDefinition> definitions)
        {
            if (document?.BkToCstmrDbtCdtNtfctn?.Ntfctn == null)
            {
                return new List<Tuple<Guid, string, DateTime?>>();
            }
            return document?.BkToCstmrDbtCdtNtfctn?
                .Ntfctn
                .Ensure()
                .SelectMany(ntfc => ParseNotification(config, ntfc, definitions));
        }

        private IEnumerable<Tuple<Guid, string, DateTime?>> ParseNotification(IUserConfig config, Resources.Camt054.V4.AccountNotification7 notification, IEnumerable<IPaymentFileDefinition> definitions)
        {
            if (notification?.Ntry == null)
            {
                return new List<Tuple<Guid, string, DateTime?>>();
            }
            return
                notification?
                    .Ntry
                    .Ensure()
                    .SelectMany(entry => ParseEntry(config, entry, definitions));
        }

        private IEnumerable<Tuple<Guid, string, DateTime?>> ParseEntry(IUserConfig config, Resources.Camt054.V4.ReportEntry4 entry, IEnumerable<IPaymentFileDefinition> definitions)
        {
            if (entry?.NtryDtls == null)
            {
                return new List<Tuple<Guid, string, DateTime?>>();
            }
            // Only the booking date is taken from the entry; the indicator is read per transaction
            // in ParseEntryDetails.
            DateTime? bookingDate = entry?.BookgDt?.Item.ToNullable();

            return entry?
                .NtryDtls
                .Ensure()
                .SelectMany(entryDetails => ParseEntryDetails(config, entryDetails, bookingDate, definitions));
        }

        private IEnumerable<Tuple<Guid, string, DateTime?>> ParseEntryDetails(IUserConfig config, Resources.Camt054.V4.EntryDetails3 entryDetails, DateTime? bookingDate, IEnumerable<IPaymentFileDefinition> definitions)
        {
            if (entryDetails.TxDtls != null)
            {
                foreach (var txDtls in entryDetails.TxDtls)
                {
                    if (txDtls.Refs != null)
                    {
                        var msgId = entryDetails.Btch?.MsgId ?? txDtls.Refs?.MsgId;
                        var pmtInfId = entryDetails.Btch?.PmtInfId ?? txDtls.Refs?.PmtInfId;
                        var instrId = txDtls.Refs?.InstrId;
                        var endToEndId = txDtls.Refs?.EndToEndId;
                        // Each transaction is judged by its own indicator, and only those not
                        // marked CRDT go on to order extraction.
                        if (txDtls.CdtDbtInd != Resources.Camt054.V4.CreditDebitCode.CRDT)
                        {
                            var orderId = IdExtensions.TryExtractGuid(msgId, pmtInfId);
                            if (orderId != Guid.Empty)
                            {
                                foreach (var paymentId in NotificationExtensions.ExtractPaymentsIds(definitions, msgId, pmtInfId, instrId, endToEndId))
                                {
                                    yield return new Tuple<Guid, string, DateTime?>(orderId, paymentId, bookingDate);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both parsers use this to decide which payment ids a transaction reference stands for.
    /// </summary>
    internal static class NotificationExtensions
    {
        /// <summary>
        /// Yields ids from the definitions when there is no end-to-end id. Otherwise it yields
        /// exactly one id, taken from the end-to-end id or derived from the instruction id.
        /// </summary>
        public static IEnumerable<string> ExtractPaymentsIds(this IEnumerable<IPaymentFileDefinition> definitions, string msgId, string pmtInfId, string instrId, string endToEndId)
        {
            // Without an end-to-end id the ids are looked up in the definitions by order and
            // payment-information id.
            if (endToEndId == null)
            {
                var paymentsIds = new List<string>();
                // The order Guid is computed again from the same ids. Its "N" form, 32 hex digits
                // without hyphens, is what is matched against Identification.
                var orderId = IdExtensions.TryExtractGuid(msgId, pmtInfId);
                // Without a payment-information id no lookup is tried, so nothing is yielded.
                if (pmtInfId != null)
                {
                    try
                    {
                        // Single throws when zero or several items match, and the cast throws when
                        // Value is not a List<string>. A null definitions also throws. Each of
                        // these is swallowed and leaves the empty list, so nothing is yielded.
                        paymentsIds = (List<string>)definitions.Single(def => def.Identification == orderId.ToString("N")).Orders.Single(order => order.Key == pmtInfId).Value;
                    }
                    catch (Exception)
                    {

                    }
                }
                foreach (var id in paymentsIds)
                {
                    yield return id;
                }
            }
            else if (endToEndId.HasCresusFormat())
            {
                // An end-to-end id accepted by HasCresusFormat is returned unchanged.
                yield return endToEndId;
            }
            else if (instrId.HasInstructedCresusFormat())
            {
                // Failing that, an instruction id accepted by HasInstructedCresusFormat is
                // converted with ExtractEndToEndId.
                yield return instrId.ExtractEndToEndId();
            }
            else
            {
                // In every other case the end-to-end id is returned as it came.
                yield return endToEndId;
            }
        }
    }
}
