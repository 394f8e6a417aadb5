/*
 * Reads the key and password children of a Credentials element; each is null when its child is
 * missing. AddresseeContext creates it only for versions before V4, and the completion URI builder
 * appends both as query parameters.
 */
namespace Quanotra.Brirelio.Model
{
    public class Credentials : SdModel
    {
        public Credentials(System.Xml.Linq.XElement element): base(element)
        {
        }

        public Credentials(System.Xml.Linq.XElement element, BrirelioVersion version) : base(element, version)
        {
        }

        public string Key
        {
            get { return (string)Element(SdcTag.Key); }
        }

        public string Password
        {
            get { return (string)Element(SdcTag.Password); }
        }

        protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.Credentials;
            }
        }
    }
}
