using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The complete information required to fulfill one salary declaration job. Specifically, there are
	/// two parts:
	/// 1. The salary declaration itself
	/// 2. The addressees which are liable to receive the salary declaration.
	/// </summary>
	public class Job : SdModel
	{
		#region Creation

		/// <summary>
		/// Wraps one job element holding the declaration and its addressees.
		/// </summary>
		public Job(XElement element)
			: base(element)
		{ }
		public Job(XElement element, BrirelioVersion version)
			: base(element, version)
		{ }

		#endregion



		public Addressees Addressees
		{
			get
			{
				var e = this.Element(SdcTag.Addressees);
				// Returns null when the job has no addressees element, so callers must check
				// before enumerating.
				return e == null ? null : new Addressees(e, this.Version);
			}
		}
		
		public UserNotification EndUserNotification
		{
			get
			{
				var e = this.Element(SdcTag.EndUserNotification);
				return e == null ? null : new UserNotification(e, this.Version);
			}
		}

		/// <summary>
		/// Performs no checks.
		/// </summary>
		public override void AssertValid()
		{
			
		}
		
		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Job;
			}
		}
		
	}
}
