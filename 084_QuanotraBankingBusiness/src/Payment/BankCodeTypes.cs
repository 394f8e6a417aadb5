/*
 * Declares a contract that builds an IFinancialInstitution from a user configuration and an
 * existing institution, plus an enum of bank code type identifiers.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Business.Payment
{
    public interface IBankCodeTypeGuesser
    {
        IFinancialInstitution WithBankCodeType
        (
            IUserConfig config, IFinancialInstitution institution
        );
    }

    /// <summary>
    /// Members take implicit values 0 to 25 by declaration order, so inserting or reordering one
    /// renumbers those after it.
    /// </summary>
    public enum BankCodeTypes
    {
        ATBLZ,
        AUBSB,
        CACPA,
        CHBCC,
        CHSIC,
        CNAPS,
        DEBLZ,
        ESNCC,
        GBDSC,
        GRBIC,
        HKNCC,
        IENCC,
        INFSC,
        ITNCC,
        JPZGN,
        NZNCC,
        PLKNR,
        PTNCC,
        RUCBC,
        SESBA,
        SGIBG,
        THCBC,
        TWNCC,
        USABA,
        USPID,
        ZANCC,
    }
}
