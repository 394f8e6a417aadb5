/*
 * Shared base for requests that carry an optional RequestContext child. The context can be filled
 * from a request configuration, replaced in place with Modify, or set on a copy with With.
 * GetResponseDocument refreshes the context before sending. Clone is left to each concrete request
 * so copies keep their own type.
 */
using System.Xml.Linq;
using Quanotra.Alririo;

namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class ServiceRequest : SdService
	{
		public ServiceRequest(RequestContext requestContext, SdstTag tag)
			: base (requestContext.Version, tag)
		{
			this.RequestContext = requestContext;
		}
		
		public ServiceRequest(XDocument document)
			: base (document)
		{
		}
		
		public ServiceRequest(XDocument document, BrirelioVersion version)
			: base (document, version)
		{
		}
		
		
		// optional RequestContext
		public RequestContext RequestContext
		{
			get
			{
				var element = this.Element (SdcTag.RequestContext);
				return element == null ? null : new RequestContext (element, this.Version);
			}
			private set
			{
				this.SetElement (SdcTag.RequestContext, (XElement) value);
			}
		}
		
		public RequestContext UpdateRequestContext(IRequestConfiguration requestConfig)
		{
			var context = this.RequestContext;
			
			if (context == null)
			{
				// No context yet: a new one is built from the configuration and stored, and that
				// stored value is returned.
				return this.RequestContext = new RequestContext (requestConfig, this.Version);
			}
			else
			{
				return context.Modify (requestConfig);
			}
		}
		
		
		public T Modify<T>(RequestContext requestContext)
			where T : ServiceRequest
		{
			this.RequestContext = requestContext;
			return this as T;
		}
		
		public T With<T>(RequestContext requestContext)
			where T : ServiceRequest
		{
			// Clones only on a real change; otherwise it returns this same instance, which
			// UploadRequest.With detects by reference.
			if (WillCauseChange (this.RequestContext, requestContext))
			{
				var clone = this.Clone<T> ();
				clone.RequestContext = requestContext;
				return clone;
			}
			else
			{
				return this as T;
			}
		}
		
		public override void AssertValid()
		{
		}
		
		
		//	SdModel (concrete class)
		public override bool Equals(ISdModel other)
		{
			var request = other as ServiceRequest;
			// Equality looks only at the two request contexts, not at the rest of the document.
			return request != null && object.Equals (this.RequestContext, request.RequestContext);
		}
		
		
		protected XDocument GetResponseDocument(BrirelioWebService webService, bool updateContext)
		{
			if (updateContext)
			{
				// Runs before serialization, so the sent text carries the refreshed context.
				this.UpdateRequestContext (webService.RequestConfiguration);
			}
			
			return this.GetResponseDocument (webService);
		}
		
		protected abstract T Clone<T>()
			where T : ServiceRequest;
	}
}
