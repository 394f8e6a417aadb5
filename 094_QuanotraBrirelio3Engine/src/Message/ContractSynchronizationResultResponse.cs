/*
 * Wraps a received document as the synchronize-contract result response, naming its expected root
 * element for the download-response base.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	public sealed class ContractSynchronizationResultResponse : AbstractDownloadResponse
	{
		public ContractSynchronizationResultResponse(XDocument data)
			: base(data)
		{ }

		protected override XName XmlRootName
		{
			get
			{
				return XmlTags.SDST.GetResultFromSynchronizeContractResponse;
			}
		}
	}
}
