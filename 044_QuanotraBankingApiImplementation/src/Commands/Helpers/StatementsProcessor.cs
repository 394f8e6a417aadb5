/*
 * Imports bank statement files when reconciliation is switched on in the settings, and otherwise
 * reports every file as not importable. The enabled path classifies files against the unarchived
 * payment file definitions, parses the statements, then looks up an IBAN from the bank server for
 * reports that lack one. It completes the reports through ReconciliationHelper and stores them,
 * then packs the stored names, the stored count under "Statements" and all rejections into a
 * ProcessingResult. Files dropped at any stage end up as IParsingFileError entries, not
 * exceptions, except where a called engine throws.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Statement;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Engine.Statement;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Storage.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    /// <summary>
    /// A single shared instance, reached through Instance, since the constructor is private.
    /// </summary>
    internal class StatementsProcessor
    {
        private static StatementsProcessor instance;

        private StatementsProcessor()
        {
        }

        public ProcessingResult Process(ProcessingContext context, IEnumerable<IFile> files, Action<double> onProgression, bool areProcessedIndipendently = false)
        {
            // The setting must equal the string "true" exactly; any other value, including "True",
            // takes the rejection branch.
            if (context.Settings.Get("Reconciliation.Enabled", false) == "true")
            {
                var paymentFilesDefinitions = context.Provider.Get<IPaymentFileDefinitionEngine>().GetUnarchivedDefinitions(context.Config);
                var fileClassification = InterfaceProvider.Provide<IStatementClassifier>().Classify(context.Config, files, paymentFilesDefinitions);

                var (statementReports, statementErrors) = ProcessStatements(context.Config, context.Provider, fileClassification, onProgression);
                var result = EnsureReportsWithIbans(context, statementReports);
                // The reports passed on already carry an IBAN; those that could not get one went
                // into the error list instead.
                var unpackedStatementReports = ReconciliationHelper.Instance.CompleteReports(context, context.Settings.Get("Reconciliation.StartingDate", false), result.Item1);
                var statementErrorsn = statementErrors.Concat(result.Item2);

                var (persisted, persistedNames) = Persist(context.Config, context.Provider, unpackedStatementReports);

                IEnumerable<IParsingFileError> ignoredFiles;

                // Marking errors high priority makes them survive ProcessingResult.Merge even when
                // another merged result did not reject the same file.
                if (areProcessedIndipendently)
                {
                    var highPriorityFiles = statementErrorsn.Select(f => f.WithHighPriority(true)).ToList();
                    ignoredFiles = highPriorityFiles;

                }
                else
                {
                    ignoredFiles = statementErrorsn;
                }

                return
                    new ProcessingResult(
                        ignoredFiles,
                        persistedNames,
                        new Dictionary<string, int>()
                        {
                            { "Statements", persisted }
                        });
            }
            else
            {
                // Each file becomes a low-priority CannotImport error, so a merge with results
                // that did handle the file will drop it.
                var factory = InterfaceProvider.Provide<IParsingFileErrorFactory>();

                return new ProcessingResult(files.Select(file =>
                    factory.Create(
                        file.FileName,
                        ParsingError.CannotImport.ToString(),
                        false)),
                        new List<string>(),
                        new Dictionary<string, int>());

            }
        }

        private Tuple<IEnumerable<IStatementReport>, IEnumerable<IParsingFileError>> ProcessStatements(IUserConfig config, IEngineProvider provider, IFileClassification classification, Action<double> onProgression)
        {
            var result = InterfaceProvider.Provide<IStatementParser>().Parse(config, classification, onProgression);
            // Files the classifier could not support come first, followed by files the parser
            // rejected.
            var ignoredFiles = classification.UnsupportedFiles.Concat(result.IgnoredFiles).ToList();

            return new Tuple<IEnumerable<IStatementReport>, IEnumerable<IParsingFileError>>(result.Items, ignoredFiles);
        }

        private Tuple<int, IEnumerable<string>> Persist(IUserConfig config, IEngineProvider provider, IEnumerable<IStatementReport> statementReports)
        {
            // The engine returns the stored count and the stored names, which become the
            // "Statements" count and AlreadyProcessedFiles.
            return provider.Get<IStatementReportEngine>().AddStatementReports(config, statementReports.ToArray());
        }

        private Tuple<IEnumerable<IStatementReport>, IEnumerable<IParsingFileError>> EnsureReportsWithIbans(ProcessingContext context, IEnumerable<IStatementReport> reports)
        {
            var factory = InterfaceProvider.Provide<IParsingFileErrorFactory>();
            var ibanUtils = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils();

            // Reports with a non-blank IBAN pass through untouched; the rest need a lookup or are
            // rejected.
            var augmentedStatements = reports.Where(report => !string.IsNullOrWhiteSpace(report.Owner?.Account?.Iban)).ToList();
            var unparsedAccountNumbers = reports.Where(report => string.IsNullOrWhiteSpace(report.Owner?.Account?.Iban)).ToList();
            // Without an account number or an institution code no lookup is possible, so such
            // reports become high-priority Invalid errors at once.
            var performedParsingErrors = unparsedAccountNumbers.Where(report => string.IsNullOrWhiteSpace(report.Owner?.Account?.Number) || string.IsNullOrWhiteSpace(GetInstitutionCode(report))).Select(report => factory.Create(report.FileName, ParsingError.Invalid.ToString(), true)).ToList();

            // Grouping by "number;institution" sends one server request per distinct account:
            // three reports with number 123 and code XYZ share the key "123;XYZ" and a single
            // call.
            var groupedReports = unparsedAccountNumbers.Where(report => !string.IsNullOrWhiteSpace(report.Owner?.Account?.Number) && !string.IsNullOrWhiteSpace(GetInstitutionCode(report))).GroupBy(report => report.Owner?.Account?.Number + ";" + GetInstitutionCode(report)).ToList();

            foreach (var group in groupedReports)
            {
                var bankAccountNumber = group.First().Owner?.Account?.Number;
                var bank = GetInstitutionCode(group.First());

                try
                {
                    // Every report in a group shares the same account, so the first report's
                    // values stand for the whole group.
                    var response = BankHelper.Instance.SendIbanFromBankAccountRequest(bankAccountNumber, bank, context.Token);

                    if (!string.IsNullOrWhiteSpace(response))
                    {
                        // The response is canonicalized once, and each report in the group gets a
                        // copy from WithIban.
                        var iban = ibanUtils.Canonicalize(response);

                        foreach (var report in group)
                        {
                            augmentedStatements.Add(report.WithIban(iban));
                        }
                    }
                    else
                    {
                        // A blank response rejects the whole group.
                        foreach (var report in group)
                        {
                            performedParsingErrors.Add(factory.Create(report.FileName, ParsingError.Invalid.ToString(), true));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed request is logged and rejects only this group, so the remaining
                    // groups still get their lookups.
                    InterfaceProvider.Provide<ILogger>().WriteLine(
                        context.Config,
                        "Could not retrieve iban from Pay server with bank account {0} and institution {1}",
                        bankAccountNumber ?? "",
                        bank ?? "");

                    InterfaceProvider.Provide<ILogger>().WriteLine(
                        context.Config,
                        ex,
                        0);

                    foreach (var report in group)
                    {
                        performedParsingErrors.Add(factory.Create(report.FileName, ParsingError.Invalid.ToString(), true));
                    }
                }
            }

            return new Tuple<IEnumerable<IStatementReport>, IEnumerable<IParsingFileError>>(augmentedStatements, performedParsingErrors);
        }

        /// <summary>
        /// Prefers the BIC and falls back to the bank code when the BIC is blank; the result may be
        /// null.
        /// </summary>
        private static string GetInstitutionCode(IStatementReport report)
        {
            return string.IsNullOrWhiteSpace(report.Owner?.FinancialInstitution?.Bic) ? report.Owner?.FinancialInstitution?.BankCode : report.Owner?.FinancialInstitution?.Bic;
        }

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public static StatementsProcessor Instance { get => instance ??= new StatementsProcessor(); }
    }
}
