/*
 * Parses query JSON into concrete query objects through QueryConverter, with IContext bound to
 * Context, and writes queries back with default Json.NET settings.
 */
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Json;
using Newtonsoft.Json;

namespace Quanotra.Banking.Api.Implementation.Queries
{
	internal sealed class QueryFactory : IQueryFactory, IJsonSerializable<IQuery>
	{
		private readonly JsonSerializerSettings DeserializationSettings;

		public QueryFactory()
		{
			// Json.NET uses the first converter that accepts a type, so QueryConverter handles
			// IQuery before the later IQuery converter is consulted.
			DeserializationSettings = new()
			{
				Converters = new JsonConverter[]
				{
					new QueryConverter(),
					new InterfaceConverter<IQuery, Query>(),
					new InterfaceConverter<IContext, Context>(),
				}
			};
		}

		public IQuery CreateFromJson(string queryJson)
		{
			return JsonConvert.DeserializeObject<IQuery>(queryJson, DeserializationSettings);
		}

		public string ExportToJson(IQuery query)
		{
			return JsonConvert.SerializeObject(query);
		}
	}
}
