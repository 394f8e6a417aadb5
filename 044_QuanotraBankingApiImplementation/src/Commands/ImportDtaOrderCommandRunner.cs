/*
 * Imports a DTA file as a new, committed order. Run first rejects an account id that does not
 * exist, then parses the file into a key and payments, rejects payments whose ids already exist,
 * validates and creates them, and creates the order. The order takes the command's account id or,
 * failing that, the account found from the parsed key. It gets the raw DTA file attached, receives
 * the payment ids and is committed last, so the payments already exist when they are added.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Dta;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Payment;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	internal class ImportDtaOrderCommandRunner : CommandRunner<ImportDtaOrderCommand>
	{
		public override void Run()
		{
			// A null account id skips this check and lets the account come from the DTA file
			// instead.
			if(this.Command.IbanAccountId != null && !this.AccountExists(this.Command.IbanAccountId.Value))
			{
				throw new AccountException("Banking account does not exist");
			}

			var dataTransmissionResult = this.CreatePayments();
			var dtaKey = dataTransmissionResult.Item1;
			var payments = dataTransmissionResult.Item2;

			this.CreateOrder(payments, dtaKey);
			this.AddPayments(payments.Select(p => p.Identification));
		}

		private System.Tuple<string, IEnumerable<IAtomicPayment>> CreatePayments()
		{
			var paymentEngine = EngineProvider.Get<IPaymentEngine>();
			var dataTransmissionResult = InterfaceProvider.Provide<IDtaParser>().Parse(this.Command.UserConfig, this.Command.DtaFile);

			var dtaKey = dataTransmissionResult.Item1;
			var payments = dataTransmissionResult.Item2;
			// The check is lazy: it runs while the sequence is enumerated by the ToArray below, so
			// a duplicate id throws before any payment is created.
			payments = this.CheckPaymentsDoNotExist(payments);

			// The filter always returns true, so every parsed payment is kept for validation.
			var paymentsArray = payments.AddTypeAndValidate(this.Command.UserConfig, DispatchEvent, payment => true).ToArray();

			paymentEngine.CreatePayments(this.Command.UserConfig, paymentsArray);

			return new System.Tuple<string, IEnumerable<IAtomicPayment>>(dtaKey, paymentsArray);
		}

		private void CreateOrder(IEnumerable<IAtomicPayment> payments, string iban)
		{
			var bankAccountEngine = EngineProvider.Get<IBankAccountEngine>();
			var orderEngine = EngineProvider.Get<IOrderEngine>();
			var rawPaymentFileEngine = EngineProvider.Get<IRawPaymentFileEngine>();

			var ibanAccountId = bankAccountEngine.GetAccountIdFromIban(this.Command.UserConfig, iban);

			// If both the command and the parsed key name an account, they must be the same; if
			// only one does, that one is used, preferring the command's.
			if(ibanAccountId != null && this.Command.IbanAccountId != null && ibanAccountId != this.Command.IbanAccountId)
			{
				throw new DtaException("Specified and found from ibans accounts are different", DtaException.Errors.AccountMismatch, null);
			}

			orderEngine
				.CreateOrder(
					this.Command.UserConfig,
					this.Command.OrderId,
					this.Command.IbanAccountId ?? ibanAccountId,
					"-",
					"",
					this.Command.IsSalary,
					this.Command.BatchBooking,
					this.Command.AdviceMode,
					true);

			rawPaymentFileEngine.SetRawFile(this.Command.UserConfig, this.Command.OrderId, this.Command.DtaFile);
		}

		private void AddPayments(IEnumerable<string> payments)
		{
			var orderEngine = EngineProvider.Get<IOrderEngine>();
			var paymentIdsArray = payments.ToArray();

			orderEngine
				.AddPayments(
					this.Command.UserConfig,
					this.Command.OrderId,
					paymentIdsArray);

			// The commit comes after the payments are attached, so the committed order includes
			// them.
			orderEngine
				.CommitOrder(
					this.Command.UserConfig,
					this.Command.OrderId);
		}

		private IEnumerable<IAtomicPayment> CheckPaymentsDoNotExist(IEnumerable<IAtomicPayment> payments)
		{
			var paymentEngine = EngineProvider.Get<IPaymentEngine>();

			foreach(var payment in payments)
			{
				if(paymentEngine.PaymentExists(this.Command.UserConfig, payment.Identification))
				{
					throw new DtaException("A payment having the same ID already exists and is not archived");
				}

				yield return payment;
			}
		}

		private bool AccountExists(System.Guid accountId)
		{
			var bankAccountEngine = EngineProvider.Get<IBankAccountEngine>();
			return bankAccountEngine.AccountExists(this.Command.UserConfig, accountId);
		}
	}
}
