/*
 * Read-only Json.NET converter that deserializes IQuery into the concrete query class named by the
 * JSON "Type" field.
 */
using Quanotra.Banking.Api.Implementation.Queries;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Base.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;

namespace Quanotra.Banking.Api.Implementation.Queries
{
	internal sealed class QueryConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(IQuery);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			JObject jObject = JObject.Load(reader);
			QueryType queryType = ((string)jObject["Type"]).ToEnum<QueryType>();
			// E.g. Type "Views" maps to ViewsQuery in Query's namespace; the whole object is then
			// bound to that class with the same serializer.
			Type typeQuery = Type.GetType(String.Format(CultureInfo.InvariantCulture, "{0}.{1}Query", typeof(Query).Namespace, queryType.ToString()));
			return jObject.ToObject(typeQuery, serializer);
		}

		/// <summary>
		/// Json.NET then never calls WriteJson for output.
		/// </summary>
		public override bool CanWrite { get { return false; } }

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}
	}
}
