using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.ToolBox;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	/// <summary>
	/// Represent a DeclareSalary.
	/// </summary>
	public sealed class SalaryDeclarationRequest : AbstractUploadRequest
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SalaryDeclarationRequest"/> class.
		/// Used to instantiate a soap object. (See <see cref="Factory"/>.)
		/// </summary>
		/// <param name="data">The data.</param>
		public SalaryDeclarationRequest(XDocument data)
			: base(data)
		{
		}

		protected override XName XmlRootName
		{
			get
			{
				// The root element name the base class expects in the wrapped document.
				return XmlTags.SDST.DeclareSalary;
			}
		}

		/// <summary>
		/// Splits this instance.
		/// </summary>
		public IEnumerable<SalaryDeclarationRequest> Split()
		{
			// Each part produced by the base split is wrapped again as a SalaryDeclarationRequest,
			// so callers keep the concrete type.
			return this.Split (d => new SalaryDeclarationRequest (d));
		}
	}
}
