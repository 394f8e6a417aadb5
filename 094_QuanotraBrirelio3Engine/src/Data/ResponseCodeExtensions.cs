/*
 * Parses response code text into ResponseCode; only accepted and acceptedWithWarning match,
 * case-sensitively, and anything else, including null, throws.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	using System;

	public static class ResponseCodeExtensions
	{
		public static ResponseCode ToResponseCode(this string text)
		{
			switch (text)
			{
				case "accepted":
					return ResponseCode.Accepted;
				case "acceptedWithWarning":
					return ResponseCode.AcceptedWithWarning;
				default:
					throw new NotImplementedException("Invalid response code: " + text);
			}
		}
	}
}
