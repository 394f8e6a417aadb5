/*
 * Declares how financial identifiers are checked for validity and brought to a canonical form,
 * with a factory that hands out one implementation per kind: bank code, BIC, creditor reference,
 * IBAN, postal account, reference number and SWIFT.
 */
namespace Quanotra.Banking.Business.Utils
{
    public interface IFinanceUtils
    {
        public bool IsValid(string number);

        public string Canonicalize(string number);
    }

    public interface IFinanceUtilsFactory
    {
        public IFinanceUtils CreateBankCodeUtils();
        public IFinanceUtils CreateBicUtils();
        public IFinanceUtils CreateCreditorReferenceUtils();
        public IFinanceUtils CreateIbanUtils();
        public IFinanceUtils CreatePostalAccountUtils();
        public IFinanceUtils CreateReferenceNumberUtils();
        public IFinanceUtils CreateSwiftUtils();
    }
}
