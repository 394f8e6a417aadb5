/*
 * Converts mobile sessions to and from JSON with Json.NET, so the temporary id can be kept between
 * the two mobile login steps. The constructor parameter tempSessionId matches TempSessionId, which
 * lets deserialization fill the get-only property.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Transmission.PostFinance;

using Newtonsoft.Json;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    internal class PostFinanceMobileSessionFactory : IPostFinanceMobileSessionFactory, IJsonSerializable<IPostFinanceMobileSession>
    {
        public IPostFinanceMobileSession CreateFromJson(string sessionJson)
        {
            return JsonConvert.DeserializeObject<PostFinanceMobileSession>(sessionJson);
        }

        public string ExportToJson(IPostFinanceMobileSession session)
        {
            return JsonConvert.SerializeObject(session);
        }
    }
}
