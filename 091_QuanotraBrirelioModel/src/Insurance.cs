/*
 * Builds the concrete insurance receiver for an instance. It tests the instance's interface in a
 * fixed order and passes on the reference, the instance and the state cast to the matching state
 * class. An instance of an unlisted type throws NotImplementedException.
 */
namespace Quanotra.Brirelio.Model
{
	public abstract class Insurance : Institution, IInsuranceReference
	{
		internal static Insurance Create(IInsuranceReference reference, IInsuranceInstance instance, IInsuranceState state)
		{
			if (instance is IAhvAvsInstance)
			{
                // Each as cast turns a state of the wrong class into null, so a mismatched state
                // reaches the constructor as null and is not rejected here.
                return new AhvAvs(reference, instance as IAhvAvsInstance, state as AhvAvsState);
			}

			if (instance is IFakCafInstance)
			{
                return new FakCaf(reference, instance as IFakCafInstance, state as FakCafState);
			}

			if (instance is IBvgLppInstance)
			{
                return new BvgLpp(reference, instance as IBvgLppInstance, state as BvgLppState);
			}

			if (instance is IKtgAmcInstance)
			{
                return new KtgAmc(reference, instance as IKtgAmcInstance, state as KtgAmcState);
			}

			// ISuvaInstance is tested before IUvgLaaInstance, and Suva takes a UvgLaaState. An
			// instance that implements both interfaces therefore becomes Suva, and moving this
			// check lower would send it to UvgLaa.
			if (instance is ISuvaInstance)
			{
                return new Suva(reference, instance as ISuvaInstance, state as UvgLaaState);
			}

			if (instance is IUvgLaaInstance)
			{
                return new UvgLaa(reference, instance as IUvgLaaInstance, state as UvgLaaState);
			}

			if (instance is IUvgzLaacInstance)
			{
                return new UvgzLaac(reference, instance as IUvgzLaacInstance, state as UvgzLaacState);
			}

			throw new System.NotImplementedException();
		}
		
		protected Insurance(IInsuranceReference reference, IInsuranceInstance instance, IInsuranceState state)
			: base (reference, instance, state)
		{
		}
	}
}
