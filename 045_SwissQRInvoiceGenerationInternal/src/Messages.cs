/*
 * Holds the localized label texts for a bill. They are deserialized from embedded JSON resources
 * named by lowercased locale and cached in a static dictionary. The lookup and the insert take the
 * lock separately, so two threads missing at once each deserialize and the later write stays. Any
 * failure during loading or parsing surfaces as a ServerException.
 */
namespace SwissQRInvoice.Generation.Internal
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using SwissQRInvoice.Model;

	internal sealed class Messages
	{
		/// <summary>
		/// Shared by all callers; every read and write happens inside lock (Cache).
		/// </summary>
		private static readonly Dictionary<string, Messages> Cache = new Dictionary<string, Messages>();

		/// <summary>
		/// Defaults of "" remain for any property the JSON resource leaves out, so labels are never
		/// null after loading.
		/// </summary>
		public Messages()
		{
			this.PaymentTitle = "";
			this.Amount = "";
			this.Currency = "";
			this.Creditor = "";
			this.UltimateCreditor = "";
			this.UltimateDebtor = "";
			this.UltimateDebtorManual = "";
			this.Reference = "";
			this.ReceiptTitle = "";
			this.AdditionalInformation = "";
			this.ReceiptTitle = "";
			this.AcceptancePoint = "";
			this.InFavorOf = "";
			this.DontUseForPayment = "";
		}

		public string PaymentTitle { get; set; }

		public string Amount { get; set; }

		public string Currency { get; set; }

		public string Creditor { get; set; }

		public string UltimateCreditor { get; set; }

		public string UltimateDebtor { get; set; }

		public string UltimateDebtorManual { get; set; }

		public string Reference { get; set; }

		public string AdditionalInformation { get; set; }

		public string ReceiptTitle { get; set; }

		public string AcceptancePoint { get; set; }

		public string InFavorOf { get; set; }

		public string DontUseForPayment { get; set; }

		public static Messages GetMessages(string locale)
		{
			// Lowercasing makes "de-CH" and "de-ch" share one cache entry and one resource name. A
			// null locale throws here, before the try block, so it is not wrapped in a
			// ServerException.
			locale = locale.ToLowerInvariant();
			lock (Cache)
			{
				if (Cache.TryGetValue(locale, out var messages))
				{
					return messages;
				}
			}

			try
			{

				var messages = JsonConvert.DeserializeObject<Messages>(Resources.GetString(GetResourceKey(locale)));
				lock (Cache)
				{
					Cache[locale] = messages;
				}
				return messages;
			}
			catch (Exception ex)
			{
				// A missing resource and malformed JSON both end up here under the same
				// "InvalidLocale" code.
				throw new ServerException("Could not find locale", "InvalidLocale", locale, ex);
			}
		}

		private static string GetResourceKey(string locale)
		{
			return "Messages." + locale + ".json";
		}
	}
}
