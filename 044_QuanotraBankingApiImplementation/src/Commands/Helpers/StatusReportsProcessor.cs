/*
 * Turns status report files into payment validation results on their orders. Process loads the
 * unarchived payment file definitions, has the files classified and parsed, then MergeValidations
 * looks up each reported payment and merges its stored validation with the parsed report.
 * PersistValidationAndStatus writes each validation to its order and then, per order, marks
 * payments accepted or rejected. Process returns the accepted and rejected counts, the file names
 * already recorded, and the unsupported or ignored files as errors. The single instance is reached
 * through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.StatusReport;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    /// <summary>
    /// Util class to process status reports, validate payments and persist status.
    /// </summary>
    internal class StatusReportsProcessor
    {                
        /// <summary>
        /// Backing field for Instance; null until the first access.
        /// </summary>
        private static StatusReportsProcessor instance;

        /// <summary>
        /// Returns the parsing errors, the file names already recorded on their orders, and a
        /// dictionary keyed AcceptedPayments and RejectedPayments. With areProcessedIndipendently
        /// set, each error is copied with high priority.
        /// </summary>
        public ProcessingResult Process(ProcessingContext context, IEnumerable<IFile> files, Action<double> onProgression, bool areProcessedIndipendently = false)
        {
            // Only unarchived definitions are handed to the classifier, so the files are matched
            // against these alone.
            var definitions = context.Provider.Get<IPaymentFileDefinitionEngine>().GetUnarchivedDefinitions(context.Config);

            IFileClassification classification = InterfaceProvider.Provide<IStatusReportClassifier>().Classify(context.Config, files, definitions);

            var processingResult = ProcessStatusReports(context.Config, context.Provider, classification, onProgression);

            var validations = processingResult.Item1;

            var errors = processingResult.Item2;

            var hashPayments = PersistValidationAndStatus(context, validations);

            var alreadyProcessedFiles = hashPayments.Item3;

            IEnumerable<IParsingFileError> errorsProcessed;
            if (areProcessedIndipendently)
            {
               // ToList runs the high priority projection once, here, rather than each time the
               // result is enumerated.
               IEnumerable<IParsingFileError> errorsHighPriority = errors.Select(f => f.WithHighPriority(true)).ToList();
               errorsProcessed = errorsHighPriority;                
            }
            else
            {
                errorsProcessed = errors;
            }

            // Item1 and Item2 of the persistence result are the accepted and rejected totals
            // summed over all orders, and Item3 the already processed file names.
            return new ProcessingResult(
                errorsProcessed,
                alreadyProcessedFiles,
                new Dictionary<string, int>
                {
                    { "AcceptedPayments", hashPayments.Item1 },
                    { "RejectedPayments", hashPayments.Item2 }
                });
        }
                
        /// <summary>
        /// Item1 holds the merged payments, and Item2 the files the classifier could not support
        /// followed by those the parser ignored.
        /// </summary>
        private Tuple<IEnumerable<(Guid OrderId, IAtomicPayment Payment, IEnumerable<string> ValidationReports)>, IEnumerable<IParsingFileError>> ProcessStatusReports(IUserConfig config, IEngineProvider provider, IFileClassification classification, Action<double> onProgression)
        {
            var parsingResult = InterfaceProvider.Provide<IStatusReportParser>().Parse(config, classification, onProgression);

            var errors = classification.UnsupportedFiles.Concat(parsingResult.IgnoredFiles).ToList();

            return new Tuple<IEnumerable<(Guid OrderId, IAtomicPayment Payment, IEnumerable<string> ValidationReports)>, IEnumerable<IParsingFileError>>(MergeValidations(config, provider, parsingResult.Items), errors);
        }

        IEnumerable<(Guid OrderId, IAtomicPayment Payment, IEnumerable<string> ValidationReports)> MergeValidations(IUserConfig config, IEngineProvider provider, IEnumerable<(string PaymentId, Guid OrderId, IValidationReport ValidationReport, IEnumerable<string> StatusReportFileNames)> validations)
        {
            IPaymentEngine paymentEngine = provider.Get<IPaymentEngine>();

            var mergedValidations = validations
                .Select(validation =>
                {
                    IAtomicPayment payment = null;

                    try
                    {
                        payment = paymentEngine.GetPayment(config, validation.PaymentId);
                    }
                    catch (Exception)
                    {
                        // A payment that cannot be loaded is logged with its order and source file
                        // names and dropped by the null filter below, so one bad id does not stop
                        // the rest.
                        InterfaceProvider.Provide<ILogger>().
                            WriteLine(config, "Api::StatusReportsProcessor - cannot find payment with id {0} from order {1} (files: {2})", validation.PaymentId, validation.OrderId, string.Join(", ", validation.StatusReportFileNames));

                        return null;
                    }

                    // The report parsed from the files is merged into the payment's stored
                    // validation, and WithValidation below attaches the merged result to the
                    // payment.
                    IValidationReport validationReport = payment.Validation.Merge(validation.ValidationReport);

                    return new Tuple<IAtomicPayment, Guid, IValidationReport, IEnumerable<string>>(
                        payment,
                        validation.OrderId,
                        validationReport,
                        validation.StatusReportFileNames);
                })
                .Where(items => items != null)
                .Select(items => (
                    OrderId: items.Item2,
                    Payment: items.Item1.WithValidation(items.Item3),
                    ValidationReports: items.Item4));
                        

            // Materialized so the lookups and logging run once, since PersistValidationAndStatus
            // enumerates the payments twice.
            return mergedValidations.ToList();
        }

        /// <summary>
        /// Returns the accepted count, the rejected count and the de-duplicated file names already
        /// recorded before this run.
        /// </summary>
        private Tuple<int, int, IEnumerable<string>> PersistValidationAndStatus(ProcessingContext context, IEnumerable<(Guid OrderId, IAtomicPayment Payment, IEnumerable<string> ValidationReports)> payments)
        {
            IBankAccountEngine bankAccountEngine = context.Provider.Get<IBankAccountEngine>();

            IOrderEngine orderEngine = context.Provider.Get<IOrderEngine>();

            var alreadyProcessedFiles = new List<string>();

            int accepted = 0;

            int rejected = 0;

            // Accounts are loaded once here and matched to each order below.
            IEnumerable<IIbanAccount> ibanAccounts = bankAccountEngine.GetAllIbanAccounts(context.Config);

            // Every payment's validation is stored on its order before any order's accept or
            // reject calls below.
            foreach (var payment in payments)
            {
                orderEngine.ValidatePayment(context.Config, payment.OrderId, payment.Payment.Identification, payment.Payment.Validation);                
            }

            // Groups by order id; each group pairs a payment with the status report file names it
            // came from.
            foreach (var summary in payments.GroupBy(p => p.OrderId, p => (p.Payment, p.ValidationReports)))
            {
                // The first payment's account is used for the whole order. SingleOrDefault yields
                // null when no account matches, so Iban, Title and the reconciliation flag pass as
                // null, and it throws if several accounts share the id.
                var ibanAccount = ibanAccounts.SingleOrDefault(account => account.Identification == summary.First().Item1.IbanAccountId);

                // A payment with no validation errors goes here and one with any errors goes to
                // the rejected call, so each payment lands in exactly one. For example, an order
                // of three payments where one has an error passes two ids here and one there, and
                // both calls receive the same distinct file names.
                var acceptedResult = orderEngine.SetPaymentsAccepted(
                    context.Config,
                    summary.Key,
                    summary.SelectMany(p => p.Item2).Distinct().ToList(),
                    summary.Where(p => p.Item1.Validation.Errors.Count() == 0).Select(p => p.Item1.Identification).ToArray());

                var rejectedResult = orderEngine.SetPaymentsRejected(
                    context.Config,
                    summary.Key,
                    ibanAccount?.Iban,
                    ibanAccount?.Title,                   
                    ibanAccount?.IsReconciliationEnabled(context),
                    summary.SelectMany(p => p.Item2).Distinct().ToList(),
                    summary.Where(p => p.Item1.Validation.Errors.Count() > 0).Select(p => p.Item1.Identification).ToArray());

                // Each call returns the given file names already recorded on the order; the
                // accepted call records them all before the rejected call reads them, so only the
                // names both return were processed before this run.
                alreadyProcessedFiles.AddRange(acceptedResult.Item2.Intersect(rejectedResult.Item2));

                // Item1 of each call's result is the count added to the running total.
                accepted = accepted + acceptedResult.Item1;

                rejected = rejected + rejectedResult.Item1;
            }

            // Accepted and rejected are sums over all orders. File names are de-duplicated across
            // orders.
            return new Tuple<int, int, IEnumerable<string>>(accepted, rejected, alreadyProcessedFiles.Distinct().ToList());
        }

        /// <summary>
        /// Created on the first access; the same object is returned afterwards.
        /// </summary>
        public static StatusReportsProcessor Instance
        {
            get
            {
                if (StatusReportsProcessor.instance == null)
                {
                    StatusReportsProcessor.instance = new StatusReportsProcessor();
                }

                return StatusReportsProcessor.instance;
            }
        }        

        /// <summary>
        /// Private, so Instance is the only way to obtain an object.
        /// </summary>
        private StatusReportsProcessor()
        {
        }
    }
}
