/*
 * Holds a completion login made of a base URL, an expiry date and credentials. GetFullUri adds the
 * credential key and password as query parameters to the base URL. FromModel returns null when the
 * model has no completion block.
 */
using System;
using System.Collections.Generic;

using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public class LoginData
	{
		public LoginData(string baseUri, DateTime expiryDate, CredentialData credentialData)
		{
			this.url = baseUri;
			this.expiryDate = expiryDate;
			this.credentialData = credentialData;
		}

		public string Url
		{
			get
			{
				return this.url;
			}
		}

		public DateTime ExpiryDate
		{
			get
			{
				return this.expiryDate;
			}
		}

		public CredentialData CredentialData
		{
			get
			{
				return this.credentialData;
			}
		}


		/// <summary>
		/// new Uri throws UriFormatException when the stored URL is not an absolute URI. Encoding
		/// the parameters is left to AppendParametersToQueryString.
		/// </summary>
		public Uri GetFullUri()
		{
			var baseUri = new Uri(this.url);

			var parameters = new Dictionary<string, string>
			{
				{ "key", this.credentialData.Key },
				{ "password", this.credentialData.Password },
			};

			return baseUri.AppendParametersToQueryString(parameters);
		}


		public static LoginData FromModel(ICompletionLoginInformation source)
		{
			var completion = source.Completion;

			if (completion != null)
			{
				var credentials = source.Credentials;

				return new LoginData(completion.Url, completion.ExpiryDate, CredentialData.FromModel(credentials));
			}

			// Callers must expect null here; the credentials are not read in this case.
			return null;
		}


		private readonly string url;
		private readonly DateTime expiryDate;
		private readonly CredentialData credentialData;
	}
}
