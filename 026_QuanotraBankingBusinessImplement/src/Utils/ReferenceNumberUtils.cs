/*
 * Validates reference numbers. After spaces are removed and the text is upper-cased, it must be 16
 * to 27 characters long. The modulo 10 digit computed from TailFromEnd must then equal its Last
 * part when both are compared as strings. Any exception, such as the one ChecksumModulo10 throws
 * for non-digits, yields false.
 */
using System;
using System.Globalization;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Utils;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal class ReferenceNumberUtils : FinanceUtils
    {
        public override bool IsValid(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                return false;
            }

            try
            {
                var canonicalizedReferenceNumber = Canonicalize(number);
                // Both bounds are inclusive: 15 or 28 characters return false without computing a
                // checksum.
                if (canonicalizedReferenceNumber.Length >= 16 &&
                    canonicalizedReferenceNumber.Length <= 27)
                {
                    var checksumFromNumber = canonicalizedReferenceNumber.TailFromEnd();
                    var computedChecksum = InterfaceProvider.Provide<IChecksumUtils>()
                        .ChecksumModulo10(checksumFromNumber)
                        .ToString(CultureInfo.InvariantCulture);

                    // The computed digit is a single character from "0" to "9", so the comparison
                    // is a plain string match.
                    return computedChecksum == canonicalizedReferenceNumber.Last();
                }

                return false;
            }
            catch (Exception)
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
