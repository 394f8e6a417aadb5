/*
 * Common insurance for the UvgzLaac domain that adds only a typed view of Instance as
 * IUvgzLaacInstance.
 */
namespace Quanotra.Brirelio.Model
{
	public class UvgzLaac : CommonInsurance, IUvgzLaac
	{
		public UvgzLaac(IInsuranceReference reference, IUvgzLaacInstance instance, UvgzLaacState state) : base(reference, instance, state)
		{ }

		protected IUvgzLaacInstance UvgzLaacInstance
		{
			get { return Instance as IUvgzLaacInstance; }
		}
	}
}
