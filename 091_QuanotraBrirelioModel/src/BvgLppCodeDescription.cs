/*
 * Pairs a BVG/LPP code with its description; both are read as child element text.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class BvgLppCodeDescription : SdModel
	{
		public BvgLppCodeDescription(XElement element)
			: base(element)
		{
		}

		public BvgLppCodeDescription(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		/// <summary>
		/// Both getters return null when their child element is missing.
		/// </summary>
		public string BvgLppCode
		{
			get
			{
				return (string) Element (SdTag.BvgLppCode);
			}
		}

		public string Description
		{
			get
			{
				return (string) Element (SdTag.Description);
			}
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.CodeDescription;
			}
		}
	}
}
