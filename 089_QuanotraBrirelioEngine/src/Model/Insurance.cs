/*
 * Picks the concrete insurance class by testing the runtime type of the instance against each
 * insurance interface in turn, and the first match wins. The reference and the state are passed on
 * to the Institution constructor.
 */
using System;

namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class Insurance :
		Institution, IInsuranceReference, IInsuranceInstance
	{
		/// <summary>
		/// Hides Institution.Create. Each state is cast with as, so a state of the wrong type
		/// arrives as null instead of throwing.
		/// </summary>
		internal static new Insurance Create(IInsuranceReference reference, IInsuranceInstance instance, IInsuranceState state)
		{
			var ahvAvsInstance = instance as IAhvAvsInstance;
			if (ahvAvsInstance != null)
			{
				return new AhvAvs(reference, ahvAvsInstance, state as AhvAvsState);
			}
			
			var fakCafInstance = instance as IFakCafInstance;
			if (fakCafInstance != null)
			{
				return new FakCaf(reference, fakCafInstance, state as FakCafState);
			}
			
			var bvgLppInstance = instance as IBvgLppInstance;
			if (bvgLppInstance != null)
			{
				return new BvgLpp(reference, bvgLppInstance, state as BvgLppState);
			}
			
			var ktgAmcInstance = instance as IKtgAmcInstance;
			if (ktgAmcInstance != null)
			{
				return new KtgAmc(reference, ktgAmcInstance, state as KtgAmcState);
			}
			
			// This is tested before the general accident case, so an instance that implements both
			// interfaces becomes a Suva; both kinds take UvgLaaState.
			var suvaInstance = instance as ISuvaInstance;
			if (suvaInstance != null)
			{
				return new Suva(reference, suvaInstance, state as UvgLaaState);
			}
			
			var uvgLaaInstance = instance as IUvgLaaInstance;
			if (uvgLaaInstance != null)
			{
				return new UvgLaa(reference, uvgLaaInstance, state as UvgLaaState);
			}

			var uvgzLaacInstance = instance as IUvgzLaacInstance;
			if (uvgzLaacInstance != null)
			{
				return new UvgzLaac(reference, uvgzLaacInstance, state as UvgzLaacState);
			}

			throw new NotImplementedException();
		}

		protected Insurance(IInsuranceReference reference, IInsuranceInstance instance, IInsuranceState state)
			: base(reference, instance, state) { }
	}
}
