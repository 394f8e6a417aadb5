/*
 * Wraps a DelegateType element with no accessors of its own, so all reading goes through the base
 * model; DelegateType is the only allowed root tag.
 */
using EdXml;
using Quanotra;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class DelegateType
		: SdModel
	{
		public DelegateType(XElement element)
			:base(element)
		{
		}

		public DelegateType(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get 
			{
				yield return SdTag.DelegateType;
			}
		}
	}
}
