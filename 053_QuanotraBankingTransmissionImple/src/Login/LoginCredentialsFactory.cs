/*
 * Creates login credentials either from their parts or from JSON, and writes them back to JSON.
 * Reading goes through settings that send ILoginCredentials to LoginCredentialsConverter, so the
 * JSON must carry a Type property that the converter can map to a class.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Implementation.PostFinance;
using Quanotra.Banking.Transmission.Login;

using Newtonsoft.Json;

using System.Globalization;

namespace Quanotra.Banking.Transmission.Implementation.Login
{
	internal class LoginCredentialsFactory : ILoginCredentialsFactory, IJsonSerializable<ILoginCredentials>
	{

		public LoginCredentialsFactory()
		{
			// Built once per factory and reused by every CreateFromJson call; the invariant
			// culture keeps parsing independent of the machine's regional settings.
			this.DeserializationSettings = new JsonSerializerSettings
			{
				Converters = new JsonConverter[]
				{
					new LoginCredentialsConverter()
				},
				Culture = CultureInfo.InvariantCulture,
			};

		}


		public ILoginCredentials CreateEFinanceCredentials(string eFinanceNumber, string userId, string password)
		{
			return new EFinanceLoginCredentials(eFinanceNumber, userId, password);
		}

		public ILoginCredentials CreatePostFinanceCredentials(string financeNumber, string userId, string password)
		{
			return new PostFinanceLoginCredentials(financeNumber, userId, password);
		}

		public ILoginCredentials CreateFromJson(string credentialsJson)
		{
			return JsonConvert.DeserializeObject<ILoginCredentials>(credentialsJson, this.DeserializationSettings);
		}

		public string ExportToJson(ILoginCredentials credentials)
		{
			// Writes with default settings, not DeserializationSettings. JSON from here reads back
			// through CreateFromJson only if its Type is one the converter accepts, which is
			// PostFinanceEFinance alone.
			return JsonConvert.SerializeObject(credentials);
		}


		private readonly JsonSerializerSettings DeserializationSettings;
	}
}
