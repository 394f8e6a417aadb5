using Quanotra.Banking.Business.Utils;


namespace Quanotra.Banking.Business.Implementation.Utils
{


    /// <summary>
    /// Hands out finance utility objects behind IFinanceUtils. Each Create method builds a fresh
    /// instance on every call, with nothing cached or shared between calls or callers.
    /// </summary>
    internal class FinanceUtilsfactory : IFinanceUtilsFactory
    {


        public IFinanceUtils CreateBankCodeUtils() => new BankCodeUtils();


        public IFinanceUtils CreateBicUtils() => new BicUtils();


        public IFinanceUtils CreateCreditorReferenceUtils() => new CreditorReferenceUtils();


        public IFinanceUtils CreateIbanUtils() => new IbanUtils();


        public IFinanceUtils CreatePostalAccountUtils() => new PostalAccountUtils();


        public IFinanceUtils CreateReferenceNumberUtils() => new ReferenceNumberUtils();


        public IFinanceUtils CreateSwiftUtils() => new SwiftUtils();


    }


}
