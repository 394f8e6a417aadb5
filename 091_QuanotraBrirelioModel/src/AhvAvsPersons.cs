using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>AhvAvsPersons</c> class models the AHV-AVS
	/// persons group.
	/// </summary>
	public class AhvAvsPersons : SdModel, IEnumerable<AhvAvsPerson>
	{
		public AhvAvsPersons(XElement element)
			: base(element)
		{
		}

		public AhvAvsPersons(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public IEnumerator<AhvAvsPerson> GetEnumerator ()
		{
			return this.Person.GetEnumerator ();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Staff;
			}
		}

		/// <summary>
		/// Deferred: every enumeration builds new AhvAvsPerson wrappers, so one record gives
		/// different objects across passes. Only Person children count.
		/// </summary>
		private IEnumerable<AhvAvsPerson> Person
		{
			get
			{
				return this.Elements (SdTag.Person).Select (e => new AhvAvsPerson (e, this.Version));
			}
		}
	}
}
