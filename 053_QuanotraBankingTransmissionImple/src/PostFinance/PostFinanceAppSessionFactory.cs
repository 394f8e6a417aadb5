/*
 * Converts PostFinanceAppSession to and from JSON with Json.NET. The getter-only properties are
 * filled through the constructor, so the parameter names key and temporarySessionId must keep
 * matching the JSON property names.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Transmission.PostFinance;
using Newtonsoft.Json;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    internal class PostFinanceAppSessionFactory : IPostFinanceAppSessionFactory, IJsonSerializable<IPostFinanceAppSession>
    {
        public IPostFinanceAppSession CreateFromJson(string keyJson)
        {
            return JsonConvert.DeserializeObject<PostFinanceAppSession>(keyJson);
        }

        public string ExportToJson(IPostFinanceAppSession key)
        {
            return JsonConvert.SerializeObject(key);
        }
    }
}
