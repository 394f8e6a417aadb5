/*
 * Adds the Domain element to the base request, for requests that fetch results from the service.
 * Modify changes the current instance in place. With leaves the current instance unchanged and
 * returns either itself or a single clone that carries the new context and domain. OrderedSdcTags
 * gives the order RequestContext then Domain for the child elements.
 */
using System.Xml.Linq;
using System.Collections.Generic;


namespace Quanotra.Brirelio.Model
{
    public abstract class DownloadRequest : ServiceRequest
    {
        public DownloadRequest(RequestContext requestContext, DomainIdentification domain, SdstTag tag)
            : base(requestContext, tag)
        {
            this.Domain = domain;
        }

        public DownloadRequest(XDocument document)
            : base(document)
        {
        }

        public DownloadRequest(XDocument document, BrirelioVersion version)
            : base(document, version)
        {
        }

        /// <summary>
        /// Each read wraps the current Domain element in a new DomainIdentification, and it returns
        /// null when the element is absent.
        /// </summary>
        public DomainIdentification Domain
        {
            get
            {
                var domainIdElement = this.Element(SdcTag.Domain);
                if (domainIdElement != null)
                {
                    return new DomainIdentification(domainIdElement, this.Version);
                }
                return null;
            }
            private set
            {
                this.SetElement(SdcTag.Domain, value);
            }
        }

        /// <summary>
        /// Changes this instance in place and returns it cast to T.
        /// </summary>
        public T Modify<T>(RequestContext requestContext = null, DomainIdentification domain = null)
            where T : DownloadRequest
        {
            base.Modify<DownloadRequest>(requestContext);
            this.Domain = domain;
            return this as T;
        }

        /// <summary>
        /// The base call already clones when the context changes, so the domain is then set on that
        /// same clone, and at most one copy is made. When the context is unchanged, the domain-only
        /// overload decides whether a clone is needed.
        /// </summary>
        public T With<T>(RequestContext requestContext = null, DomainIdentification domain = null)
            where T : DownloadRequest
        {
            var typed = base.With<T>(requestContext);

            if (typed != this)
            {
                if (WillCauseChange(typed.Domain, domain))
                {
                    typed.Domain = domain;
                }
                return typed;
            }
            else
            {
                // Binds to the private domain-only overload of DownloadRequest on this same
                // instance.
                return ((DownloadRequest)(object)typed).With<T>(domain);
            }
        }

        protected override IEnumerable<SdcTag> OrderedSdcTags
        {
            get
            {
                yield return SdcTag.RequestContext;
                yield return SdcTag.Domain;
            }
        }

        /// <summary>
        /// Clones only when the domain would change; otherwise this instance is returned as it is.
        /// </summary>
        private T With<T>(DomainIdentification domain)
            where T : DownloadRequest
        {
            if (WillCauseChange(this.Domain, domain))
            {
                var clonedRequest = (T)this.Clone<T>();
                clonedRequest.Domain = domain;
                return clonedRequest;
            }
            else
            {
                return this as T;
            }
        }
    }
}
