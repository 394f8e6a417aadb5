/*
 * Turns reconciliation on or off for a user's file and then refreshes dependent data. Enabling
 * creates or reuses a companion crb file, attaches it through synchronization, enables
 * reconciliation in the engine, records a starting date and refreshes accounting plan templates.
 * Disabling deaccounts everything, detaches the file and disables reconciliation. Each path is
 * skipped when the "Reconciliation.Enabled" setting already matches the request, and each requires
 * a mandate. Bank account validation and pending payments are refreshed afterwards, and the shared
 * piece number counter is saved last.
 */
using System;
using Quanotra.Amandine.Mandate.Editor;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Engine.Statement;
using Quanotra.Banking.Storage.File;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class SetReconciliationActivationCommandRunner : CommandRunner<SetReconciliationActivationCommand>
    {
        public override void Run()
        {
            var counter = new PieceNumberCounter(this.Command.UserConfig, this.Settings);
            var context = this.NewProcessingContext()
                              .WithPieceCounter(counter);

            IPaymentEngine paymentEngine = EngineProvider.Get<IPaymentEngine>();

            if (this.Command.Enabled)
            {
                this.Enable(context);

                // The context here gets a predicate matching four accounting-plan warning codes
                // through WithNoDispatchWarning.
                AccountingPlansHelper
                    .Instance.UpdateAccountingPlanTemplates(
                        context.WithNoDispatchWarning(
                            (code, msg) => 
                                code == WarningCode.AccountingPlansUndefinedCurrency ||
                                code == WarningCode.AccountingPlansOverlappingPeriods ||
                                code == WarningCode.AccountingPlansSameTemplateId ||
                                code == WarningCode.AccountingPlansObsolete));
            }
            else
            {
                this.Disable(context);
            }

            // Runs whether or not the state changed, including when Enable or Disable returned
            // early.
            BankAccountHelper.Instance.UpdateBankAccountsValidation(context);

            paymentEngine.GetPendingPayments(this.Command.UserConfig)
                         .CompleteAndValidate(context);

            // Not reached if any earlier step throws.
            counter.Save();
        }

        private void Enable(ProcessingContext context)
        {
            // Already enabled is a no-op, so the crb file is neither recreated nor reattached.
            if (this.Settings.Get("Reconciliation.Enabled", false) == "true")
            {
                return;
            }

            this.Activate(context);

            // The date is set only after Activate succeeds and only when blank, so an earlier date
            // is kept when reconciliation is turned on again.
            if (string.IsNullOrWhiteSpace(this.Settings.Get("Reconciliation.StartingDate", false)))
            {
                this.Settings.Set(this.Command.UserConfig, "Reconciliation.StartingDate", DateTime.Now.Print(), true);
            }
        }

        /// <summary>
        /// Requires a mandate and, unless IsGestionPE holds for it, a synchronization URL. The crb
        /// path is the user's file path with a ".crb" extension.
        /// </summary>
        private void Activate(ProcessingContext context)
        {
            var engine = EngineProvider.Get<IStatementEngine>();
            var crbManager = engine.GetCrbManager();

            var mandate = MandateHelper.Instance.LoadMandate(context, this.Command.UserConfig.Issuer, true);
            if (mandate is not null)
            {
                if (!MandateHelper.Instance.IsGestionPE(mandate) && string.IsNullOrWhiteSpace(this.Command.SynchroUrl))
                {
                    throw new SynchroException("No Synchro url has been provided", SynchroException.Errors.Unavailable);
                }

                var fileSystem = InterfaceProvider.Provide<IFileSystem>();
                var fileWriter = InterfaceProvider.Provide<IFileWriter>();

                var crbFolder = fileSystem.GetDirectoryName(this.Command.UserConfig.FilePath);
                var crbFileName = fileSystem.GetFileNameWithoutExtension(this.Command.UserConfig.FilePath) + ".crb";
                var crbFilePath = fileSystem.CombinePath(crbFolder, crbFileName);

                var documentId = "";

                // Checked before any file is written, so a refusal leaves the file system
                // untouched.
                if (MandateHelper.Instance.IsAnotherCrbAlreadyAttached(context, mandate, crbFileName))
                {
                    throw new SynchroException("Another crb file is already attached", SynchroException.Errors.CrbAlreadyAttached);
                }

                if (!fileSystem.FileExists(this.Command.UserConfig, crbFilePath))
                {
                    // A missing file is created from the document id held in the store; the id
                    // later given to the engine is the new file's FileName.
                    var documentIdFromStore = crbManager.GetStoredDocumentId();
                    var crbFile = crbManager.NewCrbFile(crbFileName, documentIdFromStore);
                    documentId = crbFile.FileName;

                    Logger.WriteLine(this.Command.UserConfig, "Crb does not exist, creating crb file with document id {0} (if null then random new guid)", documentIdFromStore);
                    fileWriter.Write(this.Command.UserConfig, crbFilePath, crbFile.Content);
                }
                else
                {
                    // Any failure reading the existing file's document id is treated as
                    // corruption, and the file is overwritten with a new one.
                    try
                    {
                        documentId = crbManager.GetCrbFileDocumentId(crbFilePath);
                    }
                    catch (Exception)
                    {
                        var documentIdFromStore = crbManager.GetStoredDocumentId();
                        var crbFile = crbManager.NewCrbFile(crbFileName, documentIdFromStore);
                        documentId = crbFile.FileName;

                        Logger.WriteLine(this.Command.UserConfig, "Crb is corrupted, writing new crb file with document id {0} (if null then random new guid)", documentIdFromStore);
                        fileWriter.Write(this.Command.UserConfig, crbFilePath, crbFile.Content);
                    }
                }

                // If attaching fails, the crb file is deleted before rethrowing, even a
                // pre-existing file whose id was read successfully, and reconciliation is not
                // enabled in the engine.
                try
                {
                    SynchroHelper.Instance.Attach(context, this.Command.SynchroUrl, mandate, crbFilePath, true);
                }
                catch (Exception)
                {
                    fileSystem.DeleteFile(this.Command.UserConfig, crbFilePath);
                    throw;
                }

                // Reached only after a successful attach, so the engine receives the document id
                // of the attached file.
                engine.EnableReconciliation(this.Command.UserConfig,
                                            documentId);
            }
            else
            {
                throw new SynchroException("No mandate has been found", SynchroException.Errors.NoMandate);
            }
        }

        private void Disable(ProcessingContext context)
        {
            // Already disabled is a no-op, so nothing is deaccounted or detached.
            if (this.Settings.Get("Reconciliation.Enabled", false) != "true")
            {
                return;
            }

            this.Desactivate(context);
        }

        /// <summary>
        /// Applies the same mandate and URL checks as Activate. It then deaccounts all entries,
        /// detaches the "Crb" document named after the user's file without extension, and disables
        /// reconciliation in the engine last, so a failure in either earlier step leaves
        /// reconciliation enabled.
        /// </summary>
        private void Desactivate(ProcessingContext context)
        {
            var fileSystem = InterfaceProvider.Provide<IFileSystem>();
            var engine = EngineProvider.Get<IStatementEngine>();

            var mandate = MandateHelper.Instance.LoadMandate(context, this.Command.UserConfig.Issuer, true);
            if (mandate is not null)
            {
                if (!MandateHelper.Instance.IsGestionPE(mandate) && string.IsNullOrWhiteSpace(this.Command.SynchroUrl))
                {
                    throw new SynchroException("No Synchro url has been provided", SynchroException.Errors.Unavailable);
                }

                MandateHelper.Instance.DeaccountAll(context, this.Command.SynchroUrl, mandate);
                SynchroHelper.Instance.Detach(context, this.Command.SynchroUrl, mandate, "Crb", fileSystem.GetFileNameWithoutExtension(this.Command.UserConfig.FilePath), true);
                engine.DisableReconciliation(this.Command.UserConfig);
            }
            else
            {
                throw new SynchroException("No mandate has been found", SynchroException.Errors.NoMandate);
            }
        }
    }
}
