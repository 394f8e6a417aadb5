using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Bvr;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    /// <summary>
    /// Object used to process BVR sent inside a list of files.
    /// </summary>
    internal class BvrsProcessor
    {
        //Implement singleton pattern
        #region Singleton
        private static BvrsProcessor instance;
        /// <summary>
        /// Lazily creates the single instance without locking, so two threads reaching this first
        /// at the same time can each create one.
        /// </summary>
        public static BvrsProcessor Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BvrsProcessor();
                }
                return instance;
            }
        }
        private BvrsProcessor() { }
        #endregion


        /// <summary>
        /// Process a list of files and store the relevant data in the database.
        /// </summary>
        /// <param name="context">The context variables used in the processing. Usualy containing the user config, the engine provider, etc.</param>
        /// <param name="files">The files to process.</param>
        /// <param name="areProcessedIndipendently">Revert the priority of all the files that throw an error. Usualy used when BVRs are processed outside an import operation.</param>
        /// <param name="ignoreCamt53">Indicate that parsing of Camt53 should be ignored.</param>
        public ProcessingResult Process(ProcessingContext context, IEnumerable<IFile> files, Action<double> onProgression, bool areProcessedIndipendently = false, bool ignoreCamt53 = false)
        {
            //Classify the files.
            var classification = Base.InterfaceProvider.Provide<IBvrClassifier>().Classify(context.Config, files);

            //Parse the files
            var processResult = ProcessBvrs(context.Config, classification, ignoreCamt53, onProgression);
            // Item1 holds the parsed notifications and Item2 the unsupported or ignored files,
            // which become the reported file errors.
            var reports = processResult.Item1;
            var fileErrors = processResult.Item2;

            //Store the data
            var persistenceResult = Persist(context.Config, context.Provider, reports);
            var alreadyProcessedFiles = persistenceResult.Item2;

            // Only notifications from files the engine did not report as already processed update
            // the statements, so reimporting a file does not reconcile it twice.
            ReconciliationHelper.Instance.UpdateStatements(context, null, reports.Where(notification => !alreadyProcessedFiles.Contains(notification.FileName)).ToList());

            //if processed indipendently, all errors are created with a high priority flag set to true.
            var files_fileErrors = areProcessedIndipendently ? fileErrors.Select(f => f.WithHighPriority(true)).ToList() : fileErrors;

            //Return the result with the list of errors.
            return new ProcessingResult(
                files_fileErrors,
                alreadyProcessedFiles,
                new Dictionary<string, int>() { { "Bvrs", persistenceResult.Item1 } }
            );
        }

        /// <summary>
        /// Extract data from various Camt files.
        /// </summary>
        private Tuple<IEnumerable<Model.Bvr.IBvrNotification>, IEnumerable<IParsingFileError>> ProcessBvrs(
            Base.Config.IUserConfig config,
            Business.Format.IFileClassification classification,
            bool ignoreCamt53,
            Action<double> onProgression)
        {
            //Parse the BVRs
            var bvrParser = Base.InterfaceProvider.Provide<IBvrParser>();
            // Parsing progress in the range 0 to 1 is mapped onto 0.1 to 0.8 of the overall
            // progression; for example, half-way parsing reports 0.1 + 0.5 * 0.7 = 0.45.
            var bvrs_parsingResult = bvrParser.Parse(config, classification, ignoreCamt53,
                onProgression: value => onProgression?.Invoke(0.1 + value * 0.7));

            //Combine all the ignored files.
            var allIgnoredFiles = classification.UnsupportedFiles.Concat(bvrs_parsingResult.IgnoredFiles).ToList();

            //Return the extracted data.
            return new Tuple<IEnumerable<Model.Bvr.IBvrNotification>, IEnumerable<IParsingFileError>>(
                bvrs_parsingResult.Items,
                allIgnoredFiles
            );
        }

        /// <summary>
        /// Store the resulting BVR objects into the database.
        /// </summary>
        private Tuple<int, IEnumerable<string>> Persist(Base.Config.IUserConfig config, Engine.IEngineProvider provider, IEnumerable<Model.Bvr.IBvrNotification> bvrNotifications)
        {
            var bvrEngine = provider.Get<Engine.Bvr.IBvrEngine>();
            // Every notification is completed with account data and a validation report before
            // storing, so the engine receives validated slips only.
            var bvrs = CompleteBvrs(config, provider, bvrNotifications);

            // AddBvrs returns the stored count, used as the "Bvrs" counter, and the names of files
            // already processed.
            return bvrEngine.AddBvrs(config, bvrs.ToArray());
        }

        /// <summary>
        /// Returns one completed notification per input, in input order; notifications matching no
        /// account are still returned, validated without an account.
        /// </summary>
        private IEnumerable<Model.Bvr.IBvrNotification> CompleteBvrs(Base.Config.IUserConfig config, Engine.IEngineProvider provider, IEnumerable<Model.Bvr.IBvrNotification> bvrs)
        {
            var accountEngine = provider.Get<Engine.Account.IBankAccountEngine>();
            var bankEngine = provider.Get<Engine.Account.IBankEngine>();
            var partyFactory = Base.InterfaceProvider.Provide<IPartyFactory>();
            var accountFactory = Base.InterfaceProvider.Provide<IAccountFactory>();
            var bvrNotificationFactory = Base.InterfaceProvider.Provide<Model.Bvr.IBvrNotificationFactory>();
            var bvrValidator = Base.InterfaceProvider.Provide<IBvrValidator>();

            //Store all Bvr accounts with their informations for a faster search
            var accountInfos = accountEngine.GetAllBvrAccounts(config)
                .Select(bvrAccount => new Tuple<IBvrAccount, IIbanAccount>(
                    bvrAccount,
                    accountEngine.GetAccount(config, bvrAccount.IbanAccountId) as IIbanAccount
                ))
                .Select(tuple => new Tuple<IBvrAccount, IParty>(
                    tuple.Item1,
                    partyFactory.Create(tuple.Item2.OwnerName,
                                        tuple.Item2.OwnerAddress,
                                        accountFactory.CreateFromIban(tuple.Item2.Iban),
                                        tuple.Item2.BankId.HasValue
                                            ? bankEngine.GetBank(config, tuple.Item2.BankId.Value).Institution
                                            : tuple.Item2.BankBranch)
                )).ToList();

            return bvrs
                .Select(bvr =>
                {
                    // The prefix of the reference number lets a slip prefer the account whose
                    // reference format carries the same prefix.
                    var prefix = BvrsHelper.Instance.ExtractPrefix(bvr.BvrReferenceNumber);
                    // Accounts with a blank QR-IBAN are skipped, so a blank client QR-IBAN never
                    // matches an account.
                    var accountInfo = accountInfos.FirstOrDefault(account => !string.IsNullOrWhiteSpace(account.Item1.QrIban) && account.Item1.QrIban == bvr.ClientQrIban);
                    // A QR-IBAN match supplies the account's BVR number and regenerates the V11
                    // line from it; otherwise the notification is used as parsed.
                    var bvrWithNumber = accountInfo != null
                        ? InterfaceProvider.Provide<IBvrParser>().GenerateV11Line(config, bvr.WithBvrNumber(accountInfo.Item1.BvrNumber))
                        : bvr;
                    // Two candidate lists are kept: accounts with the same BVR number, then those
                    // also sharing the reference prefix.
                    var filteredAccountInfos_1 = accountInfos.Where(account => account.Item1.BvrNumber == bvrWithNumber.ClientBvrNumber).ToList();
                    var filteredAccountInfos_2 = filteredAccountInfos_1.Where(account => account.Item1.ReferenceFormat.Prefix == prefix).ToList();

                    if (!string.IsNullOrWhiteSpace(bvrWithNumber.ClientBvrNumber))
                    {
                        // An account matching both number and prefix wins; if none does, the first
                        // account with the same BVR number is used.
                        var accountInfo_f = filteredAccountInfos_2.FirstOrDefault() ?? filteredAccountInfos_1.FirstOrDefault();
                        // A creditor already present on the notification is kept; only a missing
                        // one is filled from the matched account's owner party.
                        var bvrWithCreditor = bvrWithNumber.Creditor == null && accountInfo_f != null
                            ? bvrWithNumber.WithCreditor(accountInfo_f.Item2)
                            : bvrWithNumber;

                        // Validation runs on the notification before the creditor is added, with
                        // the matched account or null when none matched; the report is then
                        // attached to the version carrying the creditor.
                        var validationReport = bvrValidator.Validate(config, bvrWithNumber, accountInfo_f?.Item1);
                        return bvrWithCreditor.WithValidation(validationReport);
                    }
                    else
                    {
                        // Without a BVR number no account can be matched, so validation runs
                        // without one and no creditor is added.
                        var validationReport = bvrValidator.Validate(config, bvrWithNumber, null);
                        return bvrWithNumber.WithValidation(validationReport);
                    }
                }).ToList();
        }

        private IEnumerable<IFile> FilterImagesOnKnownBvrs(
            Base.Config.IUserConfig config,
            Engine.IEngineProvider provider,
            IEnumerable<Model.Bvr.IBvrNotification> knownBvrs,
            IEnumerable<IFile> images)
        {
            // Notifications without an image reference are dropped so the containment test below
            // never runs on null.
            var bvRefs = knownBvrs.Select(bvr => bvr.BvImageRef).Where(bvRef => bvRef != null).ToList();
            // An image is kept when its name without extension occurs anywhere inside a known
            // image reference, so a short name can match several references.
            return images.Where(image => bvRefs.Any(bvRef => bvRef.Contains(image.WithoutExt().FileName))).ToList();
        }
    }
}
