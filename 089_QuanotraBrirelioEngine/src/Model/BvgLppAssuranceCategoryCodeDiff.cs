/*
 * Read-only view of a BvgLppAssuranceCategoryCodeDiff element: four attributes come back as raw
 * strings and the element text as Value, with no parsing.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class BvgLppAssuranceCategoryCodeDiff : SdModel
	{
		public BvgLppAssuranceCategoryCodeDiff(XElement element)
			: base (element)
		{
		}

		public BvgLppAssuranceCategoryCodeDiff(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		/// <summary>
		/// Whatever the attribute holds is passed through unchanged; callers do any conversion.
		/// </summary>
		public string MappingFrom
		{
			get
			{
				return (string) this.Attribute (SdAttribute.MappingFrom);
			}
		}

		public string ManualMutationRequiredFrom
		{
			get
			{
				return (string) this.Attribute (SdAttribute.ManualMutationRequiredFrom);
			}
		}

		public string AutomaticMutationPossibleFrom
		{
			get
			{
				return (string) this.Attribute (SdAttribute.AutomaticMutationPossibleFrom);
			}
		}

		public string AutomaticMutationProcessedFrom
		{
			get
			{
				return (string) this.Attribute (SdAttribute.AutomaticMutationProcessedFrom);
			}
		}
		
		public string Value
		{
			get
			{
				// Root.Value joins all text inside the root element, including text of any nested
				// elements.
				return this.Root.Value;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.BvgLppAssuranceCategoryCodeDiff;
			}
		}
	}
}
