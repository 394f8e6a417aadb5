/*
 * Wraps a BvgLppCode element that carries one code as its text and four mutation-state attributes,
 * all read as raw strings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class BvgLppAssuranceCategoryCodeDiff : SdModel
	{
		public BvgLppAssuranceCategoryCodeDiff(XElement element)
			: base(element)
		{
		}

		public BvgLppAssuranceCategoryCodeDiff(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
		
		/// <summary>
		/// Each attribute getter returns null when its attribute is absent and the raw attribute
		/// text otherwise. Nothing here parses the text as a date or number.
		/// </summary>
		public string MappingFrom
		{
			get
			{
				return (string) Attribute (SdAttribute.MappingFrom);
			}
		}

		public string ManualMutationRequiredFrom
		{
			get
			{
				return (string) Attribute (SdAttribute.ManualMutationRequiredFrom);
			}
		}

		public string AutomaticMutationPossibleFrom
		{
			get
			{
				return (string) Attribute (SdAttribute.AutomaticMutationPossibleFrom);
			}
		}

		public string AutomaticMutationProcessedFrom
		{
			get
			{
				return (string) Attribute (SdAttribute.AutomaticMutationProcessedFrom);
			}
		}

		/// <summary>
		/// The <see cref="Value"/> property gets the
		/// BVG/LPP assurance category code.
		/// </summary>
		/// <value>The BVG/LPP assurance category code.</value>
		public string Value
		{
			get
			{
				// Reads the text value of the root element itself, not of a child element.
				return (string) Root.Value;
			}
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.BvgLppCode;
			}
		}
	}
}
