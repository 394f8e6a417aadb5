/*
 * Base for requests whose body carries a RequestingCapacity element followed by a Domain element,
 * adding Domain on top of ServiceRequest. Domain is read back from the XML as a new
 * DomainIdentification with this.Version on every access. Modify changes the instance in place,
 * while With returns a clone only when the context or the domain would change.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
    /// <summary>
    /// <c>DownloadRequest</c> is an abstract class that serves as a base class for
    /// <see cref="GetResultFromDeclareSalary"/> and others.
    /// </summary>
    public abstract class DownloadRequest : ServiceRequest
    {
        public DownloadRequest(RequestContext requestContext, DomainIdentification domain, SdstTag tag)
            : base(requestContext, tag)
        {
            this.Domain = domain;
        }

        public DownloadRequest(XDocument document)
            : base(document) { }

        public DownloadRequest(XDocument document, BrirelioVersion version)
            : base(document, version) { }

        /// <summary>
        /// Gets the domain.
        /// </summary>
        public DomainIdentification Domain
        {
            get
            {
                var element = this.Element(SdcTag.Domain);

                if (element != null)
                {
                    return new DomainIdentification(element, this.Version);
                }

                return null;
            }

            private set
            {
                this.SetElement(SdcTag.Domain, value);
            }
        }

        public new T Modify<T>(RequestContext requestContext = null, DomainIdentification domain = null) where T : DownloadRequest
        {
            // The base applies requestContext first; domain is then assigned unconditionally, even
            // when null. The 'as T' cast yields null if this instance is not a T.
            base.Modify<DownloadRequest>(requestContext);
            this.Domain = domain;
            return this as T;
        }

        public new T With<T>(RequestContext requestContext = null, DomainIdentification domain = null) where T : DownloadRequest
        {
            // If the base already cloned because the context changed, the domain is set on that
            // clone without a comparison. Otherwise the private overload clones only when the
            // domain differs, so an unchanged call returns this.
            var clone = base.With<T>(requestContext);

            if (!object.ReferenceEquals(clone, this))
            {
                clone.Domain = domain;
                return clone;
            }
            else
            {
                return ((DownloadRequest) clone).With<T>(domain);
            }
        }

        protected override IEnumerable<SdcTag> OrderedSdcTags
        {
            get
            {
                yield return SdcTag.RequestingCapacity;
                yield return SdcTag.Domain;
            }
        }

        private T With<T>(DomainIdentification domain) where T : DownloadRequest
        {
            if (WillCauseChange(this.Domain, domain))
            {
                var clone = this.Clone<T>();
                clone.Domain = domain;
                return clone;
            }
            else
            {
                return this as T;
            }
        }
    }
}
