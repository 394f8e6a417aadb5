/*
 * Read-only view of an AwaitCorrectionFromCompany element. It exposes a validity date, an optional
 * tax-at-source category and the notifications under it, and each child model it builds carries
 * this model's version.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class AwaitCorrectionFromCompany : SdModel
	{
		public AwaitCorrectionFromCompany(XElement element) : base(element)
		{
		}

		public AwaitCorrectionFromCompany(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public DateTime ValidAsOf {
			// A missing ValidAsOf fails here, because a null element cannot be cast to a
			// non-nullable DateTime.
			get { return (DateTime) Element (SdTag.ValidAsOf); }
		}

		public TaxAtSourceCategory TaxAtSourceCategory {
			get 
			{
				var element = (XElement) Element (SdTag.TaxAtSourceCategory);
				if (element != null)
					return new TaxAtSourceCategory (element, Version);
				return null;
			}
		}

		public INotifications Comment {
			get { return GetNotifications (SdTag.Notification); }
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.AwaitCorrectionFromCompany; }
		}
	}
}
