namespace Quanotra.Pay.SixIbanTool
{
    /// <summary>
    /// How a bank supports the release of an order type.
    /// </summary>
    public enum EbicsOrderTypeSupport
    {
        None,
        Mandatory,
    }
}
