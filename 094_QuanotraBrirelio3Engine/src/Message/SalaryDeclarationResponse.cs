using Quanotra.Brirelio3.ToolBox;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	/// <summary>
	/// Represent a DeclareSalaryResponse.
	/// </summary>
	public sealed class SalaryDeclarationResponse : AbstractUploadResponse
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SalaryDeclarationResponse"/> class.
		/// Used to instantiate a soap object. (See <see cref="Factory"/>.)
		/// </summary>
		/// <param name="data">The data.</param>
		public SalaryDeclarationResponse(XDocument data)
			: base(data)
		{
		}

		/// <summary>
		/// The root element name of the salary declaration response this wraps.
		/// </summary>
		protected override XName XmlRootName
		{
			get
			{
				return XmlTags.SDST.DeclareSalaryResponse;
			}
		}
	}
}
