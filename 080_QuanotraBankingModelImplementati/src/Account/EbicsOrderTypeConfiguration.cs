/*
 * Immutable settings for one EBICS order type: a code string, a message type string and an
 * EbicsOrderTypeBankSupport value. EbicsServer keeps these in OrderTypeConfigurations keyed by
 * EbicsOrderType, but nothing here ensures the key equals OrderType.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    internal class EbicsOrderTypeConfiguration : IEbicsOrderTypeConfiguration
    {
        public EbicsOrderTypeConfiguration(EbicsOrderType orderType, string code, string messageType, EbicsOrderTypeBankSupport support)
        {
            this.OrderType = orderType;
            this.Code = code;
            this.MessageType = messageType;
            this.Support = support;
        }

        public EbicsOrderType OrderType { get; }
        public string Code { get; }
        public string MessageType { get; }
        public EbicsOrderTypeBankSupport Support { get; }
    }
}
