/*
 * Base for service responses that wrap a whole document; it adds the ResponseContext child, read
 * on demand and null when the response has none.
 */
using System.Xml.Linq;
using Quanotra.Alririo;

namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class ServiceResponse : SdService
	{
		public ServiceResponse(XDocument document)
			: base (document)
		{
		}
		
		public ServiceResponse(XDocument document, BrirelioVersion version)
			: base (document, version)
		{
		}
		
		
		//	ResponseContext ResponseContext
		public ResponseContext ResponseContext
		{
			get
			{
				var element = this.Element (SdcTag.ResponseContext);
				return element == null ? null : new ResponseContext (element, this.Version);
			}
		}
	}
}
