/*
 * Converts login challenges to and from JSON with Json.NET, so the result of the first login step
 * can be kept as a string and rebuilt later. Deserialization fills the get-only properties through
 * the constructor, whose parameter names match them.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Transmission.PostFinance;

using Newtonsoft.Json;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    internal class PostFinanceLoginChallengeFactory : IPostFinanceLoginChallengeFactory, IJsonSerializable<IPostFinanceLoginChallenge>
    {
        public IPostFinanceLoginChallenge CreateFromJson(string challengeJson)
        {
            return JsonConvert.DeserializeObject<PostFinanceLoginChallenge>(challengeJson);
        }

        public string ExportToJson(IPostFinanceLoginChallenge challenge)
        {
            return JsonConvert.SerializeObject(challenge);
        }
    }
}
