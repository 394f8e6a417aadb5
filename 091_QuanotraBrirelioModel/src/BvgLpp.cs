/*
 * Common insurance that adds a validity date and a payroll unit, each read on access from the base
 * Instance viewed as IBvgLppInstance through an as cast.
 */
using System;

namespace Quanotra.Brirelio.Model
{
	public class BvgLpp : CommonInsurance, IBvgLpp
	{
		public BvgLpp(IInsuranceReference reference, IBvgLppInstance instance, BvgLppState state) : base(reference, instance, state)
		{ }

		public DateTime GeneralValidAsOf
		{
			get { return BvgLppInstance.GeneralValidAsOf; }
		}

		public string PayrollUnit
		{
			get { return BvgLppInstance.PayrollUnit; }
		}
		protected IBvgLppInstance BvgLppInstance
		{
			get { return Instance as IBvgLppInstance; }
		}
	}
}
