/*
 * Implements IPaymentGuesser by delegating to the payment-type, bank-code-type and country
 * extension methods, and adds a rule for the batch-booking and advice-mode pair. Each method
 * returns a new or adjusted value rather than changing its input. The config parameter passes into
 * the bank-code guess, where it is used for logging.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Payment
{
    internal sealed class PaymentGuesser
			: IPaymentGuesser
	{
		/// <summary>
		/// Allowed pairs: without batch booking only NoAdvice or SingleAdvice; with batch booking
		/// anything except SingleAdvice.
		/// </summary>
		private readonly IEnumerable<Tuple<bool, AdviceMode>> ConsistentBatchBookingAdviceModeCombinations = new List<Tuple<bool, AdviceMode>>
		{
			new Tuple<bool, AdviceMode>(false, AdviceMode.NoAdvice),
			new Tuple<bool, AdviceMode>(false, AdviceMode.SingleAdvice),
			new Tuple<bool, AdviceMode>(true, AdviceMode.NoAdvice),
			new Tuple<bool, AdviceMode>(true, AdviceMode.CollectiveAdviceWithDetails),
			new Tuple<bool, AdviceMode>(true, AdviceMode.CollectiveAdviceWithNoDetails),

		};

		/// <summary>
		/// Delegates to TypeGuessExtensions.GuessType; config is not passed on.
		/// </summary>
		public PaymentType GuessType(IUserConfig config, IAtomicPayment payment)
		{
			return payment.GuessType();
		}

		/// <summary>
		/// Passes through to GuessBankCodeType, which leaves the institution as it is unless a bank
		/// code is present and its type is blank.
		/// </summary>
		public IFinancialInstitution WithGuessedBankCodeType(IUserConfig config, IFinancialInstitution institution, string iban, PaymentType? paymentType)
		{
			return institution.GuessBankCodeType(config, iban, paymentType);
		}

		/// <summary>
		/// Keeps an allowed pair unchanged. Otherwise it keeps batchBooking and replaces only the
		/// advice mode. Examples: (false, CollectiveAdviceWithDetails) gives (false, SingleAdvice),
		/// and (true, SingleAdvice, salary) gives (true, CollectiveAdviceWithNoDetails).
		/// </summary>
		public Tuple<bool, AdviceMode> GuessConsistentBatchBookingAdviceMode(bool batchBooking, AdviceMode adviceMode, bool isSalary)
		{
			if (ConsistentBatchBookingAdviceModeCombinations.Any(combination => combination.Item1 == batchBooking && combination.Item2 == adviceMode))
			{
				return new Tuple<bool, AdviceMode>(batchBooking, adviceMode);
			}
			else if (batchBooking)
			{
				// With batch booking, salary payments get CollectiveAdviceWithNoDetails and others get
				// CollectiveAdviceWithDetails.
				return new Tuple<bool, AdviceMode>(true, isSalary ? AdviceMode.CollectiveAdviceWithNoDetails : AdviceMode.CollectiveAdviceWithDetails);
			}
			else
			{
				return new Tuple<bool, AdviceMode>(false, AdviceMode.SingleAdvice);
			}
		}

		/// <summary>
		/// Builds a new party in which only the address country is replaced by the guess. Other
		/// address fields, the account and the institution are carried over. A party with a null
		/// address still gets an address object, with null fields apart from the guessed country.
		/// </summary>
		public IParty WithGuessedCountry(IUserConfig config, IParty party)
		{
			if (party != null)
			{
				var factory = InterfaceProvider.Provide<IPartyFactory>();
				var addressFactory = InterfaceProvider.Provide<IAddressFactory>();

				return factory.Create(
					party.Name,
					addressFactory.Create(
						party.Address?.StreetName,
						party.Address?.BuildingNumber,
						party.Address?.Postcode,
						party.Address?.TownName,
						party.GuessCountry(),
						party.Address?.PostalBox,
						party.Address?.Unstructured
					),
					party.Account,
					party.FinancialInstitution
				);

			}

			// A null party is returned as null.
			return party;
		}
	}
}
