using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Base.Json;
using Newtonsoft.Json;

namespace Quanotra.Banking.Api.Implementation.Queries
{
    internal sealed class QueryAbortFactory : IQueryAbortFactory
    {
        private readonly JsonSerializerSettings DeserializationSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryAbortFactory"/> class.
        /// </summary>
        public QueryAbortFactory()
        {
            // Maps the interfaces to their concrete types so that Json.NET can build an
            // IQueryAbort and its nested IContext; without these converters the interfaces could
            // not be instantiated.
            DeserializationSettings = new JsonSerializerSettings
            {
                Converters = new JsonConverter[]
                {
                    new InterfaceConverter<IQueryAbort,QueryAbort>(),
                    new InterfaceConverter<IContext, Context>()
                }
            };
        }

        /// <summary>
        /// Creates the instance of <see cref="IQueryAbort"/> from its json representation.
        /// </summary>
        /// <param name="queryAbortJson">The json representation.</param>
        /// <returns>The <see cref="IQueryAbort"/> instance.</returns>
        public IQueryAbort CreateFromJson(string queryAbortJson)
        {
            return JsonConvert.DeserializeObject<IQueryAbort>(queryAbortJson, DeserializationSettings);
        }

        /// <summary>
        /// Exports the <see cref="IQueryAbort"/> instance to a json representation.
        /// </summary>
        /// <param name="queryAbort">The <see cref="IQueryAbort"/> instance.</param>
        /// <returns>The json representation of the <see cref="IQueryAbort"/> instance.</returns>
        public string ExportToJson(IQueryAbort queryAbort)
        {
            // Serialization uses default settings; only deserialization needs the interface
            // converters.
            return JsonConvert.SerializeObject(queryAbort);
        }
    }
}
