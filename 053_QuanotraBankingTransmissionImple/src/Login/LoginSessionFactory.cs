/*
 * Restores login sessions from JSON through settings that register LoginSessionConverter, and
 * exports them with default settings. The settings object is built once in the constructor and
 * shared by every CreateFromJson call.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Transmission.Login;

using Newtonsoft.Json;

using System.Globalization;

namespace Quanotra.Banking.Transmission.Implementation.Login
{
	internal class LoginSessionFactory : ILoginSessionFactory, IJsonSerializable<ILoginSession>
	{

		public LoginSessionFactory()
		{
			this.DeserializationSettings = new JsonSerializerSettings
			{
				Converters = new JsonConverter[]
				{
					new LoginSessionConverter()
				},
				Culture = CultureInfo.InvariantCulture
			};

		}


		public ILoginSession CreateFromJson(string loginSessionJson)
		{
			return JsonConvert.DeserializeObject<ILoginSession>(loginSessionJson, this.DeserializationSettings);
		}

		public string ExportToJson(ILoginSession loginSession)
		{
			// Not given DeserializationSettings. Output restores through CreateFromJson only when
			// its Type is one the converter handles.
			return JsonConvert.SerializeObject(loginSession);
		}


		private readonly JsonSerializerSettings DeserializationSettings;
	}
}
