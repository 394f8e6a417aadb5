/*
 * Holds a server base URI, an expiry date and credentials, and builds from them a login URI that
 * carries the credentials as query parameters.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	using Quanotra.Brirelio3.ToolBox;
	using System;
	using System.Collections.Generic;

	public class LoginData
	{
		public LoginData(string baseUri, DateTime expiryDate, CredentialData credentialData)
		{
			this.baseUri = baseUri;
			this.expiryDate = expiryDate;
			this.credentialData = credentialData;
		}

		public string BaseUri
		{
			get
			{
				return this.baseUri;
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
		/// Returns the base URI with added credentials.
		/// </summary>
		/// <returns>A URI that can be used for logging into the server.</returns>
		public Uri GetFullUri()
		{
			// new Uri throws UriFormatException when the stored text is not an absolute URI, so
			// bad base text fails here rather than at construction.
			var uri = new Uri(this.baseUri);
			var parameters = new Dictionary<string, string>
			{
				{ "key", this.credentialData.Key },
				{ "password", this.credentialData.Password },
			};
			// The key and the password are passed as parameters named key and password, and
			// AppendParametersToQueryString forms the final URI from them.
			return uri.AppendParametersToQueryString(parameters);
		}

		private readonly string baseUri;
		private readonly DateTime expiryDate;
		private readonly CredentialData credentialData;
	}
}
