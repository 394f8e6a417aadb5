using Quanotra.Brirelio3.ToolBox;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	/// <summary>
	/// Represent a SynchronizeContract.
	/// </summary>
	public sealed class ContractSynchronizationRequest : AbstractUploadRequest
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ContractSynchronizationRequest"/> class.
		/// Used to instantiate a soap object. (See <see cref="Factory"/>.)
		/// </summary>
		/// <param name="data">The data.</param>
		public ContractSynchronizationRequest(XDocument data)
			: base(data)
		{
		}

		/// <summary>
		/// The root element name the base class expects in the wrapped document.
		/// </summary>
		protected override XName XmlRootName
		{
			get
			{
				return XmlTags.SDST.SynchronizeContract;
			}
		}

		/// <summary>
		/// Splits this instance.
		/// </summary>
		public IEnumerable<ContractSynchronizationRequest> Split()	
		{
			// Each part produced by the base split is wrapped again as a
			// ContractSynchronizationRequest, so callers keep the concrete type.
			return this.Split (d => new ContractSynchronizationRequest (d));
		}
	}
}
