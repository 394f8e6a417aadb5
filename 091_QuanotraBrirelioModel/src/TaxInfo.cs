/*
 * Receiver model for the tax domain holding an optional canton child stored as its enum name. A
 * missing tag reads as null, and the instance is then named by ReceiverInfo's default from the
 * ReceiverId.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class TaxInfo : ReceiverInfo, ITaxInfo
	{
		public TaxInfo(SdTag tag, TaxInfo info) : base(info.Version, tag)
		{
			// A source without a canton is copied without one.
			if (info.CantonId != null)
			{
				this.CantonId = info.CantonId;
			}
		}
		
		public TaxInfo(XElement element) : base(element)
		{ }

		public TaxInfo(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		public Canton? CantonId
		{
			get
			{
				var value = (string)Element(SdTag.CantonId);
				if (value == null)
				{
					return null;
				}
				else
				{
					return (Canton)Enum.Parse(typeof(Canton), value);
				}
			}
			private set
			{
				// Throws if given null.
				SetValue(SdTag.CantonId, value.Value.ToString());
			}
		}

		public override string InstanceName
		{
			// A stored canton gives back its member name; with no canton the name falls back to
			// the ReceiverId-based default.
			get { return this.CantonId == null ? base.InstanceName : this.CantonId.Value.ToString(); }
		}

		public override DomainId DomainId
		{
			get { return DomainId.Tax; }
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Institution; }
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.CantonId;
			}
		}
	}
}
