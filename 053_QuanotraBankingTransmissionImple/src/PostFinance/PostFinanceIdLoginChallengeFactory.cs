/*
 * Converts PostFinanceIdLoginChallenge to and from JSON with Json.NET. The object is rebuilt
 * through its constructor, so renaming the challenge or temporarySessionId parameter would make
 * Json.NET pass null for that value on read.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Transmission.PostFinance;
using Newtonsoft.Json;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    internal class PostFinanceIdLoginChallengeFactory : IPostFinanceIdLoginChallengeFactory, IJsonSerializable<IPostFinanceIdLoginChallenge>
    {
        public IPostFinanceIdLoginChallenge CreateFromJson(string challengeJson)
        {
            return JsonConvert.DeserializeObject<PostFinanceIdLoginChallenge>(challengeJson);
        }

        public string ExportToJson(IPostFinanceIdLoginChallenge challenge)
        {
            return JsonConvert.SerializeObject(challenge);
        }
    }
}
