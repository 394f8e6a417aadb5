/*
 * Runs checks and updates when an issuer is loaded. It warns when the data path lies in a Dropbox
 * folder, makes each transmission contract's stored-password flag agree with the password store,
 * applies bank updates from the update service and then refreshes the accounting plan templates. A
 * piece number counter is created first and handed to the template update through the processing
 * context. It is saved only after every step has finished, so an exception in any step skips the
 * save.
 */
namespace Quanotra.Banking.Api.Implementation.Commands
{
	using Quanotra.Banking.Api.Commands.Internals;
	using Quanotra.Banking.Api.Implementation.Commands.Helpers;
	using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
	using Quanotra.Banking.Api.Responses;
	using Quanotra.Banking.Api.Responses.Enumerations;
	using Quanotra.Banking.Base;
	using Quanotra.Banking.Base.Extensions;
	using Quanotra.Banking.Engine;
	using Quanotra.Banking.Engine.Account;
	using Quanotra.Banking.Infrastructure.Exceptions;
	using Quanotra.Banking.Model.Account;
	using Quanotra.Banking.Model.Account.Factories;
	using Quanotra.Banking.Model.Pay;
	using System;
	using System.Linq;

	/// <summary>
	/// Run the LoadIssuerCommand.
	/// </summary>
	internal class LoadIssuerCommandRunner : CommandRunner<LoadIssuerCommand>
	{
		/// <summary>
		/// The only bank data format accepted from the update service; any other FormatVersion
		/// skips that bank with a warning.
		/// </summary>
		private const int SupportedBankVersion = 5;

		public override void Run()
		{
			var pieceCounter = new PieceNumberCounter(this.Command.UserConfig, this.Settings);
			var context = this.NewProcessingContext().WithPieceCounter(pieceCounter);
			this.CheckDropbox();
			this.CheckStoredPasswords();
			this.CheckBankUpdates();
			// The accounting plan warnings are suppressed while updating the templates; other
			// warnings are still dispatched.
			AccountingPlansHelper
				.Instance
				.UpdateAccountingPlanTemplates(
					context.WithNoDispatchWarning(
						(code, msg) => code == WarningCode.AccountingPlansUndefinedCurrency
							|| code == WarningCode.AccountingPlansOverlappingPeriods
							|| code == WarningCode.AccountingPlansSameTemplateId
							|| code == WarningCode.AccountingPlansObsolete));
			pieceCounter.Save();
		}

		private void CheckDropbox()
		{
			// Case-insensitive substring match on the whole path, and a null path is skipped; for
			// example, a path containing "\DropBox\" triggers the warning.
			if (this.Command.UserConfig.DataPath != null && this.Command.UserConfig.DataPath.ToLowerInvariant().Contains("dropbox"))
			{
				this.DispatchWarning(WarningCode.DropboxDetected, "Dropbox has been detected");
			}
		}

		private void CheckStoredPasswords()
		{
			var transmissionEngine = EngineProvider.Get<ITransmissionContractEngine>();
			IPasswordsStore passwordStore = InterfaceProvider.Provide<IPasswordsStore>();
			// Makes each contract's PasswordStored flag agree with the store: true without a
			// stored identity becomes false, and false with one becomes true; contracts that
			// already agree are left untouched.
			foreach (var transmission in transmissionEngine.GetAllContracts(this.Command.UserConfig))
			{
				var identification = transmission.Identification.ToString();
				var identity = passwordStore.GetIdentity(this.Command.UserConfig, identification).RunSync();
				if (transmission.PasswordStored && identity == null)
				{
					transmissionEngine.ModifyContract(this.Command.UserConfig, transmission.Identification, false);
				}
				else if (!transmission.PasswordStored && identity != null)
				{
					transmissionEngine.ModifyContract(this.Command.UserConfig, transmission.Identification, true);
				}
			}
		}

