using System;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The interface for a BVG-LPP institution users.
	/// </summary>
	public interface IBvgLppInstance : ICommonInsuranceInstance, IInsuranceInstance, IInstitutionInstance, IBvgLppInfo
	{
		/// <summary>
		/// The date from which the general BVG-LPP data applies.
		/// </summary>
		DateTime GeneralValidAsOf
		{
			get;
		}

		string PayrollUnit
		{
			get;
		}
		
		
	} // interface IBvgLppInstance

} // namespace Quanotra.Brirelio.Model
