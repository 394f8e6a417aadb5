/*
 * Maps fault code text to the FaultCode enum by exact, case-sensitive match.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	using System;

	public static class FaultCodeExtensions
	{
		public static FaultCode ToFaultCode(this string text)
		{
			switch (text)
			{
				case "NOT_accepted":
					return FaultCode.NotAccepted;
				case "NOT_plausible":
					return FaultCode.NotPlausible;
				case "NOT_valid":
					return FaultCode.NotValid;
				// Any other text, including null, throws rather than falling back to a value.
				default:
					throw new NotImplementedException("Invalid fault code: " + text);
			}
		}
	}
}
