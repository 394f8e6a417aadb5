/*
 * Immutable pairing of a bank signing service name with an OrderAttribute from Quanotra.Ebics.
 * EbicsServer may hold one as its optional BankSigningService.
 */
using Quanotra.Banking.Model.Account;
using Quanotra.Ebics;

namespace Quanotra.Banking.Model.Implementation.Account
{
    public class EbicsBankSigningService : IEbicsBankSigningService
    {
        public EbicsBankSigningService(string name, OrderAttribute orderAttribute)
        {
            this.Name = name;
            this.OrderAttribute = orderAttribute;
        }

        public string Name { get; }
        public OrderAttribute OrderAttribute { get; }
    }
}
