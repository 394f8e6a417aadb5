/*
 * Keeps stored BVR notifications consistent with the client's BVR accounts. First, CompleteBvrs
 * rewrites the client BVR number of notifications that carry the target QR-IBAN but a different
 * number, regenerating and storing their V11 line. Then UpdateBvrsValidation validates each
 * notification against the best-matching account and stores the report only when it differs from
 * the one already held. Both public entry points run these two steps in that order: one starts
 * from notification ids, grouped by number and QR-IBAN, and the other from a given number and
 * QR-IBAN pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Bvr;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Engine.Bvr;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Bvr;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
	/// <summary>
	/// Utility class to interact with BVRs informations.
	/// </summary>
	internal class BvrsHelper
	{
		#region Structors
		
		public static BvrsHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new BvrsHelper();
				}
				return instance;
			}
		}

		private BvrsHelper()
		{ }
		#endregion

		#region Public Methods

		public void CompleteAndUpdateBvrsValidation(ProcessingContext context, IEnumerable<string> bvrsIds)
		{
			var bvrValidator = InterfaceProvider.Provide<IBvrValidator>();
			var bvrEngine = context.Provider.Get<IBvrEngine>();
			var accountEngine = context.Provider.Get<IBankAccountEngine>();

			// Grouping by the (ClientBvrNumber, ClientQrIban) pair means accounts are looked up
			// once per distinct pair, not once per notification.
			foreach (var group in bvrEngine.GetBvrs(context.Config, bvrsIds.ToArray()).GroupBy(bvr => Tuple.Create(bvr.ClientBvrNumber, bvr.ClientQrIban)))
			{
				var bvrNumber = group.Key.Item1;
				var qrIban = group.Key.Item2;
				var accounts = accountEngine.GetBvrAccountsFromBvrNumberOrQrIban(context.Config, bvrNumber, qrIban);
				// Takes the BVR number of the single account whose QR-IBAN matches the group's;
				// SingleOrDefault throws if several accounts match. With a blank QR-IBAN or no
				// match, the group's own number is kept.
				var completeBvrNumber = accounts.SingleOrDefault(account => !string.IsNullOrWhiteSpace(qrIban) && account.QrIban == qrIban)?.BvrNumber;
				var bvrsToUpdateValidation = CompleteBvrs(context, group, completeBvrNumber ?? bvrNumber, qrIban);
				UpdateBvrsValidation(context, accounts, bvrsToUpdateValidation);
			}
		}

		/// <summary>
		/// Unlike the id-based overload, the given bvrNumber is used as the target number without
		/// looking up the matching account's number.
		/// </summary>
		public void CompleteAndUpdateBvrsValidation(ProcessingContext context, string bvrNumber, string qrIban)
		{
			var bvrEngine = context.Provider.Get<IBvrEngine>();
			var accountEngine = context.Provider.Get<IBankAccountEngine>();

			var accounts = accountEngine.GetBvrAccountsFromBvrNumberOrQrIban(context.Config, bvrNumber, qrIban);
			var infos = bvrEngine.GetBvrsFromClientNumberOrQrIban(context.Config, bvrNumber, qrIban);
			var bvrsToUpdateValidation = CompleteBvrs(context, infos, bvrNumber, qrIban);
			UpdateBvrsValidation(context, accounts, bvrsToUpdateValidation);
		}

		/// <summary>
		/// Example: with qrIban "Q" and bvrNumber "B", a notification holding QR-IBAN "Q" and
		/// number "A" is rebuilt with "B", stored, and returned in its place. ToList runs the
		/// updates once, here, instead of again each time the result is enumerated.
		/// </summary>
		private IEnumerable<IBvrNotification> CompleteBvrs(ProcessingContext context, IEnumerable<IBvrNotification> bvrs, string bvrNumber, string qrIban)
		{
			var bvrParser = InterfaceProvider.Provide<IBvrParser>();
			var bvrEngine = context.Provider.Get<IBvrEngine>();

			// For all BVR with the same qr-Iban but a not matching number, we complete the BVR number
			return bvrs.Select(bvr =>
			{
				if (!string.IsNullOrWhiteSpace(qrIban) && qrIban == bvr.ClientQrIban && bvr.ClientBvrNumber != bvrNumber)
				{
					var bvrToStore = bvrParser.GenerateV11Line(context.Config, bvr.WithBvrNumber(bvrNumber));
					bvrEngine.UpdateBvr(context.Config, bvr.Identification, bvrToStore.ClientBvrNumber, bvrToStore.Creditor, bvrToStore.V11Line);
					return bvrToStore;
				}
				return bvr;
			}).ToList();
		}

		/// <summary>
		/// Each notification is validated against one account, chosen in this order: one whose
		/// QR-IBAN matches, then one whose reference prefix matches, then the first account, or
		/// null when there are no accounts.
		/// </summary>
		private void UpdateBvrsValidation(ProcessingContext context, IEnumerable<IBvrAccount> accounts, IEnumerable<IBvrNotification> bvrs)
		{
			var bvrValidator = InterfaceProvider.Provide<IBvrValidator>();
			var bvrEngine = context.Provider.Get<IBvrEngine>();

			foreach (var bvr in bvrs)
			{
				var prefix = ExtractPrefix(bvr.BvrReferenceNumber);

				// Search for an account with the Iban
				var bvrAccounts = accounts
					.Where(bvrAccount => !string.IsNullOrWhiteSpace(bvr.ClientQrIban) && bvrAccount.QrIban == bvr.ClientQrIban);

				// Or search for an account with the prefix
				var bvrAccountsFromPrefix = accounts.Where(bvrAccount => bvrAccount.ReferenceFormat.Prefix == prefix);

				var bestAccount = bvrAccounts.FirstOrDefault()
				                  ?? bvrAccountsFromPrefix.FirstOrDefault()
				                  ?? accounts.FirstOrDefault();

				var validationReport = bvrValidator.Validate(context.Config, bvr, bestAccount);

				// The engine is only called when the new report differs, which avoids rewriting
				// unchanged validations.
				if (!validationReport.IsEqual(bvr.Validation))
				{
					bvrEngine.ValidateBvr(context.Config, bvr.Identification, validationReport);
				}
			}
		}

		/// <summary>
		/// Returns the first six characters of the canonical reference, e.g. "123456789" gives
		/// "123456". A blank reference or one shorter than six gives "".
		/// </summary>
		public string ExtractPrefix(string bvrReferenceNumber)
		{
			var finance = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateReferenceNumberUtils();
			var canonical = finance.Canonicalize(bvrReferenceNumber);

			if (string.IsNullOrWhiteSpace(canonical) || canonical.Length < 6)
			{
				return "";
			}

			return canonical.Substring(0, 6);
		}

		#endregion

		private static BvrsHelper instance;
	}
}
