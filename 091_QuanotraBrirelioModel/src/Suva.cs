

/*
 * Insurance exposing Suva customer and sub numbers, read on access from the base Instance viewed
 * as ISuvaInstance, with UvgLaaState as its state.
 */
namespace Quanotra.Brirelio.Model
{
	public class Suva : Insurance, ISuva
	{
		public Suva(IInsuranceReference reference, ISuvaInstance instance, UvgLaaState state) : base(reference, instance, state)
		{ }

		public string SuvaCustomerNumber
		{
			get { return SuvaInstance.SuvaCustomerNumber; }
		}

		public string SuvaSubNumber
		{
			get { return SuvaInstance.SuvaSubNumber; }
		}

		protected ISuvaInstance SuvaInstance
		{
			get { return Instance as ISuvaInstance; }
		}
	}
}
