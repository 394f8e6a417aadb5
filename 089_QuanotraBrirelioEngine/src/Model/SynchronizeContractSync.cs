/*
 * Models a SynchronizeContractSync upload request. Load and Parse wrap an XML document, and the
 * optional filter marks addressees through UploadRequest. GetResponse sends the request and wraps
 * the reply as SynchronizeContractSyncResponse. Split and Clone bind the generic UploadRequest
 * helpers to this type.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class SynchronizeContractSync : UploadRequest
	{
		#region factory
		
		public static SynchronizeContractSync Load(string uri, System.Func<IReceiverReference, bool> filter = null)
		{
			return new SynchronizeContractSync (XDocument.Load (uri), filter);
		}
		
		public static SynchronizeContractSync Load(System.IO.TextReader textReader, System.Func<IReceiverReference, bool> filter = null)
		{
			return new SynchronizeContractSync (XDocument.Load (textReader), filter);
		}
		
		public static SynchronizeContractSync Parse(string text, System.Func<IReceiverReference, bool> filter = null)
		{
			return new SynchronizeContractSync (XDocument.Parse (text), filter);
		}
		
		#endregion
		
		
		public SynchronizeContractSync(RequestContext requestContext, System.Func<IReceiverReference, bool> filter = null)
			: base (requestContext, SdstTag.SynchronizeContractSync, filter)
		{
		}
		
		public SynchronizeContractSync(XDocument document, System.Func<IReceiverReference, bool> filter = null)
			: base (document, filter)
		{
		}
		
		public SynchronizeContractSync(XDocument document, BrirelioVersion version, System.Func<IReceiverReference, bool> filter = null)
			: base (document, version, filter)
		{
		}


		public override System.Func<XDocument, SdService> Factory
		{
			get
			{
				// No filter here, so a request built this way keeps its addressee flags as they
				// stand.
				return doc => new SynchronizeContractSync (doc);
			}
		}
		
		
		public IEnumerable<SynchronizeContractSync> Split()
		{
			return this.Split<SynchronizeContractSync> ();
		}
		
		/// <summary>
		/// Pass updateContext false to send the stored request context unchanged.
		/// </summary>
		public SynchronizeContractSyncResponse GetResponse(BrirelioWebService webService, bool updateContext = true)
		{
			return new SynchronizeContractSyncResponse (this.GetResponseDocument (webService, updateContext));
		}
		
		protected override IEnumerable<SdstTag> AllowedSdstRootTags
		{
			get
			{
				yield return SdstTag.SynchronizeContractSync;
			} 
		}
		
		protected override T Clone<T>()
		{
			// Deep copy of the document, which Split then edits without touching this request.
			return new SynchronizeContractSync (this.CloneDocument ()) as T;
		}
	}
}
