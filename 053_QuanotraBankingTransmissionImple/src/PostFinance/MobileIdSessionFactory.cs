/*
 * Converts MobileIdSession to and from JSON with Json.NET. The class has no setters, so
 * deserialization goes through its constructor, matching the tempSessionId parameter to the
 * TempSessionId JSON property by name.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Transmission.PostFinance;
using Newtonsoft.Json;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    internal class MobileIdSessionFactory : IMobileIdSessionFactory, IJsonSerializable<IMobileIdSession>
    {
        public IMobileIdSession CreateFromJson(string sessionJson)
        {
            return JsonConvert.DeserializeObject<MobileIdSession>(sessionJson);
        }

        public string ExportToJson(IMobileIdSession session)
        {
            return JsonConvert.SerializeObject(session);
        }
    }
}
