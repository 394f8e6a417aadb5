/*
 * Wraps a salary declaration XML element and exposes its company, general description and schema
 * version. Each getter reads the wrapped element again and builds a new wrapper carrying this
 * object's Version, so nothing is cached and a missing child yields null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The top-level element wrapping all the information about a salary declaration and how to send
	/// it.
	/// </summary>
	public class SalaryDeclaration : SdModel
	{
		#region Creation
		
		public SalaryDeclaration(XElement element)
			: base(element)
		{ }
		public SalaryDeclaration(XElement element, BrirelioVersion version)
			: base(element, version)
		{ }

		#endregion



		/// <summary>
		/// Children are looked up by SdTag, while the root itself is matched by the SdcTag listed
		/// below.
		/// </summary>
		public Company Company
		{
			get
			{
				var e = this.Element(SdTag.Company);
				return e == null ? null : new Company(e, this.Version);
			}
		}

		public GeneralSalaryDeclarationDescription GeneralSalaryDeclarationDescription
		{
			get
			{
				var e = this.Element(SdTag.GeneralSalaryDeclarationDescription);
				return e == null ? null : new GeneralSalaryDeclarationDescription(e, this.Version);
			}
		}
		
		
		/// <summary>
		/// The nullable cast lets an absent attribute come back as null instead of throwing.
		/// </summary>
		public decimal? SchemaVersion
		{
			get
			{
				return (decimal?) this.Attribute(SdAttribute.SchemaVersion);
			}
		}
		
		public override void AssertValid()
		{
		}
		
		
		
		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.SalaryDeclaration;
			}
		}
		
	}
}
