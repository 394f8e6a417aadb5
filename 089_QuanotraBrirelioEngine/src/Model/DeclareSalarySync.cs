/*
 * Models a DeclareSalarySync upload request. Static Load and Parse wrap an XML document, and the
 * constructors pass an optional addressee filter down to UploadRequest. GetResponse sends the
 * request and wraps the reply as DeclareSalarySyncResponse. Split and Clone bind the generic
 * UploadRequest helpers to this type, so split parts and clones stay DeclareSalarySync.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class DeclareSalarySync: UploadRequest
	{
		#region factory
		
		public static DeclareSalarySync Load(string uri, System.Func<IReceiverReference, bool> filter = null)
		{
			return new DeclareSalarySync (XDocument.Load (uri), filter);
		}
		
		public static DeclareSalarySync Load(System.IO.TextReader textReader, System.Func<IReceiverReference, bool> filter = null)
		{
			return new DeclareSalarySync (XDocument.Load (textReader), filter);
		}
		
		public static DeclareSalarySync Parse(string text, System.Func<IReceiverReference, bool> filter = null)
		{
			return new DeclareSalarySync (XDocument.Parse (text), filter);
		}
		
		#endregion
		
		
		public DeclareSalarySync(RequestContext requestContext, System.Func<IReceiverReference, bool> filter = null)
			: base (requestContext, SdstTag.DeclareSalarySync, filter)
		{
		}
		
		/// <summary>
		/// Lets a derived request create a fresh root with its own tag instead of
		/// DeclareSalarySync.
		/// </summary>
		protected DeclareSalarySync(RequestContext requestContext, SdstTag tag, System.Func<IReceiverReference, bool> filter = null)
			: base (requestContext, tag, filter)
		{
		}
		
		public DeclareSalarySync(XDocument document, System.Func<IReceiverReference, bool> filter = null)
			: base (document, filter)
		{
		}
		
		public DeclareSalarySync(XDocument document, BrirelioVersion version, System.Func<IReceiverReference, bool> filter = null)
			: base (document, version, filter)
		{
		}


		public override System.Func<XDocument, SdService> Factory
		{
			get
			{
				// Builds from a document without a filter, so the base constructor leaves the
				// addressee flags untouched.
				return doc => new DeclareSalarySync (doc);
			}
		}
		
		
		public IEnumerable<DeclareSalarySync> Split()
		{
			return this.Split<DeclareSalarySync> ();
		}
		
		/// <summary>
		/// With updateContext true, the request context is filled or refreshed from the web service
		/// configuration before the request is sent.
		/// </summary>
		public DeclareSalarySyncResponse GetResponse(BrirelioWebService webService, bool updateContext = true)
		{
			return new DeclareSalarySyncResponse (this.GetResponseDocument (webService, updateContext));
		}
		
		protected override IEnumerable<SdstTag> AllowedSdstRootTags
		{
			get
			{
				yield return SdstTag.DeclareSalarySync;
			}
		}
		
		protected override T Clone<T>()
		{
			// Wraps a deep copy of the document, so the edits Split makes to its copies leave this
			// request untouched.
			return new DeclareSalarySync (this.CloneDocument ()) as T;
		}
	}
}
