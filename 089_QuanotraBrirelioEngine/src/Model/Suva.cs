/*
 * A Suva insurance that exposes the customer number and sub number from its instance data.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class Suva : Insurance, ISuva, ISuvaInstance
	{
		public Suva(IInsuranceReference reference, ISuvaInstance instance, UvgLaaState state)
			: base(reference, instance, state) { }

		public string SuvaCustomerNumber { get { return this.SuvaInstance.SuvaCustomerNumber; } }

		public string SuvaSubNumber { get { return this.SuvaInstance.SuvaSubNumber; } }

		/// <summary>
		/// The constructor accepts only an ISuvaInstance, so this cast does not yield null.
		/// </summary>
		protected ISuvaInstance SuvaInstance { get { return this.Instance as ISuvaInstance; } }
	}
}
