/*
 * Turns response code text into the ResponseCode enum, and throws NotImplementedException for any
 * text it does not recognise.
 */
using System;

namespace Quanotra.Brirelio.Engine
{
    public static class ResponseCodeExtensions
    {
        public static Data.ResponseCode ToResponseCode(this string text)
        {
            // Matching is exact and case-sensitive, so null, empty or "Accepted" fall through to
            // default.
            switch (text)
            {
                case "accepted":
                    return Data.ResponseCode.Accepted;
                case "acceptedWithWarning":
                    return Data.ResponseCode.AcceptedWithWarning;

                default:
                    throw new NotImplementedException("Invalid response code: " + text);
            }
        }
    }
}
