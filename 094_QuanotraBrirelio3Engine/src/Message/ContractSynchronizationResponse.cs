using Quanotra.Brirelio3.ToolBox;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	/// <summary>
	/// Represent a SynchronizeContractResponse.
	/// </summary>
	public sealed class ContractSynchronizationResponse : AbstractUploadResponse
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="ContractSynchronizationResponse"/> class.
		/// Used to instantiate a soap object. (See <see cref="Factory"/>.)
		/// </summary>
		/// <param name="data">The data.</param>
		public ContractSynchronizationResponse(XDocument data)
			: base(data)
		{
		}

		/// <summary>
		/// The root element name of the document this response wraps.
		/// </summary>
		protected override XName XmlRootName
		{
			get
			{
				return XmlTags.SDST.SynchronizeContractResponse;
			}
		}
	}
}
