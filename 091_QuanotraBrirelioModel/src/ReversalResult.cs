/*
 * Reads a reversal element: a month, the optional old and new tax-at-source results, and comment
 * notifications. Each access builds a fresh wrapper that carries this object's Version.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class ReversalResult : SdModel
	{
		public ReversalResult(XElement element)
			: base (element)
		{
		}

		public ReversalResult(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public System.DateTime Month
		{
			get
			{
				// An explicit DateTime cast of a missing element throws, so Date must be present.
				return (System.DateTime) this.Element (SdTag.Date);
			}
		}

		public TaxAtSourceOldNewResult Old
		{
			get
			{
				XElement element = this.Element (SdTag.Old);

				// Old is optional, and a missing element yields null rather than an empty result.
				// New behaves the same way.
				if (element != null)
				{
                    return new TaxAtSourceOldNewResult(element, this.Version);
				}

				return null;
			}
		}

		public TaxAtSourceOldNewResult New
		{
			get
			{
				XElement element = this.Element (SdTag.New);

				if (element != null)
				{
                    return new TaxAtSourceOldNewResult(element, this.Version);
				}

				return null;
			}
		}

		/// <summary>
		/// Comment notifications are taken from Notification.
		/// </summary>
		public INotifications Comment
		{
			get
			{
				return this.GetNotifications (SdTag.Notification);
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Reversal;
			}
		}
	}
}
