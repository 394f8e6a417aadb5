/*
 * Wraps a Tax office element that carries a Canton attribute. InstanceName comes from the parsed
 * canton rather than from ReceiverId.
 */
using System;

using System.Xml.Linq;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	public class TaxState : OfficeState
	{
		public TaxState(XElement element)
			: base(element)
		{
		}

		public TaxState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public Canton Canton
		{
			get
			{
				// Enum.Parse throws when the attribute is missing or matches no Canton member, and
				// the match is case-sensitive.
				var value = (string)this.Attribute(SdAttribute.Canton);
				return (Canton)Enum.Parse(typeof(Canton), value);
			}
		}

		public override string InstanceName
		{
			get
			{
				return this.Canton.ToString();
			}
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.Tax;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Tax;
			}
		}
	}
}
