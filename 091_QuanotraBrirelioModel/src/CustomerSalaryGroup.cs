/*
 * Abstract base for the salary groups. Each subclass supplies DomainId and a Salaries sequence,
 * and the group is enumerated by handing out the enumerator of Salaries. ReceiverId is derived
 * from DomainId unless a subclass overrides it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class CustomerSalaryGroup : SdModel, ISalaryGroup, IEnumerable<ISalary>
	{
		public CustomerSalaryGroup(XElement element)
			: base (element)
		{
		}

		public CustomerSalaryGroup(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public virtual ReceiverId ReceiverId
		{
			get
			{
				return new ReceiverId (this.DomainId);
			}
		}

		public abstract DomainId DomainId
		{
			get;
		}

		/// <summary>
		/// Salaries is read again on each call. In the shown subclasses it is a LINQ query, so
		/// every enumeration builds new salary objects.
		/// </summary>
		public IEnumerator<ISalary> GetEnumerator()
		{
			return this.Salaries.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
            return this.GetEnumerator();
		}

		public override void AssertValid()
		{
			//	La validité (OCR) est traité individuellement, dans chaque salaire
		}

		protected abstract IEnumerable<ISalary> Salaries
		{
			get;
		}
	}
}
