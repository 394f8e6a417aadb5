/*
 * Turns JSON into ILoginCredentials objects for Newtonsoft.Json. It loads the whole object, reads
 * its Type property as a ContractType and picks the concrete class to fill from that. It only
 * reads, because CanWrite is false and writing falls back to default serialization.
 */
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Implementation.PostFinance;
using Quanotra.Banking.Transmission.Login;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;

namespace Quanotra.Banking.Transmission.Implementation.Login
{
	internal sealed class LoginCredentialsConverter : JsonConverter
	{
		public override bool CanConvert(System.Type objectType)
		{
			return objectType == typeof (ILoginCredentials);
		}

		public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			var jsonObject = JObject.Load(reader);
			var typeString = (string) jsonObject["Type"];
			var type       = typeString.ToEnum<ContractType> ();

			if (type == ContractType.PostFinanceEFinance)
			{
				// CanConvert matches only the interface type, so filling the concrete class with
				// the same serializer does not re-enter this converter.
				return jsonObject.ToObject<EFinanceLoginCredentials> (serializer);
			}

			throw new ArgumentException($"Contract type {type} not supported");
		}

		public override bool CanWrite => false;

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException ();
	}
}
