
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// This is the SvAsAhvAvsNumber element.
	/// </summary>
	public partial class SvAsAhvAvsNumber : SdModel
	{
		public SvAsAhvAvsNumber(XElement element)
			: base (element)
		{
		}

		public SvAsAhvAvsNumber(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}
		
		/// <summary>
		/// Returns null when the child element is absent. The explicit string conversion yields
		/// null for a missing element.
		/// </summary>
		public string SvAsNumber
		{
			get
			{
				return (string) this.Element(SdTag.SvAsNumber);
			}
			private set
			{
				this.SetValue(SdTag.SvAsNumber, value);
			}
		}
		
		public string AhvAvsNumber
		{
			get
			{
				return (string) this.Element(SdTag.AhvAvsNumber);
			}
			private set
			{
				this.SetValue(SdTag.AhvAvsNumber, value);
			}
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.SvAsAhvAvsNumber;
			}
		}

		/// <summary>
		/// Children are kept in this order: the SV-AS number comes before the AHV/AVS number.
		/// </summary>
		protected override IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.SvAsNumber;
				yield return SdTag.AhvAvsNumber;
			}
		}
	}
}
