/*
 * Creates or updates an IBAN account from the command and keeps its six service transmission
 * contracts in step. For a new account, the bank is looked up from the IBAN through the
 * payservice, stored locally if absent, and attached to the account. If creation or the later
 * steps fail, a bank cleanup is attempted before the exception propagates. For an existing
 * account, contracts are updated first; then the account is revalidated and modified, statements
 * are refreshed and its pending payments revalidated. A piece number counter in the shared context
 * is saved once either path finishes without an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Notification.Factories;
using Quanotra.Banking.Model.Pay;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Business.Payment;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class SetIbanAccountCommandRunner : CommandRunner<SetIbanAccountCommand>
	{
		public override void Run()
		{
			var counter = new PieceNumberCounter(Command.UserConfig, Settings);
			var context = NewProcessingContext().WithPieceCounter(counter);

			var engine = EngineProvider.Get<IBankAccountEngine>();
			if (!engine.AccountExists(this.Command.UserConfig, this.Command.Account.Identification))
			{
				NewIbanAccount(context);
			}

			else
			{
				ModifyIbanAccount(context);
			}

			counter.Save();
		}

		private void NewIbanAccount(ProcessingContext context)
		{
			var engine = EngineProvider.Get<IBankAccountEngine>();

			// bankId is null when the payservice gave no bank. The URL can be null when the bank
			// has no e-banking platform, hence the fallback to an empty string below.
			var (bankId, ebankingUrl, financialInstitution) = RequestAndPersistBank();

			// The validated account also gets the e-banking URL and custom generation options
			// built from the context and the IsSalary flag.
			var newAccount =
				(this.Command.Account
					.WithCanonicalization()
					.WithBank(bankId, financialInstitution.WithCanonicalization())
					.WithNewDefaultAccountingPlan()
					.WithAccountingPlansFromTemplates(this.Command.UserConfig, EngineProvider) 
					.WithGeneratedParty()
					.Validate(context)
					as IIbanAccount)
				.WithEBankingUrl(ebankingUrl ?? "").WithCustomGenerationOptions(context, this.Command.IsSalary.ToValue());

			// Creation, contract updates and statement refresh share one try, so a failure in any
			// of them triggers the bank cleanup below.
			try
			{
				engine.CreateAccount(this.Command.UserConfig, newAccount);
				UpdateTransmissionContracts(context);
				ReconciliationHelper.Instance.UpdateStatements(context);
			}
			catch (Exception)
			{
				// bankId is set whenever the payservice returned a bank, whether that bank was
				// just stored or already present locally. The bare throw then rethrows the
				// original exception with its stack trace.
				if (bankId.HasValue)
				{
					BankingHelper.Instance.TryRemoveBank(context, bankId.Value);
				}

				throw;
			}
		}

		private void ModifyIbanAccount(ProcessingContext context)
		{
			var engine = EngineProvider.Get<IBankAccountEngine>();
			var paymentEngine = EngineProvider.Get<IPaymentEngine>();
			var previousAccount = this.Command.Account as IIbanAccount;

			// Contracts are updated before validation and the engine call, so they are already
			// changed if either of those throws.
			UpdateTransmissionContracts(context);
			
			// The bank id is kept from the command's account; only the bank code type of its
			// branch is guessed again from the IBAN.
			var account = previousAccount.WithCanonicalization()
				.WithBank(previousAccount.BankId, PaymentsExtensions.GuessBankCodeType(previousAccount.BankBranch.WithCanonicalization(), this.Command.UserConfig, previousAccount.Iban))
				.WithGeneratedParty()
				.Validate(context)
				as IIbanAccount;

			engine.ModifyIbanAccount(this.Command.UserConfig, account.Identification, account.Title, account.Description,
								account.BankBranch, account.Currency, account.Party,
								account.OwnerName, account.OwnerAddress, account.ImportPath,
								account.GenerationOptions, account.AccountingOptions, account.AccountingPlans.Select(plan => plan as IIbanAccountingPlan), account.DefaultAccountingPlan as IIbanAccountingPlan,
								account.EBankingUrl, account.DownloadsPath, account.Validation);

			ReconciliationHelper.Instance.UpdateStatements(context);
			// Pending payments tied to this account are completed and revalidated after statements
			// are refreshed.
			paymentEngine.GetPendingPaymentsWithIbanAccountId(this.Command.UserConfig, previousAccount.Identification).CompleteAndValidate(context);
		}

		/// <summary>
		/// Sends one update per service type, each with the matching contract id from the command:
		/// UploadPaymentOrders and five download services.
		/// </summary>
		private void UpdateTransmissionContracts(ProcessingContext context)
		{
			BankingHelper.Instance.UpdateServiceTransmissionContracts(context, this.Command.Account.Identification, this.Command.UploadPaymentsContractId, ServiceType.UploadPaymentOrders);
			BankingHelper.Instance.UpdateServiceTransmissionContracts(context, this.Command.Account.Identification, this.Command.DownloadBvrsContractId, ServiceType.DownloadBvrs);
			BankingHelper.Instance.UpdateServiceTransmissionContracts(context, this.Command.Account.Identification, this.Command.DownloadStatusReportsContractId, ServiceType.DownloadStatusReports);
			BankingHelper.Instance.UpdateServiceTransmissionContracts(context, this.Command.Account.Identification, this.Command.DownloadNotificationsContractId, ServiceType.DownloadNotifications);
			BankingHelper.Instance.UpdateServiceTransmissionContracts(context, this.Command.Account.Identification, this.Command.DownloadStatementsContractId, ServiceType.DownloadStatements);
			BankingHelper.Instance.UpdateServiceTransmissionContracts(context, this.Command.Account.Identification, this.Command.DownloadEDocumentsContractId, ServiceType.DownloadEDocuments);
		}

		/// <summary>
		/// Request the details of the bank corresponding to the command's account to the payservice. Create the bank information in the local store if it is missing.
		/// </summary>
		/// <returns>The id of the bank in the local bank store, the EBanking platform URL and the financial institution. The id is null and the URL is empty if the bank could not be requested.</returns>
		private Tuple<Guid?, string, IFinancialInstitution> RequestAndPersistBank()
		{
			var engine = EngineProvider.Get<IBankEngine>();
			var (bank, financialInstitution) = RequestBank();

			if (bank is not null)
			{
				// A bank already known locally keeps its local id. Otherwise the fresh bank is
				// stored and its own Identification is returned.
				var localId = engine.GetBankIfExists(this.Command.UserConfig, bank);
				if (!localId.HasValue)
				{
					engine.SetBank(this.Command.UserConfig, bank);
					return new(bank.Identification, bank.EBankingPlatform?.Url, financialInstitution);
				}

				return new(localId.Value, bank.EBankingPlatform?.Url, financialInstitution);
			}

			// Without a payservice answer, no bank id and an empty URL are returned alongside the
			// empty default institution from RequestBank.
			return new(null, "", financialInstitution);
		}

		/// <summary>
		/// Request the details of the bank corresponding to the command's Iban to the payservice.
		/// </summary>
		/// <returns>The bank corresponding to the command's account and the financial institution of its branch.</returns>
		private Tuple<IBank, IFinancialInstitution> RequestBank()
		{
			var engine = EngineProvider.Get<IBankEngine>();
			var bankFactory = InterfaceProvider.Provide<IBankFactory>();
			var addressFactory = InterfaceProvider.Provide<IAddressFactory>();
			var financialInstitutionFactory = InterfaceProvider.Provide<IFinancialInstitutionFactory>();

			// A fresh Guid on every call becomes the identification of the bank built below.
			var bankId = Guid.NewGuid();
			var ibanAccount = this.Command.Account as IIbanAccount;

			var response = BankHelper.Instance.SendBankFromIbanRequest(ibanAccount.Iban, Token);

			if (response is not null)
			{
				var mainBank = response.MainBank;
				// When the response has no separate branch, the main bank serves as the branch, so
				// both institutions are built from the same data.
				var bankBranch = response.BankBranch ?? response.MainBank;

				var updates = BankHelper.Instance.SendBankUpdatesRequest(bankBranch.Iid, Token);
				if (updates is null)
				{
					// A missing updates answer is reported with the same unsupported-format error
					// as a wrong version.
					throw new NetworkException("Supported bank format version is 5 but is different from received. Please update your software.", NetworkException.Errors.PayServerUnsupportedBankFormatVersion);
				}

				// Only format version 5 is accepted. "5" passes, while "6" throws a
				// NetworkException quoting 6; a non-numeric value makes int.Parse throw a
				// FormatException instead.
				var requestFormatVersion = int.Parse(updates.FormatVersion, CultureInfo.InvariantCulture);
				if (requestFormatVersion != 5)
				{
					throw new NetworkException($"Supported bank format version is 5 but received {requestFormatVersion}. Please update your software.", NetworkException.Errors.PayServerUnsupportedBankFormatVersion);
				}

				// Missing channels yield an empty list rather than null; each channel string is
				// mapped to ContractType with ToEnum.
				var channels = updates.AvailableChannels is not null 
					? updates.AvailableChannels.Select(channel => channel.ToEnum<ContractType>()).ToList() 
					: new List<ContractType>();

				// Both institutions are built the same way from their address fields and Iid, with
				// the BIC filtered and the bank code type guessed from the command's IBAN.
				var mainInstitution = financialInstitutionFactory.CreateFromAll(mainBank.Name, addressFactory.CreateStructured(mainBank.Address?.Street, "", mainBank.Address?.Zip, mainBank.Address?.Town, mainBank.Address?.CountryCode, mainBank.Address?.POBox), "", mainBank.Iid)
					.WithBic(FilterBicIfInvalid(mainBank.Bic))
					.GuessBankCodeType(this.Command.UserConfig, ibanAccount.Iban);

				var branchInstitution = financialInstitutionFactory.CreateFromAll(bankBranch.Name, addressFactory.CreateStructured(bankBranch.Address?.Street, "", bankBranch.Address?.Zip, bankBranch.Address?.Town, bankBranch.Address?.CountryCode, bankBranch.Address?.POBox), "", bankBranch.Iid)
					.WithBic(FilterBicIfInvalid(bankBranch.Bic))
					.GuessBankCodeType(this.Command.UserConfig, ibanAccount.Iban);

				return new(bankFactory.Create(
						bankId,
						requestFormatVersion,
						updates.Revision,
						mainInstitution,
						channels,
						updates.EbicsServers.Ensure().Select(server => server.ToEbicsServer()).ToList(),
						updates.ClxServers.Ensure(),
						updates.EBankingPlatform),
					branchInstitution);
			}

			// Used when the payservice gave no response: an institution with every field empty,
			// and no bank.
			var defaultFi = financialInstitutionFactory.CreateFromAll("", addressFactory.CreateStructured("", "", "", "", "", ""), "", "");
			return new(null, defaultFi);
		}

		private string FilterBicIfInvalid(string bic)
		{
			// A BIC of eleven X characters becomes null; any other value, including null, is
			// returned unchanged.
			if (bic == "XXXXXXXXXXX")
			{
				return null;
			}

			return bic;
		}
	}
}
