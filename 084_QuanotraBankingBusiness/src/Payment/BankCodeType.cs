/*
 * Lists clearing system code identifiers, each starting with a two-letter country code, as in the
 * ISO 20022 clearing system codes such as USABA or DEBLZ.
 */
namespace Quanotra.Banking.Business.Payment
{
    public enum BankCodeType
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
