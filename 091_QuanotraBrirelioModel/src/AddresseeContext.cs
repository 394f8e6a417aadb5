/*
 * Addressee-side message context that adds institution name and response id to the shared
 * MessageContext fields. It also exposes the partial declaration, credentials and completion
 * sub-elements, each wrapped in its own model type with this context's version. Those three throw
 * for V4 and later, and return null when their element is missing. Clone builds a new instance
 * from the result of CloneRoot.
 */
using Quanotra;

namespace Quanotra.Brirelio.Model
{
    public class AddresseeContext : MessageContext<AddresseeContext>
    {
        public AddresseeContext(System.Xml.Linq.XElement element) : base(element)
        {
        }

        public AddresseeContext(System.Xml.Linq.XElement element, BrirelioVersion version) : base(element, version)
        {
        }

        public string InstitutionName
        {
            get { return (string)Element(SdcTag.InstitutionName); }
        }

        public string ResponseId
        {
            get { return (string)Element(SdcTag.ResponseId); }
        }

        /// <summary>
        /// Gets the partial declaration information.
        /// </summary>
        public PartialDeclaration PartialDeclarationResponse
        {
            get
            {
                // The version check runs before the element lookup, so from V4 on the property
                // throws even when the element is present.
                if (Version >= BrirelioVersion.V4)
                    throw PropertyNotAvailableException(SdcTag.PartialDeclaration);

                var element = Element(SdcTag.PartialDeclaration);

                return element != null ? new PartialDeclaration(element, Version) : null;
            }
        }

        internal Credentials Credentials
        {
            get
            {
                if (Version >= BrirelioVersion.V4)
                    throw PropertyNotAvailableException(SdcTag.Credentials);

                var element = Element(SdcTag.Credentials);

                return element != null ? new Credentials(element, Version) : null;
            }
        }

        internal AccessInformation Completion
        {
            get
            {
                if (Version >= BrirelioVersion.V4)
                    throw PropertyNotAvailableException(SdcTag.Completion);

                var element = Element(SdcTag.Completion);

                return element != null ? new AccessInformation(element, Version) : null;
            }
        }

        /// <summary>
        /// The clone is built without a version argument, so it goes through the single-argument
        /// base constructor.
        /// </summary>
        public override AddresseeContext Clone()
        {
            return new AddresseeContext(CloneRoot());
        }

        protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
        {
            get
            {
                yield return SdcTag.AddresseeContext;
            }
        }
    }
}
