/*
 * Exposes a CodeDescriptions element as a sequence of BvgLppCodeDescription wrappers, one for each
 * CodeDescription child, in document order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class BvgLppCodeDescriptions : SdModel, IEnumerable<BvgLppCodeDescription>
	{
		public BvgLppCodeDescriptions(XElement element)
			: base(element)
		{
		}

		public BvgLppCodeDescriptions(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public IEnumerator<BvgLppCodeDescription> GetEnumerator()
		{
			return this.CodeDescription.GetEnumerator ();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator ();
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.CodeDescriptions;
			}
		}

		/// <summary>
		/// Deferred query: each enumeration walks the children again and builds new wrappers, so
		/// changes to the XML show up on the next pass. Children with other tags are skipped.
		/// </summary>
		private IEnumerable<BvgLppCodeDescription> CodeDescription
		{
			get
			{
				return this.Elements (SdTag.CodeDescription).Select (e => new BvgLppCodeDescription (e, this.Version));
			}
		}
	}
}
