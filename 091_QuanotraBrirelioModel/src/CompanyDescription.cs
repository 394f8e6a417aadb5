
/*
 * Reads a company description element: name, owner and address come back as nested models, the two
 * UID values as strings, and any number of workplaces as a sequence. A missing single child reads
 * as null. A missing workplace tag gives an empty sequence, and each enumeration builds fresh
 * Workplace objects that carry this model's Version.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// This is the CompanyDescription element.
	/// </summary>
	public partial class CompanyDescription : SdModel
	{
		public CompanyDescription(XElement element)
			: base (element)
		{
		}

		public CompanyDescription(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public CompanyName Name
		{
			get
			{
				var e = this.Element (SdTag.Name);
				return e == null ? null : new CompanyName (e, this.Version);
			}
		}

		public CompanyOwner Owner
		{
			get
			{
				var e = this.Element (SdTag.Owner);
				return e == null ? null : new CompanyOwner (e, this.Version);
			}
		}

		public Address Address
		{
			get
			{
				var e = this.Element (SdTag.Address);
				return e == null ? null : new Address (e, this.Version);
			}
		}

		public string UidEhra
		{
			get
			{
				return (string) this.Element (SdTag.UidEhra);
			}
		}

		public string UidBfs
		{
			get
			{
				return (string) this.Element (SdTag.UidBfs);
			}
		}

		public IEnumerable<Workplace> Workplaces
		{
			get
			{
				// Select is deferred, so the children are queried each time the result is
				// enumerated, not when the property is read.
				return this.Elements (SdTag.Workplace).Select (e => new Workplace (e, this.Version));
			}
		}

		public DelegateType Delegate
		{
			get
			{
				var e = this.Element (SdTag.Delegate);
				return e == null ? null : new DelegateType (e, this.Version);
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
				yield return SdTag.CompanyDescription;
			}
		}
		
		#endregion
	}
}