		private void CheckBankUpdates()
		{
            var bankEngine = EngineProvider.Get<IBankEngine>();
            var ibanAccountEngine = EngineProvider.Get<IBankAccountEngine>();
			var bankFactory = InterfaceProvider.Provide<IBankFactory>();
			// Accounts are read once, before any bank is updated, and are filtered per bank by
			// BankId further down.
			var ibanAccounts = ibanAccountEngine.GetAllIbanAccounts(this.Command.UserConfig);
			foreach (var bank in bankEngine.GetAllBanks(this.Command.UserConfig))
			{
				try
				{
					var updatesResponse = BankHelper.Instance.SendBankUpdatesRequest(bank.Institution.BankCode, this.Token);
					// A null response is handled like a version mismatch: a warning is dispatched
					// and the bank is skipped.
					if (updatesResponse is null)
					{
						DispatchWarning(WarningCode.PayServerUnsupportedBankVersion, $"Supported bank version is {SupportedBankVersion} but is different from received. Please update your software.");
						continue;
					}

					// A non-numeric FormatVersion throws here and is caught below, so the error is
					// logged and only this bank is skipped.
					var receivedVersion = int.Parse(updatesResponse.FormatVersion, System.Globalization.CultureInfo.InvariantCulture);
					if (receivedVersion != SupportedBankVersion)
					{
						DispatchWarning(WarningCode.PayServerUnsupportedBankVersion, $"Supported bank version is {SupportedBankVersion} but received {receivedVersion}. Please update your software.");
						continue;
					}

					// Example: stored version 5 with revision 3 and a received revision of 4 leads
					// to an update. A received revision of 4 against a stored 4 leaves the bank as
					// is. With equal versions, a higher stored revision is also kept.
					if (bank.Version != receivedVersion || bank.Revision < updatesResponse.Revision)
					{
						var updatedBank =
							bank.Update(
								receivedVersion, updatesResponse.Revision,
								updatesResponse.AvailableChannels.Select(channel => channel.ToEnum<ContractType>()).ToList(),
								updatesResponse.EbicsServers.Ensure().Select(server => server.ToEbicsServer()).ToList(),
								updatesResponse.ClxServers.Ensure(),
								updatesResponse.EBankingPlatform);
						bankEngine.SetBank(this.Command.UserConfig, updatedBank);

						// Accounts are changed only when the new platform URL is non-blank and
						// differs from the old one.
						if (!string.IsNullOrWhiteSpace(updatedBank.EBankingPlatform?.Url))
						{
							if (updatedBank.EBankingPlatform?.Url != bank.EBankingPlatform?.Url)
							{
								foreach (var account in ibanAccounts.Where(account => account.BankId == bank.Identification))
								{
									// An account keeps a custom URL. With an old bank URL A and a
									// new URL B, an account URL that is empty or equal to A
									// becomes B, while an account URL C is left as is.
									if (!string.IsNullOrWhiteSpace(account.EBankingUrl))
									{
										if (account.EBankingUrl != (bank.EBankingPlatform?.Url ?? ""))
										{
											continue;
										}
									}

									// Every other field is passed back unchanged; the as casts
									// turn any plan that is not an IIbanAccountingPlan into null.
									ibanAccountEngine.ModifyIbanAccount(
										this.Command.UserConfig,
										account.Identification,
										account.Title,
										account.Description,
										account.BankBranch,
										account.Currency,
										account.Party,
										account.OwnerName,
										account.OwnerAddress,
										account.ImportPath,
										account.GenerationOptions,
										account.AccountingOptions,
										account.AccountingPlans.Select(plan => plan as IIbanAccountingPlan),
										account.DefaultAccountingPlan as IIbanAccountingPlan,
										updatedBank.EBankingPlatform?.Url,
										account.DownloadsPath,
										account.Validation);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// A failure for one bank is logged and the loop moves on to the next bank.
					this.Logger.WriteLine(this.Command.UserConfig, "Error updating bank {0}", bank.Institution?.Name);
					this.Logger.WriteLine(this.Command.UserConfig, ex);
				}
			}
		}
	}
}
