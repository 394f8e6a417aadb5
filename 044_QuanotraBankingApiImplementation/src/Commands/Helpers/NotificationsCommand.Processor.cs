/*
 * Sorts payment notification files against the payment file definitions that are not archived,
 * parses them into notification reports and records the reported payments as executed, order by
 * order. Process runs the steps in order: classify, parse (ProcessNotifications), then persist
 * (Persist). The final result holds the unsupported and ignored files as errors, the files the
 * engine reports as already processed, and the executed payment count under "ExecutedPayments".
 * One lazily created instance is shared through Instance.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Notification;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Notification;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    /// <summary>
    /// Object used to process Notifications sent inside a file.
    /// </summary>
    internal class NotificationsProcessor
    {
        //Implement singleton pattern
        #region Singleton
        private static NotificationsProcessor instance;
        /// <summary>
        /// Creates the instance on first access; with a private constructor this is the only way to
        /// get a processor.
        /// </summary>
        public static NotificationsProcessor Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NotificationsProcessor();
                }
                return instance;
            }
        }
        private NotificationsProcessor() { }
        #endregion

        /// <summary>
        /// When areProcessedIndipendently is true, every file error is copied with its high
        /// priority flag set.
        /// </summary>
        public ProcessingResult Process(ProcessingContext context, IEnumerable<IFile> files, Action<double> onProgression, bool areProcessedIndipendently = false)
        {
            // Only unarchived definitions reach the classifier, so files are matched against those
            // definitions alone.
            var paymentFileDefinitionEngine = context.Provider.Get<IPaymentFileDefinitionEngine>();
            var unarchivedDefinitions = paymentFileDefinitionEngine.GetUnarchivedDefinitions(context.Config);

            //Classify the files.
            var classification = Base.InterfaceProvider.Provide<INotificationClassifier>().Classify(context.Config, files, unarchivedDefinitions);

            //Parse the files
            var processResult = ProcessNotifications(context.Config, context.Provider, classification, onProgression);
            // Item1 holds the parsed reports; Item2 holds both the unsupported files and those the
            // parser ignored.
            var reports = processResult.Item1;
            var fileErrors = processResult.Item2;

            //Store the data
            var persistenceResult = Persist(context, reports);
            // Item1 is the total executed count across all orders; Item2 holds the distinct names
            // of files already processed.
            var alreadyProcessedFiles = persistenceResult.Item2;

            //if processed indipendently, all errors are created with a high priority flag set to true.
            var files_fileErrors = areProcessedIndipendently ? fileErrors.Select(f => f.WithHighPriority(true)).ToList() : fileErrors;

            //Return the result with the list of errors.
            return new ProcessingResult(
                files_fileErrors,
                alreadyProcessedFiles,
                new Dictionary<string, int>() { { "ExecutedPayments", persistenceResult.Item1 } }
            );
        }

        /// <summary>
        /// Extract data from various file format.
        /// </summary>
        private Tuple<IEnumerable<INotificationReport>, IEnumerable<IParsingFileError>> ProcessNotifications(
            Base.Config.IUserConfig config,
            Engine.IEngineProvider provider,
            Business.Format.IFileClassification classification,
            Action<double> onProgression)
        {
            //Parse the notifications
            var notificationParser = Base.InterfaceProvider.Provide<INotificationParser>();
            // The progress callback goes to the parser as is, with no rescaling of its values.
            var notifications_parsingResult = notificationParser.Parse(config, classification, onProgression);

            //Combine all the ignored files.
            var allIgnoredFiles = classification.UnsupportedFiles.Concat(notifications_parsingResult.IgnoredFiles).ToList();

            //Return the extracted data.
            return new Tuple<IEnumerable<INotificationReport>, IEnumerable<IParsingFileError>>(
                notifications_parsingResult.Items,
                allIgnoredFiles
            );
        }

        /// <summary>
        /// Store the resulting notification objects into the database.
        /// </summary>
        private Tuple<int, IEnumerable<string>> Persist(ProcessingContext context, IEnumerable<INotificationReport> reports)
        {
            var paymentEngine = context.Provider.Get<IOrderEngine>();
            var bankAccountEngine = context.Provider.Get<IBankAccountEngine>();

            var alreadyProcessedFiles = new List<string>();
            var totalCount = 0;

            // Groups the reports by order, keeping each report's executed payments and file name;
            // for example, reports from files f1 and f2 for order A and one for B give two groups.
            var groupedNotifications = reports.GroupBy(
                r => r.OrderId,
                r => (r.ExecutedPayments, r.FileName)
            );

            var ibanAccounts = bankAccountEngine.GetAllIbanAccounts(context.Config);
            foreach (var grNotification in groupedNotifications)
            {
                // The same payment listed in several files of one order is passed only once.
                var paymentsToUpdate = grNotification.SelectMany(r => r.Item1).Distinct().ToArray();
                var innerAlreadyProcessedFiles = grNotification.Select(r => r.Item2).Distinct().ToList();

                // For an unknown order, orderInfo stays null, so the IBAN, title and
                // reconciliation flag passed below are all null.
                var orderInfo = paymentEngine.OrderExists(context.Config, grNotification.Key)
                    ? paymentEngine.GetOrderInfo(context.Config, grNotification.Key)
                    : null;

                // SingleOrDefault throws if more than one IBAN account has the order's account
                // identification.
                var debitedAccount = orderInfo != null
                    ? ibanAccounts.SingleOrDefault(account => account.Identification == orderInfo.IbanAccountId)
                    : null;

                var result = paymentEngine.SetPaymentsExecuted(
                    context.Config,
                    grNotification.Key,
                    debitedAccount?.Iban,
                    debitedAccount?.Title,
                    debitedAccount?.IsReconciliationEnabled(context),
                    innerAlreadyProcessedFiles,
                    paymentsToUpdate
                );

                // Sums each order's count and gathers each order's already processed file names.
                totalCount += result.Item1;
                alreadyProcessedFiles.AddRange(result.Item2);
            }

            // One file can carry reports for several orders and so be returned by more than one
            // group; duplicates are removed here.
            var distincAlreadyProcessedFiles = alreadyProcessedFiles.Distinct().ToList();

            return new Tuple<int, IEnumerable<string>>(
                totalCount,
                distincAlreadyProcessedFiles
            );
        }
    }
}
