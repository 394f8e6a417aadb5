/*
 * Turns JSON into ILoginSession objects for Newtonsoft.Json by reading the object's Type property
 * as a ContractType and choosing how to build the session from it. The PostFinanceEFinance and
 * EFinance types share one session class, while Ebics sessions go to their own factory. Only
 * reading is supported.
 */
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Implementation.Ebics;
using Quanotra.Banking.Transmission.Implementation.PostFinance;
using Quanotra.Banking.Transmission.Login;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;

namespace Quanotra.Banking.Transmission.Implementation.Login
{
	internal sealed class LoginSessionConverter : JsonConverter
	{
		public override bool CanConvert(System.Type objectType)
		{
			return objectType == typeof (ILoginSession);
		}

		public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			var jsonObject   = JObject.Load(reader);
			var typeString   = (string)jsonObject["Type"];
			var type         = typeString.ToEnum<ContractType> ();

			switch (type)
			{
				case ContractType.PostFinanceEFinance:
				case ContractType.EFinance:
					// CanConvert accepts only the interface, so filling the concrete class with
					// this serializer does not loop back here.
					return jsonObject.ToObject<EFinanceLoginSession>(serializer);
				
				case ContractType.Ebics:
					// The loaded object is turned back into text so that EbicsLoginSessionFactory
					// can parse it with its own CreateFromJson instead of this serializer.
					var session = jsonObject.ToString();
					return new EbicsLoginSessionFactory ().CreateFromJson (session);

				// Contract types other than PostFinanceEFinance, EFinance and Ebics cannot be restored and throw
				// here.
				default:
					throw new ArgumentException ($"Contract type {type} not supported");
			}
		}

		public override bool CanWrite => false;

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
	}
}
