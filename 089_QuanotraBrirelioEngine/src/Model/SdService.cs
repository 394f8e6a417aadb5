/*
 * Base for service models that own a whole XDocument. Request and response types either build a
 * fresh root element for a version and tag, or wrap a loaded document, and keep the document next
 * to the root. AsRequest serializes the document for sending, and GetResponseDocument sends it and
 * parses the reply. CloneDocument gives the deep copy that concrete Clone methods wrap.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class SdService : SdModel
	{
		/// <summary>
		/// Root element without parent
		/// </summary>
		protected SdService(BrirelioVersion version, SdTag tag)
			: this (new XElement (tag.XName (version)))
		{
		}
		
		/// <summary>
		/// Root element without parent
		/// </summary>
		protected SdService(BrirelioVersion version, SdcTag tag)
			: this (new XElement (tag.XName (version)))
		{
		}
		
		/// <summary>
		/// Root element without parent
		/// </summary>
		protected SdService(BrirelioVersion version, SdstTag tag)
			: this (new XElement (tag.XName (version)))
		{
		}
		
		private SdService(XElement root)
			: this (root, root.Version ())
		{
		}
		
		/// <summary>
		/// Turning request without parent into document
		/// </summary>
		private SdService(XElement root, BrirelioVersion version)
			: base (root, version)
		{
			// A parented element would be copied when placed in a new XDocument, leaving the
			// document's root different from the element this model wraps.
			if (root.Parent != null)
			{
				throw new System.InvalidOperationException ("Cannot convert non root element to XDocument");
			}
			
			this.document = new XDocument (root);
		}
		
		/// <summary>
		/// Wrapping XDocument
		/// </summary>
		protected SdService(XDocument document)
			: this (document, document.Root.Version ())
		{
		}
		
		/// <summary>
		/// Wrapping XDocument
		/// </summary>
		protected SdService(XDocument document, BrirelioVersion version)
			: base (document.Root, version)
		{
			this.document = document;
		}
		
		
		public XDocument Document
		{
			get
			{
				return this.document;
			}
		}
		
		public string AsRequest()
		{
			return this.Document.ToString (SaveOptions.DisableFormatting);
		}
		
		public XDocument CloneDocument()
		{
			// Deep copy; changes made to it do not reach this document.
			return new XDocument (this.Document);
		}
		
		
		protected XDocument GetResponseDocument(BrirelioWebService webService)
		{
			var request = this.AsRequest ();
			var response = webService.Call (request);
			return XDocument.Parse (response);
		}
		
		
		public abstract System.Func<XDocument, SdService> Factory
		{
			get;
		}
		
		
		private readonly XDocument document;
	}
}
