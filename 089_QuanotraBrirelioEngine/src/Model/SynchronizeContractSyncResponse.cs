/*
 * Typed response to SynchronizeContractSync: Load and Parse wrap the reply document, and the
 * plausibility and job-state accessors come from UploadStatusResponse.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quanotra.Alririo;

namespace Quanotra.Brirelio.Engine.Model
{
	public class SynchronizeContractSyncResponse : UploadStatusResponse
	{
		#region factory
		
		public static SynchronizeContractSyncResponse Load(string uri)
		{
			return new SynchronizeContractSyncResponse (XDocument.Load (uri));
		}
		
		public static SynchronizeContractSyncResponse Load(System.IO.TextReader textReader)
		{
			return new SynchronizeContractSyncResponse (XDocument.Load (textReader));
		}
		
		public static SynchronizeContractSyncResponse Parse(string text)
		{
			return new SynchronizeContractSyncResponse (XDocument.Parse (text));
		}
		
		#endregion
		

		public SynchronizeContractSyncResponse(XDocument document)
			: base (document)
		{
		}
		
		public SynchronizeContractSyncResponse(XDocument document, BrirelioVersion version)
			: base (document, version)
		{
		}
		
		
		public override System.Func<XDocument, SdService> Factory
		{
			get
			{
				// Lets code holding only the base SdService rebuild a response of this same type
				// from a document.
				return doc => new SynchronizeContractSyncResponse (doc);
			}
		}
		
		protected override IEnumerable<SdstTag> AllowedSdstRootTags
		{
			get
			{
				// Only the SynchronizeContractSyncResponse root tag is accepted.
				yield return SdstTag.SynchronizeContractSyncResponse;
			}
		}
	}
}
