
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// This is the Work element.
	/// </summary>
	public partial class Work : SdModel
	{
		public Work(XElement element)
			: base (element)
		{
		}

		public Work(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public WorkingTime WorkingTime
		{
			get
			{
				var e = this.Element (SdTag.WorkingTime);
				return e == null ? null : new WorkingTime (e, this.Version);
			}
			private set
			{
				this.SetElement (SdTag.WorkingTime, (XElement) value);
			}
		}

		public decimal? ActivityRate
		{
			get
			{
				return (decimal?) this.Element (SdTag.ActivityRate);
			}
			private set
			{
				this.SetValue (SdTag.ActivityRate, value);
			}
		}

		/// <summary>
		/// Throws when EntryDate is absent because the cast is non-nullable. Before V4 the element
		/// is not among the ordered tags.
		/// </summary>
		public DateTime EntryDate
		{
			get
			{
				return (DateTime) this.Element (SdTag.EntryDate);
			}
			private set
			{
				this.SetValue (SdTag.EntryDate, value);
			}
		}

		/// <summary>
		/// This field was removed in version 4; caller should add this number to entry date instead.
		/// </summary>
		public decimal? YearsOfService
		{
			get
			{
				return (decimal?) this.Element (SdTag.YearsOfService);
			}
			private set
			{
				this.SetValue (SdTag.YearsOfService, value);
			}
		}

		/// <summary>
		/// Warning: This getter may return null date, even if WithdrawalDate has no value.
		/// For example, the BAG puts '0000-07-01' in this element when the person has not
		/// yet exited. This is not described at all in the schema, so maybe the
		/// BAG is doing this wrongly.
		/// </summary>
		public DateTime? WithdrawalDate
		{
			get
			{
				return (DateTime?) this.Element (SdTag.WithdrawalDate);
			}
			private set
			{
				this.SetValue (SdTag.WithdrawalDate, value);
			}
		}

		/// <summary>
		/// This field was removed in version 4? (in version 4, it should be removed)
		/// </summary>
		public string WorkplaceCanton
		{
			get
			{
				return (string) this.Element (SdTag.WorkplaceCanton);
			}
			private set
			{
				this.SetValue (SdTag.WorkplaceCanton, value);
			}
		}

		public bool AgriculturalEmployee
		{
			get
			{
				// The flag is true if the element exists at all, whatever its content. The setter
				// toggles the element instead of writing a value.
				return this.Element (SdTag.AgriculturalEmployee) != null;
			}
			private set
			{
				this.ToggleElement (SdTag.AgriculturalEmployee, value);
			}
		}

		public bool Apprentice
		{
			get
			{
				return this.Element (SdTag.Apprentice) != null;
			}
			private set
			{
				this.ToggleElement (SdTag.Apprentice, value);
			}
		}

		public decimal? LeaveEntitlement
		{
			get
			{
				return (decimal?) this.Element (SdTag.LeaveEntitlement);
			}
			private set
			{
				this.SetValue (SdTag.LeaveEntitlement, value);
			}
		}

		/// <summary>
		/// Yields at most one date, truncated to midnight. It yields nothing when there is no
		/// WithdrawalDate.
		/// </summary>
		public IEnumerable<DateTime> ExitDates
		{
			get
			{
				if (this.WithdrawalDate.HasValue)
				{
					yield return this.WithdrawalDate.Value.Date;
				}
			}
		}

		public override void AssertValid()
		{
		}
		
		#region Helpers
		
		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Work;
			}
		}

		protected override IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.WorkingTime;
				yield return SdTag.ActivityRate;
				// From V4 on, EntryDate replaces YearsOfService. WorkplaceCanton and Apprentice
				// are ordered only before V4.
				if (this.Version >= BrirelioVersion.V4)
				{
					yield return SdTag.EntryDate;
				}
				if (this.Version < BrirelioVersion.V4)
				{
					yield return SdTag.YearsOfService;
				}
				yield return SdTag.WithdrawalDate;
				if (this.Version < BrirelioVersion.V4)
				{
					yield return SdTag.WorkplaceCanton;
				}
				yield return SdTag.AgriculturalEmployee;
				if (this.Version < BrirelioVersion.V4)
				{
					yield return SdTag.Apprentice;
				}
				yield return SdTag.LeaveEntitlement;
			}
		}

		#endregion
	}
}
