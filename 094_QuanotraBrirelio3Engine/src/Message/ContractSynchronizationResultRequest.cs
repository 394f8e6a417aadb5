/*
 * Download request message for the synchronize-contract result. One constructor builds a new
 * message from context, id, time, credentials and insurance; the other wraps a received document.
 * Both use the same root tag.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	public sealed class ContractSynchronizationResultRequest : AbstractDownloadRequest
	{
		public ContractSynchronizationResultRequest(XElement xmlRequestContext, string requestId, DateTime transmissionTime, Data.CredentialData credentialData, Data.Insurance insurance)
			: base(XmlTags.SDST.GetResultFromSynchronizeContract, xmlRequestContext, requestId, transmissionTime, credentialData, insurance)
		{ }

		public ContractSynchronizationResultRequest(XDocument data)
			: base(data)
		{ }

		protected override XName XmlRootName
		{
			get
			{
				return XmlTags.SDST.GetResultFromSynchronizeContract;
			}
		}
	}
}
