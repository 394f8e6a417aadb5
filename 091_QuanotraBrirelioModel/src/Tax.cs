/*
 * Office for tax whose canton and name come from the base State. The canton is null unless the
 * state is a TaxState, and a null state falls back to the base InstanceName.
 */
namespace Quanotra.Brirelio.Model
{
	public class Tax : Office, ITax, ITaxReference
	{
		public Tax(ITaxReference reference, TaxState state) : base(reference, state)
		{ }

		TaxState TaxState
		{
			get { return State as TaxState; }
		}

		public Canton? CantonId
		{
			get
			{
				var taxState = TaxState;
				if (taxState != null)
				{
					return taxState.Canton;
				}
				else
				{
					return null;
				}
			}
		}

		public override string InstanceName
		{
			get
			{
				var state = State;
				if (state != null)
				{
					return state.InstanceName;
				}
				else
				{
					return base.InstanceName;
				}
			}
		}
	}
}
