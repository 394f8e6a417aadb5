namespace Quanotra.Pay.SixIbanTool
{
    /// <summary>
    /// Format and release support of one order type of an EbicsServer (080's copy is internal and
    /// takes EbicsOrderTypeBankSupport).
    /// </summary>
    public sealed class EbicsOrderTypeConfiguration
    {
        public EbicsOrderTypeConfiguration(EbicsOrderType orderType, string code, string messageType, EbicsOrderTypeSupport support)
        {
            this.OrderType = orderType;
            this.Code = code;
            this.MessageType = messageType;
            this.Support = support;
        }

        public EbicsOrderType OrderType { get; }

        public string Code { get; }

        public string MessageType { get; }

        public EbicsOrderTypeSupport Support { get; }
    }
}
