/*
 * Download response for the contributions request, matched by its response root tag and built only
 * from an existing XML document.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	public sealed class SalaryDeclarationContributionsResponse
		: AbstractDownloadResponse
	{
		public SalaryDeclarationContributionsResponse(XDocument data)
			: base(data)
		{ }

		protected override XName XmlRootName
		{
			get
			{
				return XmlTags.SDST.GetContributionsFromDeclareSalaryResponse;
			}
		}
	}
}
