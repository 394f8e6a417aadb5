

/*
 * Institution for tax at source exposing canton, customer identity and payroll unit, each read on
 * access from the base Instance viewed as ITaxAtSourceInstance through an as cast.
 */
namespace Quanotra.Brirelio.Model
{
	public class TaxAtSource : Institution, ITaxAtSource
	{
		public TaxAtSource(IInstitutionReference reference, ITaxAtSourceInstance instance, TaxAtSourceState state) : base(reference, instance, state)
		{ }

		public Canton CantonId
		{
			get { return TaxAtSourceInstance.CantonId; }
		}

		public string CustomerIdentity
		{
			get { return TaxAtSourceInstance.CustomerIdentity; }
		}

		public string PayrollUnit
		{
			get { return TaxAtSourceInstance.PayrollUnit; }
		}
		protected ITaxAtSourceInstance TaxAtSourceInstance
		{
			get { return Instance as ITaxAtSourceInstance; }
		}
	}
}
