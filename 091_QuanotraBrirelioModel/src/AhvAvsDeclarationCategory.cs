using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>AhvAvsDeclarationCategory</c> class models the AHV-AVS
	/// declaration category complex type.
	/// </summary>
	public class AhvAvsDeclarationCategory : DeclarationCategory
	{
		public AhvAvsDeclarationCategory(XElement element)
			: base(element)
		{
		}

		public AhvAvsDeclarationCategory(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				// Accepts only the sd DeclarationCategory root, which is the element AhvAvsPerson
				// finds and wraps.
				yield return SdTag.DeclarationCategory;
			}
		}
	}
}
