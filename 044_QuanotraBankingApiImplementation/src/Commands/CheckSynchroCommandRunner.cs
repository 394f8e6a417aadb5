/*
 * Aligns the local reconciliation state (a setting plus a stored document id) with what Synchro
 * reports for two ids: the user config's Issuer and the crb document id. When reconciliation is
 * enabled, it first recreates a missing crb file. It then leaves an attached crb alone, attaches
 * the crb to the Issuer's mandate, swaps in the crb file's own id, or disables reconciliation.
 * When disabled, it deaccounts and detaches a crb Synchro still knows, or re-enables
 * reconciliation for a crb file whose id Synchro knows. A mandate under engagement, or any warning
 * while loading either mandate, ends the check with no change.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Engine.Statement;
using Quanotra.Amandine.Mandate.Editor;
using Quanotra.Banking.Storage.File;
using System;
using System.Reactive.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands
{


	internal class CheckSynchroCommandRunner : CommandRunner<CheckSynchroCommand>
	{

		public override void Run()
		{
			CheckReconciliation(this.NewProcessingContext().WithNoDispatchWarning());
		}

		private void CheckReconciliation(ProcessingContext context)
		{
			var fileSystem = InterfaceProvider.Provide<IFileSystem>();
			var fileWriter = InterfaceProvider.Provide<IFileWriter>();
			var statementEngine = this.EngineProvider.Get<IStatementEngine>();
			var crbManager = statementEngine.GetCrbManager();

			// The crb sits beside the user file with the same base name: a user file
			// C:\data\ledger.cre gives C:\data\ledger.crb.
			var dirPath = fileSystem.GetDirectoryName(this.Command.UserConfig.FilePath);
			var crbFile = fileSystem.GetFileNameWithoutExtension(this.Command.UserConfig.FilePath) + ".crb";
			var crbPath = fileSystem.CombinePath(dirPath, crbFile);

			// Only the exact string "true" enables reconciliation; any other returned value takes
			// the disabled branch.
			if (Settings.Get("Reconciliation.Enabled", false) == "true")
			{
				var storedDocumentId = crbManager.GetStoredDocumentId();

				// A missing crb file is written from the stored document id before Synchro is
				// queried, so a later attach has a file to point at.
				if(!fileSystem.FileExists(this.Command.UserConfig, crbPath))
				{
					var crb = crbManager.NewCrbFile(crbFile, storedDocumentId);

					this.Logger.WriteLine(this.Command.UserConfig, "Crb file does not exist, writing new crb file with document id {0} (if null then random new guid)", storedDocumentId);
					fileWriter.Write(this.Command.UserConfig, crbPath, crb.Content);
				}

				// Item1 is the mandate found for the id, or null when there is none. Item2 is true
				// when a warning was raised while loading it.
				var cresusSynchroInfo = this.GetSynchroInfo(context, this.Command.UserConfig.Issuer);
				bool cresusInSynchro = cresusSynchroInfo.Item1 != null;
				bool cresusInSynchroWithFileError = cresusSynchroInfo.Item2;

				var crbSynchroInfo = this.GetSynchroInfo(context, storedDocumentId);
				bool crbInSynchro = crbSynchroInfo.Item1 != null;
				bool crbInSynchroWithFileError = crbSynchroInfo.Item2;

				var underEngagement = Helpers.MandateHelper.Instance.IsGestionPE(cresusSynchroInfo.Item1) || Helpers.MandateHelper.Instance.IsGestionPE(crbSynchroInfo.Item1);

				// Prefers the mandate found through the Issuer, falls back to the crb's mandate,
				// and is null only when neither was found.
				var mandatePE = cresusSynchroInfo.Item1 ?? crbSynchroInfo.Item1;

				// Stops before any attach, detach or setting change when the data is partial or
				// the mandate is under engagement.
				if(underEngagement || cresusInSynchroWithFileError || crbInSynchroWithFileError) {
					return;
				}

				// An attached crb needs no change whether or not the Issuer file is attached; the
				// second case is only logged.
				if (crbInSynchro)
				{
					if (cresusInSynchro) {
						return;
					}
					this.Logger.WriteLine(this.Command.UserConfig, "Reconciliation is enabled, crb in attached but cresus file is not. Strange...");
					return;
				}

				if (cresusInSynchro)
				{
					bool isCrbAttachedToAnotherMandate = Helpers.MandateHelper.Instance.IsAnotherCrbAlreadyAttached(context, mandatePE, crbFile);

					if (isCrbAttachedToAnotherMandate)
					{
						this.Logger.WriteLine(this.Command.UserConfig, @"Reconciliation is enabled, crb in not attached but another crb is.");

						try
						{
							// Reading the id from a corrupted crb file throws; the catch below
							// logs it and leaves the settings as they are.
							var crbDocId = crbManager.GetCrbFileDocumentId(crbPath);

							// In this situation, the crb has no mandate attached but another crb file does. If the attached crb file document id
							// is the stored one, everything is ok and we can disable the reconciliation. Otherwise, we should get the attached
							// crb document id and inquiry Synchro to check if this one is attached and if it is the one the user uses.
							if (storedDocumentId == crbDocId)
							{
								this.Logger.WriteLine(this.Command.UserConfig, "Disabling reconciliation...");
								statementEngine.DisableReconciliation(this.Command.UserConfig);
							}
							else
							{
								this.Logger.WriteLine(this.Command.UserConfig, "Stored document id is {0}, but crb document id is {1}.", storedDocumentId, crbDocId);

								// Does this new Crb document id is known by Synchro?
								var synchroInfo = this.GetSynchroInfo(context, crbDocId);
								bool synchroCrbInSynchro = synchroInfo.Item1 != null;
								bool synchroHasCrbError = synchroInfo.Item2;

								if (synchroCrbInSynchro && !synchroHasCrbError)
								{
									this.Logger.WriteLine(this.Command.UserConfig, "Crb document id {0} seems to be the one attached to Synchro, replacing stored id...", crbDocId);
									// The crb file's id replaces the stored id that later runs
									// compare against.
									statementEngine.EnableReconciliation(this.Command.UserConfig, crbDocId);
								}
								else
								{
									this.Logger.WriteLine(this.Command.UserConfig, "Crb document id {0} does not seem (or error retrieving information) to be the one attached to Synchro, disabling reconciliation...", crbDocId);
									statementEngine.DisableReconciliation(this.Command.UserConfig);
								}
							}
						}
						catch (Exception e)
						{
							this.Logger.WriteLine(this.Command.UserConfig, "Crb is corrupted. No synchro checks possible");
							this.Logger.WriteLine(this.Command.UserConfig, e);
						}
					}
					else
					{
						this.Logger.WriteLine(this.Command.UserConfig, "Reconciliation is enabled, crb in not attached. Attaching crb...");

						// Here crbInSynchro is false and cresusInSynchro is true, so mandatePE is
						// the Issuer's mandate.
						Helpers.SynchroHelper.Instance.Attach(context, this.Command.SynchroUrl, mandatePE, crbPath, false);
						return;
					}
				}
				else
				{
					// Reconciliation activated but no connection with crb file... new machine before ticket import.
					// OK, exit
					this.Logger.WriteLine(this.Command.UserConfig, "Reconciliation is enabled, crb in not attached and cresus file not as well. Probably we are on a new machine and Synchro ticket has not been imported yet.");
					return;
				}
			}
			else
			{
				// A blank stored id is replaced by the id read from an existing crb file. With
				// neither there is nothing to check.
				var storedDocumentId = crbManager.GetStoredDocumentId();

				if (string.IsNullOrWhiteSpace(storedDocumentId))
				{
					if (fileSystem.FileExists(this.Command.UserConfig, crbPath))
					{
						this.Logger.WriteLine(this.Command.UserConfig, "Reconciliation is disabled, no stored document id but crb exists. Starting checks using crb document id...");

						try
						{
							storedDocumentId = crbManager.GetCrbFileDocumentId(crbPath);
						}
						catch (Exception e)
						{
							this.Logger.WriteLine(this.Command.UserConfig, "Crb is corrupted. No synchro checks possible");
							this.Logger.WriteLine(this.Command.UserConfig, e);
							return;
						}
					}
					else
					{
						return;
					}
				}

				var cresusSynchroInfo = this.GetSynchroInfo(context, this.Command.UserConfig.Issuer);
				bool cresusInSynchro = cresusSynchroInfo.Item1 != null;
				bool cresusInSynchroWithFileError = cresusSynchroInfo.Item2;

				var crbSynchroInfo = this.GetSynchroInfo(context, storedDocumentId);
				bool crbInSynchro = crbSynchroInfo.Item1 != null;
				bool crbInSynchroWithFileError = crbSynchroInfo.Item2;

				var underEngagement = Helpers.MandateHelper.Instance.IsGestionPE(cresusSynchroInfo.Item1) || Helpers.MandateHelper.Instance.IsGestionPE(crbSynchroInfo.Item1);

				var mandatePE = cresusSynchroInfo.Item1 ?? crbSynchroInfo.Item1;

				if (underEngagement || cresusInSynchroWithFileError || crbInSynchroWithFileError) {
					return;
				}

				// A crb still attached while reconciliation is disabled is deaccounted, detached
				// and disabled again in both sub-cases. mandatePE is the Issuer's mandate in the
				// first case and the crb's mandate in the second.
				if (crbInSynchro)
				{
					if (cresusInSynchro)
					{
						// Reconciliation desactivated but crb is attached, desactivate...
						this.Logger.WriteLine(this.Command.UserConfig, "Reconciliation is disabled, crb in attached and cresus file is as well. Desactivating reconciliation...");
						this.Desactivate(context, mandatePE);
						return;
					}
					else
					{
						// Reconciliation desactivated but crb is attached, desactivate...
						this.Logger.WriteLine(this.Command.UserConfig, "Reconciliation is disabled, crb in attached but cresus file is not. Desactivating reconciliation...");
						this.Desactivate(context, mandatePE);
						return;
					}
				}
				else
				{
					if (fileSystem.FileExists(this.Command.UserConfig, crbPath))
					{
						try
						{
							var crbDocId = crbManager.GetCrbFileDocumentId(crbPath);

							// When the stored id was blank and was read from this same file above,
							// both ids match, and the method ends with no change.
							if (storedDocumentId != crbDocId)
							{
								this.Logger.WriteLine(this.Command.UserConfig, "Crb not attached, stored document id is {0}, but crb document id is {1}.", storedDocumentId, crbDocId);

								// Does this new Crb document id is known by Synchro?
								var synchroInfo = this.GetSynchroInfo(context, crbDocId);
								bool synchroCrbInSynchro = synchroInfo.Item1 != null;
								bool synchroHasCrbError = synchroInfo.Item2;

								if (synchroCrbInSynchro && !synchroHasCrbError)
								{
									this.Logger.WriteLine(this.Command.UserConfig, "Crb document id {0} seems to be the one attached to Synchro, replacing stored id and enabling reconciliation...", crbDocId);
									// The id is known to Synchro and loaded without warnings, so
									// it becomes the stored id and reconciliation is switched on.
									statementEngine.EnableReconciliation(this.Command.UserConfig, crbDocId);
								}
								else
								{
									this.Logger.WriteLine(this.Command.UserConfig, "Crb document id {0} does not seem (or error retrieving information) to be the one attached to Synchro.", crbDocId);
								}

								// Returns whether or not enabling happened. Matching ids fall
								// through to the final return instead.
								return;
							}
						}
						catch (Exception e)
						{
							this.Logger.WriteLine(this.Command.UserConfig, "Crb is corrupted. No synchro checks possible");
							this.Logger.WriteLine(this.Command.UserConfig, e);
						}
					}

					// Reconciliation desactivated and crb does not exist... nothing to check!
					return;
				}
			}
		}

		/// <summary>
		/// Deaccounts the mandate and detaches the "Crb" entry named after the user file's base
		/// name, then disables reconciliation locally. If either Synchro call throws, the exception
		/// propagates before DisableReconciliation runs.
		/// </summary>
		private void Desactivate(ProcessingContext context, IAmandineMandateInfo mandate)
		{
			var fileSystem = InterfaceProvider.Provide<IFileSystem>();
			var statementEngine = this.EngineProvider.Get<IStatementEngine>();

			Helpers.MandateHelper.Instance.DeaccountAll(context, this.Command.SynchroUrl, mandate);
			Helpers.SynchroHelper.Instance.Detach(context, this.Command.SynchroUrl, mandate, "Crb", fileSystem.GetFileNameWithoutExtension(this.Command.UserConfig.FilePath), true);

			statementEngine.DisableReconciliation(this.Command.UserConfig);
		}

		/// <summary>
		/// Loads the mandate Synchro holds for fileId with a warning handler that sets a captured
		/// flag and logs the warning. C# evaluates constructor arguments left to right, so the flag
		/// is read after LoadMandate returns. It reflects only warnings the handler received before
		/// that point.
		/// </summary>
		private Tuple<IAmandineMandateInfo, bool> GetSynchroInfo(ProcessingContext context, string fileId)
		{
			bool isFileWithError = false;

			return new Tuple<IAmandineMandateInfo, bool>(
				Helpers.MandateHelper.Instance.LoadMandate(
					context.WithDispatchWarning((WarningCode code, string msg) =>
					{
						isFileWithError = true;
						context.Logger.WriteLine(context.Config, "Problem during synchro check for {0}: warning code {1} and message {2}", fileId, code, msg);
					}),
					fileId
				),
				isFileWithError
			);
		}
	}
}
