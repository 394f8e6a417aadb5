/*
 * Creates AnnounceRequest objects directly or from JSON, and writes them back as compact JSON
 * through Newtonsoft.
 */
using System;
using Quanotra.Banking.Base.Json;

using Newtonsoft.Json;



namespace Quanotra.Banking.Shell.Communication.Announce
{
    internal class AnnounceRequestFactory : IJsonSerializable<AnnounceRequest>
    {
        public AnnounceRequest Create(String announceUrl)
        {
            return new AnnounceRequest(announceUrl);
        }
        
        public AnnounceRequest CreateFromJson(String request)
        {
            // With no parameterless constructor, Json.NET fills AnnounceUrl through the
            // constructor's announceUrl parameter.
            return JsonConvert.DeserializeObject<AnnounceRequest>(request);
        }

        public String ExportToJson(AnnounceRequest request)
        {
            return JsonConvert.SerializeObject(request, Formatting.None);
        }
    }
}
