/*
 * Abstract base for salary models that name their receiver by domain alone. Subclasses supply
 * DomainId, and InstitutionSalary overrides ReceiverId to add an institution reference.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class CustomerSalary : SdModel, ISalary
	{
		public abstract DomainId DomainId { get; }

		#region Constructors

		public CustomerSalary(XElement element) : base(element)
		{
		}

		public CustomerSalary(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		#endregion

		virtual public ReceiverId ReceiverId { get { return new ReceiverId (DomainId); }}
	}
}
