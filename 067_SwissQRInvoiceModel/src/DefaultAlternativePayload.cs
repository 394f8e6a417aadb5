/*
 * A payload whose only content is the raw alternative text: ParseFields reads nothing, and ToJson
 * writes the type name "default" with the whole text as AdditionalInformation.
 */
using Newtonsoft.Json;

namespace SwissQRInvoice.Model
{
    public class DefaultAlternativePayload : AlternativeInformationPayload
    {
        public const string Identifier = "default";

        public DefaultAlternativePayload()
            : base(Identifier)
        {
        }

        protected override void ParseFields(SwissQRInvoicePayload invoicePayload)
        {
            // Just accept it, there are no additional fields
        }

        public override string ToJson()
        {
            return JsonConvert.SerializeObject(new
            {
                Type = Type,
                AdditionalInformation = TextField.Value,
            }, JsonSettings);
        }
    }
}
