/*
 * Looks up bank information on a remote pay server with blocking HTTP GET requests. It can find
 * the bank behind an IBAN, fetch bank updates for a code and format version, or find an IBAN from
 * an account number and BIC. Each request method gets its network client, JSON factory and finance
 * utilities from InterfaceProvider at call time, then checks or canonicalizes its input and
 * appends it to a base URL that is read once in the private constructor. A non-OK HTTP status
 * becomes a NetworkException. The two IBAN lookups also check the parsed response's own status
 * code and require a bank or branch name, returning null otherwise.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Net;

using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Base.Network;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Engine.Account;
using Quanotra.Banking.Model.Pay;
using Quanotra.Banking.Model.Pay.Factories;
using Quanotra.Banking.Storage;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
	/// <summary>
	/// Utility class to interact with bank informations.
	/// </summary>
	internal class BankHelper
	{
		/// <summary>
		/// Sent as the last path segment of the updates request, e.g. "{UpdatesUrl}{bc}/5",
		/// formatted with the invariant culture so the digits never depend on the current culture.
		/// </summary>
		public const int SupportedBankFormatVersion = 5;

		private static BankHelper instance;

		/// <summary>
		/// Request paths are concatenated directly onto these base URLs with no separator added, so
		/// a configured value must end with a slash, as the defaults do.
		/// </summary>
		private readonly string IbanUrl;
		private readonly string UpdatesUrl;

		#region Structors
		
		/// <summary>
		/// The shared instance is created on first access and reused afterwards, so the configured
		/// URLs are read only once.
		/// </summary>
		public static BankHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new BankHelper();
				}
				return instance;
			}
		}

		private BankHelper()
		{
			var config = InterfaceProvider.Provide<IConfiguration>();
			// When EnsureNull yields null for the configured value, the built-in default URL is
			// used instead.
			IbanUrl = config.GetString("BankHelperIbanUrl").EnsureNull()
					  ?? "https://pay.example/pay/v1/bank-info/iban/";
			UpdatesUrl = config.GetString("BankHelperUpdatesUrl").EnsureNull()
						 ?? "https://pay.example/pay/v1/bank-info/updates/";
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Throws AccountException before any network call when the IBAN is invalid. Returns null
		/// when the server answers OK but its payload status or bank names are not accepted.
		/// </summary>
		public IIbanResponse SendBankFromIbanRequest(string iban, CancellationToken token)
		{
			var networkClient = InterfaceProvider.Provide<INetworkClient>();
			var factory = InterfaceProvider.Provide<IIbanResponseFactory>();
			var finance = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils();

			// Check if iban is valid
			if (!finance.IsValid(iban))
			{
				throw new AccountException("Iban is invalid", AccountException.Errors.InvalidIban);
			}

			var cleanIban = finance.Canonicalize(iban);

			// RunSync blocks the calling thread until the request finishes. Item1 holds the HTTP
			// status and Item2 the response body, which is also put in the error message.
			var result = networkClient.SendGetRequestAsync(IbanUrl + cleanIban, token).RunSync();
			var httpStatus = result.Item1;

			if (httpStatus != HttpStatusCode.OK)
			{
				throw new NetworkException(
					$"Pay server sent http status code {httpStatus} and message {result.Item2}",
					NetworkException.Errors.PayServerInternalError);
			}

			var obj = factory.CreateFromJson(result.Item2);
			// Accepted payload statuses are 100 to 199 plus 201 and 202. For example, 150 with
			// only a branch name is returned, 201 with a main bank name is returned, and 200
			// returns null because neither check covers it.
			if ((IsStatusCodeValid(obj.StatusCode) || IsStatusCodeWarning(obj.StatusCode))
			    && (!string.IsNullOrWhiteSpace(obj.MainBank?.Name) || !string.IsNullOrWhiteSpace(obj.BankBranch?.Name)))
			{
				return obj;
			}

			return null;
		}

		/// <summary>
		/// bc is appended unchecked. Unlike an HTTP failure, which throws, a body the factory
		/// cannot parse gives null.
		/// </summary>
		public IUpdatesResponse SendBankUpdatesRequest(string bc, CancellationToken token)
		{
			var networkClient = InterfaceProvider.Provide<INetworkClient>();
			var factory = InterfaceProvider.Provide<IUpdatesResponseFactory>();

			var result = networkClient.SendGetRequestAsync(UpdatesUrl + bc + "/" + SupportedBankFormatVersion.ToString(CultureInfo.InvariantCulture), token).RunSync();
			var httpStatus = result.Item1;

			if (httpStatus != HttpStatusCode.OK)
			{
				throw new NetworkException(
					$"Pay server sent http status code {httpStatus} and message {result.Item2}",
					NetworkException.Errors.PayServerInternalError);
			}

			try
			{
				return factory.CreateFromJson(result.Item2);
			}
			catch(Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Returns null without any network call when the account number is blank or the BIC is
		/// invalid. The request path is "{IbanUrl}{bankAccount}/{cleanBic}", and only the Iban of
		/// an accepted response is returned.
		/// </summary>
		public string SendIbanFromBankAccountRequest(string bankAccount, string bic, CancellationToken token)
		{
			var networkClient = InterfaceProvider.Provide<INetworkClient>();
			var factory = InterfaceProvider.Provide<IIbanResponseFactory>();
			var finance = InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateBicUtils();

			if (string.IsNullOrWhiteSpace(bankAccount) || !finance.IsValid(bic))
			{
				return null;
			}
			var cleanBic = finance.Canonicalize(bic);

			var result = networkClient.SendGetRequestAsync($"{IbanUrl}{bankAccount}/{cleanBic}", token).RunSync();
			var httpStatus = result.Item1;

			if (httpStatus != HttpStatusCode.OK)
			{
				throw new NetworkException(
					$"Pay server sent http status code {httpStatus} and message {result.Item2}",
					NetworkException.Errors.PayServerInternalError);
			}

			var obj = factory.CreateFromJson(result.Item2);
			if ((IsStatusCodeValid(obj.StatusCode) || IsStatusCodeWarning(obj.StatusCode))
				&& (!string.IsNullOrWhiteSpace(obj.MainBank?.Name) || !string.IsNullOrWhiteSpace(obj.BankBranch?.Name)))
			{
				return obj.Iban;
			}
			return null;
		}

		#endregion

		#region Private Methods

		private bool IsStatusCodeValid(int statusCode)
		{
			// Half-open range: 100 counts as valid, 200 does not.
			return statusCode >= 100 && statusCode < 200;
		}

		private bool IsStatusCodeWarning(int statusCode)
		{
			// Only the exact values 201 and 202 count as warnings.
			if (statusCode == 201 || statusCode == 202)
			{
				return true;
			}
			return false;
		}

		#endregion
	}
}
