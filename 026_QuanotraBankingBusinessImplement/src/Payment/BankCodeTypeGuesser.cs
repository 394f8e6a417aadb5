/*
 * Fills in a missing bank code type on a financial institution from its address country. The guess
 * is made only when the institution has a non-blank bank code, a blank bank code type and a
 * non-blank country; otherwise the same institution comes back unchanged.
 */
using Quanotra.Banking.Model.Payment;
using System.Collections.Generic;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Payment;


namespace Quanotra.Banking.Business.Implementation.Payment
{
    internal sealed class BankCodeTypeGuesser : IBankCodeTypeGuesser
    {
        public IFinancialInstitution WithBankCodeType(IUserConfig config, IFinancialInstitution institution)
        {
            if (string.IsNullOrWhiteSpace(institution?.BankCode) == false)
            {
                if (string.IsNullOrWhiteSpace(institution?.BankCodeType))
                {
                    if (string.IsNullOrWhiteSpace(institution?.Address?.Country) == false)
                    {
                        string country = institution.Address.Country.ToUpper();
                        // The enum names are tried in Enum.GetValues order, and the first one that
                        // starts with the uppercased country wins. For example, country "de"
                        // becomes "DE", and the first name beginning with "DE" is passed to
                        // WithBankCodeType.
                        foreach (string type in EnumTypes())
                        {
                            if (type.StartsWith(country))
                            {
                                return institution.WithBankCodeType(type);
                            }
                        }
                    }
                }
            }
            return institution;
        }


        /// <summary>
        /// Yields each BankCodeTypes member name as a string, so it can be prefix-matched against a
        /// country code.
        /// </summary>
        private IEnumerable<string> EnumTypes()
        {
            foreach (var type in System.Enum.GetValues(typeof(BankCodeTypes)))
            {
                yield return type.ToString();
            }
        }


    }


}
