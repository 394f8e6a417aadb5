/*
 * Maps the three fault code strings onto Model.FaultCode. Matching is case-sensitive, and any
 * other text, null included, throws NotImplementedException with the text in its message.
 */
using System;

namespace Quanotra.Brirelio.Engine
{
	
	public static class FaultCodeExtensions
	{
		
		public static Model.FaultCode ToFaultCode(this string text)
		{
			switch (text)
			{
				case "NOT_accepted":
					return  Quanotra.Brirelio.Model.FaultCode.NotAccepted;
				case "NOT_plausible":
					return  Quanotra.Brirelio.Model.FaultCode.NotPlausible;
				case "NOT_valid":
					return  Quanotra.Brirelio.Model.FaultCode.NotValid;
			}
			
			throw new System.NotImplementedException("Invalid fault code: " + text);
		}
		
	}
}
