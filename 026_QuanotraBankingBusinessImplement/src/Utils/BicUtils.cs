/*
 * Checks BIC codes by passing the canonical form (spaces removed, upper-cased) to the IBAN4Net BIC
 * validator, which signals an invalid code by throwing.
 */
using System;
using SinKien.IBAN4Net;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal class BicUtils : FinanceUtils
    {
        public override bool IsValid(string number)
        {
            try
            {
                SinKien.IBAN4Net.BicUtils.ValidateBIC(Canonicalize(number));
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public override string Canonicalize(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                return number;
            }
            
            return number.Replace(" ", "").ToUpperInvariant();
        }
    }
}
