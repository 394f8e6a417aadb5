/*
 * Reads the URL and expiry date from the children of a Completion element. AddresseeContext builds
 * it from its Completion child, and it declares Completion as the allowed root tag.
 */
namespace Quanotra.Brirelio.Model
{
    public class AccessInformation : SdModel
    {
        public AccessInformation(System.Xml.Linq.XElement element): base(element)
        {
        }

        public AccessInformation(System.Xml.Linq.XElement element, BrirelioVersion version) : base(element, version)
        {
        }

        public string Url
        {
            get { return (string)Element(SdcTag.Url); }
        }

        public System.DateTime ExpiryDate
        {
            // The DateTime conversion throws when the ExpiryDate child is missing. Url instead
            // yields null when its child is missing.
            get { return (System.DateTime)Element(SdcTag.ExpiryDate); }
        }

        protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.Completion;
                yield return SdcTag.Completion;
            }
        }
    }
}
