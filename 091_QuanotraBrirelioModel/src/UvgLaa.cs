

/*
 * Common insurance for the UvgLaa domain that adds only a typed view of Instance as
 * IUvgLaaInstance.
 */
namespace Quanotra.Brirelio.Model
{
	public class UvgLaa : CommonInsurance, IUvgLaa
	{
		public UvgLaa(IInsuranceReference reference, IUvgLaaInstance instance, UvgLaaState state) : base(reference, instance, state)
		{ }

		protected IUvgLaaInstance UvgLaaInstance
		{
			get { return Instance as IUvgLaaInstance; }
		}
	}
}
