/*
 * Abstract base for salary models sent to a specific institution. It replaces the domain-only
 * receiver with one that also carries the InstitutionIdRef attribute, and its AssertValid override
 * adds no checks.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class InstitutionSalary : CustomerSalary, IInstitutionSalary
	{
		#region Constructors

		public InstitutionSalary(XElement element) : base(element)
		{
		}

		public InstitutionSalary(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		#endregion

		public override void AssertValid()
		{
		}

		private string InstitutionIdRef
		{
			// Read from an attribute, not a child element; a missing attribute yields null.
			get { return (string) Attribute(SdAttribute.InstitutionIdRef); }
		}

		public override ReceiverId ReceiverId { get { return new ReceiverId (DomainId, InstitutionIdRef); }}
	}
}
