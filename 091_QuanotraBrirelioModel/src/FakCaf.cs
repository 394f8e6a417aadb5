

/*
 * Insurance exposing three FakCaf numbers, each read on access from the base Instance viewed as
 * IFakCafInstance; the as cast gives null if the instance is another kind.
 */
namespace Quanotra.Brirelio.Model
{
	public class FakCaf : Insurance, IFakCaf
	{
		public FakCaf(IInsuranceReference reference, IFakCafInstance instance, FakCafState state) : base(reference, instance, state)
		{ }

		public string FakCafBranchNumber
		{
			get { return FakCafInstance.FakCafBranchNumber; }
		}

		public string FakCafCustomerNumber
		{
			get { return FakCafInstance.FakCafCustomerNumber; }
		}

		public string FakCafSubNumber
		{
			get { return FakCafInstance.FakCafSubNumber; }
		}

		protected IFakCafInstance FakCafInstance
		{
			get { return Instance as IFakCafInstance; }
		}
	}
}
